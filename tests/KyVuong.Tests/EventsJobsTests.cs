using System.IO;
using Assets.Scripts.Scenes.MainHall;
using Assets.Scripts.Scenes.Root;
using Assets.Scripts.Scenes.Shared;
using Xunit;

namespace KyVuong.Tests
{
    /// <summary>
    /// The event announcements, from the client against the game server stand-in.
    /// </summary>
    public class EventsJobsTests
    {
        [Fact]
        public void EventsListWithTheirIconsAndReadingThemClearsTheBadge()
        {
            using (var game = new Game())
            {
                var device = game.Start();
                game.Register("an", "secret1");
                OpenEvents(game);
                // The two event icons are stored as two files in the device's cache folder. The
                // folder may not exist until the list has loaded, so its existence is checked
                // before counting.
                Assert.True(Game.Run(() => Directory.Exists(Path.Combine(device, "cache")) && Directory.GetFiles(Path.Combine(device, "cache")).Length == 2));

                game.Click("prefabItem(Clone)#2");
                Assert.True(game.WaitFor("EventController/detail/lblTitle Đua top cuối tuần"));
                Assert.True(Game.Run(() => game.Log.ToString().Contains("http GET /event2.html -> 200")));
                game.Click("EventController/btnBack");
                Assert.True(game.WaitFor("EventController/list/content/prefabItem(Clone)"));
                game.Click("prefabItem(Clone)");
                // Both items have now been opened, the second and then the first, so the account
                // holds exactly two read events.
                Assert.True(Game.Run(() => game.Account("an").ReadEvents.Count == 2));

                game.Click("EventController/btnBack");
                game.Click("EventController/btnBack");
                Assert.True(Game.Run(() => ScreenManager.Active.CurrentSceneId == SceneIds.MainHall && !ScreenManager.Active.isSwitching));
                // The badge goes off only after every listed event has been read and the main hall
                // is fully back on screen.
                Assert.False(ScreenManager.Active.GetCurrentScene<MainHallController>().btnAnnoucements.noticeIcon.gameObject.activeSelf);
            }
        }

        [Fact]
        public void APageThatCannotLoadIsToldOf()
        {
            // The edit runs before the server loads its data. It points the second event's link at
            // a page that does not load, so opening that event shows the error text.
            using (var game = new Game(data => File.WriteAllText(Path.Combine(data, "events.html"),
                File.ReadAllText(Path.Combine(data, "events.html")).Replace("/event2.html", "/missing.html"))))
            {
                game.Start();
                game.Register("an", "secret1");
                OpenEvents(game);
                game.Click("prefabItem(Clone)#2");
                Assert.True(game.WaitFor("Không xem được nội dung thông báo. Vui lòng thử lại sau."));
            }
        }

        static void OpenEvents(Game game)
        {
            game.Click("btnAnnoucements/button");
            Assert.True(game.WaitFor("EventController/list/content/prefabItem(Clone)"));
        }
    }
}
