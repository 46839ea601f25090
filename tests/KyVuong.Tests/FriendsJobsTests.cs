/*
 * End-to-end tests of the Friends scene. Each test starts an in-process game server through the
 * Game helper, starts the client and registers "an", then drives the UI by clicking and typing
 * named controls. Other players log in on raw sockets and speak in ApiEvent packets. Server state
 * is seeded or changed inside game.Server.Lock, because the server runs on its own threads. Screen
 * lines are matched as control path plus text, and checks run frames until that text shows.
 */
using System.Linq;
using System.Net.Sockets;
using Assets.Scripts;
using Assets.Scripts.API;
using Assets.Scripts.API.Enums;
using Assets.Scripts.Scenes.Friends;
using Assets.Scripts.Scenes.Root;
using Assets.Scripts.Scenes.Shared;
using Xunit;

namespace KyVuong.Tests
{
    /// <summary>
    /// The Friends scene's jobs, from the client against the game server stand-in; the other player is played
    /// through the project's own ApiEvent classes.
    /// </summary>
    public class FriendsJobsTests
    {
        [Fact]
        public void FriendsAndRequestsAreListedTheSearchFindsPlayersAndAFriendGetsMail()
        {
            using (var game = new Game())
            {
                game.Start();
                game.Register("an", "secret1");
                using (var binh = game.Other("binh"))
                {
                    lock (game.Server.Lock)
                    {
                        // The seeding happens before OpenFriends, so the scene's first load sees
                        // it. It adds "chi", makes "an" and "binh" mutual friends, puts binh in
                        // Rooms[1], and leaves a friend request from chi to an.
                        var state = game.Server.State;
                        state.Add("chi", "secret1", "ADR_chi");
                        state.Find("an").Friends.Add("binh");
                        state.Find("binh").Friends.Add("an");
                        state.Find("binh").Room = state.Rooms[1];
                        state.Find("an").FriendRequests.Add("chi");
                    }

                    OpenFriends(game);
                    // Shows is used here without waiting, because OpenFriends already ran frames
                    // until the scene reported ready.
                    Assert.True(game.Shows("lstFriends/content/prefabItem(Clone)/lblName binh"));
                    var friend = ScreenManager.Active.GetCurrentScene<FriendsController>().lstFriends.Items.Single();
                    // binh is online through its socket. Rooms[1] shows on the row as CoTuong,
                    // room id 2.
                    Assert.True(friend.tglIsOnline.IsOn());
                    Assert.Equal(GameIds.CoTuong, friend.Data.GameId);
                    Assert.Equal(2, friend.Data.RoomId);
                    game.Click("tabRequests");
                    Assert.True(game.WaitFor("lstRequests/layout/prefabItem(Clone)/lblName chi"));

                    game.Click("tabSearch");
                    // The query "CH" finds the lower-case "chi", so this search ignores case. chi
                    // is not an's friend, so the row offers the add-friend action.
                    game.Type("txtSearch", "CH");
                    game.Click("btnSearch");
                    Assert.True(game.WaitFor("lstSearch/content/prefabItem(Clone)/lblName chi"));
                    Assert.True(game.Shows("lstSearch/content/prefabItem(Clone)/lblActionFirstLabel Thêm bạn"));

                    game.Click("tabFriends");
                    // A friend row's first action opens the mail composer with the To field
                    // already holding the friend's name.
                    game.Click("lstFriends/content/prefabItem(Clone)/btnActionFirst");
                    Assert.True(game.WaitFor("dialog-mail-composer(Clone)/txtTo [input] binh"));
                }
            }
        }

        [Fact]
        public void AFriendsTableIsJoinedFromTheFriendsRowWhenTheFriendSitsAtOne()
        {
            // The socket login for "bo" needs no client, so it can happen before game.Start. Both
            // are disposed at the end of the using blocks.
            using (var game = new Game())
            using (var bo = game.Other("bo"))
            {
                game.Start();
                game.Register("an", "secret1");
                lock (game.Server.Lock)
                {
                    game.Server.State.Find("an").Friends.Add("bo");
                    game.Server.State.Find("bo").Friends.Add("an");
                }
                // bo is in a room but at no table. The row still offers the join-table action, and
                // using it gives an alert that must be closed with OK.
                Game.JoinRoom(bo);

                OpenFriends(game);
                Assert.True(game.WaitFor("lstFriends/content/prefabItem(Clone)/lblActionSecondLabel Vào bàn"));
                game.Click("lstFriends/content/prefabItem(Clone)/btnActionSecond");
                Assert.True(game.WaitFor("Không thể vào bàn của bo."));
                game.Click("dialog-alert(Clone)/btnOK");

                // bo makes a quick table with a bet of 50. Run waits on server state until that
                // table exists, and then the same row action takes an into InGame at bo's table.
                Game.Send(bo, ApiEventTypes.CREATE_TABLE_QUICK_REQUEST, 50, false);
                Assert.True(Game.Run(() => game.Account("bo").Table != null));
                game.Click("lstFriends/content/prefabItem(Clone)/btnActionSecond");
                Assert.True(Game.Run(() => Game.Shown(SceneIds.InGame)));
                Assert.Equal(game.Account("bo").Table, game.Account("an").Table);
            }
        }

        [Fact]
        public void ARequestReachesTheOtherAcceptingMakesBothFriendsAndRemovingEndsItForBoth()
        {
            using (var game = new Game())
            {
                game.Start();
                game.Register("an", "secret1");
                using (var binh = game.Other("binh"))
                {
                    // an sends the request from a search row's first action. binh's socket then
                    // receives a FRIEND_REQUEST push whose first string is the sender's name.
                    OpenFriends(game);
                    game.Click("tabSearch");
                    game.Type("txtSearch", "binh");
                    game.Click("btnSearch");
                    Assert.True(game.WaitFor("lstSearch/content/prefabItem(Clone)/lblName binh"));
                    game.Click("lstSearch/content/prefabItem(Clone)/btnActionFirst");
                    Assert.True(game.WaitFor("Đã gửi lời mời kết bạn tới binh."));

                    var push = Game.Receive(binh);
                    Assert.Equal(ApiEventTypes.FRIEND_REQUEST, push.Type);
                    Assert.Equal("an", new ApiEventParser(push).Read<string>());
                    // binh accepts with a raw FRIEND_ACCEPT_REQUEST that names "an". Once the
                    // server confirms, an's account lists binh.
                    binh.Send(new ApiEvent(ApiEventTypes.FRIEND_ACCEPT_REQUEST, 0, new object[] { "an" }).Packet);
                    Assert.Equal(ApiEventTypes.FRIEND_ACCEPT_REQUEST_SUCCESS, Game.Receive(binh).Type);
                    Assert.Contains("binh", game.Account("an").Friends);

                    // the friend's profile (the profile dialog) removes the friend
                    game.Click("FriendsController/btnBack");
                    Assert.True(Game.Run(() => Game.Shown(SceneIds.MainHall)));
                    OpenFriends(game);
                    game.Click("lstFriends/content/prefabItem(Clone)/btnProfile");
                    Assert.True(game.WaitFor("dialog-profile-update(Clone)/profile/lblPlayerName binh"));
                    game.Click("btnRemoveFriend");
                    Assert.True(game.WaitFor("Đã xóa binh khỏi danh sách bạn bè."));
                    // After removal the row disappears from the client, and neither account keeps
                    // the other as a friend.
                    Assert.True(Game.Run(() => !game.Shows("lstFriends/content/prefabItem(Clone)")));
                    Assert.Empty(game.Account("an").Friends);
                    Assert.Empty(game.Account("binh").Friends);
                }
            }
        }

        [Fact]
        public void ARequestAlreadySentIsNotSentAgainAndARejectedOneIsDropped()
        {
            using (var game = new Game())
            {
                game.Start();
                game.Register("an", "secret1");
                // binh and chi are added straight to server state with no connection, so the
                // search finds accounts that are not logged in.
                lock (game.Server.Lock)
                {
                    game.Server.State.Add("binh", "secret1", "ADR_binh");
                    game.Server.State.Add("chi", "secret1", "ADR_chi");
                    game.Server.State.Find("an").FriendRequests.Add("chi");
                }

                OpenFriends(game);
                game.Click("tabSearch");
                game.Type("txtSearch", "binh");
                game.Click("btnSearch");
                Assert.True(game.WaitFor("lstSearch/content/prefabItem(Clone)/lblName binh"));
                game.Click("lstSearch/content/prefabItem(Clone)/btnActionFirst");
                Assert.True(game.WaitFor("Đã gửi lời mời kết bạn tới binh."));
                // A second add on the same row gives the already-sent message, and binh's requests
                // still hold "an" only once.
                game.Click("lstSearch/content/prefabItem(Clone)/btnActionFirst");
                Assert.True(game.WaitFor("Bạn đã gửi lời mời kết bạn tới binh rồi."));
                Assert.Equal(new[] { "an" }, game.Account("binh").FriendRequests);

                // rejecting waits for the accept's reply, as the client has it
                game.Click("tabRequests");
                Assert.True(game.WaitFor("lstRequests/layout/prefabItem(Clone)/lblName chi"));
                game.Click("btnReject");
                Assert.True(game.WaitFor("Bạn đã từ chối lời mời kết bạn của chi."));
                // The log line shows the client's FRIEND_REJECT_REQUEST answered with
                // FRIEND_ACCEPT_REQUEST_SUCCESS. The reject message appears only after that reply.
                Assert.Contains("an FRIEND_REJECT_REQUEST -> FRIEND_ACCEPT_REQUEST_SUCCESS", game.Log.ToString());
                Assert.Empty(game.Account("an").FriendRequests);
                Assert.Empty(game.Account("an").Friends);
            }
        }

        /// <summary>
        /// Clicks the main hall's friends button and fails the test unless the Friends scene is
        /// shown, loaded and no longer switching within Run's default 10 seconds.
        /// </summary>
        static void OpenFriends(Game game)
        {
            game.Click("btnFriends/button");
            Assert.True(Game.Run(() => Game.Shown(SceneIds.Friends)));
        }
    }
}
