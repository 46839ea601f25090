// Stand-in for the Unity engine: built-in components that only keep their values (Camera, Canvas, CanvasGroup, Animator, AudioSource).
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Camera : Behaviour
	{
		static Camera mainCamera;

		/// <summary>A blank camera object tagged MainCamera, made when first asked.</summary>
		public static Camera main
		{
			get
			{
				if (mainCamera == null)
				{
					var go = Engine.CreateBlank("Main Camera");
					go.tag = "MainCamera";
					mainCamera = go.AddComponent<Camera>();
				}
				return mainCamera;
			}
		}

		internal static void ResetMain() { mainCamera = null; }
	}

	public sealed class Canvas : Behaviour
	{
		public static void ForceUpdateCanvases() { }
	}

	public sealed class CanvasGroup : Behaviour
	{
		public float alpha { get; set; } = 1f;
	}

	public struct AnimatorStateInfo
	{
		public float length { get { return 0f; } }
	}

	public sealed class Animator : Behaviour
	{
		readonly Dictionary<string, object> parameters = new Dictionary<string, object>();

		public RuntimeAnimatorController runtimeAnimatorController { get; set; }

		public void SetTrigger(string name) { parameters[name] = true; }
		public void ResetTrigger(string name) { parameters.Remove(name); }
		public void SetBool(string name, bool value) { parameters[name] = value; }
		public bool GetBool(string name) { return parameters.TryGetValue(name, out var v) && v is bool b && b; }
		public void SetInteger(string name, int value) { parameters[name] = value; }
		public int GetInteger(string name) { return parameters.TryGetValue(name, out var v) && v is int i ? i : 0; }
		public void StopPlayback() { }
		/// <summary>
		/// The state info always has length 0 here, since no animation plays.
		/// </summary>
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo(); }
	}

	public sealed class AudioSource : Behaviour
	{
		public AudioClip clip { get; set; }
		public bool loop { get; set; }
		public float volume { get; set; } = 1f;
		public bool isPlaying { get; private set; }

		public void Play() { isPlaying = clip != null; }
		public void Stop() { isPlaying = false; }

		/// <summary>
		/// Does nothing here, unlike Unity, which plays the clip from a temporary object.
		/// </summary>
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { }
	}
}
