using System;
using UnityEngine;

/// <summary>
/// Root of the game's MonoBehaviour singletons. Each singleton sets itself up in Init, which the
/// singleton machinery runs once per object: from Awake, or earlier when another object asks for
/// the singleton through Instance before this one's Awake has run.
/// </summary>
public abstract class JellySingletonBase : MonoBehaviour
{
    #region Fields

    private bool _isSingletonInit;

    #endregion

    #region Public Methods

    /// <summary>
    /// Sets the singleton up. Runs once through the singleton machinery; a direct call runs it again.
    /// </summary>
    public abstract void Init();

    /// <summary>
    /// MonoBehaviour.Invoke given the method instead of its name: calls this object's method after
    /// time seconds. It goes by the method's name, so CancelInvoke with that name stops it.
    /// </summary>
    public void Invoke(Action method, float time)
    {
        Invoke(method.Method.Name, time);
    }

    #endregion

    #region Protected Methods

    /// <summary>
    /// Runs Init unless the machinery already ran it for this object.
    /// </summary>
    protected void InitOnce()
    {
        if (_isSingletonInit)
        {
            return;
        }
        _isSingletonInit = true;
        Init();
    }

    /// <summary>
    /// Runs Init on a singleton object found by Instance, unless it already ran.
    /// </summary>
    protected static void InitOnce(MonoBehaviour found)
    {
        JellySingletonBase singleton = found as JellySingletonBase;
        if (singleton != null)
        {
            singleton.InitOnce();
        }
    }

    #endregion
}
