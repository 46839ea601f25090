/*
 * Builds outgoing requests for the game server and sends them from a background worker thread.
 * Callers use the wrapper methods. Each wrapper packs its arguments into an ApiEvent and hands it
 * to AddRequest, along with an optional set of reply handlers. AddRequest records those handlers
 * as an ApiRequestScenarios in Scenarios, then either sends the event at once (when BypassQueue is
 * set) or appends it to eventQueue. DoWork runs on the thread started by Start(socket), drains
 * that queue, sends each event through the socket and calls UpdateTimeout on the event's scenario.
 * The queue and the Scenarios list are shared between caller threads and the worker and are
 * changed under the lo lock. Most operations come in pairs: one overload takes ready-made
 * scenarios, the other takes callbacks and builds scenarios whose handlers read the reply fields
 * in order.
 */
using Assets.Scripts.API.ClientForms;
using Assets.Scripts.API.ServerData;
using Assets.Scripts.Common.Extensions;
using Assets.Scripts.Scenes.Root;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Api = Assets.Scripts.API.Enums;

namespace Assets.Scripts.API
{
    /// <summary>
    /// ApiThread supplies the parameterless Start and IsAbortPending used here, and the DoWork and
    /// OnCompleted hooks that this class overrides.
    /// </summary>
    public class ApiThreadOut : ApiThread
    {
        private const float DEFAULT_TIMEOUT = 8f;
        /// <summary>
        /// Events waiting for the DoWork thread. It is first in, first out, so queued requests
        /// leave in the order they were added; only a BypassQueue send can get ahead of them.
        /// Enqueue, dequeue, clear and the HasEvent scan all take lo around it.
        /// </summary>
        private Queue<ApiEvent> eventQueue;
        /// <summary>
        /// One lock object guards both eventQueue and Scenarios. Both are changed from caller
        /// threads and read from the DoWork thread. Using a single lock for both lets DoWork send,
        /// then look up and refresh the matching scenario, without another thread editing the list
        /// in between.
        /// </summary>
        private object lo = new object();
        /// <summary>
        /// Assigned only by Start(socket). Send writes through it, so Start must have run before
        /// any request is sent, whether by DoWork or by a BypassQueue send on the caller's thread.
        /// </summary>
        private ApiSocket socket;

        public ApiThreadOut()
            : base()
        {
            // Both collections are created once here, and this class never reassigns them. The
            // lock therefore guards only their contents, not the fields that hold them.
            Scenarios = new List<ApiRequestScenarios>();
            eventQueue = new Queue<ApiEvent>();
        }

        /// <summary>
        /// Pending reply handlers. AddRequest adds one for each request given scenarios that hold
        /// at least one handler or a positive timeout. Inside this class, entries are added and
        /// removed only while holding lo.
        /// </summary>
        public List<ApiRequestScenarios> Scenarios { get; private set; }

        /// <summary>
        /// True while at least one event is still waiting to be sent. Events that DoWork has
        /// already dequeued no longer count.
        /// </summary>
        public bool HasEvents
        {
            get
            {
                return eventQueue.Count > 0;
            }
        }

        /// <summary>
        /// Scans only the queued, not yet sent events for one of the given type. Example: queue two
        /// PING events and let DoWork take one; HasEvent(PING) is still true because the second is
        /// still waiting. Once both are sent, it returns false.
        /// </summary>
        public bool HasEvent(ApiEventTypes type)
        {
            lock (lo)
                return eventQueue.Any(m => m.Type == type);
        }

        /// <summary>
        /// When true, AddRequest writes the event to the socket on the calling thread instead of
        /// queueing it. Such an event can then reach the server ahead of events still waiting in
        /// eventQueue.
        /// </summary>
        public bool BypassQueue { get; set; }

        /// <summary>
        /// Runs callback with BypassQueue switched on, so every AddRequest made inside it sends
        /// immediately, then puts back the earlier value. The old value is saved rather than reset
        /// to false so that nesting works. Example: an inner Bypass inside an outer one saves true,
        /// and restores true on the way out, so the outer callback keeps bypassing.
        /// </summary>
        public void Bypass(Action callback)
        {
            var bypass = BypassQueue;

            BypassQueue = true;
            callback.Raise();
            BypassQueue = bypass;
        }

        #region EVENT QUEUE
        /// <summary>
        /// Returns null on an empty queue instead of calling Dequeue, which would throw
        /// InvalidOperationException. DoWork reads null as "nothing to send yet".
        /// </summary>
        public ApiEvent DequeueEvent()
        {
            lock (lo)
                return eventQueue.Count == 0 ? null : eventQueue.Dequeue();
        }

        /// <summary>
        /// Queues an event directly without going through AddRequest. No scenario is registered for
        /// it, and BypassQueue is not checked, so the event always waits for DoWork.
        /// </summary>
        public void EnqueueEvent(ApiEvent p)
        {
            lock (lo)
                eventQueue.Enqueue(p);
        }

        /// <summary>
        /// Drops every event not yet sent. Scenarios registered for those events stay in Scenarios;
        /// only RemoveRequest, or an overwrite in AddRequest, takes them out.
        /// </summary>
        public void ClearEvents()
        {
            lock (lo)
                eventQueue.Clear();
        }
        #endregion

        /// <summary>
        /// Binds the socket and starts the worker; call this once, before any request is expected
        /// to go out.
        /// </summary>
        public void Start(ApiSocket socket)
        {
            // The socket is stored before the base Start begins the thread, so DoWork never
            // reaches Send while the field is still unset.
            this.socket = socket;
            this.Start();
        }
        /// <summary>
        /// Worker loop. It checks both stop conditions, a pending abort and the app closing, before
        /// each dequeue. An event already being sent completes its iteration before the loop exits.
        /// </summary>
        public override void DoWork()
        {
            while (!IsAbortPending && !Globals.App.IsClosed)
            {
                var request = DequeueEvent();
                // On an empty queue it sleeps 10 ms and polls again. This keeps the loop from
                // spinning while limiting how long a newly queued request waits, roughly 10 ms at
                // most beyond the current sleep.
                if (request == null)
                {
                    System.Threading.Thread.Sleep(10);
                    continue;
                }

                // The send happens outside the lock, so a slow socket write does not block callers
                // of AddRequest, EnqueueEvent, HasEvent or ClearEvents.
                Send(request);
                lock (lo)
                {
                    // The scenario is found by comparing against the exact ApiEvent just sent, and
                    // UpdateTimeout is called right after the send. GetScenario reads Scenarios
                    // without a lock of its own, which is why it is called inside lo here. It
                    // returns null when the request was added with no usable scenarios, or when a
                    // later request of the same type overwrote its entry.
                    var scenario = GetScenario(request);
                    if (scenario != null)
                        scenario.UpdateTimeout();
                }
            }
        }
        /// <summary>
        /// Logs that the worker finished, then passes any exception through to the base class
        /// unchanged.
        /// </summary>
        public override void OnCompleted(Exception e = null)
        {
            Globals.Debug.Log("Thread out ended.");
            base.OnCompleted(e);
        }

        /// <summary>
        /// Removes one scenario by reference while holding lo. If the scenario is already gone, for
        /// example because AddRequest overwrote it, List.Remove returns false and nothing changes.
        /// </summary>
        public void RemoveRequest(ApiRequestScenarios request)
        {
            lock (lo)
                Scenarios.Remove(request);
        }

        /// <summary>
        /// Every wrapper in this class ends here. It registers the reply scenario if there is one,
        /// then sends or queues the event. It returns the registered scenario so a caller can later
        /// pass it to RemoveRequest, or null when nothing was registered.
        /// </summary>
        public ApiRequestScenarios AddRequest(ApiEvent request, ApiEventScenarios scenarios = null, bool overwrite = true)
        {
            ApiRequestScenarios scenario = null;
            if (scenarios != null)
            {
                // A scenario is kept only if it can do something: at least one handler, or a
                // timeout to track. Example: new ApiEventScenarios(true) with no handlers and
                // Timeout 0 sends the event, registers nothing, and AddRequest returns null.
                if (scenarios.Count > 0 || scenarios.Timeout > 0)
                {
                    lock (lo)
                    {
                        // With overwrite, every earlier scenario for the same request type is
                        // removed, so only the newest request of a type keeps its handlers.
                        // Example: calling GetTables twice before the first reply leaves a single
                        // GET_TABLES scenario, the second one. Ping passes false, so overlapping
                        // pings each keep their own entry.
                        if (overwrite)
                        {
                            // ToArray iterates over a copy, so removing from Scenarios inside the
                            // loop does not invalidate the enumeration.
                            foreach (var m in Scenarios.ToArray())
                            {
                                if (m.Request.Type == request.Type)
                                {
                                    Scenarios.Remove(m);
                                }
                            }
                        }
                        // The timeout comes from the scenarios object itself, and the same value
                        // was used in the keep-or-skip test above.
                        scenario = new ApiRequestScenarios(request, scenarios, scenarios.Timeout);
                        // Tags the scenario with the scene that was active when the request was
                        // made.
                        scenario.SceneId = ScreenManager.Active.CurrentSceneId;
                        Scenarios.Add(scenario);
                    }
                }
            }

            // By this point the scenario has already been added, so DoWork's lookup after the send
            // can find it.
            if (BypassQueue)
            {
                // Direct send on the caller's thread. This event never passes through DoWork, so
                // the UpdateTimeout call there does not happen for it.
                Send(request);
            }
            else
            {
                // The event is queued behind anything already waiting and will be sent by DoWork
                // in that order.
                lock (lo)
                    eventQueue.Enqueue(request);
            }


            // Returns null when scenarios was null, or was empty with no positive timeout.
            return scenario;
        }

        /// <summary>
        /// Writes straight to the socket, with no lock and no scenario bookkeeping. Both DoWork and
        /// the BypassQueue path in AddRequest end here.
        /// </summary>
        public void Send(ApiEvent request)
        {
            socket.Send(request);
        }

        #region Wrapped

        #region Login

        /// <summary>
        /// Parameters go out as username, password, client id, then the running app version from
        /// Unity's Application.version.
        /// </summary>
        public void Login(string username
            , string password
            , string clientID
            , ApiEventScenarios scenarios = null)
        {
            var request = new ApiEvent(ApiEventTypes.LOGIN
                , 0
                , new object[] {
                    username
                    ,password
                    ,clientID
                    ,Application.version
                }
            );
            AddRequest(request, scenarios);
        }
        /// <summary>
        /// Registers handlers for three replies, then sends through the raw overload. A success
        /// reply is decoded by ParseLoginData. A plain failure and a client lock each carry no
        /// payload that is read here.
        /// </summary>
        public void Login(string username
           , string password
           , string clientID
           , Action<LoginData> success
           , Action failure = null
           , Action clientLocked = null)
        {
            // Each handler is keyed by its reply type and receives the reply event; a fresh parser
            // is made for it, so reading starts at the first field.
            var scenarios = new ApiEventScenarios(false, ApiEventTypes.LOGIN_SUCCESS, response =>
            {
                var p = new ApiEventParser(response);
                var loginData = ParseLoginData(p);
                success.Raise(loginData);
            });
            // Further reply types are added to the same scenarios object, so one request carries
            // all three possible outcomes.
            scenarios.Add(ApiEventTypes.LOGIN_FAILURE, a => failure.Raise());
            scenarios.Add(ApiEventTypes.ERROR_CLIENT_LOCKED_BY_ADMIN, a => clientLocked.Raise());
            Login(username, password, clientID, scenarios);
        }

        #endregion

        #region Logout

        /// <summary>
        /// Sends LOGOUT with no scenarios, so AddRequest registers nothing and no reply is handled
        /// here.
        /// </summary>
        public void Logout(Component target = null)
        {
            var request = new ApiEvent(ApiEventTypes.LOGOUT, 0);
            AddRequest(request, null);
        }

        #endregion

        #region Facebook Login

        /// <summary>
        /// Same four leading fields as Login, followed by content provider id, MAC address and
        /// extended info. A null contentProvider still takes its slot in the array, so the later
        /// fields keep their positions.
        /// </summary>
        public void LoginFacebook(string username
            , string password
            , string clientID
            , int? contentProvider
            , string macAddress
            , string extendedInfo
            , ApiEventScenarios scenarios = null)
        {
            var request = new ApiEvent(ApiEventTypes.LOGIN_FACEBOOK
                , 0
                , new object[] {
                    username
                    ,password
                    ,clientID
                    ,Application.version
                    ,contentProvider
                    ,macAddress
                    ,extendedInfo
                }
            );
            AddRequest(request, scenarios);
        }
        /// <summary>
        /// Matches the plain Login callback overload, except that success receives data marked as a
        /// Facebook account.
        /// </summary>
        public void LoginFacebook(string username
            , string password
            , string clientID
            , int? contentProvider
            , string macAddress
            , string extendedInfo
            , Action<LoginData> success
            , Action failure = null
            , Action clientLocked = null)
        {
            var scenarios = new ApiEventScenarios(false, ApiEventTypes.LOGIN_SUCCESS, response =>
            {
                var p = new ApiEventParser(response);
                var loginData = ParseLoginData(p);
                // The only step that differs from the plain login handler: the parsed user is
                // flagged as a Facebook account before success runs.
                loginData.UserData.IsFacebookAccount = true;
                success.Raise(loginData);
            });
            scenarios.Add(ApiEventTypes.LOGIN_FAILURE, a => failure.Raise());
            scenarios.Add(ApiEventTypes.ERROR_CLIENT_LOCKED_BY_ADMIN, a => clientLocked.Raise());
            LoginFacebook(username, password, clientID, contentProvider, macAddress, extendedInfo, scenarios);
        }
        #endregion

        /// <summary>
        /// Reads a login reply from one parser in two consecutive blocks: first the user fields,
        /// then the resume fields that follow them in the same message. The parser is read in
        /// sequence, so moving or dropping any Read call shifts every later field, including the
        /// whole resume block. Register shares this method, so a change here affects both flows.
        /// </summary>
        private LoginData ParseLoginData(ApiEventParser p)
        {
            return new LoginData
                    {
                        UserData = p.Parse<LoginData.LoginUserData>(m =>
                        {
                            // DailyBonus is read as a signed byte, so it uses one byte of the
                            // reply, not four.
                            m.DailyBonus = p.Read<sbyte>();
                            // Reads of enum fields pass a member of that enum to Read as an
                            // argument. The same pattern recurs in many handlers below.
                            m.AddMoneyBonusType = p.Read<Api.AddMoneyBonusTypes>( Api.AddMoneyBonusTypes.ZERO_PERCENT);
                            m.Money = p.Read<int>();
                            m.Username = p.Read<string>();
                            // Three strings in a row here; they must stay in this order to line up
                            // with the reply.
                            m.AppVersionBuffer = p.Read<string>();
                            m.Password = p.Read<string>();
                            m.CanUpdateProfile = p.Read<bool>();
                            m.EloCoTuong = p.Read<int>();
                            m.EloCoUp = p.Read<int>();
                            m.IsFake = p.Read<bool>();
                        }),
                        ResumeData = p.Parse<LoginData.LoginResumeData>(m =>
                        {
                            // Second block of the same reply: game, room, table and mode, read
                            // immediately after IsFake.
                            m.GameId = p.Read<Api.GameIds>();
                            m.RoomID = p.Read<byte>();
                            m.TableID = p.Read<int>();
                            m.GameMode = p.Read<Api.GameModes>( Api.GameModes.Slow);
                        })
                    };
        }
        #region Register

        /// <summary>
        /// Uses the same seven-field layout as LoginFacebook, with REGISTER as the request type.
        /// </summary>
        public void Register(string username
            , string password
            , string clientID
            , int? contentProviderId
            , string macAddress
            , string extendedInfo
            , ApiEventScenarios scenarios = null)
        {
            var request = new ApiEvent(ApiEventTypes.REGISTER
                , 0
                , new object[] {
                    username
                    ,password
                    ,clientID
                    ,Application.version
                    ,contentProviderId
                    ,macAddress
                    ,extendedInfo
                }
            );
            AddRequest(request, scenarios);
        }
        /// <summary>
        /// Registration success is matched on the LOGIN_SUCCESS reply and decoded by
        /// ParseLoginData, so success receives the same LoginData shape a login produces.
        /// </summary>
        public void Register(string username
            , string password
            , string clientID
            , int? contentProviderId
            , string macAddress
            , string extendedInfo
            , Action<LoginData> success
            , Action<RegisterFailureCodes> failure = null)
        {
            var scenarios = new ApiEventScenarios(false, ApiEventTypes.LOGIN_SUCCESS, response =>
            {
                var p = new ApiEventParser(response);
                var loginData = ParseLoginData(p);
                success.Raise(loginData);
            });
            // The failure reply carries one code, read as RegisterFailureCodes with
            // REGISTER_FAILURE_CODE_COMMON passed to Read, then handed to failure.
            scenarios.Add(ApiEventTypes.REGISTER_FAILURE, response =>
            {
                var p = new ApiEventParser(response);
                var code = p.Read<RegisterFailureCodes>( RegisterFailureCodes.REGISTER_FAILURE_CODE_COMMON);
                failure.Raise(code);
            });
            Register(username, password, clientID, contentProviderId, macAddress, extendedInfo, scenarios);
        }
        #endregion

        #region Forgot Password

        /// <summary>
        /// Sends only username and client id; no app version is included, unlike Login.
        /// </summary>
        public void ForgotPassword(string username
            , string clientID
            , ApiEventScenarios scenarios = null)
        {
            var request = new ApiEvent(ApiEventTypes.FORGOT_PASSWORD
                , 0
                , new object[] {
                    username
                    ,clientID
                }
            );
            AddRequest(request, scenarios);

        }
        /// <summary>
        /// Handles three outcomes: success with a string, failure, and client lock.
        /// </summary>
        public void ForgotPassword(string username
            , string clientID
            , Action<string> success
            , Action failure = null
            , Action clientLocked = null)
        {
            // The success reply holds a single string, which is passed to success.
            var scenarios = new ApiEventScenarios(false, ApiEventTypes.FORGOT_PASSWORD_SUCCESS, response =>
            {
                var p = new ApiEventParser(response);
                var email = p.Read<string>();
                success.Raise(email);
            });
            // The lock and failure replies carry nothing that is read here; each only raises its
            // callback.
            scenarios.Add(ApiEventTypes.ERROR_CLIENT_LOCKED_BY_ADMIN, a => clientLocked.Raise());
            scenarios.Add(ApiEventTypes.FORGOT_PASSWORD_FAILURE, a => failure.Raise());
            ForgotPassword(username, clientID, scenarios);
        }
        #endregion

        #region Get Room List

        /// <summary>
        /// The mode enum is cast to byte before it goes into the parameter array, so exactly one
        /// byte value is sent.
        /// </summary>
        public void GetRoomList(Api.GameModes mode
            , ApiEventScenarios scenarios = null)
        {
            var request = new ApiEvent(ApiEventTypes.GET_ROOM_LIST
                , 0
                , new object[] {
                    (byte)mode
                }
            );
            AddRequest(request, scenarios);
        }
        public void GetRoomList(Api.GameModes mode
            , Action<RoomData[]> success)
        {
            // Each room record is two bytes: occupancy first, then room id; swapping these reads
            // would swap the two values in every RoomData.
            var scenarios = new ApiEventScenarios(true, ApiEventTypes.GET_ROOM_LIST_RETURN, response =>
            {
                var p = new ApiEventParser(response);
                var rooms = p.ParseFixedLengthArray<RoomData>(m =>
                {
                    m.RoomOccupied = p.Read<byte>();
                    m.RoomId = p.Read<byte>();
                });
                success.Raise(rooms);
            });
            GetRoomList(mode, scenarios);
        }

        #endregion

        #region Accept Friend Request
        /// <summary>
        /// Sends the username whose friend request is being accepted.
        /// </summary>
        public void AcceptFriendRequest(string username
            , ApiEventScenarios scenarios = null)
        {
            var request = new ApiEvent(ApiEventTypes.FRIEND_ACCEPT_REQUEST
                , 0
                , new object[] {
                    username
                }
            );
            AddRequest(request, scenarios);
        }

        public void AcceptFriendRequest(string username
            , Action<string> success)
        {
            // The success reply carries one string, which is handed to success unchanged.
            var scenarios = new ApiEventScenarios(true, ApiEventTypes.FRIEND_ACCEPT_REQUEST_SUCCESS, response =>
            {
                var p = new ApiEventParser(response);
                var notifyString = p.Read<string>();
                success.Raise(notifyString);
            });

            AcceptFriendRequest(username, scenarios);
        }
        #endregion

        #region Refuse Friend Request
        /// <summary>
        /// Sends the username whose friend request is being rejected.
        /// </summary>
        public void RejectFriendRequest(string username
            , ApiEventScenarios scenarios = null)
        {
            var request = new ApiEvent(ApiEventTypes.FRIEND_REJECT_REQUEST
                , 0
                , new object[] {
                    username
                }
            );
            AddRequest(request, scenarios);
        }
        /// <summary>
        /// The handler reads a single string from the reply and passes it to success.
        /// </summary>
        public void RejectFriendRequest(string username
            , Action<string> success)
        {
            var scenarios = new ApiEventScenarios(true, ApiEventTypes.FRIEND_ACCEPT_REQUEST_SUCCESS, response =>
            {
                var p = new ApiEventParser(response);
                var notifyString = p.Read<string>();
                success.Raise(notifyString);
            });

            RejectFriendRequest(username, scenarios);
        }

        #endregion

        #region Join Friend Table

        /// <summary>
        /// Sends the friend's username; the server answers with either a table join or a failure
        /// describing the friend.
        /// </summary>
        public void JoinFriendTable(string username
            , ApiEventScenarios scenarios = null)
        {
            var request = new ApiEvent(ApiEventTypes.JOIN_TABLE_BY_FRIEND
                , 0
                , new object[] {
                    username
                }
            );
            AddRequest(request, scenarios);
        }
        /// <summary>
        /// Registers two replies on one scenarios object: a table join parsed into JoinTableData,
        /// and a failure parsed into JoinFriendTableFailureData.
        /// </summary>
        public void JoinFriendTable(string username
            , Action<JoinTableData> success
            , Action<JoinFriendTableFailureData> failure = null)
        {
            var scenarios = new ApiEventScenarios(true)
            {
                {
                    ApiEventTypes.JOIN_TABLE_SUCCESS, response =>
                    {
                        var p = new ApiEventParser(response);
                        var joinTableData = p.Parse<JoinTableData>(m =>
                        {
                            // In this success parse, every Read is given an argument, including
                            // RoomId and TableId; the JoinTable handlers further down pass one
                            // only for GameMode.
                            m.GameId = p.Read<Api.GameIds>( Api.GameIds.CoTuong);
                            m.RoomId = p.Read<byte>(0);
                            m.TableId = p.Read<int>(0);
                            m.GameMode = p.Read<Api.GameModes>( Api.GameModes.Slow);
                        });
                        success.Raise(joinTableData);
                    }
                },
                {
                    ApiEventTypes.JOIN_TABLE_BY_FRIEND_FAILURE, response =>
                    {
                        var p = new ApiEventParser(response);
                        // Failure data is read in this order: online flag, game id, then whether
                        // the friend is at a table.
                        var failureData = p.Parse<JoinFriendTableFailureData>(m =>
                        {
                            m.IsOnline = p.Read<bool>();
                            m.GameId =  p.Read<Api.GameIds>( Api.GameIds.CoTuong);
                            m.IsInTable = p.Read<bool>();
                        });
                        failure.Raise(failureData);
                    }
                }
            };
            JoinFriendTable(username, scenarios);
        }
        #endregion

        #region Request Friend

        /// <summary>
        /// Sends the username to whom a friend request is addressed.
        /// </summary>
        public void RequestFriend(string username, ApiEventScenarios scenarios = null)
        {
            var request = new ApiEvent(ApiEventTypes.FRIEND_REQUEST
                , 0
                , new object[] {
                    username
                }
            );
            AddRequest(request, scenarios);
        }

        public void RequestFriend(string username, Action<string> success)
        {
            // The success reply is a single string, passed through to success.
            var scenarios = new ApiEventScenarios(true, ApiEventTypes.FRIEND_REQUEST_SUCCESS, response =>
            {
                var p = new ApiEventParser(response);
                var notifyString = p.Read<string>();
                success.Raise(notifyString);
            });

            RequestFriend(username, scenarios);
        }
        #endregion

        #region Remove Friend

        /// <summary>
        /// Sends the username of the friend to remove.
        /// </summary>
        public void RemoveFriend(string username, ApiEventScenarios scenarios = null)
        {
            var request = new ApiEvent(ApiEventTypes.FRIEND_DELETE
                , 0
                , new object[] {
                    username
                }
            );
            AddRequest(request, scenarios);
        }

        public void RemoveFriend(string username, Action<string> success)
        {
            // The success reply is a single string, passed through to success.
            var scenarios = new ApiEventScenarios(true, ApiEventTypes.FRIEND_DELETE_SUCCESS, response =>
            {
                var p = new ApiEventParser(response);
                var notifyString = p.Read<string>();
                success.Raise(notifyString);
            });

            RemoveFriend(username, scenarios);
        }

        #endregion

        #region Join Game

        /// <summary>
        /// The game id is sent as a raw byte.
        /// </summary>
        public void JoinGame(byte gameId, ApiEventScenarios scenarios = null)
        {
            var request = new ApiEvent(ApiEventTypes.JOIN_GAME, 0, new object[] { gameId });
            AddRequest(request, scenarios);
        }

        /// <summary>
        /// The success reply carries nothing that is read, so success is raised with no arguments.
        /// </summary>
        public void JoinGame(byte gameId, Action success)
        {
            var scenarios = new ApiEventScenarios(true, ApiEventTypes.JOIN_GAME_SUCCESS, response =>
            {
                success.Raise();
            });

            JoinGame(gameId, scenarios);
        }

        /// <summary>
        /// Enum convenience overload: it casts to byte and defers to the byte overload, so both
        /// build the same request.
        /// </summary>
        public void JoinGame(Api.GameIds gameId, Action success)
        {
            JoinGame((byte)gameId, success);
        }
        #endregion

        #region Join Game Quick

        /// <summary>
        /// Game id and mode go into the array as enum values; GetRoomList, by contrast, casts its
        /// mode to byte first.
        /// </summary>
        public void JoinGameQuick(Api.GameIds gameId, Api.GameModes gameMode, ApiEventScenarios scenarios = null)
        {
            var request = new ApiEvent(ApiEventTypes.JOIN_GAME_QUICK_REQUEST
                , 0
                , new object[] {
                    gameId
                    ,gameMode
                }
            );
            AddRequest(request, scenarios);
        }

        /// <summary>
        /// The reply is the same JOIN_ROOM_SUCCESS layout that JoinRoom parses: game id, then room
        /// id.
        /// </summary>
        public void JoinGameQuick(Api.GameIds gameId, Api.GameModes gameMode, Action<JoinRoomData> success)
        {
            var scenarios = new ApiEventScenarios(true, ApiEventTypes.JOIN_ROOM_SUCCESS, response =>
            {
                var p = new ApiEventParser(response);
                var joinRoomData = p.Parse<JoinRoomData>(m =>
                {
                    m.GameId = p.Read<Api.GameIds>();
                    m.RoomId = p.Read<byte>();
                });
                success.Raise(joinRoomData);
            });
            JoinGameQuick(gameId, gameMode, scenarios);
        }

        #endregion

        #region Join Room

        /// <summary>
        /// The room id is sent as a raw byte.
        /// </summary>
        public void JoinRoom(byte roomId, ApiEventScenarios scenarios = null)
        {
            var request = new ApiEvent(ApiEventTypes.JOIN_ROOM, 0, new object[] { roomId });
            AddRequest(request, scenarios);
        }
        /// <summary>
        /// Parses game id then room id from JOIN_ROOM_SUCCESS, the same as JoinGameQuick.
        /// </summary>
        public void JoinRoom(byte roomId, Action<JoinRoomData> success)
        {
            var scenarios = new ApiEventScenarios(true, ApiEventTypes.JOIN_ROOM_SUCCESS, response =>
            {
                var p = new ApiEventParser(response);
                var joinRoomData = p.Parse<JoinRoomData>(m =>
                {
                    m.GameId = p.Read<Api.GameIds>();
                    m.RoomId = p.Read<byte>();
                });
                success.Raise(joinRoomData);
            });
            JoinRoom(roomId, scenarios);
        }

        #endregion

        #region Get Tables

        /// <summary>
        /// GET_TABLES carries no parameters, so the single-argument ApiEvent constructor is used.
        /// </summary>
        public void GetTables(ApiEventScenarios scenarios = null)
        {
            var request = new ApiEvent(ApiEventTypes.GET_TABLES);
            AddRequest(request, scenarios);
        }
        public void GetTables(Action<RoomTablesData> success)
        {
            var scenarios = new ApiEventScenarios(true, ApiEventTypes.GET_TABLES_RETURN, response =>
            {
                var p = new ApiEventParser(response);
                var roomTables = new RoomTablesData();
                // The reply starts with a one-byte table count, read and stored before the table
                // records are parsed.
                roomTables.TableCount = p.Read<byte>();
                roomTables.Tables = p.ParseContinuousArray<TableData>(m =>
                {
                    // Each table record is an int id, an int bet and one Info byte, nine bytes
                    // before any variable data.
                    m.TableId = p.Read<int>();
                    m.BetMoney = p.Read<int>();
                    m.Info = p.Read<byte>();
                    // ParseInfo is called on each table only after its three fields have been
                    // read.
                    m.ParseInfo();
                });
                success.Raise(roomTables);
            });
            GetTables(scenarios);
        }
        #endregion

        #region Join Table

        /// <summary>
        /// Sends the table id, then the password.
        /// </summary>
        public void JoinTable(int tableId, string password, ApiEventScenarios scenarios = null)
        {
            var request = new ApiEvent(ApiEventTypes.JOIN_TABLE
                , 0
                , new object[] {
                    tableId
                    ,password
                }
            );
            AddRequest(request, scenarios);
        }

        /// <summary>
        /// A JOIN_TABLE_SUCCESS reply is parsed into JoinTableData; a failure reply carries one
        /// byte code, which is passed to failure.
        /// </summary>
        public void JoinTable(int tableId, string password, Action<JoinTableData> success, Action<byte> failure = null)
        {
            var scenarios = new ApiEventScenarios(true)
            {
                {
                    ApiEventTypes.JOIN_TABLE_SUCCESS, response =>
                    {
                        var p = new ApiEventParser(response);
                        var joinTableData = p.Parse<JoinTableData>(m =>
                        {
                            // Here only GameMode has an argument passed to Read; GameId, RoomId
                            // and TableId are read without one.
                            m.GameId = p.Read<Api.GameIds>();
                            m.RoomId = p.Read<byte>();
                            m.TableId = p.Read<int>();
                            m.GameMode = p.Read<Api.GameModes>( Api.GameModes.Slow);
                        });
                        success.Raise(joinTableData);
                    }
                },
                {
                    ApiEventTypes.JOIN_TABLE_FAILURE, response =>
                    {
                        var p = new ApiEventParser(response);
                        var failureCode= p.Read<byte>();
                        failure.Raise(failureCode);
                    }
                }
            };
            JoinTable(tableId, password, scenarios);
        }
        #endregion

        #region Join Table Quick
        /// <summary>
        /// Sends game id, room id and table id, in that order.
        /// </summary>
        public void JoinTableQuick(Api.GameIds gameId, byte roomId, int tableId, ApiEventScenarios scenarios = null)
        {
            var request = new ApiEvent(ApiEventTypes.JOIN_TABLE_QUICK_REQUEST
                , 0
                , new object[] {
                    gameId
                    ,roomId
                    ,tableId
                }
            );
            AddRequest(request, scenarios);
        }

        /// <summary>
        /// Reply handling matches JoinTable: a four-field join on success, a one-byte code on
        /// failure.
        /// </summary>
        public void JoinTableQuick(Api.GameIds gameId, byte roomId, int tableId, Action<JoinTableData> success, Action<byte> failure = null)
        {
            var scenarios = new ApiEventScenarios(true)
            {
                {
                    ApiEventTypes.JOIN_TABLE_SUCCESS, response =>
                    {
                        var p = new ApiEventParser(response);
                        var joinTableData = p.Parse<JoinTableData>(m =>
                        {
                            m.GameId = p.Read<Api.GameIds>();
                            m.RoomId = p.Read<byte>();
                            m.TableId = p.Read<int>();
                            m.GameMode = p.Read<Api.GameModes>( Api.GameModes.Slow);
                        });
                        success.Raise(joinTableData);
                    }
                },
                {
                    ApiEventTypes.JOIN_TABLE_FAILURE, response =>
                    {
                        var p = new ApiEventParser(response);
                        var failureCode= p.Read<byte>();
                        failure.Raise(failureCode);
                    }
                }
            };
            JoinTableQuick(gameId, roomId, tableId, scenarios);
        }

        /// <summary>
        /// Overload without a game id. It uses the BY_ROOMID request type and sends only room id
        /// and table id.
        /// </summary>
        public void JoinTableQuick(byte roomId, int tableId, ApiEventScenarios scenarios = null)
        {
            var request = new ApiEvent(ApiEventTypes.JOIN_TABLE_QUICK_REQUEST_BY_ROOMID
                , 0
                , new object[] {
                    roomId
                    ,tableId
                }
            );
            AddRequest(request, scenarios);
        }

        /// <summary>
        /// The handlers are identical to the three-argument overload; only the request differs.
        /// </summary>
        public void JoinTableQuick(byte roomId, int tableId, Action<JoinTableData> success, Action<byte> failure = null)
        {
            var scenarios = new ApiEventScenarios(true)
            {
                {
                    ApiEventTypes.JOIN_TABLE_SUCCESS, response =>
                    {
                        var p = new ApiEventParser(response);
                        var joinTableData = p.Parse<JoinTableData>(m =>
                        {
                            m.GameId = p.Read<Api.GameIds>();
                            m.RoomId = p.Read<byte>();
                            m.TableId = p.Read<int>();
                            m.GameMode = p.Read<Api.GameModes>( Api.GameModes.Slow);
                        });
                        success.Raise(joinTableData);
                    }
                },
                {
                    ApiEventTypes.JOIN_TABLE_FAILURE, response =>
                    {
                        var p = new ApiEventParser(response);
                        var failureCode= p.Read<byte>();
                        failure.Raise(failureCode);
                    }
                }
            };
            JoinTableQuick(roomId, tableId, scenarios);
        }
        #endregion

        #region Leave Table
        /// <summary>
        /// Sends whether a game is in progress as a single bool.
        /// </summary>
        public void LeaveTable(bool isGameInProgress, ApiEventScenarios scenarios = null)
        {
            var request = new ApiEvent(ApiEventTypes.LEAVE_TABLE
                , 0
                , new object[] {
                    isGameInProgress
                }
            );
            AddRequest(request, scenarios);
        }
        /// <summary>
        /// Two outcomes: LEAVE_GAME_RETURN with a leave reason read as LeaveTableReasons, or
        /// LEAVE_GAME_FAILURE with no payload.
        /// </summary>
        public void LeaveTable(bool isGameInProgress, Action<Api.LeaveTableReasons> success, Action failure = null)
        {
            var scenarios = new ApiEventScenarios(true)
            {
                {
                    ApiEventTypes.LEAVE_GAME_RETURN, response =>
                    {
                        var p = new ApiEventParser(response);
                        var leaveReason  = p.Read<Api.LeaveTableReasons>( Api.LeaveTableReasons.PlayerLeaveGame);
                        success.Raise(leaveReason);
                    }
                },
                {
                    ApiEventTypes.LEAVE_GAME_FAILURE, a =>
                    {
                        failure.Raise();
                    }
                }
            };
            LeaveTable(isGameInProgress, scenarios);
        }
        #endregion

        #region Leave Room

        /// <summary>
        /// LEAVE_ROOM_REQUEST carries no parameters.
        /// </summary>
        public void LeaveRoom(ApiEventScenarios scenarios = null)
        {
            var request = new ApiEvent(ApiEventTypes.LEAVE_ROOM_REQUEST);
            AddRequest(request, scenarios);
        }

        /// <summary>
        /// The success reply carries nothing that is read.
        /// </summary>
        public void LeaveRoom(Action success)
        {
            var scenarios = new ApiEventScenarios(true)
            {
                {
                    ApiEventTypes.LEAVE_ROOM_SUCCESS, a =>
                    {
                        success.Raise();
                    }
                }
            };
            LeaveRoom(scenarios);
        }
        #endregion

        #region Leave Game

        /// <summary>
        /// LEAVE_GAME_REQUEST carries no parameters.
        /// </summary>
        public void LeaveGame(ApiEventScenarios scenarios = null)
        {
            var request = new ApiEvent(ApiEventTypes.LEAVE_GAME_REQUEST);
            AddRequest(request, scenarios);
        }

        /// <summary>
        /// The success reply carries nothing that is read.
        /// </summary>
        public void LeaveGame(Action success)
        {
            var scenarios = new ApiEventScenarios(true)
            {
                {
                    ApiEventTypes.LEAVE_GAME_SUCCESS, a =>
                    {
                        success.Raise();
                    }
                }
            };
            LeaveGame(scenarios);
        }

        #endregion

        #region ObserverStatus
        /// <summary>
        /// Sends the requested observer flag as a single bool.
        /// </summary>
        public void UpdateObserverStatus(bool isObserver
            , ApiEventScenarios scenarios = null)
        {
            var request = new ApiEvent(ApiEventTypes.GAME_GAME_CHANGE_OBSERVER_SUCCESS
                , 0
                , new object[] {
                    isObserver
                }
            );
            AddRequest(request, scenarios);
        }

        /// <summary>
        /// The reply returns the seat position and the resulting observer flag, in that order.
        /// </summary>
        public void UpdateObserverStatus(bool isObserver, Action<ObserverStatusData> success)
        {
            var scenarios = new ApiEventScenarios(true)
            {
                {
                    ApiEventTypes.GAME_GAME_CHANGE_OBSERVER_SUCCESS, response =>
                    {
                        var p = new ApiEventParser(response);
                        var observerStatusData = p.Parse<ObserverStatusData>(m =>
                        {
                            m.Position = p.Read<byte>();
                            m.IsObserver = p.Read<bool>();
                        });
                        success.Raise(observerStatusData);
                    }
                }
            };
            UpdateObserverStatus(isObserver, scenarios);
        }
        #endregion

        #region Game Table
        /// <summary>
        /// The request carries no parameters.
        /// </summary>
        public void GetGameTableInfo(ApiEventScenarios scenarios = null)
        {
            var request = new ApiEvent(ApiEventTypes.GET_GAME_TABLE_INFO);
            AddRequest(request, scenarios);
        }

        /// <summary>
        /// Reads the table's bet first, then one record per player.
        /// </summary>
        public void GetGameTableInfo(Action<TableDetailData> success, Action failure = null)
        {
            var scenarios = new ApiEventScenarios(true)
            {
                {
                    ApiEventTypes.GET_GAME_TABLE_INFO_RETURN, response =>
                    {
                        var p = new ApiEventParser(response);
                        var detailData = new TableDetailData();
                        detailData.BetCoin = p.Read<int>();
                        // Each player record is nine fields in a fixed order, read in full for
                        // every player whether or not IsObserver turns out true.
                        detailData.Players = p.ParseContinuousArray<TableDetailData.TablePlayer>(m =>
                        {
                            m.PlayerName = p.Read<string>();
                            m.Position = p.Read<byte>();
                            m.Status = p.Read<Api.PlayerGameStatus>( Api.PlayerGameStatus.TableOwner);
                            m.Coins = p.Read<int>();
                            m.AvatarId = p.Read<byte>();
                            m.Level = p.Read<int>();
                            m.Friend = p.Read<bool>();
                            m.Elo = p.Read<int>();
                            m.IsObserver = p.Read<bool>();
                        });
                        success.Raise(detailData);
                    }
                },
                {
                    ApiEventTypes.LEAVE_ROOM_SUCCESS, a =>
                    {
                        failure.Raise();
                    }
                }
            };
            GetGameTableInfo(scenarios);
        }
        #endregion

        #region Update Player Status

        /// <summary>
        /// Sends the new status as an enum value.
        /// </summary>
        public void UpdatePlayerStatus(Api.PlayerGameStatus status, ApiEventScenarios scenarios = null)
        {
            var request = new ApiEvent(ApiEventTypes.GAME_PLAYER_CHANGE_STATUS_REQUEST
                , 0
                , new object[] {
                    status
                }
            );
            AddRequest(request, scenarios);
        }

        /// <summary>
        /// The reply gives the seat position, then that seat's status.
        /// </summary>
        public void UpdatePlayerStatus(Api.PlayerGameStatus status, Action<PlayerStatusData> success)
        {
            var scenarios = new ApiEventScenarios(true)
            {
                {
                    ApiEventTypes.GAME_PLAYER_CHANGE_STATUS_SUCCESS, response =>
                    {
                        var p = new ApiEventParser(response);
                        var playerStatusData = p.Parse<PlayerStatusData>(m =>
                        {
                            m.Position = p.Read<byte>();
                            m.Status = p.Read<Api.PlayerGameStatus>( Api.PlayerGameStatus.TableOwner);
                        });
                        success.Raise(playerStatusData);
                    }
                }
            };
            UpdatePlayerStatus(status, scenarios);
        }
        #endregion

        #region Deal Card
        /// <summary>
        /// The request carries no parameters.
        /// </summary>
        public void DealCard(ApiEventScenarios scenarios = null)
        {
            var request = new ApiEvent(ApiEventTypes.GAME_DEAL_CARD_REQUEST);
            AddRequest(request, scenarios);
        }

        /// <summary>
        /// The reply names two seat positions, one byte each.
        /// </summary>
        public void DealCard(Action<DealCardData> success)
        {
            var scenarios = new ApiEventScenarios(true)
            {
                {
                    ApiEventTypes.GAME_DEAL_CARD_RETURN, response =>
                    {
                        var p = new ApiEventParser(response);
                        var dealCardData = p.Parse<DealCardData>(m =>
                        {
                            m.FirstPlayerPosition = p.Read<byte>();
                            m.SecondPlayerPosition = p.Read<byte>();
                        });
                        success.Raise(dealCardData);
                    }
                }
            };
            DealCard(scenarios);
        }
        #endregion

        #region Move Piece

        /// <summary>
        /// Coordinates go out as from-column, from-row, to-column, to-row, each one byte.
        /// </summary>
        public void MovePiece(byte fromCol
            , byte fromRow
            , byte toCol
            , byte toRow
            , ApiEventScenarios scenarios = null)
        {
            var request = new ApiEvent(ApiEventTypes.GAME_CO_TUONG_MOVE_REQUEST
                , 0
                , new object[] {
                    fromCol
                    ,fromRow
                    ,toCol
                    ,toRow
                }
            );
            AddRequest(request, scenarios);
        }

        /// <summary>
        /// Unpacks a MoveForm into the byte overload. There is no callback overload for moves, so
        /// any reply handling must come in through scenarios.
        /// </summary>
        public void MovePiece(MoveForm form, ApiEventScenarios scenarios = null)
        {
            MovePiece(form.FromCol, form.FromRow, form.ToCol, form.ToRow, scenarios);
        }
        #endregion

        #region Chess Offer

        /// <summary>
        /// The offer code is cast to byte before sending.
        /// </summary>
        public void ChessOffer(Api.ChessOfferCodes code, ApiEventScenarios scenarios = null)
        {
            var request = new ApiEvent(ApiEventTypes.GAME_CO_TUONG_OFFER_REQUEST
                , 0
                , new object[] {
                    (byte)code
                }
            );
            AddRequest(request, scenarios);
        }
        /// <summary>
        /// The reply carries an offer code read back as ChessOfferCodes, with DRAW_REQUEST passed
        /// to Read.
        /// </summary>
        public void ChessOffer(Api.ChessOfferCodes code, Action<Api.ChessOfferCodes> success)
        {
            var scenarios = new ApiEventScenarios(true)
            {
                {
                    ApiEventTypes.GAME_CO_TUONG_OFFER, response =>
                    {
                        var p = new ApiEventParser(response);
                        var offer = p.Read<Api.ChessOfferCodes>( Api.ChessOfferCodes.DRAW_REQUEST);
                        success.Raise(offer);
                    }
                }
            };
            ChessOffer(code, scenarios);
        }
        #endregion

        #region Setup Table

        /// <summary>
        /// Raw-only: bet, maximum players as a byte, then password. Any reply must be handled
        /// through the scenarios argument.
        /// </summary>
        public void SetupTable(int betMoney
            , byte maximumAllowedPlayer
            , string password
            , ApiEventScenarios scenarios = null)
        {
            var request = new ApiEvent(ApiEventTypes.CREATE_TABLE_REQUEST
                , 0
                , new object[] {
                    betMoney
                    ,maximumAllowedPlayer
                    ,password
                }
            );
            AddRequest(request, scenarios);
        }
        #endregion

        #region SetupCoTable

        /// <summary>
        /// Raw-only: bet, then the rule as an enum value.
        /// </summary>
        public void SetupCoTable(int betMoney
            , Api.CoUpRules rule
            , ApiEventScenarios scenarios = null)
        {
            var request = new ApiEvent(ApiEventTypes.CREATE_TABLE_REQUEST_CO_TUONG
                , 0
                , new object[] {
                    betMoney
                    ,rule
                }
            );
            AddRequest(request, scenarios);
        }
        #endregion

        #region Ping

        /// <summary>
        /// This is the only wrapper that calls AddRequest with overwrite false, so earlier PING
        /// scenarios stay registered alongside new ones.
        /// </summary>
        public void Ping(ApiEventScenarios scenarios = null)
        {
            var request = new ApiEvent(ApiEventTypes.PING);
            AddRequest(request, scenarios, false);
        }

        /// <summary>
        /// PONG carries nothing that is read.
        /// </summary>
        public void Ping(Action success)
        {
            var scenarios = new ApiEventScenarios(true, ApiEventTypes.PONG, response =>
            {
                success.Raise();
            });
            Ping(scenarios);
        }
        #endregion

        #region Get Main Profile

        /// <summary>
        /// The request carries no parameters.
        /// </summary>
        public void GetMainProfile(ApiEventScenarios scenarios = null)
        {
            var request = new ApiEvent(ApiEventTypes.GET_MAIN_PROFILE);
            AddRequest(request, scenarios);
        }

        public void GetMainProfile(Action<MainProfileData> success)
        {
            // Five counters; ContinuousDays is read as a signed byte, the rest as byte or int as
            // shown.
            var scenarios = new ApiEventScenarios(true, ApiEventTypes.GET_MAIN_PROFILE_RETURN, response =>
            {
                var p = new ApiEventParser(response);
                var mainProfileData = p.Parse<MainProfileData>(m =>
                {
                    m.NumberOfUnreadMail = p.Read<byte>();
                    m.ActiveAvatar = p.Read<byte>();
                    m.NumberOfUnreadEvent = p.Read<int>();
                    m.ContinuousDays = p.Read<sbyte>();
                    m.NumberOfFriendRequests = p.Read<int>();
                });
                success.Raise(mainProfileData);
            });
            GetMainProfile(scenarios);
        }
        #endregion

        #region Friend List

        /// <summary>
        /// The request carries no parameters.
        /// </summary>
        public void GetFriends(ApiEventScenarios scenarios = null)
        {
            var request = new ApiEvent(ApiEventTypes.GET_FRIENDS);
            AddRequest(request, scenarios);
        }

        public void GetFriends(Action<FriendData[]> success)
        {
            // Shares its reply parser with SearchFriends through CreateGetFriendScenario; only the
            // reply type differs.
            var scenarios = CreateGetFriendScenario(ApiEventTypes.GET_FRIENDS_RETURN, success);

            GetFriends(scenarios);
        }

        /// <summary>
        /// Builds a one-handler scenario for a friend-list reply of the given type, so the same
        /// variable-length record layout serves more than one reply type.
        /// </summary>
        private ApiEventScenarios CreateGetFriendScenario(ApiEventTypes eventType, Action<FriendData[]> success)
        {
            return new ApiEventScenarios(true)
            {
                {
                    eventType, response =>
                    {
                        var p = new ApiEventParser(response);
                        var friendDataArray = p.ParseContinuousArray<FriendData>(m =>
                        {
                            m.IsOnline = p.Read<bool>();
                            m.FriendStatus = p.Read<FriendData.Relationship>( FriendData.Relationship.IsFriend);
                            m.Coins = p.Read<int>();
                            m.PlayerName = p.Read<string>();
                            m.AvatarId = p.Read<byte>();
                            // Friend records vary in length. Example: an offline friend has five
                            // fields; an online friend whose GameId reads None adds only that
                            // field; an online friend in a game adds GameId, RoomId and TableId,
                            // eight fields in all. Reading the extra fields unconditionally would
                            // misalign every record after the first short one.
                            if (m.IsOnline)
                            {
                                m.GameId = p.Read<Api.GameIds>( Api.GameIds.None);
                                if (m.GameId != Api.GameIds.None)
                                {
                                    m.RoomId = p.Read<byte>();
                                    m.TableId = p.Read<int>();
                                }
                            }
                        });
                        success.Raise(friendDataArray);
                    }
                }
            };
        }
        #endregion

        #region SearchFriends
        /// <summary>
        /// Sends the search pattern as a single string.
        /// </summary>
        public void SearchFriends(string searchPattern, ApiEventScenarios scenarios = null)
        {
            var request = new ApiEvent(ApiEventTypes.FRIEND_GET_SUGGESTION_BY_NAME
                , 0
                , new object[] {
                    searchPattern
                }
            );
            AddRequest(request, scenarios);
        }

        /// <summary>
        /// Reuses the friend-list parser from CreateGetFriendScenario, keyed on
        /// FRIEND_SEARCH_BY_USERNAME.
        /// </summary>
        public void SearchFriends(string searchPattern, Action<FriendData[]> success)
        {
            var scenarios = CreateGetFriendScenario(ApiEventTypes.FRIEND_SEARCH_BY_USERNAME, success);

            SearchFriends(searchPattern, scenarios);
        }
        #endregion

        #region Inbox Mails

        /// <summary>
        /// Sends the mailbox type as an enum value.
        /// </summary>
        public void GetInboxMails(Api.MailBoxTypes type, ApiEventScenarios scenarios = null)
        {
            var request = new ApiEvent(ApiEventTypes.GET_INBOX_MAILS
                , 0
                , new object[] {
                    type
                }
            );
            AddRequest(request, scenarios);
        }

        /// <summary>
        /// Each mail record is six fields and includes the full content as well as the subject.
        /// </summary>
        public void GetInboxMails(Api.MailBoxTypes type, Action<InboxData[]> success)
        {
            var scenarios = new ApiEventScenarios(true)
            {
                {
                    ApiEventTypes.GET_INBOX_MAILS_RETURN, response =>
                    {
                        var p = new ApiEventParser(response);
                        var inboxDataArray = p.ParseContinuousArray<InboxData>(m =>
                        {
                            m.MailId = p.Read<string>();
                            m.Date = p.Read<DateTime>();
                            m.From = p.Read<string>();
                            m.Subject = p.Read<string>();
                            m.IsRead = p.Read<bool>();
                            m.Content = p.Read<string>();
                        });
                        success.Raise(inboxDataArray);
                    }
                }
            };

            GetInboxMails(type, scenarios);
        }
        #endregion

        #region Get Mail
        /// <summary>
        /// Sends the id of the mail to fetch.
        /// </summary>
        public void GetMail(string mailId, ApiEventScenarios scenarios = null)
        {
            var request = new ApiEvent(ApiEventTypes.GET_MAIL
                , 0
                , new object[] {
                    mailId
                }
            );
            AddRequest(request, scenarios);
        }

        /// <summary>
        /// Parses a single mail: date, sender, recipient, subject, content.
        /// </summary>
        public void GetMail(string mailId, Action<MailData> success)
        {
            var scenarios = new ApiEventScenarios(true)
            {
                {
                    ApiEventTypes.GET_MAIL_RETURN, response =>
                    {
                        var p = new ApiEventParser(response);
                        var mailData = p.Parse<MailData>(m =>
                        {
                            m.Date = p.Read<DateTime>();
                            m.From = p.Read<string>();
                            m.To = p.Read<string>();
                            m.Subject = p.Read<string>();
                            m.Content = p.Read<string>();
                        });
                        success.Raise(mailData);
                    }
                }
            };

            GetMail(mailId, scenarios);
        }
        #endregion

        #region Send Mail
        /// <summary>
        /// The wire order is subject, content, recipient, which differs from the parameter order.
        /// Keep this array matched to what the server reads, not to the method signature.
        /// </summary>
        public void SendMail(string recipient, string subject, string content, ApiEventScenarios scenarios = null)
        {
            var request = new ApiEvent(ApiEventTypes.SEND_MAIL_REQUEST
                , 0
                , new object[] {
                    subject
                    ,content
                    ,recipient
                }
            );
            AddRequest(request, scenarios);
        }
        /// <summary>
        /// Two outcomes. On failure, the callback receives the constant SEND_MAIL_FAILURE rather
        /// than anything read from the reply.
        /// </summary>
        public void SendMail(string recipient
            , string subject
            , string content
            , Action success
            , Action<ApiEventTypes> failure = null)
        {
            var scenarios = new ApiEventScenarios(true)
            {
                {
                    ApiEventTypes.SEND_MAIL_SUCCESS, a =>
                    {
                        success.Raise();
                    }
                },
                {
                    ApiEventTypes.SEND_MAIL_FAILURE,  a =>
                    {
                        failure.Raise(ApiEventTypes.SEND_MAIL_FAILURE);
                    }
                }
            };
            SendMail(recipient, subject, content, scenarios);
        }
        #endregion

        #region Delele Mail

        /// <summary>
        /// Raw-only: sends the mail id; reply handling, if any, must come through scenarios.
        /// </summary>
        public void DeleteMail(string mailId, ApiEventScenarios scenarios = null)
        {
            var request = new ApiEvent(ApiEventTypes.DELETE_MAIL
                , 0
                , new object[] {
                    mailId
                }
            );
            AddRequest(request, scenarios);
        }
        #endregion

        #region Get Profile
        /// <summary>
        /// Sends the name of the player whose profile is requested.
        /// </summary>
        public void GetProfile(string playerName, ApiEventScenarios scenarios = null)
        {
            var request = new ApiEvent(ApiEventTypes.GET_PROFILE_REQUEST
                , 0
                , new object[] {
                    playerName
                }
            );
            AddRequest(request, scenarios);
        }

        /// <summary>
        /// Ten fields in fixed order; Gender is read as an enum with Male passed to Read, and
        /// BirthDate as a DateTime.
        /// </summary>
        public void GetProfile(string playerName, Action<ProfileData> success)
        {
            var scenarios = new ApiEventScenarios(true)
            {
                {
                    ApiEventTypes.GET_PROFILE_SUCCESS, response =>
                    {
                        var p = new ApiEventParser(response);
                        var profileData = p.Parse<ProfileData>(m =>
                        {
                            m.Coins = p.Read<int>();
                            m.AvatarId = p.Read<byte>();
                            m.Fullname = p.Read<string>();
                            m.Gender = p.Read<Api.Genders>( Api.Genders.Male);
                            m.Email = p.Read<string>();
                            m.BirthDate = p.Read<DateTime>();
                            m.HomeTown = p.Read<string>();
                            m.Status = p.Read<string>();
                            m.IsFriend = p.Read<bool>();
                            m.LeaderboardPosition = p.Read<int>();
                        });
                        success.Raise(profileData);
                    }
                }
            };
            GetProfile(playerName, scenarios);
        }
        #endregion

        #region Get Player Archivement
        /// <summary>
        /// Sends the player name whose stats are requested.
        /// </summary>
        public void GetPlayerAchievement(string playerName, ApiEventScenarios scenarios = null)
        {
            var request = new ApiEvent(ApiEventTypes.GET_MY_ACHIVEMENT_STATS
                , 0
                , new object[] {
                    playerName
                }
            );
            AddRequest(request, scenarios);
        }

        /// <summary>
        /// One record of sixteen fields, starting with GameId, is read for each element of the
        /// reply array.
        /// </summary>
        public void GetPlayerAchievement(string playerName, Action<PlayerArchivementData[]> success)
        {
            var scenarios = new ApiEventScenarios(true)
            {
                {
                    ApiEventTypes.GET_MY_ACHIVEMENT_STATS_SUCCESS, response =>
                    {
                        var p = new ApiEventParser(response);
                        var playerArchivementDataArray = p.ParseContinuousArray<PlayerArchivementData>(m =>
                        {
                            m.GameId = p.Read<Api.GameIds>();
                            m.WinCount = p.Read<int>();
                            m.GameCount = p.Read<int>();
                            m.MoneyEarn = p.Read<int>();
                            m.BestHand = p.Read<int>();
                            m.NewLevelPercent = p.Read<int>();
                            m.Level = p.Read<int>();
                            m.PlayerRank = p.Read<int>();
                            m.WinCountRecord = p.Read<int>();
                            m.BigWinCountRecord = p.Read<int>();
                            m.FastWinCountRecord = p.Read<int>();
                            m.ToughWinCountRecord = p.Read<int>();
                            m.Elo = p.Read<int>();
                            m.LoseCount = p.Read<int>();
                            m.DrawCount = p.Read<int>();
                            m.LeaderboardPosition = p.Read<int>();
                        });
                        success.Raise(playerArchivementDataArray);
                    }
                }
            };
            GetPlayerAchievement(playerName, scenarios);
        }
        #endregion

        #region Get Player Items
        /// <summary>
        /// The item type goes out as a raw byte.
        /// </summary>
        public void GetPlayerItems(string playerName, byte itemType, ApiEventScenarios scenarios = null)
        {
            var request = new ApiEvent(ApiEventTypes.GET_MY_ITEMS_REQUEST
                , 0
                , new object[] {
                    playerName
                    ,itemType
                }
            );
            AddRequest(request, scenarios);
        }

        /// <summary>
        /// The typed overload casts the enum to byte. The reply echoes the type as a byte, which is
        /// cast back before the item list is read.
        /// </summary>
        public void GetPlayerItems(string playerName, PlayerItemsData.PlayerItemsDataType itemType, Action<PlayerItemsData> success)
        {
            var scenarios = new ApiEventScenarios(true)
            {
                {
                    ApiEventTypes.GET_MY_ITEMS_RESULT, response =>
                    {
                        var p = new ApiEventParser(response);
                        var playerItemsData = new PlayerItemsData();
                        playerItemsData.ItemType =(PlayerItemsData.PlayerItemsDataType)p.Read<byte>();
                        playerItemsData.Items = p.ParseContinuousArray<PlayerItemsData.PlayerItem>(m =>
                        {
                            m.ItemId = p.Read<byte>();
                            // RemainTime uses ReadMilliseconds instead of Read.
                            m.RemainTime = p.ReadMilliseconds();
                        });
                        success.Raise(playerItemsData);
                    }
                }
            };
            GetPlayerItems(playerName, (byte)itemType, scenarios);
        }
        #endregion

        #region Buy Item

        /// <summary>
        /// Sends the item id as a byte.
        /// </summary>
        public void BuyItem(byte itemId, ApiEventScenarios scenarios = null)
        {
            var request = new ApiEvent(ApiEventTypes.BUY_ITEM_REQUEST
                , 0
                , new object[] {
                    itemId
                }
            );
            AddRequest(request, scenarios);
        }

        /// <summary>
        /// Two outcomes: success gets an int read from the reply; failure gets a BuyItemResult,
        /// with Duplicated passed to Read.
        /// </summary>
        public void BuyItem(byte itemId, Action<int> success, Action<Api.BuyItemResult> failure = null)
        {
            var scenarios = new ApiEventScenarios(true)
            {
                {
                    ApiEventTypes.BUY_ITEM_RESULT, response =>
                    {
                        var p = new ApiEventParser( response );
                        var money = p.Read<int>();
                        success.Raise(money);
                    }
                },
                {
                    ApiEventTypes.BUY_ITEM_FAILURE, response =>
                    {
                        var p = new ApiEventParser( response );
                        var result = p.Read<Api.BuyItemResult>( Api.BuyItemResult.Duplicated);
                        failure.Raise(result);
                    }
                }
            };
            BuyItem(itemId, scenarios);
        }
        #endregion

        #region SelectAvatar
        /// <summary>
        /// Sends the avatar id as a byte.
        /// </summary>
        public void SelectAvatar(byte avatarId, ApiEventScenarios scenarios = null)
        {
            var request = new ApiEvent(ApiEventTypes.SELECT_AVATAR_REQUEST
                , 0
                , new object[] {
                    avatarId
                }
            );
            AddRequest(request, scenarios);
        }

        /// <summary>
        /// The success reply carries nothing that is read.
        /// </summary>
        public void SelectAvatar(byte avatarId, Action success)
        {
            var scenarios = new ApiEventScenarios(true)
            {
                {
                    ApiEventTypes.SELECT_AVATAR_SUCCESS, response =>
                    {
                        success.Raise();
                    }
                }
            };
            SelectAvatar(avatarId, scenarios);
        }
        #endregion

        #region UpdateProfile

        /// <summary>
        /// Six fields in this exact order, ending with status; gender goes as an enum value and
        /// birthDate as a DateTime.
        /// </summary>
        public void UpdateProfile(string fullName
            , Api.Genders gender
            , string email
            , DateTime birthDate
            , string homeTown
            , string status
            , ApiEventScenarios scenarios = null)
        {
            var request = new ApiEvent(ApiEventTypes.UPDATE_PROFILE_REQUEST
                , 0
                , new object[] {
                    fullName
                    ,gender
                    ,email
                    ,birthDate
                    ,homeTown
                    ,status
                }
            );
            AddRequest(request, scenarios);
        }

        /// <summary>
        /// Unpacks a ProfileForm into the six-field overload in the same order.
        /// </summary>
        public void UpdateProfile(ProfileForm form, ApiEventScenarios scenarios = null)
        {
            UpdateProfile(form.FullName, form.Gender, form.Email, form.BirthDate, form.HomeTown, form.Status, scenarios);
        }

        /// <summary>
        /// The success reply carries nothing that is read.
        /// </summary>
        public void UpdateProfile(ProfileForm form, Action success)
        {
            var scenarios = new ApiEventScenarios(true)
            {
                {
                    ApiEventTypes.UPDATE_PROFILE_SUCCESS, response =>
                    {
                        success.Raise();
                    }
                }
            };
            UpdateProfile(form, scenarios);
        }
        #endregion

        #region Outbox Mail
        /// <summary>
        /// The request carries no parameters.
        /// </summary>
        public void GetOutboxMails(ApiEventScenarios scenarios = null)
        {
            var request = new ApiEvent(ApiEventTypes.GET_OUTBOX_MAILS);
            AddRequest(request, scenarios);
        }

        /// <summary>
        /// Five fields per sent mail, with a recipient field where inbox records have a sender and
        /// a read flag.
        /// </summary>
        public void GetOutboxMails(Action<OutboxData[]> success)
        {
            var scenarios = new ApiEventScenarios(true)
            {
                {
                    ApiEventTypes.GET_OUTBOX_MAILS_RETURN, response =>
                    {
                        var p = new ApiEventParser(response);
                        var outboxDataArray = p.ParseContinuousArray<OutboxData>(m =>
                        {
                            m.MailId = p.Read<string>();
                            m.Date = p.Read<DateTime>();
                            m.To = p.Read<string>();
                            m.Subject = p.Read<string>();
                            m.Content = p.Read<string>();
                        });
                        success.Raise(outboxDataArray);
                    }
                }
            };
            GetOutboxMails(scenarios);
        }
        #endregion

        #region Get Event HTML

        /// <summary>
        /// The request carries no parameters.
        /// </summary>
        public void GetEventHTML(ApiEventScenarios scenarios = null)
        {
            var request = new ApiEvent(ApiEventTypes.GET_EVENT_HTML);
            AddRequest(request, scenarios);
        }

        public void GetEventHTML(Action<EventData[]> success)
        {
            var scenarios = new ApiEventScenarios(true)
            {
                {
                    ApiEventTypes.EVENT_HTML_RETURN, response =>
                    {
                        var p = new ApiEventParser(response);
                        // This array parse names int as an extra type argument, unlike the
                        // room-list call, which names only the element type.
                        var eventData = p.ParseFixedLengthArray<int, EventData>(m =>
                        {
                            m.EventId= p.Read<int>();
                            m.Datetime= p.Read<DateTime>();
                            m.Unread = p.Read<bool>();
                        });
                        
                        success.Raise(eventData);
                    }
                }
            };
            GetEventHTML(scenarios);
        }
        #endregion

        #region Get Top Player
        /// <summary>
        /// Category and type go out as raw bytes.
        /// </summary>
        public void GetTopPlayer(byte category, byte type, ApiEventScenarios scenarios = null)
        {
            var request = new ApiEvent(ApiEventTypes.GET_TOP_PLAYER_REQUEST
                , 0
                , new object[] {
                    category
                    ,type
                }
            );
            AddRequest(request, scenarios);
        }

        /// <summary>
        /// Fills TopPlayersData from two parts of one reply: first the caller's own row, then the
        /// list of players.
        /// </summary>
        public void GetTopPlayers(TopPlayersData.TopCategory category, TopPlayersData.TopType type, Action<TopPlayersData> success)
        {
            var scenarios = new ApiEventScenarios(true)
            {
                {
                    ApiEventTypes.GET_TOP_PLAYER_RESULT, response =>
                    {
                        var p = new ApiEventParser(response);
                        var topPlayers = new TopPlayersData();
                        topPlayers.Mine = p.Parse<TopPlayersData.MyData>(m=>{
                            m.AvatarId = p.Read<byte>();
                            m.Money = p.Read<int>();
                            m.Position = p.Read<int>();
                            m.TotalPoint = p.Read<int>();
                            // RisingPoint is present only for the DANG_LEN type. The check uses
                            // the type argument of this call, not a value read from the reply, so
                            // the caller's argument must match what the server sends.
                            if(type ==  TopPlayersData.TopType.DANG_LEN){
                                m.RisingPoint =p.Read<int>();
                            }
                        });
                        topPlayers.TopPlayers = p.ParseContinuousArray<TopPlayersData.PlayerData>(m=>{
                            // Category and Type are not in the reply; they are copied from the
                            // call arguments into each row.
                            m.Category = category;
                            m.Type = type;
                            m.PlayerName = p.Read<string>();
                            m.AvatarId = p.Read<byte>();
                            m.Money = p.Read<int>();
                            m.IsFriend = p.Read<bool>();
                            m.TotalPoint = p.Read<int>();
                            // Same DANG_LEN rule as for the caller's own row: each list row then
                            // carries one extra int at its end.
                            if(type == TopPlayersData.TopType.DANG_LEN){
                                m.RisingPoint= p.Read<int>();
                            }
                        });
                        success.Raise(topPlayers);
                    }
                }
            };

            GetTopPlayer((byte)category, (byte)type, scenarios);
        }
        #endregion

        #region Get Top One

        /// <summary>
        /// The game mode goes out as a raw byte.
        /// </summary>
        public void GetTopOne(byte gameMode
            , ApiEventScenarios scenarios = null)
        {
            var request = new ApiEvent(ApiEventTypes.GET_TOP_ONE_REQUEST
                , 0
                , new object[] {
                    gameMode
                }
            );
            AddRequest(request, scenarios);
        }

        /// <summary>
        /// Casts the mode enum to byte and defers to the byte overload.
        /// </summary>
        public void GetTopOne(Api.GameModes gameMode
            , ApiEventScenarios scenarios = null)
        {
            GetTopOne((byte)gameMode, scenarios);
        }

        /// <summary>
        /// Each record is a player name and an avatar byte.
        /// </summary>
        public void GetTopOne(byte gameMode
            , Action<TopOneData[]> success)
        {
            var scenarios = new ApiEventScenarios(true, ApiEventTypes.GET_TOP_ONE_RESULT, response =>
            {
                var p = new ApiEventParser(response);
                var topOneResult = p.ParseContinuousArray<TopOneData>(m =>
                {
                    m.PlayerName = p.Read<string>();
                    m.AvatarId = p.Read<byte>();
                });
                success.Raise(topOneResult);
            });
            GetTopOne(gameMode, scenarios);
        }

        /// <summary>
        /// Casts the mode enum to byte and defers to the byte callback overload.
        /// </summary>
        public void GetTopOne(Api.GameModes gameMode
            , Action<TopOneData[]> success)
        {
            GetTopOne((byte)gameMode, success);
        }
        #endregion

        #region UpdatePassword

        /// <summary>
        /// Sends the old password, then the new one.
        /// </summary>
        public void UpdatePassword(string oldPassword
            , string newPassword
            , ApiEventScenarios scenarios = null)
        {
            var request = new ApiEvent(ApiEventTypes.UPDATE_PASSWORD_FROM_PROFILE_REQUEST
                , 0
                , new object[] {
                    oldPassword
                    ,newPassword
                }
            );
            AddRequest(request, scenarios);

        }

        /// <summary>
        /// Both replies carry nothing that is read; each raises its own callback.
        /// </summary>
        public void UpdatePassword(string oldPassword
            , string newPassword
            , Action success
            , Action failure = null)
        {
            var scenarios = new ApiEventScenarios(true)
            {
                {
                    ApiEventTypes.UPDATE_PASSWORD_FROM_PROFILE_SUCCESS, a =>
                    {
                        success.Raise();
                    }
                },
                {
                    ApiEventTypes.UPDATE_PASSWORD_FROM_PROFILE_FAILURE, a =>
                    {
                        failure.Raise();
                    }
                }
            };
            UpdatePassword(oldPassword, newPassword, scenarios);
        }
        #endregion

        #region UpdateFacebookProfile
        /// <summary>
        /// Sends username, then password.
        /// </summary>
        public void UpdateFacebookProfile(string username
            , string password
            , ApiEventScenarios scenarios = null)
        {
            var request = new ApiEvent(ApiEventTypes.UPDATE_FACEBOOK_PROFILE_REQUEST
                , 0
                , new object[] {
                    username
                    ,password
                }
            );
            AddRequest(request, scenarios);

        }

        /// <summary>
        /// Failure reads a code as UpdateFacebookProfileFailureCodes, with ProfileUpdatedBefore
        /// passed to Read; success reads nothing.
        /// </summary>
        public void UpdateFacebookProfile(string username
            , string password
            , Action success
            , Action<Api.UpdateFacebookProfileFailureCodes> failure = null)
        {
            var scenarios = new ApiEventScenarios(true)
            {
                {
                    ApiEventTypes.UPDATE_FACEBOOK_PROFILE_SUCCESS, a =>
                    {
                        success.Raise();
                    }
                },
                {
                    ApiEventTypes.UPDATE_FACEBOOK_PROFILE_FAILURE, response =>
                    {
                        var p = new ApiEventParser(response);
                        var failureCode = p.Read<Api.UpdateFacebookProfileFailureCodes>( Api.UpdateFacebookProfileFailureCodes.ProfileUpdatedBefore);
                        failure.Raise(failureCode);
                    }
                }
            };
            UpdateFacebookProfile(username, password, scenarios);
        }
        #endregion

        #region Get Overview Other Profile
        /// <summary>
        /// Sends the username whose overview is requested.
        /// </summary>
        public void GetOverviewOtherProfile(string username, ApiEventScenarios scenarios = null)
        {
            var request = new ApiEvent(ApiEventTypes.GET_OVERVIEW_OTHER_PROFILE
                , 0
                , new object[] {
                    username
                }
            );
            AddRequest(request, scenarios);
        }

        /// <summary>
        /// Nine fields, each one byte or int, read in this order.
        /// </summary>
        public void GetOverviewOtherProfile(string username, Action<OverviewProfileData> success)
        {
            var scenarios = new ApiEventScenarios(true)
            {
                {
                    ApiEventTypes.GET_OTHER_PROFILE_SUCCESS, response =>
                    {
                        var p = new ApiEventParser(response);
                        var overviewProfileData = p.Parse<OverviewProfileData>(m =>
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
                        success.Raise(overviewProfileData);
                    }
                }
            };
            GetOverviewOtherProfile(username, scenarios);
        }
        #endregion


        #region Resume

        /// <summary>
        /// Sends username, password, client id, with no app version, unlike Login.
        /// </summary>
        public void Resume(string username
            , string password
            , string clientId
            , ApiEventScenarios scenarios = null)
        {
            var request = new ApiEvent(ApiEventTypes.RESUME_REQUEST
                , 0
                , new object[] {
                    username
                    ,password
                    ,clientId
                }
            );
            AddRequest(request, scenarios);
        }
        /// <summary>
        /// Two outcomes: resume data on success, or a failure with no payload.
        /// </summary>
        public void Resume(string username
            , string password
            , string clientId
            , Action<ResumeData> success
            , Action failure = null)
        {
            var scenarios = new ApiEventScenarios(true)
            {
                {
                    ApiEventTypes.RESUME_REQUEST, response =>
                    {
                        var p = new ApiEventParser(response);
                        var resumeData = p.Parse<ResumeData>(m =>
                        {
                            // The resume record starts with money and the two Elo values before
                            // the location fields.
                            m.Money = p.Read<int>();
                            m.EloCoTuong = p.Read<int>();
                            m.EloCoUp = p.Read<int>();
                            m.GameId = p.Read<Api.GameIds>( Api.GameIds.None);
                            // RoomId is read as a signed byte with -1 passed to Read; TableId
                            // below gets -1 in the same way.
                            m.RoomId = p.Read<sbyte>(-1);
                            m.GameMode = p.Read<Api.GameModes>( Api.GameModes.Fast);
                            m.TableId = p.Read<int>(-1);
                        });
                        success.Raise(resumeData);
                    }
                },
                {
                    ApiEventTypes.RESUME_FAILURE, a =>
                    {
                        failure.Raise();
                    }
                }
            };
            Resume(username, password, clientId, scenarios);
        }
        #endregion

        #region MakeNewConnection

        /// <summary>
        /// roomId is a signed byte here, matching the sbyte RoomId that Resume reads.
        /// </summary>
        public void MakeNewConnection(string username
            , string password
            , Api.GameIds gameId
            , sbyte roomId
            , Int32 tableId
            , ApiEventScenarios scenarios = null)
        {
            var request = new ApiEvent(ApiEventTypes.RESUME_GAME_NEW_CONNECTION
                , 0
                , new object[] {
                    username
                    ,password
                    ,gameId
                    ,roomId
                    ,tableId
                }
            );
            AddRequest(request, scenarios);

        }
        /// <summary>
        /// Both replies carry nothing that is read.
        /// </summary>
        public void MakeNewConnection(string username
            , string password
            , Api.GameIds gameId
            , sbyte roomId
            , Int32 tableId
            , Action success
            , Action failure = null)
        {
            var scenarios = new ApiEventScenarios(true)
            {
                {
                    ApiEventTypes.RESUME_GAME_NEW_CONNECTION_SUCCESS, a =>
                    {
                        success.Raise();
                    }
                },
                {
                    ApiEventTypes.RESUME_GAME_NEW_CONNECTION_FAILURE, a =>
                    {
                        failure.Raise();
                    }
                }
            };
            MakeNewConnection(username, password, gameId, roomId, tableId, scenarios);
        }
        #endregion

        #region Reconnect

        /// <summary>
        /// Sends username, then password.
        /// </summary>
        public void Reconnect(string username
            , string password
            , ApiEventScenarios scenarios = null)
        {
            var request = new ApiEvent(ApiEventTypes.RESUME_GAME_RECONNECT_REQUEST
                , 0
                , new object[] {
                    username
                    ,password
                }
            );
            AddRequest(request, scenarios);
        }
        /// <summary>
        /// Both replies carry nothing that is read.
        /// </summary>
        public void Reconnect(string username
            , string password
            , Action success
            , Action failure = null)
        {
            var scenarios = new ApiEventScenarios(true)
            {
                {
                    ApiEventTypes.RESUME_GAME_RECONNECT_SUCCESS, a =>
                    {
                        success.Raise();
                    }
                },
                {
                    ApiEventTypes.RESUME_GAME_RECONNECT_FAILURE, a =>
                    {
                        failure.Raise();
                    }
                }
            };
            Reconnect(username, password, scenarios);
        }

        /// <summary>
        /// Raw-only: sends the last sync index as a 16-bit value, then the match id byte.
        /// </summary>
        public void Sync(Int16 lastSyncEventIndex, byte matchId, ApiEventScenarios scenarios = null)
        {
            var request = new ApiEvent(ApiEventTypes.SYNC_REQUEST
                , 0
                , new object[] {
                    lastSyncEventIndex
                    ,matchId
                }
            );
            AddRequest(request, scenarios);
        }
        #endregion

        #region Golden Box

        /// <summary>
        /// The request carries no parameters.
        /// </summary>
        public void GetGoldBoxReward(ApiEventScenarios scenarios = null)
        {
            var request = new ApiEvent(ApiEventTypes.GET_GOLD_BOX_REWARD_REQUEST);
            AddRequest(request, scenarios);
        }

        /// <summary>
        /// The reply is a single int passed to success; this scenarios object is built with false
        /// as its first argument.
        /// </summary>
        public void GetGoldBoxReward(Action<int> success)
        {
            var scenarios = new ApiEventScenarios(false)
            {
                {
                    ApiEventTypes.GET_GOLD_BOX_REWARD_REQUEST, response =>
                    {
                        var p = new ApiEventParser(response);
                        var bonus = p.Read<int>();
                        success.Raise(bonus);
                    }
                }
            };
            GetGoldBoxReward(scenarios);
        }

        /// <summary>
        /// The request carries no parameters.
        /// </summary>
        public void GetGoldBoxRemainTime(ApiEventScenarios scenarios = null)
        {
            var request = new ApiEvent(ApiEventTypes.GET_GOLD_BOX_REMAIN_TIME_REQUEST);
            AddRequest(request, scenarios);
        }

        /// <summary>
        /// The reply is a single int passed to success.
        /// </summary>
        public void GetGoldBoxRemainTime(Action<int> success)
        {
            var scenarios = new ApiEventScenarios(true)
            {
                {
                    ApiEventTypes.GET_GOLD_BOX_REMAIN_TIME_REQUEST, response =>
                    {
                        var p = new ApiEventParser(response);
                        var time = p.Read<int>();
                        success.Raise(time);
                    }
                }
            };
            GetGoldBoxRemainTime(scenarios);
        }
        #endregion

        #region Send Table Chat

        /// <summary>
        /// Sends the chat text as one string.
        /// </summary>
        public void SendTableChat(string chatMessage, ApiEventScenarios scenarios = null)
        {
            var request = new ApiEvent(ApiEventTypes.GAME_CHAT_REQUEST
                , 0
                , new object[] {
                    chatMessage
                }
            );
            AddRequest(request, scenarios);
        }

        /// <summary>
        /// There is no success callback. Only one reply type is handled, and lackwand is raised
        /// when it arrives.
        /// </summary>
        public void SendTableChat(string chatMessage, Action lackwand)
        {
            var scenarios = new ApiEventScenarios(false)
            {
                {
                    ApiEventTypes.CHAT_OBSERVER_STATUS_LACKWAND_REQUEST, response =>
                    {
                       lackwand.Raise();
                    }
                }
            };
            SendTableChat(chatMessage, scenarios);
        }
        #endregion

        #region Get Waiting Players
        /// <summary>
        /// The request carries no parameters.
        /// </summary>
        public void GetWaitingPlayers(ApiEventScenarios scenarios = null)
        {
            var request = new ApiEvent(ApiEventTypes.GET_QUICK_JOIN_PLAYERS_REQUEST);
            AddRequest(request, scenarios);
        }

        /// <summary>
        /// Each waiting player record is coins, name, avatar and Elo, in that order.
        /// </summary>
        public void GetWaitingPlayers(Action<PlayerData[]> success)
        {
            var scenarios = new ApiEventScenarios(true, ApiEventTypes.GET_QUICK_JOIN_PLAYERS_RESULT, response =>
            {
                var p = new ApiEventParser(response);
                var players = p.ParseContinuousArray<PlayerData>(m =>
                {
                    m.Coins = p.Read<int>();
                    m.PlayerName = p.Read<string>();
                    m.AvatarId = p.Read<byte>();
                    m.Elo = p.Read<int>();
                });

                success.Raise(players);
            });
            GetWaitingPlayers(scenarios);

        }
        #endregion

        #region Get Friends To Invite
        /// <summary>
        /// The request carries no parameters.
        /// </summary>
        public void GetFriendsToInvite(ApiEventScenarios scenarios = null)
        {
            var request = new ApiEvent(ApiEventTypes.GET_FRIEND_TO_INVITE_REQUEST);
            AddRequest(request, scenarios);
        }

        /// <summary>
        /// Uses the same four-field player layout as GetWaitingPlayers.
        /// </summary>
        public void GetFriendsToInvite(Action<PlayerData[]> success)
        {
            var scenarios = new ApiEventScenarios(true, ApiEventTypes.GET_FRIEND_TO_INVITE_RESULT, response =>
            {
                var p = new ApiEventParser(response);
                var players = p.ParseContinuousArray<PlayerData>(m =>
                {
                    m.Coins = p.Read<int>();
                    m.PlayerName = p.Read<string>();
                    m.AvatarId = p.Read<byte>();
                    m.Elo = p.Read<int>();
                });

                success.Raise(players);
            });

            GetFriendsToInvite(scenarios);
        }

        #region Invite Player

        /// <summary>
        /// Sends one player name.
        /// </summary>
        public void InvitePlayer(string playerName
            , ApiEventScenarios scenarios = null)
        {
            var request = new ApiEvent(ApiEventTypes.INVITE_PLAYER_REQUEST
                , 0
                , new object[] {
                    playerName
                }
            );
            AddRequest(request, scenarios);
        }

        /// <summary>
        /// Passes playerNames as the parameter array itself. C# array covariance lets a string[] be
        /// used where object[] is expected, so each name becomes one parameter. Example: three
        /// names produce three parameters, with no count in front.
        /// </summary>
        public void InviteMultiPlayers(string[] playerNames
           , ApiEventScenarios scenarios = null)
        {
            var request = new ApiEvent(ApiEventTypes.INVITE_PLAYER_LIST_REQUEST
                , 0
                , playerNames
            );
            AddRequest(request, scenarios);
        }
        #endregion
        #endregion

        #region AutoFindTable

        /// <summary>
        /// The request carries no parameters.
        /// </summary>
        public void AutoFindTable(ApiEventScenarios scenarios = null)
        {
            var request = new ApiEvent(ApiEventTypes.AUTO_FIND_TABLE_REQUEST);
            AddRequest(request, scenarios);
        }

        /// <summary>
        /// Success uses the same JOIN_TABLE_SUCCESS layout as JoinTable; failure carries nothing
        /// that is read.
        /// </summary>
        public void AutoFindTable(Action<JoinTableData> success, Action failure = null)
        {
            var scenarios = new ApiEventScenarios(true)
            {
                {
                    ApiEventTypes.JOIN_TABLE_SUCCESS, response =>
                    {
                        var p = new ApiEventParser(response);
                        var joinTableData = p.Parse<JoinTableData>(m =>
                        {
                            m.GameId = p.Read<Api.GameIds>();
                            m.RoomId = p.Read<byte>();
                            m.TableId = p.Read<int>();
                            m.GameMode = p.Read<Api.GameModes>( Api.GameModes.Slow);
                        });
                        success.Raise(joinTableData);
                    }
                },
                {
                    ApiEventTypes.AUTO_FIND_TABLE_FAILURE, a =>
                    {
                        failure.Raise();
                    }
                }
            };
            AutoFindTable(scenarios);
        }
        #endregion

        #region Join Room List

        /// <summary>
        /// Raw-only: sends the room type index as a byte.
        /// </summary>
        public void JoinRoomList(byte roomTypeIndex, ApiEventScenarios scenarios = null)
        {
            var request = new ApiEvent(ApiEventTypes.JOIN_ROOM_LIST_REQUEST
                , 0
                , new object[] {
                    roomTypeIndex
                }
            );
            AddRequest(request, scenarios);
        }
        #endregion

        #region Scratch Card

        /// <summary>
        /// Sends card number, serial, then provider as an enum value.
        /// </summary>
        public void InputScratchCard(string cardNo
            , string serial
            , Api.TelecomProviders telcoType
            , ApiEventScenarios scenarios = null)
        {
            var request = new ApiEvent(ApiEventTypes.EXECUTE_SCRATCHCARD_REQ
                , 0
                , new object[] {
                    cardNo
                    ,serial
                    ,telcoType
                }
            );
            AddRequest(request, scenarios);
        }

        /// <summary>
        /// Four outcomes, each with its own callback: money credited, plain failure, banned, and
        /// busy. Only the credited reply has data read from it.
        /// </summary>
        public void InputScratchCard(string cardNo
            , string serial
            , Api.TelecomProviders telcoType
            , Action<int> success
            , Action failure = null
            , Action banned = null
            , Action busy = null)
        {
            var scenarios = new ApiEventScenarios(true)
            {
                {
                    ApiEventTypes.EXECUTE_SCRATCHCARD_RESULT, response =>
                    {
                        var p = new ApiEventParser(response);
                        var money = p.Read<int>();
                        success.Raise(money);
                    }
                },
                {
                    ApiEventTypes.EXECUTE_SCRATCHCARD_FAILURE, response =>
                    {
                        failure.Raise();
                    }
                },
                {
                    ApiEventTypes.ERROR_SCRATCHCARD_BANNED, response =>
                    {
                        banned.Raise();
                    }
                },
                {
                    ApiEventTypes.ERROR_SCRATCHCARD_BUSY, response =>
                    {
                        busy.Raise();
                    }
                }
            };
            InputScratchCard(cardNo, serial, telcoType, scenarios);
        }

        /// <summary>
        /// Unpacks a ScratchCardForm and forwards all four callbacks unchanged.
        /// </summary>
        public void InputScratchCard(ScratchCardForm form
            , Action<int> success
            , Action failure = null
            , Action banned = null
            , Action busy = null)
        {
            InputScratchCard(form.CardNo, form.Serial, form.TelcoType, success, failure, banned, busy);
        }
        #endregion

        #region Get Item Info

        /// <summary>
        /// Sends the item id as a byte.
        /// </summary>
        public void GetItemInfo(byte itemId, ApiEventScenarios scenarios = null)
        {
            var request = new ApiEvent(ApiEventTypes.GET_ITEM_INFO_REQUEST
                , 0
                , new object[] {
                    itemId
                }
            );
            AddRequest(request, scenarios);
        }

        /// <summary>
        /// The reply is id, days to live, then price.
        /// </summary>
        public void GetItemInfo(byte itemId, Action<ItemInfoData> success)
        {
            var scenarios = new ApiEventScenarios(true)
            {
                {
                    ApiEventTypes.GET_ITEM_INFO_REQUEST, response =>
                    {
                        var p = new ApiEventParser(response);
                        var itemInfoData = p.Parse<ItemInfoData>(m =>
                        {
                            m.ItemId = p.Read<byte>();
                            m.DaysToLive = p.Read<int>();
                            m.Price = p.Read<int>();
                        });
                        success.Raise(itemInfoData);
                    }
                }
            };
            GetItemInfo(itemId, scenarios);
        }
        #endregion

        #region Get Shopping Items
        /// <summary>
        /// Sends the item type together with a version number.
        /// </summary>
        public void GetShoppingItems(Api.ShoppingItemTypes type, int version
            , ApiEventScenarios scenarios = null)
        {
            var request = new ApiEvent(ApiEventTypes.GET_SHOPPING_ITEMS_BY_TYPE_REQUEST
                , 0
                , new object[] {
                    type
                    ,version
                }
            );
            AddRequest(request, scenarios);
        }

        /// <summary>
        /// The reply starts with a version int, then the item records; ToList converts the parsed
        /// array for the Items field.
        /// </summary>
        public void GetShoppingItems(Api.ShoppingItemTypes type, int version, Action<ShoppingItem> success)
        {
            var scenarios = new ApiEventScenarios(true)
            {
                {
                    ApiEventTypes.GET_SHOPPING_ITEMS_BY_TYPE_REQUEST, response =>
                    {
                        var p = new ApiEventParser(response);
                        var shoppingVersionData = new ShoppingItem();
                        shoppingVersionData.Version = p.Read<int>();
                        shoppingVersionData.Items = p.ParseContinuousArray<ShoppingItemData>(m =>
                        {
                            m.ID = p.Read<byte>();
                            m.DisplayName = p.Read<string>();
                            m.Description = p.Read<string>();
                            m.DaysToLive = p.Read<int>();
                            m.Price = p.Read<int>();
                        }).ToList();
                        success.Raise(shoppingVersionData);
                    }
                }
            };

            GetShoppingItems(type, version, scenarios);
        }
        #endregion

        #region Get Shopping Items Info
        /// <summary>
        /// Sends the item type only.
        /// </summary>
        public void GetShoppingItemsInfo(Api.ShoppingItemTypes type, ApiEventScenarios scenarios = null)
        {
            var request = new ApiEvent(ApiEventTypes.GET_SHOPPING_ITEMS_INFO_BY_TYPE_REQUEST
               , 0
               , new object[] {
                    type
               }
           );
            AddRequest(request, scenarios);
        }

        /// <summary>
        /// Four fields per item, ending with the Owned flag.
        /// </summary>
        public void GetShoppingItemsInfo(Api.ShoppingItemTypes type, Action<ShoppingItemInfoData[]> success)
        {
            var scenarios = new ApiEventScenarios(true)
            {
                {
                    ApiEventTypes.GET_SHOPPING_ITEMS_INFO_BY_TYPE_REQUEST, response =>
                    {
                        var p = new ApiEventParser(response);
                        var shoppingItemInfoDataArray = p.ParseContinuousArray<ShoppingItemInfoData>(m =>
                        {
                            m.ID = p.Read<byte>();
                            m.DaysToLive = p.Read<int>();
                            m.Price = p.Read<int>();
                            m.Owned = p.Read<bool>();
                        });
                        success.Raise(shoppingItemInfoDataArray);
                    }
                }
            };
            GetShoppingItemsInfo(type, scenarios);
        }
        #endregion

        #region Kick Player
        /// <summary>
        /// Sends the seat position of the player to kick.
        /// </summary>
        public void KickPlayer(byte position, ApiEventScenarios scenarios = null)
        {
            var request = new ApiEvent(ApiEventTypes.KICK_PLAER_REQUEST
                , 0
                , new object[] {
                    position
                }
            );
            AddRequest(request, scenarios);
        }

        /// <summary>
        /// Only the cancellation reply is handled; there is no success callback.
        /// </summary>
        public void KickPlayer(byte position, Action failure)
        {
            var scenarios = new ApiEventScenarios(false)
            {
                {
                    ApiEventTypes.GAME_TABLE_KICK_PLAYER_CANCELLED, response =>
                    {
                        failure.Raise();
                    }
                }
            };
            KickPlayer(position, scenarios);
        }
        #endregion

        #region GetBetMoneyOptions
        /// <summary>
        /// The request carries no parameters.
        /// </summary>
        public void GetBetMoneyOptions(ApiEventScenarios scenarios = null)
        {
            var request = new ApiEvent(ApiEventTypes.GET_BET_MONEY_OPTIONS_REQUEST);
            AddRequest(request, scenarios);
        }

        public void GetBetMoneyOptions(Action<int[]> success)
        {
            var scenarios = new ApiEventScenarios(true)
            {
                {
                    ApiEventTypes.GET_BET_MONEY_OPTIONS_REQUEST, response =>
                    {
                        var p = new ApiEventParser(response);
                        // The reply is a bare list of ints read with ReadContinuousArray; no
                        // record structure is involved.
                        var options = p.ReadContinuousArray<int>();
                        success.Raise(options);
                    }
                }
            };
            GetBetMoneyOptions(scenarios);
        }
        #endregion

        #region Get Waiting Table

        /// <summary>
        /// The request carries no parameters.
        /// </summary>
        public void GetWaitingTables(ApiEventScenarios scenarios = null)
        {
            var request = new ApiEvent(ApiEventTypes.GET_WAITING_TABLE_LIST_REQUEST);
            AddRequest(request, scenarios);
        }

        /// <summary>
        /// Each table is id, bet, two Elo values, then a playing flag.
        /// </summary>
        public void GetWaitingTables(Action<RoomTableData[]> success)
        {
            var scenarios = new ApiEventScenarios(true)
            {
                {
                    ApiEventTypes.GET_WAITING_TABLE_LIST_REQUEST, response =>
                    {
                        var p = new ApiEventParser(response);

                        var tables = p.ParseContinuousArray<RoomTableData>(m =>
                        {
                            m.TableId = p.Read<int>();
                            m.BetMoney = p.Read<int>();
                            m.Player1Elo = p.Read<int>();
                            m.Player2Elo = p.Read<int>();
                            m.IsPlaying = p.Read<bool>();
                        });
                        success.Raise(tables);
                    }
                }
            };
            GetWaitingTables(scenarios);
        }
        #endregion

        #region Get Hot Tables
        /// <summary>
        /// The request carries no parameters.
        /// </summary>
        public void GetHotTables(ApiEventScenarios scenarios = null)
        {
            var request = new ApiEvent(ApiEventTypes.GET_HOT_TABLE_LIST_REQUEST);
            AddRequest(request, scenarios);
        }

        /// <summary>
        /// Uses the same five-field RoomTableData layout as GetWaitingTables.
        /// </summary>
        public void GetHotTables(Action<RoomTableData[]> success)
        {
            var scenarios = new ApiEventScenarios(true)
            {
                {
                    ApiEventTypes.GET_HOT_TABLE_LIST_REQUEST, response =>
                    {
                        var p = new ApiEventParser(response);

                        var tables = p.ParseContinuousArray<RoomTableData>(m =>
                        {
                            m.TableId = p.Read<int>();
                            m.BetMoney = p.Read<int>();
                            m.Player1Elo = p.Read<int>();
                            m.Player2Elo = p.Read<int>();
                            m.IsPlaying = p.Read<bool>();
                        });
                        success.Raise(tables);
                    }
                }
            };
            GetHotTables(scenarios);
        }
        #endregion


        #region Revenge List
        /// <summary>
        /// The request carries no parameters.
        /// </summary>
        public void GetRevengeList(ApiEventScenarios scenarios = null)
        {
            var request = new ApiEvent(ApiEventTypes.GET_REVENGE_LIST_REQUEST);
            AddRequest(request, scenarios);
        }

        /// <summary>
        /// Seven fields per entry; Status is read as RevengeStatus, with Offline passed to Read.
        /// </summary>
        public void GetRevengeList(Action<RevengeGameData[]> success)
        {
            var scenarios = new ApiEventScenarios(true)
            {
                {
                    ApiEventTypes.GET_REVENGE_LIST_REQUEST, response =>
                    {
                        var p = new ApiEventParser(response);

                        var revengeDataArray = p.ParseContinuousArray<RevengeGameData>(m =>
                        {
                            m.AvatarId = p.Read<byte>();
                            m.PlayerName = p.Read<string>();
                            m.Elo = p.Read<int>();
                            m.Coins = p.Read<int>();
                            m.LostBetMoney = p.Read<int>();
                            m.Status = p.Read<RevengeGameData.RevengeStatus>( RevengeGameData.RevengeStatus.Offline);
                            m.TableId = p.Read<int>();
                        });
                        success.Raise(revengeDataArray);
                    }
                }
            };
            GetRevengeList(scenarios);
        }
        #endregion

        #region CreateTable

        /// <summary>
        /// Sends the bet, then the coUpCoLatQuanAn flag as a bool.
        /// </summary>
        public void CreateTable(int betMoney
            , bool coUpCoLatQuanAn
            , ApiEventScenarios scenarios = null)
        {
            var request = new ApiEvent(ApiEventTypes.CREATE_TABLE_QUICK_REQUEST
                , 0
                , new object[] {
                    betMoney
                    ,coUpCoLatQuanAn
                }
            );
            AddRequest(request, scenarios);
        }
        /// <summary>
        /// Success reads room id then table id; failure reads nothing.
        /// </summary>
        public void CreateTable(int betMoney
            , bool coUpCoLatQuanAn
            , Action<CreateTableData> success
            , Action failure = null)
        {
            var scenarios = new ApiEventScenarios(true)
            {
                {
                    ApiEventTypes.CREATE_TABLE_QUICK_REQUEST, response =>
                    {
                        var p = new ApiEventParser(response);
                        var data = p.Parse<CreateTableData>(m =>
                        {
                            m.RoomId = p.Read<byte>();
                            m.TableId = p.Read<int>();
                        });
                        success.Raise(data);
                    }
                },
                {
                    ApiEventTypes.CREATE_TABLE_QUICK_FAILURE, response =>
                    {
                        failure.Raise();
                    }
                }
            };
            CreateTable(betMoney, coUpCoLatQuanAn, scenarios);
        }
        #endregion

        #region MarkAsReadEventHTML
        /// <summary>
        /// Raw-only: sends the event id as an int.
        /// </summary>
        public void MarkAsReadEventHTML(int eventID, ApiEventScenarios scenarios = null)
        {
            var request = new ApiEvent(ApiEventTypes.MARK_EVENT_READ_REQUEST
                , 0
                , new object[] {
                    eventID
                }
            );
            AddRequest(request, scenarios);
        }
        #endregion

        #region ClaimContinousDailyBonus

        /// <summary>
        /// Raw-only; the request carries no parameters.
        /// </summary>
        public void ClaimContinousDailyBonus(ApiEventScenarios scenarios = null)
        {
            var request = new ApiEvent(ApiEventTypes.CLAIM_CONTINOUS_DAILY_BONUS_REQUEST);
            AddRequest(request, scenarios);
        }
        #endregion

        #region ForbidObserverChat

        /// <summary>
        /// The request carries no parameters.
        /// </summary>
        public void ForbidObserverChat(ApiEventScenarios scenarios = null)
        {
            var request = new ApiEvent(ApiEventTypes.CHAT_OBSERVER_STATUS_FORBID_REQUEST);
            AddRequest(request, scenarios);
        }

        /// <summary>
        /// Only one reply type is handled, raising lackwand.
        /// </summary>
        public void ForbidObserverChat(Action lackwand)
        {
            var scenarios = new ApiEventScenarios(false)
            {
                {
                    ApiEventTypes.CHAT_OBSERVER_STATUS_LACKWAND_REQUEST, response =>
                    {
                       lackwand.Raise();
                    }
                }
            };
            ForbidObserverChat(scenarios);
        }
        #endregion

        #region Send Challenge
        /// <summary>
        /// Sends player name, then bet.
        /// </summary>
        public void SendChallenge(string playerName
            , int betMoney
            , ApiEventScenarios scenarios = null)
        {
            var request = new ApiEvent(ApiEventTypes.SEND_CHALLENGE_REQUEST
                , 0
                , new object[] {
                    playerName
                    ,betMoney
                }
            );
            AddRequest(request, scenarios);
        }

        /// <summary>
        /// Only the failure reply is handled. Its code is read as ChallengeFailureCodes, with
        /// PLAYER_NOT_EXIST passed to Read.
        /// </summary>
        public void SendChallenge(string playerName
            , int betMoney
            , Action<Api.ChallengeFailureCodes> failure)
        {
            var scenarios = new ApiEventScenarios(false)
            {
                {
                    ApiEventTypes.SEND_CHALLENGE_FAILURE, response =>
                    {
                        var p = new ApiEventParser(response);
                        var errorCode = p.Read<Api.ChallengeFailureCodes>(Api.ChallengeFailureCodes.PLAYER_NOT_EXIST);
                        failure.Raise(errorCode);
                    }
                }
            };
            SendChallenge(playerName, betMoney, scenarios);
        }
        #endregion

        #region Reject Challenge

        /// <summary>
        /// Raw-only: sends the challenger's name.
        /// </summary>
        public void RejectChallenge(string playerName
            , ApiEventScenarios scenarios = null)
        {
            var request = new ApiEvent(ApiEventTypes.REJECT_CHALLENGE_REQUEST
                , 0
                , new object[] {
                    playerName
                }
            );
            AddRequest(request, scenarios);
        }
        #endregion

        #region Accept Challenge

        /// <summary>
        /// Sends player name, then bet.
        /// </summary>
        public void AcceptChallenge(string playerName
            , int betMoney
            , ApiEventScenarios scenarios = null)
        {
            var request = new ApiEvent(ApiEventTypes.ACCEPT_CHALLENGE_REQUEST
                , 0
                , new object[] {
                    playerName
                    ,betMoney
                }
            );
            AddRequest(request, scenarios);
        }


        /// <summary>
        /// Reads one ChallengeFailureCodes value from the handled reply and passes it to failure.
        /// </summary>
        public void AcceptChallenge(string playerName
            , int betMoney
            , Action<Api.ChallengeFailureCodes> failure)
        {
            var scenarios = new ApiEventScenarios(true)
            {
                {
                    ApiEventTypes.SEND_CHALLENGE_FAILURE, response =>
                    {
                        var p = new ApiEventParser(response);
                        var errorCode = p.Read<Api.ChallengeFailureCodes>(Api.ChallengeFailureCodes.PLAYER_NOT_EXIST);
                        failure.Raise(errorCode);
                    }
                }
            };
            AcceptChallenge(playerName, betMoney, scenarios);
        }

        #endregion

        #region Facebook
        /// <summary>
        /// Flattens the arguments into one parameter list: key, player id, every friend id, then
        /// every friend name. No counts are included. Example: two friends produce six parameters:
        /// key, player id, id1, id2, name1, name2.
        /// </summary>
        public void FacebookInviteFriends(byte privateKey
            , string playerFacebookId
            , string[] friendFacebookIds
            , string[] friendFacebookNames
            , ApiEventScenarios scenarios = null)
        {
            var tempParams = new List<object>();
            tempParams.Add(privateKey);
            tempParams.Add(playerFacebookId);
            tempParams.AddRange(friendFacebookIds);
            tempParams.AddRange(friendFacebookNames);

            var request = new ApiEvent(ApiEventTypes.FACEBOOK_INVITE_FRIENDS_REQUEST
               , 0
               , tempParams.ToArray()
               );
            AddRequest(request, scenarios);
        }

        /// <summary>
        /// The reply gives the invited count, then the bonus money.
        /// </summary>
        public void FacebookInviteFriends(byte privateKey
            , string playerFacebookId
            , string[] friendFacebookIds
            , string[] friendFacebookNames
            , Action<FacebookInviteFriendsData> success)
        {
            var scenarios = new ApiEventScenarios(true)
            {
                {
                    ApiEventTypes.FACEBOOK_INVITE_FRIENDS_REQUEST, response =>
                    {
                        var p = new ApiEventParser(response);
                        var inviteData = p.Parse<FacebookInviteFriendsData>(m =>
                        {
                            m.InvitedCount = p.Read<int>();
                            m.BonusMoney = p.Read<int>();
                        });
                        success.Raise(inviteData);
                    }
                }
            };
            FacebookInviteFriends(privateKey, playerFacebookId, friendFacebookIds, friendFacebookNames, scenarios);
        }

        /// <summary>
        /// Sends the player's Facebook id.
        /// </summary>
        public void GetFacebookInviteFriends(string playerFacebookId
            , ApiEventScenarios scenarios = null)
        {
            var request = new ApiEvent(ApiEventTypes.GET_FACEBOOK_INVITE_FRIENDS_REQUEST
                , 0
                , new object[] {
                    playerFacebookId
                }
            );
            AddRequest(request, scenarios);
        }

        /// <summary>
        /// The reply is a bare list of strings read with ReadContinuousArray.
        /// </summary>
        public void GetFacebookInviteFriends(string playerFacebookId, Action<string[]> success)
        {
            var scenarios = new ApiEventScenarios(true)
            {
                {
                    ApiEventTypes.GET_FACEBOOK_INVITE_FRIENDS_REQUEST, response =>
                    {
                        var p = new ApiEventParser(response);
                        var friendFacebookIds = p.ReadContinuousArray<string>();
                        success.Raise(friendFacebookIds);
                    }
                }
            };
            GetFacebookInviteFriends(playerFacebookId, scenarios);
        }

        /// <summary>
        /// Raw-only: sends a single player id.
        /// </summary>
        public void RecommendationFriend(string playerId
            , ApiEventScenarios scenarios = null)
        {
            var request = new ApiEvent(ApiEventTypes.FRIEND_RECOMMENDATION_REQUEST
                , 0
                , new object[] {
                    playerId
                }
            );
            AddRequest(request, scenarios);
        }

        /// <summary>
        /// The request carries no parameters.
        /// </summary>
        public void FacebookAllowPostOnWall(ApiEventScenarios scenarios = null)
        {
            var request = new ApiEvent(ApiEventTypes.REQUEST_BONUS_FACEBOOK_ALLOW_POST_ON_WALL);
            AddRequest(request, scenarios);
        }

        /// <summary>
        /// Success reads nothing. REQUEST_BONUS_FACEBOOK_FAILURE raises bonusAlreadyReceived, and
        /// FacebookLike and FacebookConnect handle that same type in the same way.
        /// </summary>
        public void FacebookAllowPostOnWall(Action success, Action bonusAlreadyReceived = null)
        {
            var scenarios = new ApiEventScenarios(true)
            {
                {
                    ApiEventTypes.REQUEST_BONUS_FACEBOOK_ALLOW_POST_ON_WALL, a =>
                    {
                       success.Raise();
                    }
                },
                {
                    ApiEventTypes.REQUEST_BONUS_FACEBOOK_FAILURE , a =>
                    {
                       bonusAlreadyReceived.Raise();
                    }
                }
            };
            FacebookAllowPostOnWall(scenarios);
        }

        /// <summary>
        /// The request carries no parameters.
        /// </summary>
        public void FacebookLike(ApiEventScenarios scenarios = null)
        {
            var request = new ApiEvent(ApiEventTypes.REQUEST_BONUS_FACEBOOK_LIKE);
            AddRequest(request, scenarios);
        }

        /// <summary>
        /// Same two-outcome shape as FacebookAllowPostOnWall, keyed on its own success type.
        /// </summary>
        public void FacebookLike(Action success, Action bonusAlreadyReceived = null)
        {
            var scenarios = new ApiEventScenarios(true)
            {
                {
                    ApiEventTypes.REQUEST_BONUS_FACEBOOK_LIKE, a =>
                    {
                       success.Raise();
                    }
                },
                {
                    ApiEventTypes.REQUEST_BONUS_FACEBOOK_FAILURE , a =>
                    {
                       bonusAlreadyReceived.Raise();
                    }
                }
            };
            FacebookLike(scenarios);
        }

        /// <summary>
        /// The request carries no parameters.
        /// </summary>
        public void FacebookConnect(ApiEventScenarios scenarios = null)
        {
            var request = new ApiEvent(ApiEventTypes.REQUEST_BONUS_FACEBOOK_CONNECT);
            AddRequest(request, scenarios);
        }

        /// <summary>
        /// Same two-outcome shape as FacebookAllowPostOnWall, keyed on its own success type.
        /// </summary>
        public void FacebookConnect(Action success, Action bonusAlreadyReceived = null)
        {
            var scenarios = new ApiEventScenarios(true)
            {
                {
                    ApiEventTypes.REQUEST_BONUS_FACEBOOK_CONNECT, a =>
                    {
                       success.Raise();
                    }
                },
                {
                    ApiEventTypes.REQUEST_BONUS_FACEBOOK_FAILURE , a =>
                    {
                       bonusAlreadyReceived.Raise();
                    }
                }
            };
            FacebookConnect(scenarios);
        }

        /// <summary>
        /// The request carries no parameters.
        /// </summary>
        public void GetFacebookBonusStatus(ApiEventScenarios scenarios = null)
        {
            var request = new ApiEvent(ApiEventTypes.GET_FACEBOOK_BONUS_STATUS_REQUEST);
            AddRequest(request, scenarios);
        }

        /// <summary>
        /// Three bool flags, read in this order.
        /// </summary>
        public void GetFacebookBonusStatus(Action<FacebookBonusStatusData> success)
        {
            var scenarios = new ApiEventScenarios(true)
            {
                {
                    ApiEventTypes.GET_FACEBOOK_BONUS_STATUS_RESPONSE, response =>
                    {
                        var p = new ApiEventParser(response);
                        var bonusStatus = p.Parse<FacebookBonusStatusData>(m =>
                        {
                            m.IsLikeBonusTaken = p.Read<bool>();
                            m.IsAllowPostOnWallBonusTaken = p.Read<bool>();
                            m.IsConnectBonusTaken = p.Read<bool>();
                        });
                        success.Raise(bonusStatus);
                    }
                }
            };
            GetFacebookBonusStatus(scenarios);

        }
        #endregion

        #region ContentProvider

        /// <summary>
        /// Sends the provider as an enum value.
        /// </summary>
        public void GetContentProviderInfo(Api.TelecomProviders provider, ApiEventScenarios scenarios = null)
        {
            var request = new ApiEvent(ApiEventTypes.GET_CONTENT_PROVIDER_REQUEST
                , 0
                , new object[] {
                    provider
                }
            );
            AddRequest(request, scenarios);
        }

        public void GetContentProviderInfo(Api.TelecomProviders provider, Action<ContentProviderInfo> success)
        {
            var scenarios = new ApiEventScenarios(true)
            {
                {
                    ApiEventTypes.GET_CONTENT_PROVIDER_RESULT, response =>
                    {
                        var p = new ApiEventParser(response);
                        var data = p.Parse<ContentProviderInfo>(m =>
                        {
                            m.BigMoneyServiceId = p.Read<string>();
                            m.SmallMoneyServiceId  = p.Read<string>();
                            m.SMSContent= p.Read<string>();
                            // Two arrays of providers, read with ReadArray, come between the
                            // strings and the ints.
                            m.UnavailableSMSTelcos= p.ReadArray<Api.TelecomProviders>();
                            m.UnavailableTheCaoTelcos= p.ReadArray<Api.TelecomProviders>();
                            m.BonusPercent= p.Read<int>();
                            // These four reads pass explicit numbers to Read, while BonusPercent
                            // above gets none.
                            m.BigPrice= p.Read<int>(15000);
                            m.BigAmount= p.Read<int>(15000);
                            m.SmallPrice= p.Read<int>(10000);
                            m.SmallAmount= p.Read<int>(10000);
                        });
                        success.Raise(data);
                    }
                }
            };
            GetContentProviderInfo(provider, scenarios);
        }

        #endregion

        #region Reciept

        /// <summary>
        /// Sends the receipt text as a single string.
        /// </summary>
        public void VerifyTransactionReceipt(string transactionReceiptInfo, ApiEventScenarios scenarios = null)
        {
            var request = new ApiEvent(ApiEventTypes.VERIFY_TRANSACTION_RECIEPT
                , 0
                , new object[] {
                    transactionReceiptInfo
                }
            );
            AddRequest(request, scenarios);
        }
        /// <summary>
        /// Records the receipt in settings before sending, with the caller's count stored alongside
        /// it. The record is removed only inside the reply handler, so a receipt whose reply never
        /// arrives stays recorded.
        /// </summary>
        public void VerifyTransactionReceipt(string transactionReceiptInfo, Action<int> success, Action failure = null, int count = 0)
        {
            var item = Globals.Settings.AddIAPReceipt(new IAPReceiptForm()
            {
                PlayerName = Globals.App.User.Username,
                PurchaseInfo = transactionReceiptInfo,
                Count = count
            });

            var scenarios = new ApiEventScenarios(true)
            {
                {
                    ApiEventTypes.VERIFY_TRANSACTION_RECIEPT, response =>
                    {
                        //===Remove from queue
                        Globals.Settings.RemoveIAPReceipt(item);
                        var p = new ApiEventParser(response);
                        var money = p.Read<int>();

                        // Zero or more counts as success; a negative value raises failure without
                        // passing the value on. Example: 0 raises success(0), while -1 raises
                        // failure().
                        if (money >= 0)
                        {
                            success.Raise(money);
                        }
                        else
                        {
                            failure.Raise();
                        }
                    }
                }
            };
            VerifyTransactionReceipt(transactionReceiptInfo, scenarios);
        }
        #endregion
        #region AndroidIAP
        /// <summary>
        /// Sends OS type, purchase info, then package name.
        /// </summary>
        public void VerifyTransactionGoogleIAP(string osType
            , string purchaseInfo
            , string packageName
            , ApiEventScenarios scenarios = null)
        {
            var request = new ApiEvent(ApiEventTypes.VERIFY_GOOGLE_IAP
            , 0
            , new object[] {
                    osType
                    , purchaseInfo
                    , packageName
                });
            AddRequest(request, scenarios);
        }
        /// <summary>
        /// Records the receipt in settings before sending, the same as VerifyTransactionReceipt,
        /// but with the OS type and package name filled in as well.
        /// </summary>
        public void VerifyTransactionGoogleIAP(string osType, string purchaseInfo, string packageName, Action<int> success, Action failure = null, int count = 0)
        {
            var item = Globals.Settings.AddIAPReceipt(new IAPReceiptForm()
            {
                PlayerName = Globals.App.User.Username,
                OsType = osType,
                PurchaseInfo = purchaseInfo,
                PackageName = packageName,
                Count = count
            });

            var scenarios = new ApiEventScenarios(true)
            {
                {
                    ApiEventTypes.VERIFY_GOOGLE_IAP, response =>
                    {
                        //===Remove from queue
                        Globals.Settings.RemoveIAPReceipt(item);
                        var p = new ApiEventParser(response);
                        var money = p.Read<int>();

                        // Same rule as VerifyTransactionReceipt: zero or more goes to success, a
                        // negative value goes to failure with no argument.
                        if (money >= 0)
                        {
                            success.Raise(money);
                        }
                        else
                        {
                            failure.Raise();
                        }
                    }
                }
            };
            VerifyTransactionGoogleIAP(osType, purchaseInfo, packageName, scenarios);
        }

        /// <summary>
        /// Sends package name, then public key.
        /// </summary>
        public void ValidateGoogleIAP(string packageName
          , string publicKey
          , ApiEventScenarios scenarios = null)
        {
            var request = new ApiEvent(ApiEventTypes.VERIFY_GOOGLE_IAP
            , 0
            , new object[]
            {
                    packageName, publicKey
            });
            AddRequest(request, scenarios);
        }
        /// <summary>
        /// The reply is one bool, passed to success as is.
        /// </summary>
        public void ValidateGoogleIAP(string packageName, string publicKey, Action<bool> success)
        {

            var scenarios = new ApiEventScenarios(true)
            {
                {
                    ApiEventTypes.VERIFY_GOOGLE_IAP_RESULT, response =>
                    {
                        var p = new ApiEventParser(response);
                        var isValid = p.Read<bool>();

                        success.Raise(isValid);
                    }
                }
            };
            ValidateGoogleIAP(packageName, publicKey, scenarios);
        }
        #endregion

        #region WindowsPhoneReceipt
        /// <summary>
        /// Sends store type, then receipt.
        /// </summary>
        public void VerifyTransactionReceiptWinPhone(string storeType, string receipt
            , ApiEventScenarios scenarios = null)
        {
            var request = new ApiEvent(ApiEventTypes.VERIFY_TRANSACTION_RECIEPT_WINPHONE_REQUEST
                , 0
                , new object[] {
                    storeType
                    ,receipt
                }
            );
            AddRequest(request, scenarios);
        }
        /// <summary>
        /// storeType is stored in the receipt record's PackageName field, and receipt in
        /// PurchaseInfo.
        /// </summary>
        public void VerifyTransactionReceiptWinPhone(string storeType, string receipt, Action<int> success, Action<int> failure = null, int count = 0)
        {
            var item = Globals.Settings.AddIAPReceipt(new IAPReceiptForm()
            {
                PlayerName = Globals.App.User.Username,
                PackageName = storeType,
                PurchaseInfo = receipt,
                Count = count
            });

            var scenarios = new ApiEventScenarios(true)
            {
                {
                    ApiEventTypes.VERIFY_TRANSACTION_RECIEPT_WINPHONE_REQUEST, response =>
                    {
                        //===Remove from queue
                        Globals.Settings.RemoveIAPReceipt(item);

                        var p = new ApiEventParser(response);
                        var money = p.Read<int>();

                        // Only a positive amount counts as success; zero or below goes to failure,
                        // along with the value. Example: 0 raises failure(0), and 500 raises
                        // success(500).
                        if (money > 0)
                        {
                            success.Raise(money);
                        }
                        else
                        {
                            failure.Raise(money);
                        }
                    }
                }
            };
            VerifyTransactionReceiptWinPhone(storeType, receipt, scenarios);
        }
        #endregion

        #region BonusNewApp

        /// <summary>
        /// Sends OS type, then package name.
        /// </summary>
        public void RequestBonusForNewApp(string osType, string packageName, ApiEventScenarios scenarios = null)
        {
            var request = new ApiEvent(ApiEventTypes.GET_BONUS_NEW_APP
                , 0
                , new object[] {
                    osType
                    ,packageName
                }
            );
            AddRequest(request, scenarios);
        }

        /// <summary>
        /// The reply is package name, then bonus money.
        /// </summary>
        public void RequestBonusForNewApp(string osType, string packageName, Action<BonusForNewAppData> success)
        {
            var scenarios = new ApiEventScenarios(true)
            {
                {
                    ApiEventTypes.REQUEST_BONUS_EXISTED, response =>
                    {
                        var p = new ApiEventParser(response);
                        var result = p.Parse<BonusForNewAppData>(m =>
                        {
                            m.PackageName = p.Read<string>();
                            m.BonusMoney = p.Read<int>();
                        });
                        success.Raise(result);
                    }
                }
            };
            RequestBonusForNewApp(osType, packageName, scenarios);
        }

        #endregion

        #region LuckyBox

        /// <summary>
        /// Sends the lucky number as a byte.
        /// </summary>
        public void LuckyBoxRequest(byte luckyNumber, ApiEventScenarios scenarios = null)
        {
            var request = new ApiEvent(ApiEventTypes.LUCKY_BOX_SERVER_REQUEST
                , 0
                , new object[] {
                    luckyNumber
                }
            );
            AddRequest(request, scenarios);
        }

        /// <summary>
        /// The caller supplies no number; this overload draws one from Globals.RND.Next(0, 5) and
        /// sends it.
        /// </summary>
        public void LuckyBoxRequest(Action<LuckyBoxResultData> success)
        {
            var scenarios = new ApiEventScenarios(true)
            {
                {
                    ApiEventTypes.LUCKY_BOX_SERVER_RESULT, response =>
                    {
                        var p = new ApiEventParser(response);
                        var luckyBoxResultData = p.Parse<LuckyBoxResultData>(m =>
                        {
                            // Code is read as LuckyBoxCodes, with ALREADY_TRIED passed to Read,
                            // then the amount.
                            m.Code = p.Read<LuckyBoxCodes>( LuckyBoxCodes.ALREADY_TRIED);
                            m.Amount = p.Read<int>();
                        });
                        success.Raise(luckyBoxResultData);
                    }
                }
            };
            LuckyBoxRequest((byte)Globals.RND.Next(0, 5), scenarios);
        }
        #endregion

        #region Rating

        /// <summary>
        /// The request carries no parameters.
        /// </summary>
        public void RateApp(ApiEventScenarios scenarios = null)
        {
            var request = new ApiEvent(ApiEventTypes.RATE_APP);
            AddRequest(request, scenarios);
        }

        /// <summary>
        /// Success reads an amount; the already-received reply carries nothing that is read.
        /// </summary>
        public void RateApp(Action<int> success, Action failure = null)
        {
            var scenarios = new ApiEventScenarios(true)
            {
                {
                    ApiEventTypes.RATE_APP_REQUEST,response =>
                    {
                        var p = new ApiEventParser(response);
                        var amount = p.Read<int>();
                        success.Raise(amount);
                    }
                },
                {
                    ApiEventTypes.ERROR_RATE_HAS_ALREADY_BEEN_RECEIVED,response =>
                    {
                        failure.Raise();
                    }
                }
            };

            RateApp(scenarios);
        }
        #endregion

        #region Daily Task

        /// <summary>
        /// The request carries no parameters.
        /// </summary>
        public void GetDailyTaskList(ApiEventScenarios scenarios = null)
        {
            var request = new ApiEvent(ApiEventTypes.GET_TASK_LIST_REQUEST);
            AddRequest(request, scenarios);
        }

        public void GetDailyTaskList(Action<DailyTaskData[]> success)
        {
            var scenarios = new ApiEventScenarios(true)
            {
                {
                    ApiEventTypes.GET_TASK_LIST_REQUEST,response =>
                    {
                        var p = new ApiEventParser(response);
                        // Each task record is id, bonus, target, current, received flag, then
                        // name. ParseArray is called with true as its second argument.
                        var dataArray = p.ParseArray<DailyTaskData>(m=>{
                            m.TaskId= p.Read<byte>();
                            m.BonusMoney= p.Read<int>();
                            m.TargetAmount= p.Read<int>();
                            m.CurrentAmount= p.Read<int>();
                            m.Received= p.Read<bool>();
                            m.Name= p.Read<string>();
                        },true);
                        success.Raise(dataArray);
                    }
                }
            };
            GetDailyTaskList(scenarios);
        }

        /// <summary>
        /// Sends the id of the task whose bonus is claimed.
        /// </summary>
        public void RequestDailyTaskBonus(byte taskId, ApiEventScenarios scenarios = null)
        {
            var request = new ApiEvent(ApiEventTypes.REQUEST_TASK_BONUS_REQUEST
                , 0
                , new object[] {
                    taskId
                }
            );
            AddRequest(request, scenarios);
        }

        /// <summary>
        /// The reply gives the claimed task id and bonus, optionally followed by the next task.
        /// </summary>
        public void RequestDailyTaskBonus(byte taskId, Action<DailyTaskBonusData> success)
        {
            var scenarios = new ApiEventScenarios(true)
            {
                {
                    ApiEventTypes.REQUEST_TASK_BONUS_REQUEST, response =>
                    {
                        var p = new ApiEventParser(response);
                        var data = p.Parse<DailyTaskBonusData>(m=>{
                            m.TaskId= p.Read<byte>();
                            m.BonusMoney= p.Read<int>();
                            // NextTask is read only if the reply has data left after the bonus. If
                            // none remains, NextTask keeps whatever value it had when Parse
                            // created the object.
                            if(p.HasMoreData){
                              m.NextTask = p.Parse<DailyTaskData>(t=>{
                                  t.TaskId= p.Read<byte>();
                                  t.BonusMoney= p.Read<int>();
                                  t.TargetAmount= p.Read<int>();
                                  t.CurrentAmount= p.Read<int>();
                                  t.Received= p.Read<bool>();
                                  t.Name= p.Read<string>();
                              });
                            }
                        });
                        success.Raise(data);
                    }
                }
            };
            RequestDailyTaskBonus(taskId, scenarios);
        }
        #endregion

        #region Assist

        /// <summary>
        /// The request carries no parameters.
        /// </summary>
        public void GetBonusPercent(ApiEventScenarios scenarios = null)
        {
            var request = new ApiEvent(ApiEventTypes.GET_BONUS_PERCENT_REQUEST);
            AddRequest(request, scenarios);
        }
        /// <summary>
        /// The reply is a single int passed to success; the scenarios object is built with false as
        /// its first argument.
        /// </summary>
        public void GetBonusPercent(Action<int> success)
        {
            var scenarios = new ApiEventScenarios(false)
            {
                {
                    ApiEventTypes.GET_BONUS_PERCENT_REQUEST, response =>
                    {
                        var p = new ApiEventParser(response);
                        var percent = p.Read<int>();
                        success.Raise(percent);
                    }
                }
            };
            GetBonusPercent(scenarios);
        }
        #endregion

        #region RateApp

        /// <summary>
        /// Sends the app id, then a nullable content provider id that still takes its slot when
        /// null.
        /// </summary>
        public void GetRateAppContent(string appId, int? cpId, ApiEventScenarios scenarios = null)
        {
            var request = new ApiEvent(ApiEventTypes.GET_RATE_APP_CONTENT_REQUEST
                , 0
                , new object[] {
                    appId
                    ,cpId
                }
            );
            AddRequest(request, scenarios);
        }

        /// <summary>
        /// The reply gives a rated flag, bonus, title and content.
        /// </summary>
        public void GetRateAppContent(string appId, int? cpId, Action<RateAppContent> success)
        {
            var scenarios = new ApiEventScenarios(false)
            {
                {
                    ApiEventTypes.GET_RATE_APP_CONTENT_RESULT, response =>
                    {
                        var p = new ApiEventParser(response);
                        var rateAppContent = p.Parse<RateAppContent>(m=>{
                            m.Rated= p.Read<bool>();
                            m.Bonus= p.Read<int>();
                            m.Title= p.Read<string>();
                            m.Content = p.Read<string>();
                        });
                        success.Raise(rateAppContent);
                    }
                }
            };
            GetRateAppContent(appId, cpId, scenarios);
        }

        #endregion

        /// <summary>
        /// Returns the first scenario whose Request compares equal with == to the given event, or
        /// null if none does. It takes no lock itself; DoWork calls it while holding lo.
        /// </summary>
        public ApiRequestScenarios GetScenario(ApiEvent request)
        {
            return Scenarios.FirstOrDefault(m => m.Request == request);
        }


        #endregion
    }
}
