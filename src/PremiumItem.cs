/*
 * Describes one premium store item: its type and amount, its price tier and old price, free and
 * discount amounts, and best-value or best-seller flags.
 */
using Assets.Scripts.Web_Service.ServerObjects;

public class PremiumItem
{
    #region Variables

    public InAppType Type;
    public int Amount;
    public float Free;
    public string ID;
    public int PriceTier;
    public float OldItemPrice;
    public bool IsItemBestValue;
    public bool IsItemBestSeller;
    public int ItemAmountFree;
    public int ItemDiscountAmount;
    #endregion
}
