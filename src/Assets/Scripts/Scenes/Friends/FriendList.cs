/*
 * Friend-screen list whose rows follow ListType: friends, incoming requests or invite candidates.
 * OnItemBinded runs for each bound row. It wires the profile button to selection and sets button
 * labels and visibility for the type. It then forwards the action buttons to FirstAction and
 * SecondAction with the row's FriendData. FriendListItem fills the avatar, online toggle, name,
 * rank and coins.
 */
using System;
using Assets.Scripts.API.ServerData;
using Assets.Scripts.API.Enums;
using Assets.Scripts.Common.Extensions;
using Assets.Scripts.Scenes.Shared;
using Assets.Scripts.Scenes.Root;
using Assets.Scripts.Scenes.Shared.Lists;
using Assets.Scripts.Unity;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Scenes.Friends
{
    public class FriendList : ListBase<FriendListItem, FriendData>
    {
        public enum ItemType
        {
            Friend,
            Request,
            Invite
        }

        /// <summary>
        /// Set per list instance; decides the button labels and visibility in OnItemBinded.
        /// </summary>
        public ItemType ListType;

        public event Action<FriendData> FirstAction;
        public event Action<FriendData> SecondAction;

        protected override void OnItemBinded(FriendListItem item)
        {
            this.OnClick(item.btnProfile, item, OnItemSelected);

            switch (ListType)
            {
                case ItemType.Friend:
                    // Label means "send mail".
                    item.lblActionFirstLabel.text = "Gửi thư";
                    // The second button ("join table") appears only for online friends whose
                    // GameId is CoTuong or CoUp.
                    if (item.Data.IsOnline && (item.Data.GameId == GameIds.CoTuong || item.Data.GameId == GameIds.CoUp))
                    {
                        item.btnActionSecond.gameObject.SetActive(true);
                        item.lblActionSecondLabel.text = "Vào bàn";
                    }
                    else
                    {
                        item.btnActionSecond.gameObject.SetActive(false);
                    }
                    break;
                case ItemType.Invite:
                    // Label means "add friend"; invite rows have a single action.
                    item.lblActionFirstLabel.text = "Thêm bạn";
                    item.btnActionSecond.gameObject.SetActive(false);
                    break;
                case ItemType.Request:
                    // Labels mean "accept" and "reject"; this case leaves the second button's
                    // active state unchanged.
                    item.lblActionFirstLabel.text = "Đồng ý";
                    item.lblActionSecondLabel.text = "Từ chối";
                    break;
            }

            this.OnClick(item.btnActionFirst, () => FirstAction.Raise(item.Data), null, true);
            // Rows whose second button is inactive get no second handler.
            if (item.btnActionSecond.gameObject.activeSelf)
            {
                this.OnClick(item.btnActionSecond, () => SecondAction.Raise(item.Data), null, true);
            }
        }
    }

    public class FriendListItem : ListItemBase<FriendData>
    {
        public Button btnProfile;
        public Image imgAvatar;
        public Forms.uiToggle tglIsOnline;
        public Text lblName;
        public Text lblRank;
        public Text lblCoin;

        public Button btnActionFirst;
        public Text lblActionFirstLabel;

        public Button btnActionSecond;
        public Text lblActionSecondLabel;

        /// <summary>
        /// Rank and coin texts are both derived from Coins.
        /// </summary>
        public override void Bind(FriendData data, int index)
        {
            this.imgAvatar.sprite = Globals.Resource.GetAvatarImage(data.AvatarId);
            this.tglIsOnline.OnOff(data.IsOnline);
            this.lblName.text = data.PlayerName;
            this.lblRank.text = data.Coins.ToRankString();
            this.lblCoin.text = data.Coins.ToCoinString();
        }
    }
}
