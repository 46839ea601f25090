/*
 * The Friends scene fetches the player's friend data each time it is shown. Bind splits that data
 * into accepted friends and pending requests and then marks the scene ready. Accepting or
 * rejecting a request, or closing a friend's profile, fetches the whole list again through the
 * same Bind. Search results fill a third list on their own. Most actions show the loading
 * indicator and hide it in their reply callback.
 */
using System.Linq;
using Assets.Scripts.API.ServerData;
using Assets.Scripts.Scenes.InGameNew;
using Assets.Scripts.Scenes.Shared;
using Assets.Scripts.Scenes.Shared.Tabs;
using Assets.Scripts.Unity;
using UnityEngine.UI;

namespace Assets.Scripts.Scenes.Friends
{
    /// <summary>
    /// The Friends scene: the friends, the friend requests to answer, and a search to find new friends.
    /// </summary>
    public class FriendsController : SceneBase
    {
        public TabBase tabs;
        public FriendList lstFriends;
        public FriendRequestList lstRequests;
        public FriendList lstSearch;
        public InputField txtSearch;
        public Button btnSearch;

        public FriendsController() : base(SceneIds.Friends, true)
        {
        }

        protected override void RegisterUIEvents()
        {
            // a friend removed from the profile leaves the list
            lstFriends.ItemSelected += item => CommonDialogs.Profile(item.Data.PlayerName).Closed += _ => Globals.Net.Out.GetFriends(Bind);
            lstFriends.FirstAction += friend => CommonDialogs.SendMail(friend.PlayerName);
            lstFriends.SecondAction += JoinTable;

            // Accept and Reject share Answered, which keeps the loading indicator up through two
            // replies: the answer and then the refetched list.
            lstRequests.Accept += friend =>
            {
                UI.StartLoading();
                Globals.Net.Out.AcceptFriendRequest(friend.PlayerName, Answered);
            };
            lstRequests.Reject += friend =>
            {
                UI.StartLoading();
                Globals.Net.Out.RejectFriendRequest(friend.PlayerName, Answered);
            };

            lstSearch.ItemSelected += item => CommonDialogs.Profile(item.Data.PlayerName);
            lstSearch.FirstAction += friend =>
            {
                UI.StartLoading();
                Globals.Net.Out.RequestFriend(friend.PlayerName, message =>
                {
                    UI.FinishLoading();
                    UI.Toast("{0}", message);
                });
            };

            // The search text goes to the server exactly as typed, empty text included.
            this.OnClick(btnSearch, () =>
            {
                UI.StartLoading();
                Globals.Net.Out.SearchFriends(txtSearch.text, data =>
                {
                    // Search results are shown in the server's order, without the online-first
                    // sorting that Bind applies.
                    lstSearch.Bind(data);
                    UI.FinishLoading();
                });
            });
        }

        protected override void OnAwake()
        {
            // The scene is loaded once and kept, so the previous search is wiped each time it is
            // shown.
            txtSearch.text = string.Empty;
            lstSearch.ClearItems();
            tabs.InitTab(0);

            Globals.Net.Out.GetFriends(data =>
            {
                Bind(data);
                // OnReady waits for the first reply, so the scene is never shown with empty lists
                // before the data arrives.
                OnReady();
            });
        }

        private void Bind(FriendData[] data)
        {
            // Online entries come first, because true sorts before false when descending, then
            // entries follow FriendData's own ordering. For example, offline A and online B and C
            // give B, C, A.
            var sorted = data.OrderByDescending(m => m.IsOnline).ThenBy(m => m).ToArray();

            // Entries whose status is neither IsFriend nor IsRequesting appear in neither list.
            lstFriends.Bind(sorted.Where(m => m.FriendStatus == FriendData.Relationship.IsFriend).ToArray());
            lstRequests.Bind(sorted.Where(m => m.FriendStatus == FriendData.Relationship.IsRequesting).ToArray());
        }

        private void Answered(string message)
        {
            UI.Toast("{0}", message);

            Globals.Net.Out.GetFriends(data =>
            {
                Bind(data);
                UI.FinishLoading();
            });
        }

        private void JoinTable(FriendData friend)
        {
            UI.StartLoading();
            // On success the loading indicator is not hidden here; the InGame scene is loaded with
            // the table's game, mode, room and table ids.
            Globals.Net.Out.JoinFriendTable(friend.PlayerName,
                data => LoadScene(SceneIds.InGame, new GameParams { GameId = data.GameId, GameMode = data.GameMode, RoomId = data.RoomId, TableId = data.TableId }),
                failure =>
                {
                    UI.FinishLoading();
                    CommonDialogs.Alert(string.Format("Không thể vào bàn của {0}.", friend.PlayerName));
                });
        }
    }
}
