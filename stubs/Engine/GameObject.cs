// Stand-in for Unity's UnityEngine.GameObject: a named, tagged object with a Transform, components and an
// active flag. `new GameObject(name)` is live in the scene; prefab templates made by Resources are not.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfValue = true;
        // Live: part of the running scene (gets messages). Prefab templates are not.
        internal bool live;
        internal bool dontDestroyOnLoad;
        // Set on the whole subtree while it is being destroyed.
        internal bool dying;
        private Transform m_Transform;
        private string m_Tag = "Untagged";

        public GameObject(string name) : this(name, false)
        {
            Engine.MakeLive(this);
        }

        // A GameObject that is not (yet) live: templates and the copies that Instantiate is building.
        internal GameObject(string name, bool rectTransform)
        {
            this.name = name;
            m_Transform = rectTransform ? new RectTransform() : new Transform();
            Attach(m_Transform);
        }

        public Transform transform
        {
            get { return m_Transform; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public string tag
        {
            get { return m_Tag; }
            set { m_Tag = value ?? "Untagged"; }
        }

        public bool activeSelf
        {
            get { return activeSelfValue; }
        }

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = m_Transform; (object)t != null; t = t.parent)
                {
                    if (!t.gameObject.activeSelfValue)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        // Unity's obsolete flag: reads activeInHierarchy, writes SetActive.
        public bool active
        {
            get { return activeInHierarchy; }
            set { SetActive(value); }
        }

        public void SetActive(bool value)
        {
            if (activeSelfValue == value)
            {
                return;
            }
            activeSelfValue = value;
            Engine.Refresh(this);
        }

        internal void Attach(Component c)
        {
            c.gameObjectValue = this;
            components.Add(c);
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
            {
                if (c is T found && !c.destroyed)
                {
                    return found;
                }
            }
            return default(T);
        }

        internal Component GetComponentOfType(Type type)
        {
            foreach (Component c in components)
            {
                if (type.IsInstanceOfType(c) && !c.destroyed)
                {
                    return c;
                }
            }
            return null;
        }

        // By short or full class name.
        internal Component GetComponentNamed(string typeName)
        {
            foreach (Component c in components)
            {
                Type t = c.GetType();
                if (!c.destroyed && (t.Name == typeName || t.FullName == typeName || t.FullName.Replace('+', '.') == typeName))
                {
                    return c;
                }
            }
            return null;
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            List<T> found = new List<T>();
            Collect(this, includeInactive, found, true);
            return found.Count > 0 ? found[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            List<T> found = new List<T>();
            Collect(this, includeInactive, found, false);
            return found.ToArray();
        }

        // Depth first, this object first.
        private static bool Collect<T>(GameObject go, bool includeInactive, List<T> found, bool firstOnly)
        {
            if (!includeInactive && !go.activeInHierarchy)
            {
                return false;
            }
            foreach (Component c in go.components)
            {
                if (c is T t && !c.destroyed)
                {
                    found.Add(t);
                    if (firstOnly)
                    {
                        return true;
                    }
                }
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                if (Collect(child.gameObject, includeInactive, found, firstOnly) && firstOnly)
                {
                    return true;
                }
            }
            return false;
        }

        // This object, then its parents; active objects only.
        public T GetComponentInParent<T>()
        {
            for (Transform t = m_Transform; (object)t != null; t = t.parent)
            {
                if (!t.gameObject.activeInHierarchy)
                {
                    continue;
                }
                T found = t.gameObject.GetComponent<T>();
                if (found != null)
                {
                    return found;
                }
            }
            return default(T);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        // A Transform is there already (asking for RectTransform turns the plain Transform into one). On a
        // live object the new component gets Awake and OnEnable at once (when the object is active).
        public Component AddComponent(Type componentType)
        {
            if (typeof(Transform).IsAssignableFrom(componentType))
            {
                if (componentType == typeof(RectTransform) && !(m_Transform is RectTransform))
                {
                    ReplaceTransform(new RectTransform());
                }
                return m_Transform;
            }
            Component c = (Component)Activator.CreateInstance(componentType, true);
            Attach(c);
            if (live)
            {
                Engine.Register(c);
                Behaviour b = c as Behaviour;
                if ((object)b != null)
                {
                    Engine.RefreshBehaviour(b);
                }
            }
            return c;
        }

        private void ReplaceTransform(Transform replacement)
        {
            Transform old = m_Transform;
            replacement.gameObjectValue = this;
            replacement.CopyValuesFrom(old);
            replacement.TakePlaceOf(old);
            components[components.IndexOf(old)] = replacement;
            m_Transform = replacement;
            old.destroyed = true;
        }

        // The first active object of the live scene with that name; "a/b" is a path of names.
        public static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }
            bool rootOnly = name.StartsWith("/");
            string[] parts = name.Trim('/').Split('/');
            foreach (GameObject go in Engine.LiveObjects())
            {
                if (go.destroyed || !go.activeInHierarchy || go.name != parts[parts.Length - 1])
                {
                    continue;
                }
                Transform t = go.transform;
                bool match = true;
                for (int i = parts.Length - 2; i >= 0 && match; i--)
                {
                    t = t.parent;
                    match = (object)t != null && t.gameObject.name == parts[i];
                }
                if (match && (!rootOnly || (object)t.parent == null))
                {
                    return go;
                }
            }
            return null;
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            foreach (GameObject go in Engine.LiveObjects())
            {
                if (!go.destroyed && go.activeInHierarchy && go.m_Tag == tag)
                {
                    return go;
                }
            }
            return null;
        }

        // Calls the method of that name (public or private, no parameters) on every MonoBehaviour of this
        // active object.
        public void SendMessage(string methodName)
        {
            Engine.SendMessage(this, methodName, null, false);
        }

        // Calls the method of that name taking the value (or taking nothing) on every MonoBehaviour.
        public void SendMessage(string methodName, object value)
        {
            Engine.SendMessage(this, methodName, value, true);
        }
    }
}
