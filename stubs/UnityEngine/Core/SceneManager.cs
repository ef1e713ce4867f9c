// Stand-in for the Unity engine (UnityEngine.SceneManagement): SceneManager.LoadSceneAsync through EngineHost.
namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		/// <summary>The scene is loaded (EngineHost.LoadScene) at the end of the current frame.</summary>
		public static AsyncOperation LoadSceneAsync(string sceneName)
		{
			return EngineHost.QueueLoad(sceneName);
		}
	}
}
