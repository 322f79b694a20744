using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;

/// <summary>
/// The tests' own code inside a host process (DOTNET_STARTUP_HOOKS), chosen by TEST_HOOK, a list of
/// words: "paid" lets the next purchase through; "seed" fixes the random sequence; "report" prints
/// whether music plays at exit; "taps=PPN..." taps each sliding block after the first, P perfectly
/// on the line, N about 0.3 off it, - not at all.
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
            BlockTapper.pattern = taps.Substring(5);
            AddOnMainLevel<BlockTapper>();
        }
    }
}

/// <summary>
/// Taps through the input, the way a player does, when the sliding block reaches its mark.
/// </summary>
internal class BlockTapper : MonoBehaviour
{
    internal static string pattern;
    GameObject block;
    int blocks;
    float lastX;
    bool done;

    void Update()
    {
        EnvironmentGenerator generator = EnvironmentGenerator.Instance;
        if (!GameManager.Instance.isGameInProgress || generator.lastSpawnedBlock == null)
        {
            return;
        }
        if (generator.lastSpawnedBlock != block)
        {
            block = generator.lastSpawnedBlock;
            blocks++;
            lastX = block.transform.position.x;
            done = blocks < 2 || blocks - 2 >= pattern.Length || pattern[blocks - 2] == '-';
            return;
        }
        float x = block.transform.position.x;
        float next = x + (x - lastX);
        lastX = x;
        float mark = pattern.Length > blocks - 2 && blocks >= 2 && pattern[blocks - 2] == 'N' ? 0.3f : 0f;
        if (!done && x != next && Mathf.Abs(Mathf.Abs(next) - mark) < 0.04f)
        {
            done = true;
            UnityHost.Tap();
        }
    }
}
