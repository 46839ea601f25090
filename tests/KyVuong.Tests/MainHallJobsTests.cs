/*
 * Checks the main hall after log-in against the test server. The tests change the server-side
 * account or mail store, log out and back in so the client reads the changes, then inspect badges,
 * dialogs, room choice, saved switches and mail. Changes to Server.State happen under Server.Lock,
 * and ReturnToMainHall waits until the main hall is fully switched in before a test looks at it.
 */
using System;
using System.IO;
using System.Linq;
using Assets.Scripts;
using Assets.Scripts.API.Enums;
using Assets.Scripts.Scenes.MainHall;
using Assets.Scripts.Scenes.Root;
using Assets.Scripts.Scenes.Shared;
using KyVuong.GameServer;
using UnityEngine;
using Xunit;

namespace KyVuong.Tests
{
    /// <summary>
    /// The main hall's jobs, from the client against the game server stand-in.
    /// </summary>
    public class MainHallJobsTests
    {
        /// <summary>
        /// The Elo, friend request and mail are added after registering, so they only show after
        /// ReturnToMainHall. The three notice icons are then read straight from the
        /// MainHallController.
        /// </summary>
        [Fact]
        public void DashboardShowsTheAccountAndItsBadges()
        {
            using (var game = new Game())
            {
                game.Start();
                game.Register("an", "secret1");
                var account = game.Account("an");
                account.EloCoTuong = 1500;
                account.FriendRequests.Add("binh");
                lock (game.Server.Lock)
                    game.Server.State.Mails.Add(new Mail { Id = "1", From = "binh", To = "an", Subject = "Chào", Content = "…", Type = MailBoxTypes.Personal });

                ReturnToMainHall(game);
                // The rating 1500 is shown with a dot separator, as 1.500.
                Assert.True(game.WaitFor("lblEloCoTuong 1.500"));
                var hall = ScreenManager.Active.GetCurrentScene<MainHallController>();
                Assert.True(hall.btnMessages.noticeIcon.gameObject.activeSelf);
                Assert.True(hall.btnFriends.noticeIcon.gameObject.activeSelf);
                Assert.True(hall.btnAnnoucements.noticeIcon.gameObject.activeSelf);
            }
        }

        /// <summary>
        /// The first log-in of a day shows the day count and adds 100 coins. A second log-in on the
        /// same day shows no bonus dialog. Backdating both LastLoginDay and BonusClaimedDay to
        /// yesterday makes the next log-in day two, which adds 200 more, for StartCoins + 300 in
        /// all.
        /// </summary>
        [Fact]
        public void DailyBonusIsClaimedOnceADayAndTheDaysCountUp()
        {
            using (var game = new Game())
            {
                game.Start();
                game.Register("an", "secret1");
                Assert.True(game.WaitFor("prefabHighlight(Clone)/lblDays 1 Ngày"));
                Assert.True(Game.Run(() => game.Account("an").Coins == Account.StartCoins + 100));

                // the next log-in that day brings no bonus
                ReturnToMainHall(game);
                // The condition never holds, so this just lets the client run for 1, long enough
                // for a bonus dialog to appear if one were coming.
                Game.Run(() => false, 1);
                Assert.False(game.Shows("prefabHighlight(Clone)"));
                Assert.Equal(Account.StartCoins + 100, game.Account("an").Coins);

                // a log-in the next day is the second day
                game.Account("an").LastLoginDay = DateTime.Today.AddDays(-1);
                game.Account("an").BonusClaimedDay = DateTime.Today.AddDays(-1);
                ReturnToMainHall(game);
                Assert.True(game.WaitFor("prefabHighlight(Clone)/lblDays 2 Ngày"));
                Assert.True(Game.Run(() => game.Account("an").Coins == Account.StartCoins + 300));
            }
        }

        /// <summary>
        /// The news list opens only once the daily bonus dialog is closed. Ticking the hide box and
        /// closing stores today's date, and the next log-in that day opens no news.
        /// </summary>
        [Fact]
        public void DailyNewsOpensUntilHiddenForToday()
        {
            using (var game = new Game())
            {
                game.Start();
                game.Register("an", "secret1");
                Assert.True(game.WaitFor("prefabDailyBonusDialog(Clone)/dialog/btnClose"));
                game.Click("prefabDailyBonusDialog(Clone)/dialog/btnClose");
                Assert.True(game.WaitFor("lstNews/layout/prefabItem(Clone) [button] Chào mừng"));

                game.Click("chkHideNews");
                game.Click("prefabDailyNewsDialog(Clone)/btnClose");
                Assert.Equal(DateTime.Today, Globals.Settings.NewsSkipDate);

                ReturnToMainHall(game);
                Game.Run(() => false, 1);
                Assert.False(game.Shows("prefabDailyNewsDialog"));
            }
        }

        /// <summary>
        /// The mode button index is 1 for Fast and 2 for Slow. The server must have put the account
        /// in a room of the same game and mode.
        /// </summary>
        [Theory]
        [InlineData("btnCoTuongNhanh", "Cờ Tướng Nhanh", GameIds.CoTuong, GameModes.Fast)]
        [InlineData("btnCoUpCham", "Cờ Úp Chậm", GameIds.CoUp, GameModes.Slow)]
        public void GameButtonOpensTheHallOfThatGameAndSpeed(string button, string label, GameIds id, GameModes mode)
        {
            using (var game = new Game())
            {
                game.Start();
                game.Register("an", "secret1");
                game.Click(button);

                Assert.True(game.WaitFor("gameModeController/btnMode" + (mode == GameModes.Fast ? 1 : 2) + " [button] " + label));
                lock (game.Server.Lock)
                {
                    var room = game.Server.Online("an").Account.Room;
                    Assert.Equal(id, room.Game);
                    Assert.Equal(mode, room.Mode);
                }
            }
        }

        /// <summary>
        /// Start(device) restarts on the same device folder, so the switches read back are the
        /// stored ones. Sound was never touched and stays on.
        /// </summary>
        [Fact]
        public void SoundMusicAndVibrationSwitchesAreKept()
        {
            using (var game = new Game())
            {
                var device = game.Start();
                game.Register("an", "secret1");
                game.Click("footer/btnOptions");
                game.Click("chkMusic");
                game.Click("chkViberation");
                Assert.True(game.Shows("chkMusic [button] Tắt nhạc nền"));
                Assert.False(Globals.Audio.MusicEnabled);

                game.Start(device);
                Assert.False(Globals.Audio.MusicEnabled);
                Assert.False(Globals.Settings.VibrateEnabled);
                Assert.True(Globals.Audio.SoundEnabled);
            }
        }

        /// <summary>
        /// The report button is checked only through the mailto URL it writes to the console. The
        /// mail is then sent straight through the client's network layer to the configured admin
        /// account, which the server stores with To equal to "admin".
        /// </summary>
        [Fact]
        public void ReportOpensTheMailAppAndMailToTheAdminLandsInItsInbox()
        {
            using (var game = new Game())
            {
                game.Start();
                game.Register("an", "secret1");
                game.Click("footer/btnOptions");
                var output = new StringWriter();
                var console = Console.Out;
                Console.SetOut(output);
                game.Click("btnReport");
                Console.SetOut(console);
                Assert.Contains("OpenURL mailto:support@chess-support.example", output.ToString());

                Globals.Net.Out.SendMail(Globals.Settings.AdminAccount, "Góp ý", "Thêm bàn chơi nhanh", null, null);
                Assert.True(Game.Run(() => game.Log.ToString().Contains("an SEND_MAIL_REQUEST -> SEND_MAIL_SUCCESS")));
                lock (game.Server.Lock)
                    Assert.Contains(game.Server.State.Mails, m => m.To == "admin" && m.From == "an" && m.Content == "Thêm bàn chơi nhanh");
            }
        }

        /// <summary>
        /// Logs out and in again: the first main hall after a log-in.
        /// </summary>
        static void ReturnToMainHall(Game game)
        {
            // Waits for both the MainHall scene id and the end of the scene switch, so later
            // checks do not see a half-built screen.
            game.LogOut();
            game.LogIn("an", "secret1");
            Assert.True(Game.Run(() => ScreenManager.Active.CurrentSceneId == SceneIds.MainHall && !ScreenManager.Active.isSwitching));
        }
    }
}
