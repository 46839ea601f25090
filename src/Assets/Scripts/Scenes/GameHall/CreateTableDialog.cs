/*
 * A dialog that sets the bet for a new table. Open builds one toggle per bet option in ascending
 * order, checks the one equal to the preferred bet, fills the amount field, and shows the rule
 * panel only for Cờ Úp. Checking a toggle copies its amount into the field, and OK reads only the
 * field. OK stores SelectedAmount and SelectedRule and closes as not cancelled only when the
 * amount passes every check. Cancel leaves the values that Open set.
 */
using Assets.Scripts.API.Enums;
using Assets.Scripts.Common.Extensions;
using Assets.Scripts.Forms;
using Assets.Scripts.Scenes.Shared.Callouts;
using Assets.Scripts.Scenes.Shared.Layouts;
using Assets.Scripts.Unity;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Scenes.GameHall
{
    /// <summary>
    /// Asks for the bet of a new table and, in Cờ Úp, whether captured hidden pieces are turned face up.
    /// </summary>
    public class CreateTableDialog : uiDialog
    {
        public InputField txtAmount;
        public GameObject betOptionsContainer;
        public GameObject prefabBetOption;
        public GridLayout layout;
        public GameObject pnlRule;
        public Toggle chkCoLat;
        public Button btnOK;
        public Button btnCancel;

        /// <summary>
        /// This is set to prefBet by Open and replaced only by an amount that OK has validated.
        /// </summary>
        public int SelectedAmount { get; private set; }

        /// <summary>
        /// true: Cờ Úp with <see cref="CoUpRules.CoLat"/>.
        /// </summary>
        public bool SelectedRule { get; private set; }

        /// <summary>
        /// The upper bound for OK, taken from Open's maxCoins. If it is below MinBetMoney, no
        /// amount can pass.
        /// </summary>
        private int maxAmount;

        protected override void OnAwake()
        {
            this.OnClick(btnCancel, () => Close(cancelled: true));
            this.OnClick(btnOK, btnOK_Click);

            base.OnAwake();
        }

        public void Open(int[] betOptions, int prefBet, int maxCoins, GameIds gameId)
        {
            maxAmount = maxCoins;
            SelectedAmount = prefBet;
            // The rule starts from the saved preference, so a cancelled dialog still reports that
            // preference.
            SelectedRule = Globals.Settings.PrefCoUpRule;

            // Open can run many times on this dialog, so the toggles from the previous call are
            // removed first.
            UI.Clear(betOptionsContainer);
            // The toggles share one ToggleGroup, so checking one unchecks the others.
            var group = betOptionsContainer.GetComponent<ToggleGroup>();

            foreach (var betMoney in betOptions.OrderBy(m => m))
            {
                var chkBetOption = UI.Create<Toggle>(prefabBetOption, betOptionsContainer);
                this.Show(chkBetOption);

                chkBetOption.group = group;
                chkBetOption.GetFirstChild<Text>().text = betMoney.ToFullCoinString();
                // If prefBet is not among the options, no toggle is checked, but the field still
                // shows prefBet. The change handler is wired after this, so setting isOn here does
                // not write to the field.
                chkBetOption.isOn = betMoney == prefBet;

                this.OnChanged(chkBetOption, betMoney, chkBetOption_Changed);
            }

            // The grid is arranged only after every toggle is in place.
            layout.Arrange();

            txtAmount.text = prefBet.ToString();
            chkCoLat.isOn = SelectedRule;
            this.ShowHide(gameId == GameIds.CoUp, pnlRule);

            base.Open();
        }

        private void chkBetOption_Changed(Toggle target, bool isOn, int betMoney)
        {
            // Unchecking does nothing, and typing in the field does not uncheck the toggle.
            if (isOn)
                txtAmount.text = betMoney.ToString();
        }

        private void btnOK_Click()
        {
            int money;

            // Empty text, non-digits, or a number outside the int range all fail to parse, for
            // example "1.000" or "abc".
            if (!int.TryParse(txtAmount.text, out money))
            {
                InputError("Số tiền cược không hợp lệ.");
                return;
            }

            // For example, with a minimum of 1000, an amount of 500 shows the error and keeps the
            // dialog open.
            if (money < Globals.Settings.MinBetMoney)
            {
                InputError(string.Format("Tiền cược tối thiểu là {0} lượng.", Globals.Formats.Number(Globals.Settings.MinBetMoney)));
                return;
            }

            if (money > maxAmount)
            {
                InputError(string.Format("Tiền cược tối đa là {0} lượng.", Globals.Formats.Number(maxAmount)));
                return;
            }

            SelectedAmount = money;
            // The checkbox is read even when the rule panel is hidden; Open set it from the saved
            // preference.
            SelectedRule = chkCoLat.isOn;
            Close(cancelled: false);
        }

        private void InputError(string message)
        {
            // The error is a callout at the top right of the amount field. Nothing is stored and
            // the dialog stays open.
            UI.Callout(new CalloutOptions()
            {
                Target = txtAmount,
                Message = message,
                Alignment = CalloutAlignments.TopRight,
                FontSize = 24
            });
        }
    }
}
