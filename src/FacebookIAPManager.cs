/*
 * Runs a Facebook purchase in three stages. First it asks the game server client to open a
 * purchase and return a request id. Next it opens the Facebook pay dialog with an item descriptor
 * URL and that id. Last it polls the server for the purchase status and passes the final response
 * to the base class. The item id and request id are kept in fields between callbacks, so only one
 * purchase can be in flight; a second Buy overwrites both. Setup marks the manager ready only if
 * the Facebook proxy reports a login, and prices every package item as its tier plus ".00" in USD.
 */
using System;
using Facebook.Unity;
using MideRel;
using MideRel.Extensions;
using MideRel.Utils;
using Newtonsoft.Json.Linq;

public class FacebookIAPManager : IAPManagerBase
{
    /// <summary>
    /// PurchaseCallback compares these against the "status" field of the Facebook pay result. Only
    /// completed and initiated are matched there.
    /// </summary>
    public const string FBJS_STATUS_COMPLETED = "completed";
    public const string FBJS_STATUS_FAILED    = "failed";
    public const string FBJS_STATUS_INITIATED = "initiated";

    public const string FBJS_STATUS_CONNECTED = "connected";

    private string _currentItemId; // used for post-buy
    private string _currentRequestId; // used for post-buy


    /// <summary>
    /// Picks the descriptor page by the server the client targets, and Buy fills {0} with the item
    /// id. An unlisted server type yields an empty string, so string.Format then produces an empty
    /// URL.
    /// </summary>
    private string ITEM_UNFORMATTED_URL {
        get {
            switch (JellySingletonHolder<ICKMClient, CKMClient>.Instance.TargetServer) {
            case CKMClient.ServerType.Production:
            case CKMClient.ServerType.Review:
            case CKMClient.ServerType.AWSProd:
                return "https://prod.storefront.example/fb/fbitemdescriptor.aspx?ItemID={0}";
            case CKMClient.ServerType.Development:
            case CKMClient.ServerType.Local:
            case CKMClient.ServerType.AWSDev:
                return "https://dev.storefront.example/fb/fbitemdescriptor.aspx?ItemID={0}";
            default:
                return string.Empty;
            }
        }
    }

    protected override void PlatformInitialize()
    {
        // Readiness follows the Facebook login state. If there is no login, the base BuyItem
        // rejects every purchase with its error response.
        IsInit = FacebookProxy.Instance.IsLoggedIn;

        PopulateProductList();
    }

    private void PopulateProductList()
    {
        // Products is written through the indexer, so an ID that appears in more than one package
        // keeps the entry from the last loop. A PriceTier of 5 becomes the price text "5.00".
        foreach (PremiumItem item in LoginResponseContainer.LoginResponse.CashStorePremiumPackage.Items)
        {
            item.Type = InAppType.Cash;
            Products[item.ID] = new ShopProduct(item.ID, String.Format("{0}.00", item.PriceTier), "USD");
        }

        foreach (PremiumItem item in LoginResponseContainer.LoginResponse.SpinStorePremiumPackage.Items)
        {
            item.Type = InAppType.Spins;
            Products[item.ID] =  new ShopProduct(item.ID, String.Format("{0}.00", item.PriceTier), "USD");
        }


        foreach (PremiumItem item in LoginResponseContainer.LoginResponse.OutOfCashPremiumPackage.Items)
        {
            item.Type = InAppType.Cash;
            Products[item.ID] = new ShopProduct(item.ID, String.Format("{0}.00", item.PriceTier), "USD");
        }

        foreach (PremiumItem item in LoginResponseContainer.LoginResponse.OutOfSpinsPremiumPackage.Items)
        {
            item.Type = InAppType.Spins;
            Products[item.ID] =  new ShopProduct(item.ID, String.Format("{0}.00", item.PriceTier), "USD");
        }

        foreach (PremiumItem item in LoginResponseContainer.LoginResponse.SlotTokensPremiumPackage.Items)
        {
            item.Type = InAppType.SlotSpins;
            Products[item.ID] = new ShopProduct(item.ID, String.Format("{0}.00", item.PriceTier), "USD");
        }
    }

    protected override void RegisterEvents()
    {
    }

    protected override void Buy(string itemId)
    {
        // Stored because the server callback receives only the pre-purchase response and has no
        // item id of its own.
        _currentItemId = itemId;
        JellySingletonHolder<ICKMClient, CKMClient>.Instance.InitFacebookPurchase(itemId, OnFacebookPurchaseInitCallback);
    }

    private void OnFacebookPurchaseInitCallback(FacebookPrePurchaseResponse facebookPrePurchaseResponse)
    {
        // An invalid pre-purchase response ends the attempt here. No failure or cancel call is
        // made, so OnReceivedPurchaseResponse is not raised for it.
        if (!facebookPrePurchaseResponse.IsValid)
        {
            return;
        }
        _currentRequestId = facebookPrePurchaseResponse.PurchaseID;
        FacebookProxy.Instance.BuyItem(string.Format(ITEM_UNFORMATTED_URL, _currentItemId), _currentRequestId, PurchaseCallback);
    }

    private void PurchaseCallback(FBResult result)
    {
        if (result.Error != null)
        {            
            OnPurchaseFailed(result.Error);
            return;    
        }

        // JObject.Parse throws if the result text is not a JSON object.
        JObject facebookPayResult = JObject.Parse(result.Text);

        JToken p;
        if (facebookPayResult.TryGetValue("status", out p))
        {
            // Completed and initiated both start server status polling with the same arguments.
            // Initiated also shows the payment-initiated message.
            switch (p.ToString()) {
            case FBJS_STATUS_COMPLETED:
                JellySingletonHolder<ICKMClient, CKMClient>.Instance.GetFacebookPurchaseStatus(_currentRequestId, true,
                    OnFacebookPurchaseCallback);
                return;

            case FBJS_STATUS_INITIATED:
                JellySingletonHolder<ICKMClient, CKMClient>.Instance.GetFacebookPurchaseStatus(_currentRequestId, true,
                    OnFacebookPurchaseCallback);
                GUIManager.Instance.ShowPaymentInitiatedMessage();

                return;
            }
        }

        // Reached only when there is no status, or a status other than completed or initiated. The
        // error code 1383010 goes to OnPurchaseCancelled; any other code goes to OnPurchaseFailed.
        if (facebookPayResult.TryGetValue("error_code", out p))
        {
            if (p.ToString().Equals("1383010"))
            {
                OnPurchaseCancelled("User cancelled out of payment flow");
            }
            else
            {
                OnPurchaseFailed("FB purchase error code = " + p);
            }
            return;
        }

        // Neither a matched status nor an error_code was present, so the raw text is logged as the
        // failure reason.
        OnPurchaseFailed("Unknown fb purchase error " + result.Text);
    }

    private void OnFacebookPurchaseCallback(InAppPurchaseResponse facebookPrePurchaseResponse)
    {
        // A CommandNotReceived answer re-queries the status, now passing false. This repeats with
        // no count limit until a different error code comes back.
        if (facebookPrePurchaseResponse.ErrorCode == ErrorCodeType.CommandNotReceived)
        {
            JellySingletonHolder<ICKMClient, CKMClient>.Instance.GetFacebookPurchaseStatus(_currentRequestId, false,
                OnFacebookPurchaseCallback);
        }
        else
        {
            OnServerPurchaseValidationResponse(facebookPrePurchaseResponse);
        }
    }

    private void PaymentSuccessHandler()
    {
        // Asks the server for the item's info and routes the answer through the same validation
        // path as a purchase response.
        JellySingletonHolder<ICKMClient, CKMClient>.Instance.GetPremiumItemInfo(_currentItemId, OnServerPurchaseValidationResponse);
    }
    public override void ClearEventListeners()
    {
    }
}
