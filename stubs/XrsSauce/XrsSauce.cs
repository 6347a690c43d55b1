// A stand-in for the store SDK, not the SDK: there is no store here, so billing answers unpaid and a
// purchase never completes, and no price is known, unless a test's own call says otherwise. The SDK
// answers a completed purchase as it answers the game: by message to the behaviours that take it.
using System.Collections.Generic;
using UnityEngine;

public static class XrsSauce
{
    private static readonly Dictionary<string, string> pricesByProduct = new Dictionary<string, string>();
    private static readonly HashSet<string> paidProducts = new HashSet<string>();

    /// <summary>
    /// The store's price for the product, or the empty string when the store gives none.
    /// </summary>
    public static string GetLocalizedProductPrice(string productId)
    {
        string price;
        return pricesByProduct.TryGetValue(productId, out price) ? price : string.Empty;
    }

    /// <summary>
    /// Completes at once, with OnPurchaseComplete(productId), only when a test has paid for the
    /// product; otherwise nothing answers.
    /// </summary>
    public static void Purchase(string productId)
    {
        if (paidProducts.Remove(productId))
        {
            Host.Broadcast("OnPurchaseComplete", productId);
        }
    }

    /// <summary>
    /// For tests: the store gives this price for the product.
    /// </summary>
    public static void SetPrice(string productId, string price)
    {
        pricesByProduct[productId] = price;
    }

    /// <summary>
    /// For tests: the next purchase of the product is paid.
    /// </summary>
    public static void PayNextPurchase(string productId)
    {
        paidProducts.Add(productId);
    }

    /// <summary>
    /// For tests: forgets every price and payment.
    /// </summary>
    public static void Reset()
    {
        pricesByProduct.Clear();
        paidProducts.Clear();
    }
}
