// Stand-in for Unity's UnityEngine.Component and UnityEngine.Behaviour: a part of a GameObject; a Behaviour
// can be enabled and disabled and receives the life-cycle messages (Awake, OnEnable, Start, Update, ...).
namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject gameObjectValue;

        public GameObject gameObject
        {
            get { return gameObjectValue; }
        }

        public Transform transform
        {
            get { return (object)gameObjectValue == null ? null : gameObjectValue.transform; }
        }

        // A component's name is its GameObject's.
        internal override string GetName()
        {
            return (object)gameObjectValue == null ? base.GetName() : gameObjectValue.name;
        }

        internal override void SetName(string value)
        {
            if ((object)gameObjectValue == null)
            {
                base.SetName(value);
            }
            else
            {
                gameObjectValue.name = value;
            }
        }

        public T GetComponent<T>()
        {
            return gameObjectValue.GetComponent<T>();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            return gameObjectValue.GetComponentInChildren<T>(includeInactive);
        }

        public void SendMessage(string methodName)
        {
            gameObjectValue.SendMessage(methodName);
        }
    }

    // Every Behaviour (MonoBehaviours and the engine's own, such as Animator) receives the messages it
    // declares: Awake, OnEnable, OnDisable, Start, FixedUpdate, Update, LateUpdate, OnDestroy.
    public class Behaviour : Component
    {
        internal bool enabledValue = true;
        // Life-cycle state kept by Engine.
        internal bool awoken;
        internal bool onEnabled;
        internal bool started;
        internal bool startQueued;
        internal bool dying;

        public bool enabled
        {
            get { return enabledValue; }
            set
            {
                if (enabledValue == value)
                {
                    return;
                }
                enabledValue = value;
                Engine.RefreshBehaviour(this);
            }
        }

        public bool isActiveAndEnabled
        {
            get { return enabledValue && (object)gameObjectValue != null && gameObjectValue.activeInHierarchy; }
        }
    }
}
