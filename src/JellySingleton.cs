using UnityEngine;

/// <summary>
/// Base of the game's scene singletons: a MonoBehaviour that registers itself as
/// JellySingletonHolder&lt;TInterface, TClass&gt;.Instance in Awake and sets itself up in Init.
/// Instance is reachable through the class name, e.g. GUIManager.Instance.
/// </summary>
/// <typeparam name="TInterface">What Instance returns (an interface, or the class itself).</typeparam>
/// <typeparam name="TClass">The deriving class.</typeparam>
public abstract class JellySingleton<TInterface, TClass> : JellySingletonHolder<TInterface, TClass>
    where TInterface : class
    where TClass : MonoBehaviour, TInterface
{
    #region Public Methods

    /// <summary>
    /// Rebuilds what the singleton derived from its settings, after they changed. The base holds
    /// nothing to rebuild; a class with such state overrides this.
    /// </summary>
    public virtual void Reinit()
    {
    }

    #endregion
}

/// <summary>
/// Short access to a singleton whose Instance is its own class: JellySingleton&lt;T&gt;.Instance is
/// JellySingletonHolder&lt;T, T&gt;.Instance.
/// </summary>
/// <typeparam name="T">The singleton class.</typeparam>
public static class JellySingleton<T>
    where T : MonoBehaviour
{
    #region Properties

    /// <summary>
    /// The live singleton of type T, or null when there is none in the scene.
    /// </summary>
    public static T Instance
    {
        get { return JellySingletonHolder<T, T>.Instance; }
    }

    #endregion
}
