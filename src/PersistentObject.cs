using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Keeps one tagged persistent object across scenes; extras found after a scene load are destroyed.
/// </summary>
public class PersistentObject : MonoBehaviour
{
    //Make this object persistent and allow creation of only one instance of it.
    void Awake()
    {
        DontDestroyOnLoad(gameObject);

        SceneManager.sceneLoaded                   += SceneManager_sceneLoaded;
    }

    //Check if multiple instances of this object exist, if yes then delete rest, making sure only one instance exists at any time
    void SceneManager_sceneLoaded (Scene level, LoadSceneMode mode)
    {
        GameObject[] objs = GameObject.FindGameObjectsWithTag(Tags.TagValues[(int)Tags.GameTags.PersistenObject]);

        if (objs.Length > 1) 
        {
            // Keeps whichever object comes first in the search result; the order is not guaranteed
            // to be the original.
            for (int i = 1; i < objs.Length; i++)
            {
                Destroy(objs[i]);
            }
        }
    }
}
