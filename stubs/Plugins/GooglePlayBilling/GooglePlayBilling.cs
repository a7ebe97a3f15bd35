// Stand-in for the Google Play in-app billing SDK: a local store with no network; it answers unpaid (the payment is declined) unless a test's own call sets it paid.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// One product of the store's catalogue.
/// </summary>
public class GooglePlayBillingProduct
{
    public string ProductId;
    public string Price;
    public string CurrencyCode;
}

/// <summary>
/// One paid purchase: the receipt (the order as JSON) and its signature, which the game hands to its
/// server.
/// </summary>
public class GooglePlayBillingPurchase
{
    public string OrderId;
    public string ProductId;
    public string PurchaseToken;
    public string DeveloperPayload;
    public long PurchaseTime;
    public string OriginalJson;
    public string Signature;
}

/// <summary>
/// The billing service. Every answer comes through the events, at once.
/// </summary>
public static class GooglePlayBilling
{
    /// <summary>
    /// The message and code of a purchase that was not paid for.
    /// </summary>
    public const string PAYMENT_DECLINED_MESSAGE = "Payment declined. (response: 6:Error)";
    public const int PAYMENT_DECLINED_RESPONSE = 6;

    private const string PACKAGE_NAME = "com.standin.game";
    private const string DEFAULT_PRICE = "0.99";
    private const string DEFAULT_CURRENCY = "USD";

    #region Events

    public static event Action BillingSupported;
    public static event Action<List<GooglePlayBillingProduct>, List<GooglePlayBillingPurchase>> QueryInventorySucceeded;
    public static event Action<string> QueryInventoryFailed;
    public static event Action<GooglePlayBillingPurchase> PurchaseSucceeded;
    public static event Action<string, int> PurchaseFailed;
    public static event Action<GooglePlayBillingPurchase> ConsumeSucceeded;
    public static event Action<string> ConsumeFailed;
    #endregion

    #region Variables

    /// <summary>
    /// Paid purchases not consumed yet, by product id.
    /// </summary>
    private static readonly Dictionary<string, GooglePlayBillingPurchase> _owned = new Dictionary<string, GooglePlayBillingPurchase>();
    private static int _orderCount;
    #endregion

    /// <summary>
    /// The test-only switch: when true, the player pays for every purchase. Off (unpaid) by default;
    /// the game never sets it.
    /// </summary>
    public static bool IsPaid { get; set; }

    public static bool IsInitialized { get; private set; }

    #region Public Functions

    public static void Init(string publicKey)
    {
        IsInitialized = true;
        Debug.Log("GooglePlayBilling: billing supported");
        if (BillingSupported != null)
        {
            BillingSupported();
        }
    }

    /// <summary>
    /// Answers each requested product id with a product, and the owned purchases not consumed yet.
    /// </summary>
    public static void QueryInventory(string[] productIds)
    {
        if (!IsInitialized)
        {
            if (QueryInventoryFailed != null)
            {
                QueryInventoryFailed("Billing is not initialized");
            }
            return;
        }

        var products = new List<GooglePlayBillingProduct>();
        if (productIds != null)
        {
            foreach (string id in productIds)
            {
                products.Add(new GooglePlayBillingProduct { ProductId = id, Price = DEFAULT_PRICE, CurrencyCode = DEFAULT_CURRENCY });
            }
        }

        if (QueryInventorySucceeded != null)
        {
            QueryInventorySucceeded(products, new List<GooglePlayBillingPurchase>(_owned.Values));
        }
    }

    /// <summary>
    /// Unpaid (the plain case): the payment is declined. Paid: a receipt for the product.
    /// </summary>
    public static void Purchase(string productId, string developerPayload)
    {
        if (!IsInitialized || string.IsNullOrEmpty(productId))
        {
            RaisePurchaseFailed("Billing is not initialized", 6);
            return;
        }

        if (!IsPaid)
        {
            Debug.Log("GooglePlayBilling: purchase of " + productId + " not paid");
            RaisePurchaseFailed(PAYMENT_DECLINED_MESSAGE, PAYMENT_DECLINED_RESPONSE);
            return;
        }

        if (_owned.ContainsKey(productId))
        {
            RaisePurchaseFailed("Item already owned. (response: 7)", 7);
            return;
        }

        _orderCount++;
        var purchase = new GooglePlayBillingPurchase
        {
            OrderId = string.Format("GPA.STANDIN-{0}-{1:D4}", DateTime.UtcNow.Ticks, _orderCount),
            ProductId = productId,
            PurchaseToken = Guid.NewGuid().ToString("N"),
            DeveloperPayload = developerPayload ?? string.Empty,
            PurchaseTime = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds()
        };
        purchase.OriginalJson = JsonConvert.SerializeObject(new Dictionary<string, object>
        {
            { "orderId", purchase.OrderId },
            { "packageName", PACKAGE_NAME },
            { "productId", purchase.ProductId },
            { "purchaseTime", purchase.PurchaseTime },
            { "purchaseState", 0 },
            { "developerPayload", purchase.DeveloperPayload },
            { "purchaseToken", purchase.PurchaseToken }
        });
        purchase.Signature = Sign(purchase.OriginalJson);
        _owned[productId] = purchase;

        Debug.Log("GooglePlayBilling: purchase of " + productId + " paid, order " + purchase.OrderId);
        if (PurchaseSucceeded != null)
        {
            PurchaseSucceeded(purchase);
        }
    }

    /// <summary>
    /// Consumes an owned purchase so the product can be bought again.
    /// </summary>
    public static void ConsumeProduct(string productId)
    {
        GooglePlayBillingPurchase purchase;
        if (productId == null || !_owned.TryGetValue(productId, out purchase))
        {
            if (ConsumeFailed != null)
            {
                ConsumeFailed("Item not owned: " + productId);
            }
            return;
        }

        _owned.Remove(productId);
        if (ConsumeSucceeded != null)
        {
            ConsumeSucceeded(purchase);
        }
    }

    /// <summary>
    /// The signature of a receipt: base64 of its SHA-256 hash.
    /// </summary>
    public static string Sign(string receipt)
    {
        using (SHA256 sha = SHA256.Create())
        {
            return Convert.ToBase64String(sha.ComputeHash(Encoding.UTF8.GetBytes(receipt ?? string.Empty)));
        }
    }
    #endregion

    private static void RaisePurchaseFailed(string error, int response)
    {
        if (PurchaseFailed != null)
        {
            PurchaseFailed(error, response);
        }
    }
}
