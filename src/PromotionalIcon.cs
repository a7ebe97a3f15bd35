using System.Collections;
using Assets.Scripts.Web_Service.ServerObjects;
using UnityEngine;

/// <summary>
/// The promotion icon of the island view (an image, the cash store or the spin store, as the
/// login's promotion data says): shown when there is a promotion, hidden otherwise.
/// </summary>
public class PromotionalIcon : MonoBehaviour
{
    #region Public Methods

    /// <summary>
    /// Shows the icon for the promotion; no data or no promotion type hides it.
    /// </summary>
    public IEnumerator Show(PromotionalIconData data)
    {
        if (data == null || data.PromotionType == PromotionalIconType.None)
        {
            Hide();
            yield break;
        }

        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    #endregion
}
