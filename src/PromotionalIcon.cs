using System.Collections;
using Assets.Scripts.Web_Service.ServerObjects;
using UnityEngine;

/// <summary>
/// The promotion icon of the island view (an image, the cash store or the spin store, as the
/// login's promotion data says): shown when there is a promotion, hidden otherwise. A tap on a
/// store's icon opens that store.
/// </summary>
public class PromotionalIcon : MonoBehaviour, ITouchable
{
    #region Fields

    private PromotionalIconType _type;

    #endregion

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

        _type = data.PromotionType;
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public void OnTouch()
    {
    }

    public void OnRelease()
    {
        string caller = PremiumStore.PremiumStoreAnalytics.OpenStoreButton.PromoIcon.ToString();
        switch (_type)
        {
            case PromotionalIconType.CashStore:
                GUIManager.Instance.ShowCashPremiumStore(caller);
                break;
            case PromotionalIconType.SpinStore:
                GUIManager.Instance.ShowSpinPremiumStore(caller);
                break;
        }
    }

    #endregion
}
