/*
 * Holds the platform-independent side of in-app purchasing: a product table keyed by item id, the
 * details of the current purchase, and analytics for each stage. Subclasses supply RegisterEvents,
 * PlatformInitialize and Buy. Initialize calls the first two in that order. BuyItem checks the
 * request, copies the item's data from the login response's premium packages, logs that the popup
 * opened, and only then calls Buy. Platform code reports back through
 * OnServerPurchaseValidationResponse, OnPurchaseFailed or OnPurchaseCancelled. These log the
 * outcome and end by raising OnReceivedPurchaseResponse. GenerateFakeProducts fills the table with
 * guessed prices and replays queued server responses.
 */
using System;
using System.Collections.Generic;
using MideRel;

public abstract class IAPManagerBase
{
    private const string RETRY_DEBUG_TEXT = "Retrying in-app purchase initialization. Attempt count: {0}";
    private const string FAILED_INIT_DEBUG_TEXT = "Failed to initialize in app purchases.";
    /// <summary>
    /// RetryInitialize gives up only when _tryCount is greater than this value. Counts 0 to 3 each
    /// retry, so PlatformInitialize is re-run four times, and the fifth call stops.
    /// </summary>
    private const int MAX_INIT_TRIES = 3;

    /// <summary>
    /// Matched as a substring in OnPurchaseFailed. A failure message containing it is logged as a
    /// cancellation instead.
    /// </summary>
    private const string GOOGLE_IAP_CANCEL_ERROR = "User canceled. (response: -1005:User cancelled)";

    public enum PurchaseTriggerType
    {
        None,
        Store,
        PromoPopup,
        Popup,
        SlotMachine,
        WebPage
    }

    /// <summary>
    /// Item id to display product. BuyItem rejects any id that is not a key here.
    /// </summary>
    public readonly Dictionary<string, ShopProduct> Products = new Dictionary<string, ShopProduct>();

    /// <summary>
    /// GenerateFakeProducts empties this queue in arrival order, feeding each entry to
    /// OnServerPurchaseValidationResponse after setting IsInit.
    /// </summary>
    public readonly Queue<InAppPurchaseResponse> ServerResponseQueue = new Queue<InAppPurchaseResponse>();
    /// <summary>
    /// A single shared instance is passed to listeners whenever BuyItem rejects a request. Its
    /// PremiumItemId is empty, so the lookup in OnServerPurchaseValidationResponse cannot match a
    /// product by it.
    /// </summary>
    private readonly InAppPurchaseResponse _fakeErrorResponse = new InAppPurchaseResponse
    {
        ErrorCode = ErrorCodeType.InvalidRequest,
        PremiumItemId = string.Empty
    };

    /// <summary>
    /// Private and never reset, so the retry limit applies across the whole life of the instance.
    /// </summary>
    private int _tryCount;

    /// <summary>
    /// Set by BuyItem. While empty, OnServerPurchaseValidationResponse rebuilds the purchase
    /// details from the response's PremiumItemId.
    /// </summary>
    protected string _currentItem;

    protected InAppType _currentType;
    private float _currentPrice;
    private int _currentAmount;
    private float _currentOldPrice;
    private int _currentDiscountPrecent;
    private int _currentFreeAmount;
    private PurchaseTriggerType _currentPurchaseTrigger;

    // holds the analytics 'where' value of the buy button.

    private string _currentPurchaseTriggerData = string.Empty;

    /// <summary>
    /// Raised at the end of every path through OnServerPurchaseValidationResponse, including the
    /// one where the item cannot be found.
    /// </summary>
    public System.Action<InAppPurchaseResponse> OnReceivedPurchaseResponse;

    protected IAPManagerBase()
    {
    }

    public bool DidFailRetrieveProducts { get; protected set; }

    public bool IsInit { get; protected set; }

    public void Initialize()
    {
        RegisterEvents();
        PlatformInitialize();
    }

    protected abstract void PlatformInitialize();

    protected abstract void RegisterEvents();

    protected abstract void Buy(string item);

    /// <summary>
    /// Trace: the first call logs attempt 0, sees 0 &gt; 3 is false, raises the count to 1 and
    /// re-runs PlatformInitialize. A call made with the count at 4 sets DidFailRetrieveProducts and
    /// stops.
    /// </summary>
    protected void RetryInitialize()
    {
        Debugger.Log(string.Format(RETRY_DEBUG_TEXT, _tryCount), Debugger.LogLevelType.Log);
        if (_tryCount > MAX_INIT_TRIES)
        {
            DidFailRetrieveProducts = true;
            Debugger.Log(FAILED_INIT_DEBUG_TEXT, Debugger.LogLevelType.Error);
            return;
        }

        _tryCount++;
        PlatformInitialize();
    }

    /// <summary>
    /// Any failed check answers with the shared error response instead of starting a purchase. That
    /// covers: this manager or ShopManager not ready, an empty id, a failed product load, an id
    /// missing from Products, or an id not in any login package.
    /// </summary>
    public void BuyItem(string itemId, InAppType type, PurchaseTriggerType purchaseTrigger, string purchaseTriggerData = "")
    {
        if (!IsInit || !ShopManager.Instance.IsInit || string.IsNullOrEmpty(itemId) || DidFailRetrieveProducts || !Products.ContainsKey(itemId))
        {
            OnServerPurchaseValidationResponse(_fakeErrorResponse);
            return;
        }

        Debugger.Log("item id: " + itemId);

        PremiumItem item = GetPremiumItem(itemId);
        if (item == null)
        {
            OnServerPurchaseValidationResponse(_fakeErrorResponse);
            return;
        }

        // These fields feed every later analytics event for this purchase: approved, failed or
        // cancelled. They must be set before Buy runs.
        _currentItem = itemId;
        _currentType = type;
        _currentPrice = item.PriceTier;
        _currentAmount = item.Amount;
        _currentDiscountPrecent = item.ItemDiscountAmount;
        _currentFreeAmount = item.ItemAmountFree;
        _currentOldPrice = item.OldItemPrice;
        _currentPurchaseTrigger = purchaseTrigger;
        _currentPurchaseTriggerData = purchaseTriggerData;

        AnalyticsManager.LogInAppEvent(
            AnalyticsManager.ComplexEventType.InApp_Purchase_Popup_Opened,
            itemId,
            type,
            _currentPrice,
            _currentAmount,
            _currentPurchaseTrigger,
            _currentPurchaseTriggerData,
            string.Empty,
            _currentOldPrice,
            _currentDiscountPrecent,
            _currentFreeAmount,
            AnalyticsManager.ExtraData.Empty);

        Buy(itemId);
    }

    /// <summary>
    /// Called from platform implementations to deliver the server validation callback.
    /// </summary>
    /// <param name="inAppPurchaseResponse">The returned purchase response from the server.</param>
    public virtual void OnServerPurchaseValidationResponse(InAppPurchaseResponse inAppPurchaseResponse)
    {
        // Handles a response that arrives without a preceding BuyItem. The purchase trigger fields
        // are not rebuilt here and keep whatever values they last had.
        if (string.IsNullOrEmpty(_currentItem))
        {
            PremiumItem item = GetPremiumItem(inAppPurchaseResponse.PremiumItemId);

            // With no item found, the response goes to listeners without any analytics event.
            if (item == null)
            {
                Debugger.Log("IAPBase: Got null item on server response & null _currentItem!!!", Debugger.LogLevelType.Error);

                if (OnReceivedPurchaseResponse != null)
                {
                    OnReceivedPurchaseResponse(inAppPurchaseResponse);
                }

                return;
            }

            _currentItem = inAppPurchaseResponse.PremiumItemId;
            _currentType = inAppPurchaseResponse.PurchaseType;
            _currentPrice = item.PriceTier;
            _currentAmount = item.Amount;
            _currentDiscountPrecent = item.ItemDiscountAmount;
            _currentFreeAmount = item.ItemAmountFree;
            _currentOldPrice = item.OldItemPrice;
        }

        // Only a valid response is logged as approved and passed to user tracking. Every response
        // still reaches listeners below.
        if (inAppPurchaseResponse.IsValid)
        {
            AnalyticsManager.LogInAppEvent(
                AnalyticsManager.ComplexEventType.InApp_Purchase_Approved,
                _currentItem,
                _currentType,
                _currentPrice,
                _currentAmount,
                _currentPurchaseTrigger,
                _currentPurchaseTriggerData,
                string.Empty,
                _currentOldPrice,
                _currentDiscountPrecent,
                _currentFreeAmount,
                AnalyticsManager.ExtraData.Empty);

            if (Products.ContainsKey(_currentItem))
            {
                ShopProduct product = Products[_currentItem];
                // The price tier is sent as text, so a tier of 5f is reported as "5" in USD. A
                // tier of zero or less is only logged.
                if (_currentPrice > 0)
                {
                    #pragma warning disable 0184
                    UserTrackingManager.Instance.ReportInAppPurchase((_currentPrice.ToString()), "USD");
                    #pragma warning restore 0184
                    Debugger.Log("ReportInAppPurchase - price tier: " + _currentPrice);
                }
                else
                {
                    Debugger.Log("price tier is 0 or less", Debugger.LogLevelType.Error);
                }
            }
        }

        if (OnReceivedPurchaseResponse != null)
        {
            OnReceivedPurchaseResponse(inAppPurchaseResponse);
        }
    }

    /// <summary>
    /// Searches cash, spins, slot tokens, out-of-cash and out-of-spins packages in that order. The
    /// first item with a matching ID wins.
    /// </summary>
    private PremiumItem GetPremiumItem(string id)
    {
        return GetPremiumItem(id,
                              LoginResponseContainer.LoginResponse.CashStorePremiumPackage.Items,
                              LoginResponseContainer.LoginResponse.SpinStorePremiumPackage.Items,
                              LoginResponseContainer.LoginResponse.SlotTokensPremiumPackage.Items,
                              LoginResponseContainer.LoginResponse.OutOfCashPremiumPackage.Items,
                              LoginResponseContainer.LoginResponse.OutOfSpinsPremiumPackage.Items);
    }

    /// <summary>
    /// Null or empty lists are skipped, and null is returned when no list holds the id. IDs are
    /// compared with ordinal string equality.
    /// </summary>
    private PremiumItem GetPremiumItem(string id, params List<PremiumItem>[] itemLists)
    {
        if (itemLists == null || itemLists.Length == 0)
        {
            return null;
        }
            
        for (int i = 0; i < itemLists.Length; i++)
        {
            List<PremiumItem> itemList = itemLists[i];
            if (itemList == null || itemList.Count == 0)
            {
                continue;
            }
            foreach (PremiumItem item in itemList)
            {
                if (id == item.ID)
                {
                    return item;
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Also stamps each item's Type as a side effect. The order is cash, spins, out-of-cash,
    /// out-of-spins, slot tokens, with duplicates kept. GenerateFakeProducts depends on this order
    /// by index.
    /// </summary>
    protected List<string> GetProductList()
    {
        List<string> items = new List<string>();

        foreach (PremiumItem item in LoginResponseContainer.LoginResponse.CashStorePremiumPackage.Items)
        {
            item.Type = InAppType.Cash;
            items.Add(item.ID);
        }

        foreach (PremiumItem item in LoginResponseContainer.LoginResponse.SpinStorePremiumPackage.Items)
        {
            item.Type = InAppType.Spins;
            items.Add(item.ID);
        }

        foreach (PremiumItem item in LoginResponseContainer.LoginResponse.OutOfCashPremiumPackage.Items)
        {
            item.Type = InAppType.Cash;
            items.Add(item.ID);
        }

        foreach (PremiumItem item in LoginResponseContainer.LoginResponse.OutOfSpinsPremiumPackage.Items)
        {
            item.Type = InAppType.Spins;
            items.Add(item.ID);
        }

        foreach (PremiumItem item in LoginResponseContainer.LoginResponse.SlotTokensPremiumPackage.Items)
        {
            item.Type = InAppType.SlotSpins;
            items.Add(item.ID);
        }
        return items;
    }

    public void ProductListFailed(string error)
    {
        Debugger.Log(string.Format("Failed to get products: {0}", error), Debugger.LogLevelType.Error);
        RetryInitialize();
    }

    /// <summary>
    /// Checks size markers in this order. "_XL_" and "_XXL_" do not contain "_L_", so each marker
    /// maps to one price. For example, an id containing "_M_" yields "1.99". An id with no marker
    /// gets defaultPrice, and a null id throws.
    /// </summary>
    public string GuessFakeItemPrice(string itemId, string defaultPrice)
    {
        if (itemId.Contains("_S_"))
            return "0.99";
        if (itemId.Contains("_M_"))
            return "1.99";
        if (itemId.Contains("_L_"))
            return "4.99";
        if (itemId.Contains("_XL_"))
            return "7.99";
        if (itemId.Contains("_XXL_"))
            return "9.99";
        return defaultPrice;
    }

    private ShopProduct CreateFakeShopProduct(string itemId, string fallbackPrice)
    {
        string formattedPrice = GuessFakeItemPrice(itemId, fallbackPrice);
        return new ShopProduct(itemId, formattedPrice, "USD");
    }

    /// <summary>
    /// Needs at least 17 ids from GetProductList and 5 out-of-cash items, or an index throws
    /// ArgumentOutOfRangeException. The fallback price is used only when an id has no size marker.
    /// Out-of-cash ids also appear in the list, so the fixed prices below overwrite those
    /// list-based entries.
    /// </summary>
    public void GenerateFakeProducts()
    {
        List<PremiumItem> items = LoginResponseContainer.LoginResponse.OutOfCashPremiumPackage.Items;
        List<string> list = GetProductList();

        Products[list[0]] = CreateFakeShopProduct(list[0], "0.99");
        Products[list[1]] = CreateFakeShopProduct(list[1], "1.99");
        Products[list[2]] = CreateFakeShopProduct(list[2], "4.99");
        Products[list[3]] = CreateFakeShopProduct(list[3], "7.99");
        Products[list[4]] = CreateFakeShopProduct(list[4], "9.99");

        Products[list[5]] = CreateFakeShopProduct(list[5], "0.99");
        Products[list[6]] = CreateFakeShopProduct(list[6], "1.99");
        Products[list[7]] = CreateFakeShopProduct(list[7], "4.99");
        Products[list[8]] = CreateFakeShopProduct(list[8], "7.99");
        Products[list[9]] = CreateFakeShopProduct(list[9], "9.99");
        Products[list[10]] = CreateFakeShopProduct(list[10], "11.70");

        Products[list[11]] = CreateFakeShopProduct(list[11], "1.99");
        Products[list[12]] = CreateFakeShopProduct(list[12], "1.99");
        Products[list[13]] = CreateFakeShopProduct(list[13], "1.99");
        Products[list[14]] = CreateFakeShopProduct(list[14], "1.99");
        Products[list[15]] = CreateFakeShopProduct(list[15], "1.99");
        Products[list[16]] = CreateFakeShopProduct(list[16], "1.99");

        Products[items[0].ID] = new ShopProduct(items[0].ID, "0.99", "USD");
        Products[items[1].ID] = new ShopProduct(items[1].ID, "2.99", "USD");
        Products[items[2].ID] = new ShopProduct(items[2].ID, "4.99", "USD");
        Products[items[3].ID] = new ShopProduct(items[3].ID, "9.99", "USD");
        Products[items[4].ID] = new ShopProduct(items[4].ID, "19.99", "USD");

        // Marks the manager ready before replaying queued responses in first-in, first-out order.
        IsInit = true;

        while (ServerResponseQueue.Count > 0)
        {
            OnServerPurchaseValidationResponse(ServerResponseQueue.Dequeue());
        }
        // With this flag set, BuyItem answers every later request with the shared error response.
        DidFailRetrieveProducts = true;
    }

    /// <summary>
    /// Drops the integer and delegates to the single-argument overload.
    /// </summary>
    protected void OnPurchaseFailed(string error, int unused)
    {
        OnPurchaseFailed(error);
    }

    /// <summary>
    /// A null error throws on Contains. The response sent to listeners carries InvalidRequest and a
    /// default PremiumItemId, so the item details come from the current purchase fields.
    /// </summary>
    protected void OnPurchaseFailed(string error)
    {
        if (error.Contains(GOOGLE_IAP_CANCEL_ERROR))
        {
            OnPurchaseCancelled(error);
            return;
        }

        AnalyticsManager.LogInAppEvent(
            AnalyticsManager.ComplexEventType.InApp_Purchase_Fail,
            _currentItem,
            _currentType,
            _currentPrice,
            _currentAmount,
            _currentPurchaseTrigger,
            _currentPurchaseTriggerData,
            error,
            _currentOldPrice,
            _currentDiscountPrecent,
            _currentFreeAmount,
            AnalyticsManager.ExtraData.Empty);

        OnServerPurchaseValidationResponse(new InAppPurchaseResponse { ErrorCode = ErrorCodeType.InvalidRequest });
    }

    /// <summary>
    /// Logs the cancel with the current purchase details, then sends listeners a fresh response
    /// with PurchaseCancelled.
    /// </summary>
    protected void OnPurchaseCancelled(string message)
    {
        AnalyticsManager.LogInAppEvent(
            AnalyticsManager.ComplexEventType.InApp_Purchase_Canceled,
            _currentItem,
            _currentType,
            _currentPrice,
            _currentAmount,
            _currentPurchaseTrigger,
            _currentPurchaseTriggerData,
            message,
            _currentOldPrice,
            _currentDiscountPrecent,
            _currentFreeAmount,
            AnalyticsManager.ExtraData.Empty);

        OnServerPurchaseValidationResponse(new InAppPurchaseResponse { ErrorCode = ErrorCodeType.PurchaseCancelled });
    }

    public abstract void ClearEventListeners();


}
