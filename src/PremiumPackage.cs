#region Using Directives

using System.Collections.Generic;
using UnityEngine;
#endregion

/// <summary>
/// A set of store items the server offers (cash store, spin store, out-of-cash and out-of-spins
/// offers, slot tokens).
/// </summary>
public class PremiumPackage
{
    #region Variables

    public string ID;
    public List<PremiumItem> Items = new List<PremiumItem>();
    #endregion

    #region Public Functions

    /// <summary>
    /// Fills each item's shown extras from its Free share where the server left them at zero:
    /// Free is the part of Amount given on top of the base amount (0.25 = 25% more), so
    /// ItemAmountFree = Amount - Amount / (1 + Free) and ItemDiscountAmount = Free in percent.
    /// </summary>
    public void PopulateExtraData()
    {
        if (Items == null)
        {
            return;
        }

        foreach (var item in Items)
        {
            if (item == null || item.Free <= 0f)
            {
                continue;
            }
            if (item.ItemAmountFree == 0)
            {
                item.ItemAmountFree = item.Amount - Mathf.RoundToInt(item.Amount / (1f + item.Free));
            }
            if (item.ItemDiscountAmount == 0)
            {
                item.ItemDiscountAmount = Mathf.RoundToInt(item.Free * 100f);
            }
        }
    }

    #endregion
}
