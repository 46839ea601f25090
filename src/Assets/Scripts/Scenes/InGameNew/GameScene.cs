/*
 * Runs one xiangqi table screen: server push handlers feed a single GameState, GameState events
 * refresh the header, footer, board, setup panel, rule area, settings, chat and cut scenes, and
 * button handlers send the player's actions back through Globals.Net.Out. Every handler reads the
 * `state` field, which RegisterUIEvents creates and hands to all of those components before any
 * handler is registered. OnAwake and Resume ask the server for table info, and the replies flow
 * back in through TableSyncReturn and TableInfoReturn. acceptedBetMoney is shared by the all-in
 * and ready paths so an all-in bet is confirmed only once per match. Leaving always goes through
 * OnExit, which tries a normal leave first and offers a surrender only if the server refuses.
 */
using System;
using System.Collections;
using System.Linq;
using Assets.Scripts.API;
using Assets.Scripts.API.Enums;
using Assets.Scripts.API.ServerData;
using Assets.Scripts.GameLogic.Xiangqi;
using Assets.Scripts.Localization;
using Assets.Scripts.Scenes.GameHall;
using Assets.Scripts.Scenes.InGameNew.Dialogs;
using Assets.Scripts.Scenes.Root;
using Assets.Scripts.Scenes.Shared;
using Assets.Scripts.Scenes.Shared.Callouts;
using Assets.Scripts.Scenes.Shared.Dialogs;
using Assets.Scripts.Scenes.Shared.Popups;
using Assets.Scripts.Unity;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Assets.Scripts.Scenes.InGameNew
{
    /// <summary>
    /// Scene controller for the in-game table, registered under SceneIds.InGame; it owns no game
    /// rules itself and only routes data between the server, GameState and the UI components below.
    /// </summary>
    public class GameScene : SceneBase
    {
        public GameScene() : base(SceneIds.InGame, true)
        {
        }

        #region Props

        public GameObject prefabInviteDialog;
        public GameObject prefabWaitingRoomDialog;
        public GameObject prefabSelectBetDialog;
        public GameObject prefabIngameFriendRequestDialog;
        public GameObject prefabPlayerPopup;
        public GameHeader header;
        public GameFooter footer;
        public GameBoard board;
        public GameSettings settings;
        public GameChat chats;
        public GameTableSetup tableSetup;
        public GameCoUpArea coupArea;
        public GameCutScenes cutScenes;

        /// <summary>
        /// Calls GetParams&lt;GameParams&gt;() on each access; the toast helpers clear PlayerName
        /// through it and the waiting-room switch writes TableId through it, so later reads see
        /// those changes.
        /// </summary>
        private GameParams p => GetParams<GameParams>();
        /// <summary>
        /// Bet amount the local user has already agreed to stake in full. When the current bet
        /// equals it, the all-in confirm dialog is skipped. For example, with coins 500, a bet of
        /// 500 and this field at 0, a confirm is shown; after confirming it holds 500, so the next
        /// ready is sent at once. It is cleared to 0 on DealCardReturn and in ResetScene.
        /// </summary>
        private int acceptedBetMoney;
        /// <summary>
        /// Set when the local user is seated in a game that starts or resumes, and cleared only in
        /// OnAwake; GoBack uses it to decide whether to show the minimum-money dialog after
        /// leaving.
        /// </summary>
        private bool wasPlaying;
        /// <summary>
        /// Single GameState shared with every child component; created in RegisterUIEvents and read
        /// by every push, state and button handler.
        /// </summary>
        private GameState state;
        /// <summary>
        /// Holds the current player menu popup so ShowPlayerPopup can destroy it before opening
        /// another one; at most one exists at a time.
        /// </summary>
        private MenuPopup playerPopupInstance;
        /// <summary>
        /// ComponentCache instance used only to fetch the RectTransform that positions the player
        /// popup.
        /// </summary>
        private ComponentCache cc = new ComponentCache();
        private System.Random rnd = new System.Random();

        /// <summary>
        /// Returns 0 while no GameState has been created yet, so callers can read it before
        /// RegisterUIEvents has run.
        /// </summary>
        public byte MatchId => state != null ? state.MatchId : (byte)0;

        #endregion

        #region Scene Events

        /// <summary>
        /// Stops the header's running timers when the scene is deactivated; the null check skips
        /// this if the header reference was never assigned.
        /// </summary>
        public override void OnDeactivate()
        {
            if (header != null)
            {
                header.StopTimers();
            }
        }

        #endregion

        #region Net events

        /// <summary>
        /// Most handlers only forward server data into GameState, which then raises the events
        /// handled in RegisterGameStates; the rest show a toast or dialog, or leave the scene,
        /// without touching state.
        /// </summary>
        protected override void RegisterPushEvents(ApiPushEvents events)
        {
            //Show table info on resume game
            events.TableInfoReturn += (data) =>
            {
                //Update game state based on return table data
                state.UpdateTableInfo(data);
            };

            //Return to game hall when no to continue match after finished
            events.RoomLeaveSuccess += () =>
            {
                // The server reports that this client left the room, so the scene returns to the
                // game hall and passes this message along.
                GoBackToGameHallScene("Bạn đã bị đuổi khỏi bàn vì không sẵn sàng trong thời gian quy định.");
            };

            // The server announces a new match id; GameState prepares for it, and any UI changes
            // come from the events it raises.
            events.PrepareNewGame += (matchId) =>
            {
                //Prepare to play new game
                state.PrepareNewGame(matchId);
            };

            //Load table info on game scene init
            events.TableSyncReturn += (data) =>
            {
                // OnReady runs before the sync data is applied, so it has already run by the time
                // GameState raises its events from UpdateTableSync.
                OnReady();

                //Update game state based on return table data
                state.UpdateTableSync(data);
            };

            //Update bet options on new game starts
            events.BetMoneyOptions += (data) =>
            {
                state.UpdateBetMoneyOptions(data);
            };

            events.GetGoldBoxRemainTime += (remainTime) =>
            {
                // The remaining time of the chest timer is passed together with whether the local
                // user is currently playing.
                header.chest.UpdateTimer(remainTime, state.IsLocalPlaying());
            };

            events.TableJoinPush += (data) =>
            {
                state.PlayerJoin(data);
            };

            events.TableLeavePush += (position) =>
            {
                state.PlayerLeave(position);
            };

            events.UpdateObserverStatus += (data) =>
            {
                state.UpdateObserverStatus(data);
            };

            events.PlayerStatusReturn += (data) =>
            {
                //Update player status when having a party.
                state.UpdatePlayerStatus(data);
            };

            events.BetMoneyUpdate += (betMoney) =>
            {
                state.UpdateBetMoney(betMoney);
            };

            events.SetupRuleReturn += (rule) =>
            {
                //Update table rule
                state.UpdateCoUpRule(rule);
            };

            events.DealCardReturn += (data) =>
            {
                // Clearing the accepted bet before StartGame means an all-in bet has to be
                // confirmed again in every new match.
                acceptedBetMoney = 0;
                state.StartGame(data);
            };

            events.MovePieceReturn += (data) =>
            {
                //Show player move
                state.MovePiece(data);
            };

            events.RealTypeReturn += (data) =>
            {
                state.RevealPiece(data);
            };

            events.InforReturn += (data) =>
            {
                state.UpdateGameStatus(data);
            };

            events.ChessOffer += (code) =>
            {
                //Handle reply messages from server
                switch (code)
                {
                    // An incoming draw offer. If the user earlier ticked the auto-refuse box,
                    // DRAW_REFUSE is sent at once with no dialog. Otherwise the dialog's accept
                    // path sends DRAW_ACCEPT, and its refuse path first stores the checkbox value,
                    // so the setting only changes when the user refuses.
                    case ChessOfferCodes.DRAW_REQUEST:
                        {
                            //Get reply from opponent
                            if (state.AutoRejectDrawRequest)
                            {
                                //Push data to server
                                Globals.Net.Out.ChessOffer(ChessOfferCodes.DRAW_REFUSE);
                            }
                            else
                            {
                                var options = new ConfirmRememberOptions
                                {
                                    Title = "Đối thủ xin hòa",
                                    Content = "Đối thủ gửi lời đề nghị xin hòa. Bạn có đồng ý hay không?",
                                    LabelYes = "Đồng ý",
                                    LabelNo = "Từ chối",
                                    LabelCheck = "Tự động từ chối"
                                };

                                CommonDialogs.ConfirmRemember(options, () =>
                                {
                                    //Push data to server
                                    Globals.Net.Out.ChessOffer(ChessOfferCodes.DRAW_ACCEPT);
                                }, (remember) =>
                                {
                                    //Keep the setting
                                    state.AutoRejectDrawRequest = remember;

                                    //Push data to server
                                    Globals.Net.Out.ChessOffer(ChessOfferCodes.DRAW_REFUSE);
                                });
                            }
                        }
                        break;

                    // The opponent turned down our draw offer; any other offer code reaching this
                    // handler is ignored.
                    case ChessOfferCodes.DRAW_REFUSE:
                        {
                            UI.Toast("Cầu hòa thất bại.");
                        }
                        break;
                }
            };

            events.FinishGameReturn += (data) =>
            {
                //Update game result
                state.FinishGame(data);
            };

            // The sender's seat position from the chat packet is resolved to a table player before
            // the message is added to the chat panel.
            events.TableChatReturn += (data) =>
            {
                //Add chat
                chats.AddChat(state.GetPlayerAt(data.Position), data.Message);
            };

            events.ForbidObserverChat += (position) =>
            {
                //A player forbids observers to chat in this round.
                state.ForbidObserverChat(position);
            };

            events.ProtectedFromUnkickableWand += () =>
            {
                //Handle invulnerable by a kickable wand
                UI.Toast("Bạn đã được bảo vệ nhờ bảo bối chống đuổi.");
            };

            events.KickPlayer += (data) =>
            {
                // If the owner kicked us, the scene returns to the hall and then offers the
                // anti-kick wand item through LackWand. Every other reason returns with the text
                // from GetKickMessage.
                if (data.Reason == LeaveTableReasons.OwnerKick)
                {
                    GoBackToGameHallScene(() =>
                    {
                        CommonDialogs.LackWand(Globals.Resource.knownItems.PREVENT_KICK_WAND);
                    });
                }
                else
                {
                    GoBackToGameHallScene(GetKickMessage(data));
                }
            };

            events.TimeOutLeave += () =>
            {
                GoBackToGameHallScene("Bạn đã bị đuổi khỏi bàn vì không sẵn sàng trong thời gian quy định.");
            };

            // BonusCoins is a signed change that is added to the table player's coins, so a value
            // of -200 lowers them by 200. Pushes about players who are not at this table are
            // ignored. For the local user a positive change shows the received toast; zero or a
            // negative change shows the deducted toast with the sign flipped, so -200 is displayed
            // as 200.
            events.PlayerMoneyChangePush += (data) =>
            {
                var playerInTable = state.GetPlayerByName(data.PlayerName);
                if (playerInTable != null)
                {
                    playerInTable.Coins += data.BonusCoins; //Update coins in memory
                    header.UpdatePlayerMoney(); //Update coins in GUI

                    if (Globals.App.IsMe(data.PlayerName))
                    {
                        //Update user if ourselves
                        if (data.BonusCoins > 0)
                            UI.Toast("Bạn đã được nhận thêm {0} lượng.", Globals.Formats.Number(data.BonusCoins));
                        else
                            UI.Toast("Bạn đã bị trừ {0} lượng.", Globals.Formats.Number(-data.BonusCoins));
                    }
                }
            };

            // Only players found at this table by name are updated, first in memory and then in
            // the header.
            events.PlayerAvatarUpdated += (data) =>
            {
                var playerInTable = state.GetPlayerByName(data.PlayerName);
                if (playerInTable != null)
                {
                    playerInTable.AvatarId = data.AvatarId;
                    header.UpdatePlayerAvatar(data.PlayerName, data.AvatarId);
                }
            };

            events.PlayerNewLevel += (data) =>
            {
            };

            // Friend requests are appended to the list on GameState, and the settings panel is
            // refreshed so it can show them.
            events.FriendRequest += (data) =>
            {
                //Push a new request directly
                state.FriendRequests.Add(data);
                settings.UpdateStates();
            };
        }

        /// <summary>
        /// Maps a kick reason to the message shown in the hall. LowCash has its own text; both
        /// timeout reasons share the not-ready text; any other reason gives an empty string, which
        /// is also the default message of GoBackToGameHallScene.
        /// </summary>
        private string GetKickMessage(KickPlayerData data)
        {
            switch (data.Reason)
            {
                case LeaveTableReasons.LowCash:
                    return "Bạn đã bị đuổi khỏi bàn do không đủ tiền.";

                case LeaveTableReasons.TimeOutKick:
                case LeaveTableReasons.UnreadyTimeOut:
                    return "Bạn đã bị đuổi khỏi bàn vì không sẵn sàng trong thời gian quy định.";

                default:
                    return string.Empty;
            }
        }

        #endregion

        #region Levaing out

        /// <summary>
        /// Returns to the hall with the current game, room and mode from the scene params, passing
        /// an optional message to show there.
        /// </summary>
        public void GoBackToGameHallScene(string errorMessage = "")
        {
            GoBackToScene(SceneIds.GameHall, new GameHallParams
            {
                GameId = p.GameId,
                RoomId = p.RoomId,
                GameMode = p.GameMode
            },
                errorMessage);
        }

        /// <summary>
        /// Same return to the hall, but runs the callback after the hall is shown, so dialogs such
        /// as LackMoney or LackWand open on the hall scene rather than on this one.
        /// </summary>
        private void GoBackToGameHallScene(Action callback)
        {
            GoBackToScene(SceneIds.GameHall, new GameHallParams
            {
                GameId = p.GameId,
                RoomId = p.RoomId,
                GameMode = p.GameMode
            },
            callback);
        }

        #endregion

        #region UI Events

        /// <summary>
        /// The new GameState must be created and assigned to all eight components before the
        /// Register* calls run, because those calls subscribe to events on this exact instance. A
        /// GameState created later would not be wired to any handler.
        /// </summary>
        protected override void RegisterUIEvents()
        {
            //Create new instance
            state = new GameState();

            //Assign game state to controls
            header.GameState = state;
            footer.GameState = state;
            board.GameState = state;
            coupArea.GameState = state;
            tableSetup.GameState = state;
            settings.GameState = state;
            chats.GameState = state;
            cutScenes.GameState = state;

            //Register UI events
            RegisterGameStates();
            RegisterGameSetup();
            RegisterGameFooter();
            RegisterGameHeader();
            RegisterGameBoard();
            RegisterGameRule();
            RegisterGameSettings();
            RegisterGameChat();

            //Register local events
            Globals.Events.AvatarChanged += (avatarId) =>
            {
                // Observers have no seat in the header, so there is no avatar to update for them.
                if (state.IsLocalObserver())
                    return;

                header.UpdatePlayerAvatar(Globals.App.User.Username, avatarId);
            };

            Globals.Events.MoneyChanged += (money) =>
            {
                // Money changes can happen while another scene is active; they are applied to the
                // table and header only while this scene is the active one.
                if (ScreenManager.Active.Is(this))
                {
                    //Update local money only when this game is active
                    state.UpdateLocalMoney(money);
                    header.UpdatePlayerMoney();
                }
            };
        }

        /// <summary>
        /// Subscribes to GameState events. Each handler refreshes only the components affected by
        /// that change and adds a toast, callout, sound or cut scene where needed.
        /// </summary>
        private void RegisterGameStates()
        {
            //Register game state events

            state.TableInfoUpdated += () =>
            {
                header.UpdateBetMoney();
                header.UpdatePlayers();
            };

            // Entering the setting-up phase refreshes every panel and then shows whichever message
            // GetSetupToast picks; an empty string means no toast is shown.
            state.GameSettingUp += () =>
            {
                header.UpdatePlayers();
                header.SetPlayerTimers();
                tableSetup.UpdateStates();

                board.UpdateStates();
                coupArea.UpdateStates();
                footer.UpdateStates();
                settings.UpdateStates();

                var toast = GetSetupToast();
                if (!string.IsNullOrEmpty(toast))
                {
                    UI.Toast(toast);
                }
            };

            // The table setup and rule area are refreshed and the header clock is started first;
            // only after that are the board and footer reset and any leftover toasts and callouts
            // cleared. The waiting-room dialog is closed only for seated players.
            state.GameStarted += () =>
            {
                if (state.IsLocalPlaying())
                    wasPlaying = true;

                if (state.IsLocalPlaying())
                {
                    UI.CloseDialog<WaitingRoomDialog>();
                }

                //Setup table first
                tableSetup.UpdateStates();
                coupArea.UpdateStates();
                header.StartGame();

                //Reset data second
                board.UpdateStates();
                footer.UpdateStates();
                UI.HideToast();
                UI.ClearCallouts();

                // The first-move toast is shown in the callback, after the start cut scene
                // finishes. Observers are told the first player's name, and seated players are
                // told whether they or the opponent move first.
                StartCoroutine(cutScenes.StartGameCoroutine(() =>
                {
                    if (state.IsLocalObserver())
                    {
                        UI.Toast("{0} được đi trước.", state.GetMoveFirstPlayer().PlayerName);
                    }
                    else if (state.IsLocalMoveFirst())
                    {
                        UI.Toast("Bạn được đi trước.");
                    }
                    else
                    {
                        UI.Toast("Đối thủ đi trước.");
                    }
                }));

                //Play game sound
                Globals.Audio.GameStart();
            };

            // Runs when joining or returning to a game that is already in progress. It refreshes
            // everything and always shows a toast, because GetResumeToast never returns an empty
            // string.
            state.GameResumed += () =>
            {
                if (state.IsLocalPlaying())
                    wasPlaying = true;

                coupArea.UpdateStates();
                header.ResumeGame();
                board.UpdateStates();
                footer.UpdateStates();
                settings.UpdateStates();
                tableSetup.UpdateStates();

                var toast = GetResumeToast();
                if (!string.IsNullOrEmpty(toast))
                {
                    UI.Toast(toast);
                }
            };

            state.GameFinished += () =>
            {
                header.FinishGame();
            };

            // The challenger, who has to accept the new bet, gets a callout that stays until it is
            // dismissed (CalloutLong). Everyone else gets a 3-second callout.
            state.BetMoneyChanged += (betMoney) =>
            {
                header.UpdateBetMoney();

                if (state.IsLocalChallenger())
                    CalloutLong(header.pnlBetMoney, string.Format("Tiền cược mới là {0} lượng.", Globals.Formats.Number(betMoney)), CalloutAlignments.TopCenter);
                else
                    Callout(header.pnlBetMoney, string.Format("Tiền cược mới là {0} lượng.", Globals.Formats.Number(betMoney)), CalloutAlignments.TopCenter);
            };

            // The new rule name is looked up with Res.Text and shown next to the rule area.
            state.CoUpRuleChanged += (rule) =>
            {
                settings.UpdateStates();
                coupArea.UpdateStates();
                Callout(coupArea, string.Format("Luật mới là {0}.", Res.Text(rule)), CalloutAlignments.BottomCenter);
            };

            state.ObserverJoined += (player) =>
            {
                //Observers join so do nothing
            };

            // While a match is being played, only the observer list in the header changes.
            // Otherwise a non-owner forces the phase back to SettingUp, while the owner keeps its
            // current phase, then the panels are refreshed and the join sound plays. PlayerLeft
            // and PlayerSatDown below use the same pattern.
            state.PlayerJoined += (player) =>
            {
                if (state.IsPlaying())
                {
                    header.UpdateObservers();
                    return;
                }

                //Let owner decide if should change state or not
                if (!state.IsLocalOwner())
                    state.CurrentState = GamePhases.SettingUp;

                header.UpdatePlayers();
                tableSetup.UpdateStates();
                coupArea.UpdateStates();
                settings.UpdateStates();
                Globals.Audio.GameJoin();
            };

            state.PlayerLeft += (player) =>
            {
                if (state.IsPlaying())
                {
                    header.UpdateObservers();
                    return;
                }

                //Let owner decide if should change state or not
                if (!state.IsLocalOwner())
                    state.CurrentState = GamePhases.SettingUp;

                header.UpdatePlayers();
                tableSetup.UpdateStates();
                coupArea.UpdateStates();
                settings.UpdateStates();
            };

            // Unlike join, leave and sit-down, the phase is reset here only if we are observing or
            // the player who stood up is ourselves; a remote player standing up leaves our phase
            // as it is.
            state.PlayerStoodUp += (player) =>
            {
                if (state.IsPlaying())
                {
                    header.UpdateObservers();
                    return;
                }

                //Set game state to SettingUp only if any local player stand up
                //Keep the current state of game if a remote player stand up
                if (state.IsLocalObserver() || state.IsLocalPlayer(player))
                    state.CurrentState = GamePhases.SettingUp;

                header.UpdatePlayers();
                tableSetup.UpdateStates();
                coupArea.UpdateStates();
                settings.UpdateStates();
            };

            state.PlayerSatDown += (player) =>
            {
                if (state.IsPlaying())
                {
                    header.UpdateObservers();
                    return;
                }

                //Let owner decide if should change state or not
                if (!state.IsLocalOwner())
                    state.CurrentState = GamePhases.SettingUp;

                header.UpdatePlayers();
                tableSetup.UpdateStates();
                coupArea.UpdateStates();
                settings.UpdateStates();
                Globals.Audio.GameJoin();
            };

            // The setup panels are refreshed and the board cleared only when we became the new
            // owner during SettingUp; during other phases only the header changes.
            state.OwnerChanged += (player) =>
            {
                header.UpdatePlayers();

                //At this time, the owner is changed
                //Update new owner panel if we are new owner
                if (state.IsLocalOwner() && state.CurrentState == GamePhases.SettingUp)
                {
                    tableSetup.UpdateStates();
                    coupArea.UpdateStates();
                    state.ResetBoard();
                }
            };

            // A ready player ends the previous match, so the board is reset for observers and when
            // the ready player is ourselves. The toast is worded from our role: the owner sees
            // that the opponent is ready, and the challenger sees that they are ready.
            state.PlayerReady += (player) =>
            {
                //Let owner decide if should change state or not
                if (!state.IsLocalOwner())
                    state.CurrentState = GamePhases.SettingUp;

                //Player ready means the old match is finished
                //And we want to play again
                if (state.IsLocalObserver() || state.IsLocalPlayer(player))
                {
                    //Reset board
                    state.ResetBoard();
                    board.UpdateStates();
                }

                header.UpdatePlayers();
                tableSetup.UpdateStates();
                coupArea.UpdateStates();

                //Toast only when not observer
                if (!state.IsLocalObserver())
                {
                    if (state.IsLocalOwner())
                    {
                        //We are owner
                        UI.Toast("Đối thủ đã sẵn sàng.");
                    }
                    else
                    {
                        //We are challenger
                        UI.Toast("Bạn đã sẵn sàng.");
                    }
                }
                else
                {
                    header.UpdatePlayers();
                }
            };

            state.PlayerUnready += (player) =>
            {
                header.UpdatePlayers();
                tableSetup.UpdateStates();
                coupArea.UpdateStates();
            };

            // Order matters: the board animates the move first, then the clock of the side in
            // move.Turn is set from the server's remaining time, and only then does the header
            // switch the turn indicator.
            state.PieceMoved += (move, remainTime) =>
            {
                board.MakeMove(move);
                header.UpdateRemainTime(move.Turn, remainTime);
                header.UpdateTurn();
            };

            state.PieceRevealed += (piece) =>
            {
                board.RevealPiece(piece);
            };

            // Each rejected move shows a toast for its code. Only the repeated-position case also
            // clears the pending move from the board view, and codes not listed here are ignored.
            state.InvalidMove += (player, code) =>
            {
                switch (code)
                {
                    case MoveStateCodes.LAP_3_LAN:
                        {
                            UI.Toast("Bạn không thể đi nước này vì sẽ làm thế bàn lặp lại 3 lần.");

                            //Clear view
                            board.ClearMove();
                        }
                        break;

                    case MoveStateCodes.LO_MAT_VUA:
                        UI.Toast("Bạn không thể đi nước này vì sẽ làm mất tướng.");

                        break;

                    case MoveStateCodes.LOI_HET_CO:
                        UI.Toast("Bạn không thể đi nước này vì sẽ hết cờ.");

                        break;
                }
            };

            // The check cut scene runs as a coroutine while the board marks the check at the same
            // time.
            state.Checked += (player) =>
            {
                StartCoroutine(cutScenes.CheckCoroutine(player));
                board.Check(player);
            };

            state.CheckedMate += (player) =>
            {
                UI.Toast("{0} đã chiến thắng.", player.PlayerName);
                StartCoroutine(cutScenes.CheckmateCoroutine(player));
                board.Checkmate(player);
            };

            state.PlayerSurendered += (player) =>
            {
                UI.Toast("{0} đã xin thua.", player.PlayerName);
            };

            state.PlayerTimedout += (player) =>
            {
                UI.Toast("{0} đã thua vì hết giờ.", player.PlayerName);
            };

            // An agreed draw shows a toast and then the draw result sequence; the three win
            // endings below all share ShowResult with the winning player.
            state.GameFinishedDraw += () =>
            {
                UI.Toast("Hai bên đã đồng ý hòa.");
                StartCoroutine(ShowResultDraw());
            };

            state.GameFinishedBySurrender += (winner) =>
            {
                StartCoroutine(ShowResult(winner));
            };

            state.GameFinishedByTimedout += (winner) =>
            {
                StartCoroutine(ShowResult(winner));
            };

            state.GameFinishedNormally += (winner) =>
            {
                StartCoroutine(ShowResult(winner));
            };
        }

        /// <summary>
        /// When the scene was opened with a player name, it returns a message while that player is
        /// missing or only observing. Once the player is found seated, the name is cleared so the
        /// message stops appearing, and the code falls through. It then returns a ready toast for a
        /// ready challenger, a not-started toast for observers, or an empty string, which means no
        /// toast.
        /// </summary>
        private string GetSetupToast()
        {
            if (!string.IsNullOrEmpty(p.PlayerName))
            {
                var player = state.GetPlayerByName(p.PlayerName);
                if (player == null)
                {
                    return string.Format("{0} đã rời bàn.", p.PlayerName);
                }
                else if (state.IsPlayerObserver(player))
                {
                    return string.Format("{0} đang xem ván đấu", p.PlayerName);
                }
                else
                {
                    p.PlayerName = null;
                }
            }

            if (state.IsLocalChallenger() && state.IsLocalReady())
                return "Bạn đã sẵn sàng.";

            if (state.IsLocalObserver())
                return "Ván đấu vẫn chưa bắt đầu.";
            return string.Empty;
        }

        /// <summary>
        /// Checks the named player in the same way as GetSetupToast, then always returns a message:
        /// the game is in progress for observers, or whose turn it is for seated players.
        /// </summary>
        private string GetResumeToast()
        {
            if (!string.IsNullOrEmpty(p.PlayerName))
            {
                var player = state.GetPlayerByName(p.PlayerName);
                if (player == null)
                {
                    return string.Format("{0} đã rời bàn.", p.PlayerName);
                }
                else if (state.IsPlayerObserver(player))
                {
                    return string.Format("{0} đang xem ván đấu", p.PlayerName);
                }
                else
                {
                    p.PlayerName = null;
                }
            }

            if (state.IsLocalObserver())
                return "Ván đấu đang diễn ra.";
            if (state.IsLocalPlayerTurn())
                return "Đến lượt bạn đi.";
            return "Đến lượt đối thủ đi.";
        }

        /// <summary>
        /// Timeline: sound, result panel and footer at once; Continue on the setup panel after 2 s;
        /// after 2 more s, Finishing becomes Finished only if nothing else changed the phase in the
        /// meantime, for example a Continue click that set SettingUp.
        /// </summary>
        private IEnumerator ShowResultDraw()
        {
            Globals.Audio.GameDraw();
            header.ShowResult();
            footer.UpdateStates();
            yield return new WaitForSeconds(2f);

            tableSetup.Continue();

            //Update states
            yield return new WaitForSeconds(2f);
            if (state.CurrentState == GamePhases.Finishing)
                state.CurrentState = GamePhases.Finished;
            header.UpdatePlayers();
        }

        /// <summary>
        /// Observers always hear the win sound, and seated players hear win or lose depending on
        /// whether they won. The timeline is the same as the draw sequence but with a 3.5 s wait
        /// before Continue, so the phase settles after 5.5 s in total.
        /// </summary>
        private IEnumerator ShowResult(TablePlayer winner)
        {
            if (state.IsLocalObserver())
            {
                Globals.Audio.GameWin();
            }
            else if (state.IsLocalPlayer(winner))
            {
                Globals.Audio.GameWin();
            }
            else
            {
                Globals.Audio.GameLose();
            }
            header.ShowResult();

            footer.UpdateStates();
            yield return new WaitForSeconds(3.5f);

            tableSetup.Continue();

            //Update states
            yield return new WaitForSeconds(2f);
            if (state.CurrentState == GamePhases.Finishing)
                state.CurrentState = GamePhases.Finished;
            header.UpdatePlayers();
        }

        private void RegisterGameSetup()
        {
            //Non owner sit down event
            this.OnClick(tableSetup.observer.btnSitDown, () =>
            {
                SitDown();
            });

            //Register events for owner
            this.OnClick(tableSetup.owner.btnSelectBet, () =>
            {
                SelectBet();
            });

            // The all-in amount is the lowest coin balance among joined players. For example, with
            // players holding 800 and 500 coins the bet becomes 500. The confirm dialog is shown
            // only when that minimum is our own balance and we have not already accepted it;
            // confirming records it in acceptedBetMoney so the next all-in is sent without asking.
            this.OnClick(tableSetup.owner.btnAllIn, () =>
            {
                //All in with minimum coins in table
                var maxBet = state.GetJoinedPlayers().Min(m => m.Coins);
                if (maxBet == Globals.App.User.Coins && maxBet != acceptedBetMoney)
                {
                    //Ask if all players are rich
                    Action callback = () =>
                    {
                        //Bet may reset to zero because may not ready.
                        //=> Need to use accepted bet here to bypass checking logic on server.
                        acceptedBetMoney = maxBet;
                        Globals.Net.Out.SetupTable(maxBet, 2, "");
                    };

                    CommonDialogs.Confirm("Bạn có chắc chắn muốn cược tất tiền không?", "Xác nhận", callback);
                }
                else
                {
                    Globals.Net.Out.SetupTable(maxBet, 2, "");
                }
            });

            // If the table is not full, the button opens the invite dialog. If setup is ready, it
            // deals only when we can cover the bet. Otherwise it reports that the opponent is not
            // ready.
            this.OnClick(tableSetup.owner.btnStart, () =>
            {
                if (!state.IsFull())
                {
                    Invite();
                }
                else if (state.IsSetupReady())
                {
                    if (Globals.App.User.Coins < state.BetMoney)
                    {
                        //Not enough coins for coup
                        CommonDialogs.LackMoney("Bạn không có đủ tiền để chơi tiếp.\r\n" +
                            "<size=24>\r\n" +
                            "Vui lòng nạp thêm tiền hoặc hoàn thành các nhiệm vụ để nhận được các phần thưởng giá trị.</size>");
                    }
                    else
                    {
                        Globals.Net.Out.DealCard();
                    }
                }
                else
                {
                    UI.Toast("Đối thủ chưa sẵn sàng.");
                }
            });

            //Register events for challenger
            this.OnClick(tableSetup.challenger.btnStandUp, () =>
            {
                Globals.Net.Out.UpdateObserverStatus(true);
            });

            this.OnClick(tableSetup.challenger.btnLeaveTable, () =>
            {
                // Calls SceneBase.GoBack directly rather than this class's override, so the
                // low-money check in GoBack does not run from this button.
                base.GoBack();
            });

            this.OnClick(tableSetup.challenger.btnReady, () =>
            {
                ChallengerReady();
            });

            this.OnClick(tableSetup.playAgain.btnStandUp, () =>
            {
                Globals.Net.Out.UpdateObserverStatus(true);
            });

            this.OnClick(tableSetup.playAgain.btnLeaveTable, () =>
            {
                base.GoBack();
            });

            //Register events for finished error
            this.OnClick(tableSetup.playAgain.btnContinue, () =>
            {
                //Back to setting up
                state.CurrentState = GamePhases.SettingUp;
                state.ResetBoard();
                board.UpdateStates();
                header.HideResult();

                switch (state.GetLocalPlayerRole())
                {
                    case PlayerRole.Owner:
                        //Owner may update states
                        header.UpdatePlayers();
                        tableSetup.UpdateStates();
                        coupArea.UpdateStates();
                        break;

                    case PlayerRole.Challenger:
                        //Challenger auto ready here
                        ChallengerReady();
                        break;
                }
            });
        }

        /// <summary>
        /// Three outcomes. With 300 coins and a bet of 500, the lack-money dialog is shown and
        /// nothing is sent. With 500 coins, a bet of 500 and no prior acceptance, a confirm is
        /// shown before ready is sent. With 800 coins, the bet is recorded as accepted and ready is
        /// sent at once.
        /// </summary>
        private void ChallengerReady()
        {
            if (Globals.App.User.Coins < state.BetMoney)
            {
                //Not enough coins for coup
                CommonDialogs.LackMoney("Bạn không có đủ tiền để chơi tiếp.\r\n" +
                    "<size=24>\r\n" +
                    "Vui lòng nạp thêm tiền hoặc hoàn thành các nhiệm vụ để nhận được các phần thưởng giá trị.</size>");
                return;
            }

            if (Globals.App.User.Coins == state.BetMoney && state.BetMoney != acceptedBetMoney)
            {
                //Ask if player is rich
                Action callback = () =>
                {
                    //Bet must be updated to bypass checking logic
                    acceptedBetMoney = state.BetMoney;
                    Globals.Net.Out.UpdatePlayerStatus(PlayerGameStatus.ReadyForStart);
                };

                CommonDialogs.Confirm("Bạn có chắc chắn muốn theo tất tiền không?", "Xác nhận", callback);
            }
            else
            {
                //Save bet money to bypass checking logic after confirming once
                acceptedBetMoney = state.BetMoney;

                //Accept bet
                Globals.Net.Out.UpdatePlayerStatus(PlayerGameStatus.ReadyForStart);
            }
        }

        /// <summary>
        /// Wires the footer buttons; draw and surrender requests are sent only after a confirm
        /// dialog.
        /// </summary>
        private void RegisterGameFooter()
        {
            //Show Settings as parent
            footer.OptionsClick += () =>
            {
                settings.Open(footer.btnOptions);
            };

            this.OnClick(footer.btnChats, () =>
            {
                // When chat is blocked, a callout under the button explains why and the chat panel
                // does not open.
                if (!state.CanChat())
                {
                    Callout(footer.btnChats, "Người chơi không cho phép bình luận ván cờ này.", CalloutAlignments.BottomLeft);
                    return;
                }

                chats.Open();
            });

            // Switches tables without going back to the hall. The money check applies only when
            // the target table's bet exceeds our coins and it still has a free seat. We leave the
            // current table without surrendering, then join the new one. On success, p.TableId is
            // updated, ResetScene(false) keeps the header and board visuals, and Resume requests
            // fresh table info. A failed join returns to the hall with a lack-money dialog, and a
            // refused leave only shows a toast.
            this.OnClick(footer.btnViewWaitingRoom, () =>
            {
                //Show Waiting Room, as in Wanted Dialog on Flash
                var dialog = UI.CreateDialogNotExist<WaitingRoomDialog>(prefabWaitingRoomDialog);
                if (dialog != null)
                {
                    dialog.TableSelected += (table) =>
                    {
                        if (table.BetMoney > Globals.App.User.Coins && table.NumberOfPlayers < 2)
                        {
                            CommonDialogs.LackMoney("Bạn không có đủ tiền để vào bàn.\r\n" +
                                "<size=24>\r\n" +
                                "Vui lòng nạp thêm tiền hoặc hoàn thành các nhiệm vụ để nhận được các phần thưởng giá trị.</size>");
                            return;
                        }

                        UI.StartLoading();
                        Globals.Net.Out.LeaveTable(false, leaveReason =>
                        {
                            Globals.Net.Out.JoinTable(table.TableId, null, joinData =>
                            {
                                //Join room success
                                UI.FinishLoading();

                                //Update game params
                                p.TableId = table.TableId;
                                ResetScene(false);
                                Resume();
                            }, errorCode =>
                            {
                                //Cannot join table
                                UI.FinishLoading();
                                GoBackToGameHallScene(() =>
                                {
                                    CommonDialogs.LackMoney("Bạn không có đủ tiền để vào bàn.\r\n" +
                                            "<size=24>\r\n" +
                                            "Vui lòng nạp thêm tiền hoặc hoàn thành các nhiệm vụ để nhận được các phần thưởng giá trị.</size>");
                                });
                            });
                        }, () =>
                        {
                            //Cannot leave table, because game is in playing state
                            UI.FinishLoading();
                            UI.Toast("Bạn không thể dời bàn khi ván cờ đã bắt đầu.");
                        });
                    };

                    dialog.Open(p.TableId);
                }
            });

            // Draw requests are allowed only during play, on our own turn, and while no request is
            // pending. The pending flag is set only after the request has been sent from the
            // confirm callback.
            this.OnClick(footer.btnRequestDraw, () =>
            {
                if (state.IsPlaying())
                {
                    if (!state.IsLocalPlayerTurn())
                    {
                        //Only allow to request draw if player is in turn
                        UI.Toast("Bạn chỉ được phép xin hòa khi đến lượt đi.");
                    }
                    else if (state.HasPendingDrawRequest)
                    {
                        //Only allow each player to request draw 1 per move
                        UI.Toast("Bạn chỉ được phép xin hòa một lần trong một nước đi.");
                    }
                    else
                    {
                        Action callback = () =>
                        {
                            Globals.Net.Out.ChessOffer(ChessOfferCodes.DRAW_REQUEST);
                            UI.Toast("Đã gửi yêu cầu xin hòa.");
                            state.HasPendingDrawRequest = true;
                        };

                        CommonDialogs.Confirm("Bạn có chắc chắn muốn xin hòa không?", "Xác nhận", callback);
                    }
                }
            });

            // Observers and players outside an active game get no response from this button.
            this.OnClick(footer.btnSurrender, () =>
            {
                if (state.IsPlaying() && !state.IsLocalObserver())
                {
                    //Only allow the players to surrender when game playing
                    Action callback = () =>
                    {
                        Globals.Net.Out.ChessOffer(ChessOfferCodes.SURENDER);
                    };

                    CommonDialogs.Confirm("Bạn có chắc chắn muốn xin thua không?", "Xác nhận", callback);
                }
            });
        }

        private void RegisterGameHeader()
        {
            header.leftPlayer.btnAvatar.OnClick(() =>
            {
                btnAvatar_Click(header.leftPlayer.btnAvatar, header.leftPlayer.Data);
            });

            header.rightPlayer.btnAvatar.OnClick(() =>
            {
                btnAvatar_Click(header.rightPlayer.btnAvatar, header.rightPlayer.Data);
            });

            // Each side's reminder vibrates and shows a toast only when that side is the local
            // player and a game is running.
            header.leftPlayer.RemindMove += () =>
            {
                if (state.IsPlaying() && state.IsLocalPlayer(header.leftPlayer.Data))
                {
                    Globals.Device.Vibrate();
                    UI.Toast("Bạn sắp hết thời gian suy nghĩ.");
                }
            };

            header.rightPlayer.RemindMove += () =>
            {
                if (state.IsPlaying() && state.IsLocalPlayer(header.rightPlayer.Data))
                {
                    Globals.Device.Vibrate();
                    UI.Toast("Bạn sắp hết thời gian suy nghĩ.");
                }
            };

            // The bet picker opens from the header coins only for the owner while no game is being
            // played.
            this.OnClick(header.btnCoins, () =>
            {
                if (!state.IsPlaying() && state.IsLocalOwner())
                    SelectBet();
            });

            // A negative reward means the chest is not ready yet, and its absolute value is the
            // seconds still to play; for example, -90 gives a 90-second timer and callout. A
            // positive reward is added to the user's coins at once, shown in a callout, and then a
            // new remaining time is requested from the server.
            this.OnClick(header.chest.btnChest, () =>
            {
                if (header.chest.IsLocked)
                {
                    Callout(header.chest.btnChest, "Bạn đã nhận đủ các phần thưởng rương vàng trong ngày. Vui lòng chờ đến ngày hôm sau.", CalloutAlignments.TopCenter);
                }
                else
                {
                    //Get reard from server
                    Globals.Net.Out.GetGoldBoxReward(reward =>
                    {
                        //Check if should return
                        if (reward < 0)
                        {
                            //Player may not pass timer, so just update with negative number and format as remain time
                            var remainTime = TimeSpan.FromSeconds(-reward);
                            header.chest.UpdateTimer(remainTime, state.IsLocalPlaying());

                            Callout(header.chest.btnChest, string.Format("Bạn cần chơi thêm {0} để nhận phần thưởng từ rương vàng.", Globals.Formats.TimeFull(remainTime)), CalloutAlignments.TopCenter);
                        }
                        else
                        {
                            //Let player claim receive chest reward, and delay new timer retrieval from server
                            Globals.App.User.Coins += reward;

                            //Show GUI
                            Callout(header.chest.btnChest, string.Format("Bạn đã nhận được phần thưởng {0} lượng từ rương vàng.", reward), CalloutAlignments.TopCenter);
                            header.chest.Receive(reward);
                            Globals.Net.Out.GetGoldBoxRemainTime();
                        }
                    });
                }
            });
        }

        /// <summary>
        /// Callout that closes after 3 seconds, with a fixed width and font size.
        /// </summary>
        private void Callout(Component target, string message, CalloutAlignments alignment)
        {
            UI.Callout(new CalloutOptions
            {
                Target = target,
                Message = message,
                Alignment = alignment,
                MaxWidth = 250,
                FontSize = 24,
                Duration = 3f
            });
        }

        /// <summary>
        /// Same layout as Callout but with Duration -1, so it has no timed close.
        /// </summary>
        private void CalloutLong(Component target, string message, CalloutAlignments alignment)
        {
            UI.Callout(new CalloutOptions
            {
                Target = target,
                Message = message,
                Alignment = alignment,
                MaxWidth = 250,
                FontSize = 24,
                Duration = -1
            });
        }

        /// <summary>
        /// An occupied seat shows the profile during play, for non-owners, or for our own seat;
        /// otherwise the owner gets the player menu. An empty seat opens the invite dialog for the
        /// owner and sits down for anyone else.
        /// </summary>
        private void btnAvatar_Click(Button sender, TablePlayer player)
        {
            if (player != null)
            {
                if (state.CurrentState == GamePhases.Playing || !state.IsLocalOwner() || state.IsLocalPlayer(player))
                {
                    //Show player profile
                    CommonDialogs.Profile(player.PlayerName, p.GameId);
                }
                else
                {
                    ShowPlayerPopup(sender, player);
                }
            }
            else if (state.IsLocalOwner())
            {
                Invite();
            }
            else
            {
                SitDown();
            }
        }

        /// <summary>
        /// Menu index 0 opens the profile and index 1 asks the server to kick the player at that
        /// seat; the kick callback reports a player protected by an anti-kick item. Any earlier
        /// popup is destroyed first so menus never stack.
        /// </summary>
        private void ShowPlayerPopup(Button activeOwner, TablePlayer player)
        {
            if (playerPopupInstance)
            {
                Destroy(playerPopupInstance.gameObject);
            }
            playerPopupInstance = UI.CreatePopup<MenuPopup>(prefabPlayerPopup);

            playerPopupInstance.ItemSelected += (index) =>
            {
                switch (index)
                {
                    case 0:
                        CommonDialogs.Profile(player.PlayerName, p.GameId);
                        break;

                    case 1:
                        Globals.Net.Out.KickPlayer(player.Position, () =>
                        {
                            UI.Toast("Bạn không đuổi được vì người chơi có bảo bối chống đuổi.");
                        });
                        break;
                }
            };

            playerPopupInstance.Open(activeOwner,
                cc.GetComponent<RectTransform>(header.rightPlayer.btnAvatar.targetGraphic),
                new Vector2(140f, 70f));
        }

        /// <summary>
        /// Observers sit down and the owner invites; a seated challenger gets no action.
        /// </summary>
        private void btnInvite_Click()
        {
            if (state.IsLocalObserver())
            {
                SitDown();
            }
            else if (state.IsLocalOwner())
            {
                Invite();
            }
        }

        private void btnSitDown_Click()
        {
            SitDown();
        }

        /// <summary>
        /// The bet check is skipped on an empty table, since there is no bet to match yet. The same
        /// observer-status call seats the user as either owner or challenger.
        /// </summary>
        private void SitDown()
        {
            if (!state.IsEmpty() && Globals.App.User.Coins < state.BetMoney)
            {
                CommonDialogs.LackMoney("Bạn không có đủ tiền cược để chơi cùng.\r\n" +
                    "<size=24>\r\n" +
                    "Vui lòng nạp thêm tiền hoặc hoàn thành các nhiệm vụ để nhận được các phần thưởng giá trị.</size>");
            }
            else
            {
                //Can be both owner and challenger sit down
                Globals.Net.Out.UpdateObserverStatus(false);
            }
        }

        /// <summary>
        /// Rows are flipped with Board.ReverseRow before sending, so the server receives
        /// coordinates in its own row order; columns are sent unchanged and everything is narrowed
        /// to bytes.
        /// </summary>
        private void RegisterGameBoard()
        {
            //Register board events
            board.MoveRequested += (move) =>
            {
                Globals.Net.Out.MovePiece((byte)move.From.Position.Col,
                    (byte)Board.ReverseRow(move.From.Position.Row),
                    (byte)move.To.Position.Col,
                    (byte)Board.ReverseRow(move.To.Position.Row));
            };
        }

        /// <summary>
        /// The button flips between the two rules and sends the current bet with the new rule. It
        /// works only for the owner outside of play, and the UI updates when the server's
        /// SetupRuleReturn arrives.
        /// </summary>
        private void RegisterGameRule()
        {
            coupArea.btnChangeRule.OnClick(() =>
            {
                //Flip the rule, and let owner send to server
                if (state.IsLocalOwner() && !state.IsPlaying())
                {
                    Globals.Net.Out.SetupCoTable(state.BetMoney, state.CoUpRule == CoUpRules.CoLat
                        ? CoUpRules.KhongLat
                        : CoUpRules.CoLat);
                }
            }, null);
        }

        /// <summary>
        /// Each toggle flips the global setting, saves it, and then redraws only the matching
        /// checkbox.
        /// </summary>
        private void RegisterGameSettings()
        {
            this.OnClick(settings.btnAddCoins, () =>
            {
                settings.Close();
                CommonDialogs.AddMoney();
            });

            this.OnClick(settings.btnFeedback, () =>
            {
                settings.Close();
                Utilities.SendMail(Globals.Settings.SupportEmail);
            }, null);

            this.OnClick(chats.btnForbidObserverChat, () =>
            {
                ForbidObserverChat();
            });

            this.OnClick(settings.btnForbidObserverChat, () =>
            {
                settings.Close();
                ForbidObserverChat();
            });

            this.OnClick(settings.chkViberation.GetComponent<Button>(), () =>
            {
                Globals.Settings.VibrateEnabled = !Globals.Settings.VibrateEnabled;
                Globals.Settings.Save();
                settings.ShowViberationSettings();
            });

            this.OnClick(settings.chkMusic.GetComponent<Button>(), () =>
            {
                Globals.Audio.MusicEnabled = !Globals.Audio.MusicEnabled;
                Globals.Settings.Save();
                settings.ShowMusicSettings();
            });

            this.OnClick(settings.chkSound.GetComponent<Button>(), () =>
            {
                Globals.Audio.SoundEnabled = !Globals.Audio.SoundEnabled;
                Globals.Settings.Save();
                settings.ShowSoundSettings();
            });
        }

        /// <summary>
        /// After the confirm, a server refusal opens the wand shop dialog with its own toast turned
        /// off. If a wand is bought there, the request is sent again right away, this time without
        /// a refusal callback.
        /// </summary>
        private void ForbidObserverChat()
        {
            //Ask if that owner wants to lock observer chat
            Action callback = () =>
            {
                Globals.Net.Out.ForbidObserverChat(() =>
                {
                    //Not enough item to use
                    var dlg = CommonDialogs.LackWand(Globals.Resource.knownItems.FORBID_OBSERVER_CHAT_WAND);
                    if (dlg != null)
                    {
                        dlg.NoToast = true;
                        dlg.WandBought += (wandId) =>
                        {
                            //Let user use instantly with new bought wand
                            Globals.Net.Out.ForbidObserverChat();
                        };
                    }
                });
            };

            CommonDialogs.Confirm("Bạn có muốn cấm người xem bình luận ván đấu này không?", "Xác nhận", callback);
        }

        /// <summary>
        /// The chat panel closes before the status check, so it closes whether or not the message
        /// can be sent. Sending works the same way as ForbidObserverChat: a refusal offers the chat
        /// wand, and a purchase resends the same message. Statuses not listed here send nothing and
        /// show nothing.
        /// </summary>
        private void RegisterGameChat()
        {
            //Register local events first
            chats.input.SendChat += (message) =>
            {
                chats.Close();

                var status = state.CheckChatStatus();
                switch (status)
                {
                    case ChatStatus.CanChat:
                        //Let user send directly
                        Globals.Net.Out.SendTableChat(message, () =>
                        {
                            //Not enough item to use
                            var dlg = CommonDialogs.LackWand(Globals.Resource.knownItems.ALLOW_OBSERVER_CHAT_WAND);
                            if (dlg != null)
                            {
                                dlg.NoToast = true;
                                dlg.WandBought += (wandId) =>
                                {
                                    //Let user use instantly with new bought wand
                                    Globals.Net.Out.SendTableChat(message);
                                };
                            }
                        });
                        break;

                    case ChatStatus.NoReceiver:
                        //Host is alone
                        UI.Toast("Không có ai khác trong bàn.");
                        break;

                    case ChatStatus.ObserverChatForbidden:
                        //Player forbid observer to chat, but it's not us
                        UI.Toast("Người chơi không cho phép bình luận ván cờ này.");
                        break;

                    default:
                        break;
                }
            };

            // Refreshes settings so the forbid option reflects the new state, and names the player
            // who banned observer chat.
            state.ObserverChatForbidden += (player) =>
            {
                settings.UpdateStates();
                UI.Toast("{0} không cho phép người xem luận cờ trong ván đấu này.", player.PlayerName);
            };
        }

        /// <summary>
        /// The bet is sent only when the dialog was confirmed with a different amount; picking the
        /// current bet sends nothing. The chosen amount is also saved as the preferred bet for
        /// later.
        /// </summary>
        private void SelectBet()
        {
            var dlg = UI.CreateDialogNotExist<SelectBetDialog>(prefabSelectBetDialog, true);
            if (dlg != null)
            {
                dlg.Closed += (canceled) =>
                {
                    if (!canceled && dlg.SelectedAmount != state.BetMoney)
                    {
                        //Save latest selected bet money
                        Globals.Settings.PrefBetMoney = dlg.SelectedAmount;

                        //Push to server
                        Globals.Net.Out.SetupTable(dlg.SelectedAmount, 2, "");
                    }
                };

                dlg.Open(state.BetMoneyOptions, state.BetMoney, Globals.App.User.Coins);
            }
        }

        /// <summary>
        /// The invite dialog receives the table bet and the owner's Elo; a confirmed close shows a
        /// success toast.
        /// </summary>
        private void Invite()
        {
            var dlg = UI.CreateDialogNotExist<InvitePlayerDialog>(prefabInviteDialog);
            if (dlg != null)
            {
                dlg.Closed += (cancelled) =>
                {
                    if (!cancelled)
                    {
                        UI.Toast("Tất cả lời mời đã được gửi thành công.");
                    }
                };

                dlg.Open(state.BetMoney, state.GetOwner().Elo);
            }
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Relies on `state` already existing. It clears wasPlaying, resets the scene to a blank
        /// table, and asks the server for the table info that arrives through the push handlers.
        /// </summary>
        protected override void OnAwake()
        {
            wasPlaying = false;

            //Reset to initial state when wake up
            ResetScene();

            //Get game state from server
            Globals.Net.Out.GetGameTableInfo();
        }

        /// <summary>
        /// Coroutines are stopped first so a pending ShowResult cannot change the phase after the
        /// reset. With resetBoard false, used when switching tables, the header, board, setup,
        /// footer and rule visuals are kept, while chat, cut scenes, settings and the toast are
        /// always reset.
        /// </summary>
        private void ResetScene(bool resetBoard = true)
        {
            //Stop animation effects first
            StopAllCoroutines();

            //Update key state
            state.Reset(p.GameId);
            acceptedBetMoney = 0;

            //Other state
            if (resetBoard)
            {
                header.Reset();
                board.UpdateStates();
                tableSetup.states.NoState();
                footer.UpdateStates();
                coupArea.UpdateStates();
            }
            chats.Reset();
            cutScenes.Reset();

            settings.Hide();
            UI.HideToast();
        }

        public void Sync()
        {
            // Sends the index of the last received sync event together with the current match id.
            Globals.Net.Out.Sync(Globals.Net.LastSyncEventIndex, state.MatchId);
        }

        /// <summary>
        /// The board is marked unsynced before requesting table info, so the next reply is treated
        /// as a fresh board.
        /// </summary>
        public void Resume()
        {
            //Get latest table info after joining
            state.IsBoardSynced = false;
            Globals.Net.Out.GetGameTableInfo();
        }

        /// <summary>
        /// Tries a normal leave first. If the server refuses because a game is in progress, the
        /// user is asked to accept a loss, and only then is a surrender leave sent. If the user
        /// declines, the callback never runs and the scene stays open.
        /// </summary>
        public override void OnExit(Action callback)
        {
            //Handle clean table when going out
            UI.StartLoading();

            //Leave as normal
            Globals.Net.Out.LeaveTable(false, reason =>
            {
                callback();
            }, () =>
            {
                //Leave as suren
                Action leaveAsSuren = () =>
                {
                    Globals.Net.Out.LeaveTable(true, reason => callback());
                };

                CommonDialogs.Confirm("Ván cờ đang dang dở, bạn có chấp nhận chịu thua không?", "Xác nhận", leaveAsSuren);
            });
        }

        /// <summary>
        /// After leaving, a user who played here and now has fewer coins than MinBetMoney is sent
        /// to the hall with a dialog giving the minimum; anyone else returns with no message.
        /// </summary>
        public override void GoBack()
        {
            OnExit(() =>
            {
                if (Globals.App.User.Coins < Globals.Settings.MinBetMoney && wasPlaying)
                {
                    GoBackToGameHallScene(() =>
                    {
                        CommonDialogs.LackMoney(string.Format("Bạn cần có tối thiểu {0} lượng để chơi tiếp.\r\n" +
                            "<size=24>\r\n" +
                            "Vui lòng nạp thêm tiền hoặc hoàn thành các nhiệm vụ để nhận được các phần thưởng giá trị.</size>",
                            Globals.Formats.Number(Globals.Settings.MinBetMoney)));
                    });
                }
                else
                {
                    GoBackToGameHallScene();
                }
            });
        }

        #endregion
    }
}
