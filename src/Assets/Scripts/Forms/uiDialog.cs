using System;
using Assets.Scripts.Effects;
using Assets.Scripts.Scenes;
using UnityEngine;

namespace Assets.Scripts.Forms
{
    /// <summary>
    /// Base of the dialogs, created by UI.CreateDialog in a dialog layer of the root scene.
    /// Life: Awake → OnAwake; Open → (activates unless AutoActivate is off: then it stays hidden until ShowInView)
    /// OnOpening → ShowInView (shows it, ends the loading indicator, OnOpened); Update → OnUpdate;
    /// Close(cancelled) → OnClosed, Closed, CloseCallback, then the dialog object is destroyed (after a fade out
    /// when asked and dialog animation is on).
    /// </summary>
    public class uiDialog : MonoBehaviour, IDialog
    {
        private const float EFFECT_DURATION = 0.25f;

        public uiDialogFrame dialog;

        private bool inView;

        /// <summary>
        /// Raised when the dialog closes; the value tells whether it was cancelled.
        /// </summary>
        public event Action<bool> Closed;

        /// <summary>
        /// Called when the dialog closes, after Closed; the value tells whether it was cancelled.
        /// </summary>
        public Action<bool> CloseCallback { get; set; }

        /// <summary>
        /// Whether Open shows the dialog at once; when false it shows on ShowInView (once its data has come).
        /// </summary>
        public bool AutoActivate { get; set; } = true;

        public bool IsClosed { get; private set; }

        protected void Awake()
        {
            dialog.btnClose.onClick.AddListener(() => Close(true));
            dialog.overlay.onClick.AddListener(() =>
            {
                if (dialog.closeOutside)
                {
                    Close(true);
                }
            });

            OnAwake();
        }

        private void Update()
        {
            OnUpdate();
        }

        public virtual void Open()
        {
            IsClosed = false;
            inView = false;
            gameObject.SetActive(AutoActivate);

            OnOpening();

            if (AutoActivate)
            {
                ShowInView();
            }
        }

        /// <summary>
        /// Shows the dialog (once a dialog opened with AutoActivate off has what it shows).
        /// </summary>
        protected void ShowInView()
        {
            if (IsClosed || inView)
            {
                return;
            }

            inView = true;
            gameObject.SetActive(true);
            UI.FinishLoading();

            if (Globals.Settings.AnimateDialog)
            {
                Transitions.FadeIn(gameObject, EFFECT_DURATION, callback: OnOpened);
            }
            else
            {
                OnOpened();
            }
        }

        public void Close(bool cancelled = true, bool showCloseEffect = true)
        {
            if (IsClosed)
            {
                return;
            }

            IsClosed = true;

            OnClosed(cancelled);

            if (Closed != null)
            {
                Closed(cancelled);
            }

            if (CloseCallback != null)
            {
                CloseCallback(cancelled);
            }

            if (showCloseEffect && inView && Globals.Settings.AnimateDialog && gameObject.activeInHierarchy)
            {
                Transitions.FadeOut(gameObject, EFFECT_DURATION, callback: () => Destroy(gameObject));
            }
            else
            {
                Destroy(gameObject);
            }
        }

        /// <summary>
        /// Closes the dialog as cancelled; forced, without the close effect.
        /// </summary>
        public void ForceClose(bool force)
        {
            Close(true, !force);
        }

        protected void SetTitle(string title)
        {
            dialog.title = title;
        }

        protected virtual void OnAwake()
        {
        }

        protected virtual void OnOpening()
        {
        }

        protected virtual void OnOpened()
        {
        }

        protected virtual void OnClosed(bool cancelled)
        {
        }

        protected virtual void OnUpdate()
        {
        }
    }
}
