/*
 * Fills one full leaderboard row from a PlayerData record. It sets the position badge, avatar and
 * name, then shows or hides the rising-delta arrows according to data.Type. Next, data.Category
 * decides which figure is shown: coins, fire count or Elo, plus money and rank. data.Type ==
 * DAN_DAU picks the highlight colour for the main figure. Any other type writes the absolute
 * RisingPoint into lblDelta. Every branch sets visibility explicitly for the widgets it touches,
 * and layout.Arrange runs last so the stack reflects the final visibility.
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
    public class TopPlayerListItem : ListItemBaseGeneric<TopPlayersData.PlayerData>
    {
        public uiToggle position;
        public Text lblPosition;
        public Text lblName;
        public Image imgAvatar;
        public Button btnAvatar;
        public Text lblElo;
        public Image imgFire;
        public Text lblFire;
        public Image imgCoins;
        public Text lblCoins;
        public Image imgDeltaUp;
        public Image imgDeltaDown;
        public Text lblDelta;
        public Image imgMoney;
        public Text lblMoney;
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
                // Rows from the fourth onward also get the normal text colour and font size 22.
                // The first three keep their current name colour and size.
                position.SetState(3);
                lblPosition.text = (index + 1).ToString();

                lblName.color = Globals.Resource.colors.normalText;
                lblName.fontSize = 22;
            }

            imgAvatar.sprite = Globals.Resource.GetAvatarImage(data.AvatarId);
            lblName.text = data.PlayerName;

            // Rising
            if (data.Type != TopPlayersData.TopType.DANG_LEN)
            {
                imgDeltaDown.Hide();
                imgDeltaUp.Hide();
                lblDelta.Hide();
            }
            else
            {
                lblDelta.Show();

                if (data.RisingPoint >= 0)
                {
                    imgDeltaDown.Hide();
                    imgDeltaUp.Show();
                }
                else
                {
                    imgDeltaDown.Show();
                    imgDeltaUp.Hide();
                }
            }

            // A category not listed here leaves the Elo, fire, coin, money and rank widgets as
            // they were.
            switch (data.Category)
            {
                case TopPlayersData.TopCategory.DAI_GIA:
                    lblElo.Hide();
                    imgFire.Hide();
                    lblFire.Hide();

                    imgMoney.Hide();
                    lblMoney.Hide();
                    imgCoins.Show();
                    lblCoins.Show();
                    // For DAI_GIA the coin figure and the coin rank both come from TotalPoint, and
                    // the money widgets are hidden.
                    lblCoins.text = Globals.Formats.Coins(data.TotalPoint);
                    if (data.Type == TopPlayersData.TopType.DAN_DAU)
                    {
                        lblCoins.color = Globals.Resource.colors.highlightText;
                    }
                    else
                    {
                        lblCoins.color = Globals.Resource.colors.normalText;
                        // lblDelta.text is written for every type except DAN_DAU, but the label is
                        // visible only for DANG_LEN. With RisingPoint -5000 it shows Coins(5000).
                        lblDelta.text = Globals.Formats.Coins(Mathf.Abs(data.RisingPoint));
                    }

                    imgRank.Show();
                    lblRank.Show();
                    lblRank.color = Globals.Resource.colors.normalText;
                    lblRank.text = Globals.Formats.CoinRank(data.TotalPoint);
                    break;

                case TopPlayersData.TopCategory.NHIET_TINH:
                    lblElo.Hide();
                    imgCoins.Hide();
                    lblCoins.Hide();

                    imgFire.Show();
                    lblFire.Show();
                    // For NHIET_TINH the fire figure comes from TotalPoint, while the money label
                    // and the rank come from data.Money.
                    lblFire.text = Globals.Formats.Number(data.TotalPoint);
                    if (data.Type == TopPlayersData.TopType.DAN_DAU)
                    {
                        lblFire.color = Globals.Resource.colors.highlightText;
                    }
                    else
                    {
                        lblFire.color = Globals.Resource.colors.normalText;
                        lblDelta.text = Globals.Formats.Number(Mathf.Abs(data.RisingPoint));
                    }

                    imgMoney.Show();
                    lblMoney.Show();
                    lblMoney.color = Globals.Resource.colors.normalText;
                    lblMoney.text = Globals.Formats.Coins(data.Money);

                    imgRank.Show();
                    lblRank.Show();
                    lblRank.color = Globals.Resource.colors.normalText;
                    lblRank.text = Globals.Formats.CoinRank(data.Money);
                    break;

                case TopPlayersData.TopCategory.CO_TUONG:
                case TopPlayersData.TopCategory.CO_UP:
                    imgFire.Hide();
                    lblFire.Hide();

                    imgCoins.Hide();
                    lblCoins.Hide();

                    lblElo.Show();
                    if (data.Type == TopPlayersData.TopType.DAN_DAU)
                    {
                        lblElo.color = Globals.Resource.colors.normalText;
                        // ColorUtility.ToHtmlStringRGBA gives eight hex digits. The highlight
                        // colour is therefore embedded as a rich-text tag around the Elo number
                        // only, while the "Elo:" prefix keeps the normal colour.
                        lblElo.text = string.Format("Elo: <color=#{0}>{1}</color>", ColorUtility.ToHtmlStringRGBA(Globals.Resource.colors.highlightText), Globals.Formats.Number(data.TotalPoint));
                    }
                    else
                    {
                        lblElo.color = Globals.Resource.colors.normalText;
                        lblElo.text = string.Format("Elo: {0}", Globals.Formats.Number(data.TotalPoint));
                        lblDelta.text = Globals.Formats.Number(Mathf.Abs(data.RisingPoint));
                    }

                    imgMoney.Show();
                    lblMoney.Show();
                    lblMoney.color = Globals.Resource.colors.normalText;
                    lblMoney.text = Globals.Formats.Coins(data.Money);

                    imgRank.Show();
                    lblRank.Show();
                    lblRank.color = Globals.Resource.colors.normalText;
                    // For CO_TUONG and CO_UP the rank comes from Money, not from the Elo value.
                    lblRank.text = Globals.Formats.CoinRank(data.Money);
                    break;
            }

            layout.Arrange();
        }
    }
}
