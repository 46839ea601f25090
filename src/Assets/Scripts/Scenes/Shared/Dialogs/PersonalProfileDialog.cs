/*
 * Account dialog with three states chosen on Open: creating a linked username and password while
 * the user may still update the profile, changing the password for a non-Facebook account, or just
 * showing the linked account name. Each form is a ValidateObject whose ValidateData rules are
 * checked before any request, and the reported Error is shown as a callout on its field.
 * Successful requests update Globals.App.User data and, when local login saving is on, the saved
 * credentials, then alert and close.
 */
using Assets.Scripts.API.Enums;
using Assets.Scripts.Common.Validation;
using Assets.Scripts.Forms;
using Assets.Scripts.Unity;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Scenes.Shared.Dialogs
{
	public class PersonalProfileDialog: uiDialog
	{
		public uiToggle states;
		
		public ChangePassword changePassword;
		/// <summary>
		/// Serializable so its fields can be assigned in the inspector as part of this dialog.
		/// </summary>
		[System.Serializable]
		public class ChangePassword: ValidateObject
		{				
            public InputField txtOldPassword;
            public InputField txtNewPassword;
            public InputField txtRePassword;
			
			public Button btnChangePassword;
			
			protected override void ValidateData()
			{
				// Both password fields must be non-empty, and the new one must be 6 to 20 letters,
				// digits or underscores, so "abc12" fails on length. The retyped value must equal
				// it.
				NotEmpty(txtOldPassword, "Bạn chưa nhập mật khẩu hiện tại.");
				NotEmpty(txtNewPassword, "Bạn chưa nhập mật khẩu mới.");
                Matches(txtNewPassword, @"^[a-zA-Z0-9_]{6,20}$"
					, "Mật khẩu chỉ được chứa các kí tự a-z, A-Z, 0-9 hoặc _ và có độ dài từ 6 đến 20 kí tự.");
				Equals(txtRePassword, txtNewPassword.text, "Mật khẩu xác nhận không khớp.");
			}
		}
		public ChangeProfile changeProfile;
		
		[System.Serializable]
		public class ChangeProfile: ValidateObject
		{			
            public InputField txtUsername;
            public InputField txtPassword;
            public InputField txtPasswordRetype;
			
			public Button btnChangeProfile;
			
			protected override void ValidateData()
			{
				NotEmpty(txtUsername, "Tên đăng nhập không được phép để trống.");
                // Usernames allow 2 to 20 letters, digits or underscores, and are then checked for
                // server-listed forbidden words.
                Matches(txtUsername, @"^[a-zA-Z0-9_]{2,20}$"
					, "Tên đăng nhập chỉ được chứa các kí tự a-z, A-Z, 0-9 hoặc _ và có độ dài từ 2 đến 20 kí tự.");
				var invalidWord = ExtractForbiddenWord(txtUsername.text);
				if (!string.IsNullOrEmpty(invalidWord))
					AddError(txtUsername, string.Format("Tên đăng nhập không được phép có chữ '{0}'.", invalidWord));
				NotEmpty(txtPassword, "Mật khẩu không được phép để trống.");
                Matches(txtPassword, @"^[a-zA-Z0-9_]{6,20}$"
					, "Mật khẩu chỉ được chứa các kí tự a-z, A-Z, 0-9 hoặc _ và có độ dài từ 6 đến 20 kí tự.");
				Equals(txtPasswordRetype, txtPassword.text, "Mật khẩu xác nhận không khớp.");
			}
			
			/// <summary>
			/// Returns the first forbidden word, in list order, found anywhere in the name ignoring
			/// case; for example a listed "admin" matches "MyAdmin1". Empty names and names with no
			/// match return null.
			/// </summary>
			string ExtractForbiddenWord(string username)
			{
				if (string.IsNullOrEmpty(username))
					return null;
				
				foreach(string word in Globals.Settings.Server.ForbiddenUsernames)
				{
					if (username.IndexOf(word, System.StringComparison.InvariantCultureIgnoreCase) >= 0)
						return word;
				}
				return null;
			}
		}
		public LinkedProfile linkedProfile;
		[System.Serializable]
		public class LinkedProfile
		{
			public Text lblLinkedAccount;
			public Button btnClose;
		}
		protected override void OnAwake()
		{
            changePassword.btnChangePassword.OnClick(UpdatePassword);
			changeProfile.btnChangeProfile.OnClick(UpdateProfile);
			linkedProfile.btnClose.OnClick(() =>
			{
				Close(false);
			});
		}
		void UpdatePassword()
		{	
			// On a validation failure the error is shown at its target field and no request is
			// sent.
			if (!changePassword.Validate())
			{
				var error = changePassword.Error;
				InputError(error.Target, error.Message);
				return;
			}			
	
			UI.StartLoading();
	
            var oldPassword = changePassword.txtOldPassword.text;
            var newPass = changePassword.txtNewPassword.text;
			
            // The failure callback is treated as a wrong old password; the stored and saved
            // passwords change only on success.
            Globals.Net.Out.UpdatePassword(oldPassword, newPass, () =>
            {			
                UI.FinishLoading();				
                Globals.App.User.Data.UserData.Password = newPass;                
                CommonDialogs.Alert("Đổi mật khẩu thành công.");

                if (Globals.Settings.SaveLoginLocal)
                    Globals.Settings.SavedPassword = newPass;

                Close(false);
			}
            , () =>
            {
                UI.FinishLoading();
                InputError(changePassword.txtOldPassword, "Mật khẩu cũ không đúng. Vui lòng thử lại.");
            });
		}
		void UpdateProfile()
		{			
			if (!changeProfile.Validate())
			{
				var error = changeProfile.Error;
				InputError(error.Target, error.Message);
				return;
			}

			UI.StartLoading();

            var username = changeProfile.txtUsername.text;
            var password = changeProfile.txtPassword.text;
			Globals.Net.Out.UpdateFacebookProfile(username, password
            , () =>
            {
                UI.FinishLoading();
                // Clearing CanUpdateProfile means the next Open skips the linked-account form.
                Globals.App.User.Data.UserData.CanUpdateProfile = false;
                Globals.App.User.Data.UserData.Username = username;
                Globals.App.User.Data.UserData.Password = password;
                // The name-change event fires after the user data already holds the new username.
                Globals.Events.RaisePlayerNameChanged(username);

                if (Globals.Settings.SaveLoginLocal)
                {
                    Globals.Settings.SavedUsername = username;
                    Globals.Settings.SavedPassword = password;
                }

                CommonDialogs.Alert("Tài khoản liên kết đã được tạo thành công.");
				Close(false);
            }
            , data =>
            {
                UI.FinishLoading();
                // Codes not listed only clear the loading indicator.
                switch (data)
                {
                    case UpdateFacebookProfileFailureCodes.UnavailableUsername:
                        InputError(changeProfile.txtUsername, "Tên đăng nhập đã tồn tại. Vui lòng lựa chọn tên đăng nhập khác.");
                        break;
                    case UpdateFacebookProfileFailureCodes.InvalidUserName:
                        InputError(changeProfile.txtUsername, "Tên đăng nhập không hợp lệ. Yêu cầu sử dụng tên khác.");
                        break;
                    case UpdateFacebookProfileFailureCodes.InvalidPassword:
                        InputError(changeProfile.txtPassword, "Mật khẩu không hợp lệ. Vui lòng chọn mật khẩu khác.");
                        break;
                    case UpdateFacebookProfileFailureCodes.ProfileUpdatedBefore:
                        CommonDialogs.Alert("Tài khoản Facebook đã liên kết với tài khoản game.");
                        break;
                }
            });
		}

        /// <summary>
        /// Shows message as a bottom-right callout on target for four seconds unless another
        /// duration is passed.
        /// </summary>
        private void InputError(Component target, string message, float duration = 4.0f)
        {
            UI.Callout(new Scenes.Shared.Callouts.CalloutOptions()
                {
                    Target = target, Message = message, Alignment = Scenes.Shared.Callouts.CalloutAlignments.BottomRight,
                    FontSize = 24, MaxWidth = 300, Duration = duration
                });
        }

		public override void Open()
		{
			// CanUpdateProfile is checked first, so a user who may still link credentials sees
			// state 1 even with a Facebook account; state 2 only shows when neither other case
			// applies.
			if (Globals.App.User.Data.UserData.CanUpdateProfile)
			{
				states.SetState(1);
				dialog.title = "Tài khoản liên kết";
			}
			else if (!Globals.App.User.IsFacebookAccount)
			{
				states.SetState(0);
				dialog.title = "Đổi mật khẩu";
			}
			else
			{
				linkedProfile.lblLinkedAccount.text = Globals.App.User.Username;
				
				states.SetState(2);
				dialog.title = "Tài khoản liên kết";
			}
			base.Open();
		}
	}
}
