/*
 * Tests the store UI cloned from the GameUi asset: product cells built from remote data, with
 * their titles, prices, lock state and icons, and unlocking either by repeated unlock-progress
 * increments or by a paid purchase. A rewarded-video button is checked to follow video
 * availability. The constructor resets XrsSauce and marks rewarded video unavailable before
 * starting the game scene, and the Clone helper steps frames until the asynchronous clone has
 * arrived.
 */
using System.Linq;
using Game;
using Lanvivia;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class StoreTests : HostTest
    {
        private readonly GameInitialiser initialiser;

        public StoreTests()
        {
            // Both are called statically, so their state can outlive a test; xUnit runs this
            // constructor before each test, which resets it.
            XrsSauce.Reset();
            XRHandler.SetRewardedVideoAvailable(false);
            initialiser = StartScene<GameInitialiser>();
        }

        private TComponent Clone<TComponent>(string assetName) where TComponent : Object
        {
            TComponent clone = null;
            // StepUntil keeps stepping frames until the completion callback has set clone.
            initialiser.AssetManager.CloneAsset(assetName, new DefaultAsynchronousOperation<TComponent>(component => clone = component), null, null, false);
            StepUntil(() => clone != null);
            return clone;
        }

        private static TComponent Child<TComponent>(Component parent, string name) where TComponent : Component
        {
            // Includes inactive children, and Single throws unless exactly one descendant has that
            // name.
            return parent.GetComponentsInChildren<TComponent>(true).Single(child => child.name == name);
        }

        [Fact]
        public void StoreShowsItsProductsAndUnlocksThemByAdsOrPurchase()
        {
            bool loaded = false;
            // The store is built only after the remote data has loaded.
            initialiser.DataManager.LoadRemoteData(() => loaded = true);
            StepUntil(() => loaded);
            // Only the gold puck's store id gets a price, so the other two cells show an empty
            // price.
            XrsSauce.SetPrice("com.game.puck_gold", "$0.99");
            StoreController store = Clone<StoreController>("GameUi");
            GameUi gameUi = store.GetComponent<GameUi>();

            store.Init(gameUi, initialiser.DataManager);

            Assert.Equal(new[] { "puck_default", "puck_gold", "level_pack_ice" }, store.StoreCells.Select(cell => cell.productId));
            // Only the default puck starts selected and unlocked.
            Assert.Equal(new[] { true, false, false }, store.StoreCells.Select(cell => cell.Selected));
            Assert.Equal(new[] { "Classic Puck", "Gold Puck", "Ice Levels" }, store.StoreCells.Select(cell => cell.Title));
            Assert.Equal(new[] { "", "$0.99", "" }, store.StoreCells.Select(cell => cell.Price));
            Assert.Equal(new[] { false, true, true }, store.StoreCells.Select(cell => cell.Locked));
            Assert.Equal(new[] { "Classic Puck", "Gold Puck", "Ice Levels" }, store.StoreCells.Select(cell => Child<Text>(cell, "Title").text));
            Assert.Equal("$0.99", Child<Text>(store.StoreCells[1], "Price").text);
            Assert.Equal(new[] { false, true, true }, store.StoreCells.Select(cell => Child<Transform>(cell, "Lock").gameObject.activeSelf));
            Assert.Equal("puck_gold_icon", Child<Image>(store.StoreCells[1], "Image").sprite.name);
            // Cells are 300 wide and sit two levels below StoreContent.
            Assert.Equal(300f, store.StoreCells[0].GetComponent<RectTransform>().sizeDelta.x);
            Assert.Equal("StoreContent", store.StoreCells[0].transform.parent.parent.name);
            Assert.Equal("gold_puck_video", store.GetProductAdPlacementTag("puck_gold"));

            // The gold puck needs three increments: it is still locked after two, and the count is
            // kept in PlayerPrefs under a key per product.
            store.IncrementUnlockProgress("puck_gold");
            store.IncrementUnlockProgress("puck_gold");
            Assert.True(store.GetIsProductLocked("puck_gold"));
            store.IncrementUnlockProgress("puck_gold");
            Assert.False(store.StoreCells[1].Locked);
            Assert.Equal(3, PlayerPrefs.GetInt("UnlockProgress_puck_gold"));
            Assert.Equal("3/3", Child<Text>(store.StoreCells[1], "Progress").text);
            Assert.False(Child<Transform>(store.StoreCells[1], "Lock").gameObject.activeSelf);

            StoreCell iceCell = store.StoreCells[2];
            GameObject busy = Child<Transform>(gameUi, "Busy").gameObject;
            Button buy = iceCell.GetComponentInChildren<Button>();
            // A first click without a paid purchase leaves the pack locked while the busy overlay
            // is shown.
            buy.onClick.Invoke();
            Assert.True(busy.activeSelf);
            Assert.True(store.GetIsProductLocked("level_pack_ice"));
            // Marks the next purchase of this store id as paid, so the second click unlocks the
            // pack and hides the busy overlay.
            XrsSauce.PayNextPurchase("com.game.level_pack_ice");
            buy.onClick.Invoke();

            Assert.False(busy.activeSelf);
            Assert.False(store.StoreCells[2].Locked);
        }

        [Fact]
        public void RewardedVideoButtonIsInteractableOnlyWhileAVideoIsReady()
        {
            RewardedVideoButton rewarded = Clone<RewardedVideoButton>("RewardedVideoButton");
            Host.Step();
            // Not interactable while no rewarded video is available, as the constructor set.
            Assert.False(rewarded.GetComponent<Button>().interactable);

            XRHandler.SetRewardedVideoAvailable(true);
            // One step after availability changes, the button becomes interactable.
            Host.Step();

            Assert.True(rewarded.GetComponent<Button>().interactable);
        }
    }
}
