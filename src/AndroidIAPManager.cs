using System.Collections.Generic;

/// <summary>
/// In-app purchases through Google Play billing. The store's products are queried for the login's
/// premium packages; a purchase the player paid for gives a receipt and its signature, which go to
/// the game server (v3.2/googlestore) for validation; once the server credited it, the purchase is
/// consumed so it can be bought again. Paid purchases left unconsumed (the app stopped before the
/// server answered) are sent again at the next start.
/// </summary>
public class AndroidIAPManager : IAPManagerBase
{
    #region Constants

    /// <summary>
    /// The app's licence key for the billing service.
    /// </summary>
    private const string BILLING_PUBLIC_KEY = "";
    #endregion

    #region Variables

    private bool _areEventsRegistered;
    #endregion

    #region IAPManagerBase

    protected override void RegisterEvents()
    {
        if (_areEventsRegistered)
        {
            return;
        }
        _areEventsRegistered = true;

        GooglePlayBilling.BillingSupported += OnBillingSupported;
        GooglePlayBilling.QueryInventorySucceeded += OnQueryInventorySucceeded;
        GooglePlayBilling.QueryInventoryFailed += ProductListFailed;
        GooglePlayBilling.PurchaseSucceeded += OnPurchaseSucceeded;
        GooglePlayBilling.PurchaseFailed += OnPurchaseFailed;
        GooglePlayBilling.ConsumeSucceeded += OnConsumeSucceeded;
        GooglePlayBilling.ConsumeFailed += OnConsumeFailed;
    }

    protected override void PlatformInitialize()
    {
        GooglePlayBilling.Init(BILLING_PUBLIC_KEY);
    }

    protected override void Buy(string item)
    {
        GooglePlayBilling.Purchase(item, string.Empty);
    }

    public override void ClearEventListeners()
    {
        if (!_areEventsRegistered)
        {
            return;
        }
        _areEventsRegistered = false;

        GooglePlayBilling.BillingSupported -= OnBillingSupported;
        GooglePlayBilling.QueryInventorySucceeded -= OnQueryInventorySucceeded;
        GooglePlayBilling.QueryInventoryFailed -= ProductListFailed;
        GooglePlayBilling.PurchaseSucceeded -= OnPurchaseSucceeded;
        GooglePlayBilling.PurchaseFailed -= OnPurchaseFailed;
        GooglePlayBilling.ConsumeSucceeded -= OnConsumeSucceeded;
        GooglePlayBilling.ConsumeFailed -= OnConsumeFailed;
    }

    /// <summary>
    /// A server answer that comes before the products are known waits in the queue (replayed once
    /// they are).
    /// </summary>
    public override void OnServerPurchaseValidationResponse(InAppPurchaseResponse inAppPurchaseResponse)
    {
        if (!IsInit)
        {
            ServerResponseQueue.Enqueue(inAppPurchaseResponse);
            return;
        }
        base.OnServerPurchaseValidationResponse(inAppPurchaseResponse);
    }
    #endregion

    #region Billing Callbacks

    private void OnBillingSupported()
    {
        GooglePlayBilling.QueryInventory(GetProductList().ToArray());
    }

    private void OnQueryInventorySucceeded(List<GooglePlayBillingProduct> products, List<GooglePlayBillingPurchase> ownedPurchases)
    {
        foreach (GooglePlayBillingProduct product in products)
        {
            Products[product.ProductId] = new ShopProduct(product.ProductId, product.Price, product.CurrencyCode);
        }

        IsInit = true;
        DidFailRetrieveProducts = false;
        Debugger.Log(string.Format("AndroidIAP: {0} products", Products.Count), Debugger.LogLevelType.Log);

        while (ServerResponseQueue.Count > 0)
        {
            OnServerPurchaseValidationResponse(ServerResponseQueue.Dequeue());
        }

        // Paid earlier, never credited: the server gets the receipt again.
        foreach (GooglePlayBillingPurchase purchase in ownedPurchases)
        {
            SendReceipt(purchase);
        }
    }

    private void OnPurchaseSucceeded(GooglePlayBillingPurchase purchase)
    {
        Debugger.Log("AndroidIAP: paid for " + purchase.ProductId + ", validating with the server", Debugger.LogLevelType.Log);
        SendReceipt(purchase);
    }

    private void OnConsumeSucceeded(GooglePlayBillingPurchase purchase)
    {
        Debugger.Log("AndroidIAP: consumed " + purchase.ProductId, Debugger.LogLevelType.Log);
    }

    private void OnConsumeFailed(string error)
    {
        Debugger.Log("AndroidIAP: consume failed: " + error, Debugger.LogLevelType.Error);
    }
    #endregion

    #region Private Functions

    private void SendReceipt(GooglePlayBillingPurchase purchase)
    {
        CKMClient.Instance.HandleGoogleStorePurchase(purchase.ProductId, purchase.OriginalJson, purchase.Signature,
            response => OnGoogleStoreResponse(purchase, response));
    }

    /// <summary>
    /// Once the server answered (credited or refused), the purchase is consumed. A failed connection
    /// leaves it owned, to be sent again at the next start.
    /// </summary>
    private void OnGoogleStoreResponse(GooglePlayBillingPurchase purchase, InAppPurchaseResponse response)
    {
        if (response == null)
        {
            response = new InAppPurchaseResponse { ErrorCode = ErrorCodeType.InvalidRequest, IsConnectionFailure = true };
        }

        if (!response.IsConnectionFailure)
        {
            GooglePlayBilling.ConsumeProduct(purchase.ProductId);
        }

        if (string.IsNullOrEmpty(response.PremiumItemId))
        {
            response.PremiumItemId = purchase.ProductId;
        }
        OnServerPurchaseValidationResponse(response);
    }
    #endregion
}
