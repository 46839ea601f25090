/*
 * Shows the game hall for one game: waiting, hot and revenge tables in three tabs, each fetched
 * from the server when its tab is selected and then kept current through push events. Create
 * table, play now and join all go through a server call and then move to the in-game scene, with a
 * coin check first where needed. Incoming invitations and challenges open a confirm dialog. Ones
 * that arrive while another dialog is open are queued and replayed after a dialog is cancelled.
 * Shared state is the params object read in OnAwake, the per-tab loaded flags that Resume clears,
 * and the two pending stacks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.API;
using Assets.Scripts.API.Enums;
using Assets.Scripts.API.ServerData;
using Assets.Scripts.Forms;
using Assets.Scripts.Localization;
using Assets.Scripts.Scenes.InGameNew;
using Assets.Scripts.Scenes.Root;
using Assets.Scripts.Scenes.Shared;
using Assets.Scripts.Scenes.Shared.Dialogs;
using Assets.Scripts.Scenes.Shared.Tabs;
using Assets.Scripts.Unity;

namespace Assets.Scripts.Scenes.GameHall
{
    using GameIds = Assets.Scripts.API.Enums.GameIds;

    public class GameHallNewScene : SceneBase
    {
        /// <summary>
        /// Age in seconds beyond which a queued invitation or challenge is dropped on replay. It is
        /// also the cool-down that follows three rejected auto invitations.
        /// </summary>
        const float INVITATION_TIMEOUT = 30f;

        public GameModeController gameModeController;
        public TabBase tabs;
        public RoomList waitingRoom;
        public RoomList hotRoom;
        public RevengeRoom revengeRoom;
        public UnityEngine.UI.Button btnCreateTable;
        public UnityEngine.UI.Button btnPlayNow;
        public UnityEngine.GameObject prefabCreateTableDialog;

        /// <summary>
        /// Read in OnAwake and changed by tab selection and by a game-mode switch. Every path into
        /// a table copies GameId and GameMode from it into the in-game params.
        /// </summary>
        GameHallParams p;
        /// <summary>
        /// The two loaded flags make selecting the waiting or hot tab fetch only once. Resume
        /// clears them so the lists are fetched again.
        /// </summary>
        bool waitingTablesLoaded;
        bool hotTablesLoaded;
        /// <summary>
        /// These are stacks, so replay offers the most recently received item first.
        /// </summary>
        readonly Stack<PendingData<InvitationData>> pendingInvitations = new Stack<PendingData<InvitationData>>();
        readonly Stack<PendingData<ChallengeData>> pendingChallenges = new Stack<PendingData<ChallengeData>>();
        /// <summary>
        /// After three declined auto invitations, further auto invitations are ignored until
        /// INVITATION_TIMEOUT seconds have passed since lastAutoReject.
        /// </summary>
        int autoRejectCount;
        DateTime lastAutoReject = DateTime.MinValue;
        /// <summary>
        /// The invitation whose dialog is open. It stops a repeat from the same player being
        /// queued. Either answer and Resume clear it.
        /// </summary>
        InvitationData currentInvitation;

        class PendingData<T>
        {
            public DateTime ReceivedAt;
            public T Data;
        }

        public GameHallNewScene()
            : base(SceneIds.GameHall, true)
        {
        }

        protected override void RegisterUIEvents()
        {
            // The index is stored in p so that Resume can reopen the same tab.
            tabs.SelectedIndexChanged += index =>
            {
                p.TabIndex = index;
                switch (index)
                {
                    // Waiting and hot tables load only when their flag is unset, while the revenge
                    // list is fetched on every selection.
                    case 0: LoadWaitingTables(); break;
                    case 1: LoadHotRoom(); break;
                    case 2: LoadRevengeRoom(); break;
                }
            };
            this.OnClick(btnCreateTable, CreateNewTable);
            this.OnClick(btnPlayNow, PlayNow);
            waitingRoom.JoinTable += delegate (RoomTableData table)
            {
                // TableId -1 is the placeholder row that LoadWaitingTables puts at the top, so
                // picking it creates a table instead of joining one.
                if (table.TableId < 0)
                {
                    CreateNewTable();
                }
                else
                {
                    JoinTable(table.TableId);
                }
            };
            hotRoom.JoinTable += delegate (RoomTableData table) { JoinTable(table.TableId); };
            revengeRoom.JoinTable += delegate (RevengeGameData table) { JoinTable(table.TableId, table.PlayerName); };
            revengeRoom.Challenge += delegate (RevengeGame item)
            {
                var d = item.GenericData;
                // The challenge stake is the amount lost in that game. The toast and the button
                // relabel happen right away, before the server answers, and a failure code only
                // adds a toast.
                Globals.Net.Out.SendChallenge(d.PlayerName, d.LostBetMoney,
                    code => { ShowChallengeFailure(code); });
                UI.Toast(String.Format("Đã gửi lời thách đấu đến {0}.", d.PlayerName));
                item.btnChallenge.GetFirstChild<UnityEngine.UI.Text>().text = "Mời lại";
            };
            revengeRoom.ViewProfile +=
                playerName => { CommonDialogs.Profile(playerName, GetParams<GameHallParams>().GameId); };
            gameModeController.ModeChanged += modeParam =>
            {
                // true means Fast. Nothing happens unless the mode actually changes. The game is
                // left, rejoined in the new mode, and the server-returned GameId is adopted.
                // Resume() without init then clears the loaded flags so lists refetch without
                // first being emptied.
                var mode = modeParam ? GameModes.Fast : GameModes.Slow;
                if (mode != p.GameMode)
                {
                    UI.StartLoading();
                    Globals.Net.Out.LeaveGame(() => Globals.Net.Out.JoinGameQuick(p.GameId, mode, data =>
                    {
                        p.GameId = data.GameId;
                        p.GameMode = mode;
                        Resume();
                    }));
                }
            };
        }

        private void CreateNewTable()
        {
            // The same coin check runs again inside CreateTable, which also covers the quick-mode
            // and play-now fallback paths.
            if (Globals.App.User.Coins < Globals.Settings.MinBetMoney)
            {
                CommonDialogs.LackMoney(String.Format(
                    "Bạn cần tối thiểu {0} lượng để tạo bàn mới.\r\n<size=24>\r\nVui lòng nạp thêm tiền hoặc hoàn thành các nhiệm vụ để nhận được các phần thưởng giá trị.</size>",
                    Globals.Settings.MinBetMoney));
                return;
            }

            // Quick mode skips the dialog and calls CreateTable with its defaults: betMoney 0 and
            // rule false.
            if (Globals.Settings.CreateTableQuickMode)
            {
                CreateTable();
                return;
            }

            UI.StartLoading();
            // Bet options are fetched anew each time, and the loading indicator is hidden before
            // the dialog opens.
            Globals.Net.Out.GetBetMoneyOptions(data =>
            {
                UI.FinishLoading();
                var dlg = UI.CreateDialog<CreateTableDialog>(prefabCreateTableDialog);
                dlg.Closed += canceled =>
                {
                    // On confirm, both choices are saved as preferences, so the next dialog opens
                    // with PrefBetMoney preselected. The rule is passed only for CoUp, and any
                    // other game id creates nothing.
                    if (!canceled)
                    {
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
                CommonDialogs.LackMoney(String.Format(
                    "Bạn cần tối thiểu {0} lượng để tạo bàn mới.\r\n<size=24>\r\nVui lòng nạp thêm tiền hoặc hoàn thành các nhiệm vụ để nhận được các phần thưởng giá trị.</size>",
                    Globals.Settings.MinBetMoney));
                return;
            }

            UI.StartLoading();
            // Success moves to the in-game scene with the server's room and table. Failure hides
            // loading and shows the lack-money dialog.
            Globals.Net.Out.CreateTable(betMoney, coUpCoLatQuanAn,
                data =>
                {
                    LoadScene(SceneIds.InGame,
                        new InGameNew.GameParams { GameId = p.GameId, GameMode = p.GameMode, RoomId = data.RoomId, TableId = data.TableId });
                }, () =>
                {
                    UI.FinishLoading();
                    CommonDialogs.LackMoney(String.Format(
                        "Bạn cần tối thiểu {0} lượng để tạo bàn mới.\r\n<size=24>\r\nVui lòng nạp thêm tiền hoặc hoàn thành các nhiệm vụ để nhận được các phần thưởng giá trị.</size>",
                        Globals.Settings.MinBetMoney));
                });
        }

        private void PlayNow()
        {
            if (Globals.App.User.Coins < Globals.Settings.MinBetMoney)
            {
                CommonDialogs.LackMoney(String.Format(
                    "Bạn cần tối thiểu {0} lượng để vào bàn.\r\n<size=24>\r\nVui lòng nạp thêm tiền hoặc hoàn thành các nhiệm vụ để nhận được các phần thưởng giá trị.</size>",
                    Globals.Settings.MinBetMoney));
                return;
            }

            UI.StartLoading();
            // On success the server's GameId is used rather than p.GameId. On failure a new table
            // is created with default arguments, which repeats the coin check.
            Globals.Net.Out.AutoFindTable(
                data =>
                {
                    LoadScene(SceneIds.InGame,
                        new InGameNew.GameParams { GameId = data.GameId, GameMode = p.GameMode, RoomId = data.RoomId, TableId = data.TableId });
                },
                () => CreateTable());
        }

        /// <summary>
        /// playerName is forwarded into the in-game params. Revenge rows and accepted invitations
        /// supply it, while plain joins leave it null.
        /// </summary>
        private void JoinTable(int tableId, string playerName = null)
        {
            UI.StartLoading();
            Globals.Net.Out.JoinTable(tableId, null, data =>
            {
                LoadScene(SceneIds.InGame,
                    new InGameNew.GameParams { GameId = p.GameId, GameMode = p.GameMode, RoomId = p.RoomId, TableId = tableId, PlayerName = playerName });
            }, code =>
            {
                // Every failure code leads to the same lack-money dialog.
                UI.FinishLoading();
                CommonDialogs.LackMoney(
                    "Bạn không có đủ tiền để vào bàn.\r\n<size=24>\r\nVui lòng nạp thêm tiền hoặc hoàn thành các nhiệm vụ để nhận được các phần thưởng giá trị.</size>");
            });
        }

        protected override void RegisterPushEvents(ApiPushEvents events)
        {
            events.HotTableRemoved += tableId => hotRoom.RemoveTable(tableId);
            events.HotTableUpdated += table =>
            {
                // The hot list holds only tables with two players, the same rule LoadHotRoom
                // applies when binding. An update showing fewer players removes the row.
                if (table.NumberOfPlayers < 2)
                {
                    hotRoom.RemoveTable(table.TableId);
                }
                else
                {
                    hotRoom.AddOrUpdateTable(table);
                }
            };
            events.WaitingTableRemoved += tableId => waitingRoom.RemoveTable(tableId);
            events.WaitingTableUpdated += table =>
            {
                // A waiting table with no players is removed. Any waiting-table update also drops
                // that table from the hot list.
                if (table.NumberOfPlayers == 0)
                {
                    waitingRoom.RemoveTable(table.TableId);
                }
                else
                {
                    waitingRoom.AddOrUpdateTable(table);
                }
                hotRoom.RemoveTable(table.TableId);
            };
            events.ReceiveInvitation += InvitationReceived;
            events.ChallengeReceived += ChallengeReceived;
            events.ChallengeRejected += playerName => UI.Toast("{0} đã từ chối lời thách đấu.", playerName);
            // This push navigates exactly as CreateTable's success callback does.
            events.CreateTableSuccess += data =>
                LoadScene(SceneIds.InGame, new InGameNew.GameParams
                {
                    GameId = p.GameId,
                    GameMode = p.GameMode,
                    RoomId = data.RoomId,
                    TableId = data.TableId
                });
        }

        void InvitationReceived(InvitationData data)
        {
            // Invitations are ignored when the scene isn't ready, when the user has opted out, or
            // when they were sent by the user.
            if (!IsReady || Globals.App.RejectInvitation || Globals.App.IsMe(data.PlayerName))
            {
                return;
            }
            // While any dialog is open, no second one is stacked. Non-auto invitations are queued
            // at most once per player, skipping the player whose invitation is already on screen.
            // Auto invitations are dropped.
            if (RootScene.Active.layers.CommonDialogs.HasChild()
                || RootScene.Active.layers.Dialogs.HasChild())
            {
                if (!data.IsAuto &&
                    !pendingInvitations.Any(m => m.Data.PlayerName == data.PlayerName))
                {
                    if (currentInvitation == null || currentInvitation.PlayerName != data.PlayerName)
                    {
                        pendingInvitations.Push(new PendingData<InvitationData>
                        {
                            ReceivedAt = DateTime.Now,
                            Data = data
                        });
                    }
                }
                return;
            }

            // Example: the third auto reject happens at t=0. An auto invitation at t=10s is
            // ignored. One at t=31s resets the count and is shown.
            if (data.IsAuto && autoRejectCount >= 3)
            {
                var delta = DateTime.Now.Subtract(lastAutoReject);
                if (delta.TotalSeconds < INVITATION_TIMEOUT)
                {
                    return;
                }
                autoRejectCount = 0;
            }

            // Accepting joins the inviter's table. Declining with the box checked sets
            // RejectInvitation, so the first check above blocks later invitations.
            var dlg = CommonDialogs.ConfirmRemember(new ConfirmRememberOptions
            {
                Title = "Mời chơi",
                Content = Globals.Formats.RichText("{0} (elo: {1}) mời bạn chơi {2} {3} lượng. Bạn có đồng ý không?",
                    data.PlayerName, data.PlayerElo, Res.Text(p.GameId), Globals.Formats.Number(data.BetMoney)),
                LabelYes = "Đồng ý",
                LabelNo = "Từ chối",
                LabelCheck = "Không nhận lời mời",
                CheckDefault = false
            }, () =>
            {
                currentInvitation = null;
                JoinTable(data.TableId, data.PlayerName);
            }, remember =>
            {
                currentInvitation = null;
                Globals.App.RejectInvitation = remember;
                Globals.App.RejectCount++;
                if (data.IsAuto)
                {
                    autoRejectCount++;
                    lastAutoReject = DateTime.Now;
                }
            });

            // When no dialog is returned, the invitation is neither shown nor queued. Otherwise it
            // becomes currentInvitation, and closing the dialog may replay a queued item.
            if (dlg != null)
            {
                currentInvitation = data;
                dlg.Closed += NextChallengeOrInvitation;
            }
        }

        void ChallengeReceived(ChallengeData data)
        {
            // When the user has opted out, the challenge is rejected at once and no dialog is
            // shown.
            if (Globals.App.RejectChallenge)
            {
                Globals.Net.Out.RejectChallenge(data.PlayerName, null);
                return;
            }
            var dlg = CommonDialogs.ConfirmRemember(new ConfirmRememberOptions
            {
                Title = "Thách đấu",
                Content = Globals.Formats.RichText("{0} (elo: {1}) gửi lời thách đấu {2} {3} lượng. Bạn có đồng ý không?",
                    data.PlayerName, Globals.Formats.Number(data.PlayerElo), Res.Text(p.GameId), Globals.Formats.Number(data.BetMoney)),
                LabelYes = "Đồng ý",
                LabelNo = "Từ chối",
                LabelCheck = "Không nhận lời thách đấu",
                CheckDefault = false
            }, () =>
            {
                Globals.Net.Out.AcceptChallenge(data.PlayerName, data.BetMoney,
                    code => { ShowChallengeFailure(code); });
            }, remember =>
            {
                Globals.App.RejectChallenge = remember;
                Globals.App.RejectCount++;
                Globals.Net.Out.RejectChallenge(data.PlayerName, null);
            });
            // Unlike an invitation, a challenge whose dialog could not be created is queued for
            // later replay.
            if (dlg == null)
            {
                pendingChallenges.Push(new PendingData<ChallengeData>
                {
                    ReceivedAt = DateTime.Now,
                    Data = data
                });
            }
            else
            {
                dlg.Closed += NextChallengeOrInvitation;
            }
        }

        /// <summary>
        /// Xử lý lời thách đấu hoặc mời chơi tiếp theo sau khi đóng 1 dialog
        /// </summary>
        void NextChallengeOrInvitation(bool cancelled)
        {
            // Replay starts only when the dialog reports it was cancelled, and only if something
            // is queued.
            if (!cancelled) return;
            if (pendingChallenges.Count > 0 || pendingInvitations.Count > 0)
            {
                StartCoroutine(NextChallengeOrInvitationCoroutine());
            }
        }

        IEnumerator NextChallengeOrInvitationCoroutine()
        {
            // Waits one frame so the closed dialog has left the layers that InvitationReceived
            // checks before a handler runs again.
            yield return new UnityEngine.WaitForEndOfFrame();
            // Challenges take priority over invitations. Expired items are popped and discarded,
            // and at most one item is shown per run. Items still queued wait for that dialog to
            // close.
            var now = DateTime.Now;
            while (pendingChallenges.Count > 0)
            {
                var item = pendingChallenges.Pop();
                // Example: an item received 40 s ago is discarded, while one received 12 s ago is
                // shown.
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
                // Any other failure code shows no message.
                case ChallengeFailureCodes.PLAYER_NOT_EXIST: UI.Toast("Người chơi không còn tồn tại trong hệ thống."); break;
                case ChallengeFailureCodes.NOT_WAITING_IN_SAME_ROOM: UI.Toast("Người chơi đang không tìm bàn trong cùng phòng."); break;
            }
        }

        protected override void OnAwake()
        {
            // Clears queues and flags left from an earlier visit before reading the new params.
            // The controller's last argument is true only for CoTuong.
            pendingChallenges.Clear();
            pendingInvitations.Clear();
            waitingTablesLoaded = false;
            hotTablesLoaded = false;
            p = GetParams<GameHallParams>();
            gameModeController.Init(String.Format("{0} {1}", Res.Text(p.GameId), Res.Text(GameModes.Fast)),
                String.Format("{0} {1}", Res.Text(p.GameId), Res.Text(GameModes.Slow)),
                p.GameMode == GameModes.Fast, p.GameId == GameIds.CoTuong);

            waitingRoom.RoomType = RoomTypes.Waiting;
            // GameState is 0 for CoTuong and 1 for every other game, for both room lists.
            waitingRoom.GameState = p.GameId == GameIds.CoTuong ? 0 : 1;
            hotRoom.RoomType = RoomTypes.Hot;
            hotRoom.GameState = p.GameId == GameIds.CoTuong ? 0 : 1;
            // Passing true also empties all three lists and scrolls them to the top.
            Resume(true);
        }

        public void Resume(bool init = false)
        {
            if (init)
            {
                waitingRoom.Clear();
                waitingRoom.scrollRect.ScrollToTop();
            }
            waitingTablesLoaded = false;
            if (init)
            {
                hotRoom.Clear();
                hotRoom.scrollRect.ScrollToTop();
            }
            hotTablesLoaded = false;
            if (init)
            {
                revengeRoom.Clear();
            }
            // Reopens the stored tab after the flags were cleared, so that tab's data is fetched
            // again.
            tabs.InitTab(p.TabIndex, true);
            currentInvitation = null;
        }

        private void LoadWaitingTables()
        {
            if (!waitingTablesLoaded)
            {
                // On success the flag is set and the -1 placeholder is prepended. The rows are
                // bound and scrolled to the top, the tab switch is deferred one frame, and OnReady
                // is called.
                UI.StartLoading();
                tabs.IsLoading = true;
                Globals.Net.Out.GetWaitingTables(data =>
                {
                    waitingTablesLoaded = true;
                    var tables = new List<RoomTableData>();
                    tables.Add(new RoomTableData { TableId = -1 });
                    tables.AddRange(data);
                    waitingRoom.Bind(tables.ToArray());
                    waitingRoom.scrollRect.ScrollToTop();
                    UI.FinishLoading();
                    this.StartCoroutine(SwitchTab());
                    OnReady();
                });
            }
        }

        private void LoadHotRoom()
        {
            if (!hotTablesLoaded)
            {
                UI.StartLoading();
                tabs.IsLoading = true;
                Globals.Net.Out.GetHotTables(data =>
                {
                    hotTablesLoaded = true;
                    // Only tables with exactly two players are bound.
                    hotRoom.Bind(data.Where(m => m.NumberOfPlayers == 2).ToArray());
                    hotRoom.scrollRect.ScrollToTop();
                    UI.FinishLoading();
                    this.StartCoroutine(SwitchTab());
                    OnReady();
                });
            }
        }

        /// <summary>
        /// Switches the tab at the end of the frame, after binding. The revenge tab calls Switch
        /// directly instead.
        /// </summary>
        IEnumerator SwitchTab()
        {
            yield return new UnityEngine.WaitForEndOfFrame();
            tabs.Switch();
        }

        private void LoadRevengeRoom()
        {
            UI.StartLoading();
            tabs.IsLoading = true;
            Globals.Net.Out.GetRevengeList(data =>
            {
                revengeRoom.lblTitle.text = "Danh sách những ván thua gần nhất";
                // Rows are ordered InSameRoom first, then NotInSameRoom, then all others. OrderBy
                // is stable, so server order is kept within each rank.
                revengeRoom.Bind(data.OrderBy(m => GetRevengeRank(m.Status)).ToArray(), false, null, false);
                UI.FinishLoading();
                tabs.Switch();
                OnReady();
            });
        }

        int GetRevengeRank(RevengeGameData.RevengeStatus status)
        {
            switch (status)
            {
                case RevengeGameData.RevengeStatus.InSameRoom: return 0;
                case RevengeGameData.RevengeStatus.NotInSameRoom: return 1;
                default: return 2;
            }
        }

        public override void OnExit(Action callback)
        {
            UI.StartLoading();
            // Leaves the room, then the game, then runs the callback, each step starting only
            // after the previous server reply.
            Globals.Net.Out.LeaveRoom(() => Globals.Net.Out.LeaveGame(() => callback()));
        }

        public override void GoBack()
        {
            // The main hall opens only after the room and game have both been left.
            OnExit(() => GoBackToScene(SceneIds.MainHall));
        }
    }

    /// <summary>
    /// Handed to this scene on entry. TabIndex survives Resume, and GameId and GameMode are updated
    /// by a mode switch.
    /// </summary>
    public class GameHallParams
    {
        public GameIds GameId;
        public GameModes GameMode;
        public byte RoomId;
        public int TabIndex;
    }
}
