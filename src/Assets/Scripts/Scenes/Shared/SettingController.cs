/*
 * Settings dialog with tabs for audio and vibration toggles, password change, Facebook account
 * linking, and feedback. OnOpening syncs the toggles from global state, picks the account panel,
 * and resets to the first tab. Password change and feedback validate fields in order and show a
 * callout on the first failing field; only when every check passes do they call the network layer.
 * Linking sends a username and password; success updates local user data and the panel, and
 * failure codes become messages.
 */
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Forms;
using Assets.Scripts.Scenes.Shared.Tabs;
using Assets.Scripts.Common.Extensions;
using System.Text.RegularExpressions;
using Assets.Scripts.Scenes.Shared.Callouts;
using Assets.Scripts.API.Enums;
using Assets.Scripts.Scenes.Login;

namespace Assets.Scripts.Scenes.Shared
{
    public class SettingController : uiDialog
    {
        #region Components

        public TabBase dialogTab;

        public uiToggle tglMusic;
        public uiToggle tglSound;
        public uiToggle tglVibrate;

        public InputField txtOldPassword;
        public InputField txtNewPassword;
        public InputField txtRePassword;

        public uiToggle privacyPanels;

        public RegisterPanel Register;

        public Text txtFacebookLinkedAccount;

        public InputField txtFeedbackSubject;
        public InputField txtFeedbackContent;

        #endregion

        #region Methods

		protected override void OnOpening()
		{
			tglMusic.OnOff(Globals.Audio.MusicEnabled);
			tglSound.OnOff(Globals.Audio.SoundEnabled);
			tglVibrate.OnOff(Globals.Settings.VibrateEnabled);

            // Non-Facebook accounts get panel 0. Facebook accounts that can still update their
            // profile get panel 1, the registration form. Any other Facebook account gets panel 2,
            // which shows the linked username.
            if (!Globals.App.User.IsFacebookAccount)
            {
                privacyPanels.SetState(0);
            }
            else
            {
                if (Globals.App.User.Data.UserData.CanUpdateProfile)
                {
                    privacyPanels.SetState(1);
                }
                else
                {
                    privacyPanels.SetState(2);
                    txtFacebookLinkedAccount.text = Globals.App.User.Username;
                }
            }

            dialogTab.InitTab(0, false);

			base.OnOpening();
		}

        public void btnChangePassword_Clicked()
        {
            string oldPass = txtOldPassword.text;
            string newPass = txtNewPassword.text;
            string rePass = txtRePassword.text;

            // Only the first failing check is reported. Format is checked before the match, so an
            // invalid new password is flagged even when the two entries differ.
            if (oldPass.IsNullOrWhitespace())
            {
                InputError(txtOldPassword, "Bạn chưa nhập mật khẩu hiện tại.");
            }
            else if (newPass.IsNullOrWhitespace())
            {
                InputError(txtNewPassword, "Bạn chưa nhập mật khẩu mới.");
            }
            else if (rePass.IsNullOrWhitespace())
            {
                InputError(txtRePassword, "Bạn chưa nhập nhắc lại mật khẩu mới.");
            }
            else if (!Regex.IsMatch(newPass, "^[a-zA-Z0-9_]{6,20}$", RegexOptions.IgnoreCase))
            {
                InputError(txtNewPassword, "Mật khẩu chỉ được chứa các kí tự a-z, A-Z, 0-9 hoặc _ và có độ dài từ 6 đến 20 kí tự.");
            }
            else if (newPass != rePass)
            {
                InputError(txtRePassword, "Mật khẩu xác nhận không khớp.");
            }
            else
            {
                // The outcome arrives later through the two callbacks. All three fields keep their
                // text until success.
                Globals.Net.Out.UpdatePassword(oldPass, newPass, ChangePass_Success, ChangePass_Failure);
            }
        }

        void ChangePass_Success()
        {
            txtOldPassword.text = string.Empty;
            txtNewPassword.text = string.Empty;
            txtRePassword.text = string.Empty;

            UI.Toast("Đổi mật khẩu thành công.");
        }

        void ChangePass_Failure()
        {
            // Every failure reply is shown as a wrong old password on the first field.
            InputError(txtOldPassword, "Mật khẩu cũ không đúng. Vui lòng thử lại.");
        }

        /// <summary>
        /// Callouts sit at the bottom right of the field and last 4 seconds unless given another
        /// duration.
        /// </summary>
        void InputError(Component target, string message, float duration = 4f)
        {
            UI.Callout(new CalloutOptions()
            {
                Target = target,
                Message = message,
                Alignment = CalloutAlignments.BottomRight,
                FontSize = 24,
                MaxWidth = 300f,
                Duration = duration
            });
        }

        public void btnRegister_Clicked()
        {
            // The registration panel checks its own fields and reports problems through
            // InputError. A false result stops here before any loading indicator starts.
            if (!Register.Validate(InputError)) return;

            UI.StartLoading();
            // Every success path and every failure path calls FinishLoading to end the loading
            // state started above.
            Globals.Net.Out.UpdateFacebookProfile(
                Register.txtUsername.text,
                Register.txtPassword.text,
                () =>
                {
                    // Clearing CanUpdateProfile means the next OnOpening picks panel 2 for this
                    // Facebook account, not the form. The active scene is also reset.
                    Globals.App.User.Data.UserData.CanUpdateProfile = false;
                    Globals.App.User.Data.UserData.Username = Register.txtUsername.text;
                    UI.GetActiveScene().Reset();
                    privacyPanels.SetState(2);
                    txtFacebookLinkedAccount.text = Register.txtUsername.text;
                    UI.FinishLoading();
                },
                data =>
                {
                    UI.FinishLoading();
                    // A failure code other than these four only ends loading, with no message.
                    if (data == UpdateFacebookProfileFailureCodes.UnavailableUsername)
                    {
                        InputError(Register.txtUsername, "Tên đăng nhập đã tồn tại. Vui lòng lựa chọn tên đăng nhập khác.");
                    }
                    else if (data == UpdateFacebookProfileFailureCodes.InvalidUserName)
                    {
                        InputError(Register.txtUsername, "Tên đăng nhập không hợp lệ. Yêu cầu sử dụng tên khác.");
                    }
                    else if (data == UpdateFacebookProfileFailureCodes.InvalidPassword)
                    {
                        InputError(Register.txtPassword, "Mật khẩu không hợp lệ. Vui lòng chọn mật khẩu khác.");
                    }
                    else if (data == UpdateFacebookProfileFailureCodes.LinkedAccount)
                    {
                        CommonDialogs.Alert("Tài khoản Facebook đã liên kết với tài khoản game.", "Thông báo", null);
                    }
                });
        }

        public void Music_Clicked()
        {
            Globals.Audio.MusicEnabled = !Globals.Audio.MusicEnabled;
            tglMusic.OnOff(Globals.Audio.MusicEnabled);
        }

        public void Sound_Clicked()
        {
            Globals.Audio.SoundEnabled = !Globals.Audio.SoundEnabled;
            tglSound.OnOff(Globals.Audio.SoundEnabled);
        }

        public void Vibrate_Clicked()
        {
            Globals.Settings.VibrateEnabled = !Globals.Settings.VibrateEnabled;
            tglVibrate.OnOff(Globals.Settings.VibrateEnabled);
        }

        /// <summary>
        /// Subject is checked before content. These callouts set no duration, so the callout
        /// default applies.
        /// </summary>
        public void btnSendFeedback_Clicked()
        {
            if (txtFeedbackSubject.text.IsNullOrWhitespace())
            {
                UI.Callout(new CalloutOptions()
                {
                    Target = txtFeedbackSubject,
                    Message = "Tiêu đề không được phép để trống.",
                    Alignment = CalloutAlignments.BottomRight,
                    FontSize = 24
                });
            }
            else if (txtFeedbackContent.text.IsNullOrWhitespace())
            {
                UI.Callout(new CalloutOptions()
                {
                    Target = txtFeedbackContent,
                    Message = "Nội dung không được phép để trống.",
                    Alignment = CalloutAlignments.BottomRight,
                    FontSize = 24
                });
            }
            else
            {
                // The failure callback is null, so a failed send shows nothing and leaves both
                // fields filled.
                Globals.Net.Out.SendMail(
                    Globals.Settings.AdminAccount,
                    txtFeedbackSubject.text, txtFeedbackContent.text,
                    SendFeedback_Success,
                    null
                    );
            }
        }

        void SendFeedback_Success()
        {
            UI.Toast("Chúng tôi đã nhận được phản hồi của bạn. Rất cảm ơn.");
            txtFeedbackSubject.text = string.Empty;
            txtFeedbackContent.text = string.Empty;
        }

        #endregion
    }
}
