/*
 * Fills one leaderboard row with the player's avatar, name and position badge.
 */
using Assets.Scripts.API.ServerData;
using Assets.Scripts.Forms;
using Assets.Scripts.Scenes.Shared.Lists;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Scenes.TopPlayers
{
    public class PlayerListItem : ListItemBase<TopPlayersData.PlayerData>
    {
        public uiToggle position;
        public Text lblPosition;
        public Button btnAvatar;
        public Image imgAvatar;
        public Text lblName;
        
        #region Overridables
        public override void Bind(TopPlayersData.PlayerData data, int index)
        {
            imgAvatar.sprite = Globals.Resource.GetAvatarImage(data.AvatarId);
            lblName.text = data.PlayerName;

            // Indices 0 to 2 select a distinct badge state and leave lblPosition alone. Any later
            // index uses state 3 and writes the one-based rank, so index 3 shows "4".
            if (index < 3)
            {
                position.SetState(index);
            }
            else
            {
                position.SetState(3);
                lblPosition.text = (index + 1).ToString();
            }
        }
        #endregion
    }
}
