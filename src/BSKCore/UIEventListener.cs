using UnityEngine;
using UnityEngine.EventSystems;

namespace BSKCore
{
    /// <summary>
    /// Click hook added to any UI object: a tap on it calls onClick with the object.
    /// </summary>
    public class UIEventListener : MonoBehaviour, IPointerClickHandler
    {
        public delegate void VoidDelegate(GameObject go);

        public VoidDelegate onClick;

        public static UIEventListener Get(GameObject go)
        {
            UIEventListener listener = go.GetComponent<UIEventListener>();
            if (listener == null)
            {
                listener = go.AddComponent<UIEventListener>();
            }
            return listener;
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            onClick(gameObject);
        }
    }
}
