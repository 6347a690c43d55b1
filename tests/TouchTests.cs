/*
 * Feeds scripted finger states to the touch manager one frame at a time, then checks the
 * notifications and touch events it raises and which touchable objects a touch hits. The small
 * behaviour classes give touchable objects a linked behaviour of a known type, and two of them
 * count or keep their touches. ClaimingInitialiser adds a manager whose IsHandlingInput answer the
 * tests switch on and off. Start runs the program, Record subscribes listeners that append to a
 * shared log, and Frame sets the fingers, steps once and returns that log, so each assertion reads
 * the notifications of exactly one frame. Other tests cover screen density, pressure, the main and
 * ray cameras, fitting a camera to the screen shape, and box collider geometry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Game;
using Lanvivia;
using Lanvivia.NotificationManagement;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;
using Finger = System.ValueTuple<int, UnityEngine.TouchPhase, UnityEngine.Vector2, float>;

namespace Tests
{
    /// <summary>
    /// A linked behaviour type with no code of its own; the object notifications are filtered by
    /// this type, and ChildTarget objects reach Target listeners too.
    /// </summary>
    public class Target : UnityBehaviour
    {
    }

    public class ChildTarget : Target
    {
    }

    /// <summary>
    /// Counts calls to OnTouched, so a test can check that a hit reached the behaviour.
    /// </summary>
    public class SimpleTarget : UnityBehaviour, ITouchableBehaviour
    {
        public int touches;

        public void OnTouched()
        {
            touches++;
        }
    }

    public class ExtendedTarget : UnityBehaviour, ITouchableBehaviourExtended
    {
        /// <summary>
        /// Keeps each touch's data, including the collider hit and whether it was a pressure touch.
        /// </summary>
        public readonly List<TouchableBehaviourData> touches = new List<TouchableBehaviourData>();

        public void OnTouched(TouchableBehaviourData touchData)
        {
            touches.Add(touchData);
        }
    }

    public class ClaimingManager : Manager, IInputHandlerManager
    {
        public bool claiming;

        /// <summary>
        /// Gives the same answer for every pointer; the tests flip claiming between frames.
        /// </summary>
        public bool IsHandlingInput(int pointerId)
        {
            return claiming;
        }
    }

    public class ClaimingInitialiser : GameInitialiser
    {
        public ClaimingManager Claims { get; private set; }

        protected override void OnInitialise()
        {
            base.OnInitialise();
            // Exposes the acquired manager through Claims so tests can switch it.
            Claims = AcquireManager<ClaimingManager>();
        }
    }

    public class TouchTests : HostTest
    {
        // With the main camera ten units behind the origin, these pixels look at x = 0, 3 and -3,
        // and at y = 3, on the default 1920 by 1080 screen.
        private const float Centre = 960f, Right = 1240f, Left = 680f, Middle = 540f, Top = 820f;

        private readonly List<string> log = new List<string>();
        /// <summary>
        /// Set by Start once the scene is up; Touches and Record both go through it.
        /// </summary>
        private GameInitialiser initialiser;

        private T Start<T>(Action assetScene = null) where T : GameInitialiser
        {
            if (assetScene != null)
            {
                Host.AddScene(GameInitialiser.AssetSceneName, assetScene);
            }
            // Three frames let the scene and its managers start before any touches are fed.
            var started = StartScene<T>();
            Host.Step(3);
            initialiser = started;
            return started;
        }

        private TouchManager Touches
        {
            get { return initialiser.TouchManager; }
        }

        private void Record<T>(Func<T, string> describe) where T : INotification
        {
            initialiser.NotificationManager.Listen<T>(new Listener(), notification => log.Add(describe(notification)));
        }

        private void RecordObjectTouches<T>() where T : UnityBehaviour
        {
            // Down and touched notifications are generic on the linked behaviour type, so a test
            // records each type it wants to see.
            Record<NotificationTouchDownOnTouchableObject<T>>(notification => "down " + notification.TouchLinkedBehaviour.name);
            Record<NotificationTouchableObjectTouched<T>>(notification => "touched " + notification.TouchLinkedBehaviour.name);
        }

        private static Finger F(int fingerId, TouchPhase phase, float x, float y, float pressure = 0f)
        {
            // Pressure defaults to 0, so most fingers carry none.
            return (fingerId, phase, new Vector2(x, y), pressure);
        }

        /// <summary>
        /// Runs one frame with these fingers and gives what was recorded during it.
        /// </summary>
        private string Frame(params Finger[] fingers)
        {
            // Clearing first means the returned text holds only this frame's notifications, in the
            // order they were raised.
            log.Clear();
            Host.SetTouches(fingers);
            Host.Step();
            return string.Join(", ", log);
        }

        private string Tap(float x, float y)
        {
            // The two frames are joined by " | ", so a result of " | " alone means nothing was
            // raised in either frame.
            return Frame(F(0, TouchPhase.Began, x, y)) + " | " + Frame(F(0, TouchPhase.Ended, x, y));
        }

        private static string Ids(IEnumerable<TouchData> touches)
        {
            // Joins finger ids with no separator, so fingers 0, 1 and 2 read "012".
            return string.Join("", touches.Select(touch => touch.FingerId));
        }

        private static Camera MainCamera(float x = 0f)
        {
            var gameObject = new GameObject("Camera") { tag = "MainCamera" };
            // Ten units back on z, facing +z by default, which the pixel constants assume.
            gameObject.transform.position = new Vector3(x, 0f, -10f);
            return gameObject.AddComponent<Camera>();
        }

        /// <summary>
        /// A touchable object, made from the prefab under Resources/Touch that sets its serialised
        /// options when one is named.
        /// </summary>
        private static TouchableObject Touchable<T>(string name, float x, float y = 0f, float z = 0f, int layer = 0, string prefab = null) where T : UnityBehaviour
        {
            // With a prefab, the TouchableObject and its serialised options come from the prefab;
            // otherwise a bare one is added.
            GameObject gameObject = prefab == null ? new GameObject() : UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Touch/" + prefab));
            gameObject.name = name;
            gameObject.layer = layer;
            gameObject.transform.position = new Vector3(x, y, z);
            var touchable = prefab == null ? gameObject.AddComponent<TouchableObject>() : gameObject.GetComponent<TouchableObject>();
            touchable.SetLinkedBehaviour(gameObject.AddComponent<T>());
            // A default unit box becomes the object's whole collider list, so the object is hit
            // only within half a unit of its position.
            touchable.SetColliders(new Collider[] { gameObject.AddComponent<BoxCollider>() });
            return touchable;
        }

        [Fact]
        public void FingersKeepTheirOwnDataAcrossFramesWhateverTheOrderTheyLift()
        {
            Start<GameInitialiser>();
            var data = new Dictionary<int, TouchData>();
            // Stores each finger's TouchData when it begins, so the continue handler can check
            // that it later receives the same instance.
            Touches.OnTouchBegin += touch => { data[touch.FingerId] = touch; log.Add("begin " + touch.FingerId); };
            Touches.OnTouchContinues += touch => log.Add((data[touch.FingerId] == touch ? "continue " : "new ") + touch.FingerId);
            Touches.OnTouchEnd += touch => log.Add("end " + touch.FingerId);
            // Lists the lifted ids and then all ids, so "lifted 0 of 012" means finger 0 lifted
            // while the set still held all three.
            Record<NotificationTouchedLifted>(lifted => "lifted " + Ids(lifted.RemainingTouches.Where(touch => lifted.WasFingerIdLifted(touch.FingerId))) + " of " + Ids(lifted.RemainingTouches));
            Record<NotificationIsTouchingScreen>(touching => "touching");
            Record<NotificationNoTouches>(none => "none");
            Record<NotificationAdditionalTouchBegun>(added => "added " + Ids(added.CurrentTouches));
            Record<NotificationMultiTouchContinues>(multi => "multi " + Ids(multi.Touches));

            // A single first touch also raises "added".
            Assert.Equal("touching, begin 0, added 0", Frame(F(0, TouchPhase.Began, 100, 100)));
            Assert.Equal("touching, continue 0, begin 1, added 01",
                Frame(F(0, TouchPhase.Moved, 110, 100), F(1, TouchPhase.Began, 500, 500)));
            // "multi" first appears here, the first frame in which two fingers were already down.
            Assert.Equal("touching, continue 0, continue 1, begin 2, added 012, multi 012",
                Frame(F(0, TouchPhase.Stationary, 110, 100), F(1, TouchPhase.Moved, 520, 500), F(2, TouchPhase.Began, 900, 300)));
            // In the frame it lifts, finger 0 is still listed and still counted in "multi"; it is
            // gone from the next frame.
            Assert.Equal("lifted 0 of 012, end 0, touching, continue 1, continue 2, multi 012",
                Frame(F(0, TouchPhase.Ended, 110, 100), F(1, TouchPhase.Stationary, 520, 500), F(2, TouchPhase.Moved, 903, 300)));
            Assert.Equal("touching, continue 1, continue 2, multi 12",
                Frame(F(1, TouchPhase.Moved, 530, 500), F(2, TouchPhase.Stationary, 903, 300)));

            Assert.Equal(new Vector2(530, 500), data[1].Position);
            // The delta is measured from where the finger began at (500, 500), not from the last
            // frame: 530 − 500 = 30.
            Assert.Equal(new Vector2(30, 0), data[1].DeltaPositionFromTouchStart);
            Assert.True(data[1].HasBeenIntentionallyMovedDuringLifespan);
            // A 3 pixel drift at the default screen is not an intentional move.
            Assert.Equal(new Vector2(3, 0), data[2].DeltaPositionFromTouchStart);
            Assert.False(data[2].HasBeenIntentionallyMovedDuringLifespan);
            // Fingers are listed in the order they were passed, and "none" follows in the same
            // frame as the last lift.
            Assert.Equal("lifted 21 of 21, end 2, end 1, none",
                Frame(F(2, TouchPhase.Ended, 903, 300), F(1, TouchPhase.Ended, 530, 500)));
            // An empty frame still reports "none".
            Assert.Equal("none", Frame());
        }

        [Fact]
        public void IntentionalMovementFollowsTheScreenDensity()
        {
            Start<GameInitialiser>();
            TouchData touch = null;
            Touches.OnTouchBegin += began => touch = began;
            // At this density a (1, 1) move of about 1.41 pixels is below the threshold, and (3,
            // 0) from the start is above it.
            Host.SetScreen(1920, 1080, 40f);

            Frame(F(0, TouchPhase.Began, 100, 100));
            Frame(F(0, TouchPhase.Moved, 101, 101));
            Assert.False(touch.HasBeenIntentionallyMovedDuringLifespan);
            Frame(F(0, TouchPhase.Moved, 103, 100));
            Assert.True(touch.HasBeenIntentionallyMovedDuringLifespan);
            // Returning to the start point does not clear the flag once it is set.
            Frame(F(0, TouchPhase.Moved, 100, 100));
            Assert.True(touch.HasBeenIntentionallyMovedDuringLifespan);
        }

        [Fact]
        public void TouchesTheInterfaceClaimsStayOutOfTheScene()
        {
            var claims = Start<ClaimingInitialiser>().Claims;
            Record<NotificationFirstTouchBegunOverUi>(first => "ui first " + first.NewTouchOverUi.IsOverUi);
            Record<NotificationSingleTouchContinuesOverUi>(continues => "ui continues");
            Record<NotificationSingleUiTouchAndLift>(tap => "ui tap " + tap.TapTouchData.HasAlwaysBeenOverUi);
            Record<NotificationFirstTouchBegun>(first => "first");
            Record<NotificationSingleTouchContinues>(continues => "continues");
            Record<NotificationSingleTouchAndLift>(tap => "tap");
            Record<NotificationInputSwipe>(swipe => "swipe");
            // Finger 0 reports as over the interface from now on.
            Host.SetPointerOverUi(0, true);

            // Without an EventSystem the over-interface report has no effect, and the tap raises
            // the scene notifications.
            Assert.Equal("first | tap", Tap(100, 100));
            new GameObject("EventSystem").AddComponent<EventSystem>();
            // With an EventSystem the same touch raises only the interface notifications.
            Assert.Equal("ui first True", Frame(F(0, TouchPhase.Began, 100, 100)));
            Assert.Equal("ui continues", Frame(F(0, TouchPhase.Stationary, 100, 100)));
            Assert.Equal("ui tap True", Frame(F(0, TouchPhase.Ended, 100, 100)));

            Host.SetPointerOverUi(0, false);
            // The touch is no longer over the interface but the manager claims it, so it continues
            // as an interface touch and lifting raises no tap of either kind.
            claims.claiming = true;
            Frame(F(0, TouchPhase.Began, 100, 100));
            Assert.Equal("ui continues", Frame(F(0, TouchPhase.Moved, 200, 100)));
            Assert.Equal("", Frame(F(0, TouchPhase.Ended, 200, 100)));
        }

        [Fact]
        public void SceneTapsAndSwipesFollowTheirRules()
        {
            Start<GameInitialiser>();
            Record<NotificationFirstTouchBegun>(first => "first " + first.TouchedObjectsInfo.hasTouchedObject);
            Record<NotificationSingleTouchContinues>(continues => "continues");
            Record<NotificationSingleTouchAndLift>(tap => "tap " + tap.TouchedObjectOrUi);
            Record<NotificationInputSwipe>(swipe => "swipe " + swipe.SwipeData.SwipeDirection);

            // A tap on empty space raises first and tap with nothing touched.
            Assert.Equal("first False | tap False", Tap(100, 100));
            Frame(F(0, TouchPhase.Began, 100, 100));
            // A (2, 1) drift while held still counts as a tap.
            Assert.Equal("continues", Frame(F(0, TouchPhase.Stationary, 102, 101)));
            Assert.Equal("tap False", Frame(F(0, TouchPhase.Ended, 102, 101)));

            // A swipe compares the start with the last moved point, lifted within 0.3 s.
            foreach (var (x, y, direction) in new[] { (200f, 110f, "Right"), (100f, 200f, "Up"), (40f, 90f, "Left"), (90f, 0f, "Down") })
            {
                Frame(F(0, TouchPhase.Began, 100, 100));
                Frame(F(0, TouchPhase.Moved, x, y));
                Assert.Equal("swipe " + direction, Frame(F(0, TouchPhase.Ended, x, y)));
            }
            Frame(F(0, TouchPhase.Began, 100, 100));
            // The 12 pixel rise in the first move does not count; (100, 0) from the start to the
            // last point reads as Right.
            Frame(F(0, TouchPhase.Moved, 103, 112));
            Frame(F(0, TouchPhase.Moved, 200, 100));
            Assert.Equal("swipe Right", Frame(F(0, TouchPhase.Ended, 200, 100)));
            Frame(F(0, TouchPhase.Began, 100, 100));
            Frame(F(0, TouchPhase.Stationary, 100, 100));
            // Twenty frames held before moving make the lift too late to count as a swipe.
            Host.Step(20);
            Frame(F(0, TouchPhase.Moved, 200, 100));
            Assert.Equal("", Frame(F(0, TouchPhase.Ended, 200, 100)));

            // A second finger during the touch cancels its tap.
            Frame(F(0, TouchPhase.Began, 100, 100));
            Frame(F(0, TouchPhase.Stationary, 100, 100), F(1, TouchPhase.Began, 500, 500));
            Frame(F(0, TouchPhase.Stationary, 100, 100), F(1, TouchPhase.Ended, 500, 500));
            Assert.Equal("", Frame(F(0, TouchPhase.Ended, 100, 100)));
        }

        [Fact]
        public void ASwipeComparesATouchOnlyWithItsOwnStart()
        {
            var claims = Start<ClaimingInitialiser>().Claims;
            Record<NotificationInputSwipe>(swipe => "swipe " + swipe.SwipeData.SwipeDirection);

            // A touch that begins on the interface and slides off into the scene.
            Tap(1000, 300);
            claims.claiming = true;
            // Claimed as the finger lands and released a frame later; the following 40 pixel move
            // to the right makes no swipe.
            Frame(F(0, TouchPhase.Began, 300, 300));
            claims.claiming = false;
            Frame(F(0, TouchPhase.Moved, 340, 300));
            Assert.Equal("", Frame(F(0, TouchPhase.Ended, 340, 300)));

            // The finger left alone after two land together.
            Tap(900, 1500);
            Frame(F(0, TouchPhase.Began, 540, 900), F(1, TouchPhase.Began, 200, 900));
            Frame(F(0, TouchPhase.Stationary, 540, 900), F(1, TouchPhase.Ended, 200, 900));
            // Finger 0 stays down after finger 1 lifts, then moves 100 pixels right of its own
            // landing point, and still makes no swipe.
            Frame(F(0, TouchPhase.Moved, 640, 900));
            Assert.Equal("", Frame(F(0, TouchPhase.Ended, 640, 900)));
        }

        [Fact]
        public void TwoFingersTiltZoomAndRotate()
        {
            Start<GameInitialiser>();
            Record<NotificationInputTilt>(tilt => "tilt " + tilt.TiltData.DeltaTilt);
            Record<NotificationInputZoom>(zoom => "zoom " + zoom.ZoomData.DeltaZoom + " at " + zoom.ZoomData.ZoomCentre.x + " " + zoom.ZoomData.ZoomCentre.y);
            Record<NotificationInputRotate>(rotate => "rotate " + rotate.RotateData.DeltaRotate);

            // The frame in which two fingers land raises nothing; the gestures begin the frame
            // after.
            Assert.Equal("", Frame(F(0, TouchPhase.Began, 400, 500), F(1, TouchPhase.Began, 600, 500)));
            // Fingers that have not moved still report all three gestures with zero deltas,
            // centred on their midpoint (500, 500).
            Assert.Equal("tilt 0, zoom 0 at 500 500, rotate 0", Frame(F(0, TouchPhase.Stationary, 400, 500), F(1, TouchPhase.Stationary, 600, 500)));
            // Both fingers rise 30 pixels (tilt 30), their gap grows from 200 to 300 (zoom 100),
            // and the midpoint moves to (550, 530).
            Assert.Equal("tilt 30, zoom 100 at 550 530, rotate 4.6875", Frame(F(0, TouchPhase.Moved, 400, 530), F(1, TouchPhase.Moved, 700, 530)));
            // The pair turns from horizontal to vertical around the same midpoint with the same
            // 300 pixel gap: rotate 90, zoom 0, tilt 0.
            Assert.Equal("tilt 0, zoom 0 at 550 530, rotate 90", Frame(F(0, TouchPhase.Moved, 550, 380), F(1, TouchPhase.Moved, 550, 680)));
            // With one finger lifted, no two-finger gesture is raised.
            Assert.Equal("", Frame(F(0, TouchPhase.Ended, 550, 380), F(1, TouchPhase.Stationary, 550, 680)));
        }

        [Fact]
        public void PressureCrossingTheThresholdIsReportedAndHitsPressureObjects()
        {
            ExtendedTarget target = null;
            Start<GameInitialiser>(() =>
            {
                MainCamera();
                TouchableObject touchable = Touchable<ExtendedTarget>("Pressure", 0f, prefab: "PressureTouchable");
                target = (ExtendedTarget)touchable.LinkedBehaviour;
            });
            Record<NotificationSinglePressureTouch>(pressure => pressure.PressureMode + " " + pressure.TouchedObjectOrUi);
            // Pressure is read only while the host reports support, which is turned off further
            // down.
            Host.TouchPressureSupported = true;

            // A pressure of 1 is below the threshold and 2.5 is above it.
            Assert.Equal("", Frame(F(0, TouchPhase.Began, Centre, Middle, 1f)));
            Assert.Empty(target.touches);
            Assert.Equal("Exceeded True", Frame(F(0, TouchPhase.Stationary, Centre, Middle, 2.5f)));
            Assert.True(Assert.Single(target.touches).isPressureTouch);
            // Staying above the threshold is not reported again, and the object is not hit again.
            Assert.Equal("", Frame(F(0, TouchPhase.Stationary, Centre, Middle, 3f)));
            // Dropping back below reports Released while the finger is still over the object.
            Assert.Equal("Released True", Frame(F(0, TouchPhase.Stationary, Centre, Middle, 1f)));
            Assert.Equal("", Frame(F(0, TouchPhase.Ended, Centre, Middle, 0f)));
            Assert.Single(target.touches);

            Host.TouchPressureSupported = false;
            Frame(F(0, TouchPhase.Began, Centre, Middle, 1f));
            // Without support, even a pressure of 3 raises nothing.
            Assert.Equal("", Frame(F(0, TouchPhase.Stationary, Centre, Middle, 3f)));

            // A hard press as the finger lands is one hit check too.
            Frame(F(0, TouchPhase.Ended, Centre, Middle, 0f));
            Host.TouchPressureSupported = true;
            RecordObjectTouches<ExtendedTarget>();
            // A hard press on landing raises the down notification and Exceeded in the same frame.
            Assert.Equal("down Pressure, Exceeded True", Frame(F(0, TouchPhase.Began, Centre, Middle, 3f)));
        }

        [Fact]
        public void AssetSceneObjectsAreTouchedByTheirPhaseAndBehaviour()
        {
            TouchableObject plain = null, extended = null, simple = null, child = null;
            Start<GameInitialiser>(() =>
            {
                MainCamera();
                plain = Touchable<Target>("Plain", 0f);
                // Behind sits at z 5, behind Plain on the same line of sight, so only the nearer
                // Plain is reported.
                Touchable<Target>("Behind", 0f, z: 5f);
                extended = Touchable<ExtendedTarget>("Extended", 3f);
                // Limited to the Began phase, Extended is reported on the down frame and raises no
                // touched notification on lift.
                extended.ValidTouchPhase = TouchPhase.Began;
                simple = Touchable<SimpleTarget>("Simple", -3f, layer: 8);
                // On layer 8 with a mask of layer 8 only, so rays can reach it.
                simple.TouchLayerMask = 1 << 8;
                // Placed at y 3, above Plain, where the Top pixel looks.
                child = Touchable<ChildTarget>("Child", 0f, 3f, prefab: "ParentClassTouchable");
            });
            RecordObjectTouches<Target>();
            RecordObjectTouches<ExtendedTarget>();
            RecordObjectTouches<SimpleTarget>();
            Record<NotificationSingleTouchAndLift>(tap => "tap " + tap.TouchedObjectOrUi);

            Assert.Equal("down Plain | touched Plain, tap True", Tap(Centre, Middle));
            Assert.Equal("down Extended | tap True", Tap(Right, Middle));
            // OnTouched still receives one non-pressure touch, whose hit is the object's own box.
            var extendedTouch = Assert.Single(((ExtendedTarget)extended.LinkedBehaviour).touches);
            Assert.False(extendedTouch.isPressureTouch);
            Assert.Same(extended.Colliders[0], extendedTouch.hitInfo.collider);
            Assert.Equal("down Simple | tap True", Tap(Left, Middle));
            // Simple's OnTouched counts one touch, though no touched notification is logged for
            // it.
            Assert.Equal(1, ((SimpleTarget)simple.LinkedBehaviour).touches);
            // ChildTarget is reported through the Target listeners.
            Assert.Equal("down Child | touched Child, tap True", Tap(Centre, Top));

            // Lifting after a drag, or off the object, is no tap on it.
            Frame(F(0, TouchPhase.Began, Centre, Middle));
            Frame(F(0, TouchPhase.Moved, Centre + 20, Middle));
            // A 20 pixel drag and back still counts as a drag, so lifting at the start point
            // raises nothing.
            Assert.Equal("", Frame(F(0, TouchPhase.Ended, Centre, Middle)));
            Frame(F(0, TouchPhase.Began, Centre, Middle));
            // Pixel y 100 looks well below the object, so lifting there raises nothing.
            Assert.Equal("", Frame(F(0, TouchPhase.Ended, Centre, 100)));
        }

        [Fact]
        public void HitsFollowTheLayerMasksTheDoubleTapAndTheRayCamera()
        {
            TouchableObject masked = null, twice = null;
            Start<GameInitialiser>(() =>
            {
                MainCamera();
                masked = Touchable<Target>("Masked", 0f, layer: 9);
                // On layer 9 with a mask of only layer 8, so it is never hit.
                masked.TouchLayerMask = 1 << 8;
                twice = Touchable<Target>("Twice", 3f, prefab: "DoubleTapTouchable");
            });
            RecordObjectTouches<Target>();

            Assert.Equal(" | ", Tap(Centre, Middle));

            // The first tap more than 0.4 s after the last one that counted is held back.
            Host.Step(30);
            Assert.Equal("down Twice | ", Tap(Right, Middle));
            // The first tap after the wait registers only down; this second tap, within the
            // window, reaches touched.
            Assert.Equal("down Twice | touched Twice", Tap(Right, Middle));
            Host.Step(30);
            // After another wait the count starts over.
            Assert.Equal("down Twice | ", Tap(Right, Middle));

            // Rays now come from a camera at x 3, so the centre pixel looks at Twice.
            Touches.SetRayCamera(MainCamera(3f));
            Assert.Equal("down Twice | touched Twice", Tap(Centre, Middle));
        }

        [Fact]
        public void RegisteringAndColliderLinksChangeWhatIsHit()
        {
            Start<GameInitialiser>();
            MainCamera();
            RecordObjectTouches<Target>();
            // Made after the asset scene has loaded, so it is not hit until it is registered.
            TouchableObject late = Touchable<Target>("Late", 0f);
            var other = new GameObject("Other");
            other.transform.position = new Vector3(3f, 0f, 0f);
            BoxCollider otherBox = other.AddComponent<BoxCollider>();
            var part = new GameObject("Part");
            part.transform.SetParent(late.transform);
            part.transform.localPosition = new Vector3(-3f, 0f, 0f);
            // Part is a child three units left of Late, and is not in Late's collider list until
            // the cache below.
            part.AddComponent<BoxCollider>();

            Assert.Equal(" | ", Tap(Centre, Middle));
            Touches.RegisterAsset(late.gameObject);
            Assert.Equal("down Late | touched Late", Tap(Centre, Middle));
            Assert.Equal(" | ", Tap(Right, Middle));
            // Linking another object's collider makes touches on that object count for Late.
            late.AddColliderLink(otherBox);
            Assert.Equal("down Late | touched Late", Tap(Right, Middle));
            late.EnableColliders(false);
            Assert.Equal(" | ", Tap(Right, Middle));
            late.EnableColliders(true);
            // The list now holds only the other box, so Late's own box no longer counts.
            late.SetColliders(new Collider[] { otherBox });
            Assert.Equal(" | ", Tap(Centre, Middle));
            // Caching takes the colliders under Late, its own box and Part's, and leaves the other
            // box out.
            late.CacheAllChildColliders();
            Assert.Equal("down Late | touched Late", Tap(Left, Middle));
            Assert.Equal("down Late | touched Late", Tap(Centre, Middle));
            Assert.Equal(" | ", Tap(Right, Middle));

            // After deregistering, no collider of Late is hit.
            Touches.DeregisterAsset(late);
            Assert.Equal(" | ", Tap(Centre, Middle));
        }

        [Fact]
        public void CamerasFitTheirViewToTheScreenShape()
        {
            Start<GameInitialiser>();
            Camera perspective = MainCamera();
            perspective.gameObject.AddComponent<HorizontalFov>();
            var flat = new GameObject("Flat").AddComponent<Camera>();
            flat.gameObject.AddComponent<HorizontalSize>();

            // Both components keep the horizontal view fixed: tan(26.2313°/2) × 1920/1080 and
            // tan(72.7344°/2) × 1080/1920 both equal tan 22.5°, a 45° horizontal field.
            Assert.Equal(26.2313, perspective.fieldOfView, 3);
            // 2.8125 × 1920/1080 = 5 and 8.8889 × 1080/1920 = 5, the same half width in units.
            Assert.Equal(2.8125f, flat.orthographicSize);
            Host.SetScreen(1080, 1920, 400f);
            // One frame lets the components see the new screen shape.
            Host.Step();
            Assert.Equal(72.7344, perspective.fieldOfView, 3);
            Assert.Equal(8.8889, flat.orthographicSize, 3);
        }

        [Fact]
        public void BoxCornersAndOverlapFollowTheTransforms()
        {
            Start<GameInitialiser>();
            var square = new GameObject("Square").AddComponent<BoxCollider>();
            square.size = new Vector3(2, 2, 2);
            var turned = new GameObject("Turned").AddComponent<BoxCollider>();
            turned.transform.rotation = Quaternion.Euler(0, 0, 45);

            square.transform.position = new Vector3(1, 0, 0);
            Vector3[] corners = ColliderHelper.GetBoxColliderWorldCorners(square);
            // Corner 0 is the maximum corner and corner 6 the minimum of the 2 unit box centred at
            // (1, 0, 0).
            Assert.Equal(new Vector3(2, 1, 1), corners[0]);
            Assert.Equal(new Vector3(0, -1, -1), corners[6]);
            var frame = new GameObject("Frame").transform;
            frame.position = new Vector3(1, 0, 0);
            frame.localScale = new Vector3(2, 2, 2);
            // Relative corners are in frame's space: (2, 1, 1) minus (1, 0, 0), halved by its
            // scale of 2.
            Assert.Equal(new Vector3(0.5f, 0.5f, 0.5f), ColliderHelper.GetBoxColliderRelativeCorners(square, frame)[0]);
            square.transform.position = Vector3.zero;

            // The turned box's bounds reach the square's corner before the box does.
            turned.transform.position = new Vector3(1.6f, 1.6f, 0);
            // The turned unit box covers |x − 1.6| + |y − 1.6| ≤ 0.707; at the square's corner (1,
            // 1) that sum is 1.2, so the boxes miss.
            Assert.False(ColliderHelper.BoxCollidersIntersect(square, turned));
            turned.transform.position = new Vector3(1.2f, 1.2f, 0);
            // At 1.2 the sum at (1, 1) is 0.4, inside the turned box.
            Assert.True(ColliderHelper.BoxCollidersIntersect(square, turned));

            // Two bars crossed edge on edge: no corner of either lies inside the other.
            var upper = new GameObject("Upper").AddComponent<BoxCollider>();
            upper.size = new Vector3(4, 1, 1);
            upper.transform.rotation = Quaternion.Euler(45, 0, 0);
            upper.transform.position = new Vector3(0, 0.6f, 0);
            var lower = new GameObject("Lower").AddComponent<BoxCollider>();
            lower.size = new Vector3(1, 1, 4);
            lower.transform.rotation = Quaternion.Euler(0, 0, -45);
            lower.transform.position = new Vector3(0, -0.6f, 0);
            Assert.True(ColliderHelper.BoxCollidersIntersect(upper, lower));
        }
    }
}
