/*
 * Login input whose username and password must both be non-empty, each enforced by a Required
 * attribute with a bold-marked message; RememberMe has no rule.
 */
using Assets.Scripts.Validation;

namespace Assets.Scripts.API.ClientForms
{
	public class LoginForm
	{
		[Required("<b>Tên đăng nhập</b> không được phép để trống.")]
		public string Username;

		[Required("<b>Mật khẩu</b> không được phép để trống.")]
		public string Password;

		public bool RememberMe;
	}
}
