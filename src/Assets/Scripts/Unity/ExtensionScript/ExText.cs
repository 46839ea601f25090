/*
 * Writes strings into UI Text; SetEllipsisText shortens a string by measured glyph widths to fit
 * its sizeDelta width, appending "...".
 */
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Unity
{
    public static class ExText
    {
        public static void Text(this Text target, string value)
        {
            if (target != null)
            {
                // A null value becomes an empty string, and a null target is skipped.
                target.text = value ?? string.Empty;
            }
        }
        public static void SetEllipsisText(this Text txt, string value)
        {
            var settings = txt.GetGenerationSettings(Vector2.zero);
            var generator = txt.cachedTextGeneratorForLayout;
            var pixelsPerUnit = txt.pixelsPerUnit;
            var preferedWidth = txt.rectTransform.sizeDelta.x;
            // Dividing by pixelsPerUnit puts the measured width in the same units as sizeDelta.
            var actualWidth = generator.GetPreferredWidth(value, settings) / pixelsPerUnit;
            if (preferedWidth < actualWidth)
            {
                // Compute ellipsis
                var count = value.Length;
                var availableWidth = preferedWidth - (generator.GetPreferredWidth("... ", settings) / pixelsPerUnit);
                // Characters are removed from the end until the text fits the width left after
                // reserving "... "; at count 0 only "..." remains.
                while (count > 0 && availableWidth < actualWidth)
                {
                    count--;
                    actualWidth -= (generator.GetPreferredWidth(value[count].ToString(), settings) / pixelsPerUnit);
                }
                value = value.Substring(0, count).Trim() + "...";
            }

            txt.text = value;
        }
    }
}
