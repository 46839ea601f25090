// Stand-in for the Kỳ Vương game server: its state, in memory, in one place (accounts; halls, tables,
// social and shop are added by the parts that need them). Every part reads and changes it under Server.Lock.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using Assets.Scripts.API.Enums;
using Assets.Scripts.API.Logics;

namespace KyVuong.GameServer
{
    public class Account
    {
        public const int StartCoins = 10000;

        public string Name;
        public string Password;
        /// <summary>The device the account was registered from (its client id).</summary>
        public string ClientId;
        public string FacebookId;
        /// <summary>A Facebook account that has not yet made its username and password.</summary>
        public bool CanUpdateProfile;
        /// <summary>Not the first account registered from its device: it gets no bonus.</summary>
        public bool IsFake;
        public int Coins = StartCoins;
        public int EloCoTuong = ServerConstants.DEFAULT_ELO;
        public int EloCoUp = ServerConstants.DEFAULT_ELO;
        public byte Avatar;
        /// <summary>Days logged in one after another, the last of them, and the day the daily bonus was last claimed.</summary>
        public int ContinuousDays;
        public DateTime LastLoginDay;
        public DateTime BonusClaimedDay;
        /// <summary>The players who asked to be this account's friend.</summary>
        public readonly List<string> FriendRequests = new List<string>();
        /// <summary>The events of the news page this account has read.</summary>
        public readonly HashSet<int> ReadEvents = new HashSet<int>();
        /// <summary>The items (avatars, wands) the account owns: item id → when it runs out (DateTime.MaxValue: never).</summary>
        public readonly Dictionary<int, DateTime> Items = new Dictionary<int, DateTime>();
        /// <summary>Where the player is: the room, and the table in it, if any.</summary>
        public Room Room;
        public Table Table;
        /// <summary>When the player's connection last closed (a table without a match is left after the reconnect time).</summary>
        public DateTime Dropped;
        /// <summary>The rewards taken: the day each daily task's bonus was claimed (task id → day), the day the lucky box
        /// was opened, the Facebook friends invited (by id), the app rating's bonus.</summary>
        public readonly Dictionary<byte, DateTime> TaskClaimedDays = new Dictionary<byte, DateTime>();
        public DateTime LuckyBoxDay;
        public readonly HashSet<string> InvitedFriends = new HashSet<string>();
        public bool RateAppPaid;
        /// <summary>The gold chests taken on the day last taken.</summary>
        public int ChestsTaken;
        public DateTime ChestDay;
        /// <summary>The account's friends, and the personal info its profile shows.</summary>
        public readonly List<string> Friends = new List<string>();
        public string FullName = "", Email = "", HomeTown = "", Status = "";
        public Genders Gender = Genders.Unknown;
        public DateTime BirthDate = DateTime.MinValue;

        public int Elo(GameIds game)
        {
            return game == GameIds.CoUp ? EloCoUp : EloCoTuong;
        }
    }

    public class Mail
    {
        public string Id;
        public string From;
        public string To;
        public string Subject;
        public string Content;
        public DateTime Date;
        public bool IsRead;
        /// <summary>Deleted from the recipient's inbox, from the sender's sent box.</summary>
        public bool DeletedByRecipient;
        public bool DeletedBySender;
        /// <summary>A notice from the game (SystemMail) or a player's mail (Personal).</summary>
        public MailBoxTypes Type;
    }

    /// <summary>
    /// A room: one for each game and speed.
    /// </summary>
    public class Room
    {
        public byte Id;
        public GameIds Game;
        public GameModes Mode;
        /// <summary>Each player's time for a match, and for a move.</summary>
        public TimeSpan GameTime;
        public TimeSpan MoveTime;
        public readonly List<Table> Tables = new List<Table>();
    }

    /// <summary>
    /// A table of a room: the first player in is its owner, the second its challenger; who else comes watches.
    /// </summary>
    public class Table
    {
        public int Id;
        public Room Room;
        public int BetMoney;
        public CoUpRules Rule;
        public bool IsPlaying;
        public Match Match;
        public readonly List<Guest> Guests = new List<Guest>();

        public Guest Owner
        {
            get { return Guests.FirstOrDefault(m => m.Status == PlayerGameStatus.TableOwner); }
        }

        /// <summary>The two who play (not watching), the owner first.</summary>
        public List<Guest> Players
        {
            get { return Guests.Where(m => !m.IsObserver).OrderBy(m => m.Status == PlayerGameStatus.TableOwner ? 0 : 1).ToList(); }
        }

        public Guest Find(Account account)
        {
            return Guests.FirstOrDefault(m => m.Account == account);
        }
    }

    /// <summary>
    /// One at a table: a player or an observer, at a position of its own.
    /// </summary>
    public class Guest
    {
        public Account Account;
        public byte Position;
        public bool IsObserver;
        public PlayerGameStatus Status;
    }

    /// <summary>
    /// A finished match: the server's record of play (the revenge list, profiles, quests and leaderboards read it).
    /// </summary>
    public class Result
    {
        public GameIds Game;
        public string Winner;
        public string Loser;
        /// <summary>A draw: Winner and Loser are then just the two players.</summary>
        public bool Draw;
        public int BetMoney;
        public DateTime Date;
        /// <summary>How long the match was played (the gold chest and the fast wins count it).</summary>
        public TimeSpan Played;
        /// <summary>Each side's Elo before the match (a win against a higher Elo is a tough win).</summary>
        public int WinnerElo;
        public int LoserElo;
    }

    public class State
    {
        public readonly List<Account> Accounts = new List<Account>();
        public readonly List<Mail> Mails = new List<Mail>();
        public readonly List<Room> Rooms = new List<Room>();
        public readonly List<Result> Results = new List<Result>();
        public int LastTableId;

        /// <summary>The amounts of the 7 days of the daily login bonus: the client's default of S_dailybonusamount,
        /// which the settings page leaves as it is.</summary>
        public readonly int[] DailyBonusAmount = { 100, 200, 300, 500, 700, 1000, 1500 };

        /// <summary>The events of the news page.</summary>
        public int[] EventIds = new int[0];

        public State()
        {
            foreach (GameIds game in new[] { GameIds.CoTuong, GameIds.CoUp })
            {
                foreach (GameModes mode in new[] { GameModes.Slow, GameModes.Fast })
                {
                    var fast = mode == GameModes.Fast;
                    Rooms.Add(new Room
                    {
                        Id = (byte)(Rooms.Count + 1), Game = game, Mode = mode,
                        GameTime = TimeSpan.FromMinutes(fast ? 10 : 20), MoveTime = TimeSpan.FromMinutes(fast ? 1 : 3)
                    });
                }
            }
        }

        /// <summary>
        /// The accounts the server starts with (the testers' accounts of the debug dialog): [{"name":…,"password":…}].
        /// </summary>
        public void Seed(string file)
        {
            if (!File.Exists(file))
            {
                return;
            }
            foreach (var item in JsonDocument.Parse(File.ReadAllText(file)).RootElement.EnumerateArray())
            {
                Add(item.GetProperty("name").GetString(), item.GetProperty("password").GetString(), string.Empty);
            }
        }

        public Account Find(string name)
        {
            return Accounts.FirstOrDefault(m => string.Equals(m.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        public Account FindFacebook(string facebookId)
        {
            return Accounts.FirstOrDefault(m => m.FacebookId == facebookId);
        }

        public Account Add(string name, string password, string clientId, string facebookId = null)
        {
            var account = new Account
            {
                Name = name,
                Password = password,
                ClientId = clientId,
                FacebookId = facebookId,
                CanUpdateProfile = facebookId != null,
                IsFake = Accounts.Any(m => m.ClientId == clientId)
            };
            Accounts.Add(account);
            return account;
        }
    }
}
