/*
 * Selects which of several GameObjects is visible by an integer index. Awake, SetState and Apply
 * all go through ShowState, which calls Hide on the whole states array, then Show on the entry at
 * state, plus the fixedState entry when both indexes are in range.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using Assets.Scripts.Unity;
using Assets.Scripts.Forms;

namespace Assets.Scripts.Forms {
    public class uiToggle : MonoBehaviour, IAppliable {

        #region properties

        public GameObject[] states;

        public int state;
        public int fixedState = -1;

        #endregion

        #region events

        private void Awake() {
            ShowState();
        }

        #endregion 

        #region methods

        public void NoState() {
            SetState(-1);
        }

        public void SetState(int state) {
            // Setting the same value again skips the redraw; call Apply to force one.
            if (this.state != state) {
                this.state = state;
                ShowState();
            }
        }

        public void OnOff(bool on) {
            if (on) {
                On();
            }
            else {
                Off();
            }
        }

        public void On() {
            SetState(1);
        }

        public void Off() {
            SetState(0);
        }

        private void ShowState() {
            this.Hide(states);
            // An out-of-range state, such as -1 from NoState, leaves nothing shown, and fixedState
            // is shown only alongside a valid state.
            if (this.state >= 0 && this.state < states.Count()) {
                this.Show(states[this.state]);
                if (this.fixedState >= 0 && this.fixedState < states.Count()) {
                    this.Show(states[this.fixedState]);
                }
            }
        }

        public void Apply() {
            ShowState();
        }

        public bool IsOn() {
            // Only state 1 counts as on; 0, -1 and 2 all return false.
            return (this.state == 1);
        }


        #endregion

    }
}
