/*
 * Runs the splash screen: singletons add themselves to a static list, then LoadGame waits briefly,
 * sets the loading bar's range from the list size, starts the ordered init, waits until the list
 * is empty and loads the main level. LoadScriptsInOrder calls Init on each IInitCallBack under
 * SingletonsParent, one at a time, and raises gameDataLoaded after the last one.
 * UnRegisterSingleton advances the bar, so Awake must have set _instance before any call to it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class UISplashScreen : MonoBehaviour {
    public CanvasGroup logoCG; //the logo canvas group.

    public CanvasGroup fadeCG; //the fade canvas group.

    public Slider LoadingBarSlider; //the loading bar fill up.

    public GameObject SingletonsParent;

    public delegate void SplashScreenEvent();
    public static event SplashScreenEvent gameDataLoaded;

    private static List<GameObject> singletonList = new List<GameObject>();

    private static UISplashScreen _instance;

    private void Awake() {
        _instance = this;
        LoadingBarSlider.value = 0f;

        Application.backgroundLoadingPriority = ThreadPriority.Low;
    }

    /// <summary>
    /// Registers the singleton.
    /// </summary>
    /// <param name="go">Go.</param>
    public static void RegisterSingleton(GameObject go) {
        singletonList.Add(go);
    }

    public static void UnRegisterSingleton(GameObject go) {
        // Computed before removal: with max 5 and 5 entries the bar reads 1, with 4 left it reads
        // 2.
        _instance.LoadingBarSlider.value = (_instance.LoadingBarSlider.maxValue - singletonList.Count)+1;

        if (singletonList.Contains(go)) {
            singletonList.Remove(go);
        }
    }

    private void Start() {
        StartCoroutine(LoadGame());
    }

    public Transform[] callByOrderGameObjects;

    private IEnumerator LoadGame() {
        yield return new WaitForSeconds(0.5f);

        StartCoroutine(LoadScriptsInOrder());

        LoadingBarSlider.minValue = 0f;
        // Only singletons registered before this point count toward the bar's range.
        LoadingBarSlider.maxValue = singletonList.Count;

        while (singletonList.Count > 0) {
            yield return null;
        }

        VELTEREL_WB_Singleton<LevelLoader>.Instance.LoadLevel(GameLevels.MainLevel, true);
    }


    private IEnumerator LoadScriptsInOrder() {
        // GetComponentsInChildren also returns SingletonsParent's own transform, in hierarchy
        // order, and by default skips inactive children.
        callByOrderGameObjects = SingletonsParent.GetComponentsInChildren<Transform>();
        bool loaded = false;
        for (int i = 0; i < callByOrderGameObjects.Length; i++) {
            loaded = false;
            IInitCallBack icb = callByOrderGameObjects[i].GetComponent<IInitCallBack>();
            if (icb != null) {
                icb.Init(() => {
                    loaded = true;
                });
                // The next Init starts only after this one's callback has run.
                while (!loaded) {
                    yield return null;
                }
            }
            yield return null;
        }


        if (gameDataLoaded != null) {
            gameDataLoaded();
        }

    }

}
