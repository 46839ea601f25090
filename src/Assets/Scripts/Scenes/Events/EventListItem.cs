/*
 * Renders one event row: title, relative time, description, unread marker and icon. The icon comes
 * from the data's own Sprite, else from the global sprite cache, else from a download coroutine.
 * The download stores the sprite on the data and in both caches, so later binds of the same data
 * or URL skip it. SetRead keeps the data's UnRead flag and the marker in step.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Scenes.Root;
using Assets.Scripts.Scenes.Shared.Lists;
using Assets.Scripts.Unity;
using Assets.Scripts.Effects; 
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace Assets.Scripts.Scenes.Events
{
    public class EventListItem : ListItemBase<EventDataDetail>
    {          
        public TextMeshProUGUI lblTitle;
        public Text lblDateTime;
        public Text lblDescription;
        public Image imgIcon;
        public Image imgRead;      

        public override void Bind(EventDataDetail data, int index)
        {
            base.Bind(data, index);
          
            // If there is neither a sprite nor an IconUrl, the image is left unchanged.
            if (data.Icon != null)
            {
                imgIcon.sprite = data.Icon;
                imgIcon.color = imgIcon.color.Alpha(1);
            }
            else if (!string.IsNullOrEmpty(data.IconUrl))
            {
                // Kept invisible until a sprite is found or the download ends.
                imgIcon.color = imgIcon.color.Alpha(0);

                if (!GetCachedIcon(data))
                {
                    // Runs on the current scene's MonoBehaviour rather than on this row.
                    ScreenManager.Active.CurrentScene.StartCoroutine(GetIcon(data));
                }
            }

            lblTitle.text = data.Title;
            lblDateTime.text = Globals.Formats.ToNow(data.DateTime);
            lblDescription.text = data.Description;

            SetRead(!data.UnRead);
        }

        bool GetCachedIcon(EventDataDetail data)
        {
            var sprite = Globals.Cache.GetSprite(data.IconUrl);
            if (sprite != null)
            {
                data.Icon = sprite;
                imgIcon.sprite = sprite;
                imgIcon.color = imgIcon.color.Alpha(1);

                return true;
            }
            return false;
        }

        IEnumerator GetIcon(EventDataDetail data)
        {
            var www = Globals.Cache.FromUrl(data.IconUrl);
            yield return www;

            // A destroyed Unity object compares equal to null, so a row removed during the
            // download stops here.
            if (imgIcon == null)
            {
                yield break;
            }

            // On an error the sprite is not replaced, but the image is still revealed and faded in
            // below.
            if (www.isDone && string.IsNullOrEmpty(www.error))
            {
                // Uses the whole texture with a centred pivot.
                Sprite sprite = Sprite.Create(www.texture, new Rect(0, 0, www.texture.width, www.texture.height), new Vector2(0.5f, 0.5f));
                data.Icon = sprite;
                imgIcon.sprite = sprite;

                Globals.Cache.UpdateCache(data.IconUrl, www.bytes, false);
                Globals.Cache.UpdateSpriteCache(data.IconUrl, sprite);
            }

            imgIcon.color = imgIcon.color.Alpha(1);
            imgIcon.gameObject.FadeIn();
        }      
      
        /// <summary>
        /// The unread marker is visible only while Data.UnRead is true.
        /// </summary>
        public void SetRead(bool value)
        {
            Data.UnRead = !value;
            imgRead.enabled = Data.UnRead;
        }    
    }
}
