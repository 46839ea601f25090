// Stand-in for the Kỳ Vương game server: the rewards. Daily tasks counted from the player's matches of the
// day (State.Results) and their bonuses, the lucky box (once a day), the bonus for inviting Facebook friends
// and the bonus for rating the app (once).
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.API;
using Assets.Scripts.API.Enums;
using Assets.Scripts.API.ServerData;

namespace KyVuong.GameServer
{
    public partial class Server
    {
        /// <summary>
        /// A daily task: how many of the player's matches of the day that count toward it it takes, and its bonus.
        /// </summary>
        class DailyTask
        {
            public byte Id;
            public string Name;
            public int Target;
            public int Bonus;
            /// <summary>Whether a match of the player counts toward the task.</summary>
            public Func<Result, string, bool> Counts;
        }

        static readonly DailyTask[] DailyTasks =
        {
            new DailyTask { Id = 1, Name = "Chơi 3 ván cờ", Target = 3, Bonus = 300, Counts = (r, name) => true },
            new DailyTask { Id = 2, Name = "Thắng 1 ván cờ", Target = 1, Bonus = 200, Counts = (r, name) => !r.Draw && r.Winner == name },
            new DailyTask { Id = 3, Name = "Thắng 3 ván cờ", Target = 3, Bonus = 1000, Counts = (r, name) => !r.Draw && r.Winner == name },
            new DailyTask { Id = 4, Name = "Chơi 1 ván Cờ Úp", Target = 1, Bonus = 200, Counts = (r, name) => r.Game == GameIds.CoUp },
        };

        /// <summary>What the lucky box may hold (nothing, or some coins).</summary>
        static readonly int[] LuckyBoxAmounts = { 0, 100, 200, 500, 1000 };

        /// <summary>The bonus for each Facebook friend invited: the client's default of S_fbivfbonus, which the
        /// settings page leaves as it is.</summary>
        const int FacebookInviteBonus = 250;
        const int RateAppBonus = 1000;

        readonly Random luck = new Random();

        /// <summary>The key a Facebook invitation must carry; the server pushes it to the player before the
        /// friends already invited.</summary>
        readonly byte facebookKey = (byte)new Random().Next(1, 256);

        void RewardHandlers()
        {
            On(ApiEventTypes.GET_TASK_LIST_REQUEST, (s, p) =>
            {
                var data = new List<object> { (byte)DailyTasks.Length };
                foreach (var task in DailyTasks)
                {
                    data.AddRange(TaskData(s.Account, task));
                }
                s.Send(ApiEventTypes.GET_TASK_LIST_REQUEST, data.ToArray());
            });

            On(ApiEventTypes.REQUEST_TASK_BONUS_REQUEST, (s, p) =>
            {
                var id = p.Read<byte>();
                var task = DailyTasks.FirstOrDefault(m => m.Id == id);
                if (task == null)
                {
                    s.Send(ApiEventTypes.REQUEST_TASK_BONUS_REQUEST, id, 0);
                    return;
                }
                var account = s.Account;
                var bonus = 0;
                if (Progress(account, task) >= task.Target && !Claimed(account, task))
                {
                    bonus = task.Bonus;
                    account.Coins += bonus;
                    account.TaskClaimedDays[id] = DateTime.Today;
                }
                // the task as it now stands
                s.Send(ApiEventTypes.REQUEST_TASK_BONUS_REQUEST, new object[] { id, bonus }.Concat(TaskData(account, task)).ToArray());
            });

            On(ApiEventTypes.LUCKY_BOX_SERVER_REQUEST, (s, p) =>
            {
                // the box the client names is its own random number: the server draws the prize
                var account = s.Account;
                if (account.LuckyBoxDay == DateTime.Today)
                {
                    s.Send(ApiEventTypes.LUCKY_BOX_SERVER_RESULT, LuckyBoxCodes.ALREADY_TRIED, 0);
                    return;
                }
                account.LuckyBoxDay = DateTime.Today;
                var amount = LuckyBoxAmounts[luck.Next(LuckyBoxAmounts.Length)];
                account.Coins += amount;
                s.Send(ApiEventTypes.LUCKY_BOX_SERVER_RESULT, amount > 0 ? LuckyBoxCodes.WIN : LuckyBoxCodes.LOSE, amount);
            });

            On(ApiEventTypes.GET_FACEBOOK_INVITE_FRIENDS_REQUEST, (s, p) =>
            {
                s.Send(ApiEventTypes.ADMIN_NOTIFY_FACEBOOK_PRIVATE_KEY, facebookKey);
                s.Send(ApiEventTypes.GET_FACEBOOK_INVITE_FRIENDS_REQUEST, s.Account.InvitedFriends.Cast<object>().ToArray());
            });

            On(ApiEventTypes.FACEBOOK_INVITE_FRIENDS_REQUEST, (s, p) =>
            {
                var key = p.Read<byte>();
                p.Read<string>();
                // the client sends the friends' ids, then their names (as many, with no count)
                var friends = p.ReadContinuousArray<string>();
                var invited = 0;
                foreach (var id in friends.Take(friends.Length / 2))
                {
                    if (key == facebookKey && s.Account.InvitedFriends.Add(id))
                    {
                        invited++;
                    }
                }
                s.Account.Coins += invited * FacebookInviteBonus;
                s.Send(ApiEventTypes.FACEBOOK_INVITE_FRIENDS_REQUEST, invited, invited * FacebookInviteBonus);
            });

            On(ApiEventTypes.GET_RATE_APP_CONTENT_REQUEST, (s, p) => s.Send(ApiEventTypes.GET_RATE_APP_CONTENT_RESULT,
                s.Account.RateAppPaid, RateAppBonus, "Kỳ Vương: Cờ Tướng, Cờ Úp online", "Chơi cờ tướng, cờ úp với bạn bè mọi lúc mọi nơi."));

            On(ApiEventTypes.RATE_APP, (s, p) =>
            {
                if (s.Account.RateAppPaid)
                {
                    s.Send(ApiEventTypes.ERROR_RATE_HAS_ALREADY_BEEN_RECEIVED);
                    return;
                }
                s.Account.RateAppPaid = true;
                s.Account.Coins += RateAppBonus;
                s.Send(ApiEventTypes.RATE_APP_REQUEST, RateAppBonus);
            });
        }

        /// <summary>
        /// How many of the player's matches of the day count toward the task.
        /// </summary>
        int Progress(Account account, DailyTask task)
        {
            return State.Results.Count(r => r.Date.Date == DateTime.Today
                && (r.Winner == account.Name || r.Loser == account.Name) && task.Counts(r, account.Name));
        }

        static bool Claimed(Account account, DailyTask task)
        {
            DateTime day;
            return account.TaskClaimedDays.TryGetValue(task.Id, out day) && day == DateTime.Today;
        }

        object[] TaskData(Account account, DailyTask task)
        {
            return new object[] { task.Id, task.Bonus, task.Target, Progress(account, task), Claimed(account, task), task.Name };
        }
    }
}
