/*
 * Gathers the app-wide services of the game client behind one static class, each created on first
 * use. Settings flow from `ServerSettingManager.LoadSettings`, which downloads a JSON object from
 * a list of URLs. Each known key is converted to its proper type and written through
 * `SettingsManager`, which keeps an in-memory cache in front of `PlayerPrefs`. Typed properties
 * read the values back, with built-in defaults. `NetworkManager` reads the server address from
 * those settings when it connects. `ApplicationManager.UserInfo` and the settings loader report
 * changes through `GlobalEvents`. `GameResource`, `AudioManager`, `Convert` and `Formats` supply
 * asset lookups, sound playback, value conversion and Vietnamese display text to the rest of the
 * program.
 */
using Facebook.MiniJSON;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Security.Cryptography;
using UnityEngine;
using Assets.Scripts.Common.Extensions;

using Enums = Assets.Scripts.API.Enums;
using Forms = Assets.Scripts.API.ClientForms;
using Logics = Assets.Scripts.API.Logics;
using JSON = Assets.Scripts.Common.JSON;
using Versions = Assets.Scripts.Common.Versions;

using API = Assets.Scripts.API;
using EventProcessors = Assets.Scripts.Scenes.Shared.EventProcessors;
using Callouts = Assets.Scripts.Scenes.Shared.Callouts;
using Scenes = Assets.Scripts.Scenes;
using SceneIds = Assets.Scripts.Scenes.Shared.SceneIds;

namespace Assets.Scripts
{
    /// <summary>
    /// Static container; the nested managers reach each other through the lazy static properties
    /// below rather than through references they hold.
    /// </summary>
    public class Globals
    {
        /// <summary>
        /// Reference canvas size in units, 640 wide and 1136 high.
        /// </summary>
        public const float CANVAS_WIDTH = 640;
        public const float CANVAS_HEIGHT = 1136;
        /// <summary>
        /// Read once, when the type is initialised. `ShouldForceUpdate` and `ShouldSuggestUpdate`
        /// compare against it, and it is sent as the version query parameter when settings are
        /// fetched.
        /// </summary>
        public static string APP_VERSION = Application.version;
        /// <summary>
        /// One shared generator, so callers do not each seed a new `Random` from the clock.
        /// </summary>
        public static System.Random RND = new System.Random();
        /// <summary>
        /// Vietnamese culture used by `Formats`; it groups thousands with a period and uses a comma
        /// for decimals, so `{0:n0}` of 1234567 gives 1.234.567.
        /// </summary>
        public static System.Globalization.CultureInfo VN = new System.Globalization.CultureInfo("vi-vn");
        /// <summary>
        /// Created eagerly. Only `colors` has a default; the other serialized fields of
        /// `GameResource` hold whatever is assigned to them from outside.
        /// </summary>
        public static GameResource Resource = new GameResource();
        
        /// <summary>
        /// Backing fields for the lazy properties below; each stays null until its property is
        /// first read.
        /// </summary>
        private static NetworkManager net;
        private static ApplicationManager app;
        private static DebugMode debug;
        private static SettingsManager settings;
        private static AudioManager audio;
        private static DeviceManager device;
        private static GlobalEvents events;
        private static SimulatorManager simulator;
        private static CacheManager cache;

        /// <summary>
        /// Each of these properties builds its manager on first read with `??`, then returns the
        /// same instance on every later read.
        /// </summary>
        public static SimulatorManager Simulator { get { return simulator ?? (simulator = new SimulatorManager()); } }
        public static CacheManager Cache { get { return cache ?? (cache = new CacheManager()); } }
        public static GlobalEvents Events { get { return events ?? (events = new GlobalEvents()); } }
        public static NetworkManager Net { get { return net ?? (net = new NetworkManager()); } }
        public static ApplicationManager App { get { return app ?? (app = new ApplicationManager()); } }
        public static DebugMode Debug { get { return debug ?? (debug = new DebugMode()); } }
        public static SettingsManager Settings { get { return settings ?? (settings = new SettingsManager()); } }
        public static AudioManager Audio { get { return audio ?? (audio = new AudioManager()); } }
        public static DeviceManager Device { get { return device ?? (device = new DeviceManager()); } }

        /// <summary>
        /// Holds two public values, a no-network switch and a packet-loss figure, reached through
        /// `Globals.Simulator`; it has no behaviour of its own.
        /// </summary>
        public class SimulatorManager
        {
            public bool NoNetwork;
            public float PacketLoss;
        }

        /// <summary>
        /// Two caches. Downloaded bytes go to disk under `persistentDataPath/cache`, each file
        /// named by the MD5 hex of its URL. Sprites go into an in-memory dictionary keyed by the
        /// lower-cased URL, which lasts only for the running process.
        /// </summary>
        public class CacheManager
        {
            /// <summary>
            /// `GetSprite` and `UpdateSpriteCache` both lower-case the key, so sprite lookups
            /// ignore case. `Clear` does not empty this dictionary.
            /// </summary>
            private Dictionary<string, Sprite> spriteCache = new Dictionary<string, Sprite>();

            public string CacheFolder
            {
                // Built again on each read from `Application.persistentDataPath`; nothing here
                // stores it.
                get { return System.IO.Path.Combine(Application.persistentDataPath, "cache"); }
            }

            /// <summary>
            /// Reads only from disk and never starts a download. It returns the whole file, or null
            /// when that URL has never been cached.
            /// </summary>
            public byte[] FromCache(string url)
            {
                // The name is 32 upper-case hex characters (16 MD5 bytes, two characters each), so
                // any URL becomes a flat file name with no slashes or query characters.
                var hashString = GetHashString(url);
                var cachedfilename = System.IO.Path.Combine(CacheFolder, hashString);

                if (System.IO.File.Exists(cachedfilename))
                {
                    return System.IO.File.ReadAllBytes(cachedfilename);
                }

                return null;
            }

            public WWW FromUrl(string url)
            {
                var hashString = GetHashString(url);
                var cachedfilename = System.IO.Path.Combine(CacheFolder, hashString);

                if (System.IO.File.Exists(cachedfilename))
                {
                    return new WWW(GetCacheUrl(cachedfilename));
                }
                else
                {
                    return new WWW(url);
                }
            }

            /// <summary>
            /// Writes only when no file exists for the URL or when `overwrite` is true, so a first
            /// cached copy is kept unless the caller asks otherwise.
            /// </summary>
            public void UpdateCache(string url, byte[] data, bool overwrite = false)
            {
                var hashString = GetHashString(url);
                var cachedfilename = System.IO.Path.Combine(CacheFolder, hashString);

                if (!System.IO.File.Exists(cachedfilename) || overwrite)
                {
                    // The parent is the cache folder itself, which `Clear` deletes whole, so it is
                    // created again before the write.
                    var parent = System.IO.Path.GetDirectoryName(cachedfilename);
                    if (!System.IO.Directory.Exists(parent))
                    {
                        System.IO.Directory.CreateDirectory(parent);
                    }

                    System.IO.File.WriteAllBytes(cachedfilename, data);
                }
            }

            public Sprite GetSprite(string url)
            {
                // A null url throws here. Lower-casing matches the key form that
                // `UpdateSpriteCache` stores.
                url = url.ToLower();
                // Returns null on a miss, so callers can tell "not cached" apart from a stored
                // sprite.
                return spriteCache.ContainsKey(url) ? spriteCache[url] : null;
            }

            public void UpdateSpriteCache(string url, Sprite sprite)
            {
                spriteCache[url.ToLower()] = sprite;
            }

            private string GetCacheUrl(string filename)
            {
                return string.Format("file:///{0}", filename.Replace("\\", "/"));
            }

            /// <summary>
            /// MD5 of the UTF-8 bytes of the input. Here it serves only to derive file names.
            /// </summary>
            public static byte[] GetHash(string inputString)
            {
                MD5 md5 = MD5.Create(); 
                return md5.ComputeHash(Encoding.UTF8.GetBytes(inputString));
            }

            /// <summary>
            /// Each byte becomes two upper-case hex digits; for example byte 0x0A appends "0A" and
            /// 0xFF appends "FF".
            /// </summary>
            public static string GetHashString(string inputString)
            {
                StringBuilder sb = new StringBuilder(); 
                foreach (byte b in GetHash(inputString)) 
                    sb.Append(b.ToString("X2"));
    
                return sb.ToString(); 
            }

            /// <summary>
            /// Deletes the whole cache folder and everything in it. The next `UpdateCache` creates
            /// the folder again.
            /// </summary>
            public void Clear()
            {
                var folder = CacheFolder;
                if (System.IO.Directory.Exists(folder))
                {
                    System.IO.Directory.Delete(folder, true);
                }
            }
        }

        /// <summary>
        /// Central place to subscribe to app-wide changes. Each `Raise` method forwards its
        /// argument to the matching event through the `Raise` extension from `Common.Extensions`.
        /// </summary>
        public class GlobalEvents
        {
            /// <summary>
            /// Raised by `ServerSettingManager.LoadSettings` after a download has been parsed and
            /// saved, and before that method's own success callback.
            /// </summary>
            public event Action ServerSettingsReady;

            public void RaiseServerSettingsReady()
            {
                ServerSettingsReady.Raise();
            }

            public event Action<string> PlayerNameChanged;

            public void RaisePlayerNameChanged(string playerName)
            {
                PlayerNameChanged.Raise(playerName);
            }

            /// <summary>
            /// Raised by `UserInfo.UpdateBonusPercent` each time a value is stored, whether or not
            /// it changed.
            /// </summary>
            public event Action<int> BonusPercentChanged;

            public void RaiseBonusPercentChanged(int percent)
            {
                BonusPercentChanged.Raise(percent);
            }

            /// <summary>
            /// Raised by `ApplicationManager.Login` and by `UserInfo.Coins` when the amount
            /// actually changes.
            /// </summary>
            public event Action<int> MoneyChanged;

            public void RaiseMoneyChanged(int value)
            {
                MoneyChanged.Raise(value);
            }

            /// <summary>
            /// Raised by `Login` and by `UserInfo.AvatarId` when the id actually changes.
            /// </summary>
            public event Action<byte> AvatarChanged;

            public void RaiseAvatarChanged(byte avatarId)
            {
                AvatarChanged.Raise(avatarId);
            }

            /// <summary>
            /// `EloCoTuongChanged` and `EloCoUpChanged` carry the per-game ratings; `UserInfo`
            /// raises each one only when its value changes.
            /// </summary>
            public event Action<int> EloCoTuongChanged;

            public void RaiseEloCoTuongChanged(int value)
            {
                EloCoTuongChanged.Raise(value);
            }

            public event Action<int> EloCoUpChanged;

            public void RaiseEloCoUpChanged(int value)
            {
                EloCoUpChanged.Raise(value);
            }
        }

        /// <summary>
        /// Lookup tables for avatars, wands and trophies, plus path-based loaders for dialogs,
        /// callouts and sounds. Loaders go through `ResourceManager.Active.Acquire` each time they
        /// are called, so nothing is cached in this class.
        /// </summary>
        [Serializable]
        public class GameResource
        {
            public CommonColors colors = new CommonColors();
            public Dialogs dialogs;
            /// <summary>
            /// The order of `avatars` and `wands` matters. `ShoppingLookupItem.value` uses an
            /// item's position in these lists as its index into the root scene's sprite arrays.
            /// </summary>
            public List<ShoppingLookupItem> avatars;
            public List<ShoppingLookupItem> wands;
            public KnownItems knownItems;
            public List<TrophyLookupItem> trophies;
            public SoundSet sounds;

            /// <summary>
            /// Maps each callout type to a prefab path. Any other value returns null.
            /// </summary>
            public GameObject GetCallout(Callouts.CalloutTypes type)
            {
                switch (type)
                {
                    case Callouts.CalloutTypes.Small: return Scenes.Root.ResourceManager.Active.Acquire<GameObject>("prefabs/callout-small");
                    case Callouts.CalloutTypes.Large: return Scenes.Root.ResourceManager.Active.Acquire<GameObject>("prefabs/callout-large");
                    case Callouts.CalloutTypes.TMPSmall: return Scenes.Root.ResourceManager.Active.Acquire<GameObject>("prefabs/callout-tmp-small");
                    case Callouts.CalloutTypes.TMPLarge: return Scenes.Root.ResourceManager.Active.Acquire<GameObject>("prefabs/callout-tmp-large");
                    default: return null;
                }
            }

            /// <summary>
            /// An unknown id falls back to `knownItems.DEFAULT_AVATAR`; for example id 200, not in
            /// the list, resolves to avatar 2. The default id must be present in `avatars`, because
            /// the fallback calls this method again with that id.
            /// </summary>
            public ShoppingLookupItem GetAvatar(byte id)
            {
                var avatar = avatars.FirstOrDefault(m => m.id == id);
                return avatar ?? GetAvatar(knownItems.DEFAULT_AVATAR);
            }

            /// <summary>
            /// Free means a price of exactly 0. With the default item data that is ids 2, 3 and 4;
            /// ids 0 and 1 have price -1 and are left out.
            /// </summary>
            public ShoppingLookupItem[] GetFreeAvatars()
            {
                return avatars.Where(m => m.price == 0).ToArray();
            }

            public Sprite GetAvatarImage(byte id)
            {
                // Relies on `GetAvatar`'s fallback for a non-null item; the sprite itself can
                // still be null if the item is in neither list.
                return GetAvatar(id).value;
            }

            public ShoppingLookupItem GetWand(byte id)
            {
                // Unlike `GetAvatar`, this has no fallback and returns null for an unknown id.
                return wands.FirstOrDefault(m => m.id == id);
            }

            public Sprite GetWandImage(byte id)
            {
                var wand = GetWand(id);
                return wand != null ? wand.value : null;
            }

            public TrophyLookupItem GetTrophy(Logics.AchievementLogics.TrophyTypes id)
            {
                return trophies.FirstOrDefault(m => m.id == id);
            }

            /// <summary>
            /// `id` is a level index into the trophy's sprite array, so a level beyond that array
            /// throws. An unknown trophy type returns null.
            /// </summary>
            public Sprite GetTrophyImage(Logics.AchievementLogics.TrophyTypes type, byte id)
            {
                var trophy = trophies.FirstOrDefault(m => m.id == type);
                return trophy == null ? null : trophy.GetLevelImage(id);
            }

            /// <summary>
            /// Loads the clip at `musics/main-theme` through the active resource manager.
            /// </summary>
            public AudioClip GetMusic(string name)
            {
                return Scenes.Root.ResourceManager.Active.Acquire<AudioClip>("musics/main-theme");
            }

            /// <summary>
            /// Copies server-provided names and descriptions onto the serialized trophy entries. It
            /// matches by casting the enum to byte and comparing with `info.Id`. Infos with no
            /// matching entry are ignored, so it should run after settings have loaded for the
            /// server text to show.
            /// </summary>
            public void UpdateTrophies()
            {
                foreach (var info in Globals.Settings.TrophiesInfo)
                {
                    var item = trophies.FirstOrDefault(r => (byte)r.id == info.Id);
                    if (item != null)
                    {
                        item.name = info.Name;
                        item.description = info.Description;
                    }
                }
            }

            /// <summary>
            /// Copies names, prices and durations from `Settings.ItemsInfo` onto the lookup items.
            /// `avatars` is searched before `wands`, so if an id appears in both lists only the
            /// avatar entry is updated.
            /// </summary>
            public void UpdateItems()
            {
                foreach (var info in Globals.Settings.ItemsInfo)
                {
                    var item = avatars.FirstOrDefault(r => r.id == info.Id) ?? wands.FirstOrDefault(r => r.id == info.Id);
                    if (item != null)
                    {
                        item.name = info.Name;
                        item.description = info.Description;
                        item.price = info.Price;
                        // `Days` becomes `duration` unchanged; the default data uses -1 for the
                        // items with no time limit.
                        item.duration = info.Days;
                    }
                }
            }

            /// <summary>
            /// Each property builds the path `dialogs/&lt;name&gt;` and loads it on every read.
            /// Holding the returned object avoids repeated `Acquire` calls.
            /// </summary>
            [Serializable]
            public class Dialogs
            {
                public GameObject Get(string name)
                {
                    return Scenes.Root.ResourceManager.Active.Acquire<GameObject>(string.Format("{0}/{1}", "dialogs", name));
                }

                public RuntimeAnimatorController animatorController;

                public GameObject prefabAlert { get { return Get("dialog-alert"); } }
                public GameObject prefabConfirm { get { return Get("dialog-confirm"); } }
                public GameObject prefabConfirmRemember { get { return Get("dialog-confirm-remember"); } }
                public GameObject prefabProgress { get { return Get("dialog-progress"); } }
                public GameObject prefabNoNetwork { get { return Get("dialog-no-connection"); } }
                public GameObject prefabDebug { get { return Get("dialog-debug"); } }
                public GameObject prefabUpdateServerSettings { get { return Get("dialog-update-server-settings"); } }
                public GameObject prefabLackMoney { get { return Get("dialog-lack-money"); } }
                public GameObject prefabLackWand { get { return Get("dialog-lack-wand"); } }
                public GameObject prefabAddMoney { get { return Get("dialog-payment"); } }
                public GameObject prefabAddMoneyPreview { get { return Get("dialog-payment-preview"); } }
                public GameObject prefabProfile { get { return Get("dialog-profile-update"); } }
                public GameObject prefabSendMail { get { return Get("dialog-mail-composer"); } }
                public GameObject prefabItemDetail { get { return Get("dialog-item-detail"); } }
                public GameObject prefabForgetPassword { get { return Get("dialog-forget-password"); } }
                public GameObject prefabPersonalProfile { get { return Get("dialog-personal-profile"); } }
            }

            /// <summary>
            /// Plain id/value pair; the serializable subclasses below close its type arguments.
            /// </summary>
            [Serializable]
            public class LookupItem<T, U>
            {
                public T id;
                public U value;
            }

            [Serializable]
            public class CalloutItem : LookupItem<Callouts.CalloutTypes, GameObject>
            {
            }

            [Serializable]
            public class AudioLookupItem : LookupItem<string, AudioClip>
            {
            }

            /// <summary>
            /// `name` and `description` start from serialized data and are replaced by
            /// `UpdateTrophies`.
            /// </summary>
            [Serializable]
            public class TrophyLookupItem
            {
                public Logics.AchievementLogics.TrophyTypes id;
                public string name;
                public string description;

                /// <summary>
                /// The trophy type selects a sprite array on the active root scene, and `level`
                /// indexes into it. Other types return null.
                /// </summary>
                public Sprite GetLevelImage(byte level)
                {
                    switch (id)
                    {
                        case Logics.AchievementLogics.TrophyTypes.BigWin: return Scenes.Root.RootScene.Active.sprites.bigWinTrophies[level];
                        case Logics.AchievementLogics.TrophyTypes.FastWin: return Scenes.Root.RootScene.Active.sprites.fastWinTrophies[level];
                        case Logics.AchievementLogics.TrophyTypes.ToughWin: return Scenes.Root.RootScene.Active.sprites.toughWinTrophies[level];
                        default: return null;
                    }
                }
            }

            /// <summary>
            /// Shared by avatars and wands. `price` and `duration` are overwritten by
            /// `GameResource.UpdateItems` from settings data.
            /// </summary>
            [Serializable]
            public class ShoppingLookupItem
            {
                public byte id;
                public string name;
                public string description;
                public int price;
                public int duration;


                /// <summary>
                /// Computed on every read by a linear search. The class does not override `Equals`,
                /// so `IndexOf` matches this exact instance. For example, the third entry of
                /// `avatars` returns `sprites.avatars[2]`.
                /// </summary>
                public Sprite value
                {
                    get
                    {
                        var index = Globals.Resource.avatars.IndexOf(this);
                        if (index >= 0)
                        {
                            return Scenes.Root.RootScene.Active.sprites.avatars[index];
                        }

                        // Wands are searched only when the item is not an avatar. An item in
                        // neither list gives null.
                        index = Globals.Resource.wands.IndexOf(this);
                        if (index >= 0)
                        {
                            return Scenes.Root.RootScene.Active.sprites.wands[index];
                        }

                        return null;
                    }
                }
            }

            [Serializable]
            public class SpriteLookupItem : LookupItem<byte, Sprite>
            {
            }

            /// <summary>
            /// Serialized so the values can be changed on the asset. The defaults match wand ids 9,
            /// 10 and 11 and avatar id 2 in `SettingsManager.GetDefaultItemsInfo`.
            /// </summary>
            [Serializable]
            public class KnownItems
            {
                public byte PREVENT_KICK_WAND = 9;
                public byte FORBID_OBSERVER_CHAT_WAND = 10;
                public byte ALLOW_OBSERVER_CHAT_WAND = 11;
                public byte DEFAULT_AVATAR = 2;
            }

            /// <summary>
            /// Channels are written as 0 to 255 and divided by 255 into Unity's 0 to 1 range; for
            /// example 229/255f is about 0.898. `Formats.RichText` substitutes these colours into
            /// markup.
            /// </summary>
            [Serializable]
            public class CommonColors
            {
                public Color highlightText = new Color(255 / 255f, 229 / 255f, 76 / 255f, 1);
                public Color normalText = new Color(202 / 255f, 171 / 255f, 151 / 255f, 1);
                public Color disabledText = new Color(151 / 255f, 151 / 255f, 151 / 255f, 1);
            }

            /// <summary>
            /// Each property loads `sounds/&lt;name&gt;` on every read. `check` and `checkmate`
            /// share one clip, `click` and `pieceClick` share another, and `slide` returns null,
            /// which `AudioManager.Play` skips.
            /// </summary>
            [Serializable]
            public class SoundSet
            {
                private AudioClip Get(string name)
                {
                    return Scenes.Root.ResourceManager.Active.Acquire<AudioClip>(string.Format("{0}/{1}", "sounds", name));
                }

                public AudioClip gameJoin { get { return Get("game-join"); } }
                public AudioClip gameStart { get { return Get("game-start"); } }
                public AudioClip gameWin { get { return Get("game-win"); } }
                public AudioClip gameDraw { get { return Get("game-draw"); } }
                public AudioClip gameLose { get { return Get("game-lose"); } }
                public AudioClip check { get { return Get("check"); } }
                public AudioClip checkmate { get { return Get("check"); } }
                public AudioClip pieceClick { get { return Get("click"); } }
                public AudioClip pieceMove { get { return Get("piece-move"); } }
                public AudioClip pieceCapture { get { return Get("piece-capture"); } }
                public AudioClip alert { get { return Get("alert"); } }
                public AudioClip laughter { get { return Get("laughter"); } }
                public AudioClip click { get { return Get("click"); } }
                public AudioClip slide { get { return null; } }
                public AudioClip bonus { get { return Get("bonus"); } }
            }
        }

        /// <summary>
        /// Thin layer over `PlayerPrefs` that stores every value as a string. Primitive-like values
        /// are stored with `ToString`, and anything else as JSON from `JSON.mJson`.
        /// </summary>
        public class LocalSettingManager
        {

            public LocalSettingManager()
            {
            }

            /// <summary>
            /// The `HasKey` check makes a missing key return `defaultValue`. When the key exists,
            /// the default given to `GetString` is not used.
            /// </summary>
            public String Get(string key, string defaultValue = null)
            {
                if (PlayerPrefs.HasKey(key))
                {
                    return PlayerPrefs.GetString(key, defaultValue);
                }

                return defaultValue;
            }

            public T Get<T>(string key, T defaultValue = default(T))
            {
                // A missing key gives a null string, which `Convert.To` maps to `defaultValue`. A
                // bool saved as "True" reads back true, because the comparison is lower-cased.
                // Text that cannot be converted, such as "abc" for an int, also yields
                // `defaultValue`.
                return Globals.Convert.To<T>(Get(key), defaultValue);
            }

            public T GetObj<T>(string key, T defaultValue = default(T))
            {
                var result = (T)JSON.mJson.Deserialize<T>(Get(key));
                // A result equal to `default(T)` is replaced by `defaultValue`, so for value types
                // a stored zero or false also comes back as the default.
                return EqualityComparer<T>.Default.Equals(result, default(T)) ? defaultValue : result;
            }

            public List<T> GetList<T>(string key, List<T> defaultValue = null)
            {
                try
                {
                    // The deserialized object is cast to `List<T>`. Any failure in parsing or in
                    // the cast returns `defaultValue` through the catch, and a null result does
                    // the same.
                    var result = (List<T>)JSON.mJson.Deserialize<T>(Get(key));
                    return result ?? defaultValue;
                }
                catch
                {
                    return defaultValue;
                }
            }

            /// <summary>
            /// A null value deletes the key instead of storing it. Passing `autoSave` false leaves
            /// the change unflushed until some later `PlayerPrefs.Save`.
            /// </summary>
            public void Set(string key, object value, bool autoSave = true)
            {
                if (value == null)
                {
                    PlayerPrefs.DeleteKey(key);
                }
                else
                {
                    var type = value.GetType();
                    // `IsPrimitiveType` comes from the extensions namespace. It decides between
                    // plain `ToString` text and JSON, and the readers must match that choice:
                    // `Get<T>` for the first, `GetObj` or `GetList` for the second.
                    if (type.IsPrimitiveType())
                    {
                        PlayerPrefs.SetString(key, value.ToString());
                    }
                    else
                    {
                        PlayerPrefs.SetString(key, JSON.mJson.Serialize(value));
                    }
                }

                if (autoSave)
                {
                    PlayerPrefs.Save();
                }
            }

            /// <summary>
            /// Unlike `Set`, `autoSave` has no default here, so every caller decides whether to
            /// flush.
            /// </summary>
            public void Remove(string key, bool autoSave)
            {
                PlayerPrefs.DeleteKey(key);

                if (autoSave)
                {
                    PlayerPrefs.Save();
                }
            }
        }

        /// <summary>
        /// Holds the raw strings from the most recent successful settings download, keyed by
        /// `ServerKeys`, and converts them on read. `LoadSettings` also saves converted copies
        /// through `Globals.Settings`, so those values outlive the process while this dictionary
        /// does not.
        /// </summary>
        public class ServerSettingManager
        {
            /// <summary>
            /// Empty until a download succeeds, so every getter returns its default before then.
            /// `ParseSettings` replaces the whole content on each load.
            /// </summary>
            private Dictionary<ServerKeys, string> settings = new Dictionary<ServerKeys, string>();

            public ServerSettingManager()
            {
            }

            private string Get(ServerKeys key, string defaultValue = null)
            {
                return Get<string>(key, defaultValue);
            }

            /// <summary>
            /// A missing key returns `defaultValue`. A key present with a null value also ends up
            /// as `defaultValue`, because `Convert.To` maps null to the default.
            /// </summary>
            private T Get<T>(ServerKeys key, T defaultValue = default(T))
            {
                if (!settings.ContainsKey(key))
                {
                    return defaultValue;
                }

                return Globals.Convert.To<T>(settings[key], defaultValue);
            }

            public string Version
            {
                get { return Get(ServerKeys.version); }
            }

            public string MinVersion
            {
                get { return Get(ServerKeys.minversion); }
            }

            public int DailyBonus
            {
                get { return Get<int>(ServerKeys.dailybonus, 0); }
            }

            public string PreviewVersion
            {
                get { return Get(ServerKeys.previewversion); }
            }

            /// <summary>
            /// Does not come from the server dictionary. It is true only while a user is logged in
            /// whose login data carries a negative `DailyBonus`.
            /// </summary>
            public bool IsReviewVersion
            {
                get { return Globals.App.User != null && Globals.App.User.Data.UserData.DailyBonus < 0; }
            }

            public string[] ForbiddenUsernames
            {
                // Split on commas with no trimming, so "a, b" gives "a" and " b". The built-in
                // list applies only when the server sent no value.
                get { return Get(ServerKeys.forbiddenusernames, "admin,norvizo,quantri").Split(','); }
            }

            public string AppUrl
            {
                get { return Get(ServerKeys.appurl); }
            }

            public string AppUpdateUrl
            {
                // Falls back to `AppUrl`, which is itself null when the server did not send it.
                get { return Get(ServerKeys.appupdateurl, AppUrl); }
            }

            public string IAPPackage
            {
                get { return Get(ServerKeys.iappackage, GetDefaultIAPPackage()); }
            }

            private string GetDefaultIAPPackage()
            {
                return "android.kyvuong";
            }

            public bool ShouldForceUpdate
            {
                // True when `CompareVersion(MinVersion, APP_VERSION)` is positive and an update
                // URL exists. With an empty update URL this is false whatever the versions are.
                get { return Versions.CompareVersion(MinVersion, Globals.APP_VERSION) > 0 && !string.IsNullOrEmpty(AppUpdateUrl); }
            }

            public bool ShouldSuggestUpdate
            {
                // Same rule as `ShouldForceUpdate`, but compares with `Version` instead of
                // `MinVersion`.
                get { return Versions.CompareVersion(Version, Globals.APP_VERSION) > 0 && !string.IsNullOrEmpty(AppUpdateUrl); }
            }

            public string InformText
            {
                get { return Get(ServerKeys.informtext); }
            }

            /// <summary>
            /// Coroutine, so it must be run with `StartCoroutine`. It tries each configured
            /// settings URL in turn, then the static fallback file, and stops at the first request
            /// without an error. The URL list comes from persisted settings that an earlier load
            /// may have replaced through the `settingurls` key, so the server can redirect later
            /// loads.
            /// </summary>
            public IEnumerator LoadSettings(Action success, Action failure)
            {
                WWW www = null;
                // Each base URL gets the app, client, provider, OS and version query string from
                // `GetServerSettingsUrl`.
                List<string> urls = Globals.Settings.SettingsUrls
                    .Select(m => GetServerSettingsUrl(m))
                    .ToList();
                // The fallback is always added last, so the list is never empty and `www` is set
                // once the loop has run.
                urls.Add(GetFallbackUrl(Globals.Settings.FallbackUrl));

                foreach (var url in urls)
                {
                    www = new WWW(url);
                    yield return www;

                    // Success here means only that the request reported no error; `ParseSettings`
                    // deals with whatever body came back.
                    if (www.error == null)
                    {
                        ParseSettings(www.text);
                        ApplySettings();
                        break;
                    }

                    // Written only when debug output is enabled; the loop then moves on to the
                    // next URL.
                    Globals.Debug.Log("Error: {0}", www.error);
                }

                // After a `break`, `www` is the request that succeeded. If every URL failed, it is
                // the fallback request with its error, and `failure` runs.
                if (www != null && www.error == null)
                {
                    // Listeners on `ServerSettingsReady` run before the caller's success callback,
                    // so they see the new values first.
                    Globals.Events.RaiseServerSettingsReady();
                    success.Raise();
                }
                else
                {
                    failure.Raise();
                }
            }

            /// <summary>
            /// Saves each parsed key under its `S_` name through `Globals.Settings.Set`, which
            /// updates both the cache and `PlayerPrefs`. Keys missing from this response are not
            /// written, so their previously saved values stay in place.
            /// </summary>
            private void ApplySettings()
            {
                foreach (var item in this.settings)
                {
                    // Values are converted first, so ints, bools and lists are stored as the types
                    // that the `SettingsManager` getters later cast back to. A key whose raw value
                    // was null is deleted instead.
                    Globals.Settings.Set(item.Key, GetValue(item.Key, item.Value));
                }
                // Records the running version after a successful load, then flushes once more.
                Globals.Settings.AppVersion = UnityEngine.Application.version;
                Globals.Settings.Save();
            }

            private object GetValue(ServerKeys key, string value)
            {
                // Picks the stored type from the key. Bool keys go through `Convert.To<bool>`,
                // where only 1, true, yes, t and y (any case) count as true. Int keys fall back to
                // 0 when they cannot be parsed. List keys are parsed from JSON text. Any key not
                // listed stays a string.
                switch (key)
                {
                    // boolean
                    case ServerKeys.enableiap:
                    case ServerKeys.enablerateapp:
                    case ServerKeys.enablefacebookinvite:
                    case ServerKeys.enablequicktablecreate:
                    case ServerKeys.enablerateappinstruction:
                    case ServerKeys.rateappcancopy:
                    case ServerKeys.webupdate:
                    case ServerKeys.hasevent:
                    case ServerKeys.dailyachievement:
                    case ServerKeys.enablefblike:
                        return Globals.Convert.To<bool>(value, false);
                        
                    // int
                    case ServerKeys.port:
                    case ServerKeys.timeout:
                    case ServerKeys.resendtime:
                    case ServerKeys.reconnecttime:
                    case ServerKeys.minbetmoney:
                    case ServerKeys.recommendbonus:
                    case ServerKeys.newgamebonus:
                    case ServerKeys.dailybonus:
                    case ServerKeys.fbcbonus:
                    case ServerKeys.fblbonus:
                    case ServerKeys.fbabonus:
                    case ServerKeys.fbivfbonus:
                    case ServerKeys.facebooktimeout:
                        return Globals.Convert.To<int>(value, 0);
                        
                    // List[string]
                    case ServerKeys.settingurls:
                        // The result becomes the new `SettingsUrls`, which the next `LoadSettings`
                        // call reads.
                        return JSON.mJson.Deserialize<string>(value);
                        
                    // List[int]
                    case ServerKeys.dailybonusamount:
                    case ServerKeys.normalbetoptions:
                    case ServerKeys.millionairebetoptions:                        
                    case ServerKeys.defaultbetrangemax:
                    case ServerKeys.defaultbetmoney:                        
                        return JSON.mJson.Deserialize<int>(value);
                        
                    // ItemInfo List
                    case ServerKeys.itemsinfo:
                        // Item and trophy lists saved here feed `SettingsManager.ItemsInfo` and
                        // `TrophiesInfo`, which `GameResource.UpdateItems` and `UpdateTrophies`
                        // copy from.
                        return JSON.mJson.Deserialize<API.ServerData.ItemInfo>(value);

                    // TrophyInfo List
                    case ServerKeys.trophiesinfo:
                        return JSON.mJson.Deserialize<API.ServerData.TrophyInfo>(value);
                        
                    // TheCaoRates
                    case ServerKeys.thecaovmsrates:
                    case ServerKeys.thecaovnprates:
                    case ServerKeys.thecaovterates:
                        // The three rate lists for the card providers are read back by
                        // `SettingsManager.GetTheCaoRates`.
                        return JSON.mJson.Deserialize<API.ServerData.TheCaoRate>(value);
                        
                    default:
                        return value;
                }
            }

            private string GetServerSettingsUrl(string baseUrl)
            {
                var qs = new List<string>();
                qs.Add("appid=" + WWW.EscapeURL(Globals.App.ID));
                qs.Add("clientid=" + WWW.EscapeURL(Globals.Device.ClientID));
                // The provider id is nullable; 1 is sent when it is null.
                qs.Add("providerid=" + (Globals.Device.ContentProviderId ?? 1).ToString());
                qs.Add("ostype=" + WWW.EscapeURL(Globals.Device.OSType));
                qs.Add("version=" + WWW.EscapeURL(Globals.APP_VERSION));

                return string.Format("{0}?{1}", baseUrl, string.Join("&", qs.ToArray()));
            }

            /// <summary>
            /// Adds a trailing slash if needed, then `&lt;ostype&gt;.conf`, so a base ending in
            /// `conf` becomes `conf/android.conf`. A null base throws at `EndsWith`.
            /// </summary>
            private string GetFallbackUrl(string baseUrl)
            {
                if (!baseUrl.EndsWith("/"))
                {
                    baseUrl = baseUrl + "/";
                }

                return string.Format("{0}{1}.conf", baseUrl, Globals.Device.OSType.ToLower());
            }

            private void ParseSettings(string json)
            {
                // Cleared first, so keys missing from this response disappear from memory even
                // though their saved copies remain.
                settings.Clear();

                // The body must be a JSON object. A null parse result leaves the dictionary empty
                // and returns early.
                var dict = (IDictionary<string, object>)Json.Deserialize(json);
                if (dict == null)
                {
                    return;
                }

                foreach (var key in dict.Keys)
                {
                    var sKey = ServerKeys.none;
                    // Response keys that do not parse as a `ServerKeys` name are skipped without
                    // error.
                    if (ExEnum.TryParse(key, out sKey))
                    {
                        var value = dict[key];
                        // Scalars become their text, so 18090 becomes "18090" and a JSON true
                        // becomes "True", which `Convert.To<bool>` lower-cases. List-valued keys
                        // must therefore arrive as JSON text inside a string, because `GetValue`
                        // parses them from this string.
                        settings[sKey] = (value != null) ? value.ToString() : null;
                    }
                }
            }
        }

        /// <summary>
        /// Typed settings with names prefixed `L_` (local), `S_` (server) or `D_` (debug). Reads go
        /// through an in-memory cache in front of `LocalSettingManager`. The first read of a key
        /// caches its value, or the default when the key is absent, and `Set` updates cache and
        /// storage together.
        /// </summary>
        public class SettingsManager
        {
            public readonly ServerSettingManager Server = new ServerSettingManager();
            public readonly LocalSettingManager Local = new LocalSettingManager();
            /// <summary>
            /// Holds the object for each key exactly as it was stored, so a key must always be read
            /// with the same type it was written with. For example a port saved as int by
            /// `ApplySettings` must be read as int, or the cast in `Get` throws.
            /// </summary>
            private Dictionary<string, object> cache = new Dictionary<string, object>();


            public SettingsManager()
            {
            }

            /// <summary>
            /// Returns the value so that callers can cache and return it in one expression.
            /// </summary>
            private T AddToCache<T>(string key, T value)
            {
                cache[key] = value;
                return value;
            }

            /// <summary>
            /// A cache hit is cast straight to `T`. On a miss the value comes from `PlayerPrefs`,
            /// and the result is cached even when it is only `defaultValue`, so later reads with a
            /// different default still get the first one.
            /// </summary>
            private T Get<T>(string key, T defaultValue = default(T))
            {
                if (cache.ContainsKey(key))
                {
                    return (T)cache[key];
                }

                return AddToCache(key, Local.Get(key, defaultValue));
            }

            private T Get<T>(LocalKeys key, T defaultValue = default(T))
            {
                return Get(GetKey(key), defaultValue);
            }

            private T Get<T>(ServerKeys key, T defaultValue = default(T))
            {
                return Get(GetKey(key), defaultValue);
            }

            private T Get<T>(DebugKeys key, T defaultValue = default(T))
            {
                return Get(GetKey(key), defaultValue);
            }

            /// <summary>
            /// Same caching as `Get`, but the stored text is read as JSON.
            /// </summary>
            private T GetObj<T>(string key, T defaultValue = default(T))
            {
                if (cache.ContainsKey(key))
                {
                    return (T)cache[key];
                }

                return AddToCache(key, Local.GetObj(key, defaultValue));
            }

            private T GetObj<T>(LocalKeys key, T defaultValue = default(T))
            {
                return GetObj(GetKey(key), defaultValue);
            }

            private T GetObj<T>(ServerKeys key, T defaultValue = default(T))
            {
                return GetObj(GetKey(key), defaultValue);
            }

            private T GetObj<T>(DebugKeys key, T defaultValue = default(T))
            {
                return GetObj(GetKey(key), defaultValue);
            }

            /// <summary>
            /// Same caching as `Get`. The cached list instance is returned itself, so changes a
            /// caller makes to it show up in later reads without being saved.
            /// </summary>
            private List<T> GetList<T>(string key, List<T> defaultValue = null)
            {
                if (cache.ContainsKey(key))
                {
                    return (List<T>)cache[key];
                }

                return AddToCache(key, Local.GetList(key, defaultValue));
            }

            private List<T> GetList<T>(LocalKeys key, List<T> defaultValue = null)
            {
                return GetList(GetKey(key), defaultValue);
            }

            private List<T> GetList<T>(ServerKeys key, List<T> defaultValue = null)
            {
                return GetList(GetKey(key), defaultValue);
            }

            private List<T> GetList<T>(DebugKeys key, List<T> defaultValue = null)
            {
                return GetList(GetKey(key), defaultValue);
            }

            /// <summary>
            /// A null value removes the key from both the cache and `PlayerPrefs`. Otherwise the
            /// given object is cached by reference and saved, so changing it afterwards alters the
            /// cached copy but not the stored text until `Set` is called again.
            /// </summary>
            public void Set(string key, object value, bool autoSave = true)
            {
                if (value == null)
                {
                    cache.Remove(key);
                    Local.Remove(key, autoSave);
                }
                else
                {
                    AddToCache(key, value);
                    Local.Set(key, value, autoSave);
                }
            }

            public void Set(LocalKeys key, object value, bool autosave = true)
            {
                Set(GetKey(key), value, autosave);
            }

            public void Set(ServerKeys key, object value, bool autosave = true)
            {
                Set(GetKey(key), value, autosave);
            }

            public void Set(DebugKeys key, object value, bool autosave = true)
            {
                Set(GetKey(key), value, autosave);
            }

            /// <summary>
            /// The enum name follows the prefix; for example `LocalKeys.SAVED_USERNAME` becomes
            /// `L_SAVED_USERNAME` and `ServerKeys.port` becomes `S_port`.
            /// </summary>
            public string GetKey(LocalKeys key)
            {
                return string.Format("L_{0}", key);
            }

            public string GetKey(ServerKeys key)
            {
                return string.Format("S_{0}", key);
            }

            public string GetKey(DebugKeys key)
            {
                return string.Format("D_{0}", key);
            }

            public void Save()
            {
                PlayerPrefs.Save();
            }

            /// <summary>
            /// `DeleteAll` removes every `PlayerPrefs` entry, including keys written by other code.
            /// `Server`'s in-memory dictionary is not touched.
            /// </summary>
            public void Reset()
            {
                PlayerPrefs.DeleteAll();
                PlayerPrefs.Save();

                cache.Clear();
            }

            /// <summary>
            /// Fixed at false, with no stored key behind it.
            /// </summary>
            public bool Animation
            {
                get
                {
                    return false;
                }
            }

            public bool RateAppCanCopy
            {
                get { return Get<bool>(ServerKeys.rateappcancopy, true); }
            }

            public string RateAppCopyDesc
            {
                get { return Get(ServerKeys.rateappcopydesc, "Nội dung đánh giá đã được sao chép. Hãy dán lại (paste) nội dung này khi thực hiện bình chọn."); }
                set { Set(ServerKeys.rateappcopydesc, value); }
            }

            public string RateAppWarning
            {
                get { return Get(ServerKeys.rateappwarning, "Chú ý: bạn chỉ được phép thực hiện một lần duy nhất và phải thực hiện đầy đủ những bước trên mới được nhận thưởng."); }
            }

            /// <summary>
            /// Read by `ServerSettingManager.LoadSettings`. The built-in list applies until the
            /// server sends a `settingurls` value or a caller assigns one.
            /// </summary>
            public List<string> SettingsUrls
            {
                get { return GetList(ServerKeys.settingurls, GetDefaultSettingUrls()); }
                set { Set(ServerKeys.settingurls, value); }
            }

            private List<string> GetDefaultSettingUrls()
            {
                // A new list is built on each call, so no caller can change another's default.
                var defaultServerUrl = new List<string>();
                defaultServerUrl.Add("http://203.0.113.10/WebCommonCo/");
                return defaultServerUrl;
            }

            private List<string> GetLocalSettingUrls()
            {
                return new List<string> { "http://192.168.3.127:8080/WebCommon/" };
            }

            public string FallbackUrl
            {
                get { return Get(ServerKeys.fallbackurl, "https://raw.githubusercontent.com/example-user/kyvuong/master/"); }
            }

            // ============================================
            // SERVER SETTINGS
            // ============================================
            
            public string ServerIP
            {
                // `NetworkManager.StartNetwork` reads this and `ServerPort` on every connection
                // attempt, so a new value takes effect on the next connect.
                get { return Get<string>(ServerKeys.serveripaddress, "203.0.113.10"); }
                set { Set(ServerKeys.serveripaddress, value); }
            }

            public int ServerPort
            {
                get { return Get<int>(ServerKeys.port, 18090); }
                set { Set(ServerKeys.port, value); }
            }

            public int NetworkTimeout
            {
                get
                {
                    // Any value below 4000 is replaced with 8000; for example a server value of
                    // 3000 gives 8000, while 5000 is kept.
                    var time = Get<int>(ServerKeys.timeout, 8000);
                    if (time < 4000)
                    {
                        time = 8000;
                    }

                    return time;
                }
            }

            public int NetworkResendTime
            {
                get { return Get(ServerKeys.resendtime, 2); }
            }

            public int NetworkReconnectTime
            {
                get
                {
                    // Any value below 2 is replaced with 5, not with the default 10; for example 0
                    // or 1 gives 5.
                    var time = Get(ServerKeys.reconnecttime, 10);
                    if (time < 2)
                    {
                        time = 5;
                    }

                    return time;
                }
            }

            public bool EnableIAP
            {
                // Forced off when `CPIDs.IsForOperaStore` is true; otherwise the server value is
                // used, defaulting to on.
                get { return !CPIDs.IsForOperaStore && Get(ServerKeys.enableiap, true); }
            }

            public bool EnableRateApp
            {
                // Same gate as `EnableIAP`, but defaults to off.
                get { return !CPIDs.IsForOperaStore && Get(ServerKeys.enablerateapp, false); }
            }

            public bool EnableRateAppInstruction
            {
                get { return Get(ServerKeys.enablerateappinstruction, false); }
            }

            public bool EnableFacebookInvite
            {
                get { return Get(ServerKeys.enablefacebookinvite, true); }
            }

            public int FBInviteFriendBonus
            {
                get { return Get(ServerKeys.fbivfbonus, 250); }
            }

            public string FBInviteFriendContent
            {
                get { return Get(ServerKeys.fbivfcontent, "Đấu cờ tướng với bạn bè qua điện thoại này, cài thử đê, chơi đã lắm!"); }
            }

            public string FBInviteFriendData
            {
                get { return Get(ServerKeys.fbivfdata, "Cờ Tướng NorviZo Online"); }
            }

            public string FBInviteFriendTitle
            {
                get { return Get(ServerKeys.fbivftitle, "Mời chơi NorviZo - Cờ Tướng, Cờ Úp Online"); }
            }

            public string AppUrl
            {
                // The saved server copy under `S_appurl`; `ServerSettingManager.AppUrl` reads the
                // in-memory copy of the same key.
                get { return Get(ServerKeys.appurl, string.Empty); }
                set { Set(ServerKeys.appurl, value); }
            }

            public string Hotline
            {
                get { return Get(ServerKeys.phonenumber, "0900000000"); }
            }

            public string SupportEmail
            {
                get { return Get(ServerKeys.supportemail, "support@chess-support.example"); }
            }

            public string EventUrl
            {
                get { return Get(ServerKeys.eventurl, "http://203.0.113.10/WebCoTuong/metadata/events.jsp"); }
            }

            public string GuideUrl
            {
                get { return Get(ServerKeys.guideurl, "http://203.0.113.10/WebCoTuong/app/guides/luat.html"); }
            }

            public string AdminAccount
            {
                get { return Get(ServerKeys.adminaccount, Logics.ServerConstants.ADMIN_ACCOUNT); }
            }
            
            /// <summary>
            /// Fixed at true, with no stored key behind it.
            /// </summary>
            public bool CacheEnabled
            {
                get
                {
                    return true;
                }
            }

            public bool CreateTableQuickMode
            {
                get
                {
                    return Get(ServerKeys.enablequicktablecreate, true);
                }
            }

            public int MinBetMoney
            {
                get { return Get(ServerKeys.minbetmoney, Logics.ServerConstants.MIN_BET_MONEY); }
            }

            public List<int> DailyBonusAmount
            {
                get { return GetList(ServerKeys.dailybonusamount, GetDefaultDailyBonusAmount()); }
            }

            private List<int> GetDefaultDailyBonusAmount()
            {
                // Used only when no `dailybonusamount` list has been saved; seven entries from 100
                // up to 1500.
                return new List<int> { 100, 200, 300, 500, 700, 1000, 1500 };
            }

            public string AdmobId
            {
                get { return Get(ServerKeys.admobid, "ca-app-pub-XXXXXXXXXXXXXXXX/XXXXXXXXXX"); }
            }

            public bool NeverLogin
            {
                // Defaults to true, and `ApplicationManager.Login` sets it to false and saves it.
                get { return Get(LocalKeys.NEVER_LOGIN, true); }
                set { Set(LocalKeys.NEVER_LOGIN, value); }
            }

            // ============================================
            // APPLICATION SETTINGS
            // ============================================

            public string AppVersion
            {
                // Written by `ServerSettingManager.ApplySettings` with the running version after
                // each successful load.
                get { return Get(LocalKeys.APP_VERSION, string.Empty); }
                set { Set(LocalKeys.APP_VERSION, value); }
            }    

            public string SavedUsername
            {
                get { return Get(LocalKeys.SAVED_USERNAME, string.Empty); }
                set { Set(LocalKeys.SAVED_USERNAME, value); }
            }

            public string SavedPassword
            {
                get { return Get(LocalKeys.SAVED_PASSWORD, string.Empty); }
                set { Set(LocalKeys.SAVED_PASSWORD, value); }
            }

            public bool SaveLoginLocal
            {
                get { return Get(LocalKeys.SAVE_LOGIN_LOCAL, true); }
                set { Set(LocalKeys.SAVE_LOGIN_LOCAL, value); }
            }

            public bool MusicEnabled
            {
                get { return Get(LocalKeys.SETTING_MUSIC, true); }
                set { Set(LocalKeys.SETTING_MUSIC, value); }
            }

            public bool SoundEnabled
            {
                get { return Get(LocalKeys.SETTING_SOUND, true); }
                set { Set(LocalKeys.SETTING_SOUND, value); }
            }

            public float MusicVolume
            {
                // `AudioManager` treats a volume of exactly 0 as off; the default of 1 means music
                // starts enabled.
                get { return Get(LocalKeys.SETTING_MUSIC_VOLUME, 1f); }
                set { Set(LocalKeys.SETTING_MUSIC_VOLUME, value); }
            }

            public float SoundVolume
            {
                get { return Get(LocalKeys.SETTING_SOUND_VOLUME, 1f); }
                set { Set(LocalKeys.SETTING_SOUND_VOLUME, value); }
            }

            public bool VibrateEnabled
            {
                get { return Get(LocalKeys.SETTING_VIBRATE, true); }
                set { Set(LocalKeys.SETTING_VIBRATE, value); }
            }

            public DateTime NewsSkipDate
            {
                // A `DateTime` is stored through `ToString` and read back through `ChangeType`; an
                // absent key gives `DateTime.MinValue`.
                get { return Get(LocalKeys.NEWS_SKIP_DATE, DateTime.MinValue); }
                set { Set(LocalKeys.NEWS_SKIP_DATE, value); }
            }

            public bool PrefCoUpRule
            {
                get { return Get(LocalKeys.PREF_CO_UP_RULE, false); }
                set { Set(LocalKeys.PREF_CO_UP_RULE, value); }
            }

            public int PrefBetMoney
            {
                get { return Get(LocalKeys.PREF_BET_MONEY, 0); }
                set { Set(LocalKeys.PREF_BET_MONEY, value); }
            }

            public bool AnimateDialog
            {
                get { return Get(LocalKeys.ANIMATE_DIALOG, false); }
                set { Set(LocalKeys.ANIMATE_DIALOG, value); }
            }

            public bool QuickReveal
            {
                get { return Get(LocalKeys.QUICK_REVEAL, true); }
                set { Set(LocalKeys.QUICK_REVEAL, value); }
            }

            // ============================================
            // TROPHIES
            // ============================================

            public List<API.ServerData.TrophyInfo> TrophiesInfo
            {
                // The source for `GameResource.UpdateTrophies`. The built-in three entries apply
                // until the server sends `trophiesinfo`.
                get { return GetList(ServerKeys.trophiesinfo, GetDefaultTrophiesInfo()); }
                set { Set(ServerKeys.trophiesinfo, value); }
            }

            private List<API.ServerData.TrophyInfo> GetDefaultTrophiesInfo()
            {
                var result = new List<API.ServerData.TrophyInfo>();
                // `UpdateTrophies` matches by `Id`, so the order of these entries does not matter.
                result.Add(new API.ServerData.TrophyInfo { Id = 1, Name = "Thần tốc", Description = "Danh hiệu vinh danh những trận thắng nhanh dưới 3 phút." });
                result.Add(new API.ServerData.TrophyInfo { Id = 0, Name = "Thần tài", Description = "Danh hiệu vinh danh những trận thắng lớn trên 100.000 lượng." });
                result.Add(new API.ServerData.TrophyInfo { Id = 2, Name = "Trảm tướng", Description = "Danh hiệu vinh danh những trận thắng trước cao thủ hơn điểm Elo." });
                return result;
            }

            // ============================================
            // ITEMS
            // ============================================

            public List<API.ServerData.ItemInfo> ItemsInfo
            {
                get { return GetList(ServerKeys.itemsinfo, GetDefaultItemsInfo()); }
                set { Set(ServerKeys.itemsinfo, value); }
            }

            /// <summary>
            /// Ids 0 to 8 are avatars and 9 to 11 are wands. Price -1 marks the two reward-only
            /// avatars, and `Days` -1 marks the free avatars with no time limit.
            /// </summary>
            private List<API.ServerData.ItemInfo> GetDefaultItemsInfo()
            {
                var result = new List<API.ServerData.ItemInfo>();
                result.Add(new API.ServerData.ItemInfo() { Id = 0, Name = "Tuyệt thế giai nhân", Description = "Phần thưởng dành cho người nạp tiền nhiều nhất", Days = 7, Price = -1 });
                result.Add(new API.ServerData.ItemInfo() { Id = 1, Name = "Kỳ vương", Description = "Phần thưởng dành cho người thắng nhiều tiền nhất", Days = 7, Price = -1 });
                result.Add(new API.ServerData.ItemInfo() { Id = 2, Name = "Kiều nữ", Description = string.Empty, Days = -1, Price = 0 });
                result.Add(new API.ServerData.ItemInfo() { Id = 3, Name = "Tửu quỷ", Description = string.Empty, Days = -1, Price = 0 });
                result.Add(new API.ServerData.ItemInfo() { Id = 4, Name = "Quân sư quạt mo", Description = string.Empty, Days = -1, Price = 0 });
                result.Add(new API.ServerData.ItemInfo() { Id = 5, Name = "Mỹ nhân", Description = string.Empty, Days = 10, Price = 5000 });
                result.Add(new API.ServerData.ItemInfo() { Id = 6, Name = "Lãng tử", Description = string.Empty, Days = 10, Price = 5000 });
                result.Add(new API.ServerData.ItemInfo() { Id = 7, Name = "Hổ tướng", Description = string.Empty, Days = 10, Price = 10000 });
                result.Add(new API.ServerData.ItemInfo() { Id = 8, Name = "Dị nhân", Description = string.Empty, Days = 10, Price = 50000 });
                result.Add(new API.ServerData.ItemInfo() { Id = 9, Name = "Chống đuổi", Description = "Bảo vệ bạn không bị chủ bàn đuổi khỏi bàn", Days = 7, Price = 20000 });
                result.Add(new API.ServerData.ItemInfo() { Id = 10, Name = "Cấm luận cờ", Description = "Không cho phép người xem luận về ván cờ bạn đang chơi", Days = 7, Price = 20000 });
                result.Add(new API.ServerData.ItemInfo() { Id = 11, Name = "Luận cờ", Description = "Cho phép bạn bình luận về ván cờ đang xem", Days = 7, Price = 20000 });

                return result;
            }

            /// <summary>
            /// `ItemsInfo` returns the cached list, so matching entries are changed in place.
            /// Assigning it back is what saves the change to `PlayerPrefs`. Incoming ids with no
            /// matching entry are skipped, not added.
            /// </summary>
            public void UpdateItems(API.ServerData.ShoppingItemInfoData[] data)
            {
                var items = ItemsInfo;
                foreach (var itemData in data)
                {
                    var item = items.FirstOrDefault(m => m.Id == itemData.ID);
                    if (item != null)
                    {
                        item.Days = itemData.DaysToLive;
                        item.Price = itemData.Price;
                    }
                }
                ItemsInfo = items;
            }

            // ============================================
            // DEBUGGING
            // ============================================

            public bool DebugEnabled
            {
                // Gates `DebugMode.Log` output to the Unity console.
                get { return Get(DebugKeys.enabled, false); }
                set { Set(DebugKeys.enabled, value); }
            }

            public string DebugServerIP1
            {
                get { return Get(DebugKeys.serverip1, "203.0.113.20"); }
                set { Set(DebugKeys.serverip1, value); }
            }

            public string DebugServerIP2
            {
                get { return Get(DebugKeys.serverip2, "203.0.113.10"); }
                set { Set(DebugKeys.serverip2, value); }
            }

            // localhost
            public string DebugServerIP3
            {
                get { return Get(DebugKeys.serverip3, "127.0.0.1"); }
                set { Set(DebugKeys.serverip3, value); }
            }

            public string DebugAccount1
            {
                get { return Get(DebugKeys.account1, "tester1"); }
                set { Set(DebugKeys.account1, value); }
            }
            
            public string DebugAccount2
            {
                get { return Get(DebugKeys.account2, "tester2"); }
                set { Set(DebugKeys.account2, value); }
            }
            
            public string DebugAccount3
            {
                get { return Get(DebugKeys.account3, "tester3"); }
                set { Set(DebugKeys.account3, value); }
            }
            
            public string DebugAccount4
            {
                get { return Get(DebugKeys.account4, "tester4"); }
                set { Set(DebugKeys.account4, value); }
            }
            
            public string DebugAccount5
            {
                get { return Get(DebugKeys.account5, "tester5"); }
                set { Set(DebugKeys.account5, value); }
            }

            public string DebugPassword
            {
                get { return Get(DebugKeys.password, "<debug-password>"); }
                set { Set(DebugKeys.password, value); }
            }

            // ============================================
            // IAP Receipts
            // ============================================

            public List<Forms::IAPReceiptForm> IAPPendingReceipts
            {
                // Defaults to an empty list. Changes must be assigned back through this setter to
                // be saved.
                get { return GetList(LocalKeys.IAP_PENDING_RECEIPTS, new List<Forms::IAPReceiptForm>()); }
                set { Set(LocalKeys.IAP_PENDING_RECEIPTS, value); }
            }

            public Forms::IAPReceiptForm[] GetIAPReceipts(string playerName)
            {
                var items = IAPPendingReceipts;
                // Player names are compared ignoring case; a null list gives an empty array.
                return (items != null) ? items.Where(m => string.Compare(m.PlayerName, playerName, StringComparison.OrdinalIgnoreCase) == 0).ToArray() : new Forms::IAPReceiptForm[] { };
            }

            /// <summary>
            /// Copies the current list into a new one before adding, so a list previously returned
            /// to a caller is left unchanged. The receipt is saved at once.
            /// </summary>
            public Forms::IAPReceiptForm AddIAPReceipt(Forms::IAPReceiptForm item)
            {
                var items = IAPPendingReceipts;
                var list = new List<Forms::IAPReceiptForm>();
                if (items != null)
                {
                    list.AddRange(items);
                }
                list.Add(item);
                IAPPendingReceipts = list;

                return item;
            }

            public void RemoveIAPReceipt(Forms::IAPReceiptForm item)
            {
                var items = IAPPendingReceipts;
                if (items != null)
                {
                    var list = new List<Forms::IAPReceiptForm>(items);
                    // Removes the first entry equal to `item` by the receipt form's `Equals`, then
                    // saves the shortened copy.
                    list.Remove(item);
                    IAPPendingReceipts = list;
                }
            }

            /// <summary>
            /// Takes the first pending receipt for the player, removes it from storage, and returns
            /// it; returns null when there is none.
            /// </summary>
            public Forms::IAPReceiptForm PopAPReceipt(string playerName)
            {
                var obj = GetIAPReceipts(playerName).FirstOrDefault();
                if (obj != null)
                {
                    RemoveIAPReceipt(obj);
                }
                return obj;
            }

            // ============================================
            // Money Card Change Rates
            // ============================================

            public List<API.ServerData.TheCaoRate> GetTheCaoRates(Enums.TelecomProviders provider)
            {
                // Each known provider reads its saved list, falling back to built-in rates. Any
                // other provider gets the flat table, which is neither cached nor saved.
                switch (provider)
                {
                    case Enums.TelecomProviders.Mobifone: return GetList(ServerKeys.thecaovmsrates, TheCaoVMSDefaultRates());
                    case Enums.TelecomProviders.VinaPhone: return GetList(ServerKeys.thecaovnprates, TheCaoVNPDefaultRates());
                    case Enums.TelecomProviders.VietTel: return GetList(ServerKeys.thecaovterates, TheCaoVTEDefaultRates());
                    default: return TheCaoDefaultRates();
                }
            }

            // The cao MOBIFONE 27.8.2015
            // 8dk10k - tỷ lệ đổi 3%
            // 16dk20k - tỷ lệ đổi 3%
            // 40dk50k - tỷ lệ đổi 3%
            // 80dk100k - tỷ lệ đổi 3.5%
            // 150dk200k - tỷ lệ đổi 4.5%
            // 350dk500k - tỷ lệ đổi 5.5%
            private List<API.ServerData.TheCaoRate> TheCaoVMSDefaultRates()
            {
                return new List<API.ServerData.TheCaoRate>
                {
                    new API.ServerData.TheCaoRate { Amount = 10000, Rate = 3f },
                    new API.ServerData.TheCaoRate { Amount = 20000, Rate = 3f },
                    new API.ServerData.TheCaoRate { Amount = 50000, Rate = 3f },
                    new API.ServerData.TheCaoRate { Amount = 100000, Rate = 3.5f },
                    new API.ServerData.TheCaoRate { Amount = 200000, Rate = 4.5f },
                    new API.ServerData.TheCaoRate { Amount = 500000, Rate = 5.5f }
                };
            }

            // The cao VINAPHONE 27.8.2015
            // 8dk10k - tỷ lệ đổi 3%
            // 16dk20k - tỷ lệ đổi 3%
            // 40dk50k - tỷ lệ đổi 3%
            // 80dk100k - tỷ lệ đổi 3.5%
            // 150dk200k - tỷ lệ đổi 4.5%
            // 350dk500k - tỷ lệ đổi 5.5%
            private List<API.ServerData.TheCaoRate> TheCaoVNPDefaultRates()
            {
                // Builds a new list from the same values as the first provider's table, so the two
                // lists never share an instance.
                return TheCaoVMSDefaultRates();
            }

            // The cao VIETTEL 27.8.2015
            // 8dk10k - tỷ lệ đổi 2.5%
            // 16dk20k - tỷ lệ đổi 2.5%
            // 40dk50k - tỷ lệ đổi 2.5%
            // 80dk100k - tỷ lệ đổi 3%
            // 150dk200k - tỷ lệ đổi 4%
            // 350dk500k - tỷ lệ đổi 5%
            private List<API.ServerData.TheCaoRate> TheCaoVTEDefaultRates()
            {
                return new List<API.ServerData.TheCaoRate>
                {
                    new API.ServerData.TheCaoRate { Amount = 10000, Rate = 2.5f },
                    new API.ServerData.TheCaoRate { Amount = 20000, Rate = 2.5f },
                    new API.ServerData.TheCaoRate { Amount = 50000, Rate = 2.5f },
                    new API.ServerData.TheCaoRate { Amount = 100000, Rate = 3f },
                    new API.ServerData.TheCaoRate { Amount = 200000, Rate = 4f },
                    new API.ServerData.TheCaoRate { Amount = 500000, Rate = 5f }
                };
            }

            // The cao CHUNG
            // 8dk - tỷ lệ đổi 1%
            // 16dk - tỷ lệ đổi 1%
            // 40dk - tỷ lệ đổi 1%
            // 80dk - tỷ lệ đổi 1%
            // 150dk - tỷ lệ đổi 1%
            // 350dk - tỷ lệ đổi 1%    
            private List<API.ServerData.TheCaoRate> TheCaoDefaultRates()
            {
                return new List<API.ServerData.TheCaoRate>
                {
                    new API.ServerData.TheCaoRate { Amount = 10000, Rate = 1f },
                    new API.ServerData.TheCaoRate { Amount = 20000, Rate = 1f },
                    new API.ServerData.TheCaoRate { Amount = 50000, Rate = 1f },
                    new API.ServerData.TheCaoRate { Amount = 100000, Rate = 1f },
                    new API.ServerData.TheCaoRate { Amount = 200000, Rate = 1f },
                    new API.ServerData.TheCaoRate { Amount = 500000, Rate = 1f }
                };
            }
        }

        /// <summary>
        /// Owns the socket client and a single pair of reader and writer threads. The threads are
        /// created once and restarted for each new connection. `clientIndex` marks each connection
        /// attempt so results from older attempts are ignored.
        /// </summary>
        public class NetworkManager
        {
            /// <summary>
            /// Incremented by every `StopNetwork`, so each `StartNetwork` hands a new value to its
            /// `ApiClient`. For example, if an attempt made with 1 finishes after a newer one made
            /// with 2 has started, its callbacks see 1 ≠ 2 and do nothing.
            /// </summary>
            private int clientIndex;
            
            public event Action ConnectionClosed;

            /// <summary>
            /// Raises `ConnectionClosed` only when there is at least one subscriber; subclasses can
            /// override it.
            /// </summary>
            protected virtual void OnConnectionClosed()
            {
                if (ConnectionClosed != null)
                {
                    ConnectionClosed();
                }
            }

            /// <summary>
            /// Replaced on each `StartNetwork`. `StopNetwork` does not set it to null, so
            /// `Connected` keeps reporting the old socket's state.
            /// </summary>
            public API.ApiClient Client { get; private set; }
            
            public API.ApiThreadIn In { get; private set; }
            
            public API.ApiThreadOut Out { get; private set; }
            
            public EventProcessors.OutEventProcessor OutEvents { get; private set; }
            
            public int ReconnectCount { get; set; }
            
            public short LastSyncEventIndex { get; set; }
            
            public bool IsPaused { get; set; }

            public NetworkManager()
            {
                In = new API.ApiThreadIn();
                Out = new API.ApiThreadOut();
                OutEvents = new EventProcessors.OutEventProcessor();

                // When the reader thread ends because of an error, the user is forced back to
                // login with a lost-connection message. Other ways of ending do nothing here.
                In.Completed += () =>
                {
                    if (In.Status == API.ApiThreadIn.ThreadStatus.ClosedByError)
                    {
                        OutEvents.ForceLogin("Mất kết nối đến máy chủ. Vui lòng đăng nhập lại.");
                    }
                };
            }

            public bool Connected
            {
                get { return Client != null && Client.Socket.IsConnected; }
            }

            public bool IsListening
            {
                get { return In != null && In.IsAlive; }
            }

            /// <summary>
            /// `StopNetwork` runs first, so the previous attempt's callbacks become stale before a
            /// new client is made. Both threads start on the new socket before `success` runs, so
            /// the caller can send at once.
            /// </summary>
            public void StartNetwork(Action success, Action failure)
            {
                Debug.Log("START NETWORK");
                StopNetwork();

                Client = new API.ApiClient(clientIndex);
                // The address and port are read from settings at this moment, so changes made by a
                // settings download apply to the next connect.
                Client.Connect(Globals.Settings.ServerIP, Globals.Settings.ServerPort, client =>
                {
                    if (clientIndex == client.ClientIndex)
                    {
                        In.Start(Client.Socket);
                        Out.Start(Client.Socket);

                        success.Raise();
                    }
                },
                client =>
                {
                    if (clientIndex == client.ClientIndex)
                    {
                        failure.Raise();
                    }
                });
            }

            public void RestartNetwork(Action success, Action failure)
            {
                StartNetwork(success, failure);
            }

            /// <summary>
            /// The index is bumped even when there is no client, which still cancels any pending
            /// attempt. With `closeConnection` false the threads are aborted but the socket stays
            /// open.
            /// </summary>
            public void StopNetwork(bool closeConnection = true)
            {
                Debug.Log("STOP NETWORK");
                clientIndex++;
                if (Client != null)
                {
                    In.Abort();
                    Out.Abort();

                    if (closeConnection)
                    {
                        try
                        {
                            Client.Shutdown();
                        }
                        catch (Exception e)
                        {
                            Debug.Log("Exception: " + e.Message);
                            debug.Log(e.StackTrace);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Session state: the logged-in user, the current game id taken from the active scene, and
        /// the player's reject flags.
        /// </summary>
        public class ApplicationManager
        {
            /// <summary>
            /// Sent as the `appid` parameter when settings are fetched.
            /// </summary>
            public string ID = "kyvuongbk";
            public UserInfo User;

            public bool IsMe(string playerName)
            {
                // Compares names ignoring case; false whenever no user is logged in.
                return User != null && string.Compare(User.Username, playerName, StringComparison.OrdinalIgnoreCase) == 0;
            }

            public bool IsLoggedIn
            {
                get { return User != null; }
            }

            public bool IsPaused { get; set; }

            /// <summary>
            /// Replaces the user and raises the money and avatar events directly, because building
            /// a new `UserInfo` does not go through the property setters that would raise them.
            /// </summary>
            public void Login(API.ServerData.LoginData data)
            {
                Globals.Settings.NeverLogin = false;
                User = new UserInfo(data);
                Globals.Events.RaiseMoneyChanged(data.UserData.Money);
                Globals.Events.RaiseAvatarChanged(data.UserData.AvatarId);
            }

            public void Logout()
            {
                // Only the user is cleared; the reject state is left for `Reset`.
                User = null;
            }

            /// <summary>
            /// Wraps the login data. The setters for coins, avatar and ratings write into
            /// `Data.UserData` and raise their events only when the value actually changes.
            /// </summary>
            public class UserInfo
            {
                public UserInfo(API.ServerData.LoginData data)
                {
                    Data = data;
                }
                
                public API.ServerData.RateAppContent RateAppContent { get; set; }

                public string Username
                {
                    get { return Data.UserData.Username; }
                }

                public string Password
                {
                    get { return Data.UserData.Password; }
                }

                public bool IsFacebookAccount
                {
                    get { return Data.UserData.IsFacebookAccount; }
                }

                public byte FacebookPrivateKey { get; set; }

                public int Coins
                {
                    get { return Data.UserData.Money; }
                    set
                    {
                        // The equality guard stops repeated events; setting 500 coins when the
                        // balance is already 500 raises nothing.
                        if (Data.UserData.Money != value)
                        {
                            Data.UserData.Money = value;
                            Globals.Events.RaiseMoneyChanged(value);
                        }
                    }
                }

                public byte AvatarId
                {
                    get { return Data.UserData.AvatarId; }
                    set
                    {
                        if (Data.UserData.AvatarId != value)
                        {
                            Data.UserData.AvatarId = value;
                            Globals.Events.RaiseAvatarChanged(value);
                        }
                    }
                }

                public API.ServerData.LoginData Data { get; set; }

                public int EloCoTuong
                {
                    get { return Data.UserData.EloCoTuong; }
                    set
                    {
                        if (Data.UserData.EloCoTuong != value)
                        {
                            Data.UserData.EloCoTuong = value;
                            Globals.Events.RaiseEloCoTuongChanged(value);
                        }
                    }
                }

                public int EloCoUp
                {
                    get { return Data.UserData.EloCoUp; }
                    set
                    {
                        if (Data.UserData.EloCoUp != value)
                        {
                            Data.UserData.EloCoUp = value;
                            Globals.Events.RaiseEloCoUpChanged(value);
                        }
                    }
                }

                /// <summary>
                /// Sends the read or write to the rating of the current game. Outside the in-game
                /// and game-hall scenes the getter returns 0 and the setter does nothing.
                /// </summary>
                public int Elo
                {
                    get
                    {
                        switch (Globals.App.GameId)
                        {
                            case Enums.GameIds.CoTuong: return EloCoTuong;
                            case Enums.GameIds.CoUp: return EloCoUp;
                            default: return 0;
                        }
                    }
                    set
                    {
                        switch(Globals.App.GameId)
                        {
                            case Enums.GameIds.CoTuong: EloCoTuong = value; break;
                            case Enums.GameIds.CoUp: EloCoUp = value; break;
                        }
                    }
                }

                public bool IsNewAccount
                {
                    get; set;
                }

                private int bonusPercent;
                /// <summary>
                /// Starts at `DateTime.MinValue`, so the first `AcquireBonusPercent` call always
                /// asks the server.
                /// </summary>
                private DateTime lastBonusPercentUpdate = DateTime.MinValue;

                /// <summary>
                /// Stores the percent, notifies listeners, and stamps the update time rounded down
                /// to the hour.
                /// </summary>
                public void UpdateBonusPercent(int value)
                {
                    bonusPercent = value;
                    Globals.events.RaiseBonusPercentChanged(value);

                    // round to hour
                    var now = DateTime.Now;
                    // Rounds down to the hour: an update at 14:37 is stamped 14:00.
                    lastBonusPercentUpdate = now.Date.AddHours(now.Hour);
                }

                public void AcquireBonusPercent(Action<int> callback)
                {
                    // The cached value is used within 60 minutes of the rounded stamp. A value
                    // fetched at 14:37 is therefore reused only until 15:00, about 23 minutes;
                    // after that the server is asked again.
                    if (DateTime.Now.Subtract(lastBonusPercentUpdate).TotalMinutes < 60)
                    {
                        callback.Raise(bonusPercent);
                    }
                    else
                    {
                        // The answer arrives asynchronously; it is stored through
                        // `UpdateBonusPercent` before the caller's callback runs.
                        Globals.Net.Out.GetBonusPercent(percent =>
                        {
                            UpdateBonusPercent(percent);
                            callback.Raise(percent);
                        });
                    }
                }
            }

            /// <summary>
            /// Worked out on every read from the active screen manager's scene and that scene's
            /// parameters. Other scenes give `GameIds.None`.
            /// </summary>
            public Enums.GameIds GameId
            {
                get
                {
                    switch (Scenes.Root.ScreenManager.Active.CurrentSceneId)
                    {
                        case SceneIds.InGame: return Scenes.Root.ScreenManager.Active.CurrentScene.GetParams<Scenes.InGameNew.GameParams>().GameId;
                        case SceneIds.GameHall: return Scenes.Root.ScreenManager.Active.CurrentScene.GetParams<Scenes.GameHall.GameHallParams>().GameId;
                        default: return Enums.GameIds.None;
                    }
                }
            }

            /// <summary>
            /// Cleared by `Reset`; `LastRejectAt` is not reset there.
            /// </summary>
            public bool RejectInvitation;
            public bool RejectChallenge;
            public int RejectCount;

            public bool IsClosed
            {
                get;
                set;
            }

            public DateTime LastRejectAt = DateTime.MinValue;

            public void Reset()
            {
                RejectChallenge = false;
                RejectInvitation = false;
                RejectCount = 0;
            }
        }

        /// <summary>
        /// Both volumes are stored in `Globals.Settings`, and "enabled" simply means the volume is
        /// not 0. Music plays through one looping source that survives scene loads; effects play as
        /// one-shot clips at the main camera.
        /// </summary>
        public class AudioManager
        {
            private AudioSource mainThemeAudioSource;

            public bool MusicEnabled
            {
                get { return MusicVolume != 0f; }
                // Turning music on sets the volume to 1 rather than restoring the earlier level;
                // for example 0.4, then off, then on again gives 1.
                set { MusicVolume = value? 1f : 0f; }
            }

            public bool SoundEnabled
            {
                get { return SoundVolume != 0f; }
                set { SoundVolume = value ? 1f : 0f; }
            }

            public float MusicVolume
            {
                get
                {
                    return Globals.Settings.MusicVolume;
                }
                set
                {
                    Globals.Settings.MusicVolume = value;
                    // Unity's bool test is also false for a destroyed source, so no live source
                    // means only the setting is saved.
                    if (mainThemeAudioSource)
                    {
                        mainThemeAudioSource.volume = value;
                        // A positive volume starts playback if it is stopped; 0 stops it, which
                        // matches `MusicEnabled` becoming false.
                        if (value > 0)
                        {
                            if (!mainThemeAudioSource.isPlaying)
                            {
                                mainThemeAudioSource.Play();
                            }
                        }
                        else
                        {
                            mainThemeAudioSource.Stop();
                        }
                    }
                }
            }

            public float SoundVolume
            {
                get
                {
                    return Globals.Settings.SoundVolume;
                }
                set
                {
                    Globals.Settings.SoundVolume = value;
                }
            }

            /// <summary>
            /// In edit mode nothing happens. Otherwise it creates the looping source the first time
            /// and then applies the current music setting, starting or stopping playback.
            /// </summary>
            public void PlayMainTheme()
            {
                if (Unity.ExApplication.IsEditMode)
                {
                    return;
                }

                if (mainThemeAudioSource == null)
                {
                    // The music clip must load, because the returned source is used below without
                    // a null check.
                    mainThemeAudioSource = GetAudioSource(Globals.Resource.GetMusic("main-theme"));
                    mainThemeAudioSource.loop = true;

                    // Keeps the music object alive across scene loads, so it is created only once
                    // per run.
                    UnityEngine.Object.DontDestroyOnLoad(mainThemeAudioSource.gameObject);
                }

                if (MusicEnabled)
                {
                    mainThemeAudioSource.volume = MusicVolume;
                    if (!mainThemeAudioSource.isPlaying)
                    {
                        mainThemeAudioSource.Play();
                    }
                }
                else
                {
                    mainThemeAudioSource.Stop();
                }
            }

            public void StopMainTheme()
            {
                if (mainThemeAudioSource != null)
                {
                    mainThemeAudioSource.Stop();
                }
            }

            /// <summary>
            /// A null clip returns null. Without an owner, a new GameObject named after the clip is
            /// made. A new `AudioSource` is added on every call, even if the owner already has one.
            /// </summary>
            public AudioSource GetAudioSource(AudioClip clip, GameObject owner = null)
            {
                if (clip == null)
                {
                    return null;
                }

                if (owner == null)
                {
                    owner = new GameObject(clip.name + "AudioSource");
                }

                var audioSource = owner.AddComponent<AudioSource>();
                audioSource.clip = clip;

                return audioSource;
            }

            /// <summary>
            /// Each of the helpers below fetches its clip through `Resource.sounds`, which loads it
            /// on every call, and passes it to `Play`.
            /// </summary>
            public void GameJoin()
            {
                Play(Globals.Resource.sounds.gameJoin);
            }

            public void GameStart()
            {
                Play(Globals.Resource.sounds.gameStart);
            }

            public void GameWin()
            {
                Play(Globals.Resource.sounds.gameWin);
            }

            public void GameLose()
            {
                Play(Globals.Resource.sounds.gameLose);
            }

            public void GameDraw()
            {
                Play(Globals.Resource.sounds.gameDraw);
            }

            public void PieceClick()
            {
                Play(Globals.Resource.sounds.pieceClick);
            }

            public void PieceMove()
            {
                Play(Globals.Resource.sounds.pieceMove);
            }

            public void PieceCapture()
            {
                Play(Globals.Resource.sounds.pieceCapture);
            }

            public void Check()
            {
                Play(Globals.Resource.sounds.check);
            }

            public void Checkmate()
            {
                Play(Globals.Resource.sounds.checkmate);
            }

            public void Click()
            {
                Play(Globals.Resource.sounds.click);
            }

            public void Slide()
            {
                Play(Globals.Resource.sounds.slide);
            }

            public void Alert()
            {
                Play(Globals.Resource.sounds.alert);
            }

            public void Laughter()
            {
                Play(Globals.Resource.sounds.laughter);
            }

            public void Bonus()
            {
                Play(Globals.Resource.sounds.bonus);
            }

            /// <summary>
            /// Skips playback when sound is off or the clip is null; because `sounds.slide` returns
            /// null, `Slide()` plays nothing.
            /// </summary>
            public void Play(AudioClip clip)
            {
                if (!SoundEnabled || clip == null)
                {
                    return;
                }

                // `PlayClipAtPoint` makes a temporary source at the main camera's position, which
                // is removed once the clip ends; a main camera must exist.
                AudioSource.PlayClipAtPoint(clip, Camera.main.transform.position);
            }
        }

        /// <summary>
        /// Device facts for the build. Most are fixed values; the client id and the vibrate setting
        /// are read at run time.
        /// </summary>
        public class DeviceManager
        {
            public string ClientID
            {
                get
                {
                    // Prefixes the device's unique identifier with `ADR_`; this is sent as
                    // `clientid` when settings are fetched.
                    return string.Format("{0}_{1}", "ADR", SystemInfo.deviceUniqueIdentifier);
                }
            }

            public string OSType
            {
                get { return "android"; }
            }

            public int? ContentProviderId
            {
                // Fixed at 28, so the `?? 1` in `GetServerSettingsUrl` is used only if this starts
                // returning null.
                get { return 28; }
            }

            public string PackageName
            {
                get { return "com.example.conorvizo"; }
            }

            public string MacAddress
            {
                get { return string.Empty; }
            }

            public bool VibrateEnabled
            {
                get { return Globals.Settings.VibrateEnabled; }
            }

            public void Vibrate()
            {
                // Vibration follows the user's saved setting.
                if (VibrateEnabled)
                {
                    Handheld.Vibrate();
                }
            }

            public void DoSmooth(float period = 0f)
            {
                // Looks for an `FpsManager` on the main camera; when there is none, these three
                // methods do nothing.
                var manager = Camera.main.GetComponent<FpsManager>();
                if (manager)
                {
                    manager.DoSmooth(period);
                }
            }

            public void HighPerformance(MonoBehaviour component)
            {
                var manager = Camera.main.GetComponent<FpsManager>();
                if (manager)
                {
                    manager.HighPerformance(component);
                }
            }

            public void LowPerformance(MonoBehaviour component)
            {
                var manager = Camera.main.GetComponent<FpsManager>();
                if (manager)
                {
                    manager.LowPerformance(component);
                }
            }

            public Enums.TelecomProviders Carrier
            {
                get { return Enums.TelecomProviders.Mobifone; }
            }

            public string ExtendedInfo
            {
                get
                {
                    // Joins two empty fields and the package name with `#`, so the result is `##`
                    // followed by `PackageName`.
                    return string.Join("#", new string[] {
                        string.Empty,
                        string.Empty,
                        PackageName
                    });
                }
            }
        }


        /// <summary>
        /// Keeps an in-memory list of recent log entries, trimmed by `AddLog`, and raises events
        /// when entries are added or cleared. `Log` only writes to the Unity console.
        /// </summary>
        public class DebugMode
        {
            public const int MAX_LOGS = 100;

            public event Action<DebugLog> LogAdded;
            public event Action LogCleared;

            /// <summary>
            /// Lock object for changes to `Logs`.
            /// </summary>
            private object lo = new object();

            public List<DebugLog> Logs = new List<DebugLog>();

            public void AddLog(string content)
            {
                var log = new DebugLog
                    {
                        LoggedAt = DateTime.Now,
                        Content = content
                    };
                // Once more than 100 entries exist, the oldest 50 are dropped; adding the 101st
                // leaves 51. `Logs` becomes a new list, so a reference taken earlier stops seeing
                // new entries.
                lock (lo)
                {
                    Logs.Add(log);
                    if (Logs.Count > MAX_LOGS)
                    {
                        Logs = Logs.Skip(MAX_LOGS / 2).ToList();
                    }
                }

                // Raised outside the lock, so handlers run without holding it.
                LogAdded.Raise(log);
            }

            public void ClearLogs()
            {
                lock (lo)
                {
                    Logs.Clear();
                    // Unlike `LogAdded`, this event is raised while the lock is held.
                    LogCleared.Raise();
                }
            }

            /// <summary>
            /// Prints only when `DebugEnabled` is set and does not add to `Logs`. With no values
            /// the text is printed as is, so braces in a message do not reach `string.Format`.
            /// </summary>
            public void Log(string format, params object[] values)
            {
                if (Globals.Settings.DebugEnabled)
                {
                    if (values.Length > 0)
                    {
                        var log = string.Format(format, values);
                        UnityEngine.Debug.Log(log);
                    }
                    else
                    {
                        UnityEngine.Debug.Log(format);
                    }
                }
            }
        }

        public class DebugLog
        {
            public DateTime LoggedAt { get; set; }
            public string Content { get; set; }
        }

        public static class Convert
        {
            /// <summary>
            /// Converts with fallbacks instead of throwing: null gives the default, enums go
            /// through int, bools through a word list, and anything else through `ChangeType`.
            /// </summary>
            public static object To(Type type, object value, object defaultValue = null)
            {
                // Unwraps nullable targets, so `int?` is converted as `int`.
                type = Nullable.GetUnderlyingType(type) ?? type;
                // Without an explicit default, value types get their zero value and reference
                // types get null.
                defaultValue = defaultValue ?? Default(type);

                if (value == DBNull.Value || value == null)
                {
                    return defaultValue;
                }

                if (type.IsEnum)
                {
                    try
                    {
                        // The value is converted to int first, with 0 on failure; for example "3"
                        // gives the member with value 3, while text such as "abc" gives the member
                        // with value 0 instead of `defaultValue`.
                        return Enum.ToObject(type, To(value, 0));
                    }
                    catch
                    {
                        return defaultValue;
                    }
                }

                if (type == typeof(bool))
                {
                    // Any non-null value decides the result here, and `defaultValue` is not used:
                    // "Yes" gives true, while "2" or "false" give false.
                    string s = value.ToString().ToLower();
                    const string trueValues = "1, true, yes, t, y";
                    // Splitting on commas and spaces with empty entries removed gives the five
                    // tokens 1, true, yes, t and y.
                    return trueValues.Split(new char[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries).Contains(s);
                }

                try
                {
                    if (type == typeof(Guid))
                    {
                        // A Guid is parsed from the value's text form.
                        return new Guid(To<string>(value));
                    }

                    if (type == typeof(bool))
                    {
                        if (value.ToString() == "0") return false;
                        if (value.ToString() == "1") return true;
                    }

                    // Parses strings with the current culture; input that cannot be converted,
                    // such as "12.5" to int, ends in the catch and returns the default.
                    return System.Convert.ChangeType(value, type);
                }
                catch
                {
                    return defaultValue;
                }
            }

            public static T To<T>(object value, T defaultValue = default(T))
            {
                // Boxes the typed default, calls the `Type` overload, and casts the result back.
                return (T)To(typeof(T), value, defaultValue);
            }

            public static T FromJsonTo<T>(string json, T defaultValue = default(T))
            {
                if (string.IsNullOrEmpty(json))
                {
                    return defaultValue;
                }
                try
                {
                    // `Json.Deserialize` returns dictionaries, lists or primitives, so a cast to
                    // any other `T` fails and returns the default.
                    return (T)Json.Deserialize(json);
                }
                catch
                {
                    return defaultValue;
                }
            }

            public static string ToJson(object value)
            {
                if (value == null)
                {
                    // Null becomes an empty string rather than the JSON text "null".
                    return string.Empty;
                }
                return Json.Serialize(value);
            }

            public static bool IsPrimitiveType(Type type)
            {
                type = Nullable.GetUnderlyingType(type) ?? type;
                // Counts as primitive: every value type (including enums and structs), string, and
                // any type whose type code is not `Object`. `Default` relies on this check.
                return type.IsValueType || type.IsPrimitive || new[]
                {
                    typeof(string),
                    typeof(decimal),
                    typeof(DateTime),
                    typeof(DateTimeOffset),
                    typeof(TimeSpan),
                    typeof(Guid)
                }.Contains(type) || System.Convert.GetTypeCode(type) != TypeCode.Object;
            }

            public static object Default(Type type)
            {
                if (IsPrimitiveType(type))
                {
                    try
                    {
                        // For value types this yields the zero value. For string it throws,
                        // because string has no parameterless constructor, and the catch returns
                        // null.
                        return Activator.CreateInstance(type);
                    }
                    catch
                    {
                        return null;
                    }
                }
                return null;
            }

            public static T FromJson<T>(string json)
            {
                return default(T);
            }
        }

        public static class Formats
        {
            /// <summary>
            /// Shortens amounts for display with the Vietnamese culture. `int.MaxValue` is shown as
            /// priceless, and negative amounts fall through to plain grouping; for example -5000
            /// gives -5.000.
            /// </summary>
            public static string Coins(int coins)
            {
                if (coins == int.MaxValue)
                {
                    return "Vô giá";
                }

                if (coins >= 100000000)
                {
                    // Integer division drops the fraction, so 123,456,789 gives 123M.
                    return string.Format(Globals.VN, "{0:n0}M", coins / 1000000);
                }

                if (coins >= 1000000)
                {
                    // Keeps up to two decimals with a comma separator, so 1,234,567 gives 1,23M.
                    return string.Format(Globals.VN, "{0:0.##}M", coins / 1000000f);
                }

                if (coins >= 100000)
                {
                    // Integer division gives whole thousands, so 150,999 gives 150K.
                    return string.Format(Globals.VN, "{0:n0}K", coins / 1000);
                }

                // Below 100,000, full grouping is used: 99,999 gives 99.999.
                return string.Format(Globals.VN, "{0:n0}", coins);
            }

            public static string SignCoins(int coins)
            {
                // Zero gets a plus sign too, so 0 gives +0.
                return coins >= 0 ? string.Format("+{0}", Coins(coins)) : Coins(coins);
            }

            public static string Price(int coins)
            {
                // Zero and negative prices, including the -1 used for reward-only items, show the
                // free label.
                if (coins <= 0)
                {
                    return "Miễn phí";
                }

                if (coins > 1000000000)
                {
                    return "Vô giá";
                }

                return Coins(coins);
            }

            public static string RemainDays(DateTime date)
            {
                // Measured from midnight today, so a date in the past gives a negative span and
                // the unlimited text from `ItemDuration`.
                return ItemDuration(date.Subtract(DateTime.Today));
            }

            public static string FullElo(int elo)
            {
                return string.Format(Globals.VN, "Elo: {0:n0}", elo);
            }

            public static string Elo(int elo)
            {
                return string.Format(Globals.VN, "{0:n0}", elo);
            }

            public static string CoinRank(int coins)
            {
                // Every threshold is strictly greater than; exactly 50,000 coins still gives the
                // lowest title.
                if (coins > 50000000)
                {
                    return "Vương Gia";
                }

                if (coins > 5000000)
                {
                    return "Đại Gia";
                }

                if (coins > 500000)
                {
                    return "Địa Chủ";
                }

                if (coins > 50000)
                {
                    return "Phú Nông";
                }

                return "Tá Điền";
            }

            public static string EloRank(int elo, bool full = true)
            {
                return Logics.EloLogics.GetRankTitle(elo, full);
            }

            public static string RawNumber(int value)
            {
                return value.ToString();
            }

            public static string Number(int value)
            {
                // Groups thousands with periods: 1234567 gives 1.234.567. `RawNumber` applies no
                // grouping.
                return string.Format(Globals.VN, "{0:n0}", value);
            }

            public static string SignNumber(int value)
            {
                if (value >= 0)
                {
                    // Zero gets a plus sign too, so 0 gives +0.
                    return string.Format("+{0}", Number(value));
                }

                return Number(value);
            }

            public static string IsNull(string value, string defaultValue)
            {
                return string.IsNullOrEmpty(value) ? defaultValue : value;
            }

            public static string IsNull(DateTime value, string format, string defaultValue)
            {
                // The test is made on the value's UTC form; otherwise the value is formatted with
                // the given pattern.
                return value.ToUniversalTime() == DateTime.MinValue ? defaultValue : string.Format(format, value);
            }

            /// <summary>
            /// Adds a day count only when days exist and hours only when non-zero. One day, 2 h, 3
            /// min, 4 s gives `1 ngày 02:03:04`, while 5 min 9 s gives `05:09`.
            /// </summary>
            public static string Time(TimeSpan value, bool isRounded = false)
            {
                var sb = new StringBuilder();
                if (value.Days > 0)
                {
                    sb.AppendFormat("{0} ngày ", value.Days);
                }

                if (value.Hours > 0)
                {
                    sb.AppendFormat("{0:00}:", value.Hours);
                }

                sb.AppendFormat("{0:00}:{1:00}", value.Minutes, value.Seconds);
                return sb.ToString();
            }

            /// <summary>
            /// Returns a single unit: the largest non-zero component, with the total rounded in
            /// that unit. One day and 20 hours is 1.83 days and gives 2 days; 59 min 40 s gives 60
            /// minutes. A zero or negative span gives an empty string.
            /// </summary>
            public static string TimeLong(TimeSpan value)
            {
                var sb = new StringBuilder();
                var remain = string.Empty;

                if (value.Days > 0)
                {
                    // Each step is reached only while the builder is still empty, so only one unit
                    // is ever written.
                    remain = TimePatternFormat(sb, "{0} ngày ", string.Empty, value.TotalDays);
                }

                if (sb.Length > 0)
                {
                    return sb.ToString();
                }

                if (value.Hours > 0)
                {
                    remain = TimePatternFormat(sb, "{0:n0} giờ  ", remain, value.TotalHours);
                }

                if (sb.Length > 0)
                {
                    return sb.ToString();
                }

                if (value.Minutes > 0)
                {
                    remain = TimePatternFormat(sb, "{0:n0} phút ", remain, value.TotalMinutes);
                }

                if (sb.Length > 0)
                {
                    return sb.ToString();
                }

                TimePatternFormat(sb, "{0:n0} giây ", remain, value.Seconds);
                return sb.ToString();
            }

            public static string TimeDetail(TimeSpan value)
            {
                // One day, 2 h, 3 min, 4 s gives `1 ngày 2:03:04`, with hours unpadded; without
                // hours it is just `03:04`.
                var parts = new List<string>();
                if (value.Days > 0)
                {
                    parts.Add(string.Format("{0} ngày", value.Days));
                }

                var clock = new List<string>();
                if (value.Hours > 0)
                {
                    clock.Add(string.Format("{0}", value.Hours));
                }

                clock.Add(string.Format("{0:00}", value.Minutes));
                clock.Add(string.Format("{0:00}", value.Seconds));
                parts.Add(string.Join(":", clock.ToArray()));

                return string.Join(" ", parts.ToArray());
            }

            /// <summary>
            /// Uses the largest unit whose total reaches 1, rounded with `Mathf.Round`; for example
            /// 1.6 days gives 2 days. Any negative span returns the expired text.
            /// </summary>
            public static string TimeShort(TimeSpan value)
            {
                if (value.TotalDays >= 1)
                {
                    return string.Format("{0} ngày", Mathf.Round((float)value.TotalDays));
                }

                if (value.TotalHours >= 1)
                {
                    return string.Format("{0} giờ", Mathf.Round((float)value.TotalHours));
                }

                if (value.TotalMinutes >= 1)
                {
                    return string.Format("{0} phút", Mathf.Round((float)value.TotalMinutes));
                }

                if (value.TotalSeconds >= 0)
                {
                    return string.Format("{0} giây", Mathf.Round((float)value.TotalSeconds));
                }

                return "Hết hạn";
            }

            public static string TimeFull(TimeSpan value)
            {
                // Lists only non-zero components, so a zero span gives an empty string.
                var parts = new List<string>();
                if (value.Days > 0)
                {
                    parts.Add(string.Format("{0} ngày", value.Days));
                }

                if (value.Hours > 0)
                {
                    parts.Add(string.Format("{0} giờ", value.Hours));
                }

                if (value.Minutes > 0)
                {
                    parts.Add(string.Format("{0} phút", value.Minutes));
                }

                if (value.Seconds > 0)
                {
                    parts.Add(string.Format("{0} giây", value.Seconds));
                }

                return string.Join(" ", parts.ToArray());
            }

            private static string TimePatternFormat(StringBuilder sb, string pattern, string remain, double value)
            {
                // `Math.Round` rounds halves to even, so 2.5 becomes 2 and 3.5 becomes 4.
                return TimePatternFormat(sb, pattern, remain, (int)Math.Round(value));
            }

            private static string TimePatternFormat(StringBuilder sb, string pattern, string remain, int value)
            {
                // A positive value appends `remain` followed by the pattern. A zero value, when
                // text already exists, is returned formatted rather than appended. Otherwise the
                // result is empty.
                if (value > 0)
                {
                    sb.AppendFormat(remain + pattern, value);
                }
                else if (sb.Length > 0)
                {
                    return string.Format(pattern, value);
                }

                return string.Empty;
            }

            public static string Date(DateTime dateTime)
            {
                // The `/` in the pattern is the current culture's date separator; an empty string
                // is returned when `IsNull` treats the date as unset.
                return IsNull(dateTime, "{0:dd/MM/yyyy}", string.Empty);
            }

            public static string ToNow(DateTime value)
            {
                return DateTimeNewsStyle(value);
            }

            public static string DateTimeNewsStyle(DateTime value)
            {
                // Future times are shown as "just now", the same as anything under a minute old.
                if (value <= DateTime.Now)
                {
                    var span = DateTime.Now - value;
                    if (span.TotalSeconds < 60)
                    {
                        return "Vừa xong";
                    }

                    if (span.TotalMinutes < 60)
                    {
                        // Parts are truncated, not rounded: 90 minutes ago shows as 1 hour.
                        return string.Format("{0} phút trước", (int)span.TotalMinutes);
                    }

                    if (span.TotalHours < 24)
                    {
                        return string.Format("{0} giờ trước", (int)span.TotalHours);
                    }

                    // From 24 up to 48 hours counts as yesterday; for example 30 hours ago.
                    if (span.TotalDays < 2)
                    {
                        return "Hôm qua";
                    }

                    if (span.TotalDays < 7)
                    {
                        return string.Format("{0} ngày trước", (int)span.TotalDays);
                    }

                    // Seven days or more shows the date itself instead of a relative phrase.
                    return Date(value);
                }

                return "Vừa xong";
            }

            public static string ItemDuration(int days)
            {
                // Zero or negative days, such as the -1 in the item defaults, fall through to the
                // unlimited text.
                return ItemDuration(new TimeSpan(days, 0, 0, 0));
            }

            public static string ItemDuration(TimeSpan value)
            {
                // A positive span uses `TimeLong`; for example 10 days gives the duration prefix
                // followed by `10 ngày `.
                if (value.TotalSeconds > 0)
                {
                    return string.Format("Thời hạn: {0}", TimeLong(value));
                }

                return "Hạn dùng: Vô hạn";
            }

            public static string ItemExpire(TimeSpan value)
            {
                // Positive, exactly zero and negative spans each get their own text; zero means
                // expired and negative means unlimited.
                if (value.TotalSeconds > 0)
                {
                    return string.Format("Hạn dùng: {0}", TimeLong(value));
                }

                if (value.TotalSeconds == 0)
                {
                    return "Hạn dùng: Hết hạn";
                }

                return "Hạn dùng: Vô hạn";
            }

            public static string ItemExpireIn(TimeSpan duration)
            {
                // Spans above zero days are formatted here; zero and negative spans go to
                // `ItemExpire`.
                if (duration.TotalDays > 0)
                {
                    return string.Format("Hạn dùng: {0}", TimeLong(duration));
                }

                return ItemExpire(duration);
            }

            public static string ItemRemains(TimeSpan value)
            {
                // Same three cases as `ItemExpire`, without the label prefix.
                if (value.TotalSeconds > 0)
                {
                    return string.Format("Còn {0}", TimeLong(value));
                }

                if (value.TotalSeconds == 0)
                {
                    return "Hết hạn";
                }

                return "Vô hạn";
            }

            public static string RichText(string format, params object[] values)
            {
                // Formats first, then replaces the colour names with hex RGBA. For example
                // `color=highlight` becomes `color=#FFE54CFF` from the 255, 229, 76 highlight
                // colour.
                var text = string.Format(format, values);
                text = text.Replace("color=highlight", string.Format("color=#{0}", ColorUtility.ToHtmlStringRGBA(Globals.Resource.colors.highlightText)));
                text = text.Replace("color=normal", string.Format("color=#{0}", ColorUtility.ToHtmlStringRGBA(Globals.Resource.colors.normalText)));
                text = text.Replace("color=disabled", string.Format("color=#{0}", ColorUtility.ToHtmlStringRGBA(Globals.Resource.colors.disabledText)));
                return text;
            }
        }

        /// <summary>
        /// Loads assets from `Resources` under a fixed folder, one load per id, and keeps them in a
        /// dictionary. A failed load stores null, so a missing asset is not retried.
        /// </summary>
        public abstract class ResourceManager<T1, T2> where T2 : UnityEngine.Object
        {
            protected Dictionary<T1, T2> items;
            private string relativePath;

            public ResourceManager(string relativePath)
            {
                this.relativePath = relativePath;
                items = new Dictionary<T1, T2>();
            }

            public T2 Get(T1 id)
            {
                if (!items.ContainsKey(id))
                {
                    // The path is the folder, a slash, and the id's `ToString`; for example folder
                    // `sounds` and id `click` give `sounds/click`.
                    var path = string.Format("{0}/{1}", relativePath, id);
                    var item = Resources.Load<T2>(path);

                    // The result is stored even when it is null, so later calls return that null
                    // without loading again.
                    items.Add(id, item);
                    return item;
                }

                return items[id];
            }
        }
    }
}
