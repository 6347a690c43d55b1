using UnityEngine;

/// <summary>
/// One product in the store: it shows the product's title, price, lock state and unlock progress as
/// the store controller gives them.
/// </summary>
public class StoreCell : MonoBehaviour
{
    public string productId;

    private StoreController controller;

    public bool Selected { get; set; }

    public string Title { get; private set; }

    public string Price { get; private set; }

    public bool Locked { get; private set; }

    public int UnlockProgress { get; private set; }

    public void Init(StoreController storeController, Game.GameUi gameUi)
    {
        controller = storeController;
        Refresh();
    }

    public void Refresh()
    {
        Title = controller.GetProductTitle(productId);
        Price = controller.GetProductUnlockPrice(productId);
        Locked = controller.GetIsProductLocked(productId);
        UnlockProgress = controller.GetProductUnlockProgress(productId);
    }
}
