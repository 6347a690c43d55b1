/*
 * Provides the shared UI test fixture and tests of panels and their data nodes. UiSession starts
 * the program at the reference screen, opens panels through UiManager's asynchronous load, and
 * finds parts by name. UiTests additionally waits for remote data and records panel notifications.
 * The tests cover panel lifetime, per-panel node instances, value fallback and change reporting,
 * animation transitions, populators that copy node values to components on the next frame, user
 * controls writing back to nodes, selectors, and hidden-scene render textures. Most tests change a
 * node, step one or more 0.125-second frames, and then check the components.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Game;
using Lanvivia;
using Lanvivia.DataManagement;
using Lanvivia.Ui;
using TMPro;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The program started on the game's reference screen, 1920 by 1080 at 6 inches, where its
    /// panels are at scale 1.
    /// </summary>
    public abstract class UiSession : HostTest
    {
        /// <summary>
        /// One simulated frame is an eighth of a second, so four frames make half a second. Timings
        /// throughout the tests are counted in these frames.
        /// </summary>
        protected const float Frame = 0.125f;
        protected readonly GameInitialiser initialiser;

        protected UiSession()
        {
            // The screen is set before the scene starts so the initialiser sees the reference
            // size. DPI is the pixel diagonal over 6, a 6-inch screen.
            Host.SetScreen(1920, 1080, new Vector2(1920f, 1080f).magnitude / 6f);
            initialiser = StartScene<GameInitialiser>();
        }

        /// <summary>
        /// Loads the panel and steps a frame, so its parts start.
        /// </summary>
        protected UiManager.Panel Open(string panelName)
        {
            UiManager.Panel panel = null;
            // Load reports through a callback, so the panel stays null until the manager finishes
            // and StepUntil advances frames until then.
            initialiser.UiManager.Load(panelName, new DefaultAsynchronousOperation<UiManager.Panel>(loaded => panel = loaded));
            StepUntil(() => panel != null);
            Host.Step(Frame);
            return panel;
        }

        protected static T Part<T>(UiManager.Panel panel, string name) where T : Component
        {
            // Inactive parts are included. LINQ's First throws InvalidOperationException when no
            // part of that type has the name, which fails the test.
            return panel.GameObject.GetComponentsInChildren<T>(true).First(part => part.name == name);
        }
    }

    public class UiTests : UiSession
    {
        private readonly UiManager ui;
        /// <summary>
        /// Every NotificationUiPanel sent after the constructor, in order, so tests can index opens
        /// and closes.
        /// </summary>
        private readonly List<NotificationUiPanel> panelNotifications = new List<NotificationUiPanel>();

        public UiTests()
        {
            ui = initialiser.UiManager;
            bool loaded = false;
            // Remote data must finish loading before any panel opens; StepUntil keeps stepping
            // until its callback runs.
            initialiser.DataManager.LoadRemoteData(() => loaded = true);
            StepUntil(() => loaded);
            // The listener is added after the data load, so the list holds only notifications from
            // the test itself.
            initialiser.NotificationManager.Listen<NotificationUiPanel>(new Listener(), panelNotifications.Add);
        }

        /// <summary>
        /// Everything in the active scene, where the audio manager puts the sounds it plays.
        /// </summary>
        private static IEnumerable<Transform> Roots()
        {
            return UnityEngine.SceneManagement.SceneManager.GetActiveScene().GetRootGameObjects().SelectMany(root => root.GetComponentsInChildren<Transform>(true));
        }

        [Fact]
        public void PanelsOpenWithTheirDataAndCloseShuttingItDown()
        {
            UiManager.Panel panel = Open("MenuPanel");

            // Opening the panel sends exactly one notification, in the Opened state.
            Assert.Same(panel, panelNotifications.Single().Panel);
            Assert.Equal(NotificationUiPanel.State.Opened, panelNotifications[0].PanelState);
            // A null name finds the node by type when the panel has only one of that type.
            // MenuPanel has two text nodes, title and subtitle, so a nameless text lookup throws.
            Assert.Same(panel.GetPanelData<UiDataStorageNodeProgress>(null), panel.GetPanelData<UiDataStorageNodeProgress>("progress"));
            Assert.Throws<InvalidOperationException>(() => panel.GetPanelData<UiDataStorageNodeText>(null));
            Assert.All(panel.GameObject.GetComponentsInChildren<UiPopulator>(true), populator => Assert.True(populator.enabled, populator.name));

            UiDataStorageNodeText title = panel.GetPanelData<UiDataStorageNodeText>("title");
            int shutdowns = 0;
            title.shutdownEvent += () => shutdowns++;
            // Closing takes a frame: then the title node's shutdown runs once, the panel object is
            // destroyed (Unity reports it as null), and a Closed notification follows.
            ui.Close(panel);
            Host.Step(Frame);

            Assert.Equal(1, shutdowns);
            Assert.True(panel.GameObject == null);
            Assert.Equal(NotificationUiPanel.State.Closed, panelNotifications[1].PanelState);

            IError error = null;
            // A load that fails calls failedAction with the error and sends no panel notification,
            // so the count stays at two.
            ui.Load("NoSuchPanel", new DefaultAsynchronousOperation<UiManager.Panel> { failedAction = failed => error = failed });
            StepUntil(() => error != null);
            Assert.Equal(2, panelNotifications.Count);
        }

        [Fact]
        public void EachOpenPanelRunsOnNodesOfItsOwn()
        {
            UiManager.Panel first = Open("MenuPanel");
            UiManager.Panel second = Open("MenuPanel");

            // Two opens of the same panel get separate nodes; changing the second's level leaves
            // the first showing 1/20.
            second.GetPanelData<UiDataStorageNodeRawText>("level").text.Value = "7";
            Host.Step(Frame);

            Assert.Equal("1/20", Part<Text>(first, "Level").text);
            Assert.Equal("7/20", Part<Text>(second, "Level").text);
        }

        [Fact]
        public void ValuesFallBackFromDirectToReferenceToConstantAndReportChanges()
        {
            UiManager.Panel panel = Open("MenuPanel");
            UiDataStorageNode.StringValue level = panel.GetPanelData<UiDataStorageNodeRawText>("level").text;
            var changes = new List<string>();
            int assignments = 0;
            // onChanged fires only when the resolved value differs; onAssigned fires on every set
            // and unset.
            level.onChanged += (previous, current) => changes.Add(previous + ">" + current);
            level.onAssigned += (previous, current) => assignments++;

            // The asset gives the level a constant of 0 and the current level of 1 it refers to.
            Assert.Equal("1", level.Value);
            // The repeated "9" counts as an assignment but not as a change, which gives three
            // assignments and two changes. The previous direct value shows as empty in ">9".
            level.Value = "9";
            level.Value = "9";
            Assert.Equal("9", level.Value);
            // AcquireChanged reports a pending change once and then clears it.
            Assert.True(level.AcquireChanged());
            Assert.False(level.AcquireChanged());
            // Unset drops the direct value, so the value falls back to the referenced 1 and
            // reports "9>".
            level.Unset();
            Assert.Equal("1", level.Value);
            Assert.Equal(new[] { ">9", "9>" }, changes);
            Assert.Equal(3, assignments);

            UiDataStorageNode.SpriteValue sprite = panel.GetPanelData<UiDataStorageNodeImage>("lockedImage").sprite;
            // An image node with nothing assigned throws on Value rather than returning a default.
            Assert.False(sprite.Assigned);
            Assert.Throws<InvalidOperationException>(() => sprite.Value);

            UiDataStorageNode.LocalisationValue title = panel.GetPanelData<UiDataStorageNodeText>("title").text;
            Assert.Equal("Tap to begin", title.Value.Value);
            // Assigning a string sets the localisation key. The resolved text is read through the
            // inner Value, as with "Tap to begin" and "Store".
            title.Value = "loc_level";
            changes.Clear();
            title.onChanged += (previous, current) => changes.Add(previous.Key + ">" + current.Key);
            // The same key twice reports one change, logged by key.
            title.Value = "loc_store";
            title.Value = "loc_store";
            Assert.Equal(new[] { "loc_level>loc_store" }, changes);
            Assert.Equal("Store", title.Value.Value);
        }

        [Fact]
        public void TransitionPlaysOverItsLengthWithItsEventsSoundsAndAffectedNodes()
        {
            UiManager.Panel panel = Open("MenuPanel");
            UiDataStorageNodeAnimate open = panel.GetPanelData<UiDataStorageNodeAnimate>("open");
            UiDataStorageNodeTransform logo = panel.GetPanelData<UiDataStorageNodeTransform>("logo");
            AnimationState shown = Part<Animation>(panel, "Opening")["menu_open"];
            var events = new List<string>();
            open.reachedEndOfPlaybackEvent += () => events.Add("end");
            open.reachedStartOfPlaybackEvent += () => events.Add("start");
            open.stateHasChangedEvent += opened => events.Add(opened ? "opened" : "changed");

            // Half a second of animation is four frames.
            Assert.Equal(0.5f, open.AnimationLength);
            open.AnimateState = UiDataStorageNodeAnimate.State.Forward;
            // Three frames give normalised time 0.75. Meanwhile the logo node counts one animator
            // referencing it, released after the clip ends.
            Host.Step(3, Frame);
            Assert.Equal(0.75f, open.NormalizedPlaybackTime);
            Assert.Equal(1, logo.AnimatorReferenceCount);
            Host.Step(Frame);
            Assert.Equal(UiDataStorageNodeAnimate.State.End, open.AnimateState);
            // The end event and the End state come on the fourth frame. The clip's own normalised
            // time reads 1 one frame later.
            Assert.Equal(new[] { "changed", "changed", "end" }, events);
            Host.Step(Frame);
            Assert.Equal(1f, shown.normalizedTime);
            Assert.Equal(0, logo.AnimatorReferenceCount);

            // Playing backward plays the panel_close sound, which the audio manager puts under the
            // scene roots.
            open.AnimateState = UiDataStorageNodeAnimate.State.Backward;
            Host.Step(2, Frame);
            Assert.Contains(Roots(), root => root.name == "panel_close");
            open.AnimateState = UiDataStorageNodeAnimate.State.Forward;
            Host.Step(Frame);
            open.AnimateState = UiDataStorageNodeAnimate.State.Backward;
            Host.Step(2, Frame);
            // Trace: starting from 1.0, two backward frames give 0.5, one forward frame gives
            // 0.75, and two backward frames give 0.25. There is one open sound so far and a close
            // sound for each backward start.
            Assert.Equal(0.25f, shown.normalizedTime);
            Assert.Single(Roots(), root => root.name == "panel_open");
            Assert.Equal(2, Roots().Count(root => root.name == "panel_close"));
            Host.Step(Frame);
            // The next backward frame reaches Start and raises the start event after the
            // intermediate changes.
            Assert.Equal(UiDataStorageNodeAnimate.State.Start, open.AnimateState);
            Assert.Equal(new[] { "changed", "changed", "end", "changed", "changed", "changed", "changed", "start" }, events);

            open.AnimateState = UiDataStorageNodeAnimate.State.Forward;
            Host.Step(Frame);
            // Playing forward again from Start plays a second open sound.
            Assert.Equal(2, Roots().Count(root => root.name == "panel_open"));
            // Close releases the logo's animator reference at once, with no frame step.
            ui.Close(panel);
            Assert.Equal(0, logo.AnimatorReferenceCount);
        }

        [Fact]
        public void PressNodeRaisesDownAndUp()
        {
            UiManager.Panel panel = Open("MenuPanel");
            UiDataStorageNodeAntiButton play = panel.GetPanelData<UiDataStorageNodeAntiButton>("play");
            var presses = new List<string>();
            play.pressedDownAction += () => presses.Add("down");
            play.pressedUpAction += () => presses.Add("up");

            play.OnPressedDown();
            play.OnPressedUp();
            // ClearAllActions removes both handlers, so the last press adds nothing.
            play.ClearAllActions();
            play.OnPressedDown();

            Assert.Equal(new[] { "down", "up" }, presses);
        }

        [Fact]
        public void DisplayPopulatorsFollowTheirNodesOnTheNextUpdate()
        {
            UiManager.Panel panel = Open("MenuPanel");
            // The same localised title is upper-cased in the Text part and lower-cased in the
            // TextMeshPro part. The level shows with its /20 suffix.
            Assert.Equal("TAP TO BEGIN", Part<Text>(panel, "Title").text);
            Assert.Equal("tap to begin", Part<TextMeshProUGUI>(panel, "TitlePro").text);
            Assert.Equal("1/20", Part<Text>(panel, "Level").text);
            Assert.Equal("1/20", Part<TextMeshProUGUI>(panel, "LevelPro").text);

            panel.GetPanelData<UiDataStorageNodeText>("title").text.Value = "loc_level";
            panel.GetPanelData<UiDataStorageNodeRawText>("level").text.Value = "4";
            panel.GetPanelData<UiDataStorageNodeProgress>("progress").progressValue.Value = 1f;
            var texture = new RenderTexture(8, 8, 0);
            panel.GetPanelData<UiDataStorageNodeRawImage>("preview").texture.Value = texture;
            panel.GetPanelData<UiDataStorageNodePrefab>("badge").prefab.Value = initialiser.AssetManager.GetAsset<GameObject>("StoreLayoutCell");
            panel.GetPanelData<UiDataStorageNodeSortingGroup>("layer").sortingOrder.Value = 7;
            // All populators pick up their node changes on this one frame.
            Host.Step(Frame);

            Assert.Equal("LEVEL", Part<Text>(panel, "Title").text);
            Assert.Equal("level", Part<TextMeshProUGUI>(panel, "TitlePro").text);
            Assert.Equal("4/20", Part<Text>(panel, "Level").text);
            Assert.Equal("4/20", Part<TextMeshProUGUI>(panel, "LevelPro").text);
            // The progress fill eases towards its value, covering 1 - 0.5^dt of the gap per frame,
            // about 0.083 for 0.125 seconds. The Remaining fill reaches 0.
            Assert.Equal(1f - Mathf.Pow(0.5f, Frame), Part<Image>(panel, "Progress").fillAmount, 4);
            Assert.Equal(0f, Part<Image>(panel, "Remaining").fillAmount);
            Assert.Same(texture, Part<RawImage>(panel, "Preview").texture);
            Assert.Equal("StoreLayoutCell(Clone)", Part<Transform>(panel, "Badge").GetChild(0).name);
            Assert.Equal(7, Part<SortingGroup>(panel, "Layer").sortingOrder);

            // A populator created outside any panel has no node to follow and disables itself
            // after a frame.
            var idle = new GameObject("Idle").AddComponent<UiSortingGroupPopulator>();
            Host.Step(Frame);
            Assert.False(idle.enabled);
        }

        [Fact]
        public void TypewriterRevealsTheTextALetterPerPause()
        {
            UiManager.Panel panel = Open("MenuPanel");
            Text subtitle = Part<Text>(panel, "Subtitle");

            // Three frames reveal "Le", and eleven reveal all of "Level".
            Host.Step(3, Frame);
            Assert.Equal("Le", subtitle.text);
            Host.Step(8, Frame);
            Assert.Equal("Level", subtitle.text);

            // A new text restarts the reveal: the text is empty on the next frame and shows one
            // letter two frames later.
            panel.GetPanelData<UiDataStorageNodeText>("subtitle").text.Value = "loc_store";
            Host.Step(Frame);
            Assert.Equal(string.Empty, subtitle.text);
            Host.Step(2, Frame);
            Assert.Equal("S", subtitle.text);
        }

        [Fact]
        public void ControlsFollowTheirNodesAndWriteTheUsersChangesBack()
        {
            UiManager.Panel panel = Open("SettingsPanel");
            var volume = panel.GetPanelData<UiDataStorageNodeSlider>("volume");
            var music = panel.GetPanelData<UiDataStorageNodeToggle>("music");
            Slider slider = Part<Slider>(panel, "Volume");
            Toggle toggle = Part<Toggle>(panel, "Music");
            var toggles = new List<UiToggleNotification>();
            initialiser.NotificationManager.Listen<UiToggleNotification>(new Listener(), toggles.Add);

            Assert.Equal(10f, slider.maxValue);
            // Node values reach the slider, toggle, tick and toggle group on the next frame.
            volume.value.Value = 8f;
            music.ticked.Value = false;
            panel.GetPanelData<UiDataStorageNodeToggleGroup>("quality").allowSwitchOff.Value = true;
            Host.Step(Frame);
            Assert.Equal(8f, slider.value);
            Assert.False(toggle.isOn);
            Assert.False(Part<Transform>(panel, "Tick").gameObject.activeSelf);
            Assert.True(Part<ToggleGroup>(panel, "Quality").allowSwitchOff);

            // User input goes the other way: the dragged value and the clicked tick are written
            // back to the nodes, and a UiToggleNotification reports the new tick.
            Host.DragSlider(slider, 3f);
            Host.ClickToggle(toggle);
            Host.Step(Frame);
            Assert.Equal(3f, volume.value.Value);
            Assert.Equal(3f, slider.value);
            Assert.True(music.ticked.Value);
            Assert.True(toggles.Last().Ticked);
            Assert.True(Part<Transform>(panel, "Tick").gameObject.activeSelf);
        }

        [Fact]
        public void ScrollViewsFollowTheirNodesAndReportTheUser()
        {
            UiManager.Panel panel = Open("SettingsPanel");
            var list = panel.GetPanelData<UiDataStorageNodeScrollView>("list");
            var listView = Part<Lanvivia.Ui.ScrollRect>(panel, "List");
            int scrolls = 0;
            list.startedScrollingAction += () => scrolls++;

            list.horizontal.Value = false;
            list.normalizedVerticalPosition.Value = 0.5f;
            Host.Step(Frame);
            Assert.False(listView.horizontal);
            Assert.Equal(0.5f, listView.verticalNormalizedPosition);

            // The reset flag puts the view back at zero on the next frame.
            list.resetNormalizedPosition = true;
            Host.Step(Frame);
            Assert.Equal(Vector2.zero, listView.normalizedPosition);
            listView.normalizedPosition = new Vector2(0f, 0.75f);
            // A zero-length drag leaves the position at 0.75 but still raises startedScrolling
            // once.
            Host.DragScrollView(listView, Vector2.zero);
            Host.Step(Frame);
            Assert.Equal(new Vector2(0f, 0.75f), listView.normalizedPosition);
            Assert.Equal(1, scrolls);
        }

        [Fact]
        public void PlacementPopulatorsMoveBetweenNodesAndTheScreen()
        {
            UiManager.Panel panel = Open("HudPanel");
            var marker = panel.GetPanelData<UiDataStorageNodeScreenPosition>("marker");
            var pointer = panel.GetPanelData<UiDataStorageNodeScreenPositionAndRotation>("pointer");
            var highlight = panel.GetPanelData<UiDataStorageNodeRectTransformFollower>("highlight");

            // Initial placements are read back from the screen: the marker sits at the centre and
            // the score rectangle is the centred 200 by 100 rect.
            Assert.Equal(new Vector3(960f, 540f, 0f), marker.screenPosition.Value);
            Assert.Equal(new Rect(860f, 490f, 200f, 100f), panel.GetPanelData<UiDataStorageNodeScreenRectangle>("score").screenRectangle.Value);
            Assert.Equal(new Rect(910f, 490f, 100f, 100f), Part<RectTransform>(panel, "Box").GetScreenRectangle(null));
            Assert.Equal(90f, Part<Transform>(panel, "Pointer").rotation.eulerAngles.z, 3);
            // The highlight follower stays disabled until its rectangle node is set.
            Assert.False(Part<RectTransformFollower>(panel, "Highlight").enabled);

            marker.screenPosition.Value = new Vector3(100f, 200f, 0f);
            pointer.screenPosition.Value = new Vector3(30f, 40f, 0f);
            pointer.rotation.Value = 45f;
            panel.GetPanelData<UiDataStorageNodeTransform>("box").screenRectangle.Value = new Rect(10f, 20f, 300f, 400f);
            highlight.rectangle.Value = new Rect(100f, 100f, 60f, 40f);
            // Two frames move each placed part to its node's screen position, rotation or
            // rectangle.
            Host.Step(2, Frame);

            Assert.Equal(new Vector3(100f, 200f, 0f), Part<Transform>(panel, "Marker").position);
            Assert.Equal(new Vector3(30f, 40f, 0f), Part<Transform>(panel, "Pointer").position);
            Assert.Equal(45f, Part<Transform>(panel, "Pointer").rotation.eulerAngles.z, 3);
            Assert.Equal(new Rect(10f, 20f, 300f, 400f), Part<RectTransform>(panel, "Box").GetScreenRectangle(null));
            Assert.Equal(new Rect(100f, 100f, 60f, 40f), Part<RectTransform>(panel, "Highlight").GetScreenRectangle(null));
        }

        [Fact]
        public void SelectorsApplyTheNamedStateAndReportIt()
        {
            UiManager.Panel panel = Open("MenuPanel");
            var selector = panel.GetPanelData<UiDataStorageNodeSelector>("lock");
            var reports = new List<string>();
            selector.stateStartedAction += state => reports.Add("started " + state);
            selector.stateCompleteAction += state => reports.Add("complete " + state);

            Assert.True(Part<Transform>(panel, "Chain").gameObject.activeSelf);
            Assert.False(Part<Transform>(panel, "Spark").gameObject.activeSelf);
            Assert.Equal(new Color(0.5f, 0.5f, 0.5f, 1f), Part<Image>(panel, "LockImage").color);
            Assert.Equal(Color.white, Part<Image>(panel, "LockTint").color);
            Assert.Equal("Store", Part<Text>(panel, "LockLabel").text);
            Assert.Equal("Store", Part<TextMeshProUGUI>(panel, "LockLabelPro").text);
            Assert.Equal(string.Empty, Part<Text>(panel, "LockCaption").text);

            // Setting a state toggles objects, recolours images, swaps texts and starts the pulse
            // animation on the next frame.
            selector.SetState("unlocked");
            Host.Step(Frame);
            Assert.False(Part<Transform>(panel, "Chain").gameObject.activeSelf);
            Assert.True(Part<Transform>(panel, "Spark").gameObject.activeSelf);
            Assert.Equal(Color.white, Part<Image>(panel, "LockImage").color);
            Assert.Equal(new Color(0f, 1f, 0f, 1f), Part<Image>(panel, "LockTint").color);
            Assert.Equal("Open", Part<Text>(panel, "LockLabel").text);
            Assert.Equal("Ready!", Part<Text>(panel, "LockCaption").text);
            Assert.Equal("Ready!", Part<TextMeshProUGUI>(panel, "LockCaptionPro").text);
            Assert.Equal(UiDataStorageNodeAnimate.State.Forward, panel.GetPanelData<UiDataStorageNodeAnimate>("pulse").AnimateState);
            Host.Step(4, Frame);
            // Two clips play the state, so start and complete are each reported twice, after four
            // frames (half a second).
            Assert.Equal(new[] { "started unlocked", "started unlocked", "complete unlocked", "complete unlocked" }, reports);

            // A pipe-separated name applies both states together, so Chain and Spark are active at
            // once.
            selector.SetState("locked|unlocked");
            Host.Step(Frame);
            Assert.True(Part<Transform>(panel, "Chain").gameObject.activeSelf);
            Assert.True(Part<Transform>(panel, "Spark").gameObject.activeSelf);

            // A state no clip plays, set while the clips play, leaves their completion to report.
            reports.Clear();
            selector.SetState("unlocked");
            Host.Step(Frame);
            selector.SetState("locked|unlocked");
            Host.Step(4, Frame);
            Assert.Equal(new[] { "started unlocked", "started unlocked", "complete unlocked", "complete unlocked" }, reports);
        }

        [Fact]
        public void RenderTexturesRenderInAHiddenSceneUnloadedWithTheLastTarget()
        {
            UiRenderTextureManager renderTextures = initialiser.UiRenderTextureManager;
            Func<bool> sceneLoaded = () => UnityEngine.SceneManagement.SceneManager.GetSceneByName("uirendertexturescene").IsValid();
            GameObject prefab = initialiser.AssetManager.GetAsset<GameObject>("StoreLayoutCell");

            // The first render texture is created with true, and its object is inactive
            // afterwards. Setting up either one loads the hidden render-texture scene.
            UiRenderTexture first = renderTextures.CreateRenderTexture(true);
            UiRenderTexture second = renderTextures.CreateRenderTexture(false);
            first.SetupUi(256, 128, prefab);
            second.SetupOrthographic(64, 64, prefab, Vector3.forward, Quaternion.identity, 1f, 10f, 2f);
            Assert.True(sceneLoaded());
            Assert.False(first.gameObject.activeSelf);
            // The instance is moved onto the RenderTexture layer so that only the hidden camera
            // draws it.
            Assert.Equal(LayerMask.NameToLayer("RenderTexture"), first.PrefabInstance.layer);
            // A render texture that is already set up rejects a second Setup.
            Assert.Throws<InvalidOperationException>(() => first.Setup(1, 1, prefab, Vector3.zero, Quaternion.identity, 1f, 2f, 60f));

            // Releasing the first leaves the scene loaded because the second still uses it. The
            // returned texture keeps the requested 256 by 128 size.
            RenderTexture texture = first.RenderAndRelease();
            Host.Step(Frame);
            Assert.Equal(256, texture.width);
            Assert.Equal(128, texture.height);
            Assert.True(sceneLoaded());

            // Releasing the last user unloads the scene after a frame.
            Assert.Equal(64, second.RenderAndRelease().width);
            Host.Step(Frame);
            Assert.False(sceneLoaded());
        }
    }
}
