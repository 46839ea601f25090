// Stand-in for the Kỳ Vương game server: its state, in memory, in one place (accounts; halls, tables,
// social and shop are added by the parts that need them). Every part reads and changes it under Server.Lock.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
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
    }

    public class State
    {
        public readonly List<Account> Accounts = new List<Account>();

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
