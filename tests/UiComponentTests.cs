/*
 * Exercises the game's UI components through a simulated host: the loading screen, canvas scaling,
 * custom graphics, best-fit text, followers and occluders, scroll views, tap detection, progress
 * bars, per-orientation adjustments and prefab trimming. Each test inherits a freshly started
 * program at the reference screen from UiSession, opens a panel with Open and finds its parts by
 * name with Part or RectOf. It then changes inputs such as screen size, mouse position, node state
 * or rect sizes, advances time in eighth-of-a-second frames with Host.Step, and asserts the
 * numbers the components produce.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Game;
using Lanvivia;
using Lanvivia.Ui;
using Lanvivia.Ui.UiAdjust;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class UiComponentTests : UiSession
    {
        /// <summary>
        /// Shorthand for the RectTransform of the named part; like Part, it also searches inactive
        /// children.
        /// </summary>
        private static RectTransform RectOf(UiManager.Panel panel, string name)
        {
            return Part<RectTransform>(panel, name);
        }

        [Fact]
        public void LoadingScreenShowsAndHidesInOrderAndIsDisposedWhenAsked()
        {
            // The listeners are registered before the manager is ready, so the events list catches
            // every notification from the first Display on.
            GameLoadingScreenManager screens = initialiser.LoadingScreenManager;
            var events = new List<string>();
            initialiser.NotificationManager.Listen<NotificationLoadingScreenStart>(new Listener(), sent => events.Add("start"));
            initialiser.NotificationManager.Listen<NotificationOnLoadingScreenFullyVisible>(new Listener(), sent => events.Add("visible"));
            initialiser.NotificationManager.Listen<NotificationOnLoadingScreenFullyHidden>(new Listener(), sent => events.Add("hidden"));
            // Display is only called once the manager reports Ready. The extra frame lets the
            // canvas settle, and it is expected to be disabled while nothing is shown.
            StepUntil(() => screens.Ready);
            Host.Step(Frame);
            // Single asserts that exactly one populated canvas exists in the scene; this is the
            // loading screen's own canvas.
            Canvas canvas = UnityEngine.Object.FindObjectsOfType<UiCanvasPopulator>().Single().GetComponent<Canvas>();
            Assert.False(canvas.enabled);

            // The canvas is enabled and the start notification sent at once, but the shown
            // callback and the fully-visible notification wait for the fade-in.
            screens.Display(LoadingScreen.DisplayFlags.None, screen => events.Add("shown"));
            Assert.True(canvas.enabled);
            Assert.Equal(new[] { "start" }, events);
            // Four frames of 0.125 seconds, half a second in all, are enough for the screen to
            // become fully visible.
            Host.Step(4, Frame);
            Assert.Equal(new[] { "start", "shown", "visible" }, events);

            // After three frames of hiding the canvas is still enabled; only the fourth frame
            // completes the hide, fires the callback before the hidden notification, and disables
            // the canvas.
            screens.Hide(screen => events.Add("gone"));
            Host.Step(3, Frame);
            Assert.True(canvas.enabled);
            Host.Step(Frame);
            Assert.Equal(new[] { "start", "shown", "visible", "gone", "hidden" }, events);
            Assert.False(canvas.enabled);
            // Initialise is expected to throw here because the manager has already been
            // initialised.
            Assert.Throws<InvalidOperationException>(() => screens.Initialise());

            events.Clear();
            // Instant skips the fade, so all three events arrive inside the Display call.
            // DisposeWhenHidden makes the later Hide destroy the screen.
            screens.Display(LoadingScreen.DisplayFlags.Instant | LoadingScreen.DisplayFlags.DisposeWhenHidden, screen => events.Add("shown"));
            Assert.Equal(new[] { "start", "shown", "visible" }, events);
            screens.Hide();
            Host.Step(5, Frame);
            Assert.Equal(new[] { "start", "shown", "visible", "hidden" }, events);
            // Unity's overloaded equality reports a destroyed object as null, so this checks that
            // the canvas was destroyed, not only disabled. Ready then drops back to false.
            Assert.True(canvas == null);
            Assert.False(screens.Ready);
        }

        [Fact]
        public void CanvasesScaleByTheScreenAndScaledPartsByTheirReference()
        {
            UiManager.Panel hud = Open("HudPanel");
            Canvas canvas = hud.GameObject.GetComponent<Canvas>();
            // DPI is chosen as the pixel diagonal divided by 5, which gives a 5-inch screen
            // against the 6-inch reference; the expected scale for that is 0.9.
            float diagonal = new Vector2(1920f, 1080f).magnitude;
            Host.SetScreen(1920, 1080, diagonal / 5f);
            Host.Step(Frame);
            Assert.Equal(0.9f, canvas.scaleFactor, 4);
            // Twice the pixels at twice the DPI is the same 5-inch screen, so the scale doubles
            // from 0.9 to 1.8.
            Host.SetScreen(3840, 2160, diagonal / 2.5f);
            Host.Step(Frame);
            Assert.Equal(1.8f, canvas.scaleFactor, 4);
            // At scale 1.8 the Score part is 360 pixels wide, which is 200 reference units times
            // 1.8.
            Rect score = RectOf(hud, "Score").GetScreenRectangle(null);
            Assert.Equal(1740f, score.xMin, 2);
            Assert.Equal(990f, score.yMin, 2);
            Assert.Equal(360f, score.width, 2);

            UiManager.Panel panel = Open("UiComponentsPanel");
            // These values are read with the Reference part at its authored size. The scaled
            // layout groups, layout element and text sizes each scale from that part's size, not
            // from the canvas.
            Assert.Equal(new Vector2(100f, 120f), Part<ScaledGridLayoutGroup>(panel, "Grid").cellSize);
            Assert.Equal(new Vector2(10f, 10f), Part<ScaledGridLayoutGroup>(panel, "Grid").spacing);
            Assert.Equal(8f, Part<ScaledHorizontalLayoutGroup>(panel, "Row").spacing);
            Assert.Equal(6f, Part<ScaledVerticalLayoutGroup>(panel, "Column").spacing);
            Assert.Equal(100f, Part<ScaledLayoutElement>(panel, "Element").preferredWidth);
            Assert.Equal(20f, Part<ScaledLayoutElement>(panel, "Element").minHeight);
            Assert.Equal(24, Part<ScaledText>(panel, "Label").fontSize);
            Assert.Equal(40f, Part<ScaledTextMeshPro>(panel, "LabelPro").fontSize);

            // Resizing the reference to 270 by 200 halves the scaled values: cells go from 100x120
            // to 50x60 and the font from 24 to 12. ForceUpdateCanvases applies the change without
            // stepping a frame.
            RectOf(panel, "Reference").sizeDelta = new Vector2(270f, 200f);
            Canvas.ForceUpdateCanvases();
            Assert.Equal(new Vector2(50f, 60f), Part<ScaledGridLayoutGroup>(panel, "Grid").cellSize);
            Assert.Equal(12, Part<ScaledText>(panel, "Label").fontSize);
        }

        [Fact]
        public void CustomGraphicsSetTheirMaterialsAndMeshes()
        {
            UiManager.Panel panel = Open("UiComponentsPanel");
            Material gradient = Part<GradientImage>(panel, "Gradient").material;
            Material greyscale = Part<GreyscaleImage>(panel, "Greyscale").material;

            // The gradient image works on its own material instance carrying its rectangle and two
            // colours, so the shared default is left unchanged. The greyscale image keeps the
            // shared default material itself.
            Assert.NotSame(Resources.Load<Material>("material_ui_defaultgradient"), gradient);
            Assert.Equal(new Vector4(-70f, -10f, 200f, 100f), gradient.GetVector("_Rectangle"));
            Assert.Equal(new Color(1f, 0f, 0f, 1f), gradient.GetColor("_Color"));
            Assert.Equal(new Color(0f, 0f, 1f, 1f), gradient.GetColor("_SecondaryColor"));
            Assert.Same(Resources.Load<Material>("material_ui_defaultgreyscale"), greyscale);

            // The skew image's top edge is its bottom edge shifted left by 100, which turns the
            // rect into a parallelogram.
            Assert.Equal(new[] { new Vector3(0f, -50f, 0f), new Vector3(-100f, 50f, 0f), new Vector3(100f, 50f, 0f), new Vector3(200f, -50f, 0f) },
                Host.GraphicVertices(Part<SkewImage>(panel, "Skew")));
        }

        [Fact]
        public void SkewImagesKeepTheirUniformSideWhereverThePivotIs()
        {
            UiManager.Panel panel = Open("UiComponentsPanel");
            // With either pivot both edges stay 200 wide and the top stays offset by 100 from the
            // bottom; only the shape's position follows the pivot. For example, the centred one
            // spans -150..50 at the bottom and -50..150 at the top.
            Assert.Equal(new[] { new Vector3(-100f, 0f, 0f), new Vector3(0f, 100f, 0f), new Vector3(200f, 100f, 0f), new Vector3(100f, 0f, 0f) },
                Host.GraphicVertices(Part<SkewImage>(panel, "SkewSideTwo")));
            Assert.Equal(new[] { new Vector3(-150f, 0f, 0f), new Vector3(-50f, 100f, 0f), new Vector3(150f, 100f, 0f), new Vector3(50f, 0f, 0f) },
                Host.GraphicVertices(Part<SkewImage>(panel, "SkewCentre")));
        }

        [Fact]
        public void BestFitTextTakesTheFirstFontThatFitsAtItsLargestSizeAndRefits()
        {
            UiManager.Panel panel = Open("UiComponentsPanel");
            TextElement text = Part<TextElement>(panel, "Fitted");
            Assert.Equal("small", text.font.name);
            Assert.Equal(18, text.fontSize);

            // Assigning short text refits at once, with no frame step, to the small font at its
            // full size of 20.
            text.text = "Hi";
            Assert.Equal("small", text.font.name);
            Assert.Equal(20, text.fontSize);

            text.text = "Hello world";
            // At 50 by 10 the long text fits in no font at full size; after a frame the component
            // settles on the large font at 9.
            text.rectTransform.sizeDelta = new Vector2(50f, 10f);
            Host.Step(Frame);
            Assert.Equal("large", text.font.name);
            Assert.Equal(9, text.fontSize);

            // Growing the rect back lets the small font fit at 20 again, so fitting is redone on
            // each size change and not only ever shrunk.
            text.rectTransform.sizeDelta = new Vector2(200f, 20f);
            Host.Step(Frame);
            Assert.Equal("small", text.font.name);
            Assert.Equal(20, text.fontSize);
        }

        [Fact]
        public void ScreenRectanglesAreFollowedFittedAndOccluded()
        {
            UiManager.Panel panel = Open("UiComponentsPanel");
            RectTransform follower = RectOf(panel, "Follower");
            // The target's screen rect is known in advance, so the follower's easing towards it
            // can be checked exactly.
            var target = new Rect(1670f, 880f, 60f, 40f);
            Assert.Equal(target, RectOf(panel, "Target").GetScreenRectangle(null));
            Rect start = follower.GetScreenRectangle(null);

            Host.Step(Frame);
            // Each frame the follower closes the share 1 - 0.01^dt of the remaining gap; for dt
            // 0.125 that is about 0.438, which leaves 1% of the gap after one second.
            float share = 1f - Mathf.Pow(0.01f, Frame);
            Rect eased = follower.GetScreenRectangle(null);
            Assert.Equal(Mathf.Lerp(start.xMin, target.xMin, share), eased.xMin, 3);
            Assert.Equal(Mathf.Lerp(start.yMax, target.yMax, share), eased.yMax, 3);
            // After forty more frames (five seconds) the follower has matched the target's centre
            // height and width to two decimals.
            Host.Step(40, Frame);
            Assert.Equal(target.center.y, follower.GetScreenRectangle(null).center.y, 2);
            Assert.Equal(target.width, follower.GetScreenRectangle(null).width, 2);

            // The camera's viewport rect is fitted to its part, which covers the middle-lower
            // quarter region of the screen in normalised units.
            Assert.Equal(new Rect(0.25f, 0.25f, 0.25f, 0.25f), Part<Camera>(panel, "Camera").rect);

            Occluder occluder = Part<Occluder>(panel, "Cover");
            Rect area;
            // A fully opaque, enabled cover reports its screen rect as the occluded area.
            Assert.True(occluder.GetOccludedArea(out area));
            Assert.Equal(new Rect(1450f, 650f, 300f, 200f), area);
            // A CanvasGroup at half alpha makes the cover stop occluding. Disabling its Image has
            // the same effect once alpha is back at 1.
            CanvasGroup fade = occluder.gameObject.AddComponent<CanvasGroup>();
            fade.alpha = 0.5f;
            Assert.False(occluder.GetOccludedArea(out area));
            fade.alpha = 1f;
            Part<Image>(panel, "Cover").enabled = false;
            Assert.False(occluder.GetOccludedArea(out area));
        }

        [Fact]
        public void ScrollViewsReportDragsSnapToPagesShowDotsAndScrollToLocators()
        {
            UiManager.Panel panel = Open("SettingsPanel");
            var help = Part<Lanvivia.Ui.ScrollRect>(panel, "Help");
            var snap = help.GetComponent<ScrollViewPageSnap>();
            var dots = Part<ScrollViewPageDots>(panel, "Dots");
            var events = new List<string>();
            help.startedScrolling += () => events.Add("started");
            help.draggingChanged += dragging => events.Add("dragging " + dragging);
            help.draggingOverLimit += (limit, velocity, held) => events.Add("over " + limit.x + " " + held);
            help.contentSizeChanged += size => events.Add("size " + size.x);
            // Pages are counted asynchronously, so the test waits for all three before reading the
            // dot colours.
            StepUntil(() => snap.PageCount == 3);
            Host.Step(Frame);
            // Dots are spawned as clones, and only the active page's dot is white; the others are
            // grey.
            Func<Color[]> colours = () => panel.GameObject.GetComponentsInChildren<Image>().Where(dot => dot.name == "Dot(Clone)").Select(dot => dot.color).ToArray();
            Color grey = new Color(0.5f, 0.5f, 0.5f, 1f);
            Assert.Equal(new[] { Color.white, grey, grey }, colours());

            // Dragging right from the first page goes past the left limit. The events record the
            // start, the drag state, and the over-limit callbacks while held and on release, at a
            // normalised overshoot of -0.125.
            Host.DragScrollView(help, Vector2.zero, new Vector2(100f, 0f), new Vector2(10f, 0f));
            Assert.Equal(new[] { "started", "dragging True", "over -0.125 True", "over -0.125 False", "dragging False" }, events);
            Host.Step(Frame);
            Assert.Equal(0, snap.ActivePage);
            Assert.Equal(0f, help.normalizedPosition.x, 4);

            // A drag of -128 followed by -250 is enough to move on by one page, and snapping
            // settles at 0.5, the middle of three pages, within two frames.
            Host.DragScrollView(help, new Vector2(-128f, 0f), new Vector2(-250f, 0f));
            Host.Step(2, Frame);
            Assert.Equal(1, snap.ActivePage);
            Assert.Equal(0.5f, help.normalizedPosition.x, 4);
            Assert.Equal(new[] { grey, Color.white, grey }, colours());

            // A long drag lands on the last page at position 1.
            Host.DragScrollView(help, new Vector2(-800f, 0f), new Vector2(-50f, 0f));
            Host.Step(2, Frame);
            Assert.Equal(2, snap.ActivePage);
            Assert.Equal(1f, help.normalizedPosition.x, 4);

            events.Clear();
            // Hiding a page and shrinking the content to 800 wide raises one size event and leaves
            // two pages. The active page is clamped from 2 to 1, still at the end.
            Part<Transform>(panel, "Page2").gameObject.SetActive(false);
            help.content.sizeDelta = new Vector2(800f, 300f);
            Host.Step(2, Frame);
            Assert.Equal(new[] { "size 800" }, events);
            Assert.Equal(1, snap.ActivePage);
            Assert.Equal(1f, help.normalizedPosition.x, 4);
            Assert.Equal(new[] { grey, Color.white }, colours());

            var list = Part<ScrollViewSelector>(panel, "List");
            // Select returns true for a known locator. An unknown one is still accepted, and the
            // selector finishes at vertical position 1.
            Assert.True(list.Select("credits"));
            list.Select("nowhere");
            Host.Step(Frame);
            Assert.True(list.Finished);
            Assert.Equal(1f, list.GetComponent<Lanvivia.Ui.ScrollRect>().normalizedPosition.y, 4);
        }

        /// <summary>
        /// Presses the mouse at one point and lets go at another, a frame apart from each move.
        /// </summary>
        private static void Tap(Vector2 down, Vector2 up)
        {
            // The four steps are hover, press, move while held, and release, each on its own
            // frame, so the input module sees every transition.
            Host.SetMouse(down, false);
            Host.Step(Frame);
            Host.SetMouse(down, true);
            Host.Step(Frame);
            Host.SetMouse(up, true);
            Host.Step(Frame);
            Host.SetMouse(up, false);
            Host.Step(Frame);
        }

        [Fact]
        public void TapsCountOnTheSameObjectOrButtonAndAntiButtonsOnTheirOwnObjects()
        {
            UiManager.Panel panel = Open("UiComponentsPanel");
            var eventSystem = new GameObject("EventSystem");
            eventSystem.AddComponent<EventSystem>();
            var taps = new List<string>();
            // The module is added by hand because the panel has no event system. Each valid tap
            // reports the touched object's name and whether it counts as pressable.
            eventSystem.AddComponent<StandaloneInputModuleExtended>().validTapOnUiObjectEvent += tap => taps.Add(tap.touchedObject.name + " " + tap.IsPressable);
            var presses = new List<string>();
            AntiButton sheet = Part<AntiButton>(panel, "Sheet");
            sheet.onPressedDown += () => presses.Add("down");
            sheet.onPressedUp += () => presses.Add("up");

            // Four taps yield only two reports. The tap that moves from 300 to 700 starts and ends
            // on different objects.
            Tap(new Vector2(300f, 300f), new Vector2(380f, 300f));
            Tap(new Vector2(700f, 300f), new Vector2(700f, 300f));
            Tap(new Vector2(300f, 300f), new Vector2(700f, 300f));
            Tap(new Vector2(1320f, 300f), new Vector2(1320f, 300f));
            Assert.Equal(new[] { "Play True", "Sheet False" }, taps);
            Assert.Equal(new[] { "down", "up" }, presses);

            // Taps at these two points reach neither handler on the sheet, so the anti-button's
            // down and up stay at one each.
            Tap(new Vector2(1550f, 400f), new Vector2(1550f, 400f));
            Tap(new Vector2(1000f, 800f), new Vector2(1000f, 800f));
            Assert.Equal(new[] { "down", "up" }, presses);

            var raycaster = panel.GameObject.GetComponent<Lanvivia.Ui.GraphicRaycaster>();
            var hits = new List<RaycastResult>();
            // Both the Icon and the Play button under it are hit, in that order.
            raycaster.Raycast(new Vector2(300f, 300f), EventSystem.current, hits);
            Assert.Equal(new[] { "Icon", "Play" }, hits.Select(hit => hit.gameObject.name));
            // The filter delegate is static and shared by every raycaster, so the finally block
            // clears it to keep it from leaking into other tests.
            Lanvivia.Ui.GraphicRaycaster.filterRaycastArrayDelegate = found => found.RemoveAll(hit => hit.gameObject.name == "Icon");
            try
            {
                hits.Clear();
                raycaster.Raycast(new Vector2(300f, 300f), EventSystem.current, hits);
                Assert.Equal(new[] { "Play" }, hits.Select(hit => hit.gameObject.name));
            }
            finally
            {
                Lanvivia.Ui.GraphicRaycaster.filterRaycastArrayDelegate = null;
            }
        }

        [Fact]
        public void ProgressBarSizesFromItsParentEdgeBetweenItsLimits()
        {
            UiManager.Panel panel = Open("UiComponentsPanel");
            var bar = Part<ProgressBarScaler>(panel, "Fill");
            Host.Step(Frame);
            // After one frame the fill starts at 80 wide with progress at its default.
            Assert.Equal(80f, bar.GetComponent<RectTransform>().rect.width);

            bar.progress = 0.25f;
            Host.Step(Frame);
            // At progress 0.25 the fill is 160 wide and starts at screen x 760. The Level part's
            // bottom offset stays 0.
            Assert.Equal(160f, bar.GetComponent<RectTransform>().rect.width);
            Assert.Equal(760f, bar.GetComponent<RectTransform>().GetScreenRectangle(null).xMin);
            Assert.Equal(0f, RectOf(panel, "Level").offsetMin.y);
            // Widening the bar to 800 by 40 resizes the fill on the next frame, to 320 wide and
            // the bar's full 40 in height.
            RectOf(panel, "Bar").sizeDelta = new Vector2(800f, 40f);
            Host.Step(Frame);
            Assert.Equal(320f, bar.GetComponent<RectTransform>().rect.width);
            Assert.Equal(40f, bar.GetComponent<RectTransform>().rect.height);
        }

        [Fact]
        public void ProgressBarWithNoHeightAtStartSizesFromItsTopEdge()
        {
            UiManager.Panel panel = Open("UiComponentsPanel");
            Host.Step(Frame);
            // Gauge starts with no height; after a frame it takes 400 by 20 from its top edge.
            Assert.Equal(new Vector2(400f, 20f), RectOf(panel, "Gauge").rect.size);
        }

        [Fact]
        public void DeviceAdjustmentsFollowTheOrientationAndResetWithoutAnEntry()
        {
            UiManager.Panel panel = Open("UiComponentsPanel");
            RectTransform adjusted = RectOf(panel, "Adjusted"), anchored = RectOf(panel, "Anchored");
            var scaler = panel.GameObject.GetComponent<GameCanvasScaler>();
            var pulse = Part<Animation>(panel, "Pulse");
            // These are the landscape values the panel opens with, before any orientation change.
            Assert.Equal(new Vector2(10f, -20f), adjusted.anchoredPosition);
            Assert.Equal(new Vector2(-40f, -50f), anchored.offsetMin);
            Assert.Equal(new Vector2(50f, 6f), anchored.offsetMax);

            // Portrait moves and resizes the adjusted rect, shifts the anchored one's minimum
            // offset, sets the scaler to match height (1), and swaps the pulse clip.
            Host.SetOrientation(ScreenOrientation.Portrait);
            Host.Step(Frame);
            Assert.Equal(new Vector2(10f, 20f), adjusted.anchoredPosition);
            Assert.Equal(100f, adjusted.sizeDelta.y);
            Assert.Equal(new Vector3(105f, 1000f, 0f), adjusted.localPosition);
            Assert.Equal(new Vector2(-50f, -50f), anchored.offsetMin);
            Assert.Equal(1f, scaler.matchWidthOrHeight);
            Assert.Equal("pulse_portrait", pulse.clip.name);

            // LandscapeRight keeps the anchored position but resets size, local position, the
            // scaler match and the clip to the values used when no entry applies.
            Host.SetOrientation(ScreenOrientation.LandscapeRight);
            Host.Step(Frame);
            Assert.Equal(new Vector2(10f, 20f), adjusted.anchoredPosition);
            Assert.Equal(80f, adjusted.sizeDelta.y);
            Assert.Equal(new Vector3(100f, 1000f, 0f), adjusted.localPosition);
            Assert.Equal(0f, scaler.matchWidthOrHeight);
            Assert.Equal("pulse_idle", pulse.clip.name);
        }

        [Fact]
        public void PrefabTrimmerDereferencesThePopulatorsItDestroys()
        {
            UiManager.Panel panel = Open("UiComponentsPanel");
            // The trimmer has removed the Debug part, inactive children included, by the time the
            // panel is open.
            Assert.DoesNotContain(panel.GameObject.GetComponentsInChildren<Transform>(true), part => part.name == "Debug");

            // Driving the debug selector after the trim must still run through a frame and leave
            // the Kept part active.
            panel.GetPanelData<UiDataStorageNodeSelector>("debug").SetState("on");
            Host.Step(Frame);
            Assert.True(Part<Transform>(panel, "Kept").gameObject.activeSelf);
        }
    }
}
