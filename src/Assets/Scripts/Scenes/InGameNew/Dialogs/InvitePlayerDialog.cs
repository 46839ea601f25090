/*
 * Dialog that lets the user invite players to a table from two tabs, waiting players and friends.
 * Each tab's list is fetched from the server the first time the tab is selected and then cached.
 * Later visits rebind the cached entries, so their Invited flags persist. Single invites go
 * through InvitePlayerList's InvitePlayer event. The invite-all button sends one request for every
 * entry not yet invited on the current tab. Open must be used so the list has the table's bet and
 * Elo before it sorts.
 */
using Assets.Scripts.Common.Extensions;
using Assets.Scripts.API;
using Assets.Scripts.API.ServerData;
using Assets.Scripts.API.Logics;
using Assets.Scripts.Forms;
using Assets.Scripts.Scenes.Shared;
using Assets.Scripts.Scenes.Shared.SimpleList;
using Assets.Scripts.Scenes.Shared.Tabs;
using Assets.Scripts.Unity;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;

namespace Assets.Scripts.Scenes.InGameNew.Dialogs
{
    public class InvitePlayerDialog : uiDialog
    {
        private enum TabIndexes
        {
            WaitingPlayers,
            WaitingFriends
        }

        public TabBase tabs;
        public InvitePlayerList inviteList;
        public Button btnInviteAll;
        public Text lblNoData;

        /// <summary>
        /// Null until the first fetch for that tab completes; the load methods use null to mean not
        /// fetched yet.
        /// </summary>
        private List<InvitePlayerData> waitingPlayers;
        private List<InvitePlayerData> waitingFriends;

        /// <summary>
        /// Resolves to the cached list of the active tab. Any index other than WaitingPlayers
        /// yields the friends list.
        /// </summary>
        private List<InvitePlayerData> players
        {
            get { return tabs.selectedIndex == (int)TabIndexes.WaitingPlayers ? waitingPlayers : waitingFriends; }
        }

        protected override void OnAwake()
        {
            tabs.SelectedIndexChanged += (index) =>
            {
                if (index == (int)TabIndexes.WaitingPlayers)
                    LoadWaitingPlayers();
                else
                    LoadWaitingFriends();
            };

            // Sends the invite, then marks the entry so the row shows it as invited. Updating the
            // button afterwards makes the label switch once the last entry is invited.
            inviteList.InvitePlayer += (player) =>
            {
                Globals.Net.Out.InvitePlayer(player.Data.PlayerName);
                inviteList.MarkAsInvited(player);
                UpdateInviteAllStatus();
            };

            this.OnClick(btnInviteAll, () =>
            {
                var invited = InviteAll();
                // When no uninvited entries remained, the dialog closes as cancelled. Otherwise it
                // closes as confirmed.
                Close(!invited);
            });

            tabs.InitTab((int)TabIndexes.WaitingPlayers, true);
        }

        private bool InviteAll()
        {
            var playerNames = players.Where(m => m.Invited == false).Select(m => m.Data.PlayerName).ToArray();

            if (playerNames.Length > 0)
            {
                Globals.Net.Out.InviteMultiPlayers(playerNames);
                return true;
            }

            return false;
        }

        private void UpdateInviteAllStatus()
        {
            switch (tabs.selectedIndex)
            {
                case (int)TabIndexes.WaitingPlayers:
                    // Count is zero both when every entry is invited and when the list is empty,
                    // so an empty tab also shows the close label.
                    if (waitingPlayers.Count(m => m.Invited == false) == 0)
                        btnInviteAll.GetFirstChild<Text>().text = "Đóng";
                    else
                        btnInviteAll.GetFirstChild<Text>().text = "Mời Tất Cả";
                    break;

                case (int)TabIndexes.WaitingFriends:
                    if (waitingFriends.Count(m => m.Invited == false) == 0)
                        btnInviteAll.GetFirstChild<Text>().text = "Đóng";
                    else
                        btnInviteAll.GetFirstChild<Text>().text = "Mời Tất Cả";
                    break;
            }
        }

        private void LoadWaitingPlayers()
        {
            // Only the first visit to the tab hits the server; later visits rebind the cached
            // entries.
            if (waitingPlayers == null)
            {
                tabs.IsLoading = true;

                UI.StartLoading();
                Globals.Net.Out.GetWaitingPlayers((data) =>
                {
                    // An empty result alerts the user and closes the whole dialog as cancelled, so
                    // this tab never shows an empty fetched list.
                    if (data.Length == 0)
                    {
                        CommonDialogs.Alert("Không có người chơi nào đang tìm bàn. Vui lòng thử lại sau.");
                        Close(cancelled: true);
                    }
                    else
                    {
                        waitingPlayers = ConvertData(data);
                        tabs.Switch();

                        UI.FinishLoading();
                        ShowInView();

                        // The field is set by now, so this second call takes the else branch and
                        // binds the list.
                        LoadWaitingPlayers();
                    }
                });
            }
            else
                ShowWaitingPlayers();
        }

        private void ShowWaitingPlayers()
        {
            if (waitingPlayers.Count == 0)
                inviteList.SetNoDataMessage("Hiện không có người chơi nào đang tìm bàn.");
            inviteList.Bind(waitingPlayers.ToArray());
            UpdateInviteAllStatus();
        }

        private void LoadWaitingFriends()
        {
            if (waitingFriends == null)
            {
                tabs.IsLoading = true;

                UI.StartLoading();
                // Unlike the players tab, an empty friends result is cached and shown with a
                // no-data message instead of closing the dialog.
                Globals.Net.Out.GetFriendsToInvite((data) =>
                {
                    waitingFriends = ConvertData(data);
                    tabs.Switch();

                    UI.FinishLoading();
                    ShowInView();

                    LoadWaitingFriends();
                });
            }
            else
                ShowWaitingFriends();
        }

        private void ShowWaitingFriends()
        {
            if (waitingFriends.Count == 0)
                inviteList.SetNoDataMessage("Hiện không có bạn bè nào đang tìm bàn.");
            inviteList.Bind(waitingFriends.ToArray());
            UpdateInviteAllStatus();
        }

        private List<InvitePlayerData> ConvertData(PlayerData[] data)
        {
            // Every entry starts uninvited.
            return data.Select(m => new InvitePlayerData()
            {
                Data = m,
                Invited = false
            }).ToList();
        }

        public void Open(int betMoney, int elo)
        {
            // Must be set before base.Open binds any list, because InvitePlayerList.SortItems
            // derives its matching range from this table.
            inviteList.Table = new MatchingTable()
            {
                BetMoney = betMoney,
                Elo = elo
            };

            base.Open();
        }
    }
}
