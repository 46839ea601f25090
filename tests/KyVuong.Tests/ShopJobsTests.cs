/*
 * Drives the client's shop through the Game helper against its game server, and checks both what
 * the screen shows and what the server's account holds. Each test starts the client, registers a
 * player and opens the shop, then clicks and waits on screen lines. Server-side accounts and the
 * catalogue are changed under game.Server.Lock before the client acts, so the shop's list can
 * purposely differ from what the server will answer. One Game is created and disposed per test.
 */
using System;
using System.Linq;
using Assets.Scripts.Scenes.Root;
using Assets.Scripts.Scenes.Shop;
using KyVuong.GameServer;
using Xunit;

namespace KyVuong.Tests
{
    /// <summary>
    /// The shop's jobs, from the client against the game server stand-in.
    /// </summary>
    public class ShopJobsTests
    {
        [Fact]
        public void ShopListsAvatarsAndWandsAndWhatThePlayerOwns()
        {
            using (var game = new Game())
            {
                game.Start();
                game.Register("an", "secret1");
                // Item 9 is granted with no expiry before the shop is opened, so the wands tab
                // must show it as owned. The lock is held because the server reads accounts on its
                // own threads.
                lock (game.Server.Lock)
                    game.Account("an").Items[9] = DateTime.MaxValue;

                game.Click("btnShop");
                // The avatar list counts as loaded once an item button shows the price 50.000,
                // with a dot grouping the thousands.
                Assert.True(game.WaitFor("lstAvatar/content/prefabItem(Clone) [button] 50.000"));
                game.Click("tabWands");
                Assert.True(game.WaitFor("lstGameItem/content/prefabItem(Clone) [button] Luận cờ"));
                // The first wand in the list is the one granted above: its status toggle is on,
                // and its detail page names it and labels its button as owned.
                Assert.True(ScreenManager.Active.GetCurrentScene<ShopController>().lstGameItem.Items[0].tglStatus.IsOn());

                game.Click("lstGameItem/content/prefabItem(Clone)");
                Assert.True(game.WaitFor("lblItemName Chống đuổi"));
                Assert.True(game.Shows("btnConfirmed [button] Đang sở hữu"));
            }
        }

        [Fact]
        public void BuyingAnAvatarTakesItsPriceAndTheAvatarIsOwned()
        {
            using (var game = new Game())
            {
                game.Start();
                game.Register("an", "secret1");
                var account = game.Account("an");
                // Registration leaves the account at StartCoins + 100, and the later price check
                // is counted from that figure.
                Assert.True(Game.Run(() => account.Coins == Account.StartCoins + 100));
                OpenAvatars(game);

                // The avatar picked here is the one the server knows as id 5, as the checks on
                // Items[5] below show.
                game.Click("lstAvatar/content/prefabItem(Clone)#4");
                Assert.True(game.WaitFor("lblItemName Mỹ nhân"));
                game.Click("btnConfirmed");
                Assert.True(game.WaitFor("Bạn đã mua hình đại diện Mỹ nhân thành công."));
                // Worked price: StartCoins + 100 - 5000, so this avatar costs 5000 coins.
                Assert.Equal(Account.StartCoins + 100 - 5000, account.Coins);
                // The purchase gives a time-limited ownership that reaches more than nine days
                // ahead.
                Assert.True(account.Items[5] > DateTime.Now.AddDays(9));
                // After the purchase the list still holds the same six avatars and is not grown.
                Assert.Equal(6, ScreenManager.Active.GetCurrentScene<ShopController>().lstAvatar.Items.Count);
            }
        }

        [Fact]
        public void AnItemOfAListBoundAgainIsSelectedOnceATouch()
        {
            using (var game = new Game())
            {
                game.Start();
                game.Register("an", "secret1");
                OpenAvatars(game);
                var list = ScreenManager.Active.GetCurrentScene<ShopController>().lstAvatar;
                // The list is bound twice with the data it already shows. A handler left over from
                // each bind would make one touch select the item more than once.
                var data = list.Items.Select(m => m.Data).ToArray();
                list.Bind(data);
                list.Bind(data);

                var selected = 0;
                // The counter is attached after both binds, so exactly one ItemSelected per click
                // is expected.
                list.ItemSelected += item => selected++;
                game.Click("lstAvatar/content/prefabItem(Clone)#4");
                Assert.Equal(1, selected);
            }
        }

        [Theory]
        [InlineData("owned", "Bạn đã sở hữu hình đại diện này rồi.")]
        [InlineData("gone", "Hiện hình đại diện này không tồn tại.")]
        [InlineData("dear", "Bạn không đủ tiền để sở hữu hình đại diện này.")]
        public void BuyingAnItemOwnedGoneOrTooDearBringsItsMessage(string reason, string message)
        {
            using (var game = new Game())
            {
                game.Start();
                game.Register("an", "secret1");
                OpenAvatars(game);
                var account = game.Account("an");
                // what changed on the server since the list came: bought on another device, withdrawn, spent
                lock (game.Server.Lock)
                {
                    // Each case makes the server disagree with the list the client is already
                    // showing.
                    switch (reason)
                    {
                        case "owned": account.Items[5] = DateTime.MaxValue; break;
                        // Removes id 5, the avatar about to be bought, from the catalogue.
                        case "gone": game.Server.Catalogue.RemoveAll(m => m.Id == 5); break;
                        // 100 coins is below the 5000 price of avatar 5.
                        case "dear": account.Coins = 100; break;
                    }
                }

                game.Click("lstAvatar/content/prefabItem(Clone)#4");
                game.Click("btnConfirmed");
                Assert.True(game.WaitFor(message));
                // Only the "owned" case leaves item 5 on the account; in the other cases the
                // refused purchase adds nothing.
                Assert.Equal(reason == "owned", account.Items.ContainsKey(5));
            }
        }

        /// <summary>
        /// Opens the shop and waits until the avatar list has loaded, so the callers can click its
        /// items straight away.
        /// </summary>
        static void OpenAvatars(Game game)
        {
            game.Click("btnShop");
            Assert.True(game.WaitFor("lstAvatar/content/prefabItem(Clone) [button] 50.000"));
        }
    }
}
