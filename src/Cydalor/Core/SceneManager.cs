/*
 * Singleton component that logs a scene name, then loads it through Unity's SceneManager,
 * replacing the open scenes.
 */
namespace Cydalor.Core
{
    public class SceneManager : SingletonBehaviour<SceneManager>
    {
        public void GoToScene(string sceneName)
        {
            Logger.Log("[SceneManager] Loading scene " + sceneName);
            UnityEngine.SceneManagement.SceneManager.LoadScene(sceneName);
        }
    }
}
