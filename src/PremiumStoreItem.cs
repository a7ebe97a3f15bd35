/*
 * Fills one package row of the premium store list from a PremiumItem. It applies best seller or
 * best value styling, shows the amount with any free bonus split out, and sets a numbered icon, a
 * discount and the current and old prices from ShopManager. Icon numbers depend on the sort order
 * and item totals that PremiumStore records, and UpdatePremiumStore records these before it
 * populates the rows.
 */
using System;
using UnityEngine;

public class PremiumStoreItem : ListItem
{
	private const string CASH_AMOUNT_FORMAT = "${0:n0}";

	private const string SPIN_AMOUNT_FORMAT = "{0} SPINS";

	private const string FREE_AMOUNT_FORMAT = "+{0:N0} FREE";

	private const string PERCENTAGE_FORMAT = "{0}%";

	private const string DEFAULT_BG_SPRITE_NAME = "GeneralContainer_center";

	private const string DEFAULT_SIDE_SPRITE_NAME = "GeneralContainer_side";

	private const string BEST_VALUE_BG_SPRITE_NAME = "GeneralContainer_Orange_center";

	private const string BEST_VALUE_SIDE_SPRITE_NAME = "GeneralContainer_Orange_side";

	private const string BEST_VALUE_RIBBON_NAME = "premium_best_value";

	private const string BEST_SELLER_BG_SPRITE_NAME = "GeneralContainer_Pink_center";

	private const string BEST_SELLER_SIDE_SPRITE_NAME = "GeneralContainer_Pink_side";

	private const string BEST_SELLER_RIBBON_NAME = "premium_best_seller";

	private const string CASH_ICON_FORMAT = "premium_CashStore_icon{0}";

	private const string SPINS_ICON_FORMAT = "premium_SpinStore_icon{0}";

	public tk2dSprite Background;

	public tk2dSprite RightBorder;

	public tk2dSprite LeftBorder;

	public tk2dSprite Ribbon;

	public exSpriteFont Amount;

	public exSpriteFont FreeAmount;

	public exSpriteFont CurrentPrice;

	public exSpriteFont OldPrice;

	public exSpriteFont Currency;

	public exSpriteFont DiscountPrecent;

	public tk2dSprite Icon;

	public Color NormalFontColor;

	public Color MostPopularColor;

	public Color BestValueColor;

	/// <summary>
	/// Price text scales that Populate picks from the length of the formatted price string.
	/// </summary>
	public float PriceScaleLarge = 0.7f;

	public float PriceScaleMiddle = 0.6f;

	public float PriceScaleSmall = 0.5f;

	public float PriceScaleTiny = 0.45f;

	public Vector2 CashAmountFontScale;

	public Vector2 SpinAmountFontScale;

	public Vector3 CashAmountPosition;

	public Vector3 SpinAmountPosition;

	public float AmountYOffset;

	public float PriceYOffset;

	public float BackgroundWebWidth = 220f;

	public Vector2 CashAmountWebScale;

	public Vector2 SpinAmountWebScale;

	public float CashAmountWebPositionX = 200f;

	public float SpinAmountWebPositionX = 187.98f;

	public float IconWebPositionX = 88f;

	private PremiumItem _item;

	/// <summary>
	/// The row height used for the list layout is the height of the background sprite.
	/// </summary>
	public override float ItemHeight
	{
		get
		{
			return this.Background.GetBounds().size.y;
		}
	}

	protected override void Awake()
	{
		base.Awake();
	}

	/// <summary>
	/// Buys this row's product through ShopManager, tagged as a store purchase, with GUIManager
	/// handling the response.
	/// </summary>
	private void Purchase()
	{
		JellySingletonHolder<ShopManager, ShopManager>.Instance.BuyItem(this._item.ID, this._item.Type, IAPManagerBase.PurchaseTriggerType.Store, string.Empty, new Action<InAppPurchaseResponse>(JellySingletonHolder<GUIManager, GUIManager>.Instance.OnPurchaseResponse));
	}

	public override void Populate(int index, object toPopulate)
	{
		if (toPopulate == null)
		{
			return;
		}
		this._item = (PremiumItem)toPopulate;
		// Best seller is checked first, so an item flagged both ways gets the pink best seller
		// style.
		if (this._item.IsItemBestSeller)
		{
			this.Ribbon.gameObject.SetActive(true);
			this.Ribbon.SetSprite("premium_best_seller");
			this.Background.SetSprite("GeneralContainer_Pink_center");
			this.RightBorder.SetSprite("GeneralContainer_Pink_side");
			this.LeftBorder.SetSprite("GeneralContainer_Pink_side");
		}
		else if (this._item.IsItemBestValue)
		{
			this.Ribbon.gameObject.SetActive(true);
			this.Ribbon.SetSprite("premium_best_value");
			this.Background.SetSprite("GeneralContainer_Orange_center");
			this.RightBorder.SetSprite("GeneralContainer_Orange_side");
			this.LeftBorder.SetSprite("GeneralContainer_Orange_side");
		}
		else
		{
			this.Ribbon.gameObject.SetActive(false);
			this.Background.SetSprite("GeneralContainer_center");
			this.RightBorder.SetSprite("GeneralContainer_side");
			this.LeftBorder.SetSprite("GeneralContainer_side");
		}
		int amount;
		// The bonus is shown on its own line and subtracted from the headline amount. Example:
		// Amount 1200 with 200 free shows 1,000 and "+200 FREE".
		if (this._item.ItemAmountFree > 0)
		{
			Vector3 amountPosition = this.Amount.transform.localPosition;
			this.Amount.transform.localPosition = new Vector3(amountPosition.x, amountPosition.y + this.AmountYOffset, amountPosition.z);
			this.FreeAmount.gameObject.SetActive(true);
			this.FreeAmount.text = string.Format("+{0:N0} FREE", this._item.ItemAmountFree);
			this.FreeAmount.Commit();
			amount = this._item.Amount - this._item.ItemAmountFree;
		}
		else
		{
			amount = this._item.Amount;
		}
		int iconIndex = index;
		// For descending lists the icon number is mirrored: with 6 items, index 1 becomes 6 and
		// index 6 becomes 1.
		if (this._item.Type == InAppType.Spins && JellySingletonHolder<PremiumStore, PremiumStore>.Instance.SpinSortOrder == PremiumStore.SortOrder.Desc)
		{
			iconIndex = JellySingletonHolder<PremiumStore, PremiumStore>.Instance.TotalSpinItems - index + 1;
		}
		if (this._item.Type == InAppType.Cash && JellySingletonHolder<PremiumStore, PremiumStore>.Instance.CashSortOrder == PremiumStore.SortOrder.Desc)
		{
			iconIndex = JellySingletonHolder<PremiumStore, PremiumStore>.Instance.TotalCashItems - index + 1;
		}
		if (this._item.Type == InAppType.Cash)
		{
			this.Amount.scale = this.CashAmountFontScale;
			// The amount is already N0-formatted text, so a format specifier on a string argument
			// has no effect and the outer format only adds the dollar sign.
			this.Amount.text = string.Format("${0:n0}", amount.ToString("N0"));
			this.Amount.transform.localPosition = this.CashAmountPosition;
			this.Icon.SetSprite(string.Format("premium_CashStore_icon{0}", iconIndex));
		}
		else if (this._item.Type == InAppType.Spins)
		{
			this.Amount.scale = this.SpinAmountFontScale;
			this.Amount.text = string.Format("{0} SPINS", amount.ToString("N0"));
			this.Amount.transform.localPosition = this.SpinAmountPosition;
			this.Icon.SetSprite(string.Format("premium_SpinStore_icon{0}", iconIndex));
		}
		this.Amount.Commit();
		if (this._item.ItemDiscountAmount > 0)
		{
			this.DiscountPrecent.gameObject.SetActive(true);
			this.DiscountPrecent.text = string.Format("{0}%", this._item.ItemDiscountAmount);
			this.DiscountPrecent.Commit();
		}
		// A missing product key is only logged; the price lookups below still run.
		if (!JellySingletonHolder<ShopManager, ShopManager>.Instance.IAPManager.Products.ContainsKey(this._item.ID))
		{
			Debug.Log("Missing product key: " + this._item.ID);
		}
		string currencyCode = JellySingletonHolder<ShopManager, ShopManager>.Instance.GetCurrencyCode(this._item.ID);
		string formattedPrice = JellySingletonHolder<ShopManager, ShopManager>.Instance.GetFormattedPrice(this._item.ID);
		this.Currency.text = currencyCode;
		// A positive old price moves the current price by PriceYOffset and shows the converted old
		// price with the currency code.
		if (this._item.OldItemPrice > 0f)
		{
			Vector3 pricePosition = this.CurrentPrice.transform.localPosition;
			this.CurrentPrice.transform.localPosition = new Vector3(pricePosition.x, pricePosition.y + this.PriceYOffset, pricePosition.z);
			this.OldPrice.gameObject.SetActive(true);
			string oldPrice = this.ConvertOldPrice(this._item);
			this.OldPrice.text = string.Format("{0} {1}", oldPrice, currencyCode);
		}
		this.CurrentPrice.text = string.Format("{0}", formattedPrice);
		// Over 6 characters uses Tiny, exactly 6 uses Small, exactly 5 uses Middle, and 4 or fewer
		// uses Large. Example: "4.99" has 4 characters and gets Large, while "19.99" has 5 and
		// gets Middle.
		if (this.CurrentPrice.text.Length > 6)
		{
			this.CurrentPrice.scale = Vector2.one * this.PriceScaleTiny;
		}
		else if (this.CurrentPrice.text.Length > 5)
		{
			this.CurrentPrice.scale = Vector2.one * this.PriceScaleSmall;
		}
		else if (this.CurrentPrice.text.Length <= 4)
		{
			this.CurrentPrice.scale = Vector2.one * this.PriceScaleLarge;
		}
		else
		{
			this.CurrentPrice.scale = Vector2.one * this.PriceScaleMiddle;
		}
		this.CurrentPrice.Commit();
		this.Currency.Commit();
	}

	/// <summary>
	/// Scales the old price by the ratio of the store's current price to the item's PriceTier,
	/// rounds up to a whole number and prints two decimals. Example: price 4.99, tier 5 and old
	/// price 10 give 9.98, which rounds up to 10 and shows as "10.00". A price string that
	/// float.TryParse rejects returns "Error".
	/// </summary>
	private string ConvertOldPrice(PremiumItem item)
	{
		float price;
		if (!float.TryParse(JellySingletonHolder<ShopManager, ShopManager>.Instance.GetFormattedPrice(item.ID), out price))
		{
			return "Error";
		}
		float priceRatio = (price / item.PriceTier);
		float oldItemPrice = item.OldItemPrice * priceRatio;
		return string.Format("{0:N2}", Mathf.CeilToInt(oldItemPrice));
	}
}
