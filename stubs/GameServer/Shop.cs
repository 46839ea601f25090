// Stand-in for the Kỳ Vương game server: the shop. Its catalogue is the client's own built-in item list (the
// default of S_itemsinfo: ids, names, days, prices); the items an account buys are kept in Account.Items.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Assets.Scripts;
using Assets.Scripts.API;
using Assets.Scripts.API.Enums;
using Assets.Scripts.API.ServerData;

namespace KyVuong.GameServer
{
    public partial class Server
    {
        /// <summary>The items of the shop; an item with no price (-1) is not for sale.</summary>
        public readonly List<ItemInfo> Catalogue = (List<ItemInfo>)typeof(Globals.SettingsManager)
            .GetMethod("GetDefaultItemsInfo", BindingFlags.Instance | BindingFlags.NonPublic)
            .Invoke(new Globals.SettingsManager(), null);

        void ShopHandlers()
        {
            On(ApiEventTypes.GET_SHOPPING_ITEMS_INFO_BY_TYPE_REQUEST, (s, p) =>
            {
                var type = p.Read<ShoppingItemTypes>();
                var data = new List<object>();
                foreach (var item in Catalogue.Where(m => m.Price >= 0 && TypeOf(m) == type))
                {
                    data.AddRange(new object[] { item.Id, item.Days, item.Price, Owns(s.Account, item.Id) });
                }
                s.Send(ApiEventTypes.GET_SHOPPING_ITEMS_INFO_BY_TYPE_REQUEST, data.ToArray());
            });

            On(ApiEventTypes.BUY_ITEM_REQUEST, (s, p) =>
            {
                var id = p.Read<byte>();
                var item = Catalogue.FirstOrDefault(m => m.Id == id);
                var account = s.Account;
                var failure = Owns(account, id) ? BuyItemResult.Duplicated
                    : item == null || item.Price < 0 ? BuyItemResult.NotAvailable
                    : account.Coins < item.Price ? BuyItemResult.NotEnoughMoney
                    : (BuyItemResult?)null;
                if (failure != null)
                {
                    s.Send(ApiEventTypes.BUY_ITEM_FAILURE, failure.Value);
                    return;
                }
                account.Coins -= item.Price;
                account.Items[id] = item.Days < 0 ? DateTime.MaxValue : DateTime.Now.AddDays(item.Days);
                // the client takes the price from its coins
                s.Send(ApiEventTypes.BUY_ITEM_RESULT, item.Price);
            });
        }

        /// <summary>
        /// The avatars come first, the wands from the first wand the client knows (its knownItems) on.
        /// </summary>
        static ShoppingItemTypes TypeOf(ItemInfo item)
        {
            return item.Id < new Globals.GameResource.KnownItems().PREVENT_KICK_WAND ? ShoppingItemTypes.Avatar : ShoppingItemTypes.Wand;
        }

        static bool Owns(Account account, int id)
        {
            DateTime until;
            return account.Items.TryGetValue(id, out until) && until > DateTime.Now;
        }
    }
}
