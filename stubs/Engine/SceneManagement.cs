// Stand-in for Unity's UnityEngine.SceneManagement: the active scene's name and LoadScene, which happens at
// the end of the frame through Engine (the host's Engine.SceneBuilder composes the scene), then sceneLoaded.
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single
    }

    public struct Scene
    {
        internal Scene(string name)
        {
            this.name = name;
        }

        public string name { get; }
    }

    public static class SceneManager
    {
        internal static string activeSceneName = "";

        // Called after each load has composed its scene.
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        internal static void OnSceneLoaded()
        {
            sceneLoaded?.Invoke(GetActiveScene(), LoadSceneMode.Single);
        }

        public static Scene GetActiveScene()
        {
            return new Scene(activeSceneName);
        }

        // At the end of the frame: destroys the scene objects that are not DontDestroyOnLoad, resets
        // Time.timeSinceLevelLoad, calls Engine.SceneBuilder(sceneName), then sceneLoaded.
        public static void LoadScene(string sceneName)
        {
            Engine.RequestScene(sceneName);
        }
    }
}
