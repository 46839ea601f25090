// Stand-in for the Unity engine: UnityEngine.SceneManagement; a scene is the placeholder the host registered (Engine.RegisterScene).
namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single = 0, Additive = 1 }

	public static class SceneManager
	{
		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) { return Engine.LoadScene(sceneName); }

		public static bool UnloadScene(string sceneName) { return Engine.UnloadScene(sceneName); }
	}
}
