// Stand-in for the Unity engine: UnityEngine.AnimationCurve and Keyframe (linear between keys).
using System;

namespace UnityEngine
{
	[Serializable]
	public struct Keyframe
	{
		public float time;
		public float value;

		public Keyframe(float time, float value) { this.time = time; this.value = value; }
	}

	[Serializable]
	public class AnimationCurve
	{
		Keyframe[] keyframes;

		public AnimationCurve(params Keyframe[] keys) { keyframes = keys ?? new Keyframe[0]; }

		public AnimationCurve() : this(new Keyframe[0]) { }

		public Keyframe[] keys { get { return (Keyframe[])keyframes.Clone(); } set { keyframes = value ?? new Keyframe[0]; } }

		public int length { get { return keyframes.Length; } }

		public float Evaluate(float time)
		{
			var k = keyframes;
			if (k.Length == 0) return 0f;
			// Between keys this stub interpolates in a straight line, unlike Unity, which
			// evaluates a Hermite curve from each key's tangents.
			if (time <= k[0].time) return k[0].value;
			for (int i = 1; i < k.Length; i++)
			{
				if (time <= k[i].time)
				{
					float span = k[i].time - k[i - 1].time;
					float t = span <= 0 ? 1f : (time - k[i - 1].time) / span;
					return k[i - 1].value + (k[i].value - k[i - 1].value) * t;
				}
			}
			return k[k.Length - 1].value;
		}

		public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			return new AnimationCurve(new Keyframe(timeStart, valueStart), new Keyframe(timeEnd, valueEnd));
		}

		/// <summary>
		/// Here this gives the same straight line as Linear, unlike Unity, whose ease-in-out curve
		/// has flat tangents at both ends.
		/// </summary>
		public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			return Linear(timeStart, valueStart, timeEnd, valueEnd);
		}
	}
}
