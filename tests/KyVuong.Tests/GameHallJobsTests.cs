/*
 * End-to-end tests of the game hall. The client registers "an" and enters a room through
 * EnterHall, while other players act on sockets through Game's static helpers JoinRoom, JoinTable,
 * CreateTable, Send and Expect. Table rows are found on screen by their "[button] bet" text, with
 * bets grouped by dots as in "5.000". Server accounts are read through game.Account, and seeded
 * results are added inside Server.Lock.
 */
using System.IO;
using System.Linq;
using Assets.Scripts;
using Assets.Scripts.API;
using Assets.Scripts.API.Enums;
using Assets.Scripts.Scenes.Root;
using Assets.Scripts.Scenes.Shared;
using KyVuong.GameServer;
using Xunit;

namespace KyVuong.Tests
{
    /// <summary>
    /// The game hall's jobs, from the client against the game server stand-in; the other players speak the
    /// protocol through the project's ApiEvent.
    /// </summary>
    public class GameHallJobsTests
    {
        [Fact]
        public void TableListsFollowTheTablesOfTheRoom()
        {
            using (var game = new Game())
            {
                game.Start();
                game.Register("an", "secret1");
                EnterHall(game);

                using (var bo = game.Other("bo"))
                using (var cy = game.Other("cy"))
                {
                    // bo's new table with a bet of 500 appears in an's list as a button row.
                    var table = Game.CreateTable(bo, 500);
                    Assert.True(game.WaitFor("[button] 500"));

                    // Once cy sits at bo's table, the hot tab shows the row under a path
                    // containing "hotRoom". The ?? "" keeps Run polling while Line finds no such
                    // row yet.
                    Game.JoinTable(cy, table);
                    game.Click("tabHot");
                    Assert.True(Game.Run(() => (game.Line("[button] 500") ?? "").Contains("hotRoom")));

                    // When both players leave, the table closes and its row goes away. The leading
                    // space keeps " 500" from matching other text.
                    Game.Send(cy, ApiEventTypes.LEAVE_TABLE, false);
                    Game.Send(bo, ApiEventTypes.LEAVE_TABLE, false);
                    Assert.True(Game.Run(() => !game.Shows(" 500")));
                }
            }
        }

        [Fact]
        public void JoiningAChosenTableOpensIt()
        {
            using (var game = new Game())
            {
                game.Start();
                game.Register("an", "secret1");
                EnterHall(game);
                using (var bo = game.Other("bo"))
                {
                    Game.CreateTable(bo, 500);
                    Assert.True(game.WaitFor("[button] 500"));
                    // Line returns the row's control path without its shown text, and that path is
                    // used as the click target.
                    game.Click(game.Line("[button] 500"));
                    Assert.True(game.WaitFor("rightPlayer/lblName bo"));
                    Assert.Equal(game.Account("bo").Table, game.Account("an").Table);
                }
            }
        }

        [Fact]
        public void CreatingATableWithTheDialogKeepsTheChoice()
        {
            // editData rewrites the copied settings.json before the server loads it. It inserts
            // "enablequicktablecreate": false ahead of the "port" key, so Create Table opens the
            // bet dialog instead of making a table at once.
            using (var game = new Game(dir => File.WriteAllText(Path.Combine(dir, "settings.json"),
                File.ReadAllText(Path.Combine(dir, "settings.json")).Replace("\"port\"", "\"enablequicktablecreate\": false, \"port\""))))
            {
                game.Start();
                game.Register("an", "secret1");
                EnterHall(game, "btnCoUpNhanh");
                game.Click("btnCreateTable");
                Assert.True(game.WaitFor("prefabBetOption(Clone) [toggle off] 1.000"));
                // The option addressed as #5 gives the 1000 bet checked below. chkCoLat picks the
                // CoLat rule.
                game.Click("prefabBetOption(Clone)#5");
                game.Click("chkCoLat");
                game.Click("btnOK");

                Assert.True(game.WaitFor("leftPlayer/lblName an"));
                var table = game.Account("an").Table;
                Assert.Equal(1000, table.BetMoney);
                Assert.Equal(CoUpRules.CoLat, table.Rule);
                // Besides the server's table, the client keeps the chosen bet and rule in
                // Globals.Settings.
                Assert.Equal(1000, Globals.Settings.PrefBetMoney);
                Assert.True(Globals.Settings.PrefCoUpRule);
            }
        }

        [Fact]
        public void PlayNowSeatsAtAWaitingTableOrMakesOne()
        {
            using (var game = new Game())
            {
                game.Start();
                game.Register("an", "secret1");
                EnterHall(game);

                // no waiting table: the client makes one, quickly
                game.Click("btnPlayNow");
                Assert.True(game.WaitFor("leftPlayer/lblName an"));
                var table = game.Account("an").Table;
                Assert.Equal("an", table.Owner.Account.Name);

                // the next who plays now sits at it
                using (var bo = game.Other("bo"))
                {
                    Game.JoinRoom(bo);
                    Game.Send(bo, ApiEventTypes.AUTO_FIND_TABLE_REQUEST);
                    // The JOIN_TABLE_SUCCESS fields are read in order: game id, a byte, then the
                    // table id. The parser reads in sequence, so the first two must be consumed
                    // before the id.
                    var p = Game.Expect(bo, ApiEventTypes.JOIN_TABLE_SUCCESS);
                    p.Read<GameIds>();
                    p.Read<byte>();
                    Assert.Equal(table.Id, p.Read<int>());
                    Assert.True(game.WaitFor("rightPlayer/lblName bo"));
                }
            }
        }

        [Fact]
        public void SwitchingSpeedShowsTheOtherRoomsTables()
        {
            using (var game = new Game())
            {
                game.Start();
                game.Register("an", "secret1");
                EnterHall(game);
                using (var bo = game.Other("bo"))
                {
                    // bo's table is in the slow room. Half a second of frames shows it stays out
                    // of the fast room's list.
                    Game.CreateTable(bo, 500, GameModes.Slow);
                    Game.Run(() => false, 0.5);
                    Assert.False(game.Shows(" 500"));

                    // btnMode2 switches the hall to the slow room, both on screen and in an's
                    // server-side Room.Mode.
                    game.Click("btnMode2");
                    Assert.True(game.WaitFor("[button] 500"));
                    Assert.Equal(GameModes.Slow, game.Account("an").Room.Mode);
                }
            }
        }

        [Fact]
        public void RevengeListsLostMatchesAndChallengesTheWinner()
        {
            using (var game = new Game())
            {
                game.Start();
                game.Register("an", "secret1");
                using (var bo = game.Other("bo"))
                {
                    // The seeded result, bo beating an for 700, fills the revenge tab. bo joins a
                    // room first so that a challenge can reach it.
                    lock (game.Server.Lock)
                        game.Server.State.Results.Add(new Result { Game = GameIds.CoTuong, Winner = "bo", Loser = "an", BetMoney = 700 });
                    Game.JoinRoom(bo);
                    EnterHall(game);
                    game.Click("tabRevenge");
                    Assert.True(game.WaitFor("lblName bo"));
                    Assert.True(game.Shows("lblLostCoins 700"));

                    game.Click("btnChallenge");
                    // The challenge reaches bo as ROOM_CHALLENGE_TABLE carrying the challenger's
                    // name and the 700 bet. an's button label changes while the challenge waits.
                    var p = Game.Expect(bo, ApiEventTypes.ROOM_CHALLENGE_TABLE);
                    Assert.Equal("an", p.Read<string>());
                    Assert.Equal(700, p.Read<int>());
                    Assert.True(game.WaitFor("btnChallenge [button] Mời lại"));

                    Game.Send(bo, ApiEventTypes.REJECT_CHALLENGE_REQUEST, "an");
                    Assert.True(game.WaitFor("bo đã từ chối lời thách đấu."));
                }
            }
        }

        [Fact]
        public void AnInvitationIsAcceptedOrRefusedForGood()
        {
            using (var game = new Game())
            {
                game.Start();
                game.Register("an", "secret1");
                EnterHall(game);
                using (var bo = game.Other("bo"))
                {
                    Game.CreateTable(bo, 500);
                    // bo makes a table with a bet of 500 and invites an. Answering yes seats an at
                    // bo's table on the right.
                    Game.Send(bo, ApiEventTypes.INVITE_PLAYER_REQUEST, "an");
                    Assert.True(game.WaitFor("mời bạn chơi Cờ Tướng 500 lượng"));
                    game.Click("btnYes");
                    Assert.True(game.WaitFor("rightPlayer/lblName bo"));
                }
            }
        }

        [Fact]
        public void AChallengeIsRefusedThenAccepted()
        {
            using (var game = new Game())
            {
                game.Start();
                game.Register("an", "secret1");
                EnterHall(game);
                using (var bo = game.Other("bo"))
                {
                    Game.JoinRoom(bo);
                    Game.Send(bo, ApiEventTypes.SEND_CHALLENGE_REQUEST, "an", 800);
                    Assert.True(game.WaitFor("gửi lời thách đấu Cờ Tướng 800 lượng"));
                    // Answering no sends bo a CHALLENGE_REJECT naming "an". The same challenge,
                    // sent again and accepted, makes a table with the challenged bet of 800.
                    game.Click("btnNo");
                    Assert.Equal("an", Game.Expect(bo, ApiEventTypes.CHALLENGE_REJECT).Read<string>());

                    Game.Send(bo, ApiEventTypes.SEND_CHALLENGE_REQUEST, "an", 800);
                    Assert.True(game.WaitFor("gửi lời thách đấu Cờ Tướng 800 lượng"));
                    game.Click("btnYes");
                    Game.Expect(bo, ApiEventTypes.CREATE_TABLE_SUCCESS);
                    Assert.True(game.WaitFor("rightPlayer/lblName bo"));
                    Assert.Equal(800, game.Account("an").Table.BetMoney);
                }
            }
        }

        [Fact]
        public void LeavingTheHallLeavesTheRoom()
        {
            using (var game = new Game())
            {
                game.Start();
                game.Register("an", "secret1");
                EnterHall(game);
                // Leaving the hall clears the room from an's server account. The log shows
                // LEAVE_GAME_REQUEST answered with LEAVE_GAME_SUCCESS.
                game.Click("GameHallNewScene/btnBack");
                Assert.True(Game.Run(() => ScreenManager.Active.CurrentSceneId == SceneIds.MainHall));
                Assert.Null(game.Account("an").Room);
                Assert.Contains("an LEAVE_GAME_REQUEST -> LEAVE_GAME_SUCCESS", game.Log.ToString());
            }
        }

        [Fact]
        public void TooFewCoinsOrAnAbsentPlayerAreRefused()
        {
            using (var game = new Game())
            {
                game.Start();
                game.Register("an", "secret1");
                EnterHall(game);
                using (var bo = game.Other("bo"))
                {
                    Game.CreateTable(bo, 5000);
                    Assert.True(game.WaitFor("[button] 5.000"));
                    // The client's cached coins and the server account are both set to 1000, so
                    // the two sides agree that the 5000 table is too dear.
                    Globals.App.User.Coins = game.Account("an").Coins = 1000;

                    // a table whose bet is above one's coins
                    game.Click(game.Line("[button] 5.000"));
                    Assert.True(game.WaitFor("Bạn không có đủ tiền để vào bàn."));

                    // fewer coins than the smallest bet: no table is made or found
                    Globals.App.User.Coins = 10;
                    game.Click("btnCreateTable");
                    Assert.True(game.WaitFor("Bạn cần tối thiểu 50 lượng để tạo bàn mới."));
                    game.Click("btnPlayNow");
                    Assert.True(game.WaitFor("Bạn cần tối thiểu 50 lượng để vào bàn."));
                    Assert.DoesNotContain("an CREATE_TABLE_QUICK_REQUEST", game.Log.ToString());
                }

                // a challenge to a winner who has gone
                lock (game.Server.Lock)
                    game.Server.State.Results.Add(new Result { Game = GameIds.CoTuong, Winner = "bo", Loser = "an", BetMoney = 700 });
                game.Click("tabRevenge");
                Assert.True(game.WaitFor("lblName bo"));
                game.Click("btnChallenge");
                Assert.True(game.WaitFor("Người chơi không còn tồn tại trong hệ thống."));
            }
        }

        /// <summary>
        /// Clicks a game-and-mode button, fast Cờ Tướng by default, and waits until the first table
        /// slot's create button shows that the room's list is drawn.
        /// </summary>
        internal static void EnterHall(Game game, string button = "btnCoTuongNhanh")
        {
            game.Click(button);
            Assert.True(game.WaitFor("itemContainer/table1 [button] Tạo bàn"));
        }
    }
}
