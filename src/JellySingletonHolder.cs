using UnityEngine;

/// <summary>
/// Access point to the one live object of TClass, seen through TInterface. The object is the one
/// that registered itself in Awake, else the scene's active object of that type
/// (FindObjectOfType); when the scene holds none, Instance is null, so callers may test it.
/// A found singleton gets its Init before Instance returns it. A second copy is not destroyed
/// here: the first one stays the Instance, and a class that allows only one copy checks
/// Instance != this in its own Init (see CKMClient).
/// Also the base of classes that are singletons themselves (JellySingleton derives from it).
/// </summary>
/// <typeparam name="TInterface">What Instance returns.</typeparam>
/// <typeparam name="TClass">The component type looked up in the scene.</typeparam>
public abstract class JellySingletonHolder<TInterface, TClass> : JellySingletonBase
    where TInterface : class
    where TClass : MonoBehaviour, TInterface
{
    #region Fields

    private static TClass _instance;

    #endregion

    #region Properties

    /// <summary>
    /// The live singleton, or null when there is none in the scene.
    /// </summary>
    public static TInterface Instance
    {
        get
        {
            if (IsAlive(_instance))
            {
                return _instance;
            }

            _instance = null;
            TClass found = Object.FindObjectOfType<TClass>();
            if (!IsAlive(found))
            {
                return null;
            }

            _instance = found;
            InitOnce(found);
            // Init may have destroyed the object (a copy that is not allowed to live).
            return IsAlive(_instance) ? _instance : null;
        }
    }

    #endregion

    #region Protected Methods

    /// <summary>
    /// For a singleton that lives through both levels: the Instance keeps its object across level
    /// loads, and a later copy destroys its own object. Answers whether this is the one kept.
    /// </summary>
    protected bool KeepOneCopyAcrossLevels()
    {
        if (!ReferenceEquals(Instance, this))
        {
            Destroy(gameObject);
            return false;
        }
        DontDestroyOnLoad(gameObject);
        return true;
    }

    #endregion

    #region Unity Methods

    /// <summary>
    /// Registers this object as the Instance when no live one is registered, then runs Init once.
    /// </summary>
    protected virtual void Awake()
    {
        if (!IsAlive(_instance))
        {
            _instance = this as TClass;
        }
        InitOnce();
    }

    /// <summary>
    /// Forgets this object as the Instance, so the next access looks the scene up again.
    /// </summary>
    protected virtual void OnDestroy()
    {
        if (ReferenceEquals(_instance, this))
        {
            _instance = null;
        }
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// Unity's null test: false for null and for a destroyed object.
    /// </summary>
    private static bool IsAlive(Object obj)
    {
        return obj != null;
    }

    #endregion
}
