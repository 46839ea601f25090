// Stand-in for the Kỳ Vương game server: mail between players (and to the admin account, the players' feedback).
using System;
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
                State.Mails.Add(new Mail
                {
                    Id = (State.Mails.Count + 1).ToString(),
                    From = s.Account.Name,
                    To = to.Name,
                    Subject = subject,
                    Content = content,
                    Date = DateTime.Now,
                    Type = MailBoxTypes.Personal
                });
                s.Send(ApiEventTypes.SEND_MAIL_SUCCESS);
            });
        }
    }
}
