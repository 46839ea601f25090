// Stand-in for the Kỳ Vương game server: accounts and sessions (log in, register, Facebook, forgotten
// password, keep-alive, reconnect, password and linked-account changes, log out, the main hall's profile and
// the daily login bonus); a log-in during one's match resumes it.
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Assets.Scripts.API;
using Assets.Scripts.API.Enums;
using Assets.Scripts.API.ServerData;

namespace KyVuong.GameServer
{
    public partial class Server
    {
        // The rules the client's register form applies
        static readonly Regex ValidUsername = new Regex("^[a-zA-Z0-9_]{2,20}$");
        static readonly Regex ValidPassword = new Regex("^[a-zA-Z0-9_]{6,20}$");

        void AccountHandlers()
        {
            On(ApiEventTypes.PING, (s, p) => s.Send(ApiEventTypes.PONG));

            On(ApiEventTypes.LOGIN, (s, p) =>
            {
                var name = p.Read<string>();
                var password = p.Read<string>();
                p.Read<string>();
                var version = p.Read<string>();
                var account = State.Find(name);
                if (account == null || account.Password != password)
                {
                    s.Send(ApiEventTypes.LOGIN_FAILURE);
                    return;
                }
                LogIn(s, account, version);
            });

            On(ApiEventTypes.LOGIN_FACEBOOK, (s, p) =>
            {
                var facebookId = p.Read<string>();
                p.Read<string>();
                var clientId = p.Read<string>();
                var version = p.Read<string>();
                var account = State.FindFacebook(facebookId) ?? State.Add("fb_" + facebookId, string.Empty, clientId, facebookId);
                LogIn(s, account, version);
            });

            On(ApiEventTypes.REGISTER, (s, p) =>
            {
                var name = p.Read<string>();
                var password = p.Read<string>();
                var clientId = p.Read<string>();
                var version = p.Read<string>();
                if (State.Find(name) != null)
                {
                    s.Send(ApiEventTypes.REGISTER_FAILURE, RegisterFailureCodes.REGISTER_FAILURE_CODE_ALREADY_EXIST);
                    return;
                }
                if (!ValidUsername.IsMatch(name) || !ValidPassword.IsMatch(password))
                {
                    s.Send(ApiEventTypes.REGISTER_FAILURE, RegisterFailureCodes.REGISTER_FAILURE_CODE_COMMON);
                    return;
                }
                LogIn(s, State.Add(name, password, clientId), version);
            });

            On(ApiEventTypes.FORGOT_PASSWORD, (s, p) =>
            {
                var account = State.Find(p.Read<string>());
                var clientId = p.Read<string>();
                if (account == null || account.ClientId != clientId || account.FacebookId != null)
                {
                    s.Send(ApiEventTypes.FORGOT_PASSWORD_FAILURE);
                    return;
                }
                s.Send(ApiEventTypes.FORGOT_PASSWORD_SUCCESS, account.Password);
            });

            On(ApiEventTypes.RESUME_GAME_RECONNECT_REQUEST, (s, p) =>
            {
                var account = State.Find(p.Read<string>());
                if (account == null || account.Password != p.Read<string>())
                {
                    s.Send(ApiEventTypes.RESUME_GAME_RECONNECT_FAILURE);
                    return;
                }
                Attach(s, account);
                s.Send(ApiEventTypes.RESUME_GAME_RECONNECT_SUCCESS);
            });

            On(ApiEventTypes.LOGOUT, (s, p) =>
            {
                Stand(s.Account);
                s.Account.Room = null;
                s.Account = null;
            });

            On(ApiEventTypes.UPDATE_PASSWORD_FROM_PROFILE_REQUEST, (s, p) =>
            {
                var oldPassword = p.Read<string>();
                var newPassword = p.Read<string>();
                if (s.Account.Password != oldPassword || !ValidPassword.IsMatch(newPassword))
                {
                    s.Send(ApiEventTypes.UPDATE_PASSWORD_FROM_PROFILE_FAILURE);
                    return;
                }
                s.Account.Password = newPassword;
                s.Send(ApiEventTypes.UPDATE_PASSWORD_FROM_PROFILE_SUCCESS);
            });

            On(ApiEventTypes.UPDATE_FACEBOOK_PROFILE_REQUEST, (s, p) =>
            {
                var name = p.Read<string>();
                var password = p.Read<string>();
                var code = !s.Account.CanUpdateProfile ? UpdateFacebookProfileFailureCodes.ProfileUpdatedBefore
                    : !ValidUsername.IsMatch(name) ? UpdateFacebookProfileFailureCodes.InvalidUserName
                    : !ValidPassword.IsMatch(password) ? UpdateFacebookProfileFailureCodes.InvalidPassword
                    : State.Find(name) != null ? UpdateFacebookProfileFailureCodes.UnavailableUsername
                    : (UpdateFacebookProfileFailureCodes?)null;
                if (code != null)
                {
                    s.Send(ApiEventTypes.UPDATE_FACEBOOK_PROFILE_FAILURE, code.Value);
                    return;
                }
                s.Account.Name = name;
                s.Account.Password = password;
                s.Account.CanUpdateProfile = false;
                s.Send(ApiEventTypes.UPDATE_FACEBOOK_PROFILE_SUCCESS);
            });

            On(ApiEventTypes.GET_MAIN_PROFILE, (s, p) =>
            {
                var account = s.Account;
                var unreadMails = State.Mails.Count(m => m.To == account.Name && !m.IsRead);
                var unreadEvents = State.EventIds.Count(m => !account.ReadEvents.Contains(m));
                // the days of the daily bonus, until it is claimed that day
                var days = account.BonusClaimedDay == DateTime.Today ? 0 : account.ContinuousDays;
                s.Send(ApiEventTypes.GET_MAIN_PROFILE_RETURN,
                    (byte)unreadMails, account.Avatar, unreadEvents, (sbyte)days, account.FriendRequests.Count);
            });

            On(ApiEventTypes.CLAIM_CONTINOUS_DAILY_BONUS_REQUEST, (s, p) =>
            {
                var account = s.Account;
                if (account.BonusClaimedDay == DateTime.Today || account.ContinuousDays == 0 || account.IsFake)
                {
                    return;
                }
                account.BonusClaimedDay = DateTime.Today;
                account.Coins += State.DailyBonusAmount[Math.Min(account.ContinuousDays, State.DailyBonusAmount.Length) - 1];
                // the player is told its coins as they now are
                s.Send(ApiEventTypes.ADMIN_NOTIFY_USER_GET_NEW_MONEY, account.Coins);
            });

            On(ApiEventTypes.GET_BONUS_PERCENT_REQUEST, (s, p) => s.Send(ApiEventTypes.GET_BONUS_PERCENT_REQUEST, 0));
        }

        /// <summary>
        /// The account is logged in on the session: a session it had before is ended.
        /// </summary>
        void Attach(Session session, Account account)
        {
            var other = Online(account.Name);
            if (other != null && other != session)
            {
                other.Account = null;
                other.Send(ApiEventTypes.OTHER_SESSION_START);
                Log("{0} {1}", account.Name, other.TakeAnswered());
            }
            session.Account = account;
        }

        /// <summary>
        /// A player whose match still runs at his table is sent back to it (the resume data); else he stands up.
        /// </summary>
        void LogIn(Session session, Account account, string version)
        {
            Attach(session, account);
            var table = account.Table;
            if (table == null || table.Match == null)
            {
                Stand(account);
                account.Room = null;
            }
            if (account.LastLoginDay != DateTime.Today)
            {
                account.ContinuousDays = account.LastLoginDay == DateTime.Today.AddDays(-1) ? account.ContinuousDays + 1 : 1;
                account.LastLoginDay = DateTime.Today;
            }
            var data = new object[] { (sbyte)0, AddMoneyBonusTypes.ZERO_PERCENT, account.Coins, account.Name, version,
                account.Password, account.CanUpdateProfile, account.EloCoTuong, account.EloCoUp, account.IsFake };
            session.Send(ApiEventTypes.LOGIN_SUCCESS, account.Table == null ? data
                : data.Concat(new object[] { table.Room.Game, table.Room.Id, table.Id, table.Room.Mode }).ToArray());
        }
    }
}
