using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Singleton that changes levels behind the loading overlay and tells listeners before and after.
/// </summary>
public class LevelLoader : VELTEREL_WB_Singleton<LevelLoader>, IInitCallBack
{
    public UILevelLoading loadingScreen;

    /// <summary>
    /// The level being left by the current or last load.
    /// </summary>
    public GameLevels prevLevel;

    public static event Action<string> beforeLevelLoad;
    public static event Action<string> afterLevelLoad;

    public void Init(Action callBack)
    {
        UISplashScreen.UnRegisterSingleton(gameObject);
        callBack();
    }

    /// <summary>
    /// The splash screen shows its own loading bar, so only loads from other levels are covered by
    /// the overlay.
    /// </summary>
    public void LoadLevel(GameLevels level, bool isFromSplash = false)
    {
        if (isFromSplash)
        {
            StartCoroutine(Load(level, false));
        }
        else
        {
            loadingScreen.ShowLoading(() => StartCoroutine(Load(level, true)));
        }
    }

    IEnumerator Load(GameLevels level, bool hideOverlay)
    {
        prevLevel = (GameLevels)Enum.Parse(typeof(GameLevels), SceneManager.GetActiveScene().name);
        if (beforeLevelLoad != null)
        {
            beforeLevelLoad(level.ToString());
        }

        yield return SceneManager.LoadSceneAsync(level.ToString());

        if (afterLevelLoad != null)
        {
            afterLevelLoad(level.ToString());
        }
        if (hideOverlay)
        {
            loadingScreen.HideLoading();
        }
    }
}
