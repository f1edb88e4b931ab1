// Stand-in for DOTween's DG.Tweening core (Tween, Tweener, Sequence, DOTween, the settings, control and
// shortcut extensions): tweens run on the engine loop, driven by a hidden "[DOTween]" object. Values move
// linearly (Ease is accepted and ignored); delay, loops (Restart/Yoyo, -1 = infinite), relative ends, ids,
// Kill, auto-kill and OnComplete behave as in DOTween. A tween reads its start value when it first runs
// (after its delay); a tween whose target object is destroyed is killed.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    /// <summary>
    /// Only InOutSine exists in this stub, unlike DOTween's Ease, which also offers Linear, OutQuad
    /// (its default) and many other curves.
    /// </summary>
    public enum Ease
    {
        InOutSine
    }

    /// <summary>
    /// Incremental is missing from this stub, unlike DOTween's LoopType, where each Incremental
    /// loop goes on from where the previous one ended.
    /// </summary>
    public enum LoopType
    {
        Restart,
        Yoyo
    }

    /// <summary>
    /// Only Normal exists in this stub, unlike DOTween's UpdateType, which also has Late, Fixed and
    /// Manual. SetUpdate below ignores the type, so every tween moves in the driver's Update.
    /// </summary>
    public enum UpdateType
    {
        Normal
    }

    public abstract class Tween
    {
        internal object id;
        internal object target;
        internal float delay;
        internal float duration;
        internal int loops = 1;
        internal LoopType loopType = LoopType.Restart;
        internal bool isRelative;
        internal bool autoKill = true;
        internal bool isIndependentUpdate;
        internal TweenCallback onComplete;
        internal Sequence sequenceParent;
        internal bool isActive = true;
        internal bool isPlaying = true;
        internal bool startupDone;
        internal bool isComplete;
        internal float elapsedDelay;
        // Time run after the delay, over all loops.
        internal float position;

        internal float FullDuration
        {
            get { return loops < 0 ? float.PositiveInfinity : duration * loops; }
        }

        internal bool TargetGone()
        {
            UnityEngine.Object unityTarget = target as UnityEngine.Object;
            return unityTarget is not null && !unityTarget;
        }

        // Reads the start values.
        internal abstract void Startup();

        // Shows the state at loopTime (0..duration) of one loop; true when a target is gone.
        internal abstract bool ApplyAt(float loopTime);

        // Puts the values back to the start, once the tween has started.
        internal abstract void ApplyRewind();

        // Moves to time t (after the delay); true when the tween must be killed (target gone).
        internal bool Goto(float t)
        {
            if (TargetGone())
            {
                return true;
            }
            if (!startupDone)
            {
                startupDone = true;
                Startup();
            }
            bool reachedEnd = duration <= 0f || (loops >= 0 && t >= FullDuration);
            if (t < 0f)
            {
                t = 0f;
            }
            float loopTime;
            int loop;
            if (reachedEnd)
            {
                t = duration <= 0f ? 0f : FullDuration;
                loop = Math.Max(loops - 1, 0);
                loopTime = duration;
            }
            else
            {
                loop = (int)(t / duration);
                loopTime = t - loop * duration;
            }
            position = t;
            if (loopType == LoopType.Yoyo && loop % 2 == 1)
            {
                loopTime = duration - loopTime;
            }
            if (ApplyAt(loopTime))
            {
                return true;
            }
            if (!reachedEnd)
            {
                isComplete = false;
            }
            else if (!isComplete)
            {
                isComplete = true;
                Call(onComplete, "OnComplete");
            }
            return false;
        }

        // As DOTween's safe mode: a callback that throws is reported and the tweens go on.
        internal static void Call(TweenCallback callback, string where)
        {
            if (callback == null)
            {
                return;
            }
            try
            {
                callback();
            }
            catch (Exception e)
            {
                Engine.Report(e, "DOTween " + where + " callback");
            }
        }

        internal void Rewind()
        {
            if (startupDone && !TargetGone())
            {
                ApplyRewind();
            }
            position = 0f;
            isComplete = false;
        }
    }

    public abstract class Tweener : Tween
    {
    }

    // A tween of one value read and written through a getter and a setter.
    internal sealed class ValueTweener<T> : Tweener
    {
        private readonly DOGetter<T> m_Getter;
        private readonly DOSetter<T> m_Setter;
        private readonly T m_EndValue;
        private readonly Func<T, T, float, T> m_Lerp;
        private readonly Func<T, T, T> m_Add;
        private T m_From;
        private T m_To;

        internal ValueTweener(DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration,
            Func<T, T, float, T> lerp, Func<T, T, T> add)
        {
            m_Getter = getter;
            m_Setter = setter;
            m_EndValue = endValue;
            m_Lerp = lerp;
            m_Add = add;
            this.duration = duration;
        }

        internal override void Startup()
        {
            m_From = m_Getter();
            m_To = isRelative ? m_Add(m_From, m_EndValue) : m_EndValue;
        }

        internal override bool ApplyAt(float loopTime)
        {
            float f = duration > 0f ? Math.Clamp(loopTime / duration, 0f, 1f) : 1f;
            m_Setter(m_Lerp(m_From, m_To, f));
            return false;
        }

        internal override void ApplyRewind()
        {
            m_Setter(m_From);
        }
    }

    // A shake of a transform's local position around where it was; it ends where it started.
    internal sealed class ShakeTweener : Tweener
    {
        private static readonly System.Random s_Random = new System.Random(1);
        private readonly Transform m_Transform;
        private readonly Vector3 m_Strength;
        private Vector3 m_Start;

        internal ShakeTweener(Transform transform, float duration, Vector3 strength)
        {
            m_Transform = transform;
            m_Strength = strength;
            this.duration = duration;
            target = transform;
        }

        internal override void Startup()
        {
            m_Start = m_Transform.localPosition;
        }

        internal override bool ApplyAt(float loopTime)
        {
            float left = duration > 0f ? 1f - Math.Clamp(loopTime / duration, 0f, 1f) : 0f;
            m_Transform.localPosition = new Vector3(
                m_Start.x + m_Strength.x * left * Next(),
                m_Start.y + m_Strength.y * left * Next(),
                m_Start.z + m_Strength.z * left * Next());
            return false;
        }

        internal override void ApplyRewind()
        {
            m_Transform.localPosition = m_Start;
        }

        private static float Next()
        {
            return (float)(s_Random.NextDouble() * 2.0 - 1.0);
        }
    }

    public sealed class Sequence : Tween
    {
        private sealed class Item
        {
            public float position;
            public Tween tween;
            public TweenCallback callback;
        }

        private readonly List<Item> m_Items = new List<Item>();
        private float m_LastInsertTime;
        private float m_LastTime = -1f;

        internal void Insert(float atPosition, Tween t)
        {
            if (t == null || !t.isActive || t.sequenceParent != null || t == this)
            {
                return;
            }
            atPosition += t.delay;
            m_LastInsertTime = atPosition;
            t.sequenceParent = this;
            t.autoKill = false;
            t.delay = 0f;
            t.elapsedDelay = 0f;
            if (t.loops < 0)
            {
                t.loops = 1;
            }
            m_Items.Add(new Item { position = atPosition, tween = t });
            duration = Math.Max(duration, atPosition + t.FullDuration);
        }

        internal void InsertCallback(float atPosition, TweenCallback callback)
        {
            m_LastInsertTime = atPosition;
            m_Items.Add(new Item { position = atPosition, callback = callback });
            duration = Math.Max(duration, atPosition);
        }

        internal float LastInsertTime
        {
            get { return m_LastInsertTime; }
        }

        internal override void Startup()
        {
        }

        internal override bool ApplyAt(float loopTime)
        {
            if (loopTime >= m_LastTime)
            {
                for (int i = 0; i < m_Items.Count; i++)
                {
                    Item item = m_Items[i];
                    if (item.callback != null)
                    {
                        if (item.position <= loopTime && item.position > m_LastTime)
                        {
                            Call(item.callback, "AppendCallback");
                            if (!isActive)
                            {
                                return false;
                            }
                        }
                        continue;
                    }
                    if (loopTime < item.position && !item.tween.startupDone)
                    {
                        continue;
                    }
                    if (MoveNested(item, loopTime))
                    {
                        return true;
                    }
                }
            }
            else
            {
                for (int i = m_Items.Count - 1; i >= 0; i--)
                {
                    Item item = m_Items[i];
                    if (item.tween == null || !item.tween.startupDone)
                    {
                        continue;
                    }
                    if (MoveNested(item, loopTime))
                    {
                        return true;
                    }
                }
            }
            m_LastTime = loopTime;
            return false;
        }

        private static bool MoveNested(Item item, float loopTime)
        {
            Tween t = item.tween;
            float local = Math.Clamp(loopTime - item.position, 0f, t.FullDuration);
            if (t.startupDone && local == t.position && (t.isComplete || local < t.FullDuration))
            {
                return false;
            }
            return t.Goto(local);
        }

        internal override void ApplyRewind()
        {
            for (int i = m_Items.Count - 1; i >= 0; i--)
            {
                if (m_Items[i].tween != null)
                {
                    m_Items[i].tween.Rewind();
                }
            }
            m_LastTime = -1f;
        }

        internal void KillNested()
        {
            foreach (Item item in m_Items)
            {
                if (item.tween != null)
                {
                    item.tween.isActive = false;
                    Sequence nested = item.tween as Sequence;
                    if (nested != null)
                    {
                        nested.KillNested();
                    }
                }
            }
        }
    }

    public static class DOTween
    {
        private static readonly List<Tween> s_Tweens = new List<Tween>();
        private static GameObject s_Host;

        public static Sequence Sequence()
        {
            Sequence s = new Sequence();
            Add(s);
            return s;
        }

        public static Tweener To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
        {
            return Add(new ValueTweener<Vector3>(getter, setter, endValue, duration, LerpVector3, AddVector3));
        }

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return Add(new ValueTweener<float>(getter, setter, endValue, duration, LerpFloat, AddFloat));
        }

        // Kills every running tween with this id or this target; returns how many.
        public static int Kill(object targetOrId, bool complete = false)
        {
            if (targetOrId == null)
            {
                return 0;
            }
            int count = 0;
            foreach (Tween t in s_Tweens.ToArray())
            {
                if (t.isActive && t.sequenceParent == null
                    && (Equals(t.id, targetOrId) || ReferenceEquals(t.target, targetOrId)))
                {
                    KillTween(t, complete);
                    count++;
                }
            }
            return count;
        }

        internal static T Add<T>(T t) where T : Tween
        {
            if (s_Host is null || !s_Host)
            {
                // A new engine session (or the first use): tweens of an earlier one are dropped.
                s_Tweens.Clear();
                s_Host = new GameObject("[DOTween]");
                s_Host.AddComponent<DOTweenComponent>();
                UnityEngine.Object.DontDestroyOnLoad(s_Host);
            }
            s_Tweens.Add(t);
            return t;
        }

        internal static void KillTween(Tween t, bool complete)
        {
            if (!t.isActive)
            {
                return;
            }
            if (complete && !t.isComplete && t.loops >= 0)
            {
                t.elapsedDelay = t.delay;
                t.Goto(t.FullDuration);
            }
            t.isActive = false;
            Sequence s = t as Sequence;
            if (s != null)
            {
                s.KillNested();
            }
        }

        internal static void Update()
        {
            foreach (Tween t in s_Tweens.ToArray())
            {
                if (!t.isActive || t.sequenceParent != null || !t.isPlaying || t.isComplete)
                {
                    continue;
                }
                try
                {
                    Advance(t);
                }
                catch (Exception e)
                {
                    // As DOTween's safe mode: a tween that fails is reported and killed.
                    Engine.Report(e, "DOTween tween");
                    KillTween(t, false);
                }
            }
            s_Tweens.RemoveAll(t => !t.isActive || t.sequenceParent != null);
        }

        private static void Advance(Tween t)
        {
            if (t.TargetGone())
            {
                KillTween(t, false);
                return;
            }
            float dt = t.isIndependentUpdate ? Time.unscaledDeltaTime : Time.deltaTime;
            if (t.elapsedDelay < t.delay)
            {
                t.elapsedDelay += dt;
                if (t.elapsedDelay < t.delay)
                {
                    return;
                }
                dt = t.elapsedDelay - t.delay;
                t.elapsedDelay = t.delay;
            }
            if (t.Goto(t.position + dt))
            {
                KillTween(t, false);
                return;
            }
            if (t.isComplete)
            {
                t.isPlaying = false;
                if (t.autoKill)
                {
                    KillTween(t, false);
                }
            }
        }

        internal static float LerpFloat(float a, float b, float f)
        {
            return a + (b - a) * f;
        }

        internal static float AddFloat(float a, float b)
        {
            return a + b;
        }

        internal static Vector3 LerpVector3(Vector3 a, Vector3 b, float f)
        {
            return new Vector3(a.x + (b.x - a.x) * f, a.y + (b.y - a.y) * f, a.z + (b.z - a.z) * f);
        }

        internal static Vector3 AddVector3(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        }

        internal static Color LerpColor(Color a, Color b, float f)
        {
            return new Color(a.r + (b.r - a.r) * f, a.g + (b.g - a.g) * f, a.b + (b.b - a.b) * f, a.a + (b.a - a.a) * f);
        }

        internal static Color AddColor(Color a, Color b)
        {
            return new Color(a.r + b.r, a.g + b.g, a.b + b.b, a.a + b.a);
        }
    }

    // The hidden driver on the "[DOTween]" object: moves every tween once a frame.
    internal sealed class DOTweenComponent : MonoBehaviour
    {
        private void Update()
        {
            DOTween.Update();
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            t.delay = delay;
            return t;
        }

        public static T SetRelative<T>(this T t, bool isRelative = true) where T : Tween
        {
            t.isRelative = isRelative;
            return t;
        }

        public static T SetId<T>(this T t, object id) where T : Tween
        {
            t.id = id;
            return t;
        }

        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            return t;
        }

        public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion = true) where T : Tween
        {
            t.autoKill = autoKillOnCompletion;
            return t;
        }

        public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween
        {
            t.loops = loops < -1 ? -1 : (loops == 0 ? 1 : loops);
            t.loopType = loopType;
            return t;
        }

        public static T SetUpdate<T>(this T t, UpdateType updateType, bool isIndependentUpdate = false) where T : Tween
        {
            t.isIndependentUpdate = isIndependentUpdate;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }

        // Adds the tween at the end of the sequence (after its own delay).
        public static Sequence Append(this Sequence s, Tween t)
        {
            s.Insert(s.duration, t);
            return s;
        }

        // Adds the tween at the start of the last one appended or joined.
        public static Sequence Join(this Sequence s, Tween t)
        {
            s.Insert(s.LastInsertTime, t);
            return s;
        }

        public static Sequence AppendCallback(this Sequence s, TweenCallback callback)
        {
            s.InsertCallback(s.duration, callback);
            return s;
        }
    }

    public static class TweenExtensions
    {
        public static T Pause<T>(this T t) where T : Tween
        {
            t.isPlaying = false;
            return t;
        }

        // Puts the tween back to its start values and plays it again (not for a killed tween).
        public static void Restart(this Tween t, bool includeDelay = true, float changeDelayTo = -1f)
        {
            if (!t.isActive || t.sequenceParent != null)
            {
                return;
            }
            if (changeDelayTo >= 0f)
            {
                t.delay = changeDelayTo;
            }
            t.Rewind();
            t.elapsedDelay = includeDelay ? 0f : t.delay;
            t.isPlaying = true;
        }
    }

    public static class ShortcutExtensions
    {
        /// <summary>
        /// snapping is ignored in this stub, unlike DOTween, where true rounds every value written
        /// to whole numbers. DOLocalMoveX and DOLocalMoveY ignore it the same way.
        /// </summary>
        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            Tweener t = DOTween.To(() => target.localPosition, x => target.localPosition = x, endValue, duration);
            t.target = target;
            return t;
        }

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false)
        {
            Tweener t = DOTween.To(() => target.localPosition.x, x =>
            {
                Vector3 p = target.localPosition;
                target.localPosition = new Vector3(x, p.y, p.z);
            }, endValue, duration);
            t.target = target;
            return t;
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            Tweener t = DOTween.To(() => target.localPosition.y, y =>
            {
                Vector3 p = target.localPosition;
                target.localPosition = new Vector3(p.x, y, p.z);
            }, endValue, duration);
            t.target = target;
            return t;
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            Tweener t = DOTween.To(() => target.localScale, x => target.localScale = x, endValue, duration);
            t.target = target;
            return t;
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        /// <summary>
        /// vibrato, randomness and snapping are ignored in this stub. Each frame draws fresh
        /// offsets within strength that shrink linearly to zero. In DOTween, by contrast, vibrato
        /// sets how much the shake vibrates and randomness how far each shake's direction may vary.
        /// </summary>
        public static Tweener DOShakePosition(this Transform target, float duration, Vector3 strength, int vibrato = 10,
            float randomness = 90, bool snapping = false)
        {
            return DOTween.Add(new ShakeTweener(target, duration, strength));
        }
    }
}

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();

    public delegate void DOSetter<in T>(T pNewValue);
}

namespace DG.Tweening.Core.Easing
{
    internal static class EasingPlaceholder
    {
    }
}

namespace DG.Tweening.Core.Enums
{
    internal static class EnumsPlaceholder
    {
    }
}

namespace DG.Tweening.Plugins
{
    internal static class PluginsPlaceholder
    {
    }
}
