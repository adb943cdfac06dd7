// Stand-in for the store SDK: an item that can be bought.
public class PurchasableItem
{
    public string Id { get; private set; }
    public decimal priceInLocalCurrency { get; private set; }
    public string isoCurrencySymbol { get; private set; }

    public PurchasableItem(string id, decimal price, string currency)
    {
        Id = id;
        priceInLocalCurrency = price;
        isoCurrencySymbol = currency;
    }
}
