using System;
using System.Linq;
using Assets.Scripts.API.Enums;
using KyVuong.GameServer;
using Xunit;

namespace KyVuong.Tests
{
    /// <summary>
    /// The mailbox's jobs (48–49), from the client against the game server stand-in.
    /// </summary>
    public class MailJobsTests
    {
        [Fact]
        public void MailIsSentReadAndDeleted()
        {
            using (var game = new Game())
            {
                game.Start();
                game.Register("an", "secret1");
                lock (game.Server.Lock)
                {
                    game.Server.State.Add("binh", "secret1", "ADR_binh");
                    game.Server.State.Mails.Add(new Mail { Id = "7", From = "binh", To = "an", Subject = "Chào", Content = "Hẹn chơi cờ tối nay", Date = DateTime.Now, Type = MailBoxTypes.Personal });
                }

                game.Click("btnMessages/button");
                Assert.True(game.WaitFor("lstInbox/content/7"));
                game.Click("btnCompose");
                Assert.True(game.WaitFor("prefabComposer(Clone)/btnSend"));
                game.Type("txtTo", "binh");
                game.Type("txtSubject", "Trả lời");
                game.Type("txtContent", "Đồng ý");
                game.Click("btnSend");
                Assert.True(game.WaitFor("Thư đã được gửi tới binh ."));
                lock (game.Server.Lock)
                    Assert.Contains(game.Server.State.Mails, m => m.From == "an" && m.To == "binh" && m.Content == "Đồng ý");

                game.Click("lstInbox/content/7");
                Assert.True(game.WaitFor("prefabReader(Clone)/lblContent Hẹn chơi cờ tối nay"));
                var mail = game.Server.State.Mails.First(m => m.Id == "7");
                Assert.True(mail.IsRead);

                game.Click("prefabReader(Clone)/btnDelete");
                game.Click("btnYes");
                Assert.True(game.WaitFor("Thư đã được xóa."));
                Assert.True(Game.Run(() => mail.DeletedByRecipient));
                Assert.False(mail.DeletedBySender);
            }
        }
    }
}
