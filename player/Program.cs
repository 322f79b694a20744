// The host: plays the engine's part for the game. Builds the scenes, runs frames at a fixed step and
// reads typed commands, one a line, from standard input.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Program
{
    public static void Main()
    {
        // Scene builders are registered under the GameLevels names before the first load, which
        // asks for the splash scene by that same name.
        Scenes.Register();
        UnityHost.LoadFirstScene(GameLevels.SplashScreen.ToString());
        string line;
        // Ends on a quit request or at the end of input; QuitRequested is tested first, so nothing
        // more is read once a quit has been requested.
        while (!UnityHost.QuitRequested && (line = Console.ReadLine()) != null)
        {
            // Repeated spaces collapse, and a blank line yields no words and is skipped without
            // stepping a frame.
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length > 0)
            {
                Run(words);
            }
        }
        // Input ended with the game still running, so the user's leaving is played out.
        if (!UnityHost.QuitRequested)
        {
            Leave();
        }
    }

    /// <summary>
    /// The user leaves the app: it loses focus, then quits.
    /// </summary>
    static void Leave()
    {
        // Focus loss is sent first so the game handles it before the quit request.
        UnityHost.SendApplicationFocus(false);
        Application.Quit();
    }

    static void Run(string[] words)
    {
        // Input commands then step one frame, so their effects are processed before the next line;
        // clock and show step none.
        switch (words[0])
        {
            case "tap":
                UnityHost.Tap();
                UnityHost.Step();
                break;
            case "click":
                Click(words);
                UnityHost.Step();
                break;
            case "wait":
                // Seconds become whole frames by rounding seconds / FrameStep: with a FrameStep of
                // 0.02, "wait 1.5" gives 75 frames, and anything under half a step gives none.
                int frames = (int)Math.Round(float.Parse(words[1], CultureInfo.InvariantCulture) / UnityHost.FrameStep);
                for (int i = 0; i < frames && !UnityHost.QuitRequested; i++)
                {
                    UnityHost.Step();
                }
                break;
            case "key":
                // The key name is matched case-insensitively against KeyCode, so "escape" and
                // "Escape" are the same; only a key release is sent.
                UnityHost.KeyUp((KeyCode)Enum.Parse(typeof(KeyCode), words[1], true));
                UnityHost.Step();
                break;
            case "focus":
                // Any word other than "on" counts as losing focus.
                UnityHost.SendApplicationFocus(words[1] == "on");
                UnityHost.Step();
                break;
            case "clock":
                UnityHost.MoveClock(double.Parse(words[1], CultureInfo.InvariantCulture));
                break;
            case "show":
                Show();
                break;
            case "quit":
                Leave();
                break;
            default:
                Console.WriteLine("Unknown command: " + words[0]);
                break;
        }
    }

    static string Name(GameObject obj)
    {
        // Instantiated copies carry a "(Clone)" suffix; stripping it lets commands and output use
        // the prefab's name.
        return obj.name.Replace("(Clone)", string.Empty);
    }

    /// <summary>
    /// What a button on the named active object does: its pointer-down handlers, then the public
    /// method on one of its components or its children's.
    /// </summary>
    static void Click(string[] words)
    {
        // Among active objects with the name, the shallowest in its hierarchy wins; equal depths
        // keep SceneObjects order because OrderBy is stable.
        GameObject target = UnityHost.SceneObjects.Where(g => g.activeInHierarchy && Name(g) == words[1]).OrderBy(Depth).FirstOrDefault();
        if (target == null)
        {
            Console.WriteLine("No active object named " + words[1]);
            return;
        }
        foreach (IPointerDownHandler handler in target.GetComponents<IPointerDownHandler>())
        {
            handler.OnPointerDown(new PointerEventData());
        }
        // A click line reads: click, object, method, arguments, so arguments start at the fourth
        // word.
        string[] args = words.Skip(3).ToArray();
        // The target's scripts come before its descendants'; the first one with a public instance
        // method of that name and argument count gets the call, and no other.
        foreach (MonoBehaviour mb in target.GetComponentsInChildren<MonoBehaviour>())
        {
            MethodInfo method = mb.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)
                .FirstOrDefault(m => m.Name == words[2] && m.GetParameters().Length == args.Length);
            if (method != null)
            {
                try
                {
                    // Each word is converted to its parameter's type with the invariant culture,
                    // so "click Panel SetCount 3" passes the int 3 to a SetCount(int).
                    method.Invoke(mb, method.GetParameters().Select((p, i) => Convert.ChangeType(args[i], p.ParameterType, CultureInfo.InvariantCulture)).ToArray());
                }
                catch (TargetInvocationException e)
                {
                    // Reflection wraps what the method throws; logging the inner exception reports
                    // the game's own error.
                    Debug.LogException(e.InnerException);
                }
                catch (Exception e) when (e is InvalidCastException || e is FormatException)
                {
                    // A word that can't be converted to its parameter type is reported instead of
                    // calling.
                    Console.WriteLine("Can't pass " + string.Join(" ", args) + " to " + words[2]);
                }
                return;
            }
        }
        Console.WriteLine("No method " + words[2] + " on " + words[1]);
    }

    static int Depth(GameObject obj)
    {
        int depth = 0;
        for (Transform t = obj.transform.parent; t != null; t = t.parent)
        {
            depth++;
        }
        return depth;
    }

    /// <summary>
    /// Prints the active UI objects with their texts, then the gem balance and the score.
    /// </summary>
    static void Show()
    {
        // Only canvases tagged UI are shown; the canvas itself isn't printed, and its direct
        // children start at depth 0.
        foreach (GameObject canvas in GameObject.FindGameObjectsWithTag("UI").Where(g => g.GetComponent<Canvas>() != null))
        {
            foreach (Transform item in canvas.transform)
            {
                Print(item.gameObject, 0);
            }
        }
        Console.WriteLine("gems " + RalraTo.VirtualStorage.GetItemBalance("Gems"));
        // Prints 0 when no ScoringSystem instance exists.
        Console.WriteLine("score " + (ScoringSystem.Instance == null ? 0 : ScoringSystem.Instance.SessionScore));
    }

    static void Print(GameObject obj, int depth)
    {
        // An inactive object hides its whole subtree.
        if (!obj.activeInHierarchy)
        {
            return;
        }
        Text text = obj.GetComponent<Text>();
        Image image = obj.GetComponent<Image>();
        // Two spaces per level, so a grandchild of a canvas item is indented four; a Text's string
        // follows a colon and a disabled Image adds (off).
        string line = new string(' ', depth * 2) + Name(obj);
        if (text != null)
        {
            line += ": " + text.text;
        }
        if (image != null && !image.enabled)
        {
            line += " (off)";
        }
        Console.WriteLine(line);
        foreach (Transform child in obj.transform)
        {
            Print(child.gameObject, depth + 1);
        }
    }
}
