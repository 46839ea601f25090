/*
 * Fills one invite row from its entry and shows whether an invite has been sent.
 */
using Assets.Scripts.Forms;
using Assets.Scripts.Scenes.Shared.SimpleList;
using UnityEngine.UI;

namespace Assets.Scripts.Scenes.InGameNew.Dialogs
{
    public class InvitePlayerListItem : ListItemBaseGeneric<InvitePlayerData>
    {
        public Image imgAvatar;
        public Text lblName;
        public Text lblElo;
        public Text lblCoins;
        public Button btnInvite;

        public uiToggle status;

        protected override void BindDataGeneric(InvitePlayerData data, int index)
        {
            imgAvatar.sprite = Globals.Resource.GetAvatarImage(data.Data.AvatarId);
            lblName.text = data.Data.PlayerName;
            lblElo.text = Globals.Formats.FullElo(data.Data.Elo);
            lblCoins.text = Globals.Formats.Coins(data.Data.Coins);

            // Driven by the stored flag, so a rebound row keeps its invited marker.
            status.OnOff(data.Invited);
        }
    }
}
