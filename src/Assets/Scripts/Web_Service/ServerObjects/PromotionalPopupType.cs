namespace Assets.Scripts.Web_Service.ServerObjects
{
	/// <summary>
	/// Tells the client what kind of popup to open when promo campaign is triggered
	/// </summary>
    public enum PromotionalPopupType : byte
    {
		/// <summary>
		/// Positional byte values: SpinStore is 0 and None is 11; do not reorder.
		/// </summary>
		SpinStore,
		CashStore, 
		Invite,
		Daily,
		Island,
		IslandShop,		
		Profile,	
		Redirect,
		InAppPurchase,
		AppStore,
		Like,
		None,
		FacebookConnect,
		NoButton,
		ClosePopup,
		OpenMap,
    }
}
