// Stand-in for the Kỳ Vương game server: mail between players (and to the admin account, the players' feedback):
// sending, the inbox of each kind, the sent box, reading and deleting; the system mail the operator's line sends (mail NAME TEXT).
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.API;
using Assets.Scripts.API.Enums;

namespace KyVuong.GameServer
{
    public partial class Server
    {
        void MailHandlers()
        {
            On(ApiEventTypes.SEND_MAIL_REQUEST, (s, p) =>
            {
                var subject = p.Read<string>();
                var content = p.Read<string>();
                var to = State.Find(p.Read<string>());
                if (to == null)
                {
                    s.Send(ApiEventTypes.SEND_MAIL_FAILURE);
                    return;
                }
                AddMail(s.Account.Name, to, subject, content, MailBoxTypes.Personal);
                s.Send(ApiEventTypes.SEND_MAIL_SUCCESS);
            });

            On(ApiEventTypes.GET_INBOX_MAILS, (s, p) =>
            {
                var type = p.Read<MailBoxTypes>();
                var data = new List<object>();
                foreach (var mail in State.Mails.Where(m => m.To == s.Account.Name && m.Type == type && !m.DeletedByRecipient))
                {
                    data.AddRange(new object[] { mail.Id, mail.Date, mail.From, mail.Subject, mail.IsRead, mail.Content });
                }
                s.Send(ApiEventTypes.GET_INBOX_MAILS_RETURN, data.ToArray());
            });

            On(ApiEventTypes.GET_OUTBOX_MAILS, (s, p) =>
            {
                var data = new List<object>();
                foreach (var mail in State.Mails.Where(m => m.From == s.Account.Name && !m.DeletedBySender))
                {
                    data.AddRange(new object[] { mail.Id, mail.Date, mail.To, mail.Subject, mail.Content });
                }
                s.Send(ApiEventTypes.GET_OUTBOX_MAILS_RETURN, data.ToArray());
            });

            On(ApiEventTypes.GET_MAIL, (s, p) =>
            {
                var mail = Mine(s, p.Read<string>());
                if (mail == null)
                {
                    return;
                }
                if (mail.To == s.Account.Name)
                {
                    mail.IsRead = true;
                }
                s.Send(ApiEventTypes.GET_MAIL_RETURN, mail.Date, mail.From, mail.To, mail.Subject, mail.Content);
            });

            On(ApiEventTypes.DELETE_MAIL, (s, p) =>
            {
                var mail = Mine(s, p.Read<string>());
                if (mail != null)
                {
                    mail.DeletedByRecipient |= mail.To == s.Account.Name;
                    mail.DeletedBySender |= mail.From == s.Account.Name;
                }
            });
        }

        /// <summary>
        /// A new mail, in the recipient's inbox of its kind and in the sender's sent box.
        /// </summary>
        void AddMail(string from, Account to, string subject, string content, MailBoxTypes type)
        {
            State.Mails.Add(new Mail
            {
                Id = (State.Mails.Count + 1).ToString(),
                From = from,
                To = to.Name,
                Subject = subject,
                Content = content,
                Date = DateTime.Now,
                Type = type
            });
        }

        /// <summary>
        /// The operator's line mail NAME TEXT: a system mail from the admin account (the client's default S_adminaccount,
        /// which the settings page leaves as it is) in the player's inbox; false when there is no such player.
        /// </summary>
        bool SystemMail(string arg)
        {
            var words = arg.Split(new[] { ' ' }, 2);
            var to = State.Find(words[0]);
            if (to == null || words.Length < 2)
            {
                return false;
            }
            AddMail("admin", to, words[1], words[1], MailBoxTypes.SystemMail);
            Log("mail {0}: a system mail in the inbox", to.Name);
            return true;
        }

        /// <summary>
        /// A mail the player sent or received.
        /// </summary>
        Mail Mine(Session session, string id)
        {
            return State.Mails.FirstOrDefault(m => m.Id == id && (m.To == session.Account.Name || m.From == session.Account.Name));
        }
    }
}
