/*
 * Registration input checked in two layers: Required and Pattern attributes limit username and
 * password to 6–20 letters, digits or underscores, and Validate adds a check across two fields
 * that single-field attributes cannot express.
 */
using Assets.Scripts.Validation;
using System.Collections.Generic;

namespace Assets.Scripts.API.ClientForms
{
	public class RegisterForm : IValidatable
	{
		[Required("<b>Tên đăng nhập</b> không được phép để trống.")]
		[Pattern("^[a-zA-Z0-9_]{6,20}$", "<b>Tên đăng nhập</b> chỉ được chứa các kí tự <b>a-z, A-Z, 0-9 hoặc _</b> và có độ dài <b>từ 6 đến 20</b> kí tự.")]
		public string Username;

		[Pattern("^[a-zA-Z0-9_]{6,20}$", "<b>Mật khẩu</b> chỉ được chứa các kí tự <b>a-z, A-Z, 0-9 hoặc _</b> và có độ dài <b>từ 6 đến 20</b> kí tự.")]
		[Required("<b>Mật khẩu</b> không được phép để trống.")]
		public string Password;

		public string PasswordRetype;

		/// <summary>
		/// Returns nothing when Password is null or empty, leaving that case to the Required rule;
		/// otherwise any difference, including a null retype, yields one mismatch result.
		/// </summary>
		public IEnumerable<ValidationResult> Validate()
		{
			if(!string.IsNullOrEmpty(Password) && PasswordRetype != Password)
			{
				yield return new ValidationResult("<b>Mật khẩu xác</b> nhận không khớp. Vui lòng kiểm tra lại.");
			}
		}
	}
}
