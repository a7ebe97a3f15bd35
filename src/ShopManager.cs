using System;
using System.Collections.Generic;
using PirateKings.Input;
using Newtonsoft.Json.Linq;
using Facebook.Unity;

/// <summary>
/// Handles in-app purchases through the platform IAP manager.
/// </summary>
public class ShopManager : JellySingleton<ShopManager, ShopManager>
{
	/// <summary>
	/// Keys read from the Facebook Graph result in InitializeCurrencyCallback: the header object,
	/// then the code and multiplier inside it.
	/// </summary>
	private const string FB_CURR_HEADER = "currency";
	private const string FB_CURR_MULT_ID = "usd_exchange_inverse";
	private const string FB_CURR_CODE_ID = "user_currency";
	
    /// <summary>
    /// Some purchase methods end in a coroutine, so we save the callback in a member variable so we can run it once we receive
    /// a response from the server.
    /// </summary>
    private Action<InAppPurchaseResponse> _currentCallback;
	
	/// <summary>
	/// Saves the type of input we were using before opening the shop.
	/// </summary>
	private InputMode _currentInputType;
	
	private bool _isInit;
	public IAPManagerBase IAPManager { get; private set; }

	/// <summary>
	/// Stays at 1 and "USD" until InitializeCurrencyCallback succeeds; a failed or partial result
	/// leaves these defaults in place.
	/// </summary>
	private float _currencyMultiplier = 1;
	private string _currencyCode = "USD";

    /// <summary>
    /// Gets the current out of cash product that the player will purchase if the store is ended there. This should be set by 
    /// the client depending on what the player does in the first "out of cash" screen; we really want to avoid calculations
    /// on the server at that point. If the client looses connection at this point or we have a server issue preventing the
    /// store to salvage the purchase, we won't be able to reward the player for the purchase anyway.
    /// </summary>
    public ShopProduct OutOfCashProduct { get; private set; }

    public int OutOfCashAmount { get; private set; }

    public Dictionary<string, PremiumItem> PremiumItems { get; private set; }
    public bool IsInit { get { return _isInit && IAPManager != null && IAPManager.IsInit; } }
    public bool AreItemsPopulated { get; private set; }

    public bool CurrencyInitialized { get; private set; }

    /// <summary>
    /// Initializes the ShopManager.
    /// </summary>
    public void Initialize()
    {
        // Runs once per instance; a second call returns before rebuilding the dictionary or
        // creating another IAP manager.
        if (_isInit)
            return;

        _isInit = true;

	    CurrencyInitialized = false;
 
        // PremiumItems is keyed by the IDs as they are at this point, before
        // SetProductIdsToLowerCase runs, so mixed-case IDs keep their original case as dictionary
        // keys while the items themselves end up lower-cased.
        PopulateItemList();
        SetProductIdsToLowerCase();

        //init the IAP manager
        IAPManager = PirateKings.Managers.Helpers.RuntimePlatformHelper.IsWeb ? (IAPManagerBase)new FacebookIAPManager() : new AndroidIAPManager();

        IAPManager.Initialize();
        // The response handler is attached after Initialize, so a response raised during
        // Initialize would not reach this class.
        IAPManager.OnReceivedPurchaseResponse = OnServerPurchaseValidationResponse;
    }

	private void InitializeCurrencyCallback(IGraphResult result)
	{    
		// On an error result CurrencyInitialized stays false and the default code and multiplier
		// remain.
		if (!string.IsNullOrEmpty(result.Error))
		{
			Debugger.Log("ShopManager: Facebook result was an error: " + result.Error, Debugger.LogLevelType.Log);
			return;
		}
		
		// Get JObject of currency header data
		JObject json = JObject.Parse(result.RawResult);
		
		JToken currency;
		if(!json.TryGetValue(FB_CURR_HEADER, out currency))
		{
			Debugger.Log("ShopManager: Didnt find currency header in json!!!!", Debugger.LogLevelType.Log);
			return;
		}
		
		// The header token is turned back into text and parsed again to get a JObject for
		// TryGetValue.
		JObject currencyJson = JObject.Parse(currency.ToString());

		JToken jToken;
		_currencyCode = currencyJson.TryGetValue(FB_CURR_CODE_ID, out jToken) ? jToken.ToString() : "USD";
		// float.Parse uses the current culture, so a value such as "0.5" depends on the device's
		// decimal separator; a non-numeric value throws here and CurrencyInitialized stays false.
		_currencyMultiplier = currencyJson.TryGetValue(FB_CURR_MULT_ID, out jToken) ? float.Parse(jToken.ToString()) : 1;

		Debugger.Log(string.Format("ShopManager: Currency mult: {0} code: {1}", _currencyMultiplier, _currencyCode), Debugger.LogLevelType.Log);
		
		CurrencyInitialized = true;
	}

	/// <summary>
    /// Populates the item dictionary with data from the login response.
    /// </summary>
    private void PopulateItemList()
    {
        // Dictionary.Add throws on a duplicate ID, so one ID shared by two packages stops the
        // whole of Initialize.
        PremiumItems = new Dictionary<string, PremiumItem>();

        //cash items
        foreach (var item in LoginResponseContainer.LoginResponse.CashStorePremiumPackage.Items)
        {
            PremiumItems.Add(item.ID, item);
        }

        //spin items
        foreach (var item in LoginResponseContainer.LoginResponse.SpinStorePremiumPackage.Items)
        {
            PremiumItems.Add(item.ID, item);
        }

        //out of cash items
        foreach (var item in LoginResponseContainer.LoginResponse.OutOfCashPremiumPackage.Items)
        {
            PremiumItems.Add(item.ID, item);
        }

        //out of spin items
        foreach (var item in LoginResponseContainer.LoginResponse.OutOfSpinsPremiumPackage.Items)
        {
            PremiumItems.Add(item.ID, item);
        }

        //token items
        foreach (var item in LoginResponseContainer.LoginResponse.SlotTokensPremiumPackage.Items)
        {
            PremiumItems.Add(item.ID, item);
        }
    }

    /// <summary>
    /// Gets the formatted price for a given item Id, for purchasing purposes. Requires IAP manager to be init
    /// </summary>
    public string GetFormattedPrice(string itemId)
    {
        // Throws KeyNotFoundException when itemId is not among the IAP manager's products; callers
        // pass lower-cased IDs.
        string formattedPrice = IAPManager.Products[itemId].FormattedPrice;
		return formattedPrice;
	}

    public string GetCurrencyCode(string itemId)
    {
        return IAPManager.Products[itemId].CurrencyCode;
    }

    protected override void OnDestroy()
    {
        // Listeners are cleared only outside the editor, and only while this object and its
        // GameObject are still alive.
        if (this && gameObject && !UnityEngine.Application.isEditor && IAPManager != null)
            IAPManager.ClearEventListeners();
    }

    /// <summary>
    /// Changes all of the product IDs to lower case, so that they match the lower-cased ids used when buying.
    /// </summary>
    private void SetProductIdsToLowerCase()
    {
        // cash items
        foreach (var item in LoginResponseContainer.LoginResponse.CashStorePremiumPackage.Items)
        {
            item.ID = item.ID.ToLower();
        }

        //spin items
        foreach (var item in LoginResponseContainer.LoginResponse.SpinStorePremiumPackage.Items)
        {
            item.ID = item.ID.ToLower();
        }

        //out of cash items
        foreach (var item in LoginResponseContainer.LoginResponse.OutOfCashPremiumPackage.Items)
        {
            item.ID = item.ID.ToLower();
        }

        //out of spin items
        foreach (var item in LoginResponseContainer.LoginResponse.OutOfSpinsPremiumPackage.Items)
        {
            item.ID = item.ID.ToLower();
        }

        //spin token items
        foreach (var item in LoginResponseContainer.LoginResponse.SlotTokensPremiumPackage.Items)
        {
            item.ID = item.ID.ToLower();
        }
    }

    /// <summary>
    /// Buys an in-game item.
    /// </summary>
    /// <param name="item">Id</param>
    /// <param name="type">Type</param>
    /// <param name="purchaseTrigger">Purchase Trigger</param>
    /// <param name="purchaseTriggerData">Purchase Trigger Data</param>
    /// <param name="callback">Callback</param>
    public void BuyItem(string item, InAppType type, IAPManagerBase.PurchaseTriggerType purchaseTrigger, string purchaseTriggerData, Action<InAppPurchaseResponse> callback = null)
    {
        // Lower-cased to match the IDs set by SetProductIdsToLowerCase.
        item = item.ToLower();
        Debugger.Log(string.Format("Buying item {0} of type {1}", item, type), Debugger.LogLevelType.Log);

	    //save the type of input we were using before opening the shop so we can restore that once we're done
	    _currentInputType = LegacyInputManager.Instance.CurrentInputMode;
	    LegacyInputManager.Instance.SetInputMode(InputMode.None,true);

		LoadingIcon.Instance.Show();
		DarkBackgrounds.Instance.Show(DarkBackgrounds.BackgroundType.PopupBackground);
		
		// Stored rather than passed down because the result arrives later through
		// OnReceivedPurchaseResponse.
		_currentCallback = callback;

		IAPManager.BuyItem(item, type, purchaseTrigger, purchaseTriggerData);
	}

    /// <summary>
    /// Called when we receive a response from the server.
    /// </summary>
    /// <param name="inAppPurchaseResponse"></param>
    private void OnServerPurchaseValidationResponse(InAppPurchaseResponse inAppPurchaseResponse)
    {
        LoadingIcon.Instance.Hide();
        DarkBackgrounds.Instance.Close(DarkBackgrounds.BackgroundType.PopupBackground);

        // A null response does not restore the input mode, so input stays as BuyItem left it.
        if (inAppPurchaseResponse == null)
        {
            UnityEngine.Debug.LogError("OnServerPurchaseValidationResponse: Received null response.");
        }
        else
        {
            if (inAppPurchaseResponse.IsValid == false)
            {
                Debugger.Log("IAP invalid response from server: " + inAppPurchaseResponse.Result, Debugger.LogLevelType.Log);
            }

            if (LegacyInputManager.Instance != null)
            {
                LegacyInputManager.Instance.ClearInputLock();
                LegacyInputManager.Instance.SetInputMode(_currentInputType, false);
            }
        }

        // The callback is cleared after it is invoked, so a throwing callback leaves it in place
        // for the next response.
        if (_currentCallback != null)
        {
            _currentCallback(inAppPurchaseResponse);
            _currentCallback = null;
        }
        else
        {
            // Without a callback from BuyItem, the GUI manager handles the result.
            GUIManager.Instance.OnPurchaseResponse(inAppPurchaseResponse);
        }
    }

    /// <summary>
    /// Specifies the type of out of cash package.
    /// </summary>
    public enum OutOfCashPackageType
    {
        Pack1,
        Pack2,
        Pack3,
        Pack4,
        Pack5
    }

    /// <summary>
    /// Sets the current product for the out of cash popup. This is required to
    /// identify the correct product in case the player navigates through the
    /// multiple screens and the store ends up in an "out of cash" screen.
    /// </summary>
    /// <param name="type"></param>
    public void SetOutOfCashProduct(OutOfCashPackageType type)
    {
        // Leaves OutOfCashProduct and OutOfCashAmount unchanged when the pack does not have an
        // item at this index.
        if (!IAPManager.IsInit
            || LoginResponseContainer.LoginResponse.OutOfCashPremiumPackage == null
            || LoginResponseContainer.LoginResponse.OutOfCashPremiumPackage.Items.Count <= (int) type)
            return;

        // The enum value is the item index: Pack1 is item 0 and Pack5 is item 4.
        var premiumItem = LoginResponseContainer.LoginResponse.OutOfCashPremiumPackage.Items[(int) type];
        OutOfCashAmount = premiumItem.Amount;
        OutOfCashProduct = IAPManager.Products[premiumItem.ID];
    }

    /// <summary>
    /// Checks the server response after the player attempts to purchase something. Will show a popup if the player does not
    /// have enough cash. Also reports whether the player can proceed with the spin or not.
    /// Returns true if the player can proceed.
    /// </summary>
    public bool CheckPurchaseResponse(BaseServerResponse response, int cashNeeded)
    {
        //If connection failure
        if (response == null || response.IsConnectionFailure)
        {
	        GUIManager.Instance.ShowSimpleTextPopup(SimpleTextPopup.MessageTextType.ConnectionFailure, false, 3f);
            return false;
        }

        //If Player doesn't have enough cash
        if (response.ErrorCode == ErrorCodeType.NotEnoughCash)
        {
            AudioManager.Instance.PlayFX(AudioManager.SoundFXType.NotEnoughCash);
            if (response.PlayerState != null)
				GUIManager.Instance.TopMenuCash.UpdateCash(response.PlayerState.Cash, false, false);

            // A theft in the news takes priority over offering a pack.
            NewsItem theft = GetTheftNews(response);

            if (theft == null)
                ShowOutOfCashPopup(cashNeeded);
            else
                ShowOutOfCashTheftPopup(theft);

            return false;
        }
        else
        {
            if (!response.IsValid)
            {
                UnityEngine.Debug.LogWarning("Purchase response failed; invalid server response.");
                return false;
            }
        }

        return true;
    }

    private NewsItem GetTheftNews(BaseServerResponse response)
    {
        if (response == null || response.News == null)
            return null;

        foreach (NewsItem n in response.News)
        {
            // Only the first steal item is returned.
            if (n.Type == NewsType.Steal)
                return n;
        }

        return null;
    }

    private void ShowOutOfCashTheftPopup(NewsItem theft)
    {
        GUIManager.Instance.ShowOutOfCashTheft(theft);
    }

    /// <summary>
    /// Shows out of cash popup that allows you to buy in-app purchases.
    /// </summary>
    /// <param name="missingCash">Amount player needs after the purchase to be able to proceed</param>
    private void ShowOutOfCashPopup(int missingCash)
    {
        var pack = LoginResponseContainer.LoginResponse.OutOfCashPremiumPackage;
        // All five packs are needed because the selection below reads items 0 to 3 and falls back
        // to Pack5.
        if (!IAPManager.IsInit || pack == null || pack.Items == null || pack.Items.Count < 5)
        {
            StartCoroutine(GUIManager.Instance.SimpleTextPopup.Show(SimpleTextPopup.MessageTextType.NotEnoughCashAndIAPNotWorking, false, 3f));
            return;
        }

        var items = pack.Items;

        // Assumes item amounts ascend; the first pack covering missingCash is chosen. With amounts
        // 100, 500, 1000, 5000, a shortfall of 600 picks Pack3 and 9000 picks Pack5.
        if (missingCash <= items[0].Amount)
            GUIManager.Instance.ShowOutOfCash(OutOfCashPackageType.Pack1);
        else if (missingCash <= items[1].Amount)
            GUIManager.Instance.ShowOutOfCash(OutOfCashPackageType.Pack2);
        else if (missingCash <= items[2].Amount)
            GUIManager.Instance.ShowOutOfCash(OutOfCashPackageType.Pack3);
        else if (missingCash <= items[3].Amount)
            GUIManager.Instance.ShowOutOfCash(OutOfCashPackageType.Pack4);
        else
            GUIManager.Instance.ShowOutOfCash(OutOfCashPackageType.Pack5);
    }

    public override void Init()
    {
    }
}
