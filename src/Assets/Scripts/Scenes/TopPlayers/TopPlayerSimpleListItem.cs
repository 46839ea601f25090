/*
 * Compact version of the leaderboard row. After setting the position badge, avatar and name, it
 * first hides all eight optional widgets, then shows only the ones the row needs. This way nothing
 * from an earlier bind stays visible. For DANG_LEN rows it shows an up or down arrow and the
 * absolute RisingPoint, with the icon chosen by category. For other types it shows TotalPoint with
 * the category's icon and, for coin and Elo categories, a rank label. layout.Arrange runs after
 * all visibility changes.
 */
using Assets.Scripts.API.ServerData;
using Assets.Scripts.Forms;
using Assets.Scripts.Scenes.Shared.Layouts;
using Assets.Scripts.Scenes.Shared.SimpleList;
using Assets.Scripts.Unity;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Scenes.TopPlayers
{
    public class TopPlayerSimpleListItem : ListItemBaseGeneric<TopPlayersData.PlayerData>
    {
        public uiToggle position;
        public Text lblPosition;
        public Text lblName;
        public Image imgAvatar;
        public Button btnAvatar;
        public Text lblElo;
        public Image imgFire;
        public Image imgCoins;
        public Image imgUp;
        public Image imgDown;
        public Text lblValue;
        public Image imgRank;
        public Text lblRank;
        public StackLayout layout;

        protected override void BindDataGeneric(TopPlayersData.PlayerData data, int index)
        {
            if (index < 3)
            {
                position.SetState(index);
            }
            else
            {
                // Rows from the fourth onward show the one-based rank, so index 4 shows "5", and
                // get the normal name colour and size 22.
                position.SetState(3);
                lblPosition.text = (index + 1).ToString();

                lblName.color = Globals.Resource.colors.normalText;
                lblName.fontSize = 22;
            }

            imgAvatar.sprite = Globals.Resource.GetAvatarImage(data.AvatarId);
            lblName.text = data.PlayerName;

            // Clearing everything here means each branch below only needs to list what it shows. A
            // category not handled below leaves just the badge, avatar and name.
            this.Hide(imgFire, imgCoins, lblElo, lblValue, imgRank, lblRank, imgUp, imgDown);
            if (data.Type == TopPlayersData.TopType.DANG_LEN)
            {
                // Zero counts as rising and shows the up arrow.
                if (data.RisingPoint >= 0)
                {
                    imgUp.Show();
                }
                else
                {
                    imgDown.Show();
                }

                switch (data.Category)
                {
                    case TopPlayersData.TopCategory.DAI_GIA:
                        this.Show(imgCoins, lblValue);
                        // Absolute value because the arrow already carries the sign. For example,
                        // RisingPoint -300 shows Coins(300).
                        lblValue.text = Globals.Formats.Coins(Mathf.Abs(data.RisingPoint));
                        break;

                    case TopPlayersData.TopCategory.NHIET_TINH:
                        this.Show(imgFire, lblValue);
                        // Appends a fixed word in a fixed hex colour after the number.
                        lblValue.text = string.Format("{0} <color=#A29486>ván</color>", Globals.Formats.Number(Mathf.Abs(data.RisingPoint)));
                        break;

                    case TopPlayersData.TopCategory.CO_TUONG:
                    case TopPlayersData.TopCategory.CO_UP:
                        this.Show(lblElo, lblValue);
                        lblValue.text = Globals.Formats.Number(Mathf.Abs(data.RisingPoint));
                        break;
                }
            }
            else
            {
                switch (data.Category)
                {
                    case TopPlayersData.TopCategory.DAI_GIA:
                        this.Show(imgCoins, lblValue, imgRank, lblRank);
                        lblValue.text = Globals.Formats.Coins(data.TotalPoint);
                        lblRank.text = Globals.Formats.CoinRank(data.TotalPoint);
                        break;

                    case TopPlayersData.TopCategory.NHIET_TINH:
                        this.Show(imgFire, lblValue);
                        // Unlike the other non-rising branches, this one takes the absolute
                        // TotalPoint.
                        lblValue.text = string.Format("{0} <color=#A29486>ván</color>", Globals.Formats.Number(Mathf.Abs(data.TotalPoint)));
                        break;

                    case TopPlayersData.TopCategory.CO_TUONG:
                    case TopPlayersData.TopCategory.CO_UP:
                        this.Show(lblElo, lblValue, imgRank, lblRank);
                        // The width is set only in this branch and is not reset by the other
                        // branches.
                        lblValue.GetComponent<RectTransform>().Width(70);
                        lblValue.text = Globals.Formats.Number(data.TotalPoint);
                        // The rank uses Formats.EloRank on the Elo value, where DAI_GIA uses
                        // CoinRank on coins.
                        lblRank.text = Globals.Formats.EloRank(data.TotalPoint, true);
                        break;
                }
            }


            layout.Arrange();
        }
    }
}
