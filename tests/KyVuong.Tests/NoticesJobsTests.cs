using Assets.Scripts.Scenes.MainHall;
using Assets.Scripts.Scenes.Root;
using Assets.Scripts.Scenes.Shared;
using KyVuong.GameServer;
using Xunit;

namespace KyVuong.Tests
{
    /// <summary>
    /// The system notices: the admin's pushes, sent by the stand-in's operator lines, reach the client.
    /// </summary>
    public class NoticesJobsTests
    {
        [Fact]
        public void AnAdminMessageScrollsInTheMarquee()
        {
            using (var game = new Game())
            {
                game.Start();
                game.Register("an", "secret1");
                game.Server.Operator("notify Tối nay có giải đấu");
                Assert.True(game.WaitFor("marquee-notice(Clone)/txtContent Tối nay có giải đấu"));
            }
        }

        [Fact]
        public void ANoticeWaitsWhileTheOneBeforeScrolls()
        {
            using (var game = new Game())
            {
                game.Start();
                game.Register("an", "secret1");
                game.Server.Operator("notify Tối nay có giải đấu");
                Assert.True(game.WaitFor("marquee-notice(Clone)/txtContent Tối nay có giải đấu"));
                var text = RootScene.Active.marquee.txtContent.rectTransform;
                // Once the text has moved left of 400 it is scrolling, and x records where it was.
                Assert.True(Game.Run(() => text.anchoredPosition.x < 400));
                var x = text.anchoredPosition.x;

                // the first scrolls on (it is not started again) and the second waits its turn
                game.Server.Operator("notify Giải đấu bắt đầu lúc 20 giờ");
                // A restarted marquee would send the text back instead of further left.
                Game.Run(() => false, 0.3);
                Assert.True(text.anchoredPosition.x < x);
                Assert.True(game.Shows("marquee-notice(Clone)/txtContent Tối nay có giải đấu"));
                Assert.True(game.WaitFor("marquee-notice(Clone)/txtContent Giải đấu bắt đầu lúc 20 giờ"));
            }
        }

        [Fact]
        public void MaintenanceMoneyNewEventsAndAResetAreTold()
        {
            using (var game = new Game())
            {
                game.Start();
                // Server state changes are made under its lock. Marking every existing event as
                // read leaves the badge off until a new one appears.
                lock (game.Server.Lock)
                    game.Server.State.Add("an", "secret1", "ADR_an").ReadEvents.UnionWith(game.Server.State.EventIds);
                game.LogIn("an", "secret1");
                // The 100 first-day bonus arriving shows the log-in has finished.
                Assert.True(Game.Run(() => game.Account("an").Coins == Account.StartCoins + 100 && ScreenManager.Active.CurrentSceneId == SceneIds.MainHall));
                var badge = ScreenManager.Active.GetCurrentScene<MainHallController>().btnAnnoucements.noticeIcon.gameObject;

                game.Server.Operator("close 15 Nâng cấp máy chủ.");
                // The 15 minutes fill the fixed sentence, and the reason follows on a new line.
                Assert.True(game.WaitFor("lblContent Máy chủ sẽ tạm dừng để bảo trì sau 15 phút.\r\nNâng cấp máy chủ."));

                game.Server.Operator("money an 500");
                // Dots group thousands in the footer's coin count.
                Assert.True(game.WaitFor("footer/lblCoins 10.600"));

                Assert.False(badge.activeSelf);
                game.Server.Operator("event 3");
                Assert.True(Game.Run(() => badge.activeSelf));

                game.Server.Operator("reset");
                Assert.True(game.WaitFor("lblContent Máy chủ đã khởi động lại. Vui lòng đăng nhập lại."));
                Assert.Equal(SceneIds.Login, ScreenManager.Active.CurrentSceneId);
            }
        }
    }
}
