/*
 * ScriptableObject asset holding the product array; GetProduct returns the first productId match
 * or null.
 */
using UnityEngine;

public class StoreProductsList : ScriptableObject
{
    public StoreProduct[] products;

    public StoreProduct GetProduct(string productId)
    {
        foreach (var p in products)
        {
            if (productId == p.productId)
                return p;
        }
        return null;
    }
}
