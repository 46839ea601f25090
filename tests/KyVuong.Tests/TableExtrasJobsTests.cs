/*
 * Exercises the table's side features from the client, while the other players are raw sockets
 * from game.Other that speak the protocol through Game.Send and Game.Expect. Server accounts,
 * results and tables are read or changed under game.Server.Lock. Challenger seats one opponent at
 * the client player's own table. Watch makes the client an observer of a match already running
 * between two sockets. Position reads a player's seat from the server, and the tests compare it
 * with the seat byte carried in packets. Each socket is disposed by the test that asked for it.
 */
using System;
using System.Net.Sockets;
using Assets.Scripts;
using Assets.Scripts.API;
using Assets.Scripts.API.Enums;
using Assets.Scripts.Scenes.InGameNew;
using Assets.Scripts.Scenes.Root;
using Assets.Scripts.Scenes.Shared;
using KyVuong.GameServer;
using Xunit;

namespace KyVuong.Tests
{
    /// <summary>
    /// The rest of the table's jobs: switching tables, kicking, chat, forbidding the observers' comments, the gold
    /// chest and buying a missing wand, from the client against the game server stand-in; the other players speak the protocol.
    /// </summary>
    public class TableExtrasJobsTests
    {
        /// <summary>
        /// Item ids used as keys of Account.Items, whose values are expiry times; DateTime.MaxValue
        /// grants an item that never expires.
        /// </summary>
        const byte PreventKick = 9, ForbidChat = 10, AllowChat = 11;

        [Fact]
        public void SwitchingToAnotherWaitingTableLeavesThisOne()
        {
            using (var game = new Game())
            {
                game.Start();
                game.Register("an", "secret1");
                GameHallJobsTests.EnterHall(game);
                game.Click("btnCreateTable");
                Assert.True(game.WaitFor("leftPlayer/lblName an"));
                // The table an made is kept so the test can check it is gone from its room once an
                // leaves it empty.
                var first = game.Account("an").Table;
                using (var bo = game.Other("bo"))
                {
                    // bo opens a table with a 500 stake, and the waiting-room dialog and hall then
                    // list it by that amount.
                    Game.CreateTable(bo, 500);
                    game.Click("btnViewWaitingRoom");
                    Assert.True(game.WaitFor("prefabWaitingRoomDialog(Clone)/waitingRoom/itemContainer/table1 [button] 500"));
                    game.Click("prefabWaitingRoomDialog(Clone)/waitingRoom/itemContainer/table1");
                    Assert.True(game.WaitFor("rightPlayer/lblName bo"));
                    Assert.Equal(game.Account("bo").Table, game.Account("an").Table);
                    // an's first table had no one else at it, so the server drops it from the room
                    // when an switches.
                    Assert.DoesNotContain(first, first.Room.Tables);
                }
            }
        }

        [Fact]
        public void AKickedPlayerGoesBackToTheHallOfferedTheAntiKickWand()
        {
            using (var game = new Game())
            {
                game.Start();
                game.Register("an", "secret1");
                GameHallJobsTests.EnterHall(game);
                using (var bo = game.Other("bo"))
                {
                    Game.CreateTable(bo, 500);
                    Assert.True(game.WaitFor("[button] 500"));
                    // game.Line resolves the full screen line that ends with the text, so the
                    // click hits bo's table listed by its stake.
                    game.Click(game.Line("[button] 500"));
                    Assert.True(game.WaitFor("rightPlayer/lblName bo"));

                    // bo owns the table, so bo's kick request carries the seat of the player to
                    // remove.
                    Game.Send(bo, ApiEventTypes.KICK_PLAER_REQUEST, Position(game, "an"));
                    Assert.True(game.WaitFor("Bạn đã bị chủ bàn đuổi khỏi bàn. Bạn có muốn mua bảo bối bảo vệ không?"));
                    Assert.True(Game.Shown(SceneIds.GameHall));
                    // The server has taken an off the table, as well as the client returning to
                    // the hall.
                    Assert.Null(game.Account("an").Table);
                }
            }
        }

        [Fact]
        public void ChatReachesEveryoneAtTheTable()
        {
            using (var game = new Game())
            {
                game.Start();
                game.Register("an", "secret1");
                using (var bo = Challenger(game, "bo"))
                {
                    game.Click("btnChats");
                    game.Type("txtNewMessage", "chào");
                    // Adding the emoticon appends ":)" to the typed text, which is why bo receives
                    // "chào :)".
                    game.Click("prefabEmoticon(Clone)");
                    game.Click("btnSend");
                    // The TABLE_CHAT_RETURN payload is the sender's seat byte followed by the
                    // message string.
                    var p = Game.Expect(bo, ApiEventTypes.TABLE_CHAT_RETURN);
                    Assert.Equal(Position(game, "an"), p.Read<byte>());
                    Assert.Equal("chào :)", p.Read<string>());

                    // A chat from the opponent appears in the right player's message bubble.
                    Game.Send(bo, ApiEventTypes.GAME_CHAT_REQUEST, "Xin được chỉ giáo");
                    Assert.True(game.WaitFor("rightPlayerMessage [button] Xin được chỉ giáo"));
                }
            }
        }

        [Fact]
        public void APlayerWithTheWandForbidsTheObserversComments()
        {
            using (var game = new Game())
            {
                game.Start();
                game.Register("an", "secret1");
                using (var bo = Challenger(game, "bo"))
                {
                    lock (game.Server.Lock)
                        game.Account("an").Items[ForbidChat] = DateTime.MaxValue;
                    // bo reports ready and an starts, so the forbid option is used while a match
                    // is running.
                    Game.Send(bo, ApiEventTypes.GAME_PLAYER_CHANGE_STATUS_REQUEST, PlayerGameStatus.ReadyForStart);
                    Assert.True(game.WaitFor("Đối thủ đã sẵn sàng."));
                    game.Click("btnStart");
                    Assert.True(game.WaitFor("đi trước."));

                    game.Click("btnOptions");
                    game.Click("settings/btnForbidObserverChat");
                    game.Click("btnYes");
                    // bo is told of the forbid through PLAYER_CHAT_FORBID, which carries the seat
                    // of the player who forbade.
                    Assert.Equal(Position(game, "an"), Game.Expect(bo, ApiEventTypes.PLAYER_CHAT_FORBID).Read<byte>());
                    Assert.True(game.WaitFor("an không cho phép người xem luận cờ trong ván đấu này."));
                }
            }
        }

        [Fact]
        public void TheGoldChestPaysWhenDueUntilTheDaysChestsAreTaken()
        {
            using (var game = new Game())
            {
                game.Start();
                game.Register("an", "secret1");
                using (var bo = Challenger(game, "bo"))
                {
                    int coins;
                    lock (game.Server.Lock)
                    {
                        // two chests taken, and the 17 minutes of play the third asks for
                        var an = game.Account("an");
                        an.ChestsTaken = 2;
                        an.ChestDay = DateTime.Today;
                        // The result is dated now, so its 17 minutes count toward today's chest.
                        game.Server.State.Results.Add(new Result { Game = GameIds.CoTuong, Winner = "an", Loser = "bo", Date = DateTime.Now, Played = TimeSpan.FromMinutes(17) });
                        coins = an.Coins;
                    }
                    game.Click("btnChest");
                    Assert.True(game.WaitFor("Bạn đã nhận được phần thưởng 1000 lượng từ rương vàng."));
                    // The third chest pays 1000 coins on top of the balance read under the lock.
                    Assert.Equal(coins + 1000, game.Account("an").Coins);

                    // After the day's third chest the header's chest is locked, and a further
                    // click only gets the message that all chests are taken.
                    Assert.True(Game.Run(() => ScreenManager.Active.GetCurrentScene<GameScene>().header.chest.IsLocked));
                    game.Click("btnChest");
                    Assert.True(game.WaitFor("Bạn đã nhận đủ các phần thưởng rương vàng trong ngày."));
                }
            }
        }

        [Fact]
        public void AnObserverBuysTheChatWandItLacksAndItsMessageGoesOut()
        {
            using (var game = new Game())
            {
                game.Start();
                game.Register("an", "secret1");
                // Watch hands back both players' sockets, and the using statements below dispose
                // them.
                var (bo, cy) = Watch(game);
                using (bo)
                using (cy)
                {
                    // Both the client's cached user and the server account are set to 30000, so
                    // they agree before the purchase.
                    Globals.App.User.Coins = game.Account("an").Coins = 30000;
                    game.Click("btnChats");
                    game.Type("txtNewMessage", "Nước hay");
                    game.Click("btnSend");
                    Assert.True(game.WaitFor("Bạn cần mua bảo bối Luận Cờ để được phép luận cờ trong ván đấu."));

                    // Buying the Luận Cờ wand also sends the message that was waiting. Observers
                    // see it prefixed with the sender's name, while bo receives the bare text with
                    // an's seat.
                    game.Click("btnBuy");
                    Assert.True(game.WaitFor("observerMessage [button] an: Nước hay"));
                    var p = Game.Expect(bo, ApiEventTypes.TABLE_CHAT_RETURN);
                    Assert.Equal(Position(game, "an"), p.Read<byte>());
                    Assert.Equal("Nước hay", p.Read<string>());
                    // Worked cost: 30000 - 10000, so the chat wand sells for 20000.
                    Assert.Equal(10000, game.Account("an").Coins);
                    Assert.True(game.Account("an").Items.ContainsKey(AllowChat));
                }
            }
        }

        [Fact]
        public void AProtectedPlayerStaysAndAChestNotYetDueAsksForMorePlay()
        {
            using (var game = new Game())
            {
                game.Start();
                game.Register("an", "secret1");
                using (var bo = Challenger(game, "bo"))
                {
                    game.Click("btnChest");
                    // With no play recorded, the chest asks for two more minutes of play.
                    Assert.True(game.WaitFor("Bạn cần chơi thêm 2 phút để nhận phần thưởng từ rương vàng."));

                    lock (game.Server.Lock)
                        game.Account("bo").Items[PreventKick] = DateTime.MaxValue;
                    game.Click("rightPlayer/btnAvatar");
                    game.Click("btnKick");
                    // The protected player is notified with PROTECTED_FROM_UNKICKABLE_WAND, and
                    // both players stay at the same table.
                    Game.Expect(bo, ApiEventTypes.PROTECTED_FROM_UNKICKABLE_WAND);
                    Assert.True(game.WaitFor("Bạn không đuổi được vì người chơi có bảo bối chống đuổi."));
                    Assert.Equal(game.Account("an").Table, game.Account("bo").Table);
                }
            }
        }

        [Fact]
        public void AnOwnedWandIsNotBoughtAgainAndAForbiddenObserverIsRefused()
        {
            using (var game = new Game())
            {
                game.Start();
                game.Register("an", "secret1");
                var (bo, cy) = Watch(game);
                using (bo)
                using (cy)
                {
                    game.Click("btnChats");
                    game.Type("txtNewMessage", "Nước hay");
                    game.Click("btnSend");
                    Assert.True(game.WaitFor("Bạn cần mua bảo bối Luận Cờ"));
                    // bought meanwhile from another device
                    lock (game.Server.Lock)
                        game.Account("an").Items[AllowChat] = DateTime.MaxValue;
                    game.Click("btnBuy");
                    Assert.True(game.WaitFor("Bạn đã sở hữu bảo bối này từ trước."));

                    lock (game.Server.Lock)
                        game.Account("bo").Items[ForbidChat] = DateTime.MaxValue;
                    // bo holds ForbidChat and forbids observer chat, so an's next attempt to open
                    // the chat is refused.
                    Game.Send(bo, ApiEventTypes.CHAT_OBSERVER_STATUS_FORBID_REQUEST);
                    Assert.True(game.WaitFor("bo không cho phép người xem luận cờ trong ván đấu này."));
                    game.Click("btnChats");
                    Assert.True(game.WaitFor("Người chơi không cho phép bình luận ván cờ này."));
                }
            }
        }

        /// <summary>
        /// The client's player makes a table in the fast Cờ Tướng room, and the other player sits at it.
        /// </summary>
        static Socket Challenger(Game game, string name)
        {
            // Returns the other player's socket, which the caller must dispose; the table id comes
            // from the server's record of an's table.
            GameHallJobsTests.EnterHall(game);
            game.Click("btnCreateTable");
            Assert.True(game.WaitFor("leftPlayer/lblName an"));
            var other = game.Other(name);
            Game.JoinTable(other, game.Account("an").Table.Id);
            Assert.True(game.WaitFor("rightPlayer/lblName " + name));
            return other;
        }

        /// <summary>
        /// The client's player watches bo's match against cy (bo's table, 500 coins, in the fast Cờ Tướng room).
        /// </summary>
        static (Socket, Socket) Watch(Game game)
        {
            GameHallJobsTests.EnterHall(game);
            var bo = game.Other("bo");
            var cy = game.Other("cy");
            // cy joins and reports ready, and bo deals, so the match is under way before the
            // client enters. Each Expect consumes bo's packet before the next step.
            var table = Game.CreateTable(bo, 500);
            Game.JoinTable(cy, table);
            Game.Send(cy, ApiEventTypes.GAME_PLAYER_CHANGE_STATUS_REQUEST, PlayerGameStatus.ReadyForStart);
            Game.Expect(bo, ApiEventTypes.PLAYER_STATUS_RETURN);
            Game.Send(bo, ApiEventTypes.GAME_DEAL_CARD_REQUEST);
            Game.Expect(bo, ApiEventTypes.DEAL_CARD_RETURN);
            Assert.True(game.WaitFor("[button] 500"));
            // The client enters bo's table through the hall as a watcher and waits for the
            // match-in-progress message.
            game.Click(game.Line("[button] 500"));
            Assert.True(game.WaitFor("Ván đấu đang diễn ra."));
            return (bo, cy);
        }

        /// <summary>
        /// Reads the seat under the server lock. The player must be at a table, because
        /// account.Table is dereferenced.
        /// </summary>
        static byte Position(Game game, string name)
        {
            lock (game.Server.Lock)
            {
                var account = game.Account(name);
                return account.Table.Find(account).Position;
            }
        }
    }
}
