/*
 * Builds the store UI from a StoreProductsList and answers per-product queries by looking products
 * up by productId. Init must run first, because it stores the GameUi and localisation converter
 * that later lookups and callbacks use, and it creates one StoreCell per product. When no product
 * matches, lookups return fixed fallbacks: null, -1, an empty string, the id itself, or LevelPack.
 * Purchases go through XrsSauce, keyed by each product's unlockIap. The On* callbacks refresh the
 * GameUi after the store state changes.
 */
using System;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.UI;


using Lanvivia.Localisation;

public class StoreController : MonoBehaviour
{
    public ILocalisationConverter LocalisationConverter { get; private set; }
    public StoreCell[] StoreCells { get; private set; }
    public const string DefaultPuckID = "puck_default";

    [SerializeField] private RectTransform storeContentView;
    [SerializeField] private LayoutElement layoutCellPrefab;
    [SerializeField] private StoreCell storeCellPrefab;
    [SerializeField] private StoreProductsList productsList;
    private Game.GameUi gameUi;

    public void Init(Game.GameUi gameUi, ILocalisationConverter locConverter)
    {
        this.gameUi = gameUi;
        LocalisationConverter = locConverter;

        // One cell per product in list order, so StoreCells[i] belongs to products[i].
        StoreCells = new StoreCell[productsList.products.Length];
        for (int i = 0; i < StoreCells.Length; ++i)
        {
            StoreProduct product = productsList.products[i];

            LayoutElement layoutCell = Instantiate(layoutCellPrefab);
            layoutCell.transform.parent = storeContentView;
            // Setting transform.parent keeps the world transform, so the local scale is forced
            // back to one afterwards.
            layoutCell.transform.localScale = Vector3.one;

            StoreCell productCell = Instantiate(storeCellPrefab);

            RectTransform cellRT = productCell.GetComponent<RectTransform>();
            // The product cell takes the layout cell's preferred size and sits at its origin, so
            // the layout element decides where it appears.
            cellRT.sizeDelta = new Vector2(layoutCell.preferredWidth, layoutCell.preferredHeight);
            cellRT.parent = layoutCell.transform;
            cellRT.localScale = Vector3.one;
            cellRT.anchoredPosition = Vector2.zero;

            productCell.productId = product.productId;
            productCell.Init(this, gameUi);

            StoreCells[i] = productCell;
        }

        // Starts with the first cell selected; an empty products array makes this throw
        // IndexOutOfRangeException.
        StoreCells[0].Selected = true;
    }

    internal Sprite[] GetSprites(string productId)
    {
        StoreProduct product = productsList.GetProduct(productId);
        if (product != null)
            return product.images;
        return null;
    }

    public int GetProductRewardedAdUnlockCost(string productId)
    {
        StoreProduct product = productsList.GetProduct(productId);
        if (product != null)
            return product.unlockCost;
        return -1;
    }

    internal string GetProductTitle(string productId)
    {
        StoreProduct product = productsList.GetProduct(productId);
        if (product != null)
            return LocalisationConverter.ConvertLocalisationText(product.title);
        return null;
    }

    public string GetProductUnlockPrice(string productId) {
        StoreProduct product = productsList.GetProduct(productId);
        // Free products (unlockCost 0 or less) and unknown ids report no price.
        if (product != null && product.unlockCost > 0)
            return XrsSauce.GetLocalizedProductPrice(product.unlockIap);
        return string.Empty;
    }

    public int GetProductUnlockProgress(string productId)
    {
        StoreProduct product = productsList.GetProduct(productId);
        if (product != null)
            return product.UnlockProgress;
        return -1;
    }

    public string GetProductAdPlacementTag(string productId)
    {
        StoreProduct product = productsList.GetProduct(productId);
        // Falls back to productId when the tag is empty, and also when the product is not found.
        if (product != null && !string.IsNullOrEmpty(product.unlockPlacementTag))
            return product.unlockPlacementTag;
        return productId;
    }

    public void IncrementUnlockProgress(string productId)
    {
        StoreProduct product = productsList.GetProduct(productId);
        if (product != null)
        {
            // Example: with unlockCost 3 and stored progress 2, progress becomes 3, which reaches
            // the cost and unlocks the product.
            product.UnlockProgress = product.UnlockProgress + 1;
            if (product.UnlockProgress >= product.unlockCost)
                product.Locked = false;

            gameUi.Refresh();
        }
    }

    public StoreProduct.Type GetProductType(string productId)
    {
        StoreProduct product = productsList.GetProduct(productId);
        if (product != null)
            return product.productType;
        // Unknown ids are treated as level packs.
        return StoreProduct.Type.LevelPack;
    }

    public bool GetIsProductLocked(string productId)
    {
        StoreProduct product = productsList.GetProduct(productId);
        // The default puck, "main_game" and unknown ids always report unlocked.
        return (product != null && productId != DefaultPuckID && productId != "main_game" && product.Locked);
    }

    public void StoreCellBuyClicked(string productId)
    {
        // The busy indicator is shown before the lookup, and only OnPurchaseComplete calls
        // ShowBusy(false).
        gameUi.ShowBusy(true);
        StoreProduct product = productsList.GetProduct(productId);
        if (product != null)
        {
            XrsSauce.Purchase(product.unlockIap);
        }
    }

    public void OnInitializeSuccess()
    {
        gameUi.Refresh();
    }

    public void OnPurchaseComplete(string productId)
    {
        StoreProduct product;
        foreach (var p in productsList.products)
        {
            // Purchase results carry the IAP id, so products are matched on unlockIap rather than
            // productId, and only the first match is unlocked.
            if (productId == p.unlockIap)
            {
                product = p;

                product.Locked = false;

                gameUi.Refresh();

                break;
            }
        }

        // Runs whether or not a product matched, ending the busy state that StoreCellBuyClicked
        // started.
        gameUi.ShowBusy(false);
    }

    public void OnRestorePurchasesComplete()
    {
        gameUi.Refresh();
    }
}
