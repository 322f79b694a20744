using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Keeps one tagged persistent object across scenes; extras found after a scene load are destroyed.
/// </summary>
public class PersistentObject : MonoBehaviour
{
    /// <summary>
    /// The first persistent object to wake; it is the one kept.
    /// </summary>
    static GameObject original;

    //Make this object persistent and allow creation of only one instance of it.
    void Awake()
    {
        DontDestroyOnLoad(gameObject);

        if (original == null)
            original = gameObject;

        SceneManager.sceneLoaded                   += SceneManager_sceneLoaded;
    }

    void OnDestroy()
    {
        SceneManager.sceneLoaded                   -= SceneManager_sceneLoaded;
    }

    //Check if multiple instances of this object exist, if yes then delete rest, making sure only one instance exists at any time
    void SceneManager_sceneLoaded (Scene level, LoadSceneMode mode)
    {
        GameObject[] objs = GameObject.FindGameObjectsWithTag(Tags.TagValues[(int)Tags.GameTags.PersistenObject]);

        if (objs.Length > 1) 
        {
            // Keeps the original, wherever it comes in the search result.
            for (int i = 0; i < objs.Length; i++)
            {
                if (objs[i] != original)
                    Destroy(objs[i]);
            }
        }
    }
}
