/*
 * Single-button alert dialog. Both Open overloads end in the options overload, which fills the
 * title, button label, text and alignment, expands the container and then opens the dialog. The OK
 * button closes the dialog with false.
 */
using System;
using Assets.Scripts.Forms;
using Assets.Scripts.Unity;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Scenes.Shared.Dialogs
{
    public class AlertDialog : uiDialog
    {
        public Button btnOK;
        public Text lblContent;
        public uiExpandableContainer container;

        private void Awake()
        {
            this.OnClick(btnOK, () => Close(false));

            base.Awake();
        }

        public void Open(string content, string title = "Thông báo", Action ok = null)
        {
            Open(new AlertOptions()
            {
                Content = content,
                Title = title,
            }, ok);
        }

        public void Open(AlertOptions options, Action ok = null)
        {
            this.Show();

            SetTitle(options.Title);
            btnOK.GetFirstChild<Text>().text = options.LabelOK;
            lblContent.text = options.Content;
            lblContent.alignment = options.Alignment;

            container.Expand();

            // ok is wired only when it is given. It runs from CloseCallback and ignores the close
            // flag.
            if (ok != null)
            {
                CloseCallback = (_) =>
                {
                    ok();
                };
            }
            
            base.Open();
        }
    }

    public class AlertOptions
    {
        public string Content;
        public string Title = "Thông báo";
        public string LabelOK = "Đồng ý";
        public TextAnchor Alignment = TextAnchor.MiddleCenter;
    }

}
