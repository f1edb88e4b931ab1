using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The host's part: composes the scene, runs the engine's frames, feeds the typed input and tells
/// what the screen shows.
/// </summary>
public class Host
{
    private static readonly string[] WindowRoots = { "NormalRoot", "PoupRoot", "ThreeDRoot" };

    private List<string> lastScreen = new List<string>();

    public void Start()
    {
        Engine.SceneBuilder = ComposeScene;
        Engine.LoadScene("Main");
        Engine.Run(1f);
    }

    /// <summary>The one scene of the game, whatever its name.</summary>
    public static void ComposeScene(string sceneName)
    {
        GameObject uiRoot = new GameObject("UIRoot");
        uiRoot.AddComponent<Canvas>();
        uiRoot.AddComponent<CanvasGroup>();
        foreach (string name in WindowRoots)
        {
            new GameObject(name).transform.SetParent(uiRoot.transform);
        }

        GameObject camera = new GameObject("Main Camera");
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();

        if (GameObject.Find("Platform_oc") == null)
        {
            new GameObject("Platform_oc").AddComponent<PlatfromHelper>();
        }
        new GameObject("ExitGame").AddComponent<ExitGame>();
        // GameController lives for the app, as Platform_oc does: composed on the first load only.
        if (GameObject.Find("GameController") != null)
        {
            return;
        }

        GameObject controllerObject = new GameObject("GameController");
        controllerObject.SetActive(false);
        GameController controller = controllerObject.AddComponent<GameController>();
        controller.playerGoalSetting = Resources.Load<GoalSetting>("Configs/PlayerGoalSetting");
        controller.aiGoalSetting = Resources.Load<GoalSetting>("Configs/AIGoalSetting");
        SetField(controller, "environmentConfig", Resources.Load<EnvironmentConfig>("Configs/EnvironmentConfig"));
        SetField(controller, "audioSource", controllerObject.AddComponent<AudioSource>());
        SetField(controller, "playerAudio", controllerObject.AddComponent<AudioSource>());
        SetField(controller, "aiAudio", controllerObject.AddComponent<AudioSource>());
        controllerObject.SetActive(true);
    }

    // What the inspector does for a serialized private field.
    private static void SetField(object target, string field, object value)
    {
        target.GetType().GetField(field, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(target, value);
    }

    /// <summary>
    /// Runs one typed command and returns what it prints: the screen lines that changed, the whole
    /// screen for "show", null for "quit".
    /// </summary>
    public string Execute(string line)
    {
        string[] words = line.Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
        {
            return "";
        }
        string argument = words.Length > 1 ? words[1].Trim() : "";
        switch (words[0])
        {
            case "quit":
                // Unity writes the player's preferences when the application quits.
                PlayerPrefs.Save();
                return null;
            case "show":
                lastScreen = ScreenBlocks();
                return string.Concat(lastScreen);
            case "tap":
                Input.FeedMouseDown(0);
                Engine.Step();
                break;
            case "click":
                // A window opened last frame starts before it takes a touch, as in Unity.
                Engine.Step();
                GameObject target = FindActive(argument);
                if (target == null)
                {
                    return "no active object named " + argument + "\n";
                }
                Engine.Click(target);
                Engine.Step();
                break;
            case "key":
                if (argument != "escape")
                {
                    return "unknown key " + argument + "\n";
                }
                Input.FeedKeyDown(KeyCode.Escape);
                Engine.Step();
                break;
            case "wait":
                Engine.Run(float.Parse(argument, CultureInfo.InvariantCulture));
                break;
            case "shot":
                string shot = Shoot(argument);
                if (shot != null)
                {
                    return shot + "\n";
                }
                break;
            case "net":
                Engine.InternetReachability = argument == "off" ? NetworkReachability.NotReachable : NetworkReachability.ReachableViaLocalAreaNetwork;
                Engine.Step();
                break;
            default:
                return "unknown command " + words[0] + "\n";
        }
        if (Engine.QuitRequested)
        {
            return Changes() + "the game quit\n";
        }
        return Changes();
    }

    /// <summary>
    /// What the physics engine reports for the player's ball: through the ring and then the net,
    /// touching the nearest active star, or falling below the ring.
    /// </summary>
    private string Shoot(string kind)
    {
        // Physics runs after the objects made last frame have started.
        Engine.Step();
        GameObject ball = GameObject.FindGameObjectWithTag("player_ball");
        if (ball == null)
        {
            return "no ball in play";
        }
        if (kind == "star")
        {
            StarCollision star = NearestStar(ball.transform.position);
            if (star == null)
            {
                return "no star in play";
            }
            star.gameObject.SendMessage("OnTriggerEnter2D", ball.GetComponent<Collider2D>());
            Engine.Step();
            return null;
        }
        Rigidbody2D body = ball.GetComponent<Rigidbody2D>();
        body.velocity = new Vector2(0, -5);
        if (kind == "in")
        {
            foreach (string trigger in new[] { "triggerRing", "triggerNet" })
            {
                GameObject collider = FindActive(trigger);
                ball.SendMessage("OnTriggerEnter2D", collider.GetComponent<Collider2D>());
            }
        }
        else
        {
            Vector3 ring = GameObject.FindGameObjectWithTag("ring").transform.position;
            ball.transform.position = new Vector3(ball.transform.position.x, ring.y - 3, 0);
            body.velocity = new Vector2(0, -1);
        }
        Engine.Step();
        return null;
    }

    /// <summary>The active star nearest to that point; null when none shows.</summary>
    private static StarCollision NearestStar(Vector3 from)
    {
        StarCollision nearest = null;
        float best = float.MaxValue;
        foreach (GameObject root in SceneRoots())
        {
            foreach (StarCollision star in root.GetComponentsInChildren<StarCollision>())
            {
                Vector3 d = star.transform.position - from;
                float distance = d.x * d.x + d.y * d.y;
                if (distance < best)
                {
                    best = distance;
                    nearest = star;
                }
            }
        }
        return nearest;
    }

    /// <summary>
    /// The topmost active object of that name; "Parent/Name" picks the one under that parent.
    /// </summary>
    private static GameObject FindActive(string name)
    {
        string[] path = name.Split('/');
        GameObject found = null;
        foreach (GameObject root in SceneRoots())
        {
            foreach (Transform child in root.GetComponentsInChildren<Transform>())
            {
                if (child.gameObject.activeInHierarchy && EndsWith(child, path))
                {
                    found = child.gameObject;
                }
            }
        }
        return found;
    }

    private static bool EndsWith(Transform child, string[] path)
    {
        for (int i = path.Length - 1; i >= 0; i--, child = child.parent)
        {
            if (child == null || child.name != path[i])
            {
                return false;
            }
        }
        return true;
    }

    private static IEnumerable<GameObject> SceneRoots()
    {
        foreach (string name in new[] { "UIRoot", "GameController" })
        {
            GameObject root = GameObject.Find(name);
            if (root != null)
            {
                yield return root;
            }
        }
    }

    /// <summary>Each open window with the texts it shows, one block a window.</summary>
    public static List<string> ScreenBlocks()
    {
        List<string> blocks = new List<string>();
        foreach (string rootName in WindowRoots)
        {
            GameObject root = GameObject.Find(rootName);
            if (root == null)
            {
                continue;
            }
            foreach (Transform window in root.transform)
            {
                if (!window.gameObject.activeInHierarchy)
                {
                    continue;
                }
                StringBuilder block = new StringBuilder("[" + window.name + "]\n");
                foreach (Text text in window.gameObject.GetComponentsInChildren<Text>())
                {
                    if (!string.IsNullOrEmpty(text.text))
                    {
                        block.Append("  ").Append(text.name).Append(": ").Append(text.text.Replace("\n", " ")).Append('\n');
                    }
                }
                blocks.Add(block.ToString());
            }
        }
        return blocks;
    }

    /// <summary>The windows that opened or changed since the last print, and those that closed.</summary>
    private string Changes()
    {
        List<string> screen = ScreenBlocks();
        StringBuilder output = new StringBuilder();
        foreach (string block in lastScreen)
        {
            string title = block.Substring(0, block.IndexOf('\n'));
            if (!screen.Exists(b => b.StartsWith(title + "\n")))
            {
                output.Append("closed ").Append(title).Append('\n');
            }
        }
        foreach (string block in screen)
        {
            if (!lastScreen.Contains(block))
            {
                output.Append(block);
            }
        }
        lastScreen = screen;
        return output.ToString();
    }
}
