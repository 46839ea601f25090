using UnityEngine;

namespace Assets.Scripts.Unity
{
    /// <summary>
    /// Hands a web page, a phone call, an SMS or a mail to the apps of the device.
    /// </summary>
    public static class Utilities
    {
        public static void OpenWebUrl(string url)
        {
            Application.OpenURL(url);
        }

        public static void Call(string phone)
        {
            Application.OpenURL("tel:" + phone);
        }

        public static void SendSMS(string number, string content)
        {
            Application.OpenURL(string.Format("sms:{0}?body={1}", number, System.Uri.EscapeDataString(content ?? string.Empty)));
        }

        public static void SendMail(string address)
        {
            Application.OpenURL("mailto:" + address);
        }
    }
}
