/*
 * Exercises the leaderboards from the client: the richest board, the Cờ Tướng Elo board and its
 * weekly rising view, and what happens to labels of scenes already left. Players and match results
 * are added straight into the server's state under game.Server.Lock. Screen lines are then awaited
 * through the Game helper. The last test switches the static ScreenManager.USE_CACHE off and
 * restores it in a finally block, so later tests keep cached scenes.
 */
using System;
using Assets.Scripts.API.Enums;
using Assets.Scripts.Scenes;
using Assets.Scripts.Scenes.MainHall;
using Assets.Scripts.Scenes.Profile;
using Assets.Scripts.Scenes.Root;
using Assets.Scripts.Scenes.Shared;
using Assets.Scripts.Scenes.TopPlayers;
using KyVuong.GameServer;
using Xunit;

namespace KyVuong.Tests
{
    /// <summary>
    /// The leaderboards, from the client against the game server stand-in.
    /// </summary>
    public class TopPlayersJobsTests
    {
        [Fact]
        public void TheRichestLeadAndARowOpensThatPlayersProfile()
        {
            using (var game = new Game())
            {
                game.Start();
                game.Register("an", "secret1");
                // an ends up with StartCoins + 100, which the board shows as 10.100, so StartCoins
                // is 10000.
                Assert.True(Game.Run(() => game.Account("an").Coins == Account.StartCoins + 100));
                lock (game.Server.Lock)
                    game.Server.State.Add("binh", "secret1", "ADR_binh").Coins = 50000;

                game.Click("btnTopRanks");
                Assert.True(game.WaitFor("TopPlayersController/player/lblPosition 2"));
                Assert.True(game.Shows("TopPlayersController/lblTitle Top đại gia"));
                Assert.True(game.Shows("player/lblValue 10.100"));
                Assert.True(game.Shows("lstPlayers/layout/prefabItem(Clone) [button] binh"));

                // The first row is binh, the leader, and clicking it opens binh's profile dialog.
                game.Click("lstPlayers/layout/prefabItem(Clone)");
                Assert.True(Game.Run(() => UI.GetDialog<ProfileDialogNew>() != null));
                Assert.Equal("binh", UI.GetDialog<ProfileDialogNew>().profile.Params.PlayerName);
            }
        }

        [Fact]
        public void AnEloBoardLeavesWhoHasNotPlayedUnrankedAndItsRisingViewCountsTheWeek()
        {
            using (var game = new Game())
            {
                game.Start();
                game.Register("an", "secret1");
                game.Click("btnTopRanks");
                // Any position label means the default board has loaded before the tab is
                // switched.
                Assert.True(game.WaitFor("player/lblPosition "));
                game.Click("tabCoTuong");
                Assert.True(game.WaitFor("TopPlayersController/lblTitle Cao thủ cờ tướng"));
                // A player with no Cờ Tướng results has no rank, shown as ∞, and the default Elo
                // of 1.000.
                Assert.True(game.WaitFor("player/lblPosition ∞"));
                Assert.True(game.Shows("player/lblValue 1.000"));

                // an beat binh a month ago (+12 Elo) and this week (+11): the week's rise is the last match's
                lock (game.Server.Lock)
                {
                    game.Server.State.Add("binh", "secret1", "ADR_binh");
                    game.Server.State.Results.Add(new Result { Game = GameIds.CoTuong, Winner = "an", Loser = "binh", Date = DateTime.Now.AddDays(-30) });
                    game.Server.State.Results.Add(new Result { Game = GameIds.CoTuong, Winner = "an", Loser = "binh", Date = DateTime.Now });
                    // Worked Elo: 1000 + 12 + 11 = 1023, and the rising view must show only this
                    // week's 11.
                    game.Account("an").EloCoTuong = 1023;
                }
                game.Click("tabRising");
                Assert.True(game.WaitFor("player/lblPosition 1"));
                Assert.True(game.Shows("player/lblValue 11"));
            }
        }

        [Fact]
        public void ANameChangedAfterTheBoardIsLeftIsNotWrittenOnTheLeftScenes()
        {
            // scenes are not kept once left (ScreenManager's USE_CACHE off): the scene left is destroyed
            ScreenManager.USE_CACHE = false;
            // The finally block puts the static flag back even if an assertion throws.
            try
            {
                using (var game = new Game())
                {
                    game.Start();
                    // A Facebook login gives a generated user name that starts with "fb_".
                    game.Click("btnLoginFacebook");
                    Assert.True(game.WaitFor("lblUserName fb_"));
                    // The hall's name label is held on to, to check later that it is not rewritten
                    // after the scene is left.
                    var hall = ScreenManager.Active.GetCurrentScene<MainHallController>().lblUserName;
                    game.Click("btnTopRanks");
                    Assert.True(Game.Run(() => Game.Shown(SceneIds.TopPlayers)));
                    var board = ScreenManager.Active.GetCurrentScene<TopPlayersController>().player.lblUserName;
                    game.Click("TopPlayersController/btnBack");
                    // board == null becomes true once the left board's label has been destroyed,
                    // so this waits for the hall to replace the board.
                    Assert.True(Game.Run(() => Game.Shown(SceneIds.MainHall) && board == null));

                    // the Facebook account takes the name binh
                    game.LinkAccount("binh", "linked1");
                    Assert.True(game.Shows("MainHallController/lblUserName binh"));
                    // The destroyed board label and the old hall label both keep the former name.
                    // Only the hall shown after the link reads binh.
                    Assert.StartsWith("fb_", board.text);
                    Assert.StartsWith("fb_", hall.text);
                }
            }
            finally
            {
                ScreenManager.USE_CACHE = true;
            }
        }
    }
}
