// Stand-in for Unity's small UnityEngine types: ScriptableObject, the assets (Sprite, AudioClip, Material,
// TextAsset), Debug, Application, NetworkReachability, Screen, Input (fed by the host), KeyCode, Handheld and
// the attributes SerializeField, HideInInspector, Header and CreateAssetMenu.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    // Assets hold data only: they get no messages.
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            return (T)CreateInstance(typeof(T));
        }

        public static ScriptableObject CreateInstance(Type type)
        {
            return (ScriptableObject)Activator.CreateInstance(type, true);
        }
    }

    // A name only: the art is blank.
    public sealed class Sprite : Object
    {
    }

    // A name only: nothing is played.
    public sealed class AudioClip : Object
    {
    }

    public class Material : Object
    {
        public Color color { get; set; } = Color.white;
    }

    public class TextAsset : Object
    {
        private readonly string m_Text;

        public TextAsset(string text)
        {
            m_Text = text ?? "";
        }

        public string text
        {
            get { return m_Text; }
        }

        public override string ToString()
        {
            return m_Text;
        }
    }

    // Prints to stderr only when the environment variable GAME_LOG is set.
    public static class Debug
    {
        public static void Log(object message)
        {
            Write("", message);
        }

        public static void LogError(object message)
        {
            Write("Error: ", message);
        }

        private static void Write(string prefix, object message)
        {
            if (!string.IsNullOrEmpty(Environment.GetEnvironmentVariable("GAME_LOG")))
            {
                Console.Error.WriteLine(prefix + (message == null ? "Null" : message.ToString()));
            }
        }
    }

    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaLocalAreaNetwork
    }

    public static class Application
    {
        // The environment variable GAME_DATA_DIR, else <temp>/basketball-data; created when missing.
        public static string persistentDataPath
        {
            get
            {
                string dir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
                if (string.IsNullOrEmpty(dir))
                {
                    dir = Path.Combine(Path.GetTempPath(), "basketball-data");
                }
                Directory.CreateDirectory(dir);
                return dir;
            }
        }

        public static NetworkReachability internetReachability
        {
            get { return Engine.InternetReachability; }
        }

        // Sets Engine.QuitRequested; the host ends the run.
        public static void Quit()
        {
            Engine.QuitRequested = true;
        }
    }

    public static class Screen
    {
        public static int width
        {
            // This stub always returns 1080, whatever the window or device, while Unity returns
            // the current screen width in pixels.
            get { return 1080; }
        }
    }

    public enum KeyCode
    {
        Escape = 27
    }

    // Answers what the host fed before the frame: a fed press is down during the next frame only.
    public static class Input
    {
        private static readonly object s_Lock = new object();
        private static readonly HashSet<int> s_FedButtons = new HashSet<int>();
        private static readonly HashSet<KeyCode> s_FedKeys = new HashSet<KeyCode>();
        private static readonly HashSet<int> s_Buttons = new HashSet<int>();
        private static readonly HashSet<KeyCode> s_Keys = new HashSet<KeyCode>();

        public static bool GetMouseButtonDown(int button)
        {
            return s_Buttons.Contains(button);
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return s_Keys.Contains(key);
        }

        public static void FeedMouseDown(int button)
        {
            lock (s_Lock)
            {
                s_FedButtons.Add(button);
            }
        }

        public static void FeedKeyDown(KeyCode key)
        {
            lock (s_Lock)
            {
                s_FedKeys.Add(key);
            }
        }

        internal static void BeginFrame()
        {
            lock (s_Lock)
            {
                s_Buttons.Clear();
                s_Keys.Clear();
                s_Buttons.UnionWith(s_FedButtons);
                s_Keys.UnionWith(s_FedKeys);
                s_FedButtons.Clear();
                s_FedKeys.Clear();
            }
        }

        internal static void EndFrame()
        {
            s_Buttons.Clear();
            s_Keys.Clear();
        }

        internal static void Reset()
        {
            lock (s_Lock)
            {
                s_FedButtons.Clear();
                s_FedKeys.Clear();
            }
            EndFrame();
        }
    }

    public static class Handheld
    {
        /// <summary>
        /// The body is empty, so nothing happens in this stub, while Unity makes the handheld
        /// device vibrate.
        /// </summary>
        public static void Vibrate()
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : Attribute
    {
        /// <summary>
        /// The header argument is dropped here, while Unity keeps it in the attribute's header
        /// field.
        /// </summary>
        public HeaderAttribute(string header)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CreateAssetMenuAttribute : Attribute
    {
        public string menuName { get; set; }
    }
}
