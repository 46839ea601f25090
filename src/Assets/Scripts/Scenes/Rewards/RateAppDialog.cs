/*
 * Shows a rate-the-app prompt filled from a RateAppContent: bonus, a title the player can copy and
 * preview texts. Open stores the content and copies its title to the system clipboard straight
 * away. The copy button is shown only when settings allow it and copies the title again.
 */
using Assets.Scripts.API.ServerData;
using Assets.Scripts.Forms;
using Assets.Scripts.Unity;
using static Assets.Scripts.Globals;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Scenes.Rewards
{
    public class RateAppDialog : uiDialog
    {
        public Text lblBonus;
        public InputField txtTitle;
        public Text lblTitleDemo;
        public Text lblContentDemo;
        public Text lblNotice;

        public Button btnRate;
        public Button btnCopy;

        RateAppContent data;
    
        protected override void OnAwake()
        {
            btnRate.OnClick(() => Close(false));

            if (Settings.RateAppCanCopy)
            {
                btnCopy.Show();
                btnCopy.OnClick(() =>
                {
                    CopyTitle();
                    UI.Toast(Settings.RateAppCopyDesc);
                });
            }
            else
            {
                btnCopy.Hide();
            }
        }
        
        /// <summary>
        /// Reads the data set by Open, so Open must have run before the copy button is used.
        /// </summary>
        private void CopyTitle()
        {
            GUIUtility.systemCopyBuffer = data.Title;
        }

        public void Open(RateAppContent data)
        {
            this.data = data;
            
            CopyTitle();

            lblBonus.Text(Formats.Number(data.Bonus));

            txtTitle.Text(data.Title);

            lblTitleDemo.Text(data.Title);
            lblContentDemo.Text(data.Content);
            
            lblNotice.Text(Settings.RateAppWarning);
            
            Open();
        }
    }
}
