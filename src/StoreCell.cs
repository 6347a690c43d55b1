using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One product in the store: it shows the product's title, price, lock state, unlock progress and
/// sprites as the store controller gives them, and its buy button starts the product's purchase.
/// </summary>
public class StoreCell : MonoBehaviour
{
    public string productId;

    [SerializeField] private Text titleLabel;
    [SerializeField] private Text priceLabel;
    [SerializeField] private Text progressLabel;
    [SerializeField] private Image image;
    [SerializeField] private GameObject lockObject;
    [SerializeField] private Button buyButton;

    private StoreController controller;

    public bool Selected { get; set; }

    public string Title { get; private set; }

    public string Price { get; private set; }

    public bool Locked { get; private set; }

    public int UnlockProgress { get; private set; }

    public void Init(StoreController storeController, Game.GameUi gameUi)
    {
        controller = storeController;
        buyButton.onClick.AddListener(() => controller.StoreCellBuyClicked(productId));
        Refresh();
    }

    public void Refresh()
    {
        Title = controller.GetProductTitle(productId);
        Price = controller.GetProductUnlockPrice(productId);
        Locked = controller.GetIsProductLocked(productId);
        UnlockProgress = controller.GetProductUnlockProgress(productId);

        titleLabel.text = Title;
        priceLabel.text = Price;
        progressLabel.text = UnlockProgress + "/" + controller.GetProductRewardedAdUnlockCost(productId);
        lockObject.SetActive(Locked);
        Sprite[] sprites = controller.GetSprites(productId);
        image.sprite = sprites != null && sprites.Length > 0 ? sprites[0] : null;
    }
}
