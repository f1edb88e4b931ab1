// Stand-in for Unity's UnityEngine.MonoBehaviour and its coroutines (Coroutine, WaitForSeconds,
// WaitForSecondsRealtime, WaitForEndOfFrame, AsyncOperation) and Invoke. The engine loop (Engine.Step) runs
// them; a coroutine stops when its object is deactivated or destroyed.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal readonly List<Coroutine> routines = new List<Coroutine>();

        // Runs the routine at once up to its first yield; null when the object is not active.
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null)
            {
                Engine.Warn("StartCoroutine: routine is null");
                return null;
            }
            if (!Engine.IsRunning(gameObject))
            {
                Engine.Warn("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine(this, routine);
            routines.Add(c);
            Engine.StartRoutine(c);
            return c;
        }

        public void StopCoroutine(IEnumerator routine)
        {
            foreach (Coroutine c in routines.ToArray())
            {
                if (c.stack.Count > 0 && ReferenceEquals(c.stack[0], routine))
                {
                    Engine.StopRoutine(c);
                }
            }
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null && routine.owner == this)
            {
                Engine.StopRoutine(routine);
            }
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine c in routines.ToArray())
            {
                Engine.StopRoutine(c);
            }
        }

        // Calls the method (public or private, no parameters) after `time` seconds of scaled time.
        public void Invoke(string methodName, float time)
        {
            Engine.AddInvoke(this, methodName, time);
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        // The running enumerator and the nested ones it yielded, innermost last.
        internal readonly List<IEnumerator> stack = new List<IEnumerator>();
        internal bool done;
        internal Engine.Wait wait;
        internal int resumeFrame;
        internal double resumeTime;
        internal Coroutine waitFor;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            stack.Add(routine);
        }
    }

    // Resumes when this much scaled time (Time.time) has passed, not before the next frame.
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    // Resumes when this much unscaled time has passed.
    public class WaitForSecondsRealtime
    {
        internal readonly float seconds;

        public WaitForSecondsRealtime(float time)
        {
            seconds = time;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    // Done at once: a coroutine yielding it resumes the next frame.
    public class AsyncOperation : YieldInstruction
    {
    }
}
