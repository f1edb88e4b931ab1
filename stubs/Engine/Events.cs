// Stand-in for Unity's UnityEngine.Events: UnityAction and UnityEvent. A UnityEvent holds persistent calls
// (bound in view files: a method on a component of an object, with no arguments or one GameObject argument)
// and runtime listeners;
// Invoke calls the persistent ones first, then the runtime ones.
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    public class UnityEvent
    {
        private sealed class PersistentCall
        {
            internal GameObject target;
            internal string component;
            internal string method;
            internal GameObject argument;
        }

        private readonly List<PersistentCall> m_Persistent = new List<PersistentCall>();
        private readonly List<UnityAction> m_Runtime = new List<UnityAction>();

        public void AddListener(UnityAction call)
        {
            if (call != null)
            {
                m_Runtime.Add(call);
            }
        }

        // Removes the runtime listeners; the persistent calls stay (as in Unity).
        public void RemoveAllListeners()
        {
            m_Runtime.Clear();
        }

        public void Invoke()
        {
            foreach (PersistentCall call in m_Persistent.ToArray())
            {
                if (!call.target)
                {
                    continue;
                }
                Component c = call.target.GetComponentNamed(call.component);
                if ((object)c == null)
                {
                    Engine.Warn("UnityEvent: no component " + call.component + " on " + call.target.name);
                    continue;
                }
                Engine.CallByName(c, call.method, call.argument);
            }
            foreach (UnityAction action in m_Runtime.ToArray())
            {
                action();
            }
        }

        // componentType: short or full class name of a component on target; method: no parameters, or one
        // GameObject parameter given argument.
        internal void AddPersistentCall(GameObject target, string componentType, string method, GameObject argument = null)
        {
            m_Persistent.Add(new PersistentCall { target = target, component = componentType, method = method, argument = argument });
        }

        // A new event of the same class with the persistent calls, their targets mapped through map (for
        // Instantiate); runtime listeners are not copied.
        internal UnityEvent CloneFor(IDictionary<object, object> map)
        {
            UnityEvent copy = (UnityEvent)System.Activator.CreateInstance(GetType(), true);
            foreach (PersistentCall call in m_Persistent)
            {
                object mapped;
                GameObject target = map.TryGetValue(call.target, out mapped) ? (GameObject)mapped : call.target;
                GameObject argument = (object)call.argument != null && map.TryGetValue(call.argument, out mapped) ? (GameObject)mapped : call.argument;
                copy.AddPersistentCall(target, call.component, call.method, argument);
            }
            return copy;
        }
    }
}
