using PRIBEVAN;
using UnityEngine;

/// <summary>
/// A component of which one instance is used. The instance is found when first asked for, since
/// subclasses may override OnAwake without calling the base; it may be null when none exists.
/// </summary>
public class Singleton<T> : ManagedBehaviour, ISingleton where T : ManagedBehaviour, ISingleton
{
    static T _instance;

    public static T Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = (T)FindObjectOfType(typeof(T), true);
            }
            return _instance;
        }
    }

    public static T I
    {
        get { return Instance; }
    }

    /// <summary>
    /// False asks only whether an instance exists; true also asks whether it is available.
    /// </summary>
    public static bool HasInstance(bool checkAvailable = true)
    {
        T instance = Instance;
        if (instance == null)
        {
            return false;
        }
        return !checkAvailable || (instance as Singleton<T>).IsAvailable();
    }

    protected virtual bool IsAvailable()
    {
        return true;
    }

    /// <summary>
    /// Releases the singleton's state; called when the instance is destroyed.
    /// </summary>
    public virtual void OnShutdown()
    {
    }

    protected virtual void OnDestroy()
    {
        if (ReferenceEquals(_instance, this))
        {
            OnShutdown();
            _instance = null;
        }
    }
}
