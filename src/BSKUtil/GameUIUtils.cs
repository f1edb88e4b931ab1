using System.Collections.Generic;
using UnityEngine;

namespace BSKUtil
{
    public static class GameUIUtils
    {
        /// <summary>
        /// Every descendant of root (active or not, root itself excluded) by name. When a name
        /// repeats, the first one met depth-first wins.
        /// </summary>
        public static Dictionary<string, GameObject> CollectAllGameObjects(GameObject root)
        {
            Dictionary<string, GameObject> result = new Dictionary<string, GameObject>();
            Collect(root.transform, result);
            return result;
        }

        /// <summary>
        /// A copy of prefab under parent, named like the prefab.
        /// </summary>
        public static GameObject AddViewByPrefab(GameObject prefab, GameObject parent)
        {
            GameObject go = Object.Instantiate(prefab);
            go.name = prefab.name;
            go.transform.SetParent(parent.transform, false);
            return go;
        }

        private static void Collect(Transform parent, Dictionary<string, GameObject> result)
        {
            for (int i = 0; i < parent.childCount; i++)
            {
                Transform child = parent.GetChild(i);
                if (!result.ContainsKey(child.name))
                {
                    result.Add(child.name, child.gameObject);
                }
                Collect(child, result);
            }
        }
    }
}
