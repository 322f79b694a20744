/// <summary>
/// Implemented by singletons the splash screen initialises in hierarchy order; Init must call the
/// callback, or the objects after it are never initialised.
/// </summary>
public interface IInitCallBack
{
    void Init(System.Action callBack);
}
