using System;
using System.IO;
using System.Linq;
using Assets.Scripts;
using Assets.Scripts.API.Enums;
using KyVuong.GameServer;
using Xunit;

namespace KyVuong.Tests
{
    /// <summary>
    /// The Rewards scene's jobs, from the client against the game server stand-in.
    /// </summary>
    public class RewardsJobsTests
    {
        const int DailyQuests = 1, FacebookInvitation = 2, RateApp = 3, LuckyBox = 4;

        [Fact]
        public void DailyQuestsShowTheDaysProgressAndADoneQuestPaysItsBonus()
        {
            using (var game = new Game())
            {
                var account = Enter(game);
                lock (game.Server.Lock)
                {
                    // Of one win today and one yesterday, only today's counts. The win-one quest
                    // shows 1/1, and the play-three quest does not reach 2/3.
                    game.Server.State.Results.Add(new Result { Game = GameIds.CoTuong, Winner = "an", Loser = "binh", Date = DateTime.Now });
                    game.Server.State.Results.Add(new Result { Game = GameIds.CoTuong, Winner = "an", Loser = "binh", Date = DateTime.Now.AddDays(-1) });
                }

                OpenReward(game, DailyQuests);
                Assert.True(game.WaitFor("lstDailyQuest/content/prefabItem(Clone)/lblTitle Thắng 1 ván cờ"));
                Assert.True(game.Shows("lblProgress <color=#72A8C6FF>1</color>/1"));
                Assert.False(game.Shows("lblProgress <color=#72A8C6FF>2</color>/3"));

                // The third quest is the win-one quest, and its bonus is the 200 in the coin check
                // below.
                game.Click("lstDailyQuest/content/prefabItem(Clone)/btnClaim#3");
                Assert.True(game.WaitFor("Nhận thưởng nhiệm vụ Thắng 1 ván cờ."));
                Assert.Equal(Account.StartCoins + 100 + 200, account.Coins);
            }
        }

        [Fact]
        public void AQuestNotDoneOrAlreadyPaidPaysNothing()
        {
            using (var game = new Game())
            {
                var account = Enter(game);
                lock (game.Server.Lock)
                {
                    game.Server.State.Results.Add(new Result { Game = GameIds.CoTuong, Winner = "an", Loser = "binh", Date = DateTime.Now });
                    // Marks one quest as paid today. Of the two clicked, one is then already paid,
                    // and the play-three quest, with one game today, is not done.
                    account.TaskClaimedDays[2] = DateTime.Today;
                }

                OpenReward(game, DailyQuests);
                Assert.True(game.WaitFor("lstDailyQuest/content/prefabItem(Clone)/lblTitle Chơi 3 ván cờ"));
                game.Click("lstDailyQuest/content/prefabItem(Clone)/btnClaim#2");
                game.Click("lstDailyQuest/content/prefabItem(Clone)/btnClaim#3");
                // Both requests must show in the log first. Half a second more then lets any late
                // answer appear before the check that nothing was paid.
                Assert.True(Game.Run(() => game.Log.ToString().Split('\n').Count(m => m.StartsWith("an REQUEST_TASK_BONUS_REQUEST")) == 2));
                Game.Run(() => false, 0.5);
                Assert.False(game.Shows("Nhận thưởng nhiệm vụ"));
                Assert.Equal(Account.StartCoins + 100, account.Coins);
            }
        }

        [Fact]
        public void LuckyBoxPaysWhatItHolds()
        {
            using (var game = new Game())
            {
                var account = Enter(game);
                OpenReward(game, LuckyBox);
                Assert.True(game.WaitFor("Hãy chọn một chiếc hộp may mắn."));
                game.Click("box3");
                Assert.True(game.WaitFor("lblNotice Chúc mừng bạn được thưởng"));
                // The message must name exactly the coins gained, which is the account's coins
                // beyond the start coins and the 100 bonus.
                Assert.True(game.Shows(string.Format("Chúc mừng bạn được thưởng {0} lượng.", account.Coins - Account.StartCoins - 100)));
                Assert.Equal(DateTime.Today, account.LuckyBoxDay);
            }
        }

        [Fact]
        public void ASecondLuckyBoxThatDayIsRefused()
        {
            using (var game = new Game())
            {
                var account = Enter(game);
                // Records a box as already opened today, so the click below is refused.
                account.LuckyBoxDay = DateTime.Today;
                OpenReward(game, LuckyBox);
                Assert.True(game.WaitFor("Hãy chọn một chiếc hộp may mắn."));
                game.Click("box1");
                Assert.True(game.WaitFor("Bạn không được thưởng. Chiếc hộp may mắn chỉ mở được 1 lần 1 ngày"));
                Assert.Equal(Account.StartCoins + 100, account.Coins);
            }
        }

        [Fact]
        public void InvitingFacebookFriendsPaysForEachFriendNotInvitedBefore()
        {
            using (var game = new Game())
            {
                // Three friends have ids 201 to 203. Since 202 is already invited, only 201 and
                // 203 are listed as buttons, and clicks #1 and #2 choose both.
                var account = Enter(game, "{\"id\":\"100\",\"name\":\"An\",\"friends\":[{\"id\":\"201\",\"name\":\"Bình\"},{\"id\":\"202\",\"name\":\"Chi\"},{\"id\":\"203\",\"name\":\"Dũng\"}]}");
                lock (game.Server.Lock)
                    account.InvitedFriends.Add("202");

                OpenReward(game, FacebookInvitation);
                Assert.True(game.WaitFor("lstFacebook/content/prefabItem(Clone) [button] Dũng"));
                Assert.False(game.Shows("[button] Chi"));
                game.Click("lstFacebook/content/prefabItem(Clone)#1");
                game.Click("lstFacebook/content/prefabItem(Clone)#2");
                game.Click("btnInvite");
                // Two successful invites pay 500 in all, and afterwards the account holds all
                // three ids, 202 included once.
                Assert.True(game.WaitFor("Bạn được thưởng 500 lượng cho 2 lời mời thành công."));
                Assert.Equal(Account.StartCoins + 100 + 500, account.Coins);
                Assert.Equal(new[] { "201", "202", "203" }, account.InvitedFriends.OrderBy(m => m));
            }
        }

        [Fact]
        public void NoMoreThanFiftyFriendsAreChosenAtOnce()
        {
            using (var game = new Game())
            {
                // Builds 51 friends with ids 201 to 251, one more than may be chosen at once.
                var friends = string.Join(",", Enumerable.Range(1, 51).Select(i => "{\"id\":\"" + (200 + i) + "\",\"name\":\"Bạn " + i + "\"}"));
                Enter(game, "{\"id\":\"100\",\"name\":\"An\",\"friends\":[" + friends + "]}");
                OpenReward(game, FacebookInvitation);
                Assert.True(game.WaitFor("[button] Bạn 51"));
                for (int i = 1; i <= 51; i++)
                {
                    // Each of the 51 items is clicked; the last is refused, and the counter stays
                    // at 50 of 50.
                    game.Click("lstFacebook/content/prefabItem(Clone)#" + i);
                }
                Assert.True(game.WaitFor("Bạn chỉ được chọn tối đa 50 người trong một lần mới."));
                Assert.True(game.Shows("Bạn đã chọn 50/50"));
            }
        }

        [Fact]
        public void RatingTheAppOpensTheStorePageAndPaysItsBonus()
        {
            using (var game = new Game())
            {
                var account = Enter(game);
                OpenReward(game, RateApp);
                Assert.True(game.WaitFor("dialogRateApp(Clone)/btnRate"));

                var output = new StringWriter();
                var console = Console.Out;
                Console.SetOut(output);
                // The store page is opened through OpenURL, seen on standard output captured
                // around this click.
                game.Click("btnRate");
                Console.SetOut(console);
                Assert.Contains("OpenURL https://play.google.com/store/apps/details?id=com.example.conorvizo", output.ToString());
                // A bonus of 1000 is shown as 1.000 and added to the account.
                Assert.True(game.WaitFor("Cảm ơn bạn đã bình chọn. Bạn nhận được 1.000 lượng thưởng."));
                Assert.Equal(Account.StartCoins + 100 + 1000, account.Coins);
            }
        }

        [Fact]
        public void ASecondRatingIsNotPaid()
        {
            using (var game = new Game())
            {
                var account = Enter(game);
                // Marks the rating bonus as already paid, so rating again earns nothing.
                account.RateAppPaid = true;
                OpenReward(game, RateApp);
                Assert.True(game.WaitFor("dialogRateApp(Clone)/btnRate"));
                game.Click("btnRate");
                Assert.True(game.WaitFor("Bạn đã nhận thưởng bình chọn rồi."));
                Assert.Equal(Account.StartCoins + 100, account.Coins);
            }
        }

        /// <summary>
        /// Starts the client (with the Facebook identity of its device, when given), registers "an" and waits for the
        /// daily bonus of that first day.
        /// </summary>
        static Account Enter(Game game, string facebook = null)
        {
            // A fresh device directory; facebook.json, written when given, supplies the identity
            // and friend list.
            var device = Game.Temp("kv-device");
            if (facebook != null)
            {
                File.WriteAllText(Path.Combine(device, "facebook.json"), facebook);
            }
            game.Start(device);
            game.Register("an", "secret1");
            var account = game.Account("an");
            // The 100 first-day bonus arrives only after registering. Waiting for it makes later
            // coin checks start from a settled balance.
            Assert.True(Game.Run(() => account.Coins == Account.StartCoins + 100));
            return account;
        }

        static void OpenReward(Game game, int index)
        {
            game.Click("btnRewards");
            // The lucky box entry appearing shows the list has loaded before an entry is clicked
            // by position.
            Assert.True(game.WaitFor("lstReward/content/prefabItem(Clone) [button] Chiếc hộp may mắn"));
            game.Click("lstReward/content/prefabItem(Clone)#" + index);
        }
    }
}
