using UnityEngine;

/// <summary>
/// The cash amount that pops up over an island in the steal view.
/// </summary>
public class IslandCashText : MonoBehaviour
{
    #region Fields

    public exSpriteFont Text;

    #endregion

    #region Public Methods

    /// <summary>
    /// Shows the amount over the island of the given steal index.
    /// </summary>
    public void Show(int islandIndex, string amount)
    {
        gameObject.SetActive(true);
        if (Text != null)
        {
            Text.text = amount;
            Text.Commit();
        }
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    #endregion
}
