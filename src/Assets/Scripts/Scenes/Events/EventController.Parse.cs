/*
 * Fetches the events page, collects each event's fields from its tags, and then asks the server
 * which events the player has. Tags are grouped into one EventDataDetail per number in their id,
 * and a field is filled by the letters before that number. The events dictionary is rebuilt on
 * every run, so it holds only what this page load yields. If the download fails, the dictionary
 * stays empty, but the server request is still made.
 */
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Text.RegularExpressions;
using UnityEngine;

namespace Assets.Scripts.Scenes.Events
{
    public partial class EventController
    {
        const string EVENT_DESCRIPTION_TAG = "eventDescriptionId";
        const string EVENT_ICON_TAG = "eventIconId";

        /// <summary>
        /// Reads the events page (Settings.EventUrl), where event N is described by
        /// &lt;meta id="eventUrlIdN" content="..."&gt; and &lt;meta id="eventTitleIdN" content="..."&gt;
        /// (and optionally eventDescriptionIdN, eventIconIdN), then asks the server which events the player has.
        /// </summary>
        IEnumerator ParseEvents()
        {
            events = new Dictionary<int, EventDataDetail>();

            var www = new WWW(Globals.Settings.EventUrl);

            yield return www;

            if (www.isDone && string.IsNullOrEmpty(www.error))
            {
                // Matches only the opening tag of EVENT_TAG followed by whitespace,
                // case-insensitively, up to its first '>'.
                var tag = new Regex("<" + EVENT_TAG + "\\s[^>]*>", RegexOptions.IgnoreCase);
                // Splits the id into a letter-only name and a numeric suffix; id="eventIconId12"
                // gives name "eventIconId" and id 12.
                var id = new Regex("\\sid\\s*=\\s*\"(?<name>[a-zA-Z]+)(?<id>\\d+)\"", RegexOptions.IgnoreCase);
                var content = new Regex("\\scontent\\s*=\\s*\"(?<value>[^\"]*)\"", RegexOptions.IgnoreCase);

                foreach (Match m in tag.Matches(www.text))
                {
                    var i = id.Match(m.Value);
                    var c = content.Match(m.Value);

                    // A tag lacking either attribute adds nothing.
                    if (!i.Success || !c.Success)
                    {
                        continue;
                    }

                    var eventId = int.Parse(i.Groups["id"].Value);
                    var value = WebUtility.HtmlDecode(c.Groups["value"].Value);

                    EventDataDetail e;
                    // Tags that share a number fill the same entry; a repeated name overwrites the
                    // earlier value.
                    if (!events.TryGetValue(eventId, out e))
                    {
                        events[eventId] = e = new EventDataDetail { Id = eventId };
                    }

                    // The switch compares case-sensitively, so a name that matches none of the
                    // constants exactly leaves the entry with only its Id.
                    switch (i.Groups["name"].Value)
                    {
                        case EVENT_URL_TAG: e.Url = value; break;
                        case EVENT_TITLE_TAG: e.Title = value; break;
                        case EVENT_DESCRIPTION_TAG: e.Description = value; break;
                        case EVENT_ICON_TAG: e.IconUrl = value; break;
                    }
                }
            }
            www.Dispose();

            // Runs whether or not the page loaded.
            Globals.Net.Out.GetEventHTML(GetEvents_Success);
        }
    }
}
