/*
 * Runs the game hall lobby: it shows waiting, hot and revenge table lists in three tabs and starts
 * play by creating, auto-finding or joining tables through Globals.Net.Out before loading the
 * in-game scene. OnAwake reads the scene params into p and resets every list, and the tab handler
 * loads the selected list. Server push events then keep the waiting and hot lists current and
 * deliver invitations and challenges. Invitations and challenges that arrive while another dialog
 * is open are stacked with their arrival time. They are replayed newest first when a prompt is
 * dismissed, provided they are under 30 seconds old.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.API;
using Assets.Scripts.API.Enums;
using Assets.Scripts.API.ServerData;
using Assets.Scripts.Localization;
using Assets.Scripts.Scenes.InGameNew;
using Assets.Scripts.Scenes.Root;
using Assets.Scripts.Scenes.Shared;
using Assets.Scripts.Scenes.Shared.Tabs;
using Assets.Scripts.Unity;
using Assets.Scripts.Scenes.Shared.Dialogs;

namespace Assets.Scripts.Scenes.GameHall
{
    public class GameHallScene : SceneBase
    {
        /// <summary>
        /// Applies to both pending stacks: an item is replayed only while its age in seconds is
        /// below this value.
        /// </summary>
        private const float INVITATION_TIMEOUT = 30; //secs

        public GameModeController gameModeController;
        public TabBase tabs;
        public Room waitingRoom;
        public Room hotRoom;
        public RevengeRoom revengeRoom;
        public Button btnCreateTable;
        public Button btnPlayNow;
        public GameObject prefabCreateTableDialog;

        /// <summary>
        /// Holds the scene params from OnAwake. The tab handler writes the selected index back into
        /// it, and RoomId, GameId and GameMode from it are reused when leaving for a table.
        /// </summary>
        private GameHallParams p;
        /// <summary>
        /// These flags make the waiting and hot lists load once until OnAwake or Resume clears
        /// them. The revenge list has no flag and is reloaded each time its tab is chosen.
        /// </summary>
        private bool waitingTablesLoaded;
        private bool hotTablesLoaded;

        /// <summary>
        /// Stacks are last-in-first-out, so the most recent still-valid item is offered first and
        /// older ones wait behind it.
        /// </summary>
        private Stack<PendingData<InvitationData>> pendingInvitations = new Stack<PendingData<InvitationData>>();
        private Stack<PendingData<ChallengeData>> pendingChallenges = new Stack<PendingData<ChallengeData>>();

        public GameHallScene()
            : base(SceneIds.GameHall, true)
        {
        }

        protected override void RegisterUIEvents()
        {
            // Tab event
            tabs.SelectedIndexChanged += index =>
            {
                p.TabIndex = index;

                switch (index)
                {
                    case 0:
                        LoadWaitingTables();
                        break;
                    case 1:
                        LoadHotRoom();
                        break;
                    case 2:
                        LoadRevengeRoom();
                        break;
                }
            };

            this.OnClick(btnCreateTable, CreateNewTable);

            this.OnClick(btnPlayNow, PlayNow);

            // WaitingRoom event
            waitingRoom.JoinTable += table =>
            {
                // The waiting list always starts with a placeholder row whose TableId is -1 (added
                // in LoadWaitingTables), so any negative id means "create a table" rather than a
                // real table.
                if (table.TableId < 0) CreateNewTable();
                else JoinTable(table.TableId);
            };

            hotRoom.JoinTable += table => JoinTable(table.TableId);

            revengeRoom.JoinTable += table => JoinTable(table.TableId, table.PlayerName);
            revengeRoom.Challenge += item =>
            {
                var tbl = item.GenericData;
                // The challenge stake is the amount lost in that earlier game, and the button
                // label is changed right away without waiting for the server reply.
                Globals.Net.Out.SendChallenge(tbl.PlayerName, tbl.LostBetMoney, ShowChallengeFailure);
                UI.Toast(string.Format("Đã gửi lời thách đấu đến {0}.", tbl.PlayerName));
                item.btnChallenge.GetFirstChild<Text>().text = "Mời lại";
            };

            revengeRoom.ViewProfile += playerName =>
            {
                CommonDialogs.Profile(playerName, GetParams<GameHallParams>().GameId);
            };

            // Change Mode event
            gameModeController.ModeChanged += modeParam =>
            {
                UI.StartLoading();
                // The controller's bool maps true to Fast and false to Slow.
                var mode = modeParam ? GameModes.Fast : GameModes.Slow;
                // Switching mode is a chain of server calls: leave the current game, rejoin the
                // same game id, fetch the room list for the new mode, then join the first room
                // returned. The hall is then reloaded on tab 0 with the new mode and room.
                Globals.Net.Out.LeaveGame(() => Globals.Net.Out.JoinGame(p.GameId, () => Globals.Net.Out.GetRoomList(mode, data =>
                {
                    // Only data[0] is used; if the list is empty, an alert is shown, the game is
                    // left and the loading indicator is cleared, so the user stays where they
                    // were.
                    if (data.Length > 0) Globals.Net.Out.JoinRoom(data[0].RoomId, c =>
                    {
                        LoadScene(SceneIds.GameHall, new GameHallParams
                        {
                            GameId = p.GameId,
                            GameMode = mode,
                            RoomId = data[0].RoomId,
                            TabIndex = 0
                        });
                        OnAwake();
                    });
                    else
                    {
                        CommonDialogs.Alert("Bạn không thể vào phòng.");
                        Globals.Net.Out.LeaveGame();
                        UI.FinishLoading();
                    }
                })));
            };
        }

        private void CreateNewTable()
        {
            // This client-side coin check runs before any server call. The same check is repeated
            // in CreateTable because PlayNow reaches CreateTable directly when no table is found.
            if (Globals.App.User.Coins < Globals.Settings.MinBetMoney)
            {
                CommonDialogs.LackMoney(string.Format("Bạn cần tối thiểu {0} lượng để tạo bàn mới.\r\n<size=24>\r\nVui lòng nạp thêm tiền hoặc hoàn thành các nhiệm vụ để nhận được các phần thưởng giá trị.</size>", Globals.Settings.MinBetMoney));
                return;
            }

            // With quick mode on, the dialog is skipped and CreateTable runs with its defaults:
            // bet 0 and the rule flag false.
            if (Globals.Settings.CreateTableQuickMode)
            {
                CreateTable();
                return;
            }

            UI.StartLoading();

            Globals.Net.Out.GetBetMoneyOptions(data =>
            {
                UI.FinishLoading();

                var dlg = UI.CreateDialog<CreateTableDialog>(prefabCreateTableDialog);
                dlg.Closed += canceled =>
                {
                    if (!canceled)
                    {
                        // Both choices are saved as preferences on confirm whatever the game. The
                        // table is then created only for CoTuong (bet only) or CoUp (bet plus
                        // rule); any other game id creates nothing.
                        Globals.Settings.PrefBetMoney = dlg.SelectedAmount;
                        Globals.Settings.PrefCoUpRule = dlg.SelectedRule;
                        switch (p.GameId)
                        {
                            case GameIds.CoTuong: CreateTable(dlg.SelectedAmount); break;
                            case GameIds.CoUp: CreateTable(dlg.SelectedAmount, dlg.SelectedRule); break;
                        }
                    }
                };
                dlg.Open(data, Globals.Settings.PrefBetMoney, Globals.App.User.Coins, p.GameId);
            });
        }

        private void CreateTable(int betMoney = 0, bool coUpCoLatQuanAn = false)
        {
            if (Globals.App.User.Coins < Globals.Settings.MinBetMoney)
            {
                CommonDialogs.LackMoney(string.Format("Bạn cần tối thiểu {0} lượng để tạo bàn mới.\r\n<size=24>\r\nVui lòng nạp thêm tiền hoặc hoàn thành các nhiệm vụ để nhận được các phần thưởng giá trị.</size>", Globals.Settings.MinBetMoney));
                return;
            }

            UI.StartLoading();
            // On success the scene moves to InGame using the room and table ids returned by the
            // server. On failure the loading indicator is cleared and the minimum-coins dialog is
            // shown.
            Globals.Net.Out.CreateTable(betMoney, coUpCoLatQuanAn, data => LoadScene(SceneIds.InGame, new Scenes.InGameNew.GameParams
            {
                GameId = p.GameId,
                GameMode = p.GameMode,
                RoomId = data.RoomId,
                TableId = data.TableId
            }), () =>
            {
                UI.FinishLoading();
                CommonDialogs.LackMoney(string.Format("Bạn cần tối thiểu {0} lượng để tạo bàn mới.\r\n<size=24>\r\nVui lòng nạp thêm tiền hoặc hoàn thành các nhiệm vụ để nhận được các phần thưởng giá trị.</size>", Globals.Settings.MinBetMoney));
            });
        }

        private void PlayNow()
        {
            if (Globals.App.User.Coins < Globals.Settings.MinBetMoney)
            {
                CommonDialogs.LackMoney(string.Format("Bạn cần tối thiểu {0} lượng để vào bàn.\r\n<size=24>\r\nVui lòng nạp thêm tiền hoặc hoàn thành các nhiệm vụ để nhận được các phần thưởng giá trị.</size>", Globals.Settings.MinBetMoney));
                return;
            }

            UI.StartLoading();
            // If the server finds a table, that table's GameId is used for the in-game params. If
            // not, the fallback creates a new table with default arguments, so "play now" always
            // ends in a game or in an error dialog.
            Globals.Net.Out.AutoFindTable(
                data => LoadScene(SceneIds.InGame, new Scenes.InGameNew.GameParams { GameId = data.GameId, GameMode = p.GameMode, RoomId = data.RoomId, TableId = data.TableId }),
                () => CreateTable());
        }

        private void JoinTable(int tableId, string playerName = null)
        {
            UI.StartLoading();
            // The room id comes from the hall params and is not taken from the reply. playerName
            // is only forwarded into the game params and is null except for revenge and invitation
            // joins.
            Globals.Net.Out.JoinTable(tableId, null, a =>
                LoadScene(SceneIds.InGame, new Scenes.InGameNew.GameParams
                {
                    GameId = p.GameId,
                    GameMode = p.GameMode,
                    RoomId = p.RoomId,
                    TableId = tableId,
                    PlayerName = playerName
                }), a =>
                {
                    UI.FinishLoading();
                    CommonDialogs.LackMoney("Bạn không có đủ tiền để vào bàn.\r\n<size=24>\r\nVui lòng nạp thêm tiền hoặc hoàn thành các nhiệm vụ để nhận được các phần thưởng giá trị.</size>");
                }
            );
        }

        protected override void RegisterPushEvents(ApiPushEvents events)
        {
            // Hot table event
            events.HotTableRemoved += tableId => hotRoom.RemoveTable(tableId);
            events.HotTableUpdated += table =>
            {
                // A hot table is shown only with at least two players, matching LoadHotRoom, which
                // keeps only tables with exactly two.
                if (table.NumberOfPlayers < 2) hotRoom.RemoveTable(table.TableId);
                else hotRoom.AddOrUpdateTable(table);
            };

            // Waitting table event
            events.WaitingTableRemoved += tableId => waitingRoom.RemoveTable(tableId);
            events.WaitingTableUpdated += table =>
            {
                // A table reported as waiting always leaves the hot list. It stays in the waiting
                // list unless it has no players.
                if (table.NumberOfPlayers == 0) waitingRoom.RemoveTable(table.TableId);
                else waitingRoom.AddOrUpdateTable(table);
                hotRoom.RemoveTable(table.TableId);
            };

            // Invitation event
            events.ReceiveInvitation += InvitationReceived;

            // Challenge event
            events.ChallengeReceived += ChallengeReceived;
            events.ChallengeRejected += playerName => UI.Toast("{0} đã từ chối lời thách đấu.", playerName);

            // Create table
            events.CreateTableSuccess += data => LoadScene(SceneIds.InGame, new Scenes.InGameNew.GameParams
            {
                GameId = p.GameId,
                GameMode = p.GameMode,
                RoomId = data.RoomId,
                TableId = data.TableId
            });
        }

        private void InvitationReceived(InvitationData data)
        {
            // The invitation is dropped silently if the scene is not ready, if the user chose to
            // ignore invitations, or if the sender is the user.
            if (!IsReady || Globals.App.RejectInvitation || Globals.App.IsMe(data.PlayerName)) return;

            if (RootScene.Active.layers.CommonDialogs.HasChild() || RootScene.Active.layers.Dialogs.HasChild())
            {
                // With a dialog already on screen, the invitation is stacked for later, unless
                // IsAuto is set, in which case it is discarded.
                if (!data.IsAuto) pendingInvitations.Push(new PendingData<InvitationData> { ReceivedAt = DateTime.Now, Data = data });
                return;
            }

            var dlgInvitation = CommonDialogs.ConfirmRemember(new ConfirmRememberOptions
            {
                Title = "Mời chơi",
                Content = Globals.Formats.RichText("{0} (elo: {1}) mời bạn chơi {2} {3} lượng. Bạn có đồng ý không?", data.PlayerName, data.PlayerElo, Res.Text(p.GameId), Globals.Formats.Number(data.BetMoney)),
                LabelYes = "Đồng ý",
                LabelNo = "Từ chối",
                LabelCheck = "Không nhận lời mời",
                CheckDefault = false
            }, () => JoinTable(data.TableId, data.PlayerName)
               , remember =>
               {
                   // The callback receives the checkbox value: checking it turns off future
                   // invitations for the session, and RejectCount counts each rejection.
                   Globals.App.RejectInvitation = remember;
                   Globals.App.RejectCount++;
               });
                
            // Chaining on Closed lets a dismissed prompt pull the next pending item from the
            // stacks.
            if (dlgInvitation != null) dlgInvitation.Closed += NextChallengeOrInvitation;
        }

        private void ChallengeReceived(ChallengeData data)
        {
            if (Globals.App.RejectChallenge) //new check local, so faster than checking via API protocol
            {
                Globals.Net.Out.RejectChallenge(data.PlayerName);
                return;
            }

            var dlgChallenge = CommonDialogs.ConfirmRemember(new ConfirmRememberOptions
            {
                Title = "Thách đấu",
                Content = Globals.Formats.RichText("{0} (elo: {1}) gửi lời thách đấu {2} {3} lượng. Bạn có đồng ý không?", data.PlayerName, Globals.Formats.Number(data.PlayerElo), Res.Text(p.GameId), Globals.Formats.Number(data.BetMoney)),
                LabelYes = "Đồng ý",
                LabelNo = "Từ chối",
                LabelCheck = "Không nhận lời thách đấu",
                CheckDefault = false
            }, () => Globals.Net.Out.AcceptChallenge(data.PlayerName, data.BetMoney, ShowChallengeFailure), remember =>
               {
                   // Besides storing the checkbox choice and counting the rejection, the server is
                   // told of the rejection so the challenger is informed.
                   Globals.App.RejectChallenge = remember;
                   Globals.App.RejectCount++;
                   Globals.Net.Out.RejectChallenge(data.PlayerName);
               });

            // When ConfirmRemember returns no dialog, the challenge is stacked with its time so it
            // can be offered later.
            if (dlgChallenge == null)
                pendingChallenges.Push(new PendingData<ChallengeData> { ReceivedAt = DateTime.Now, Data = data });
            else
                dlgChallenge.Closed += NextChallengeOrInvitation;
        }

        private void NextChallengeOrInvitation(bool cancelled)
        {
            // Only a closed prompt reporting cancelled moves on to pending items; accepting leaves
            // them on the stacks.
            if (!cancelled) return;

            if (pendingChallenges.Count > 0 || pendingInvitations.Count > 0)
                StartCoroutine(NextChallengeOrInvitationCoroutine());
        }

        private IEnumerator NextChallengeOrInvitationCoroutine()
        {
            // Waits until the end of the frame instead of opening the next prompt from inside the
            // Closed handler.
            yield return new WaitForEndOfFrame();

            // Every item is aged against this one timestamp. For example, items received 25 and 31
            // seconds earlier give 25 < 30 (kept) and 31 (popped and dropped).
            var now = DateTime.Now;
            // Challenges are drained before invitations. Expired items are discarded as they are
            // popped, and at most one prompt is opened per run.
            while (pendingChallenges.Count > 0)
            {
                var item = pendingChallenges.Pop();
                if (now.Subtract(item.ReceivedAt).TotalSeconds < INVITATION_TIMEOUT)
                {
                    ChallengeReceived(item.Data);
                    yield break;
                }
            }

            while (pendingInvitations.Count > 0)
            {
                var item = pendingInvitations.Pop();
                if (now.Subtract(item.ReceivedAt).TotalSeconds < INVITATION_TIMEOUT)
                {
                    InvitationReceived(item.Data);
                    yield break;
                }
            }
        }

        private void ShowChallengeFailure(ChallengeFailureCodes code)
        {
            switch (code)
            {
                case ChallengeFailureCodes.PLAYER_NOT_EXIST:
                    UI.Toast("Người chơi không còn tồn tại trong hệ thống.");
                    break;
                case ChallengeFailureCodes.NOT_WAITING_IN_SAME_ROOM:
                    UI.Toast("Người chơi đang không tìm bàn trong cùng phòng.");
                    break;
            }
        }

        protected override void OnAwake()
        {
            // Pending items from an earlier visit are cleared so they are never replayed into the
            // new scene state.
            pendingChallenges.Clear();
            pendingInvitations.Clear();

            waitingTablesLoaded = false;
            hotTablesLoaded = false;
            p = GetParams<GameHallParams>();
            // The labels join the game name with the Slow and Fast mode names. The mode flag is
            // true for Fast, and the last argument makes the controller's sprite toggles follow
            // whether the game is CoUp.
            gameModeController.Init(Res.Text(p.GameId) + " " + Res.Text(GameModes.Slow),
                                    Res.Text(p.GameId) + " " + Res.Text(GameModes.Fast),
                                    p.GameMode == GameModes.Fast,
                                    p.GameId == GameIds.CoUp);

            waitingRoom.Clear();
            waitingRoom.RoomType = RoomTypes.Waiting;
            // Both rooms use GameState 0 for CoUp and 1 for any other game.
            waitingRoom.GameState = p.GameId == GameIds.CoUp ? 0 : 1;

            hotRoom.Clear();
            hotRoom.RoomType = RoomTypes.Hot;
            hotRoom.GameState = p.GameId == GameIds.CoUp ? 0 : 1;

            revengeRoom.Clear();
            
            tabs.InitTab(p.TabIndex, true);
        }

        /// <summary>
        /// Clears both cache flags and reopens the current tab so its list is fetched again.
        /// </summary>
        public void Resume()
        {
            waitingTablesLoaded = false;
            hotTablesLoaded = false;
            tabs.InitTab(tabs.selectedIndex, true);
        }

        private void LoadWaitingTables()
        {
            if (waitingTablesLoaded) return;
            UI.StartLoading();
            tabs.IsLoading = true;
            Globals.Net.Out.GetWaitingTables((RoomTableData[] data) =>
            {
                waitingTablesLoaded = true;
                var tables = new List<RoomTableData>();
                // The placeholder row has TableId -1; the JoinTable handler in RegisterUIEvents
                // treats it as the create-table entry.
                tables.Add(new RoomTableData { TableId = -1 }); // create table option
                tables.AddRange(data);
                waitingRoom.Bind(tables.ToArray(), false, () =>
                {
                    UI.FinishLoading();
                    tabs.Switch();
                    OnReady();
                }, true);
            });
        }

        private void LoadHotRoom()
        {
            if (hotTablesLoaded) return;
            UI.StartLoading();
            tabs.IsLoading = true;
            Globals.Net.Out.GetHotTables(data =>
            {
                hotTablesLoaded = true;
                hotRoom.Bind(data.Where(m => m.NumberOfPlayers == 2).ToArray(), false, () =>
                {
                    UI.FinishLoading();
                    // Unlike the other two tabs, the tab switch here waits one frame through the
                    // SwitchTab coroutine.
                    StartCoroutine(SwitchTab());
                    OnReady();
                }, true);
            });
        }

        private IEnumerator SwitchTab()
        {
            yield return new WaitForEndOfFrame();
            tabs.Switch();
        }

        private void LoadRevengeRoom()
        {
            UI.StartLoading();

            tabs.IsLoading = true;
            Globals.Net.Out.GetRevengeList(data =>
            {
                revengeRoom.lblTitle.text = "Danh sách những ván thua gần nhất";
                // Revenge entries are sorted by GetRevengeRank. OrderBy is a stable sort, so
                // entries with the same rank keep the server's order.
                revengeRoom.Bind(data.OrderBy(m => GetRevengeRank(m.Status)).ToArray(), false, () =>
                {
                    UI.FinishLoading();
                    tabs.Switch();
                    OnReady();
                }, false);
            });
        }

        private int GetRevengeRank(RevengeGameData.RevengeStatus status)
        {
            switch (status)
            {
                // Entries in the same room come first, entries not in the same room second, and
                // any other status last.
                case RevengeGameData.RevengeStatus.InSameRoom: return 0;
                case RevengeGameData.RevengeStatus.NotInSameRoom: return 1;
                default: return 2;
            }
        }

        public override void OnExit(Action callback)
        {
            UI.StartLoading();
            // Leaves the room first and the game after it; the callback runs only once both server
            // calls have returned.
            Globals.Net.Out.LeaveRoom(() => Globals.Net.Out.LeaveGame(() => callback()));
        }

        /// <summary>
        /// Pairs a deferred invitation or challenge with the local time it arrived, which the
        /// replay coroutine uses for the timeout check.
        /// </summary>
        private class PendingData<T>
        {
            public DateTime ReceivedAt;
            public T Data;
        }

        public override void GoBack()
        {
            // Leaves the room and the game through OnExit before returning to the main hall.
            OnExit(() => GoBackToScene(SceneIds.MainHall));
        }
    }
}
