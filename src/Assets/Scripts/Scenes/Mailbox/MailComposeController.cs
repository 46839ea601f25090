/*
 * A mail-writing dialog that fills its recipient, subject and body fields from Open, checks them
 * when Send is pressed and passes them to the network layer's SendMail. Checking stops at the
 * first failing field and points a callout at it. Only input that passes every check starts the
 * loading indicator, and both the success and the failure callbacks end it. Success raises
 * MailSent so the owner can refresh its lists.
 */
using System;
using Assets.Scripts.API;
using Assets.Scripts.Common.Extensions;
using Assets.Scripts.Forms;
using Assets.Scripts.Scenes.Shared.Callouts;
using Assets.Scripts.Unity;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Scenes.Mailbox
{
    public class MailComposeController : uiDialog
    {
        public InputField txtTo;
        public InputField txtSubject;
        public InputField txtContent;
        public Button btnSend;
        public Button btnCancel;

        /// <summary>
        /// Raised only after the server confirms delivery and before the dialog closes; the mailbox
        /// scene uses it to reload the sent list.
        /// </summary>
        public event Action MailSent;

        protected override void OnAwake()
        {
            base.OnAwake();
        }

        /// <summary>
        /// In feedback mode the recipient is the admin account from settings and the To field is
        /// locked, so the player can only write the subject and body.
        /// </summary>
        public void OpenFeedback()
        {
            Open(Globals.Settings.AdminAccount, lockAccount: true, title: "Gửi phản hồi");
        }

        public void Open(string to, string subject = "", string content = "", bool lockAccount = false, string title = "Gửi thư")
        {
            SetTitle(title);
            txtTo.text = to;
            txtSubject.text = subject;
            txtContent.text = content;

            // A locked recipient cannot be edited, but it still goes through the same checks below
            // as a typed name.
            txtTo.interactable = !lockAccount;

            // Checks run in a fixed order: empty recipient, recipient being the current player,
            // empty subject, empty body. With both To and subject blank, only the recipient
            // callout appears.
            this.OnClick(btnSend, () =>
            {
                if (txtTo.text.IsNullOrWhitespace())
                {
                    UI.Callout(new CalloutOptions
                    {
                        Target = txtTo,
                        Message = "Bạn chưa nhập tên người nhận.",
                        Alignment = CalloutAlignments.BottomRight,
                        FontSize = 24
                    });
                }
                else if(Globals.App.IsMe(txtTo.text))
                {
                    UI.Callout(new CalloutOptions
                    {
                        Target = txtTo,
                        Message = "Bạn không thể gửi thư cho chính mình.",
                        Alignment = CalloutAlignments.BottomRight,
                        FontSize = 24
                    });
                }
                else if (txtSubject.text.IsNullOrWhitespace())
                {
                    UI.Callout(new CalloutOptions
                    {
                        Target = txtSubject,
                        Message = "Bạn chưa nhập tiêu đề thư.",
                        Alignment = CalloutAlignments.BottomRight,
                        FontSize = 24
                    });
                }
                else if (txtContent.text.IsNullOrWhitespace())
                {
                    UI.Callout(new CalloutOptions
                    {
                        Target = txtContent,
                        Message = "Bạn chưa nhập nội dung thư.",
                        Alignment = CalloutAlignments.BottomRight,
                        FontSize = 24
                    });
                }
                else
                {
                    // The loading indicator stays up until one of the two callbacks below calls
                    // FinishLoading.
                    UI.StartLoading();
                    Globals.Net.Out.SendMail(
                            txtTo.text,
                            txtSubject.text,
                            txtContent.text,
                            () =>
                            {
                                MailSent.Raise();
                                // Closing without the close effect lets the toast appear at once;
                                // the To field text is still read afterwards to build the message.
                                Close(showCloseEffect: false);
                                UI.Toast($"Thư đã được gửi tới {txtTo.text} .");
                                UI.FinishLoading();
                            },
                            failureType =>
                            {
                                // Only this failure type is reported, as an unknown recipient. Any
                                // other failure just ends the loading state with no message.
                                if(failureType == ApiEventTypes.SEND_MAIL_FAILURE)
                                {

                                    UI.Callout(new CalloutOptions
                                    {
                                        Target = txtTo,
                                        Message = $"Người chơi {txtTo.text} không tồn tại.",
                                        Alignment = CalloutAlignments.BottomRight,
                                        FontSize = 24
                                    });
                                }
                                UI.FinishLoading();
                            }
                           );
                }
            });

            // Cancel closes with the default close effect, unlike the instant close after a
            // successful send.
            this.OnClick(btnCancel, () =>
            {
                Close();
            });

            base.Open();
        }
    }
}
