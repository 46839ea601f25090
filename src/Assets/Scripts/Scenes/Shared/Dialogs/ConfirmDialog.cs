/*
 * Yes/no confirmation dialog. The yes button closes with false and then runs the stored yes
 * action; the no button closes with true. The no action goes through CloseCallback and runs only
 * when the close flag is true, so it also runs for any other close that passes true.
 */
using System;
using Assets.Scripts.Forms;
using Assets.Scripts.Unity;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Scenes.Shared.Dialogs
{
    public class ConfirmDialog : uiDialog
    {
        public Button btnYes;
        public Button btnNo;
        public Text lblContent;
        public uiExpandableContainer container;

        private Action yes;

        private void Awake()
        {
            this.OnClick(btnYes, () =>
            {
                // Closing first means yes runs after the dialog has closed. Close(false) also
                // keeps the no callback from firing.
                Close(false);
                if (yes != null)
                    yes();
            });

            this.OnClick(btnNo, () => Close(true));
            base.Awake();}

        public void Open(string content, string title = "Xác nhận", Action yes = null, Action no = null)
        {
            // The labels given here match the defaults in ConfirmOptions.
            Open(new ConfirmOptions()
            {
                Content = content,
                Title = title,
                LabelYes = "Đồng ý",
                LabelNo = "Thôi"
            }, yes, no);
        }

        public void Open(ConfirmOptions options, Action yes = null, Action no = null)
        {
            this.Show();
            
            SetTitle(options.Title);
            if (no != null)
            {
                CloseCallback = (cancelled) =>
                {
                    if (cancelled)
                        no();
                };
            }

            this.yes = yes;
            lblContent.text = options.Content;
            btnYes.GetFirstChild<Text>().text = options.LabelYes;
            btnNo.GetFirstChild<Text>().text = options.LabelNo;

            container.Expand();

            base.Open();
        }
    }

    public class ConfirmOptions
    {
        public string Content;
        public string Title = "Xác nhận";
        public string LabelYes = "Đồng ý";
        public string LabelNo = "Thôi";
    }
}
