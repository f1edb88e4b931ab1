// Stand-in for Unity's UnityEngine.Object: names, Unity's fake null (a destroyed object compares equal to
// null), Instantiate (a live deep copy of a whole tree, references inside the tree pointing into the copy),
// Destroy at the end of the frame, DontDestroyOnLoad and FindObjectOfType.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public class Object
    {
        private static int s_NextId;

        private int m_Id = ++s_NextId;
        private string m_Name = "";
        internal bool destroyed;

        public string name
        {
            get { return GetName(); }
            set { SetName(value); }
        }

        internal virtual string GetName()
        {
            return m_Name;
        }

        internal virtual void SetName(string value)
        {
            m_Name = value ?? "";
        }

        internal static bool IsNull(Object o)
        {
            return (object)o == null || o.destroyed;
        }

        public static implicit operator bool(Object exists)
        {
            return !IsNull(exists);
        }

        public static bool operator ==(Object x, Object y)
        {
            bool xNull = IsNull(x);
            bool yNull = IsNull(y);
            if (xNull || yNull)
            {
                return xNull && yNull;
            }
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y)
        {
            return !(x == y);
        }

        public override bool Equals(object other)
        {
            if (other != null && !(other is Object))
            {
                return false;
            }
            return this == (Object)other;
        }

        public override int GetHashCode()
        {
            return m_Id;
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        // A copy of a plain asset (not a GameObject or Component) with its own identity.
        internal Object ShallowCopy()
        {
            Object copy = (Object)MemberwiseClone();
            copy.m_Id = ++s_NextId;
            copy.destroyed = false;
            return copy;
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Cloner.Clone(original, null, false, Vector3.zero, Quaternion.identity);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)Cloner.Clone(original, parent, false, Vector3.zero, Quaternion.identity);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Cloner.Clone(original, null, true, position, rotation);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            return (T)Cloner.Clone(original, parent, true, position, rotation);
        }

        // Queued: the object goes at the end of the frame (OnDisable, OnDestroy, children too).
        public static void Destroy(Object obj)
        {
            if (!IsNull(obj))
            {
                Engine.QueueDestroy(obj);
            }
        }

        // Keeps a root object (and its children) across SceneManager.LoadScene.
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject;
            if ((object)go == null && target is Component)
            {
                go = ((Component)target).gameObject;
            }
            if (IsNull(go) || !go.live)
            {
                return;
            }
            if ((object)go.transform.parent != null)
            {
                Engine.Warn("DontDestroyOnLoad only works for root GameObjects: " + go.name);
                return;
            }
            go.dontDestroyOnLoad = true;
        }

        // The first such component on an active object of the live scene.
        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (GameObject go in Engine.LiveObjects())
            {
                if (go.destroyed || !go.activeInHierarchy)
                {
                    continue;
                }
                if (go is T self)
                {
                    return self;
                }
                foreach (Component c in go.components)
                {
                    if (c is T found && !c.destroyed)
                    {
                        return found;
                    }
                }
            }
            return null;
        }
    }

    // Instantiate's deep copy. Each component is a new instance of its class whose instance fields (public
    // and private, of the class and its bases down to the engine's own base classes) take the original's
    // values: Objects inside the copied tree are remapped to their copies (also inside arrays and lists,
    // which are copied as new arrays/lists), [Serializable] plain classes are copied deeply, UnityEvents are
    // copied with their persistent calls pointing into the copy (runtime listeners are not copied, as in
    // Unity). Delegates, dictionaries and other non-serializable objects, and [NonSerialized] fields, keep the
    // value the new instance was constructed with (as in Unity, which copies through serialization).
    internal static class Cloner
    {
        private const BindingFlags InstanceFields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic
            | BindingFlags.DeclaredOnly;

        internal static Object Clone(Object original, Transform parent, bool placeInWorld, Vector3 position, Quaternion rotation)
        {
            if (Object.IsNull(original))
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject sourceObject = original as GameObject;
            Component sourceComponent = original as Component;
            if ((object)sourceObject == null && (object)sourceComponent == null)
            {
                // For an asset that is neither a GameObject nor a Component, the copy starts as a
                // memberwise clone. Fields that CopyFields skips or leaves alone therefore keep
                // the original's values: [NonSerialized] fields, delegates, dictionaries and other
                // unserializable objects. Unity copies such an asset through serialization, so
                // those fields would not carry over.
                Object plain = original.ShallowCopy();
                CopyFields(original, plain, new Dictionary<object, object>(ReferenceEqualityComparer.Instance), 0);
                plain.name = original.name + "(Clone)";
                return plain;
            }
            if ((object)sourceObject == null)
            {
                sourceObject = sourceComponent.gameObject;
            }

            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject copy = CopyTree(sourceObject, map);
            copy.name = sourceObject.name + "(Clone)";
            foreach (KeyValuePair<object, object> pair in new List<KeyValuePair<object, object>>(map))
            {
                if (pair.Key is Component && !(pair.Key is Transform))
                {
                    CopyFields(pair.Key, pair.Value, map, 0);
                }
            }

            if (!Object.IsNull(parent))
            {
                copy.transform.SetParent(parent, false);
            }
            if (placeInWorld)
            {
                copy.transform.position = position;
                copy.transform.rotation = rotation;
            }
            Engine.MakeLive(copy);
            Engine.Refresh(copy);
            return (object)sourceComponent != null ? (Object)map[sourceComponent] : copy;
        }

        private static GameObject CopyTree(GameObject source, Dictionary<object, object> map)
        {
            GameObject copy = new GameObject(source.name, source.transform is RectTransform);
            copy.tag = source.tag;
            copy.activeSelfValue = source.activeSelf;
            map[source] = copy;
            map[source.transform] = copy.transform;
            copy.transform.CopyValuesFrom(source.transform);
            foreach (Component c in source.components)
            {
                if (c is Transform || c.destroyed)
                {
                    continue;
                }
                Component n = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.Attach(n);
                Behaviour b = c as Behaviour;
                if ((object)b != null)
                {
                    ((Behaviour)n).enabledValue = b.enabledValue;
                }
                map[c] = n;
            }
            foreach (Transform child in source.transform.children)
            {
                if (child.gameObject.destroyed)
                {
                    continue;
                }
                GameObject childCopy = CopyTree(child.gameObject, map);
                childCopy.transform.SetParent(copy.transform, false);
            }
            return copy;
        }

        private static bool IsEngineBase(Type t)
        {
            return t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour)
                || t == typeof(Transform) || t == typeof(RectTransform) || t == typeof(ScriptableObject)
                || t == typeof(UIBehaviour) || t == typeof(object);
        }

        internal static void CopyFields(object source, object target, Dictionary<object, object> map, int depth)
        {
            for (Type t = source.GetType(); t != null && !IsEngineBase(t); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(InstanceFields))
                {
                    // Every instance field not marked [NonSerialized] is copied, including private
                    // fields without [SerializeField]. Unity copies only serialized fields (public
                    // or [SerializeField]), so there such private fields keep their constructed
                    // values, while here they take the original's.
                    if (f.IsDefined(typeof(NonSerializedAttribute), false))
                    {
                        continue;
                    }
                    object copy;
                    if (TryCopy(f.GetValue(source), map, depth, out copy))
                    {
                        f.SetValue(target, copy);
                    }
                }
            }
        }

        // The value a copy's field takes; false when the copy keeps its own (constructed) value.
        private static bool TryCopy(object value, Dictionary<object, object> map, int depth, out object result)
        {
            result = value;
            if (value == null || value is string)
            {
                return true;
            }
            Object unityObject = value as Object;
            if ((object)unityObject != null)
            {
                object mapped;
                if (map.TryGetValue(unityObject, out mapped))
                {
                    result = mapped;
                }
                return true;
            }
            Type t = value.GetType();
            if (t.IsValueType)
            {
                return true;
            }
            UnityEvent unityEvent = value as UnityEvent;
            if (unityEvent != null)
            {
                result = unityEvent.CloneFor(map);
                return true;
            }
            if (value is Delegate)
            {
                return false;
            }
            Array array = value as Array;
            if (array != null)
            {
                // A multidimensional array is cloned shallowly here, and its Object elements are
                // not remapped into the copy. Unity does not serialize multidimensional arrays, so
                // in Unity the copy's field keeps its constructed value.
                if (array.Rank != 1)
                {
                    result = array.Clone();
                    return true;
                }
                Array newArray = Array.CreateInstance(t.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    object item = array.GetValue(i);
                    object itemCopy;
                    // Elements go through TryCopy as well, so a nested array or list inside an
                    // array (and, below, inside a List<T>) is copied too. Unity does not serialize
                    // nested containers, so in Unity such a field keeps its constructed value.
                    newArray.SetValue(TryCopy(item, map, depth, out itemCopy) ? itemCopy : item, i);
                }
                result = newArray;
                return true;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList list = (IList)value;
                IList newList = (IList)Activator.CreateInstance(t, list.Count);
                foreach (object item in list)
                {
                    object itemCopy;
                    newList.Add(TryCopy(item, map, depth, out itemCopy) ? itemCopy : item);
                }
                result = newList;
                return true;
            }
            if (depth < 8 && t.IsDefined(typeof(SerializableAttribute), false)
                && (t.Namespace == null || !t.Namespace.StartsWith("System")))
            {
                object copy = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null,
                    Type.EmptyTypes, null) != null
                    ? Activator.CreateInstance(t, true)
                    : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
                CopyFields(value, copy, map, depth + 1);
                result = copy;
                return true;
            }
            return false;
        }
    }
}
