using UnityEngine;

/// <summary>
/// Base of the game's singletons. The last one woken is the Instance, and each registers with the
/// splash screen, which waits until every registered singleton has unregistered after its Init.
/// </summary>
public class VELTEREL_WB_Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T _instance;

    public static T Instance
    {
        get { return _instance; }
    }

    protected virtual void Awake()
    {
        _instance = this as T;
        UISplashScreen.RegisterSingleton(gameObject);
    }
}
