using UnityEngine.SceneManagement;

namespace BSKCore
{
    /// <summary>
    /// Reloads the game scene. The start screen then routes by UserDataManager.CurrentPattern.
    /// </summary>
    public static class BSKSceneManager
    {
        private const string MAIN_SCENE = "Main";
        private const string MENU_SCENE = "Menu";

        public static void LoadMainScene()
        {
            SceneManager.LoadScene(MAIN_SCENE);
        }

        public static void LoadMenuScene()
        {
            SceneManager.LoadScene(MENU_SCENE);
        }

        public static void RestartMenuScene()
        {
            SceneManager.LoadScene(MENU_SCENE);
        }
    }
}
