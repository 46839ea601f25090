// Stand-in for the Unity engine: UnityEngine.Resources; every path gives a blank placeholder asset (there is no art here).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Resources
	{
		static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

		/// <summary>Without a type: sounds and music are audio clips, anything else a prefab.</summary>
		static Type Guess(string path)
		{
			var first = path.Split('/')[0].ToLowerInvariant();
			if (first.Contains("sound") || first.Contains("music") || first.Contains("audio")) return typeof(AudioClip);
			return typeof(GameObject);
		}

		public static Object Load(string path) { return Load(path, Guess(path)); }

		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

		public static Object Load(string path, Type systemTypeInstance)
		{
			if (systemTypeInstance == typeof(Object)) systemTypeInstance = Guess(path);
			string key = systemTypeInstance.FullName + ":" + path;
			if (cache.TryGetValue(key, out var found) && found) return found;
			var name = path.Substring(path.LastIndexOf('/') + 1);
			Object asset;
			if (systemTypeInstance == typeof(GameObject))
			{
				var go = Engine.CreateBlank(name);
				go.asset = true;
				asset = go;
			}
			else if (typeof(Component).IsAssignableFrom(systemTypeInstance))
			{
				var go = Engine.CreateBlank(name);
				go.asset = true;
				asset = go.GetComponent(systemTypeInstance);
			}
			else
			{
				asset = Engine.NewAsset(systemTypeInstance, name);
			}
			if (asset != null) cache[key] = asset;
			return asset;
		}

		public static ResourceRequest LoadAsync(string path)
		{
			var request = new ResourceRequest();
			request.loaded = Load(path);
			// The request is already done when it is returned, while in Unity LoadAsync finishes
			// on a later frame.
			request.done = true;
			return request;
		}

		public static ResourceRequest LoadAsync<T>(string path) where T : Object
		{
			var request = new ResourceRequest();
			request.loaded = Load(path, typeof(T));
			request.done = true;
			return request;
		}

		internal static void Forget() { cache.Clear(); }
	}
}
