using System;
using UnityEngine;

/// <summary>
/// An arrow button that leads to another view (slot machine, map): shown at a position pointing
/// hidden after use. On release it sends Function to its Target, as every
/// UIButton does. OnDestroy is raised when the button's object is destroyed.
/// </summary>
public class NavigationButton : UIButton
{
    #region Nested Types

    public enum Directions
    {
        Down,
    }

    #endregion

    #region Events, Properties + Fields

    /// <summary>
    /// Raised when the button is destroyed, so holders can drop their reference.
    /// </summary>
    public event Action OnDestroy;

    #endregion

    #region Public Methods

    /// <summary>
    /// Places the button at the world position and activates it. The arrow art points Down,
    /// the one direction the game uses.
    /// </summary>
    public void Show(Directions direction, Vector3 position)
    {
        transform.position = position;
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    #endregion

    #region Protected Methods

    protected override void Destroyed()
    {
        if (OnDestroy != null)
        {
            OnDestroy();
        }
    }

    #endregion
}
