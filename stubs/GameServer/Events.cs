// Stand-in for the Kỳ Vương game server: the events of the news page (State.EventIds) as each player has them,
// read or not (Account.ReadEvents), and the admin's pushes that the operator's lines send
// (close MINUTES TEXT, reset, money NAME AMOUNT, event ID).
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.API;

namespace KyVuong.GameServer
{
    public partial class Server
    {
        /// <summary>When each event came out: those the operator announced; the news page's came with the server.</summary>
        readonly Dictionary<int, DateTime> eventDates = new Dictionary<int, DateTime>();
        readonly DateTime started = DateTime.Now;

        void EventHandlers()
        {
            On(ApiEventTypes.GET_EVENT_HTML, (s, p) =>
            {
                var data = new List<object> { State.EventIds.Length };
                foreach (var id in State.EventIds)
                {
                    data.AddRange(new object[] { id, eventDates.ContainsKey(id) ? eventDates[id] : started, !s.Account.ReadEvents.Contains(id) });
                }
                s.Send(ApiEventTypes.EVENT_HTML_RETURN, data.ToArray());
            });

            On(ApiEventTypes.MARK_EVENT_READ_REQUEST, (s, p) => s.Account.ReadEvents.Add(p.Read<int>()));
        }

        /// <summary>
        /// An operator's line of the admin's pushes; false when its values do not read.
        /// </summary>
        bool Admin(string command, string arg)
        {
            var words = arg.Split(new[] { ' ' }, 2);
            var text = words.Length > 1 ? words[1] : "";
            int number;
            if (!int.TryParse(command == "money" ? text : words[0], out number) && command != "reset")
            {
                return false;
            }
            switch (command)
            {
                case "close":
                    // the maintenance to come: in how many minutes, and what the admin says of it
                    Broadcast(command, ApiEventTypes.ADMIN_NOTIFY_WRITER_CLOSE, number, text);
                    break;
                case "reset":
                    Broadcast(command, ApiEventTypes.ADMIN_NOTIFY_WRITER_RESET, (byte)0);
                    break;
                case "money":
                    var account = State.Find(words[0]);
                    if (account == null)
                    {
                        return false;
                    }
                    // money given to the player: the player is told its coins as they now are
                    account.Coins += number;
                    Log("money {0}: +{1}, {2} coins", account.Name, number, account.Coins);
                    Push(account, ApiEventTypes.ADMIN_NOTIFY_USER_GET_NEW_MONEY, account.Coins);
                    break;
                case "event":
                    // a new event of the news page (the operator has added it to events.html), unread by all; told once
                    if (!State.EventIds.Contains(number))
                    {
                        State.EventIds = State.EventIds.Concat(new[] { number }).ToArray();
                        eventDates[number] = DateTime.Now;
                    }
                    Broadcast(command, ApiEventTypes.ADMIN_CONFIRM_DONE, number, 1);
                    break;
            }
            return true;
        }

        /// <summary>
        /// Sends an event to every player logged in.
        /// </summary>
        void Broadcast(string command, ApiEventTypes type, params object[] data)
        {
            var players = Sessions.Where(m => m.Account != null).ToList();
            foreach (var session in players)
            {
                session.Send(type, data);
                session.TakeAnswered();
            }
            Log("{0}: {1} sent to {2} players", command, type, players.Count);
        }
    }
}
