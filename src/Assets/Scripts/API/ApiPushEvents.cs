/*
 * Turns pushed server messages into typed C# events. The constructor calls CreateScenarios once,
 * and it registers a handler for each ApiEventTypes value in an ApiPushScenarios table. Each
 * handler wraps the raw response in its own ApiEventParser, reads the fields in payload order into
 * a data object or a plain value, and raises the matching public event. The lambdas share only
 * this instance's event delegates, which they capture; the response is their only input.
 * IsPushEvent is a separate, hand-kept list of types that answer true, and it neither reads nor
 * changes Scenarios.
 */
using System;
using Assets.Scripts.API.Enums;
using Assets.Scripts.API.Logics;
using Assets.Scripts.API.ServerData;
using Assets.Scripts.Common.Extensions;

namespace Assets.Scripts.API
{
    public class ApiPushEvents
    {
        /// <summary>
        /// Maps each registered ApiEventTypes value to its handler lambda. It is set once in the
        /// constructor, but as a plain public field later code can reassign it, which replaces
        /// every handler at once.
        /// </summary>
        public ApiPushScenarios Scenarios;

        public ApiPushEvents()
        {
            // The table is built here, so the lambdas close over this instance. A subscriber must
            // attach to the same ApiPushEvents object whose Scenarios handle the messages;
            // subscribing on another instance receives nothing from this table.
            Scenarios = CreateScenarios();
        }

        /// <summary> Thông báo ping </summary>
        public event Action Ping;

        /// <summary> Y/c đồng bộ bàn cờ </summary>
        public event Action StartSync;

        /// <summary> Kết nối lại thành công </summary>
        public event Action ReconnectSuccess;

        /// <summary> Cập nhật trạng thái khách thường-->khách VIP </summary>
        public event Action<ObserverStatusData> UpdateObserverStatus;

        /// <summary> Người chơi thoát bàn </summary>
        public event Action<byte> TableLeavePush;

        /// <summary> Người chơi vào bàn </summary>
        public event Action<TableJoinData> TableJoinPush;

        /// <summary> Thay đổi trạng thái người chơi </summary>
        public event Action<PlayerStatusData> PlayerStatusReturn;

        /// <summary> Y/c tạo bàn thành công </summary>
        public event Action<AssignAsTableOwnerData> AssignAsTableOwner;

        /// <summary> Thông tin người chơi tại 1 vị trí </summary>
        public event Action<InforData> InforReturn;

        /// <summary> Kết thúc ván cờ </summary>
        public event Action<FinishGameData> FinishGameReturn;

        /// <summary> Bốc các quân bài cho 2 người chơi </summary>
        public event Action<DealCardData> DealCardReturn;

        /// <summary> Đồng bộ bàn cờ </summary>
        public event Action<TableSyncData> TableSyncReturn;

        /// <summary> Trạng thái đề nghị hòa cờ tướng </summary>
        public event Action<ChessOfferCodes> ChessOffer;

        /// <summary> Thông báo danh sách mức cược </summary>
        public event Action<int[]> BetMoneyOptions;

        /// <summary> Thông báo thay đổi mức cược </summary>
        public event Action<int> BetMoneyUpdate;

        /// <summary> Thông báo bị rời bàn do AFK </summary>
        public event Action TimeOutLeave;

        /// <summary> Thông báo bị kick </summary>
        public event Action<KickPlayerData> KickPlayer;

        /// <summary> Bị bảo vệ không cho kick bởi do bổng thánh </summary>
        public event Action ProtectedFromUnkickableWand;

        /// <summary> Thông tin chi tiết hiển thị ở lobby </summary>
        public event Action<TableDetailData> TableInfoReturn;

        /// <summary> Chuẩn bị ván mới </summary>
        public event Action<byte> PrepareNewGame;

        /// <summary> Thông tin người chơi khác </summary>
        public event Action<OverviewProfileData> OverviewOtherProfileReturn;

        /// <summary> Danh sách người chơi đang chờ ghép vào sảnh phù hợp </summary>
        public event Action<PlayerData[]> WaitingPlayersReturn;

        /// <summary> Danh sách bạn bè có thể mời vào bàn </summary>
        public event Action<PlayerData[]> GetFriendsToInviteReturn;

        /// <summary> Cập nhật tiền người chơi </summary>
        public event Action<PlayerMoneyChangeData> PlayerMoneyChangePush;

        /// <summary> Thông báo avatar người chơi vừa được thay đổi </summary>
        public event Action<PlayerAvatarUpdateData> PlayerAvatarUpdated;

        /// <summary> Thông báo người chơi đủ điều kiện nhận thưởng </summary>
        public event Action<BonusCodes> PlayerHasBonus;

        /// <summary> Trả về loại thật của quân cờ úp </summary>
        public event Action<RealTypeData> RealTypeReturn;

        /// <summary> Thông báo luật chơi được cập nhật </summary>
        public event Action<CoUpRules> SetupRuleReturn;

        /// <summary> Thông báo người chơi qua level mới </summary>
        public event Action<PlayerNewLevelData> PlayerNewLevel;

        /// <summary> Thông tin bàn được cập nhật </summary>
        public event Action<TableSizeData> TableSizeUpdate;

        /// <summary> Thông tin bàn được cập nhật </summary>
        public event Action<TableStatusData> TableStatusChange;

        /// <summary>
        /// Thông tin cài đặt bàn thay đổi
        /// </summary>
        public event Action<TableSettingsData> TableSettingsUpdate;

        /// <summary> Bàn đông người được cập nhật </summary>
        public event Action<RoomTableData> HotTableUpdated;

        /// <summary> Bàn đông người bị xóa khỏi danh sách </summary>
        public event Action<int> HotTableRemoved;

        /// <summary> Bàn chờ được cập nhật </summary>
        public event Action<RoomTableData> WaitingTableUpdated;

        /// <summary> Bàn chờ bị xóa khỏi danh sách </summary>
        public event Action<int> WaitingTableRemoved;

        /// <summary> Nhận lời mời tham gia bàn chơi </summary>
        public event Action<InvitationData> ReceiveInvitation;

        /// <summary> Trả về thông điệp trò chuyện </summary>
        public event Action<TableChatData> TableChatReturn;

        /// <summary> Di chuyển quân cờ </summary>
        public event Action<MovePieceData> MovePieceReturn;

        /// <summary> Thông báo bị cấm chat khi xem giải đấu </summary>
        public event Action<byte> ForbidObserverChat;

        /// <summary> Đăng nhập thất bại </summary>
        public event Action LoginFailure;

        /// <summary> Thông báo thời gian nhận thưởng của rương vàng tiếp theo </summary>
        public event Action<TimeSpan> GetGoldBoxRemainTime;

        /// <summary> Thông bào thoát khỏi máy chủ </summary>
        public event Action WriterIdleTimeout;

        /// <summary> Thông báo được thách đấu </summary>
        public event Action<ChallengeData> ChallengeReceived;

        /// <summary> Thông báo thách đấu bị từ chối </summary>
        public event Action<string> ChallengeRejected;

        /// <summary> Thông báo tạo bàn mới thành công và chuyển người chơi vào bàn đó </summary>
        public event Action<CreateTableData> CreateTableSuccess;

        /// <summary> Thông báo tạo bàn mới thất bại </summary>
        public event Action CreateTableFailure;

        /// <summary> Thông báo có lời mời kết bạn </summary>
        public event Action<FriendRequestData> FriendRequest;

        /// <summary> Thoát ra khỏi sảnh thành công </summary>
        public event Action RoomLeaveSuccess;

        /// <summary> Gửi yêu cầu nạp tiền bằng thẻ thành công </summary>
        public event Action<int> AddMoneySuccess;

        /// <summary> Yêu cầu nạp tiền bằng thẻ thất bại </summary>
        public event Action<ScratchCardCodes> NapTheCaoFailed;

        /// <summary> Thông báo quá tải </summary>
        public event Action ServiceNapTheBusy;

        /// <summary> Thông báo bị cấm nạp thẻ cào </summary>
        public event Action<byte> NapTheCaoBanned;

        /// <summary> Thông báo yêu cầu nạp thẻ đã được chấp nhận </summary>
        public event Action<int> NapTheCaoSuccess;

        /// <summary>
        /// Raised by the ADMIN_CONFIRM_DONE handler with the ID and DisplayCount ints read from
        /// that payload, so search for the type name, not the event name, when tracing it.
        /// </summary>
        public event Action<AdminNewHTMLEvent> AdminNotifyNewEventHTML;

        /// <summary>
        /// Carries the single byte read from an ADMIN_NOTIFY_WRITER_RESET message.
        /// </summary>
        public event Action<byte> AdminResetServer;

        /// <summary>
        /// Carries the string read from an ADMIN_NOTIFY_MESSAGE message, passed on without a
        /// wrapper object.
        /// </summary>
        public event Action<string> AdminSendMessageToClient;

        /// <summary>
        /// Raised for ADMIN_NOTIFY_WRITER_CLOSE with RemainingMinutes, an int read first, followed
        /// by the Content string.
        /// </summary>
        public event Action<AdminInformData> AdminInformPlayers;

        /// <summary>
        /// Carries the int read from an ADMIN_NOTIFY_USER_GET_NEW_MONEY message.
        /// </summary>
        public event Action<int> AdminChangedMoney;

        /// <summary>
        /// Carries the byte read from an ADMIN_NOTIFY_FACEBOOK_PRIVATE_KEY message.
        /// </summary>
        public event Action<byte> FacebookPrivateKeyUpdated;
        /// <summary>
        /// Raised for SESSION_TERMINATED without reading anything from the response.
        /// </summary>
        public event Action SessionTerminated;
        /// <summary>
        /// Raised for OTHER_SESSION_START rather than for a type of the same name, again without
        /// reading the response.
        /// </summary>
        public event Action Disconnect;

        /// <summary>
        /// Builds a new table on each call. Every lambda creates its own ApiEventParser from the
        /// response it receives, so no read position carries over from one message to the next.
        /// Handlers for payload-less types never touch the response at all.
        /// </summary>
        private ApiPushScenarios CreateScenarios()
        {
            ApiPushScenarios ret = new ApiPushScenarios();

            ret.Add(
                ApiEventTypes.PING,
                response =>
                {
                    // PING, START_GAME_SYNC and RECONNECT_SUCCESS carry nothing the client reads,
                    // so each of these handlers only raises its event.
                    Ping.Raise();
                });

            ret.Add(
                ApiEventTypes.START_GAME_SYNC,
                response =>
                {
                    StartSync.Raise();
                });

            ret.Add(
                ApiEventTypes.RECONNECT_SUCCESS,
                response =>
                {
                    ReconnectSuccess.Raise();
                });

            ret.Add(
                ApiEventTypes.UPDATE_OBSERVER_STATUS,
                response =>
                {
                    var p = new ApiEventParser(response);

                    // Parse hands the new data object to the lambda as m. The Read calls take no
                    // offsets, so their order is the field order of the payload: here the Position
                    // byte, then the IsObserver bool.
                    var data = p.Parse<ObserverStatusData>(m =>
                    {
                        m.Position = p.Read<byte>();
                        m.IsObserver = p.Read<bool>();
                    });

                    UpdateObserverStatus.Raise(data);
                });

            ret.Add(
                ApiEventTypes.TABLE_LEAVE_PUSH,
                response =>
                {
                    var p = new ApiEventParser(response);
                    // The whole payload is a single byte, the seat position, passed straight to
                    // the event with no data object around it.
                    var position = p.Read<byte>();
                    TableLeavePush.Raise(position);
                });

            ret.Add(
                ApiEventTypes.TABLE_JOIN_PUSH,
                response =>
                {
                    var p = new ApiEventParser(response);

                    // Nine fields are read in fixed order. GET_TABLE_INFO_RETURN reads the same
                    // sequence, PlayerName through IsObserver, for each of its TablePlayer
                    // records, storing the friend flag in Friend instead of IsFriend. Reordering
                    // one reader does not change the other.
                    var data = p.Parse<TableJoinData>(m =>
                    {
                        m.PlayerName = p.Read<string>();
                        m.Position = p.Read<byte>();
                        // Status is read as a PlayerGameStatus with PlayerGameStatus.TableOwner
                        // passed to Read. PLAYER_STATUS_RETURN and GET_TABLE_INFO_RETURN use the
                        // same call form for their Status fields.
                        m.Status = p.Read<PlayerGameStatus>(PlayerGameStatus.TableOwner);
                        m.Coins = p.Read<int>();
                        m.AvatarId = p.Read<byte>();
                        m.Level = p.Read<int>();
                        m.IsFriend = p.Read<bool>();
                        m.Elo = p.Read<int>();
                        m.IsObserver = p.Read<bool>();
                    });

                    TableJoinPush.Raise(data);
                });

            ret.Add(
                ApiEventTypes.PLAYER_STATUS_RETURN,
                response =>
                {
                    var p = new ApiEventParser(response);

                    // Two fields only: the seat Position byte, then the new Status read the same
                    // way as in TABLE_JOIN_PUSH.
                    var data = p.Parse<PlayerStatusData>(m =>
                    {
                        m.Position = p.Read<byte>();
                        m.Status = p.Read<PlayerGameStatus>(PlayerGameStatus.TableOwner);
                    });

                    PlayerStatusReturn.Raise(data);
                });

            ret.Add(
                ApiEventTypes.ASSIGN_AS_TABLE_OWNER,
                response =>
                {
                    var p = new ApiEventParser(response);

                    var data = p.Parse<AssignAsTableOwnerData>(m =>
                    {
                        // The seat count is a byte read before the Password string; swapping the
                        // two reads would misread both.
                        m.NumberOfAllowedPlayers = p.Read<byte>();
                        m.Password = p.Read<string>();
                    });

                    AssignAsTableOwner.Raise(data);
                });

            ret.Add(
                ApiEventTypes.INFOR_RETURN,
                response =>
                {
                    var p = new ApiEventParser(response);

                    var data = p.Parse<InforData>(m =>
                    {
                        // Code comes first, read as a MoveStateCodes with
                        // MoveStateCodes.LO_MAT_VUA passed to Read, and the byte Position follows
                        // it.
                        m.Code = p.Read<MoveStateCodes>(MoveStateCodes.LO_MAT_VUA);
                        m.Position = p.Read<byte>();
                    });

                    InforReturn.Raise(data);
                });

            ret.Add(
                ApiEventTypes.FINISH_GAME_RETURN,
                response =>
                {
                    var p = new ApiEventParser(response);
                    // WinnerPosition and ResultType are read before the Players list because the
                    // list's records follow them in the payload. Each record is a Position byte,
                    // then the DeltaMoney and DeltaElo ints.
                    var data = p.Parse<FinishGameData>(m =>
                    {
                        m.WinnerPosition = p.Read<byte>();
                        m.ResultType = p.Read<FinishGameTypes>(FinishGameTypes.Draw);
                        // ParseContinuousArray is called inside the outer Parse lambda, so the
                        // Players array is filled while m is still being built, and
                        // FinishGameReturn receives the finished object with its list.
                        m.Players = p.ParseContinuousArray<FinishGameData.PlayerResult>(r =>
                        {
                            r.Position = p.Read<byte>();
                            r.DeltaMoney = p.Read<int>();
                            r.DeltaElo = p.Read<int>();
                        });
                    });
                    FinishGameReturn.Raise(data);
                });

            ret.Add(
                ApiEventTypes.DEAL_CARD_RETURN,
                response =>
                {
                    var p = new ApiEventParser(response);

                    var data = p.Parse<DealCardData>(m =>
                    {
                        // Two seat positions are read, the first player's and then the second's,
                        // in that order.
                        m.FirstPlayerPosition = p.Read<byte>();
                        m.SecondPlayerPosition = p.Read<byte>();
                    });

                    DealCardReturn.Raise(data);
                });

            ret.Add(
                ApiEventTypes.TABLE_SYNC_RETURN,
                response =>
                {
                    var p = new ApiEventParser(response);

                    // This is the only handler whose layout depends on values, not just on the
                    // type. GameStatus decides whether the in-game block follows, and the response
                    // length decides whether the CoUp fields are present.
                    var data = p.Parse<TableSyncData>(m =>
                    {
                        // GameStatus, GameTime and MoveTime are read for every status, before any
                        // branching.
                        m.GameStatus = p.Read<GameStatus>();
                        m.GameTime = p.Read<TimeSpan>();
                        m.MoveTime = p.Read<TimeSpan>();

                        // The CoUp variant is detected only by the length of the response, with a
                        // higher threshold while Playing. A Playing response of length 131 gives
                        // isCoUp true and one of 130 gives false. A non-playing response of length
                        // 10 gives true and one of 9 gives false.
                        var isCoUp = m.GameStatus == GameStatus.Playing
                            ? response.Length > 130
                            : response.Length > 9;

                        // Rule sits between MoveTime and the in-game block, so it has to be read
                        // here, before the positions. Skipping it on a CoUp payload would shift
                        // every later field by the size of the rule.
                        if (isCoUp)
                            m.Rule = p.Read<CoUpRules>();

                        // When the status is not Playing, nothing after the optional Rule is read.
                        // The position, time, move, chat and Pieces members of m are then left
                        // unset by this handler.
                        if (m.GameStatus == GameStatus.Playing)
                        {
                            m.FirstPlayerPosition = p.Read<byte>();
                            m.SecondPlayerPosition = p.Read<byte>();
                            m.MoveRemainingTime = p.Read<TimeSpan>();
                            m.GameRemainTime1 = p.Read<TimeSpan>();
                            m.GameRemainTime2 = p.Read<TimeSpan>();
                            m.ActivePlayerPosition = p.Read<byte>();
                            // C# evaluates arguments left to right, so the first sbyte read
                            // becomes Move.Parse's first argument and the second becomes its
                            // second. Moving the reads into locals must keep that order.
                            m.LastMove = TableSyncData.Move.Parse(p.Read<sbyte>(), p.Read<sbyte>());
                            m.AllowObserverChat = p.Read<bool>();
                            // Each piece record is Col, Row and IsDead, plus IsFaceUp and Type
                            // only when isCoUp. So a record is three fields normally and five in
                            // the CoUp variant, and the flag computed above must match the payload
                            // for every piece.
                            m.Pieces = p.ParseContinuousArray<TableSyncData.Piece>(i =>
                            {
                                i.Col = p.Read<byte>();
                                i.Row = p.Read<byte>();
                                i.IsDead = p.Read<bool>();

                                if (isCoUp)
                                {
                                    i.IsFaceUp = p.Read<bool>();
                                    i.Type = p.Read<byte>();
                                }
                            });
                        }
                    });

                    TableSyncReturn.Raise(data);
                });

            ret.Add(
                ApiEventTypes.CHESS_OFFER,
                response =>
                {
                    var p = new ApiEventParser(response);
                    // A single ChessOfferCodes value is the whole payload and is raised as is.
                    var offerType = p.Read<ChessOfferCodes>();
                    ChessOffer.Raise(offerType);
                });

            ret.Add(
                ApiEventTypes.BET_MONEY_OPTIONS,
                response =>
                {
                    var p = new ApiEventParser(response);
                    // ReadArray returns the bet levels as an int[] and takes no per-element
                    // lambda, unlike the record arrays read through ParseContinuousArray.
                    var options = p.ReadArray<int>();
                    BetMoneyOptions.Raise(options);
                });

            ret.Add(
                ApiEventTypes.BET_MONEY_UPDATE,
                response =>
                {
                    var p = new ApiEventParser(response);
                    // The new bet is one int, raised directly without a data object.
                    var money = p.Read<int>();
                    BetMoneyUpdate.Raise(money);
                });

            ret.Add(
                ApiEventTypes.TIME_OUT_LEAVE,
                response =>
                {
                    TimeOutLeave.Raise();
                });

            ret.Add(
                ApiEventTypes.PLAYER_KICKED,
                response =>
                {
                    var p = new ApiEventParser(response);
                    var data = p.Parse<KickPlayerData>(m =>
                    {
                        // Reason is read first, with LeaveTableReasons.PlayerLeaveGame passed to
                        // Read.
                        m.Reason = p.Read<LeaveTableReasons>(LeaveTableReasons.PlayerLeaveGame);
                        // OtherReason is typed LeaveTableReasons?, so KickPlayer subscribers must
                        // allow it to be null.
                        m.OtherReason = p.Read<LeaveTableReasons?>();
                    });
                    KickPlayer.Raise(data);
                });

            ret.Add(
                ApiEventTypes.PROTECTED_FROM_UNKICKABLE_WAND,
                response =>
                {
                    ProtectedFromUnkickableWand.Raise();
                });

            ret.Add(
                ApiEventTypes.OVERVIEW_OTHER_PROFILE_RETURN,
                response =>
                {
                    var p = new ApiEventParser(response);

                    // Nine fields are read in order: the AvatarId byte, then eight ints from Money
                    // to FastWinCountRecord.
                    var data = p.Parse<OverviewProfileData>(m =>
                    {
                        m.AvatarId = p.Read<byte>();
                        m.Money = p.Read<int>();
                        m.Level = p.Read<int>();
                        m.WinCount = p.Read<int>();
                        m.LossCount = p.Read<int>();
                        m.PlayerRank = p.Read<int>();
                        m.WinCountRecord = p.Read<int>();
                        m.BigWinCountRecord = p.Read<int>();
                        m.FastWinCountRecord = p.Read<int>();
                    });

                    OverviewOtherProfileReturn.Raise(data);
                });

            ret.Add(
                ApiEventTypes.GET_WAITING_PLAYERS_RETURN,
                response =>
                {
                    var p = new ApiEventParser(response);

                    // The waiting list is read directly as an array with no header field before
                    // it. Each record is the Coins int, the PlayerName string, the AvatarId byte
                    // and the Elo int. Here coins come before the name, the reverse of
                    // TABLE_JOIN_PUSH.
                    var data = p.ParseContinuousArray<PlayerData>(m =>
                    {
                        m.Coins = p.Read<int>();
                        m.PlayerName = p.Read<string>();
                        m.AvatarId = p.Read<byte>();
                        m.Elo = p.Read<int>();
                    });

                    WaitingPlayersReturn.Raise(data);
                });

            ret.Add(
                ApiEventTypes.GET_FRIENDS_TO_INVITE_RETURN,
                response =>
                {
                    var p = new ApiEventParser(response);

                    // The record layout and type are identical to GET_WAITING_PLAYERS_RETURN
                    // above; only the event raised differs.
                    var data = p.ParseContinuousArray<PlayerData>(m =>
                    {
                        m.Coins = p.Read<int>();
                        m.PlayerName = p.Read<string>();
                        m.AvatarId = p.Read<byte>();
                        m.Elo = p.Read<int>();
                    });

                    GetFriendsToInviteReturn.Raise(data);
                });

            ret.Add(
                ApiEventTypes.PLAYER_MONEY_CHANGE_PUSH,
                response =>
                {
                    var p = new ApiEventParser(response);

                    var data = p.Parse<PlayerMoneyChangeData>(m =>
                    {
                        // Only the player's name and an int, stored as BonusCoins, travel in this
                        // message.
                        m.PlayerName = p.Read<string>();
                        m.BonusCoins = p.Read<int>();
                    });

                    PlayerMoneyChangePush.Raise(data);
                });

            ret.Add(
                ApiEventTypes.PLAYER_AVATAR_UPDATED,
                response =>
                {
                    var p = new ApiEventParser(response);

                    var data = p.Parse<PlayerAvatarUpdateData>(m =>
                    {
                        m.PlayerName = p.Read<string>();
                        m.AvatarId = p.Read<byte>();
                    });

                    // If Parse yields null, the event is not raised. This is the only handler that
                    // checks Parse's result before raising.
                    if (data == null)
                        return;

                    PlayerAvatarUpdated.Raise(data);
                });

            ret.Add(
                ApiEventTypes.PLAYER_HAS_BONUS,
                response =>
                {
                    var p = new ApiEventParser(response);
                    var bonusCode = p.Read<BonusCodes>();
                    PlayerHasBonus.Raise(bonusCode);
                });

            ret.Add(
                ApiEventTypes.REAL_TYPE_RETURN,
                response =>
                {
                    var p = new ApiEventParser(response);
                    var data = p.Parse<RealTypeData>(m =>
                    {
                        // Four bytes are read in order: PieceIndex, PieceType, FinishCol,
                        // FinishRow.
                        m.PieceIndex = p.Read<byte>();
                        m.PieceType = p.Read<byte>();
                        m.FinishCol = p.Read<byte>();
                        m.FinishRow = p.Read<byte>();
                    });

                    RealTypeReturn.Raise(data);
                });

            ret.Add(
                ApiEventTypes.SETUP_RULE_RETURN,
                response =>
                {
                    var p = new ApiEventParser(response);

                    // The same CoUpRules read as in TABLE_SYNC_RETURN, here forming the whole
                    // payload.
                    var rule = p.Read<CoUpRules>();
                    SetupRuleReturn.Raise(rule);
                });

            ret.Add(
                ApiEventTypes.TABLE_SIZE_UPDATE,
                response =>
                {
                    var p = new ApiEventParser(response);
                    var data = p.Parse<TableSizeData>(m =>
                    {
                        // TableId comes first, then the two players' Elo values; no bet or playing
                        // flag is read for this type.
                        m.TableId = p.Read<int>();
                        m.Player1Elo = p.Read<int>();
                        m.Player2Elo = p.Read<int>();
                    });

                    TableSizeUpdate.Raise(data);
                });

            ret.Add(
                ApiEventTypes.TABLE_STATUS_CHANGE,
                response =>
                {
                    var p = new ApiEventParser(response);
                    var data = p.Parse<TableStatusData>(m =>
                    {
                        // TableId is an int, followed by the IsPlaying bool.
                        m.TableId = p.Read<int>();
                        m.IsPlaying = p.Read<bool>();
                    });

                    TableStatusChange.Raise(data);
                });

            ret.Add(
                ApiEventTypes.TABLE_SETTINGS_UPDATE_PUSH,
                response =>
                {
                    var p = new ApiEventParser(response);

                    var data = p.Parse<TableSettingsData>(m =>
                    {
                        m.TableId = p.Read<int>();
                        m.BetMoney = p.Read<int>();
                        // TableInfo is a single byte read between BetMoney and the Elo pair.
                        m.TableInfo = p.Read<byte>();
                        m.Player1Elo = p.Read<int>();
                        m.Player2Elo = p.Read<int>();

                        // ParseInfo runs last, once TableInfo holds the byte just read. Moving it
                        // above that Read would let it work on the default value instead.
                        m.ParseInfo();
                    });

                    TableSettingsUpdate.Raise(data);
                });

            ret.Add(
                ApiEventTypes.HOT_TABLE_UPDATED,
                response =>

                {
                    var p = new ApiEventParser(response);

                    // The table id is always read first. Whether anything follows it decides
                    // between removing the table and updating it.
                    var tableId = p.Read<int>();

                    // A payload holding only the id means removal: HasMoreData is false, so
                    // HotTableRemoved gets the id and nothing else is read. Any further data is
                    // read as a full RoomTableData instead.
                    if (!p.HasMoreData)
                    {
                        HotTableRemoved.Raise(tableId);
                    }
                    else
                    {
                        var data = p.Parse<RoomTableData>(m =>
                        {
                            // TableId is copied from the value already read rather than read
                            // again, because the parser has moved past it.
                            m.TableId = tableId;
                            m.BetMoney = p.Read<int>();
                            m.Player1Elo = p.Read<int>();
                            m.Player2Elo = p.Read<int>();
                            m.IsPlaying = p.Read<bool>();
                        });

                        HotTableUpdated.Raise(data);
                    }
                });

            ret.Add(
                ApiEventTypes.WAITING_TABLE_UPDATED,
                response =>
                {
                    var p = new ApiEventParser(response);

                    var tableId = p.Read<int>();

                    // This is the same remove-or-update split as HOT_TABLE_UPDATED, raising
                    // WaitingTableRemoved or WaitingTableUpdated instead.
                    if (!p.HasMoreData)
                    {
                        WaitingTableRemoved.Raise(tableId);
                    }
                    else
                    {
                        var data = p.Parse<RoomTableData>(m =>
                        {
                            m.TableId = tableId;
                            m.BetMoney = p.Read<int>();
                            m.Player1Elo = p.Read<int>();
                            m.Player2Elo = p.Read<int>();
                            m.IsPlaying = p.Read<bool>();
                        });

                        WaitingTableUpdated.Raise(data);
                    }
                });

            ret.Add(
                ApiEventTypes.REQUEST_INVITE_JOIN_TABLE,
                response =>
                {
                    var p = new ApiEventParser(response);

                    var data = p.Parse<InvitationData>(m =>
                    {
                        // RoomId is a byte and TableId an int. Both come before the inviter's bet,
                        // name, Elo and IsAuto flag.
                        m.RoomId = p.Read<byte>();
                        m.TableId = p.Read<int>();
                        m.BetMoney = p.Read<int>();
                        m.PlayerName = p.Read<string>();
                        // ServerConstants.DEFAULT_ELO is passed to this Read. It is the only Read
                        // in these handlers given that constant.
                        m.PlayerElo = p.Read<int>(ServerConstants.DEFAULT_ELO);
                        m.IsAuto = p.Read<bool>();
                    });

                    ReceiveInvitation.Raise(data);
                });

            ret.Add(
                ApiEventTypes.TABLE_CHAT_RETURN,
                response =>
                {
                    var p = new ApiEventParser(response);

                    var data = p.Parse<TableChatData>(m =>
                    {
                        m.Position = p.Read<byte>();
                        m.Message = p.Read<string>();
                    });

                    TableChatReturn.Raise(data);
                });

            ret.Add(
                ApiEventTypes.GET_TABLE_INFO_RETURN,
                response =>
                {
                    var p = new ApiEventParser(response);

                    // Unlike most handlers, this one creates TableDetailData with new instead of
                    // Parse. It reads BetCoin first and then the player list.
                    var data = new TableDetailData();
                    data.BetCoin = p.Read<int>();

                    data.Players = p.ParseContinuousArray<TableDetailData.TablePlayer>(m =>
                    {
                        m.PlayerName = p.Read<string>();
                        m.Position = p.Read<byte>();
                        // Status is read with PlayerGameStatus.TableOwner passed, as in
                        // TABLE_JOIN_PUSH, so both readers stay in step on that field.
                        m.Status = p.Read<PlayerGameStatus>(PlayerGameStatus.TableOwner);
                        m.Coins = p.Read<int>();
                        m.AvatarId = p.Read<byte>();
                        m.Level = p.Read<int>();
                        m.Friend = p.Read<bool>();
                        m.Elo = p.Read<int>();
                        m.IsObserver = p.Read<bool>();
                    });

                    TableInfoReturn.Raise(data);
                });

            ret.Add(
                ApiEventTypes.PREPARE_NEW_GAME,
                response =>
                {
                    var p = new ApiEventParser(response);

                    // The single byte is raised as the game id.
                    var gameId = p.Read<byte>();
                    PrepareNewGame.Raise(gameId);
                });

            ret.Add(
                ApiEventTypes.MOVE_PIECE,
                response =>
                {
                    var p = new ApiEventParser(response);

                    var data = p.Parse<MovePieceData>(m =>
                    {
                        // Four bytes give the source and target squares, column before row,
                        // followed by RemainTime as a TimeSpan.
                        m.FromCol = p.Read<byte>();
                        m.FromRow = p.Read<byte>();
                        m.ToCol = p.Read<byte>();
                        m.ToRow = p.Read<byte>();
                        m.RemainTime = p.Read<TimeSpan>();
                    });
                    MovePieceReturn.Raise(data);
                });

            ret.Add(
                ApiEventTypes.SESSION_TERMINATED,
                response =>
                {
                    SessionTerminated.Raise();
                });

            ret.Add(
                ApiEventTypes.OTHER_SESSION_START,
                response =>
                {
                    // OTHER_SESSION_START raises Disconnect, not an event named after the type.
                    // Like SESSION_TERMINATED and LOGIN_FAILURE next to it, it reads no payload.
                    Disconnect.Raise();
                });

            ret.Add(
                ApiEventTypes.LOGIN_FAILURE,
                response =>
                {
                    LoginFailure.Raise();
                });

            ret.Add(
                ApiEventTypes.GET_GOLD_BOX_REMAIN_TIME_RETURN,
                response =>
                {
                    var p = new ApiEventParser(response);
                    // The remaining time is read directly as a TimeSpan, the same way GameTime and
                    // MoveTime are read in TABLE_SYNC_RETURN.
                    var remainTime = p.Read<TimeSpan>();
                    GetGoldBoxRemainTime.Raise(remainTime);
                });

            ret.Add(
                ApiEventTypes.NOT_RESPONDING,
                response =>
                {
                    // NOT_RESPONDING is surfaced as WriterIdleTimeout, with nothing read from the
                    // response.
                    WriterIdleTimeout.Raise();
                });

            ret.Add(
                ApiEventTypes.PLAYER_IS_NEW_LEVEL,
                response =>
                {
                    var p = new ApiEventParser(response);

                    var data = p.Parse<PlayerNewLevelData>(m =>
                    {
                        // The Position byte comes first, then the new level as an int.
                        m.Position = p.Read<byte>();
                        m.NewLevel = p.Read<int>();
                    });
                    PlayerNewLevel.Raise(data);
                });
            // ROOM_CHALLENGE_TABLE feeds ChallengeReceived with the challenger's name, bet and
            // Elo, in that order.
            ret.Add(
                ApiEventTypes.ROOM_CHALLENGE_TABLE,
                response =>
                {
                    var p = new ApiEventParser(response);
                    var data = p.Parse<ChallengeData>(m =>
                    {
                        m.PlayerName = p.Read<string>();
                        m.BetMoney = p.Read<int>();
                        m.PlayerElo = p.Read<int>();
                    });

                    ChallengeReceived.Raise(data);
                });

            ret.Add(
                ApiEventTypes.CHALLENGE_REJECT,
                response =>
                {
                    var p = new ApiEventParser(response);
                    // The rejection reason arrives as a string and is passed on unchanged.
                    var reason = p.Read<string>();
                    ChallengeRejected.Raise(reason);
                });

            ret.Add(
                ApiEventTypes.CREATE_TABLE_SUCCESS,
                response =>
                {
                    var p = new ApiEventParser(response);

                    var data = p.Parse<CreateTableData>(m =>
                    {
                        // The RoomId byte is read before the TableId int, the same order as in
                        // REQUEST_INVITE_JOIN_TABLE.
                        m.RoomId = p.Read<byte>();
                        m.TableId = p.Read<int>();
                    });
                    CreateTableSuccess.Raise(data);
                });

            ret.Add(
                ApiEventTypes.CREATE_TABLE_FAILURE,
                response =>
                {
                    CreateTableFailure.Raise();
                });
            ret.Add(
                ApiEventTypes.FRIEND_REQUEST,
                response =>
                {
                    var p = new ApiEventParser(response);

                    var data = p.Parse<FriendRequestData>(m =>
                    {
                        // UserId and Username are both strings, with UserId first.
                        m.UserId = p.Read<string>();
                        m.Username = p.Read<string>();
                    });

                    FriendRequest.Raise(data);
                });

            ret.Add(
                ApiEventTypes.LEAVE_ROOM_SUCCESS,
                response =>
                {
                    RoomLeaveSuccess.Raise();
                });

            ret.Add(
                ApiEventTypes.ADD_MONEY_SUCCESS,
                response =>
                {
                    var p = new ApiEventParser(response);
                    // A single int is read and passed to AddMoneySuccess.
                    var money = p.Read<int>();
                    AddMoneySuccess.Raise(money);
                });

            // GIVE_MONEY_FAILURE feeds NapTheCaoFailed, and ADMIN_GIVE_MONEY_FAILURE below feeds
            // ServiceNapTheBusy, so the event names do not follow the type names. The first reads
            // a ScratchCardCodes value; the second reads nothing.
            ret.Add(
                ApiEventTypes.GIVE_MONEY_FAILURE,
                response =>
                {
                    var p = new ApiEventParser(response);
                    var errorCode = p.Read<ScratchCardCodes>();
                    NapTheCaoFailed.Raise(errorCode);
                });

            ret.Add(
                ApiEventTypes.ADMIN_GIVE_MONEY_FAILURE,
                response =>
                {
                    ServiceNapTheBusy.Raise();
                });

            ret.Add(
                ApiEventTypes.BANNED_NAP_THE_CAO,
                response =>
                {
                    var p = new ApiEventParser(response);
                    // The count is read as a byte, so it ranges from 0 to 255 minutes.
                    var remainingMinutes = p.Read<byte>();
                    NapTheCaoBanned.Raise(remainingMinutes);
                });

            ret.Add(
                ApiEventTypes.GIVE_MONEY_SUCCESS,
                response =>
                {
                    var p = new ApiEventParser(response);

                    // GIVE_MONEY_SUCCESS feeds NapTheCaoSuccess with one int.
                    var data = p.Read<int>();
                    NapTheCaoSuccess.Raise(data);
                });

            ret.Add(
                ApiEventTypes.ADMIN_CONFIRM_DONE,
                response =>
                {
                    var p = new ApiEventParser(response);

                    // ID and DisplayCount are both ints, read in that order for
                    // AdminNotifyNewEventHTML.
                    var data = p.Parse<AdminNewHTMLEvent>(m =>
                    {
                        m.ID = p.Read<int>();
                        m.DisplayCount = p.Read<int>();
                    });

                    AdminNotifyNewEventHTML.Raise(data);
                });

            ret.Add(
                ApiEventTypes.ADMIN_NOTIFY_WRITER_RESET,
                response =>
                {
                    var p = new ApiEventParser(response);

                    var data = p.Read<byte>();
                    AdminResetServer.Raise(data);
                });

            ret.Add(
                ApiEventTypes.ADMIN_NOTIFY_MESSAGE,
                response =>
                {
                    var p = new ApiEventParser(response);

                    var data = p.Read<string>();
                    AdminSendMessageToClient.Raise(data);
                });

            ret.Add(
                ApiEventTypes.ADMIN_NOTIFY_WRITER_CLOSE,
                response =>
                {
                    var p = new ApiEventParser(response);
                    var data = p.Parse<AdminInformData>(m =>
                    {
                        // RemainingMinutes here is an int, unlike the byte minute count read for
                        // BANNED_NAP_THE_CAO.
                        m.RemainingMinutes = p.Read<int>();
                        m.Content = p.Read<string>();
                    });
                    AdminInformPlayers.Raise(data);
                });

            ret.Add(
                ApiEventTypes.ADMIN_NOTIFY_USER_GET_NEW_MONEY,
                response =>
                {
                    var p = new ApiEventParser(response);

                    var data = p.Read<int>();
                    AdminChangedMoney.Raise(data);
                });

            ret.Add(
                ApiEventTypes.ADMIN_NOTIFY_FACEBOOK_PRIVATE_KEY,
                response =>
                {
                    var p = new ApiEventParser(response);

                    var data = p.Read<byte>();
                    FacebookPrivateKeyUpdated.Raise(data);
                });

            ret.Add(
                ApiEventTypes.PLAYER_CHAT_FORBID,
                response =>
                {
                    var p = new ApiEventParser(response);

                    // PLAYER_CHAT_FORBID raises ForbidObserverChat with a single byte.
                    var data = p.Read<byte>();
                    ForbidObserverChat.Raise(data);
                });

            // The table is returned only after every Add has run, so the constructor assigns a
            // fully filled table.
            return ret;
        }

        /// <summary>
        /// Returns true only for the eighteen listed types and false for every other value. The
        /// list is kept apart from Scenarios: registering a handler does not add its type here.
        /// Several listed types, such as PICK_CARD_RETURN, CALL_RETURN and RAISE_RETURN, have no
        /// handler added in CreateScenarios.
        /// </summary>
        public bool IsPushEvent(ApiEventTypes type)
        {
            switch (type)
            {
                case ApiEventTypes.FRIEND_SEARCH_BY_USERNAME:
                case ApiEventTypes.MOVE_PIECE:
                case ApiEventTypes.REAL_TYPE_RETURN:
                case ApiEventTypes.PICK_CARD_RETURN:
                case ApiEventTypes.FINISH_GAME_RETURN:
                case ApiEventTypes.TABLE_LEAVE_PUSH:
                case ApiEventTypes.PLAYER_STATUS_RETURN:
                case ApiEventTypes.FORFEIT_RETURN:
                case ApiEventTypes.CALL_RETURN:
                case ApiEventTypes.RAISE_RETURN:
                case ApiEventTypes.LEAVE_DURING_GAME:
                case ApiEventTypes.PLAYER_NEW_LEVEL:
                case ApiEventTypes.PLAYER_MONEY_CHANGE_PUSH:
                case ApiEventTypes.TABLE_JOIN_PUSH:
                case ApiEventTypes.CONTINUE_GAME_RETURN:
                case ApiEventTypes.UPDATE_OBSERVER_STATUS:
                case ApiEventTypes.TABLE_SETTINGS_UPDATE_PUSH:
                case ApiEventTypes.PLAYER_HAS_BONUS:
                    // The cases fall through to one return, so adding a type takes one more case
                    // label above this line.
                    return true;
                default:
                    return false;
            }
        }
    }
}
