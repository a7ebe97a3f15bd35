using UnityEngine;

/// <summary>
/// The map's close button; a tap folds the map away.
/// </summary>
public class IslandMapCloseButton : MonoBehaviour, ITouchable
{
    #region Public Methods

    public void OnTouch()
    {
    }

    public void OnRelease()
    {
        IslandMap map = GetComponentInParent<IslandMap>();
        if (map != null)
        {
            map.Close();
        }
    }

    #endregion
}
