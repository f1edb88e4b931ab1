// Stand-in for Unity's UnityEngine.SceneManagement: the active scene's name and LoadScene, which happens at
// the end of the frame through Engine (the host's Engine.SceneBuilder composes the scene).
namespace UnityEngine.SceneManagement
{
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

        public static Scene GetActiveScene()
        {
            return new Scene(activeSceneName);
        }

        // At the end of the frame: destroys the scene objects that are not DontDestroyOnLoad, resets
        // Time.timeSinceLevelLoad and calls Engine.SceneBuilder(sceneName).
        public static void LoadScene(string sceneName)
        {
            Engine.RequestScene(sceneName);
        }
    }
}
