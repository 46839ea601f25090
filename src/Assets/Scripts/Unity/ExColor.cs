/*
 * Extension that returns a new color with only its alpha replaced.
 */
namespace Assets.Scripts.Unity
{
    using UnityEngine;

	public static class ExColor
	{
        public static Color Alpha(this Color c, float alpha)
        {
            return new Color(c.r, c.g, c.b, alpha);
        }
	}
}
