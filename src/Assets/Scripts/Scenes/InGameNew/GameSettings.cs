/*
 * An in-game settings panel that shows the vibration, music and sound toggles, a button to forbid
 * observer chat, and a bonus-percent badge. Opening it runs the base Open and then UpdateStates,
 * which sets each toggle from the global settings, asks the user object for the bonus percent with
 * UpdateBonusPercent as callback, shows the chat button according to GameState, and finally
 * re-lays out the panel. The badge is also refreshed whenever the global BonusPercentChanged event
 * fires.
 */
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Unity;
using Assets.Scripts.Forms;
using Assets.Scripts.Scenes.Shared.Popups;
using Assets.Scripts.Scenes.Shared.Layouts;

namespace Assets.Scripts.Scenes.InGameNew
{
    public class GameSettings : MenuBase
    {
        public Button btnAddCoins;
        public Button btnFeedback;
        public uiToggle chkViberation;
        public uiToggle chkMusic;
        public uiToggle chkSound;
        public Button btnForbidObserverChat;
        public GridLayout layout;
        public GameObject bonus;
        public Text lblBonus;

        public GameSettings() : base() { }

        /// <summary>
        /// Must be assigned before UpdateStates or Open runs, since UpdateStates reads it without a
        /// null check.
        /// </summary>
        public GameState GameState { get; set; }

        void Awake()
        {
            // Paired with the unsubscribe in OnDestroy so the event never calls into a destroyed
            // panel.
            Globals.Events.BonusPercentChanged += UpdateBonusPercent;
        }

        void OnDestroy()
        {
            Globals.Events.BonusPercentChanged -= UpdateBonusPercent;
        }

        public void ShowBonusPercent()
        {
            // The badge stays hidden until the callback delivers a value.
            ExGameObject.Hide(bonus);

            Globals.App.User.AcquireBonusPercent(UpdateBonusPercent);
        }

        void UpdateBonusPercent(int percent)
        {
            // A percent of 0 or less hides the badge. A percent of 15 shows "15%". In the review
            // version the badge is always hidden.
            if (percent <= 0 || Globals.Settings.Server.IsReviewVersion)
            {
                ExGameObject.Hide(bonus);
            }
            else
            {
                lblBonus.text = string.Format("{0}%", percent);
                ExGameObject.Show(bonus);
            }
        }

        public void UpdateStates()
        {
            ShowBonusPercent();
            ShowViberationSettings();
            ShowMusicSettings();
            ShowSoundSettings();

            // The button appears only while playing, when observer chat isn't already forbidden,
            // and when the local user isn't an observer.
            if (GameState.IsPlaying() && !GameState.IsObserverChatForbidden && !GameState.IsLocalObserver())
            {
                btnForbidObserverChat.Show();
            }
            else
            {
                btnForbidObserverChat.Hide();
            }

            // Runs after the visibility changes above, so the arrangement sees the final set of
            // shown items.
            UpdateSize();
        }

        public void ShowViberationSettings()
        {
            var isViberationOn = Globals.Settings.VibrateEnabled;

            chkViberation.OnOff(isViberationOn);

            chkViberation.GetFirstChild<Text>().text = isViberationOn ? "Bật rung" : "Tắt rung";
        }

        public void ShowMusicSettings()
        {
            var isMusicOn = Globals.Audio.MusicEnabled;

            chkMusic.OnOff(isMusicOn);

            chkMusic.GetFirstChild<Text>().text = isMusicOn ? "Bật nhạc nền" : "Tắt nhạc nền";
        }

        public void ShowSoundSettings()
        {
            var isSoundOn = Globals.Audio.SoundEnabled;

            chkSound.OnOff(isSoundOn);

            chkSound.GetFirstChild<Text>().text = isSoundOn ? "Bật tiếng" : "Tắt tiếng";
        }

        void UpdateSize()
        {
            layout.Arrange();

            var myRect = GetComponent<RectTransform>();
            myRect.FromBottom(90.5f);
        }

        /// <summary>
        /// Because this uses "new" rather than override, UpdateStates only runs when Open is called
        /// through a GameSettings reference.
        /// </summary>
        public new void Open(Button activeOwner)
        {
            base.Open(activeOwner);

            UpdateStates();
        }
    }
}
