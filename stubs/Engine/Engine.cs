// Stand-in for Unity's player loop, driven by the host (this class is not Unity API): the live scene, the
// life-cycle messages, coroutines, Invoke and scheduled timers, end-of-frame destruction and scene loads.
//
// One frame, Engine.Step(dt): the Post queue is drained; Time advances; pending Starts run; FixedUpdate;
// Update; due Invoke and Schedule timers; coroutines waiting on null / WaitForSeconds /
// WaitForSecondsRealtime / a Coroutine resume; LateUpdate; WaitForEndOfFrame coroutines; then the objects
// destroyed during the frame go (OnDisable, OnDestroy) and a requested scene load happens. An exception
// thrown by a message, coroutine or callback is printed to stderr as one line and the frame goes on.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// Holds the scene in static lists: live objects, behaviours, pending Starts and destroys,
    /// coroutines and timers. The frame phases walk copies of these lists, so a behaviour or
    /// coroutine added by a callback is not reached in the same pass. Flags on each behaviour
    /// (awoken, onEnabled, started, startQueued, dying) decide which life-cycle message is due.
    /// Awake, OnEnable and OnDisable are sent only from RefreshBehaviour, which Refresh calls down
    /// the hierarchy, so any change to the active, enabled or dying flags must be followed by one
    /// of these calls.
    /// </summary>
    public static class Engine
    {
        internal enum Wait
        {
            NextFrame,
            Seconds,
            Realtime,
            EndOfFrame,
            Routine
        }

        private sealed class Timer
        {
            internal double due;
            internal long order;
            internal Action action;
            internal MonoBehaviour owner;
            internal string method;
        }

        private const BindingFlags AnyInstance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic
            | BindingFlags.DeclaredOnly;

        private static readonly ConcurrentQueue<Action> s_Posts = new ConcurrentQueue<Action>();
        private static readonly List<GameObject> s_Live = new List<GameObject>();
        private static readonly List<Behaviour> s_Behaviours = new List<Behaviour>();
        private static readonly List<Behaviour> s_PendingStart = new List<Behaviour>();
        private static readonly List<Object> s_PendingDestroy = new List<Object>();
        private static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        private static readonly List<Timer> s_Timers = new List<Timer>();
        private static readonly Dictionary<(Type, string), MethodInfo> s_Methods = new Dictionary<(Type, string), MethodInfo>();
        private static long s_TimerOrder;
        private static bool s_InFrame;
        private static bool s_EndOfFramePhase;
        private static string s_PendingScene;

        // Called by SceneManager.LoadScene (and LoadScene below) to compose the scene of that name.
        public static Action<string> SceneBuilder { get; set; }

        // The folder Resources reads.
        public static string ResourcesPath { get; set; } = Path.Combine(AppContext.BaseDirectory, "Resources");

        // What Application.internetReachability reports.
        public static NetworkReachability InternetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

        // Set by Application.Quit().
        public static bool QuitRequested { get; set; }

        // Thread-safe: the action runs on the main thread at the start of the next frame.
        public static void Post(Action a)
        {
            if (a != null)
            {
                s_Posts.Enqueue(a);
            }
        }

        // Runs `action` in the frame loop (with the Invoke timers) after delaySeconds of scaled time.
        public static void Schedule(float delaySeconds, Action action)
        {
            if (action != null)
            {
                s_Timers.Add(new Timer { due = Time.timeValue + delaySeconds, order = ++s_TimerOrder, action = action });
            }
        }

        // Runs one frame of dt seconds (scaled by Time.timeScale where Unity scales).
        public static void Step(float dt = 1f / 60)
        {
            if (s_InFrame)
            {
                throw new InvalidOperationException("Engine.Step called inside a frame");
            }
            s_InFrame = true;
            try
            {
                DrainPosts();
                Time.Advance(dt);
                Input.BeginFrame();
                RunStarts();
                // Unlike Unity, where FixedUpdate runs zero, one or several times a frame to keep
                // pace with Time.fixedDeltaTime, here it runs exactly once per Step, whatever dt
                // is.
                SendToAll("FixedUpdate");
                SendToAll("Update");
                RunTimers();
                RunCoroutines(false);
                SendToAll("LateUpdate");
                s_EndOfFramePhase = true;
                RunCoroutines(true);
                s_EndOfFramePhase = false;
                ProcessDestroys();
                if (s_PendingScene != null)
                {
                    string scene = s_PendingScene;
                    s_PendingScene = null;
                    DoLoadScene(scene, false);
                }
                Input.EndFrame();
            }
            finally
            {
                s_InFrame = false;
                s_EndOfFramePhase = false;
            }
        }

        // Steps frames of 1/60 s covering `seconds`.
        public static void Run(float seconds)
        {
            int frames = (int)Math.Ceiling(seconds * 60.0 - 1e-6);
            for (int i = 0; i < frames; i++)
            {
                Step(1f / 60);
            }
        }

        // The host's first load, at once: destroys the scene objects that are not DontDestroyOnLoad, calls
        // SceneBuilder(name), then SceneManager.sceneLoaded.
        public static void LoadScene(string name)
        {
            DoLoadScene(name, true);
        }

        // A tap on that UI object: OnPointerClick on each enabled IPointerClickHandler of it, unless it is
        // inactive or an ancestor's (or its own) enabled CanvasGroup has blocksRaycasts == false. True when a
        // handler was called.
        public static bool Click(GameObject go)
        {
            // Unlike a tap routed through Unity's EventSystem, no raycast is made, so overlapping
            // graphics and raycastTarget make no difference. Handlers are looked up on go alone,
            // whereas Unity uses the nearest object up the hierarchy that has a click handler.
            if (Object.IsNull(go) || !go.activeInHierarchy)
            {
                return false;
            }
            // The walk always climbs to the root. In Unity's raycast, a CanvasGroup with
            // ignoreParentGroups stops the climb, but here a non-blocking group like that does not
            // shield go from a blocking group higher up.
            for (Transform t = go.transform; (object)t != null; t = t.parent)
            {
                foreach (Component c in t.gameObject.components)
                {
                    Behaviour b = c as Behaviour;
                    if (c.GetType().Name != "CanvasGroup" || ((object)b != null && !b.enabledValue))
                    {
                        continue;
                    }
                    PropertyInfo blocks = c.GetType().GetProperty("blocksRaycasts");
                    if (blocks != null && !(bool)blocks.GetValue(c))
                    {
                        return false;
                    }
                }
            }
            bool called = false;
            PointerEventData data = new PointerEventData();
            foreach (Component c in go.components.ToArray())
            {
                IPointerClickHandler handler = c as IPointerClickHandler;
                Behaviour b = c as Behaviour;
                if (handler == null || c.destroyed || ((object)b != null && !b.isActiveAndEnabled))
                {
                    continue;
                }
                called = true;
                try
                {
                    handler.OnPointerClick(data);
                }
                catch (Exception e)
                {
                    Report(e, c.GetType().Name + ".OnPointerClick");
                }
            }
            return called;
        }

        // For tests: destroys every object (DontDestroyOnLoad ones too, with their messages) and clears the
        // queues, timers, coroutines, Time, Input, the Resources cache and the PlayerPrefs cache.
        public static void Reset()
        {
            s_InFrame = false;
            s_EndOfFramePhase = false;
            s_PendingScene = null;
            foreach (GameObject go in s_Live.ToArray())
            {
                if ((object)go.transform.parent == null)
                {
                    DestroyNow(go);
                }
            }
            ProcessDestroys();
            Action ignored;
            while (s_Posts.TryDequeue(out ignored))
            {
            }
            s_Live.Clear();
            s_Behaviours.Clear();
            s_PendingStart.Clear();
            s_PendingDestroy.Clear();
            s_Coroutines.Clear();
            s_Timers.Clear();
            Time.Reset();
            Input.Reset();
            PlayerPrefs.ResetCache();
            Resources.ClearCache();
            Random.Reseed();
            QuitRequested = false;
            InternetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            SceneManager.activeSceneName = "";
        }

        // ---- scene registry ----

        internal static List<GameObject> LiveObjects()
        {
            return new List<GameObject>(s_Live);
        }

        // Puts a GameObject (and its subtree) into the live scene; no messages yet (see Refresh).
        internal static void MakeLive(GameObject go)
        {
            if (go.live)
            {
                return;
            }
            go.live = true;
            s_Live.Add(go);
            foreach (Component c in go.components)
            {
                Register(c);
            }
            foreach (Transform child in go.transform.children)
            {
                MakeLive(child.gameObject);
            }
        }

        internal static void Register(Component c)
        {
            Behaviour b = c as Behaviour;
            if ((object)b != null)
            {
                s_Behaviours.Add(b);
            }
        }

        // Whether a live object is active in the running scene (not being destroyed).
        internal static bool IsRunning(GameObject go)
        {
            return (object)go != null && go.live && !go.destroyed && !go.dying && go.activeInHierarchy;
        }

        // Brings the messages of go's subtree up to date with the active and enabled flags: Awake once when the
        // object first runs, OnEnable/OnDisable on each change; coroutines stop on inactive objects.
        internal static void Refresh(GameObject go)
        {
            if (!go.live || go.destroyed)
            {
                return;
            }
            if (!IsRunning(go))
            {
                foreach (Component c in go.components.ToArray())
                {
                    MonoBehaviour mb = c as MonoBehaviour;
                    if ((object)mb != null)
                    {
                        mb.StopAllCoroutines();
                    }
                }
            }
            foreach (Component c in go.components.ToArray())
            {
                Behaviour b = c as Behaviour;
                if ((object)b != null && ReferenceEquals(b.gameObject, go))
                {
                    RefreshBehaviour(b);
                }
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                Refresh(child.gameObject);
            }
        }

        internal static void RefreshBehaviour(Behaviour b)
        {
            GameObject go = b.gameObject;
            if ((object)go == null || b.destroyed || !go.live)
            {
                return;
            }
            if (!b.awoken && IsRunning(go))
            {
                b.awoken = true;
                Send(b, "Awake");
            }
            bool run = IsRunning(go) && b.enabledValue && !b.dying && !b.destroyed;
            if (run && !b.onEnabled)
            {
                b.onEnabled = true;
                if (!b.started && !b.startQueued)
                {
                    b.startQueued = true;
                    s_PendingStart.Add(b);
                }
                Send(b, "OnEnable");
            }
            else if (!run && b.onEnabled)
            {
                b.onEnabled = false;
                Send(b, "OnDisable");
            }
        }

        // ---- messages ----

        // A parameterless method of that name, public or private, declared on the class or a base below the
        // engine's base classes.
        internal static MethodInfo FindMessage(Type type, string name)
        {
            MethodInfo m;
            if (s_Methods.TryGetValue((type, name), out m))
            {
                return m;
            }
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour)
                && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
            {
                m = t.GetMethod(name, AnyInstance, null, Type.EmptyTypes, null);
                if (m != null)
                {
                    break;
                }
            }
            s_Methods[(type, name)] = m;
            return m;
        }

        private static void Send(Behaviour b, string message)
        {
            MethodInfo m = FindMessage(b.GetType(), message);
            if (m != null)
            {
                Call(b, m, null);
            }
        }

        // Invokes a message; an IEnumerator it returns runs as a coroutine (IEnumerator Start()).
        private static void Call(Component target, MethodInfo m, object[] args)
        {
            try
            {
                // Unity starts a coroutine for an IEnumerator Start but does not allow Update,
                // FixedUpdate or LateUpdate to be coroutines. Here every message, Invoke timer or
                // SendMessage target that returns an IEnumerator is started as a coroutine, even
                // one run every frame.
                object result = m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
                IEnumerator routine = result as IEnumerator;
                MonoBehaviour mb = target as MonoBehaviour;
                if (routine != null && (object)mb != null)
                {
                    mb.StartCoroutine(routine);
                }
            }
            catch (Exception e)
            {
                Report(e, target.GetType().Name + "." + m.Name);
            }
        }

        internal static void SendMessage(GameObject go, string methodName, object value, bool hasValue)
        {
            if (go.destroyed || !go.activeInHierarchy)
            {
                return;
            }
            bool received = false;
            foreach (Component c in go.components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if ((object)mb == null || mb.destroyed)
                {
                    continue;
                }
                MethodInfo withValue = hasValue ? FindMessageTaking(mb.GetType(), methodName, value) : null;
                if (withValue != null)
                {
                    received = true;
                    Call(mb, withValue, new[] { value });
                    continue;
                }
                MethodInfo plain = FindMessage(mb.GetType(), methodName);
                if (plain != null)
                {
                    received = true;
                    Call(mb, plain, null);
                }
            }
            if (!received)
            {
                Warn("SendMessage " + methodName + " has no receiver! (" + go.name + ")");
            }
        }

        private static MethodInfo FindMessageTaking(Type type, string name, object value)
        {
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(AnyInstance))
                {
                    if (m.Name != name)
                    {
                        continue;
                    }
                    ParameterInfo[] ps = m.GetParameters();
                    if (ps.Length == 1 && (value == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(value)))
                    {
                        return m;
                    }
                }
            }
            return null;
        }

        // Calls a method by name on an object (any visibility, any base class): with no parameters, or with one
        // GameObject parameter when argument is given.
        internal static void CallByName(object target, string method, GameObject argument = null)
        {
            Type[] types = (object)argument == null ? Type.EmptyTypes : new[] { typeof(GameObject) };
            for (Type t = target.GetType(); t != null; t = t.BaseType)
            {
                MethodInfo m = t.GetMethod(method, AnyInstance, null, types, null);
                if (m != null)
                {
                    m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, (object)argument == null ? null : new object[] { argument }, null);
                    return;
                }
            }
            Warn("No method " + target.GetType().Name + "." + method + ((object)argument == null ? "()" : "(GameObject)"));
        }

        // ---- the frame ----

        private static void DrainPosts()
        {
            int count = s_Posts.Count;
            Action a;
            for (int i = 0; i < count && s_Posts.TryDequeue(out a); i++)
            {
                try
                {
                    a();
                }
                catch (Exception e)
                {
                    Report(e, "Engine.Post callback");
                }
            }
        }

        private static void RunStarts()
        {
            for (int round = 0; round < 100 && s_PendingStart.Count > 0; round++)
            {
                Behaviour[] batch = s_PendingStart.ToArray();
                s_PendingStart.Clear();
                foreach (Behaviour b in batch)
                {
                    b.startQueued = false;
                    if (b.destroyed || b.started || !b.onEnabled)
                    {
                        continue;
                    }
                    b.started = true;
                    Send(b, "Start");
                }
            }
        }

        private static void SendToAll(string message)
        {
            foreach (Behaviour b in s_Behaviours.ToArray())
            {
                if (!b.onEnabled || !b.started || b.destroyed)
                {
                    continue;
                }
                MethodInfo m = FindMessage(b.GetType(), message);
                if (m != null)
                {
                    Call(b, m, null);
                }
            }
        }

        internal static void AddInvoke(MonoBehaviour owner, string method, float delay)
        {
            s_Timers.Add(new Timer { due = Time.timeValue + delay, order = ++s_TimerOrder, owner = owner, method = method });
        }

        private static void RunTimers()
        {
            List<Timer> due = new List<Timer>();
            foreach (Timer t in s_Timers)
            {
                if (t.due <= Time.timeValue + 1e-6)
                {
                    due.Add(t);
                }
            }
            if (due.Count == 0)
            {
                return;
            }
            due.Sort((a, b) => a.due != b.due ? a.due.CompareTo(b.due) : a.order.CompareTo(b.order));
            foreach (Timer t in due)
            {
                s_Timers.Remove(t);
            }
            foreach (Timer t in due)
            {
                if (t.action != null)
                {
                    try
                    {
                        t.action();
                    }
                    catch (Exception e)
                    {
                        Report(e, "Engine.Schedule callback");
                    }
                    continue;
                }
                if (Object.IsNull(t.owner))
                {
                    continue;
                }
                MethodInfo m = FindMessage(t.owner.GetType(), t.method);
                if (m == null)
                {
                    Warn("Trying to Invoke method: " + t.owner.GetType().Name + "." + t.method + " couldn't be called.");
                    continue;
                }
                Call(t.owner, m, null);
            }
        }

        // ---- coroutines ----

        internal static void StartRoutine(Coroutine c)
        {
            s_Coroutines.Add(c);
            Advance(c);
        }

        internal static void StopRoutine(Coroutine c)
        {
            c.done = true;
            c.owner.routines.Remove(c);
        }

        private static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine c in s_Coroutines.ToArray())
            {
                if (c.done)
                {
                    continue;
                }
                if (Object.IsNull(c.owner))
                {
                    StopRoutine(c);
                    continue;
                }
                if (IsReady(c, endOfFrame))
                {
                    Advance(c);
                }
            }
            s_Coroutines.RemoveAll(c => c.done);
        }

        private static bool IsReady(Coroutine c, bool endOfFrame)
        {
            if (c.wait == Wait.EndOfFrame)
            {
                return endOfFrame && Time.frameCount >= c.resumeFrame;
            }
            if (endOfFrame)
            {
                return false;
            }
            switch (c.wait)
            {
                case Wait.Seconds:
                    return Time.frameCount >= c.resumeFrame && Time.timeValue + 1e-6 >= c.resumeTime;
                case Wait.Realtime:
                    return Time.frameCount >= c.resumeFrame && Time.realtimeValue + 1e-6 >= c.resumeTime;
                case Wait.Routine:
                    return c.waitFor == null || c.waitFor.done;
                default:
                    return Time.frameCount >= c.resumeFrame;
            }
        }

        // Runs the coroutine up to its next yield; a yielded IEnumerator runs nested at once.
        private static void Advance(Coroutine c)
        {
            while (!c.done)
            {
                IEnumerator top = c.stack[c.stack.Count - 1];
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Report(e, "coroutine of " + c.owner.GetType().Name);
                    StopRoutine(c);
                    return;
                }
                if (c.done)
                {
                    return;
                }
                if (!moved)
                {
                    c.stack.RemoveAt(c.stack.Count - 1);
                    if (c.stack.Count == 0)
                    {
                        StopRoutine(c);
                        return;
                    }
                    continue;
                }
                object yielded = top.Current;
                IEnumerator nested = yielded as IEnumerator;
                if (nested != null)
                {
                    c.stack.Add(nested);
                    continue;
                }
                SetWait(c, yielded);
                return;
            }
        }

        private static void SetWait(Coroutine c, object yielded)
        {
            c.resumeFrame = Time.frameCount + 1;
            c.waitFor = null;
            WaitForSeconds seconds = yielded as WaitForSeconds;
            WaitForSecondsRealtime realtime = yielded as WaitForSecondsRealtime;
            Coroutine other = yielded as Coroutine;
            if (seconds != null)
            {
                c.wait = Wait.Seconds;
                c.resumeTime = Time.timeValue + seconds.seconds;
            }
            else if (realtime != null)
            {
                c.wait = Wait.Realtime;
                c.resumeTime = Time.realtimeValue + realtime.seconds;
            }
            else if (yielded is WaitForEndOfFrame)
            {
                c.wait = Wait.EndOfFrame;
                c.resumeFrame = s_InFrame && !s_EndOfFramePhase ? Time.frameCount : Time.frameCount + 1;
            }
            else if (other != null)
            {
                c.wait = Wait.Routine;
                c.waitFor = other;
            }
            else
            {
                c.wait = Wait.NextFrame;
            }
        }

        // ---- destruction and scenes ----

        internal static void QueueDestroy(Object obj)
        {
            if (!s_PendingDestroy.Contains(obj))
            {
                s_PendingDestroy.Add(obj);
            }
        }

        private static void ProcessDestroys()
        {
            for (int round = 0; round < 100 && s_PendingDestroy.Count > 0; round++)
            {
                Object[] batch = s_PendingDestroy.ToArray();
                s_PendingDestroy.Clear();
                foreach (Object obj in batch)
                {
                    DestroyNow(obj);
                }
            }
        }

        private static void DestroyNow(Object obj)
        {
            if (obj.destroyed)
            {
                return;
            }
            GameObject go = obj as GameObject;
            Component component = obj as Component;
            if ((object)go != null)
            {
                if (!go.live)
                {
                    Warn("Destroying assets is not permitted: " + go.name);
                    return;
                }
                MarkDying(go);
                Refresh(go);
                SendOnDestroy(go);
                go.transform.DetachFromParent();
                MarkDestroyed(go);
            }
            else if ((object)component != null)
            {
                // Destroying a Transform is ignored here without any message, whereas Unity logs
                // an error because it does not allow the Transform component to be destroyed.
                if (component is Transform || (object)component.gameObject == null)
                {
                    return;
                }
                Behaviour b = component as Behaviour;
                if ((object)b != null)
                {
                    b.dying = true;
                    RefreshBehaviour(b);
                    MonoBehaviour mb = b as MonoBehaviour;
                    if ((object)mb != null)
                    {
                        mb.StopAllCoroutines();
                    }
                    if (b.awoken)
                    {
                        Send(b, "OnDestroy");
                    }
                    s_Behaviours.Remove(b);
                }
                component.destroyed = true;
                component.gameObject.components.Remove(component);
            }
            else
            {
                obj.destroyed = true;
            }
        }

        private static void MarkDying(GameObject go)
        {
            go.dying = true;
            foreach (Transform child in go.transform.children)
            {
                MarkDying(child.gameObject);
            }
        }

        private static void SendOnDestroy(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                Behaviour b = c as Behaviour;
                if ((object)b != null && b.awoken && !b.destroyed)
                {
                    Send(b, "OnDestroy");
                }
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                SendOnDestroy(child.gameObject);
            }
        }

        private static void MarkDestroyed(GameObject go)
        {
            go.destroyed = true;
            s_Live.Remove(go);
            foreach (Component c in go.components)
            {
                c.destroyed = true;
                Behaviour b = c as Behaviour;
                if ((object)b != null)
                {
                    s_Behaviours.Remove(b);
                }
            }
            foreach (Transform child in go.transform.children)
            {
                MarkDestroyed(child.gameObject);
            }
        }

        internal static void RequestScene(string name)
        {
            s_PendingScene = name;
        }

        private static void DoLoadScene(string name, bool rethrow)
        {
            ProcessDestroys();
            foreach (GameObject go in s_Live.ToArray())
            {
                if (!go.destroyed && (object)go.transform.parent == null && !go.dontDestroyOnLoad)
                {
                    DestroyNow(go);
                }
            }
            ProcessDestroys();
            Time.ResetLevel();
            SceneManager.activeSceneName = name;
            if (SceneBuilder == null)
            {
                return;
            }
            try
            {
                SceneBuilder(name);
                SceneManager.OnSceneLoaded();
            }
            catch (Exception e)
            {
                if (rethrow)
                {
                    throw;
                }
                Report(e, "Engine.SceneBuilder(" + name + ")");
            }
        }

        // ---- console ----

        internal static void Report(Exception e, string where)
        {
            Console.Error.WriteLine("Exception in " + where + ": " + e.GetType().Name + ": "
                + e.Message.Replace('\r', ' ').Replace('\n', ' '));
        }

        // An engine error message, printed to stderr like Unity's console.
        internal static void Warn(string message)
        {
            Console.Error.WriteLine(message);
        }
    }
}
