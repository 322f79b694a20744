using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;

/// <summary>
/// The tests' own code inside a host process (DOTNET_STARTUP_HOOKS), chosen by TEST_HOOK, a list of
/// words: "paid" lets the next purchase through; "seed" fixes the random sequence; "report" prints
/// whether music plays at exit; "taps=PPN..." taps each sliding block after the first at its mark
/// (see BlockTapper.Parse).
/// </summary>
internal class StartupHook
{
    /// <summary>
    /// Runs every test file's static OnHostStart(string[] words) with the words of TEST_HOOK.
    /// </summary>
    public static void Initialize()
    {
        string[] words = (Environment.GetEnvironmentVariable("TEST_HOOK") ?? string.Empty).Split(',');
        foreach (Type type in typeof(StartupHook).Assembly.GetTypes())
        {
            type.GetMethod("OnHostStart", BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public)?.Invoke(null, new object[] { words });
        }
    }

    /// <summary>
    /// Puts a T on an object of its own each time the main level loads.
    /// </summary>
    internal static void AddOnMainLevel<T>() where T : MonoBehaviour
    {
        SceneManager.sceneLoaded += (scene, mode) =>
        {
            if (scene.name == GameLevels.MainLevel.ToString())
            {
                new GameObject(typeof(T).Name).AddComponent<T>();
            }
        };
    }

    static void OnHostStart(string[] words)
    {
        if (words.Contains("paid"))
        {
            BillingStandIn.LetNextPurchaseThrough();
        }
        if (words.Contains("seed"))
        {
            UnityEngine.Random.InitState(7);
        }
        if (words.Contains("report"))
        {
            AppDomain.CurrentDomain.ProcessExit += (sender, e) => Console.WriteLine("music playing " + AudioManager.Instance.IsMusicPlaying());
        }
        string taps = words.FirstOrDefault(w => w.StartsWith("taps="));
        if (taps != null)
        {
            BlockTapper.Parse(taps.Substring(5));
            AddOnMainLevel<BlockTapper>();
        }
    }
}

/// <summary>
/// Taps through the input, the way a player does, when the sliding block reaches its mark.
/// </summary>
internal class BlockTapper : MonoBehaviour
{
    internal static float[] marks;
    GameObject block;
    int blocks;
    float lastX;
    bool tapped;

    /// <summary>
    /// One mark a block after the first: P on the line, N 0.3 off it, - no tap; or numbers, how far
    /// off the line, separated by ';'.
    /// </summary>
    internal static void Parse(string pattern)
    {
        marks = pattern.Contains(';') || char.IsDigit(pattern[0])
            ? pattern.Split(';').Select(m => float.Parse(m, CultureInfo.InvariantCulture)).ToArray()
            : pattern.Select(c => c == 'P' ? 0f : c == 'N' ? 0.3f : float.NaN).ToArray();
    }

    void Update()
    {
        GameObject last = EnvironmentGenerator.Instance.lastSpawnedBlock;
        if (!GameManager.Instance.isGameInProgress || last == null)
        {
            return;
        }
        float x = last.transform.position.x;
        float step = x - lastX;
        lastX = x;
        if (last != block)
        {
            block = last;
            blocks++;
            tapped = false;
            return;
        }
        int i = blocks - 2;
        if (!tapped && i >= 0 && i < marks.Length && step != 0f && Mathf.Abs(Mathf.Abs(x + step) - marks[i]) <= Mathf.Abs(step) / 2f)
        {
            tapped = true;
            UnityHost.Tap();
        }
    }
}
