/*
 * Drives the two-choice mode switch in the game hall: two labelled buttons, one toggle and swipe
 * gestures all lead to ChangeMode. ChangeMode highlights one label, sets the toggles and raises
 * ModeChanged with the chosen bool. Init sets the labels and the starting state without raising
 * the event.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Forms;
using Assets.Scripts.Scenes.Shared;
using Assets.Scripts.Unity;

namespace Assets.Scripts.Scenes.GameHall
{
    public class GameModeController : MonoBehaviour
    {
        public Button btnMode1;
        public Button btnMode2;

        public uiToggle tglMode;
        public uiToggle[] tglSpritesMode;

        private SwipeDetector swiper;
        private Text txtMode1;
        private Text txtMode2;
        private bool isOff;

        public event Action<bool> ModeChanged;

        private void Awake()
        {
            txtMode1 = btnMode1.GetComponentInChildren<Text>();
            txtMode2 = btnMode2.GetComponentInChildren<Text>();
            this.OnClick(tglMode.GetComponent<Button>(), () => ChangeMode(tglMode.IsOn()));
            this.OnClick(btnMode1, () => ChangeMode(true));
            this.OnClick(btnMode2, () => ChangeMode(false));
            
            // A left swipe chooses true and a right swipe chooses false, the same values as the
            // first and second buttons.
            swiper = this.AcquireComponent<SwipeDetector>();
            swiper.DELTA_MIN = 0.5f;
            swiper.DISTANCE_MIN = 10;
            if (swiper)
                swiper.Swiped += direction =>
                {
                    if (direction == SwipeDirection.Left) ChangeMode(true);
                    else if (direction == SwipeDirection.Right) ChangeMode(false);
                };

        }

        public void Init(string mode1, string mode2, bool isOff, bool isCoUp)
        {
            // Init can run before Awake, so the label references are looked up here if they are
            // still unset.
            if (!txtMode1) txtMode1 = btnMode1.GetComponentInChildren<Text>();
            if (!txtMode2) txtMode2 = btnMode2.GetComponentInChildren<Text>();
            txtMode1.text = mode1;
            txtMode2.text = mode2;
            ChangeMode(isOff, false);
            foreach (var tgl in tglSpritesMode)
            {
                tgl.OnOff(isCoUp);
            }
        }

        private void ChangeMode(bool isOff, bool fireChanged = true)
        {
            // Repeating the current choice raises no event. Calls with fireChanged false, as from
            // Init, always reapply the colours and toggle.
            if (this.isOff == isOff && fireChanged) return;
            this.isOff = isOff;
            if (isOff)
            {
                txtMode1.color = Globals.Resource.colors.highlightText;
                txtMode2.color = Globals.Resource.colors.normalText;
            }
            else
            {
                txtMode1.color = Globals.Resource.colors.normalText;
                txtMode2.color = Globals.Resource.colors.highlightText;
            }
            // The toggle is set to the opposite of the bool: true highlights the first label and
            // turns the toggle off.
            tglMode.OnOff(!isOff);
            if (fireChanged && ModeChanged != null) ModeChanged(isOff);
        }
    }
}
