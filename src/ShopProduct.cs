/// <summary>
/// Plain record of a store item id, its display price text and currency code, filled by the
/// constructor.
/// </summary>
public class ShopProduct
{
    public string ID;
    public string FormattedPrice;
    public string CurrencyCode;

    public ShopProduct(string id, string formattedPrice, string currencyCode)
    {
        ID = id;
        FormattedPrice = formattedPrice;
        CurrencyCode = currencyCode;
    }


}
