using System;
using System.Linq;
using Assets.Scripts.API.Enums;
using Assets.Scripts.Scenes.Mailbox;
using Assets.Scripts.Scenes.MainHall;
using Assets.Scripts.Scenes.Root;
using Assets.Scripts.Scenes.Shared;
using KyVuong.GameServer;
using Xunit;

namespace KyVuong.Tests
{
    /// <summary>
    /// The mailbox's jobs, from the client against the game server stand-in.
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
                // The server state is changed holding Server.Lock, as elsewhere in these tests.
                lock (game.Server.Lock)
                {
                    game.Server.State.Add("binh", "secret1", "ADR_binh");
                    game.Server.State.Mails.Add(new Mail { Id = "7", From = "binh", To = "an", Subject = "Chào", Content = "Hẹn chơi cờ tối nay", Date = DateTime.Now, Type = MailBoxTypes.Personal });
                }

                game.Click("btnMessages/button");
                // Inbox items are named by mail id.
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
                // The test keeps the server's own mail object, so the read and deleted flags are
                // seen as the server sets them.
                var mail = game.Server.State.Mails.First(m => m.Id == "7");
                Assert.True(mail.IsRead);

                game.Click("prefabReader(Clone)/btnDelete");
                game.Click("btnYes");
                Assert.True(game.WaitFor("Thư đã được xóa."));
                // Deletion reaches the server after the confirmation, hence the wait; only the
                // recipient's side is marked.
                Assert.True(Game.Run(() => mail.DeletedByRecipient));
                Assert.False(mail.DeletedBySender);
            }
        }

        [Fact]
        public void TheMainHallBadgeFollowsReading()
        {
            using (var game = new Game())
            {
                // Added before the client starts, the mail is waiting when the account is made, so
                // the first main hall shows the badge.
                game.Server.State.Mails.Add(new Mail { Id = "7", From = "binh", To = "an", Subject = "Chào", Content = "Hẹn chơi cờ tối nay", Date = DateTime.Now, Type = MailBoxTypes.Personal });
                game.Start();
                game.Register("an", "secret1");
                var hall = ScreenManager.Active.GetCurrentScene<MainHallController>();
                Assert.True(Game.Run(() => hall.btnMessages.noticeIcon.gameObject.activeSelf));

                game.Click("btnMessages/button");
                Assert.True(game.WaitFor("lstInbox/content/7"));
                var inbox = ScreenManager.Active.GetCurrentScene<MailboxController>().lstInbox;
                Assert.True(inbox.newAlert.activeSelf);
                game.Click("lstInbox/content/7");
                Assert.True(game.WaitFor("prefabReader(Clone)/lblContent"));
                // Opening the only unread mail clears the inbox alert; the hall badge follows once
                // the hall is shown again.
                Assert.False(inbox.newAlert.activeSelf);
                game.Click("prefabReader(Clone)/dialog/btnClose");
                game.Click("MailboxController/btnBack");
                Assert.True(Game.Run(() => Game.Shown(SceneIds.MainHall)));
                Assert.False(hall.btnMessages.noticeIcon.gameObject.activeSelf);
            }
        }

        [Fact]
        public void ReplyAndForwardFillTheComposerAndEachMissingFieldOrWrongRecipientIsSaid()
        {
            using (var game = new Game())
            {
                game.Start();
                game.Register("an", "secret1");
                lock (game.Server.Lock)
                {
                    game.Server.State.Add("binh", "secret1", "ADR_binh");
                    game.Server.State.Mails.Add(new Mail { Id = "7", From = "binh", To = "an", Subject = "Chào", Content = "Hẹn chơi cờ tối nay", Date = DateTime.Now, Type = MailBoxTypes.Personal });
                    game.Server.State.Mails.Add(new Mail { Id = "8", From = "an", To = "binh", Subject = "Hẹn", Content = "Tối nay", Date = DateTime.Now, Type = MailBoxTypes.Personal });
                }

                game.Click("btnMessages/button");
                Assert.True(game.WaitFor("lstInbox/content/7"));
                game.Click("lstInbox/content/7");
                Assert.True(game.WaitFor("prefabReader(Clone)/btnReply"));
                game.Click("btnReply");
                // Reply puts "RE:" directly before the original subject and fills the recipient
                // with the sender.
                Assert.True(game.WaitFor("prefabComposer(Clone)/txtSubject [input] RE:Chào"));
                Assert.True(game.Shows("prefabComposer(Clone)/txtTo [input] binh"));

                // Each row is recipient, subject, content and the expected message: empty
                // recipient, oneself, empty subject, empty content, unknown player.
                foreach (var send in new[]
                {
                    new[] { "", "RE:Chào", "Đồng ý", "Bạn chưa nhập tên người nhận." },
                    new[] { "an", "RE:Chào", "Đồng ý", "Bạn không thể gửi thư cho chính mình." },
                    new[] { "binh", "", "Đồng ý", "Bạn chưa nhập tiêu đề thư." },
                    new[] { "binh", "RE:Chào", "", "Bạn chưa nhập nội dung thư." },
                    new[] { "zz", "RE:Chào", "Đồng ý", "Người chơi zz không tồn tại." }
                })
                {
                    game.Type("txtTo", send[0]);
                    game.Type("txtSubject", send[1]);
                    game.Type("txtContent", send[2]);
                    game.Click("btnSend");
                    Assert.True(game.WaitFor(send[3]));
                }
                // The unknown player comes back from the server as a failure, and no attempt adds
                // a mail.
                Assert.Contains("an SEND_MAIL_REQUEST -> SEND_MAIL_FAILURE", game.Log.ToString());
                Assert.Equal(2, game.Server.State.Mails.Count);

                game.Click("btnCancel");
                game.Click("tabSent");
                game.Click("lstSent/content/8");
                // On a sent mail the reply button reads "Chuyển" and forwards: a "FW:" subject
                // with the content copied.
                Assert.True(game.WaitFor("prefabReader(Clone)/lblReply Chuyển"));
                game.Click("btnReply");
                Assert.True(game.WaitFor("prefabComposer(Clone)/txtSubject [input] FW:Hẹn"));
                Assert.True(game.Shows("prefabComposer(Clone)/txtContent [input] Tối nay"));
            }
        }
    }
}
