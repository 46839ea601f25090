/*
 * Fills a friend-request row from FriendData: the avatar comes from the avatar id, and the name
 * and coin amount are formatted through Globals.Formats. The accept and reject buttons are left
 * for FriendRequestList to wire.
 */
using Assets.Scripts.API.ServerData;
using Assets.Scripts.Common.Extensions;
using Assets.Scripts.Scenes.Shared.SimpleList;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Scenes.Friends
{
    public class FriendRequestListItem : ListItemBaseGeneric<FriendData>
    {
        public Image imgAvatar;
        public Text lblName;
        public Text lblElo;
        public Text lblMoney;
        public Button btnAccept;
        public Button btnReject;

        protected override void BindDataGeneric(FriendData data, int index)
        {
            this.imgAvatar.sprite = Globals.Resource.GetAvatarImage(data.AvatarId);
            this.lblName.text = data.PlayerName;
            // Always shows a fixed text.
            this.lblElo.text = "Elo: N/A";
            this.lblMoney.text = Globals.Formats.Coins(data.Coins);
        }
    }
}
