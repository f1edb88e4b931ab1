// Stand-in for Unity's built-in components Renderer, Animator, AudioSource, Canvas, CanvasGroup and Camera:
// they hold their values; nothing is drawn or heard. An Animator fires the animation events its prefab
// declares (see AnimatorEvent) instead of playing clips.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    // Runs an action on the main thread (at a frame start) once this much unscaled time has passed.
    internal static class UnscaledTimer
    {
        internal static void Schedule(float delaySeconds, Action action)
        {
            float due = Time.unscaledTime + delaySeconds;
            Action poll = null;
            poll = () =>
            {
                if (Time.unscaledTime >= due - 1e-5f)
                {
                    action();
                }
                else
                {
                    Engine.Post(poll);
                }
            };
            Engine.Post(poll);
        }
    }

    public class Renderer : Component
    {
        private Material m_Material;

        public int sortingOrder { get; set; }

        // The renderer's own material, made on first use.
        public Material material
        {
            get
            {
                if (m_Material is null)
                {
                    m_Material = new Material();
                }
                return m_Material;
            }
            set { m_Material = value; }
        }
    }

    // An animation event of an Animator: `time` seconds after the state named `state` is entered (a trigger,
    // bool set to true or integer set under that name; "" = the state entered when the Animator is enabled),
    // the engine calls gameObject.SendMessage(method).
    [Serializable]
    public class AnimatorEvent
    {
        public string state = "";
        public float time;
        public string method;
    }

    public enum AnimatorUpdateMode
    {
        Normal,
        UnscaledTime
    }

    public sealed class Animator : Behaviour
    {
        public AnimatorEvent[] events;

        // UnscaledTime: the events' times are real time, so they fire while Time.timeScale is 0.
        public AnimatorUpdateMode updateMode { get; set; }

        private readonly HashSet<string> m_TrueBools = new HashSet<string>();
        [NonSerialized] private int m_Generation;

        // Fires the events of `name` when the bool turns true.
        public void SetBool(string name, bool value)
        {
            if (!value)
            {
                m_TrueBools.Remove(name);
            }
            else if (m_TrueBools.Add(name))
            {
                Enter(name);
            }
        }

        public void SetInteger(string name, int value)
        {
            Enter(name);
        }

        public void SetTrigger(string name)
        {
            Enter(name);
        }

        private void OnEnable()
        {
            Enter("");
        }

        // As in Unity, a disabled Animator forgets its parameters; its pending events are dropped.
        private void OnDisable()
        {
            m_TrueBools.Clear();
            m_Generation++;
        }

        private bool IsRunning()
        {
            return this && enabled && gameObject.activeInHierarchy;
        }

        private void Enter(string state)
        {
            if (events == null || !IsRunning())
            {
                return;
            }
            int generation = m_Generation;
            foreach (AnimatorEvent e in events)
            {
                if (e == null || (e.state ?? "") != state || string.IsNullOrEmpty(e.method))
                {
                    continue;
                }
                string method = e.method;
                Action fire = () =>
                {
                    if (generation == m_Generation && IsRunning())
                    {
                        gameObject.SendMessage(method);
                    }
                };
                if (updateMode == AnimatorUpdateMode.UnscaledTime)
                {
                    UnscaledTimer.Schedule(e.time, fire);
                }
                else
                {
                    Engine.Schedule(e.time, fire);
                }
            }
        }
    }

    // No sound: Play marks the source playing until Pause or Stop.
    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }

        public bool loop { get; set; }

        public float volume { get; set; } = 1f;

        public float pitch { get; set; } = 1f;

        [field: NonSerialized]
        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = true;
        }

        public void Pause()
        {
            isPlaying = false;
        }

        public void Stop()
        {
            isPlaying = false;
        }
    }

    public sealed class Canvas : Behaviour
    {
        public bool overrideSorting { get; set; }

        public int sortingOrder { get; set; }
    }

    public sealed class CanvasGroup : Behaviour
    {
        public bool blocksRaycasts { get; set; } = true;
    }

    // Screen and world points map one to one, scaled: world = screen / 100.
    public sealed class Camera : Behaviour
    {
        // The first enabled Camera on an active object of the live scene tagged "MainCamera".
        public static Camera main
        {
            get
            {
                foreach (GameObject go in Engine.LiveObjects())
                {
                    if (!go || !go.activeInHierarchy || go.tag != "MainCamera")
                    {
                        continue;
                    }
                    Camera camera = go.GetComponent<Camera>();
                    if (camera && camera.enabled)
                    {
                        return camera;
                    }
                }
                return null;
            }
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return new Vector3(position.x / 100f, position.y / 100f, position.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            return new Vector3(position.x * 100f, position.y * 100f, position.z);
        }
    }
}
