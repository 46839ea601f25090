/*
 * Dialog that asks the server for an account's current password by username and device client id.
 * Clicking OK checks the input locally, resets the login scene's network, and sends the request
 * with three handlers: success, wrong username for this device, and locked account. On success it
 * raises PasswordRecovered with the username and password, closes, and shows the password in an
 * alert.
 */
using System;
using Assets.Scripts.Common.Extensions;
using Assets.Scripts.API.ClientForms;
using Assets.Scripts.Forms;
using Assets.Scripts.Scenes.Root;
using Assets.Scripts.Scenes.Shared;
using Assets.Scripts.Scenes.Shared.Callouts;
using Assets.Scripts.Unity;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Scenes.Login
{
    public class ForgetPasswordDialog : uiDialog
    {
        /// <summary>
        /// Raised with (username, password) only on a successful recovery, before the dialog
        /// closes.
        /// </summary>
        public event Action<string, string> PasswordRecovered;

        #region Fields from Inspector
        public InputField txtUsername;
        public Button btnOK;
        public Button btnCancel;
        #endregion

        protected override void OnAwake()
        {
            // Cancel closes with true while a successful recovery closes with false, letting Close
            // tell the two paths apart.
            this.OnClick(this.btnOK, this.btnOK_Click);

            this.OnClick(this.btnCancel, delegate
            {
                this.Close(true);

            });
        }

        private void btnOK_Click()
        {
            UI.ClearCallouts();

            // Trimmed so a whitespace-only entry counts as empty and no stray spaces are sent.
            string username = this.txtUsername.text.Trim();

            if (string.IsNullOrEmpty(username))
            {
                UI.Toast("Tên đăng nhập không được phép để trống.", "Cảnh báo");
                return;
            }

            UI.StartLoading();

            // Assumes the current scene is LoginScene; the network is reset before the request
            // just as the login paths do.
            ScreenManager.Active.GetCurrentScene<LoginScene>().ResetNetwork();

            // Each handler ends the loading indicator begun above, so the spinner stops on every
            // shown outcome.
            Globals.Net.Out.ForgotPassword(username,
                Globals.Device.ClientID,
                delegate (string password)
                {
                    UI.FinishLoading();
                    this.PasswordRecovered.Raise(username, password);
                    this.Close(false);
                    CommonDialogs.Alert(string.Format("Mật khẩu hiện tại của bạn là {0}.", password),
                        "Quên mật khẩu", null);

                },
                delegate
                {
                    // Second handler: the server refused the name, shown as a callout telling the
                    // user to enter the username registered on this device.
                    UI.FinishLoading();

                    UI.Callout(new CalloutOptions
                    {
                        Target = this.txtUsername,
                        Message = "Bạn cần nhập chính xác tên đăng nhập đã đăng kí ở trên thiết bị này.",
                        Alignment = CalloutAlignments.BottomRight,
                        FontSize = 24
                    });
                },
                delegate
                {
                    // Third handler: the account is locked, reported beside the username field.
                    UI.FinishLoading();

                    UI.Callout(new CalloutOptions
                    {
                        Target = this.txtUsername,
                        Message = "Tài khoản đang bị khóa. Vui lòng liên hệ với ban quản trị game để biết thông tin chi tiết.",
                        Alignment = CalloutAlignments.BottomRight,
                        FontSize = 24
                    });
                });
        }

        /// <summary>
        /// Prefills the username before opening, so a name already typed on the login form is
        /// reused.
        /// </summary>
        public void Open(string username)
        {
            this.txtUsername.text = username;
            base.Open();
        }
    }
}
