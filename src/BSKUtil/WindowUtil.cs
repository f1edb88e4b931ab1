using UnityEngine;

namespace BSKUtil
{
    /// <summary>
    /// Opens windows by name: the view file Resources/Views/&lt;name&gt; is instantiated under the
    /// scene's window root (NormalRoot, PoupRoot or ThreeDRoot) and named exactly &lt;name&gt;. Pop-ups
    /// stack, the newest last (on top); a normal window is the one full screen and replaces those open.
    /// </summary>
    public static class WindowUtil
    {
        private const string VIEW_FOLDER = "Views/";
        private const string NORMAL_ROOT = "NormalRoot";
        private const string POPUP_ROOT = "PoupRoot";
        private const string THREED_ROOT = "ThreeDRoot";
        private const string TAG = "WindowUtil";

        /// <summary>
        /// With flag true only one pop-up of that name may be open: the open one is returned.
        /// order is not used.
        /// </summary>
        public static GameObject ShowPopUpWindow(string windowName, int order = -1, bool flag = false)
        {
            GameObject root = GameObject.Find(POPUP_ROOT);
            if (flag && root != null)
            {
                Transform open = root.transform.Find(windowName);
                if (open != null)
                {
                    return open.gameObject;
                }
            }
            return OpenWindow(windowName, root);
        }

        /// <summary>
        /// The windows already under the normal root are hidden at once and destroyed. order is
        /// not used.
        /// </summary>
        public static GameObject ShowNormalWindow(string windowName, int order = -1)
        {
            GameObject root = GameObject.Find(NORMAL_ROOT);
            CloseChildren(root);
            return OpenWindow(windowName, root);
        }

        /// <summary>
        /// order is not used.
        /// </summary>
        public static GameObject ShowThreeDWindow(string windowName, int order = -1)
        {
            return OpenWindow(windowName, GameObject.Find(THREED_ROOT));
        }

        public static void CloseWindow(GameObject window)
        {
            Object.Destroy(window);
        }

        /// <summary>
        /// Hides at once and destroys every normal window and pop-up.
        /// </summary>
        public static void CloseAllWindow()
        {
            CloseChildren(GameObject.Find(NORMAL_ROOT));
            CloseChildren(GameObject.Find(POPUP_ROOT));
        }

        private static GameObject OpenWindow(string windowName, GameObject root)
        {
            GameObject prefab = Resources.Load<GameObject>(VIEW_FOLDER + windowName);
            if (prefab == null)
            {
                Logger.E("window view not found: " + VIEW_FOLDER + windowName, TAG);
                return null;
            }
            GameObject window = Object.Instantiate(prefab);
            window.name = windowName;
            if (root != null)
            {
                window.transform.SetParent(root.transform, false);
            }
            return window;
        }

        private static void CloseChildren(GameObject root)
        {
            if (root == null)
            {
                return;
            }
            for (int i = root.transform.childCount - 1; i >= 0; i--)
            {
                GameObject child = root.transform.GetChild(i).gameObject;
                child.SetActive(false);
                Object.Destroy(child);
            }
        }
    }
}
