using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Singleton pool of prefab instances loaded from Resources, one folder per tag. UI items are handed
/// out under the scene's UI canvas, and nothing handed out survives a level load.
/// </summary>
public class ObjectPool : VELTEREL_WB_Singleton<ObjectPool>, IInitCallBack
{
    const string PrefabsPath = "Prefabs/";

    Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
    Dictionary<string, List<GameObject>> freeItems = new Dictionary<string, List<GameObject>>();
    Dictionary<GameObject, string> usedItems = new Dictionary<GameObject, string>();
    Dictionary<GameObject, Action> onReturnCallbacks = new Dictionary<GameObject, Action>();

    public void Init(Action callBack)
    {
        LevelLoader.beforeLevelLoad += LevelLoader_beforeLevelLoad;
        UISplashScreen.UnRegisterSingleton(gameObject);
        callBack();
    }

    /// <summary>
    /// Items still handed out belong to the level being left, blocks under the persistent generator
    /// included, so they are destroyed rather than kept.
    /// </summary>
    void LevelLoader_beforeLevelLoad(string levelName)
    {
        foreach (GameObject obj in new List<GameObject>(usedItems.Keys))
        {
            Destroy(obj);
        }
        usedItems.Clear();
        onReturnCallbacks.Clear();
    }

    /// <summary>
    /// Hands out a free instance of the named prefab, making one when none is free. onReturn runs
    /// once this item comes back.
    /// </summary>
    public GameObject GetItemFromPool(Tags.GameTags tag, string name, Action onReturn = null)
    {
        string key = GetFolderFor(tag) + "/" + name;
        Transform parent = tag == Tags.GameTags.UI ? GetUICanvas() : null;
        GameObject obj = TakeFreeItem(key);
        if (obj != null)
        {
            obj.transform.SetParent(parent, false);
            obj.SetActive(true);
        }
        else
        {
            obj = CreateItem(key, parent);
            if (obj == null)
            {
                return null;
            }
        }

        usedItems[obj] = key;
        if (onReturn != null)
        {
            onReturnCallbacks[obj] = onReturn;
        }
        return obj;
    }

    /// <summary>
    /// An item with a UIAnimator plays its exit first. Returning an item that is already back does
    /// nothing.
    /// </summary>
    public void ReturnItemToPool(GameObject obj, Action callback = null)
    {
        string key;
        if (obj == null || !usedItems.TryGetValue(obj, out key))
        {
            return;
        }
        usedItems.Remove(obj);

        UIAnimator animator = obj.GetComponent<UIAnimator>();
        if (animator != null && obj.activeInHierarchy)
        {
            animator.ExecuteExitAnim(() => PutBack(obj, key, animator, callback));
        }
        else
        {
            PutBack(obj, key, animator, callback);
        }
    }

    void PutBack(GameObject obj, string key, UIAnimator animator, Action callback)
    {
        foreach (IResetToDefaults item in obj.GetComponentsInChildren<IResetToDefaults>(true))
        {
            item.ResetToDefaults();
        }

        PoolItem settings = obj.GetComponent<PoolItem>();
        List<GameObject> free = GetFreeList(key);
        if (settings != null && (settings.isSingleUse || free.Count >= settings.maxCount))
        {
            Destroy(obj);
        }
        else
        {
            if (settings == null || !settings.isActiveAfterReturn)
            {
                obj.SetActive(false);
            }
            obj.transform.SetParent(transform, false);
            free.Add(obj);
        }

        if (animator != null)
        {
            animator.UIElementReturnedBack();
        }
        if (callback != null)
        {
            callback();
        }
        Action onReturn;
        if (onReturnCallbacks.TryGetValue(obj, out onReturn))
        {
            onReturnCallbacks.Remove(obj);
            onReturn();
        }
    }

    GameObject TakeFreeItem(string key)
    {
        List<GameObject> free = GetFreeList(key);
        free.RemoveAll(p => p == null);
        if (free.Count == 0)
        {
            return null;
        }
        GameObject obj = free[free.Count - 1];
        free.RemoveAt(free.Count - 1);
        return obj;
    }

    /// <summary>
    /// Loads the prefab on first use and parks its PoolItem.minCount instances, less the one handed
    /// out.
    /// </summary>
    GameObject CreateItem(string key, Transform parent)
    {
        GameObject prefab;
        if (!prefabs.TryGetValue(key, out prefab))
        {
            prefab = Resources.Load<GameObject>(key);
            if (prefab == null)
            {
                Debug.LogError("No prefab to pool at Resources/" + key);
                return null;
            }
            prefabs.Add(key, prefab);

            PoolItem settings = prefab.GetComponent<PoolItem>();
            for (int i = 1; settings != null && i < settings.minCount; i++)
            {
                GameObject extra = Instantiate(prefab, transform);
                extra.SetActive(false);
                GetFreeList(key).Add(extra);
            }
        }
        return Instantiate(prefab, parent);
    }

    List<GameObject> GetFreeList(string key)
    {
        List<GameObject> free;
        if (!freeItems.TryGetValue(key, out free))
        {
            free = new List<GameObject>();
            freeItems.Add(key, free);
        }
        return free;
    }

    string GetFolderFor(Tags.GameTags tag)
    {
        if (tag == Tags.GameTags.EnvBlock)
        {
            return EnvironmentGenerator.EnvBlocksPath;
        }
        return PrefabsPath + tag;
    }

    /// <summary>
    /// The scene's canvas tagged UI, or none, as in the splash screen.
    /// </summary>
    Transform GetUICanvas()
    {
        foreach (GameObject obj in GameObject.FindGameObjectsWithTag(Tags.GetTagFor(Tags.GameTags.UI)))
        {
            if (obj.GetComponent<Canvas>() != null)
            {
                return obj.transform;
            }
        }
        return null;
    }
}
