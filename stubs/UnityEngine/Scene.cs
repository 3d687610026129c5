// Stands in for Unity's engine API (UnityEngine.SceneManagement): LoadScene takes effect at the end of the frame (see Engine.RunFrame).
namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		public static void LoadScene(string sceneName) => Engine.pendingScene = sceneName;
	}
}
