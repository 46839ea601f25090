/*
 * Extension methods that read and write a Button's label through its first Text child. A null
 * button is ignored when setting and yields null when getting.
 */
namespace Assets.Scripts.Unity
{
    using UnityEngine;
    using UnityEngine.Events;
    using UnityEngine.EventSystems;
    using UnityEngine.UI;
    
    /// <summary>
    /// Lớp mở rộng tính năng cho Button component của Unity.
    /// </summary>
	public static class ExButton
	{
        public static void Text(this Button target, string value)
        {
            if (target == null)
                return;

            target.GetFirstChild<Text>().text = value;
        }

        public static string Text(this Button target)
        {
            if (target == null)
                return null;

            return target.GetFirstChild<Text>().text;
        }
    }
}
