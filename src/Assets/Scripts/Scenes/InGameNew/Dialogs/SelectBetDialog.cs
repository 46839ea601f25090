/*
 * Dialog for choosing a bet, either by picking one of the preset amounts or by typing a value.
 * Preset toggles and the text box mirror each other through two change handlers, each wrapping its
 * writes in SuppressEvents. OK validates the typed text against the settings minimum and the
 * caller's maximum before storing SelectedAmount. Cancel leaves SelectedAmount at the value passed
 * to Open.
 */
using Assets.Scripts.Common.Extensions;
using Assets.Scripts.Forms;
using Assets.Scripts.Scenes.Shared.Callouts;
using Assets.Scripts.Scenes.Shared.Layouts;
using Assets.Scripts.Unity;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Scenes.InGameNew.Dialogs
{
    public class SelectBetDialog : uiDialog
    {
        public InputField txtAmount;
        public GameObject betOptionsContainer;
        public GameObject prefabBetOption;
        public GridLayout layout;
        public Button btnOK;
        public Button btnCancel;
        
        public int SelectedAmount { get; set; }

        /// <summary>
        /// Bounds are inclusive and are checked only when OK is pressed, not while typing.
        /// </summary>
        private int minAmount;
        private int maxAmount;
        private List<Toggle> checks;
        private ToggleGroup group;

        protected override void OnAwake()
        {
            this.OnClick(btnCancel, () => Close(cancelled: true));
            this.OnClick(btnOK, btnOK_Click);

            this.OnChanged(txtAmount, txtAmount_Changed);

            base.OnAwake();
        }

        public void Open(int[] betMoneyOptions, int selectedBet, int maxBet)
        {
            // Preset so a cancelled dialog reports the bet it was opened with.
            SelectedAmount = selectedBet;
            minAmount = GetBetMinAmount();
            maxAmount = maxBet;

            UpdateBetOptions(betMoneyOptions, selectedBet);
            // Set after the toggles exist, so the text change handler has toggles to match
            // against.
            txtAmount.text = selectedBet.ToString();
            base.Open();
        }

        private int GetBetMinAmount()
        {
            return Globals.Settings.MinBetMoney;
        }

        private void UpdateBetOptions(int[] betMoneyOptions, int selectedBet)
        {
            // Rebuilt on every Open; old toggles are cleared from the container first.
            checks = new List<Toggle>();

            UI.Clear(betOptionsContainer);
            group = betOptionsContainer.GetComponent<ToggleGroup>();

            // Presets appear in ascending order whatever order the caller passes. If selectedBet
            // is not among them, no toggle starts on.
            foreach (var betMoney in betMoneyOptions.OrderBy(m => m))
            {
                var chkBetOption = UI.Create<Toggle>(prefabBetOption, betOptionsContainer);
                this.Show(chkBetOption);

                chkBetOption.group = group;
                chkBetOption.GetFirstChild<Text>().text = betMoney.ToFullCoinString();
                chkBetOption.isOn = betMoney == selectedBet;

                // Each toggle's handler receives its own amount, which is then written into the
                // text box.
                this.OnChanged(chkBetOption, betMoney, chkBetOption_Changed);
                checks.Add(chkBetOption);
            }

            layout.Arrange();
        }

        private void btnOK_Click()
        {
            int money = 0;

            // Non-numeric or out-of-range integer text fails here before the bounds checks.
            if (!int.TryParse(txtAmount.text, out money))
            {
                InputError(txtAmount, "Số tiền cược không hợp lệ.");
                return;
            }

            // For example, with a minimum of 1000 and a maximum of 50000, 500 is rejected, while
            // 1000 and 50000 both pass.
            if (money < minAmount)
            {
                InputError(
                    txtAmount,
                    string.Format("Tiền cược tối thiểu là {0} lượng.",
                        Globals.Formats.Number(minAmount)));
                return;
            }

            if (money > maxAmount)
            {
                InputError(
                    txtAmount,
                    string.Format("Tiền cược tối đa là {0} lượng.",
                        Globals.Formats.Number(maxAmount)));
                return;
            }

            SelectedAmount = money;
            Close(cancelled: false);
        }

        private void InputError(Component target, string message)
        {
            UI.Callout(new CalloutOptions()
            {
                Target = target,
                Message = message,
                Alignment = CalloutAlignments.TopRight,
                FontSize = 24
            });
        }

        private void chkBetOption_Changed(Toggle target, bool isOn, int betMoney)
        {
            this.SuppressEvents(() =>
            {
                // Switching a toggle off writes nothing, so the text keeps the last amount.
                if (isOn)
                    txtAmount.text = betMoney.ToString();
            });
        }

        private void txtAmount_Changed(InputField sender, string value)
        {
            this.SuppressEvents(() =>
            {
                var money = 0;
                if (int.TryParse(value, out money))
                {
                    // The ToggleGroup normally keeps one toggle on. Allowing switch-off for the
                    // loop lets every toggle go off when the typed amount matches no preset. For
                    // example, with presets 1000 and 5000, typing 3000 turns both off.
                    group.allowSwitchOff = true;

                    foreach (var c in checks)
                        if (money.ToFullCoinString() == c.GetFirstChild<Text>().text)
                            c.isOn = true;
                        else
                            c.isOn = false;

                    group.allowSwitchOff = false;
                }
            });
        }
    }
}
