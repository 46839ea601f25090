/*
 * Plays tables and matches with the client as "an" against other players driven over raw sockets
 * through Game helpers that send and expect ApiEvent packets. AtTable seats the client at bo's new
 * table, StartMatch readies it and learns the colours, and Play makes each move either by touching
 * the client's board or by sending from bo's socket. Moves are written in board rows with Red at
 * the bottom, and At turns a square into the drawn position the screen prints, turning the board
 * round when the client plays Black. Server state is read under Server.Lock.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Net.Sockets;
using Assets.Scripts;
using Assets.Scripts.API;
using Assets.Scripts.API.Enums;
using Assets.Scripts.GameLogic.Xiangqi;
using Assets.Scripts.Scenes.Root;
using Assets.Scripts.Scenes.Shared;
using KyVuong.GameServer;
using UnityEngine;
using Xunit;

namespace KyVuong.Tests
{
    /// <summary>
    /// The table and the match, from the client against the game server stand-in; the other players speak
    /// the protocol through the project's ApiEvent.
    /// </summary>
    public class MatchJobsTests
    {
        /// <summary>
        /// A mate that Black helps along: Red's horse steps aside, its canon comes round to take the elephant and checks
        /// along the back row, the general hemmed in by its own advisors (board rows, Red at the bottom).
        /// </summary>
        static readonly int[][] Mate =
        {
            new[] { 9, 1, 7, 0 }, new[] { 0, 4, 1, 4 },
            new[] { 7, 1, 5, 1 }, new[] { 1, 4, 0, 4 },
            new[] { 5, 1, 5, 2 }, new[] { 0, 5, 1, 4 },
            new[] { 5, 2, 0, 2 }
        };

        /// <summary>
        /// cy joins bo's table after an has taken the challenger seat, and receives each
        /// MOVE_PIECE. Red moves on even indices of Mate, so the client plays a move exactly when
        /// its colour is the one to move.
        /// </summary>
        [Fact]
        public void AMatchOfCoTuongIsPlayedToMateAndWatched()
        {
            using (var game = new Game())
            using (var bo = AtTable(game))
            using (var cy = game.Other("cy"))
            {
                Game.JoinTable(cy, game.Account("bo").Table.Id);

                var anRed = StartMatch(game, bo);
                var coins = game.Account("an").Coins;
                for (int i = 0; i < Mate.Length; i++)
                {
                    // Example: with anRed true, i = 0 is the client's move and i = 1 is bo's. With
                    // anRed false it is the other way round.
                    Play(game, bo, Mate[i], anRed == (i % 2 == 0));
                    Game.Expect(cy, ApiEventTypes.MOVE_PIECE);
                    if (i == 2)
                    {
                        // the link drops mid-match: the client comes back to the match as it stands
                        game.Server.Operator("drop an");
                        // After the drop, the client's SYNC_REQUEST must bring back the bet
                        // options, table info and table state. Move 2 took a canon from (7, 1) to
                        // (5, 1), so that is where the resynced board must draw it.
                        Assert.True(Game.Run(() => game.Log.ToString().Contains("an SYNC_REQUEST -> BET_MONEY_OPTIONS, GET_TABLE_INFO_RETURN, TABLE_SYNC_RETURN")));
                        Assert.True(game.WaitFor("canon " + At(5, 1, !anRed)));
                    }
                }

                // The last move of Mate gives mate, and the observer is told so with CHIEU_HET.
                Assert.Equal(MoveStateCodes.CHIEU_HET, Game.Expect(cy, ApiEventTypes.INFOR_RETURN).Read<MoveStateCodes>());
                var winner = anRed ? "an" : "bo";
                Assert.True(game.WaitFor(winner + " đã chiến thắng."));
                // The table's bet is 50, so the client's coins move by exactly +50 or -50, and the
                // server records a single result naming the winner.
                Assert.True(game.WaitFor("leftPlayer/moneyEloAnimator/lblDeltaMoney " + (anRed ? "+50" : "-50") + " lượng"));
                Assert.Equal(coins + (anRed ? 50 : -50), game.Account("an").Coins);
                Assert.True(game.Account(winner).EloCoTuong > 1000);
                Assert.True(game.WaitFor("playAgain/btnContinue"));
                lock (game.Server.Lock)
                    Assert.Equal(winner, game.Server.State.Results.Single().Winner);
            }
        }

        /// <summary>
        /// In Co Up the pieces are dealt hidden. Setting each piece's rank to its own position rank
        /// makes the board play like Co Tuong, so the same Mate works. After the first move the
        /// moved horse is drawn by its real name at (7, 0).
        /// </summary>
        [Fact]
        public void InCoUpAHiddenPieceShowsItsRankWhenItFirstMovesAndTheMatchIsWonByMate()
        {
            using (var game = new Game())
            using (var bo = AtTable(game, GameIds.CoUp))
            {
                var anRed = StartMatch(game, bo);
                var match = game.Account("an").Table.Match;
                // Ranks lives in server state, so the deal is changed under Server.Lock before any
                // move is made.
                lock (game.Server.Lock)
                {
                    // the deal is the test's: each piece its own rank
                    foreach (var cell in match.Board.GetBoardPieces()) match.Ranks[cell.Piece.Index] = cell.Piece.PosRank;
                }

                Play(game, bo, Mate[0], anRed);
                Assert.True(game.WaitFor("redSet.horse " + At(7, 0, !anRed)));
                for (int i = 1; i < Mate.Length; i++)
                {
                    Play(game, bo, Mate[i], anRed == (i % 2 == 0));
                }
                Assert.True(game.WaitFor((anRed ? "an" : "bo") + " đã chiến thắng."));
            }
        }

        /// <summary>
        /// The bet dialog refuses text that is not a number, anything under 50 and anything over
        /// the maximum, with the maximum shown as 10.100. An accepted 1000 reaches the other player
        /// as BET_MONEY_UPDATE, and one rule click switches the rule to CoLat.
        /// </summary>
        [Fact]
        public void TheOwnerSetsTheBetAndTheRule()
        {
            using (var game = new Game())
            using (var bo = game.Other("bo"))
            {
                game.Start();
                game.Register("an", "secret1");
                game.Click("btnCoUpNhanh");
                Assert.True(game.WaitFor("[button] Tạo bàn"));
                game.Click("btnCreateTable");
                Assert.True(game.WaitFor("owner/btnSelectBet"));
                Game.JoinTable(bo, game.Account("an").Table.Id, GameIds.CoUp);

                game.Click("btnSelectBet");
                // Each entry is "typed amount|expected message", split on '|'.
                foreach (var entry in new[] { "abc|Số tiền cược không hợp lệ.", "10|Tiền cược tối thiểu là 50 lượng.", "99999|Tiền cược tối đa là 10.100 lượng." })
                {
                    game.Type("txtAmount", entry.Split('|')[0]);
                    game.Click("btnOK");
                    Assert.True(game.WaitFor(entry.Split('|')[1]));
                }
                game.Type("txtAmount", "1000");
                game.Click("btnOK");
                Assert.Equal(1000, Game.Expect(bo, ApiEventTypes.BET_MONEY_UPDATE).Read<int>());
                Assert.True(game.WaitFor("Tiền cược mới là 1.000 lượng."));

                game.Click("btnChangeRule");
                Assert.Equal(CoUpRules.CoLat, Game.Expect(bo, ApiEventTypes.SETUP_RULE_RETURN).Read<CoUpRules>());
                Assert.True(game.WaitFor("Luật mới là"));
            }
        }

        /// <summary>
        /// bo owns the table with a bet of 50 and cy takes the challenger seat, so the client
        /// enters as an observer. Once cy stands, the sit-down is refused while the client believes
        /// it has 10 coins, and allowed once its coins match the server's again.
        /// </summary>
        [Fact]
        public void AnObserverSitsDownInAFreeSeatItCanAfford()
        {
            using (var game = new Game())
            using (var bo = game.Other("bo"))
            using (var cy = game.Other("cy"))
            {
                game.Start();
                game.Register("an", "secret1");
                var table = Game.CreateTable(bo, 50);
                Game.JoinTable(cy, table);
                game.Click("btnCoTuongNhanh");
                Assert.True(game.WaitFor("[button] 50"));
                game.Click("50");
                Assert.True(game.WaitFor("rightPlayer/lblName cy"));

                // the challenger stands up: its seat is free
                Game.Send(cy, ApiEventTypes.GAME_GAME_CHANGE_OBSERVER_SUCCESS, true);
                Assert.True(game.WaitFor("observer/btnSitDown"));
                Globals.App.User.Coins = 10;
                game.Click("btnSitDown");
                Assert.True(game.WaitFor("Bạn không có đủ tiền cược để chơi cùng."));

                Globals.App.User.Coins = game.Account("an").Coins;
                game.Click("btnSitDown");
                Assert.True(Game.Run(() => !game.Account("an").Table.Find(game.Account("an")).IsObserver));
                Assert.True(game.WaitFor("challenger/btnReady"));
            }
        }

        /// <summary>
        /// Start with nobody in the room gives the notice. Once bo has joined the room, Start lists
        /// bo, and the invite that reaches bo carries the table's id.
        /// </summary>
        [Fact]
        public void TheOwnerInvitesThePlayersLookingForATable()
        {
            using (var game = new Game())
            using (var bo = game.Other("bo"))
            {
                game.Start();
                game.Register("an", "secret1");
                game.Click("btnCoTuongNhanh");
                Assert.True(game.WaitFor("[button] Tạo bàn"));
                game.Click("btnCreateTable");
                Assert.True(game.WaitFor("owner/btnStart"));

                // nobody looks for a table yet
                game.Click("btnStart");
                Assert.True(game.WaitFor("Không có người chơi nào đang tìm bàn."));
                game.Click("btnOK");

                Game.JoinRoom(bo);
                game.Click("btnStart");
                Assert.True(game.WaitFor("inviteList/layout/prefabItem(Clone)/lblName bo"));
                game.Click("btnInvite");
                var p = Game.Expect(bo, ApiEventTypes.REQUEST_INVITE_JOIN_TABLE);
                // The first byte of the invite is skipped, and the table id follows it.
                p.Read<byte>();
                Assert.Equal(game.Account("an").Table.Id, p.Read<int>());
            }
        }

        /// <summary>
        /// If the client is not Red, bo plays the first move so that it is the client's turn. The
        /// client's offer is refused, and a second offer on that same move is not allowed. After
        /// the client's own move it is not its turn, so its offer is refused again, and it accepts
        /// bo's offer instead. The server then records one drawn result.
        /// </summary>
        [Fact]
        public void ADrawIsOfferedOnOnesTurnRefusedThenAccepted()
        {
            using (var game = new Game())
            using (var bo = AtTable(game))
            {
                if (!StartMatch(game, bo))
                {
                    Play(game, bo, Mate[0], false);
                }

                game.Click("btnRequestDraw");
                game.Click("btnYes");
                Assert.Equal(ChessOfferCodes.DRAW_REQUEST, Game.Expect(bo, ApiEventTypes.CHESS_OFFER).Read<ChessOfferCodes>());
                Game.Send(bo, ApiEventTypes.GAME_CO_TUONG_OFFER_REQUEST, ChessOfferCodes.DRAW_REFUSE);
                Assert.True(game.WaitFor("Cầu hòa thất bại."));
                game.Click("btnRequestDraw");
                Assert.True(game.WaitFor("Bạn chỉ được phép xin hòa một lần trong một nước đi."));

                // after its move it is not the client's turn; the other side offers and the client agrees
                Play(game, bo, game.Account("an").Table.Match.First.Account.Name == "an" ? new[] { 6, 0, 5, 0 } : new[] { 3, 0, 4, 0 }, true);
                game.Click("btnRequestDraw");
                Assert.True(game.WaitFor("Bạn chỉ được phép xin hòa khi đến lượt đi."));
                Game.Send(bo, ApiEventTypes.GAME_CO_TUONG_OFFER_REQUEST, ChessOfferCodes.DRAW_REQUEST);
                Assert.True(game.WaitFor("Đối thủ gửi lời đề nghị xin hòa."));
                game.Click("btnYes");
                Assert.True(game.WaitFor("Hai bên đã đồng ý hòa."));
                lock (game.Server.Lock)
                    Assert.True(game.Server.State.Results.Single().Draw);
            }
        }

        /// <summary>
        /// With 60 coins on both the server and the client, leaving mid-match and accepting the
        /// loss gives bo WinBySurrender. The 50 bet leaves 10, which is under the 50 needed, so the
        /// game hall says so.
        /// </summary>
        [Fact]
        public void LeavingMidMatchLosesItAndTooFewCoinsAreSaid()
        {
            using (var game = new Game())
            using (var bo = AtTable(game))
            {
                game.Account("an").Coins = 60;
                Globals.App.User.Coins = 60;
                StartMatch(game, bo);

                game.Click("GameScene/btnBack");
                Assert.True(game.WaitFor("Ván cờ đang dang dở, bạn có chấp nhận chịu thua không?"));
                game.Click("btnYes");
                var p = Game.Expect(bo, ApiEventTypes.FINISH_GAME_RETURN);
                p.Read<byte>();
                Assert.Equal(FinishGameTypes.WinBySurrender, p.Read<FinishGameTypes>());
                Assert.True(Game.Run(() => ScreenManager.Active.CurrentSceneId == SceneIds.GameHall));
                Assert.True(game.WaitFor("Bạn cần có tối thiểu 50 lượng để chơi tiếp."));
                Assert.Equal(10, game.Account("an").Coins);
            }
        }

        [Fact]
        public void APlayerWhoQuitsMidMatchAndLogsInAgainIsBackAtTheTable()
        {
            using (var game = new Game())
            using (var bo = AtTable(game))
            {
                var anRed = StartMatch(game, bo);
                Play(game, bo, Mate[0], anRed);

                // the app is closed mid-match, started again, and the player logs in
                Engine.Quit();
                Assert.True(Game.Run(() => { lock (game.Server.Lock) return game.Server.Online("an") == null; }));
                game.Start();
                game.LogIn("an", "secret1");
                // After log-in the client must go straight back to the match, with the horse of
                // Mate[0] still at (7, 0). bo's next move must then be accepted.
                Assert.True(Game.Run(() => Game.Shown(SceneIds.InGame)));
                Assert.True(game.WaitFor("rightPlayer/lblName bo"));
                Assert.True(game.WaitFor("horse " + At(7, 0, !anRed)));
                Play(game, bo, Mate[1], !anRed);
            }
        }

        /// <summary>
        /// With a move time of 3 seconds, the client's first move, made when it is Red, leaves bo
        /// to move. bo's illegal general move is answered with LO_MAT_VUA, and since bo makes no
        /// other move it loses on time.
        /// </summary>
        [Fact]
        public void AnIllegalMoveIsRefusedAndTimeRunsOut()
        {
            using (var game = new Game())
            using (var bo = AtTable(game))
            {
                lock (game.Server.Lock)
                    game.Account("bo").Room.MoveTime = TimeSpan.FromSeconds(3);
                var anRed = StartMatch(game, bo);
                if (anRed)
                {
                    Play(game, bo, Mate[0], true);
                }

                // the general may not leave its palace
                Game.Send(bo, ApiEventTypes.GAME_CO_TUONG_MOVE_REQUEST, (byte)4, (byte)(anRed ? 9 : 0), (byte)4, (byte)(anRed ? 6 : 3));
                Assert.Equal(MoveStateCodes.LO_MAT_VUA, Game.Expect(bo, ApiEventTypes.INFOR_RETURN).Read<MoveStateCodes>());

                Assert.True(game.WaitFor("bo đã thua vì hết giờ."));
                var p = Game.Expect(bo, ApiEventTypes.FINISH_GAME_RETURN);
                p.Read<byte>();
                Assert.Equal(FinishGameTypes.WinByTime, p.Read<FinishGameTypes>());
            }
        }

        /// <summary>
        /// This client (an) sits at bo's new table as its challenger.
        /// </summary>
        static Socket AtTable(Game game, GameIds gameId = GameIds.CoTuong)
        {
            game.Start();
            game.Register("an", "secret1");
            var bo = game.Other("bo");
            Game.CreateTable(bo, 50, GameModes.Fast, gameId);
            game.Click(gameId == GameIds.CoUp ? "btnCoUpNhanh" : "btnCoTuongNhanh");
            Assert.True(game.WaitFor("[button] 50"));
            game.Click("50");
            Assert.True(game.WaitFor("rightPlayer/lblName bo"));
            return bo;
        }

        /// <summary>
        /// The challenger gets ready, the owner starts the match; gives whether this client plays Red (moves first).
        /// </summary>
        static bool StartMatch(Game game, Socket bo)
        {
            game.Click("btnReady");
            Assert.True(game.WaitFor("Bạn đã sẵn sàng."));
            Game.Expect(bo, ApiEventTypes.PLAYER_STATUS_RETURN);
            Game.Send(bo, ApiEventTypes.GAME_DEAL_CARD_REQUEST);
            var first = Game.Expect(bo, ApiEventTypes.DEAL_CARD_RETURN).Read<byte>();
            // The byte in DEAL_CARD_RETURN is the seat of the player who moves first. If that is
            // not bo's seat, the client moves first and so plays Red.
            var anRed = first != game.Account("bo").Table.Find(game.Account("bo")).Position;
            Assert.True(game.WaitFor(anRed ? "Bạn được đi trước." : "Đối thủ đi trước."));
            return anRed;
        }

        /// <summary>
        /// Plays a move (board rows, Red at the bottom): by touching the piece and its square when the client plays it,
        /// else through the other player's connection; waits until the client's board shows it.
        /// </summary>
        static void Play(Game game, Socket bo, int[] move, bool byClient)
        {
            // The board is drawn reversed when Red, the match's first player, is not the client.
            var reversed = game.Account("an").Table.Match.First.Account.Name != "an";
            if (byClient)
            {
                Touch(game, At(move[0], move[1], reversed));
                Touch(game, At(move[2], move[3], reversed));
            }
            else
            {
                // bo sends column then server row for each end of the move, converted from board
                // rows by Board.ReverseRow.
                Game.Send(bo, ApiEventTypes.GAME_CO_TUONG_MOVE_REQUEST, (byte)move[1], (byte)Board.ReverseRow(move[0]), (byte)move[3], (byte)Board.ReverseRow(move[2]));
            }
            // In both cases the server's MOVE_PIECE to bo shows the move was accepted. The test
            // then waits for a piece drawn at the target square.
            Game.Expect(bo, ApiEventTypes.MOVE_PIECE);
            Assert.True(Game.Run(() => game.Screen().Any(m => m.Contains("/pieceContainer/") && m.EndsWith(At(move[2], move[3], reversed)))));
        }

        // Touches what stands on the board at the place
        static void Touch(Game game, string place)
        {
            string line = null;
            // Polls the screen until a line under /board/ ends with the place, then clicks the
            // object named after "[button] " on that line.
            Assert.True(Game.Run(() => (line = game.Screen().FirstOrDefault(m => m.Contains("/board/") && m.EndsWith(place))) != null));
            game.Click(line.Substring(line.IndexOf("[button] ") + "[button] ".Length));
        }

        // Where the square is drawn, as the screen prints it: the board is turned round for the player of Black
        static string At(int row, int col, bool reversed)
        {
            // Pixel offsets of the 9 columns and 10 rows, with rows going down as negative y.
            // Example: At(7, 0, true) turns into row 2, column 8 and gives "(556, -137)".
            float[] cols = { 0, 69f, 138f, 208f, 277.5f, 347f, 416.5f, 486f, 556f };
            float[] rows = { 0, 67.5f, 137f, 207f, 276.5f, 346f, 415.5f, 485f, 554.5f, 624f };
            if (reversed)
            {
                row = 9 - row;
                col = 8 - col;
            }
            // Adding 0f turns a negative zero into a positive zero, so row 0 prints as 0 and not
            // -0.
            return string.Format(CultureInfo.InvariantCulture, "({0:0}, {1:0})", cols[col] + 0f, -rows[row] + 0f);
        }
    }
}
