/*
 * Shows an invitation text with yes and no buttons and closes with false for yes and true for no.
 * This matches the "canceled" meaning callers read from Closed.
 */
using UnityEngine.UI;
using Assets.Scripts.API.Enums;
using Assets.Scripts.Forms;
using Assets.Scripts.Localization;
using Assets.Scripts.Scenes.Shared;
using Assets.Scripts.Unity;

namespace Assets.Scripts.Scenes.GameHall
{
    public class InvitationDialog : uiDialog
    {
        public Text lblContent;
        public Button btnYes;
        public Button btnNo;

        public Toggle chkRejectInvitations;

        protected override void OnAwake()
        {
            this.OnClick(btnYes, () => Close(false));
            this.OnClick(btnNo, () => Close(true));
        }

        public void Open(string playerName, int playerElo, GameIds gameId, int betMoney)
        {
            // The bet amount is inserted as a raw integer with no number formatting.
            lblContent.text = string.Format("{0} (elo: {1}) mời bạn chơi {2} {3} lượng. Bạn có đồng ý không?", playerName, playerElo, Res.Text(gameId), betMoney);

            base.Open();
        }
    }
}
