// Stand-in for the store SDK: payments are unpaid, so every purchase fails unless a test sets PaymentsSucceed.
using System;
using System.Collections.Generic;
using System.Text.Json;

public static class Store
{
    static int lastOrder;

    public static bool PaymentsSucceed { get; set; }

    public static event Action<PurchaseEvent> onPurchaseComplete;
    public static event Action<string> onPurchaseFailed;

    public static void InitiatePurchase(string itemId)
    {
        if (!PaymentsSucceed)
        {
            if (onPurchaseFailed != null) onPurchaseFailed(itemId);
            return;
        }
        string json = JsonSerializer.Serialize(new Dictionary<string, object> { { "orderId", (++lastOrder).ToString() }, { "productId", itemId }, { "purchaseTime", DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() }, { "purchaseState", 0 } });
        string receipt = JsonSerializer.Serialize(new Dictionary<string, string> { { "json", json }, { "signature", "" } });
        // The item's price is 0 with no currency and the signature is empty, unlike a real store's
        // receipt.
        if (onPurchaseComplete != null) onPurchaseComplete(new PurchaseEvent(new PurchasableItem(itemId, 0m, ""), receipt));
    }
}
