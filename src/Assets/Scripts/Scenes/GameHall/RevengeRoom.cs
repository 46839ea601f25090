/*
 * Displays a list of revenge opponents. RevengeGame copies one RevengeGameData into an avatar,
 * name, Elo, lost coins, a four-state status toggle and an online or offline icon. RevengeRoom
 * wires each row's avatar, join and challenge buttons to its own events. The handlers read the
 * row's GenericData at click time, so a row rebound to another entry raises events for the entry
 * it shows then.
 */
using Assets.Scripts.API.ServerData;
using Assets.Scripts.Common.Extensions;
using Assets.Scripts.Scenes.Shared.SimpleList;
using Assets.Scripts.Unity;
using System;
using UnityEngine.UI;

namespace Assets.Scripts.Scenes.GameHall
{
    public class RevengeGame : ListItemBaseGeneric<RevengeGameData>
    {
        public Button btnAvatar;
        public Image imgAvatar;
        public Text lblName;
        public Text lblElo;
        public Text lblLostCoins;
        public Forms.uiToggle status;
        public Button btnJoin;
        public Button btnChallenge;
        public UnityEngine.UI.Image imgOnline;
        public UnityEngine.UI.Image imgOffline;

        /// <summary>
        /// Status maps to toggle states: Offline gives 0; InSameRoom gives 1 when the player has a
        /// table (TableId zero or more) and 2 when TableId is negative; NotInSameRoom gives 3. Any
        /// other status leaves the toggle in its previous state.
        /// </summary>
        protected override void BindDataGeneric(RevengeGameData data, int index)
        {
            imgAvatar.sprite = Globals.Resource.GetAvatarImage(data.AvatarId);
            lblName.text = data.PlayerName;
            lblElo.text = data.Elo.ToEloString();
            lblLostCoins.text = data.LostBetMoney.ToCoinString();
            switch(data.Status)
            {
                case RevengeGameData.RevengeStatus.Offline:
                    status.SetState(0);
                    break;
                case RevengeGameData.RevengeStatus.InSameRoom:
                    if (data.TableId >= 0)
                    {
                        status.SetState(1);
                    }
                    else
                    {
                        status.SetState(2);
                    }
                    break;
                case RevengeGameData.RevengeStatus.NotInSameRoom:
                    status.SetState(3);
                    break;
            }
            // Every status except Offline counts as online, and one image is shown while the other
            // is hidden, so the pair never shows both.
            if(data.Status == RevengeGameData.RevengeStatus.Offline)
            {
                imgOffline.Show();
                imgOnline.Hide();
            }
            else
            {
                imgOffline.Hide();
                imgOnline.Show();
            }
        }
    }

    public class RevengeRoom : ListBase
    {
        public event Action<RevengeGameData> JoinTable;
        public event Action<RevengeGame> Challenge;
        public event Action<string> ViewProfile;
        public Text lblTitle;

        /// <summary>
        /// Casts each item to RevengeGame, so the list must hold only that type. Avatar clicks send
        /// the player name, join clicks send the row's data, and challenge clicks send the row
        /// itself.
        /// </summary>
        protected override void RegisterEvents(ListItemBase item)
        {
            var game = (RevengeGame)item;
            this.OnClick(game.btnAvatar, () =>
            {
                ViewProfile.Raise(game.GenericData.PlayerName);
            }, null, true);
            this.OnClick(game.btnJoin, () =>
            {
                JoinTable.Raise(game.GenericData);
            }, null, true);
            this.OnClick(game.btnChallenge, () =>
            {
                Challenge.Raise(game);
            }, null, true);
        }
    }
}
