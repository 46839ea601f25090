/*
 * Acts as the root MonoBehaviour that starts the app and hosts shared UI services. Overlays such
 * as the toast, loading screen, marquee, settings panel and sprite indexer are built from prefabs
 * into their own layer objects the first time their property is read. Awake subscribes to the
 * ScreenManager's scene-loading and scene-loaded events. Before each scene change these handlers
 * clear callouts, dialogs and settings and move the marquee. After it they set the sleep timeout
 * and refresh the bonus percent. Start then preloads screens and opens Login. Unpause inspects
 * queued network events to choose between forcing a login, reconnecting or resuming the current
 * scene.
 */
using Assets.Scripts.API;
using Assets.Scripts.Common;
using Assets.Scripts.Common.Extensions;
using Assets.Scripts.Forms;
using Assets.Scripts.Scenes.GameHall;
using Assets.Scripts.Scenes.InGameNew;
using Assets.Scripts.Scenes.Shared;
using Assets.Scripts.Scenes.Shared.Callouts;
using Assets.Scripts.Scenes.Shared.Layouts;
using Assets.Scripts.Scenes.Shared.Notifications;
using Assets.Scripts.Unity;
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Assets.Scripts.Scenes.Root {
    /// <summary>
    /// Singleton.
    /// </summary>
    public class RootScene : MonoBehaviour {
        /// <summary>
        /// Assigned in the constructor, so it points at the last RootScene constructed; IsReady
        /// only checks that it is non-null.
        /// </summary>
        public static RootScene Active;

        public ResourceManager resources;
        public ScreenManager screens;
        public Layers layers;

        /// <summary>
        /// Backing fields for the lazy properties below; each stays null until its property is
        /// first read, and code that only wants to close an overlay checks the field so it does not
        /// create one.
        /// </summary>
        Toast _toast;
        Assets.Scripts.Scenes.Shared.Loading _loading;
        MarqueeController _marquee;
        OutGameSettings _settings;
        SpriteIndexer _sprites;

        public Shared.GlobalResource resource;
        public PrefabCache cache;

        public static bool IsReady => Active != null;

        /// <summary>
        /// Holds only what callers register through AddDialogs and RemoveDialog; entries can
        /// already be closed, so the close helpers filter on IsClosed.
        /// </summary>
        List<uiDialog> dialogs = new List<uiDialog>();

        public RootScene() {
            Active = this;
        }

        /// <summary>
        /// The first read loads the toast prefab and instantiates it under the Notifications layer;
        /// later reads return that same instance.
        /// </summary>
        public Toast toast => _toast ?? (_toast = AcquireToast());

        Toast AcquireToast() {
            var prefab = ResourceManager.Active.Acquire<GameObject>("prefabs/callout-toast");
            return ExGameObject.Create<Toast>(layers.Notifications, prefab);
        }

        public Shared.Loading loading => _loading ?? (_loading = AcquireLoading());

        Shared.Loading AcquireLoading() {
            var prefab = ResourceManager.Active.Acquire<GameObject>("prefabs/loading");
            return ExGameObject.Create<Shared.Loading>(layers.Loading, prefab);
        }

        public MarqueeController marquee => _marquee ?? (_marquee = AcquireMarquee());

        MarqueeController AcquireMarquee() {
            var prefab = ResourceManager.Active.Acquire<GameObject>("prefabs/marquee-notice");
            return ExGameObject.Create<MarqueeController>(layers.Marquee, prefab);
        }

        public OutGameSettings settings => _settings ?? (_settings = AcquireSettings());

        OutGameSettings AcquireSettings() {
            var prefab = ResourceManager.Active.Acquire<GameObject>("prefabs/outgame-settings");
            var settings = ExGameObject.Create<OutGameSettings>(layers.Settings, prefab);
            // Anchors the new settings panel to the right edge with zero offset.
            settings.GetComponent<RectTransform>().FromRight(0f);
            return settings;
        }

        public SpriteIndexer sprites => _sprites ?? (_sprites = AcquireSprites());

        SpriteIndexer AcquireSprites() {
            var prefab = ResourceManager.Active.Acquire<GameObject>("prefabs/sprites");
            return ExGameObject.Create<SpriteIndexer>(layers.Sprites, prefab);
        }

        void Awake() {
            // Runs before the new scene is shown, so callouts, the settings panel and every child
            // of both dialog layers are removed rather than carried into the next scene.
            screens.SceneLoading += (SceneBase prev, SceneBase scene) => {
                // Clean callouts
                ClearCallouts();

                // Clean outgame settings
                if (_settings != null) {
                    // Closed only if it was ever created, since reading the settings property here
                    // would instantiate it.
                    _settings.Close();
                }

                // Clean dialogs
                ExGameObject.Clear(layers.Dialogs);
                ExGameObject.Clear(layers.CommonDialogs);

                // Stop marquee if necessary
                MarqueeChangeScene(scene.SceneId);
            };
            screens.SceneLoaded += scene => {
                // Keep screen for in-game to not sleep
                if (scene.SceneId == SceneIds.InGame) {
                    // The screen is kept awake only in the InGame scene; every other scene
                    // restores the system sleep setting.
                    Screen.sleepTimeout = SleepTimeout.NeverSleep;
                } else {
                    Screen.sleepTimeout = SleepTimeout.SystemSetting;
                }

                // Wallet
                if (scene.SceneId != SceneIds.Login && Globals.App.User != null) {
                    Globals.App.User.AcquireBonusPercent(percent => {
                        Globals.App.User.UpdateBonusPercent(percent);
                    });
                }
            };

            // Assigned in Awake because Start and Callout read Globals.Resource afterwards.
            Globals.Resource = resource.resource;

            // The threaded log handler is attached only when debug is enabled in settings, and
            // OnApplicationQuit detaches it again.
            EnableDebug();

            Globals.Audio.PlayMainTheme();
        }

        public void EnableDebug() {
            if (Globals.Settings.DebugEnabled) {
                Application.logMessageReceivedThreaded += GlobalLog;
            }
        }

        void Start() {
            // Depends on Globals.Resource having been assigned in Awake; screens are preloaded
            // before the first scene, Login, is loaded.
            Globals.Resource.UpdateItems();
            Globals.Resource.UpdateTrophies();

            screens.Preload();
            screens.LoadScene(SceneIds.Login);
        }

        void Update() {
            // Pumps the outgoing network event queue once per frame.
            Globals.Net.OutEvents.Update();
        }

        /// <summary>
        /// Reloads server settings in a coroutine. Whether it succeeds or fails, it ends by running
        /// callback, raising the server-settings-ready event and closing the progress dialog if one
        /// was shown.
        /// </summary>
        public void UpdateServerSettings(Action callback = null) {
            uiDialog dlg = null;
            // When CompareVersion returns a positive value for the running version against the
            // stored AppVersion, the cached settings URLs are dropped and a dialog stays up until
            // loading finishes.
            if (Versions.CompareVersion(Application.version, Globals.Settings.AppVersion) > 0) {
                Globals.Settings.SettingsUrls = null;
                dlg = CommonDialogs.UpdateServerSettings();
            }

            var s = Globals.Settings.Server;
            StartCoroutine(s.LoadSettings(
                success: () => {
                    Globals.Resource.UpdateItems();
                    Globals.Resource.UpdateTrophies();

                    // At most one message is shown per load, in priority order: inform text, then
                    // forced update, then suggested update.
                    if (!string.IsNullOrEmpty(s.InformText)) {
                        CommonDialogs.Alert(s.InformText);
                    } else if (s.ShouldForceUpdate) {
                        // Forced update shows an alert whose close action opens the update URL;
                        // the suggested update below asks for confirmation first.
                        CommonDialogs.Alert(string.Format(
                            "Phiên bản {0} hiện tại đã không còn được hỗ trợ. Vui lòng cập nhật phiên bản mới nhất {1}.",
                            Globals.APP_VERSION, s.MinVersion), "Thông báo",
                            () => Utilities.OpenWebUrl(s.AppUpdateUrl));
                    } else if (s.ShouldSuggestUpdate) {
                        CommonDialogs.Confirm(
                            string.Format("Chúng tôi đã ra mắt phiên bản mới {0} với nhiều cải tiến thú vị. Bạn có muốn cập nhật ngay không?", s.Version),
                            "Cập nhật",
                            () => Utilities.OpenWebUrl(s.AppUpdateUrl));
                    }

                    // The caller's callback runs before the global ready event and before the
                    // progress dialog closes.
                    callback.Raise();
                    Globals.Events.RaiseServerSettingsReady();
                    if (dlg != null) {
                        dlg.Close(false);
                    }
                },
                failure: () => {
                    // Failure takes the same completion path but refreshes no items and shows no
                    // message.
                    callback.Raise();
                    Globals.Events.RaiseServerSettingsReady();
                    if (dlg != null) {
                        dlg.Close(false);
                    }
                }));
        }

        void OnApplicationQuit() {
            // Marks the app closed and saves settings before stopping the network, then detaches
            // the log handler added by EnableDebug.
            Globals.App.IsClosed = true;
            Globals.Settings.Save();
            Globals.Net.StopNetwork(true);
            Application.logMessageReceivedThreaded -= GlobalLog;
        }

        void OnApplicationPause(bool isPaused) {
            if (isPaused) {
                Pause();
            } else {
                Unpause();
            }
        }

        /// <summary>
        /// Scans the incoming event queue without clearing it; true if any DISCONNECT or
        /// SESSION_TERMINATED event is queued.
        /// </summary>
        bool GotDisconnected() {
            return Globals.Net.In.GetEvents().Any(m => m.Type == ApiEventTypes.DISCONNECT || 
                m.Type == ApiEventTypes.SESSION_TERMINATED);
        }

        /// <summary>
        /// True if any queued event is a timeout leave, a kick push or a table-leave success.
        /// </summary>
        bool GotKicked() {
            var leaveTableEvents = new[] { ApiEventTypes.TIME_OUT_LEAVE, ApiEventTypes.KICK_PLAYER_PUSH, ApiEventTypes.TABLE_LEAVE_SUCCESS };
            return Globals.Net.In.GetEvents().Any(m => leaveTableEvents.Contains(m.Type));
        }

        /// <summary>
        /// Order matters: this returns true only when a FRIEND_SEARCH_BY_USERNAME event comes after
        /// a PREPARE_NEW_GAME event in the queue. For example, [PREPARE_NEW_GAME,
        /// FRIEND_SEARCH_BY_USERNAME] gives true, while the reverse order gives false.
        /// </summary>
        bool IsNewGameInProgress() {
            var prepareNewGame = false;
            var events = Globals.Net.In.GetEvents();
            foreach (var e in events) {
                switch (e.Type) {
                    case ApiEventTypes.PREPARE_NEW_GAME:
                        prepareNewGame = true;
                        break;
                    case ApiEventTypes.FRIEND_SEARCH_BY_USERNAME:
                        if (prepareNewGame) {
                            return true;
                        }
                        break;
                }
            }
            return false;
        }

        /// <summary>
        /// Errors and exceptions keep their stack trace on a new line, while other log types record
        /// only the type and message; as a logMessageReceivedThreaded handler it may run off the
        /// main thread.
        /// </summary>
        void GlobalLog(string log, string stack, LogType type) {
            if (type == LogType.Error || type == LogType.Exception) {
                Globals.Debug.AddLog(string.Format("({0}) {1}\r\n{2}", type, log, stack));
            } else {
                Globals.Debug.AddLog(string.Format("({0}) {1}", type, log));
            }
        }

        /// <summary>
        /// Close all opening dialogs
        /// </summary>
        public void CloseAllDialogs() {
            // ToList takes a snapshot, so the loop does not enumerate the live list while dialogs
            // are being closed.
            var opens = dialogs.Where(m => m != null && !m.IsClosed).ToList();
            foreach (var dlg in opens) {
                dlg.ForceClose(force: true);
            }
        }

        /// <summary>
        /// Closes all open dialogs of type T
        /// </summary>
        public void CloseDialog<T>() where T:uiDialog {
            // Works like CloseAllDialogs, but only for dialogs whose runtime type is T or derives
            // from it.
            var opens = dialogs.OfType<T>().Where(m => m != null && !m.IsClosed).ToList();
            foreach (var dlg in opens) {
                dlg.ForceClose(force: true);
            }
        }

        /// <summary>
        /// Outgoing events are idled before leaving and restarted only once the Login scene is
        /// reached; a null or empty message shows no alert.
        /// </summary>
        public void Reset(string message) {
            Globals.Net.OutEvents.Idle();
            screens.GoBack(SceneIds.Login, callback: () => {
                Globals.Net.OutEvents.Restart();
                if (!string.IsNullOrEmpty(message)) {
                    CommonDialogs.Alert(message);
                }
            });
        }

        /// <summary>
        /// Convenience overload that packs its arguments into a CalloutOptions.
        /// </summary>
        public void Callout(Component target, string message, CalloutAlignments alignment, float maxWidth, float duration, Padding padding, CalloutTypes type) {
            Callout(new CalloutOptions() {
                Type = type,
                Target = target,
                Message = message,
                Alignment = alignment,
                MaxWidth = maxWidth,
                Duration = duration,
                Padding = padding
            });
        }

        public void Callout(CalloutOptions options) {
            // Closes any callout already pointing at the same target before the new one is
            // created.
            ClearCallouts(options.Target);
            var prefab = Globals.Resource.GetCallout(options.Type);
            var comp = ExGameObject.Create<Callout>(layers.Notifications, prefab, active: true);
            comp.Show(options);
        }

        /// <summary>
        /// With no arguments every callout under Notifications is closed; otherwise only those
        /// whose options.Target is in targets, and callouts with null options are then skipped.
        /// Inactive callouts are not found, because GetComponentsInChildren skips inactive objects
        /// by default.
        /// </summary>
        public void ClearCallouts(params Component[] targets) {
            var comps = layers.Notifications.GetComponentsInChildren<Callout>();
            foreach (var comp in comps) {
                if (targets.Length == 0 || (comp.options != null && targets.Contains(comp.options.Target))) {
                    comp.Close();
                }
            }
        }

        /// <summary>
        /// Each listed scene resumes the marquee with its own numeric argument, Login clears it,
        /// and any other scene pauses it.
        /// </summary>
        void MarqueeChangeScene(SceneIds scene) {
            switch (scene) {
                case SceneIds.MainHall:
                    marquee.Resume(903);
                    break;
                case SceneIds.TopPlayers:
                    marquee.Resume(955);
                    break;
                case SceneIds.Profile:
                case SceneIds.Shop:
                case SceneIds.Rewards:
                case SceneIds.DailyQuests:
                    marquee.Resume(970);
                    break;
                case SceneIds.GameHall:
                    marquee.Resume(938);
                    break;
                case SceneIds.InGame:
                    marquee.Resume(937);
                    break;
                case SceneIds.Login:
                    marquee.Clear();
                    break;
                default:
                    marquee.Pause();
                    break;
            }
        }

        /// <summary>
        /// Scenes in this list pass an extra true flag to ShowInform, while other scenes use the
        /// two-argument form; loop defaults to 3.
        /// </summary>
        public void Marquee(string msg, int loop = 3) {
            switch (screens.CurrentSceneId) {
                case SceneIds.MainHall:
                case SceneIds.GameHall:
                case SceneIds.InGame:
                case SceneIds.Profile:
                case SceneIds.Shop:
                case SceneIds.TopPlayers:
                case SceneIds.Rewards:
                case SceneIds.DailyQuests:
                    marquee.ShowInform(msg, loop, true);
                    break;
                default:
                    marquee.ShowInform(msg, loop);
                    break;
            }
        }

        /// <summary>
        /// Only records the paused state; the network is left as it is.
        /// </summary>
        public void Pause() {
            Globals.Debug.Log("PAUSED");
            Globals.App.IsPaused = true;
        }

        public void Unpause() {
            Globals.Debug.Log("UNPAUSED");
            Globals.App.IsPaused = false;

            // If the incoming connection is down, a queued disconnect or session-terminated event
            // forces a login; otherwise a reconnect is tried.
            if (!Globals.Net.In.IsAlive) {
                if (GotDisconnected()) {
                    UI.ForceLogin(string.Empty);
                } else {
                    Globals.Net.OutEvents.Reconnect();
                }
            } else {
                // With the connection alive, only GameHall and InGame react; other scenes do
                // nothing on resume.
                switch (ScreenManager.Active.CurrentSceneId) {
                    case SceneIds.GameHall:
                        // Queued events are discarded before the hall resumes.
                        Globals.Net.In.ClearEvents();
                        ScreenManager.Active.GetCurrentScene<GameHallNewScene>().Resume(false);
                        break;
                    case SceneIds.InGame:
                        var scene = ScreenManager.Active.GetCurrentScene<GameScene>();
                        // The kick check wins over the new-game check; if neither applies, the
                        // queue is left intact and the scene is not resumed here.
                        if (GotKicked()) {
                            Globals.Net.In.ClearEvents();
                            scene.GoBackToGameHallScene(string.Empty);
                        } else if (IsNewGameInProgress()) {
                            Globals.Net.In.ClearEvents();
                            scene.Resume();
                        }
                        break;
                }
            }
            
        }

        /// <summary>
        /// Callers register each dialog here so the close helpers can find it; adding the same
        /// dialog twice stores it twice.
        /// </summary>
        public void AddDialogs(uiDialog dlg) {
            dialogs.Add(dlg);
        }

        public void RemoveDialog(uiDialog dlg) {
            dialogs.Remove(dlg);
        }

        public bool CloseLastDialog(bool force = true) {
            // Picks the most recently added dialog that is still open and returns true only if one
            // was found and closed.
            var last = dialogs.Where(m => !m.IsClosed).LastOrDefault();
            if (last != null) {
                if (force) {
                    last.ForceClose(force: true);
                } else {
                    last.Close(false);
                }
                return true;
            }
            return false;
        }

        public void FinishLoading() {
            // Uses the backing field, so a loading overlay that was never created is not created
            // just to stop it.
            if (_loading != null) {
                _loading.Stop();
            }
        }
    }

    /// <summary>
    /// Serializable so Unity can store a scene id paired with its prefab.
    /// </summary>
    [Serializable]
    public class ScenePrefab {
        public SceneIds ID;
        public GameObject prefabScene;
    }

    /// <summary>
    /// Pairs a target scene id with an untyped parameter object.
    /// </summary>
    public class SceneParameters {
        public SceneIds ID;
        public object Parameters;
    }

    /// <summary>
    /// Parent objects for each UI layer; RootScene instantiates each overlay, callout and dialog
    /// under, or clears, a specific one of these.
    /// </summary>
    [Serializable]
    public class Layers {
        public GameObject Background;
        public GameObject Scenes;
        public GameObject Settings;
        public GameObject Marquee;
        public GameObject Dialogs;
        public GameObject Loading;
        public GameObject CommonDialogs;
        public GameObject Notifications;
        public GameObject Sprites;
    }
}
