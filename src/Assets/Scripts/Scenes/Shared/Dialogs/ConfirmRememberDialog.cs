/*
 * Confirmation dialog with a remember checkbox. Open stores the yes and no actions, fills the
 * texts and checkbox from the options, fits the container and sizes the dialog content to the
 * label before opening. No passes the checkbox state to the no action, and ticking the checkbox
 * also counts as choosing no.
 */
using System;
using Assets.Scripts.Common.Extensions;
using Assets.Scripts.Forms;
using Assets.Scripts.Unity;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Scenes.Shared.Dialogs
{
    public class ConfirmRememberDialog : uiDialog
    {
        public Button btnYes;
        public Button btnNo;
        public Toggle chkRemember;
        public Text lblContent;
        public uiFitTextContainer container;

        private Action yes;
        private Action<bool> no;

        protected override void OnAwake()
        {
            this.OnClick(btnYes, () =>
            {
                yes.Raise();
                Close(false);
            });

            // no has already received the checkbox state at this point; Close(true) marks this
            // close as cancelled.
            this.OnClick(btnNo, () =>
            {
                no.Raise(chkRemember.isOn);
                Close(true);
            });
            
            // Ticking the box acts at once: no receives true and the dialog closes with false.
            // Unticking it does nothing.
            this.OnChanged(chkRemember, (a, b) =>
            {
                if (chkRemember.isOn)
                {
                    no.Raise(chkRemember.isOn);
                    Close(false);
                }
            });
        }

        private void Initialize(ConfirmRememberOptions options)
        {
            SetTitle(options.Title);
            lblContent.text = options.Content;
            btnYes.GetFirstChild<Text>().text = options.LabelYes;
            btnNo.GetFirstChild<Text>().text = options.LabelNo;
            chkRemember.GetFirstChild<Text>().text = options.LabelCheck;
            chkRemember.isOn = options.CheckDefault;
            container.Fit();
        }

        /// <summary>
        /// ForceUpdateCanvases runs first so the label's RectTransform reflects the new text. For
        /// example, a label height of 250 and a parent sizeDelta.y of 50 give a content height of
        /// 200, anchored at Y 0.
        /// </summary>
        private void UpdateSize()
        {
            Canvas.ForceUpdateCanvases();

            var parent = lblContent.transform.parent.GetComponent<RectTransform>();
            var dlgContent = dialog.content;
            dlgContent.Height(lblContent.GetComponent<RectTransform>().Height() - parent.sizeDelta.y);
            dlgContent.AnchorPosY(0);
        }

        public void Open(ConfirmRememberOptions options, Action yes, Action<bool> no)
        {
            this.Show();

            this.yes = yes;
            this.no = no;
            Initialize(options);
            UpdateSize();
            base.Open();
        }
    }

    public class ConfirmRememberOptions
    {
        /// <summary>
        /// By default the checkbox starts unticked.
        /// </summary>
        public ConfirmRememberOptions()
        {
            this.Title = "Xác nhận";
            this.LabelYes = "Đồng ý";
            this.LabelNo = "Thôi";
            this.LabelCheck = "Nhớ lựa chọn";
            this.CheckDefault = false;
        }

        public string Title { get; set; }

        public string Content { get; set; }

        public string LabelYes { get; set; }

        public string LabelNo { get; set; }

        public string LabelCheck { get; set; }

        public bool CheckDefault { get; set; }
    }
}
