using UnityEngine;

/// <summary>
/// The bar under the island picked on the map; a tap opens the pirate shop of that island.
/// </summary>
public class PirateBar : MonoBehaviour, ITouchable
{
    #region Fields

    public GameObject Button;
    public IslandMap IslandMap;

    #endregion

    #region Public Methods

    public void OnTouch()
    {
    }

    public void OnRelease()
    {
        IslandMap map = IslandMap != null ? IslandMap : GetComponentInParent<IslandMap>();
        if (map != null)
        {
            map.OpenPirateShop();
        }
    }

    #endregion
}
