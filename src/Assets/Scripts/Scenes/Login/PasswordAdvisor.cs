using System.Linq;
using System.Text.RegularExpressions;

namespace Assets.Scripts.Scenes.Login
{
    public class PasswordAdvisor
    {
        /*
	     * Rules and comments are from https://www.owasp.org/index.php/Authentication_Cheatsheet.
	     */
        public static readonly string[] EASY_PASSWORD = new string[] { "abcdef", "123456",
                "qwerty", "012345", "1234567", "12345678", "123456789", "1234567890",
                "asdfgh", "zxcvbn", "poiuyt", "lkjhgf", "mnbvcx" };

        /// <summary>
        /// Score starts at 1 and each rule met adds 1, up to 6, before the cast to PasswordScore.
        /// Blank and VeryWeak return early. For example, "abc12345" has 8 characters and digits,
        /// giving 3. Expects a non-null password.
        /// </summary>
        public static PasswordScore CheckStrength(string password)
        {
            // Default is "Weak"!
            int score = 1;

            /*
             * - blank < 1 chars
             */
            if (password.Length < 1)
                return PasswordScore.Blank;

            /*
             * - less than 4 characters
             */
            if (password.Length < 4)
                return PasswordScore.VeryWeak;

            /*
             * - 8 characters length
             */
            if (password.Length >= 8)
                score++;

            /*
             * - password has 12 or more characters, even if the password is just letters and/or numbers
             */
            if (password.Length >= 12)
                score++;

            /*
             * - must have numbers
             */
            if (Regex.Match(password, @"\d+", RegexOptions.ECMAScript).Success)
                score++;

            /*
             * - must have both upper and lower case letters (mixed case) and
             * - must have upper case and lower case letters (mixed case)
             */
            if (Regex.Match(password, @"[a-z]", RegexOptions.ECMAScript).Success
                    && Regex.Match(password, @"[A-Z]", RegexOptions.ECMAScript).Success)
                score++;

            /*
             * - must have special characters (symbols) and
             * - must have at least one special character (symbol)
             */
            if (Regex.Match(password, @"[!,@,#,$,%,^,&,*,?,_,~,-,£,(,)]", RegexOptions.ECMAScript).Success)
                score++;

            return (PasswordScore)score;
        }

        /// <summary>
        /// True for an empty password, one equal to the username ignoring case, one found in
        /// EASY_PASSWORD, or one containing the username, such as "Bob99" for user "bob".
        /// </summary>
        public static bool IsEasyPassword(string username, string password)
        {
            if (string.IsNullOrEmpty(password))
            {
                return true;
            }

            if (string.Compare(username, password, System.StringComparison.OrdinalIgnoreCase) == 0)
            {
                return true;
            }

            // EASY_PASSWORD entries are lowercase, so lowering the input makes this match
            // case-insensitive.
            if (EASY_PASSWORD.Contains(password.ToLower()))
            {
                return true;
            }

            if (password.IndexOf(username, System.StringComparison.OrdinalIgnoreCase) >= 0)
            {
                return true;
            }

            return false;
        }
    }
}
