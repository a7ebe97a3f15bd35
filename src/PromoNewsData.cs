/*
 * Pairs a promo type with an integer amount; NewsItem.ToString shows both for PromoUse news.
 */
using Assets.Scripts.Web_Service.ServerObjects;

public class PromoNewsData
{
    #region Variables

    public PromoType Type;
    public int Amount;
    #endregion
}
