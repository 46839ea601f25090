using UnityEngine.UI;

namespace Assets.Scripts.Unity
{
    /// <summary>
    /// Extension methods for the InputField component of Unity.
    /// </summary>
    public static class ExInputField
    {
        public static void Text(this InputField target, string value)
        {
            if (target != null)
            {
                target.text = value ?? string.Empty;
            }
        }
    }
}
