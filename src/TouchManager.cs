using System;
using System.Collections.Generic;
using Lanvivia.NotificationManagement;
using Lanvivia.UnityWrapper;
using UnityEngine;
using Debug = UnityEngine.Debug;
using Object = UnityEngine.Object;
using Vector2 = UnityEngine.Vector2;

namespace Lanvivia
{
    /// <summary>
    /// Reads up to maxTouches touches each frame and keeps one TouchData per finger across frames.
    /// It decides whether the input belongs to the interface or the scene, and raises touch, tap,
    /// swipe, pressure, tilt, zoom and rotate notifications. It also raycasts into the scene for
    /// registered TouchableObjects.
    /// </summary>
    public class TouchManager : Manager
    {
        public static readonly string      LogCategory                      = "TouchManager";
        private                Camera      rayCamera;

        private Collections.Generic.List<TouchData> nonNullTouches = new Collections.Generic.List<TouchData>();
        private InputTiltData   tiltData;
        private InputZoomData   zoomData;
        private InputRotateData rotateData;

        // Swipe 
        private InputSwipeData swipeData = new InputSwipeData();      

        // Single Tap
        private bool validSingleTapAndLift;
        
        // UI Tap
        private bool validSingleUiTapAndLift;

        // Object Tap
        private bool validSingleTapObjectAndLift;

        // Inactivity
        private float inactivityTime;

        // Layers
        private HashSet<LayerMask> currentLayerMasks;
        private HashSet<LayerMask> checkLayerMasks;

        // This is used to simulate multi-touching in  your pc / mac / web!
        // This is because on a touch screen device, just holding down the mouse button to simulate one touch, while
        // adding a sec will register a multi touch. While on a normal pc holding down the mouse and zooming with the another key 
        // will move the mouse around too! This magic number should help with mice mostly.
        private const  int mouseZoomMultiplier   = 100;

        // This is the maximum amount of touches monitored by Unity currently.
        // This hopefully does not change!
        public const  int maxTouches             = 5;

        // This is how many touches are currently happening
        // Note this counter is different from these normally you would use. For instance u you are constantly touching with 2 fingers
        // this will still return two until you lift your finger
        private       int     touchesCount;

        // This is the count of touches that are "active" (Used to be called touchesCount in VS1 which had the same purpose)
        // This one should help with stuff like you are touching with two fingers, but you don't want to couch the
        // UI and your "active" touches are 0
        private       int     activeTouchesCount;

        // Count of touches within there lifespan (at least for 1 frame) that are doing something other than Begin or Ended
        private       int     persistentTouchesCount;

        // This is the threshold of teh Time from when the last time you tapped on an object, before you can tap it again
        private const float   doubleTapTimeThreshold = 0.4f;

        // This will be reset before each update
        private bool touchesAdded;
        private bool touchesRemoved;

        // We will just store touch objects of current, creating new ones when needed to be created, and setting to null when not...
        private TouchData[] touches;

        // This is an event that gets invoked for the Begin touch events that are valid and that exist. Note that this gets called
        // One time for each individual touch
        public event Action<TouchData> OnTouchBegin;

        // This is a event that gets invoked for valid touches that exist that are continously being touch by the player. 
        // Note that this gets called once for each individual touch
        public event Action<TouchData> OnTouchContinues;

        // This is an event that gets invoked for touch event that are ending (by reaching the ended phase)
        // Note that this gets called once for each individual touch
        public event Action<TouchData> OnTouchEnd;

        /// <summary>
        /// Falls back to Camera.main whenever no ray camera is set. Camera.main can be null, so
        /// raycasting stops when no camera is found.
        /// </summary>
        private Camera Camera
        {
            get
            {
                if (rayCamera == null)
                {
                    return Camera.main;
                }
                else
                {
                    return rayCamera;
                }
            }
        }

        public Vector2 TouchOffset { get; private set; }

        /// <summary>
        /// Counts only Moved and Stationary touches. Two fingers landing in the same frame are both
        /// in Began, so they become a multi-touch only from the next frame.
        /// </summary>
        private bool IsPerformingMultiTouch => this.persistentTouchesCount > 1;

        /// <summary>
        /// The same threshold drives both the pressure notifications and the pressure matching on
        /// touchable objects, so changing it affects both.
        /// </summary>
        public float pressureThreshold = 2f;

        #region ManagerOverrides

        /// <summary>
        /// The layer sets must exist before the scene listeners are added. Those listeners end in
        /// UpdateLayerMasks, which clears and fills currentLayerMasks.
        /// </summary>
        protected override void OnInitialise()
        {
            base.OnInitialise();
            
            this.currentLayerMasks = new HashSet<LayerMask>();
            this.checkLayerMasks   = new HashSet<LayerMask>();
            this.touches = new TouchData[TouchManager.maxTouches];

            
            // We listen to SceneManager Notifications, which not every manager needs to do, but 
            // until we can guarantee that we have a script on every game object, which will always be deployed
            // before this manager is intiated, we can listen for events through his process.
            // Alternatively we could allow the manager initiailisation handler to defer manager inits until after all managers have 
            // his function called, but we would need to keep track of this function call on the Initialiser too and make sure it only happens once
            this.Listen<NotificationAssetSceneLoaded>(this, this.AssetSceneLoadedListener);
            this.Listen<NotificationAssetSceneUnloaded>(this, this.AssetSceneUnloadedListener);

            this.ResetTouchOffset();
        }

        #endregion

        #region TouchableObjectManagement (De)Registration

        private void ReleaseChildTouchableObjects(GameObject parentObject)
        {
            // Passing true includes inactive children, so disabled touchable objects are released
            // as well.
            var touchableObjects     = parentObject.GetComponentsInChildren<TouchableObject>(true);
            var touchableObjectCount = touchableObjects.Length;

            for (var i = 0; i < touchableObjectCount; i++)
            {
                this.ReleaseManagedObject(touchableObjects[i]);
            }

            // The masks are rebuilt once, after all releases, rather than once per object.
            this.UpdateLayerMasks();
        }

        /// <summary>
        /// A GameObject is not a Component, so at most one branch runs. Any other Object type is
        /// ignored.
        /// </summary>
        public void DeregisterAsset(UnityEngine.Object unityObject)
        {
            if (unityObject is GameObject)
            {
                this.ReleaseChildTouchableObjects((GameObject)unityObject);
            }

            if (unityObject is Component)
            {
                this.ReleaseChildTouchableObjects(((Component)unityObject).gameObject);
            }
        }

        private void RegisterChildTouchableObjects(GameObject parentObject)
        {
            var touchableObjects     = parentObject.GetComponentsInChildren<TouchableObject>(true);
            var touchableObjectCount = touchableObjects.Length;
            for (var i = 0; i < touchableObjectCount; i++)
            {
                this.RegisterManagedBehaviour(touchableObjects[i]);
            }

            this.UpdateLayerMasks();
        }

        public void RegisterAsset(UnityEngine.Object unityObject)
        {
            if (unityObject is GameObject)
            {
                this.RegisterChildTouchableObjects((GameObject)unityObject);
            }

            if (unityObject is Component)
            {
                this.RegisterChildTouchableObjects(((Component)unityObject).gameObject);
            }
        }
        
        public void DeregisterScene(SceneManager.IScene scene)
        {
        }

        /// <summary>
        /// Each root object rebuilds the layer masks separately, so a scene with N roots rebuilds
        /// them N times.
        /// </summary>
        public void RegisterScene(SceneManager.IScene scene)
        {
            foreach (var rootGameObject in scene.RootGameObjectList)
            {
                this.RegisterChildTouchableObjects(rootGameObject);
            }
        }
       
        private void AssetSceneLoadedListener(NotificationAssetSceneLoaded notification)
        {
            this.RegisterScene(notification.loadedScene);
        }

        private void AssetSceneUnloadedListener(NotificationAssetSceneUnloaded notification)
        {
            this.DeregisterScene(notification.UnloadedScene);
        }


        private void UnregisterTouchableObject(TouchableObject touchableObject)
        {
            this.ReleaseManagedObject(touchableObject);
            this.UpdateLayerMasks();
        }

        #endregion

        #region Functions

        /// <summary>
        /// The set is rebuilt from every managed object. The HashSet keeps one entry per distinct
        /// mask, so five objects spread over two masks cost two raycasts per check.
        /// </summary>
        private void UpdateLayerMasks()
        {
            var touchableObjects = this.GetManagedObjects<TouchableObject>();
            this.currentLayerMasks.Clear();

            foreach (var touchableObject in touchableObjects)
            {
                var layerMask = touchableObject.TouchLayerMask;

                this.currentLayerMasks.Add(layerMask);
            }
        }


        #region TouchDetection

        private void UpdateTouchDetection()
        {
            // Touches beyond maxTouches are ignored. For example, seven fingers give a
            // touchesCount of 5.
            this.touchesCount = Mathf.Min(Input.touchCount, TouchManager.maxTouches);
            var previousTouches = (TouchData[])this.touches.Clone();

            for (var i = this.touchesCount - 1; i >= 0; i--)
            {
                var         rawData = Input.touches[i];
                TouchData   touchData = null;
                var         uiTouch   = this.IsUiTouched(rawData.fingerId);

                // Last frame's slots are searched for this finger's existing TouchData, so slots
                // already overwritten this frame do not hide it. Reusing it keeps per-touch state,
                // such as intentional movement, across frames.
                for (var j = 0; j < previousTouches.Length; j++)
                {
                    if (previousTouches[j] != null && previousTouches[j].FingerId == rawData.fingerId)
                    {
                        touchData = previousTouches[j];
                        break;
                    }
                }

                // A finger over the interface removes object-tap eligibility, so its lift cannot
                // count as a tap on a scene object.
                if (uiTouch)
                {
                    this.validSingleTapObjectAndLift = false;
                }

                if (touchData == null)
                {
                    touchData = new TouchData(rawData, this.TouchOffset, uiTouch);
                }
                else
                {
                    touchData.UpdateTouchData(rawData, this.TouchOffset, uiTouch);
                }

                // After this loop, slot i matches Input.touches[i] for this frame, so touches[0]
                // is the first reported touch.
                this.touches[i] = touchData;
            }

            this.touchesAdded           = false;
            this.touchesRemoved         = false;
            this.activeTouchesCount     = 0;
            this.persistentTouchesCount = 0;

            // This one list instance is refilled every frame with slots 0 to touchesCount-1 in
            // order. Listeners that keep the list will see it cleared and refilled on the next
            // frame.
            this.nonNullTouches.Clear();

            for (var i = 0; i < this.touchesCount; i++)
            {
                var touchObject = this.touches[i];

                this.nonNullTouches.Add(touchObject);

                if (touchObject != null)
                {
                    if (touchObject.Phase == TouchPhase.Began)
                    {
                        this.touchesAdded = true;
                    }

                    if (touchObject.Phase == TouchPhase.Ended || touchObject.Phase == TouchPhase.Canceled)
                    {
                        this.touchesRemoved = true;
                    }

                    if (touchObject.IsActive)
                    {
                        this.activeTouchesCount++;
                    }

                    //Hold touches also count as persistent touches!
                    if (touchObject.Phase == TouchPhase.Moved || touchObject.Phase == TouchPhase.Stationary)
                    {
                        this.persistentTouchesCount++;
                    }
                }
            }
        }

        private bool IsUiTouched(int pointerId)
        {
            // Any input handler manager that claims the pointer makes it an interface touch before
            // the EventSystem is asked. With no EventSystem and no claiming manager, the touch is
            // a scene touch.
            var uiHandlerManagers = Initialiser.GetManagerImplementerList<IInputHandlerManager >();
            if (uiHandlerManagers != null)
            {
                foreach (IInputHandlerManager inputHandlerManager in uiHandlerManagers)
                {
                    if (inputHandlerManager.IsHandlingInput(pointerId))
                    {
                        return true;
                    }
                }
            }

            if (UnityEngine.EventSystems.EventSystem.current != null)
            {
                Debug.Log((UnityEngine.EventSystems.EventSystem.current != null) + " is ui touched :" + UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject(pointerId));
            }
            return UnityEngine.EventSystems.EventSystem.current != null && UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject(pointerId);
        }

        #endregion

        /// <summary>
        /// A null action, meaning no subscribers, does nothing. Only the first touchesCount entries
        /// are visited.
        /// </summary>
        private void HandleTouchEvent(IEnumerable<TouchData> touches, Predicate<TouchPhase> phasePredicate, Action<TouchData> action)
        {
            if (action != null)
            {
                var currentTouchIndex = 0;

                foreach (var touchObject in touches)
                {
                    if (currentTouchIndex >= this.touchesCount)
                    {
                        break;
                    }

                    var touchPhase = touchObject.Phase;

                    if (phasePredicate(touchPhase))
                    {
                        action(touchObject);
                    }

                    currentTouchIndex++;
                }
            }
        }

        #endregion

        private void Update()
        {
            this.UpdateTouchDetection();

            var hasFirstTouchBegunOverUi = false;
            // The single touch's hit check of this frame, so that it is checked once.
            TouchedObjectsInfo? singleTouchHit = null;

            // The interface-or-scene decision for the whole frame comes from touches[0] alone.
            // Other fingers follow whatever the first touch decided.
            if(nonNullTouches.Count > 0 &&
               touches[0].HasAlwaysBeenOverUi)
            {
                
                hasFirstTouchBegunOverUi = true;
            }
            var isInputOverUi            = hasFirstTouchBegunOverUi;
            
            if(isInputOverUi                   &&
               this.touchesCount               == 1)
            {
                TouchData currentSingleTouch     = this.touches[0];

                if (currentSingleTouch.Phase == TouchPhase.Began)
                {
                    this.Trigger(new NotificationFirstTouchBegunOverUi(currentSingleTouch));
                }

                // This fires for Moved, Stationary and Canceled.
                if (currentSingleTouch.Phase != TouchPhase.Began && currentSingleTouch.Phase != TouchPhase.Ended)
                {
                    this.Trigger(new NotificationSingleTouchContinuesOverUi(currentSingleTouch));
                }
            }


            // Lifts are reported before continues and begins within the same frame.
            if (this.touchesRemoved)
            {
                Predicate<TouchPhase> phasePredicate = phase => phase == TouchPhase.Ended || phase == TouchPhase.Canceled;

                this.Trigger(new NotificationTouchedLifted(this.nonNullTouches));
                this.HandleTouchEvent(this.nonNullTouches, phasePredicate, this.OnTouchEnd);
            }

            if (this.activeTouchesCount > 0)
            {
                Predicate<TouchPhase> phasePredicate = phase => phase == TouchPhase.Stationary || phase == TouchPhase.Moved;

                this.Trigger(new NotificationIsTouchingScreen());
                this.HandleTouchEvent(this.nonNullTouches, phasePredicate, this.OnTouchContinues);
            }

            if (this.activeTouchesCount == 0)
            {
                // The time is reported before this frame's increment. The first idle frame reports
                // 0; at 60 fps the third reports about 0.033. Unscaled time keeps counting while
                // Time.timeScale is 0.
                this.Trigger(new NotificationNoTouches(this.inactivityTime));
                this.inactivityTime += Time.unscaledDeltaTime;
            }
            else
            {
                this.inactivityTime = 0;
            }

            if (this.touchesAdded)
            {
                // Over the interface, OnTouchBegin is held back unless a second finger is active.
                if (isInputOverUi == false || this.activeTouchesCount > 1)
                {
                    Predicate<TouchPhase> phasePredicate = phase => phase == TouchPhase.Began;
                    this.HandleTouchEvent(this.nonNullTouches, phasePredicate, this.OnTouchBegin);
                }


                // A new finger ends the swipe record, so a touch never swipes from another's start.
                this.swipeData.swipeTimer = InputSwipeData.SwipeDuration;

                // Single Touch canceling
                if (this.activeTouchesCount > 1)
                {
                    this.validSingleTapObjectAndLift = false;
                    this.validSingleTapAndLift       = false;
                    this.validSingleUiTapAndLift     = false;
                }

                if (this.activeTouchesCount >= 2)
                {
                    this.Trigger(new NotificationAdditionalTouchBegun(this.nonNullTouches));
                }
            }

            // Scene input only. Nothing in this block runs while the first touch belongs to the
            // interface.
            if (isInputOverUi == false)
            {

                if (this.activeTouchesCount == 1)
                {
                    var singleTouch = this.touches[0];

                    // Once a touch has been dragged, it can no longer produce a tap, even if it
                    // stops moving.
                    if(singleTouch.HasBeenIntentionallyMovedDuringLifespan)
                    {
                        this.validSingleTapObjectAndLift = false;
                        this.validSingleTapAndLift       = false;
                    }

                    if (singleTouch.Phase != TouchPhase.Began && singleTouch.Phase != TouchPhase.Ended)
                    {
                        // This raycasts, and can fire object callbacks, on every continuing frame
                        // of a single touch.
                        singleTouchHit = this.CheckForTouchableObjectHit   (singleTouch);
                        this.Trigger(new NotificationSingleTouchContinues(singleTouch, singleTouchHit.Value));
                    }
                }
                
                
                
                // Multiple Touching

                if (this.IsPerformingMultiTouch)
                {
                    this.Trigger(new NotificationMultiTouchContinues(this.nonNullTouches));
                }
                
                this.UpdateTiltZoomRotate();

            }
            
            // Gesture data is dropped on every frame without multi-touch, including interface
            // frames. The next two-finger gesture therefore starts from its own starting
            // positions.
            if (this.IsPerformingMultiTouch == false)
            {
                this.zoomData = null;
                this.tiltData = null;
                this.rotateData = null;
            }


            // Single Touching

            if (isInputOverUi == false)
            {

                // This uses touchesCount rather than activeTouchesCount, so a single touch counts
                // here whether or not it is active.
                if (this.touchesCount == 1)
                {
                    var singleTouch = this.touches[0];

                    if (singleTouch.Phase == TouchPhase.Began)
                    {
                        // A touch that begins alone on the scene starts a fresh swipe record
                        // whose first point is the start position.
                        this.swipeData = new InputSwipeData();                  //Start Swipe Data
                        this.swipeData.touchPositions.Add(singleTouch.Position);
                        this.swipeData.swipeTimer = 0;
                        
                        var touchedObjectInfo = this.CheckForTouchableObjectHit(singleTouch);
                        singleTouchHit = touchedObjectInfo;

                        if (touchedObjectInfo.hasTouchedObject)                 //The touch is over or on an object
                        {
                            this.validSingleTapObjectAndLift = true;
                        }

                        this.Trigger(new NotificationFirstTouchBegun(singleTouch, touchedObjectInfo));
                        // This notification also fires for the very first touch, not only for
                        // added ones.
                        this.Trigger(new NotificationAdditionalTouchBegun(this.nonNullTouches));

                        this.validSingleTapAndLift = true;                      //Set bool for lift
                    }

                    if (singleTouch.Phase == TouchPhase.Moved)
                    {
                        // The record keeps the start and the latest moved point from the first
                        // 0.3 s of the touch.
                        if (this.swipeData.swipeTimer < InputSwipeData.SwipeDuration)
                        {
                            if (this.swipeData.touchPositions.Count > 1)
                            {
                                this.swipeData.touchPositions.RemoveAt(1);
                            }
                            this.swipeData.touchPositions.Add(singleTouch.Position);
                        }
                    }

                    this.CheckPressureTouch(singleTouch, ref singleTouchHit);

                    if (singleTouch.Phase == TouchPhase.Ended)
                    {
                        var touchedObjectInfo = singleTouchHit ?? this.CheckForTouchableObjectHit(singleTouch);

                        if (this.validSingleTapAndLift && singleTouch.HasBeenIntentionallyMovedDuringLifespan == false)
                        {
                            this.Trigger(new NotificationSingleTouchAndLift(singleTouch, touchedObjectInfo.hasTouchedObject));
                        }

                        // A swipe needs a lift within 0.3 s and at least one Moved sample. The
                        // start point and the latest moved point are compared. For example,
                        // (100,100) to (120,100) is 20 > 15, so it fires.
                        if (this.swipeData.swipeTimer < InputSwipeData.SwipeDuration && this.swipeData.touchPositions.Count > 1)
                        {
                            if (Vector2.Distance(this.swipeData.touchPositions[0], this.swipeData.touchPositions[1]) > InputSwipeData.SwipeDistance)
                            {                                        
                                this.Trigger(new NotificationInputSwipe(swipeData));
                            }
                        }
                    }
                    // Scaled time is used here, so at a timeScale of 0 the timer never passes 0.3
                    // s.
                    this.swipeData.swipeTimer += Time.deltaTime;
                }
            }
            else
            {
                this.HandleSingleUiTouch ();
                // An interface single touch removes object-tap eligibility every frame it
                // persists.
                this.validSingleTapObjectAndLift = false;
            }
        }

        /// <summary>
        /// Runs only where the device reports pressure. A threshold crossing upward gives Increase,
        /// otherwise Decrease. onObject comes from the frame's hit check, made here if none was.
        /// </summary>
        private void CheckPressureTouch ( TouchData singleTouch, ref TouchedObjectsInfo? touchedObjectsInfo )
        {
            if(Input.touchPressureSupported)
            {
                bool       isExceeded        = singleTouch.WasPressureExceeded(this.pressureThreshold);
                bool       isReleased        = singleTouch.WasPressureReleased(this.pressureThreshold);
                bool       isPressureTouch   = isExceeded || isReleased;
                
                if(isPressureTouch)
                {
                    NotificationSinglePressureTouch.Mode mode = isExceeded ? NotificationSinglePressureTouch.Mode.Exceeded : NotificationSinglePressureTouch.Mode.Released;
                    touchedObjectsInfo = touchedObjectsInfo ?? this.CheckForTouchableObjectHit(singleTouch);
                    bool onObject = touchedObjectsInfo.Value.hasTouchedObject;
                    this.Trigger(new NotificationSinglePressureTouch(singleTouch, mode, onObject, this.pressureThreshold));
                }
            }
        }

        /// <summary>
        /// An interface tap is a Began followed by an Ended with no intentional movement. A second
        /// finger clears the flag in Update.
        /// </summary>
        private void HandleSingleUiTouch ()
        {
            if (this.touchesCount == 1)
            {
                var singleTouch = this.touches[0];

                switch (singleTouch.Phase)
                {
                    case TouchPhase.Began:
                    {
                        this.validSingleUiTapAndLift = true;
                    }
                        break;

                    case TouchPhase.Ended:
                    {
                        if (this.validSingleUiTapAndLift)
                        {
                            if (singleTouch.HasBeenIntentionallyMovedDuringLifespan == false)
                            {
                                this.Trigger(new NotificationSingleUiTouchAndLift(singleTouch));
                                this.validSingleUiTapAndLift = false;
                            }
                        }
                    }
                        break;
                }
            }
        }
        
        /// <summary>
        /// Uses the first two slots whose touch is neither Ended nor Canceled. If none qualifies,
        /// it keeps slots 0 and 1.
        /// </summary>
        private void UpdateTiltZoomRotate()
        {
            var hasMultiTouch = this.persistentTouchesCount > 1;
            if (hasMultiTouch)
            {                    
                if (this.persistentTouchesCount > 1)
                {
                    var index           = 0;
                    var firstTouch  = this.touches[0];
                    var secondTouch = this.touches[1];

                    // Assign First Touch
                    for (; index < this.touches.Length; ++index)
                    {
                        var                    touch = this.touches[index];
                        TouchPhase phase = touch.Phase;
                        if (phase != TouchPhase.Ended &&
                            phase != TouchPhase.Canceled)
                        {
                            firstTouch = touch;
                            break;
                        }
                    }            
                    
                    // Skips the slot taken as the first touch so that the same touch cannot also
                    // be the second.
                    index++;
                        
                    // Assign Second Touch
                    for (; index < this.touches.Length; ++index)
                    {
                        var                    touch = this.touches[index];
                        TouchPhase phase = touch.Phase;
                            
                        if (phase != TouchPhase.Ended &&
                            phase != TouchPhase.Canceled)
                        {
                            secondTouch = touch;
                            break;
                        }
                    }
                    
                    // The first multi-touch frame creates each gesture from the current positions.
                    // Later frames update that gesture from the same baseline.
                    if (this.tiltData == null)
                    {
                        this.tiltData = new InputTiltData(firstTouch.Position, secondTouch.Position);
                    }
                    else
                    {
                        // Tilt is updated before zoom and rotate, so it receives them before their
                        // own update this frame. Reordering these blocks changes what each update
                        // sees.
                        this.tiltData.UpdateTilt(firstTouch.Position, secondTouch.Position, zoomData, rotateData);
                    }
                    
                    if (this.zoomData == null)
                    {
                        this.zoomData = new InputZoomData(firstTouch.Position, secondTouch.Position);
                    }
                    else
                    {
                        this.zoomData.UpdateZoom(firstTouch.Position, secondTouch.Position, tiltData, rotateData);
                    }
                    
                    if (this.rotateData == null)
                    {
                        this.rotateData = new InputRotateData(firstTouch.Position, secondTouch.Position);
                    }
                    else
                    {
                        this.rotateData.UpdateRotate(firstTouch.Position, secondTouch.Position, tiltData, zoomData);
                    }

                    if (this.tiltData != null)
                    {
                        this.Trigger(new NotificationInputTilt(tiltData));
                    }

                    this.Trigger(new NotificationInputZoom(zoomData));
                    if (rotateData != null)
                    {
                        this.Trigger(new NotificationInputRotate(rotateData));
                    }
                }
                
            }
            else
            {
                this.zoomData   = null;
                this.tiltData   = null;
                this.rotateData = null;
            }
        }

        #region PublicFunctions

        /// <summary>
        /// Applied to every TouchData created or updated from the next detection onward.
        /// </summary>
        public void SetTouchOffset(Vector2 offset)
        {
            this.TouchOffset = offset;
        }

        public void ResetTouchOffset()
        {
            this.TouchOffset = Vector2.zero;
        }
        #region RayCast and TouchableObject Interactions

        public void SetRayCamera(Camera camera)
        {
            this.rayCamera = camera;
        }
        
        /// <summary>
        /// This is not a pure query. Each call can fire touch-down notifications and touch
        /// callbacks, so calling it more than once for one touch in a frame can repeat them. Set
        /// forceMatchingTouchAndLift to skip the single-tap requirement for lift-phase objects.
        /// </summary>
        public TouchManager.TouchedObjectsInfo CheckForTouchableObjectHit(TouchData touch, bool forceMatchingTouchAndLift = false)
        {
            var info = new TouchedObjectsInfo();

            this.checkLayerMasks.Clear();

            // Iterates over a copy, so callbacks that register or release objects can rebuild
            // currentLayerMasks without disturbing this loop.
            this.checkLayerMasks.UnionWith(this.currentLayerMasks);
            foreach (var checkLayerMask in this.checkLayerMasks)
            {
                
                if(this.Camera == null)
                {
                    break;
                }

                Vector3 point3D  = touch.Position;
                var     ray      = this.Camera.ScreenPointToRay(point3D);
                RaycastHit hitInfo;

                // There is one raycast per distinct mask, and only the nearest collider on that
                // mask counts. Objects behind it on the same mask are not reported.
                if (Physics.Raycast(ray, out hitInfo, float.PositiveInfinity, checkLayerMask))
                {
                    var touchableObjects = this.GetManagedObjects<TouchableObject>();
                               
                    foreach (var touchableObject in touchableObjects)
                    {
                        var objectHit           = touchableObject.IsLinkedToCollider(hitInfo.collider);
                       
                        var isValidTouchPhaseHit = touchableObject.ValidTouchPhase == touch.Phase;
                        // We don't need to check for valid single tap and lift if the object doesn't require single tap and lift, or the valid single tap is true,
                        // otherwise we determine object is invalid and ignore the object altogether
                        var validSingleTapAndLift = true;
                        // Objects that act on lift need the single tap still to be valid, unless
                        // it is forced or the object opts out.
                        if (touchableObject.ValidTouchPhase   == TouchPhase.Ended      &&
                           touchableObject.DoesNotRequireSingleTapAndLift == false &&
                           this.validSingleTapObjectAndLift               == false &&
                            forceMatchingTouchAndLift                    == false)
                        {
                            validSingleTapAndLift = false;
                        }
                        
                        // An object is matched only during the pass for its own exact mask.
                        var validLayer = (int)touchableObject.TouchLayerMask == (int)checkLayerMask;

                        bool wasPressureExceeded       =  touch.WasPressureExceeded(this.pressureThreshold);
                        bool wasPressureReleased       =  touch.WasPressureReleased(this.pressureThreshold);
                        bool checkPhaseIfPressureTouch =  wasPressureExceeded || wasPressureReleased;
                        bool invalidTouchMode  = false;

                        // On a pressure frame, NonPressure objects are skipped and the phase test
                        // uses the pressure direction. On other frames, Pressure objects are
                        // skipped.
                        if (checkPhaseIfPressureTouch)
                        {
                            if (touchableObject.ValidTouchMode == TouchableObject.TouchMode.NonPressure)
                            {
                                invalidTouchMode = true;
                            }
                            else
                            {
                                var phase = wasPressureExceeded ? 
                                            TouchableObject.PressureTouchPhase.Began :
                                            TouchableObject.PressureTouchPhase.Ended;

                                isValidTouchPhaseHit = touchableObject.ValidPressureTouchPhase == phase;
                            }
                        }
                        else if (touchableObject.ValidTouchMode == TouchableObject.TouchMode.Pressure)
                        {
                            invalidTouchMode = true;
                        }

                        
                        var linkedBehaviour = touchableObject.LinkedBehaviour;//try to get the linked behaviour.

                        //IF the touch is newly begun, fire the touch down notification for every touchable object that is hit.
                        if (objectHit                     &&
                           validLayer                     &&
                           touch.Phase == TouchPhase.Began)
                        {
                            INotification notificationMessage;
                            if (touchableObject.CastEventToParentClass)
                            {
                                string parentType   = touchableObject.ParentClassName;
                                notificationMessage = NotificationTouchDownOnTouchableObject<UnityBehaviour>.CreateNotificationFromParentName(linkedBehaviour, parentType);
                            }
                            else
                            {
                                notificationMessage = NotificationTouchDownOnTouchableObject<UnityBehaviour>.CreateNotification(linkedBehaviour);
                            }
                            this.Trigger(notificationMessage);
                        }

                        if (objectHit                         &&
                            validLayer                        &&
                            invalidTouchMode == false         &&
                            validSingleTapAndLift             &&
                            isValidTouchPhaseHit)
                        {
                            bool awaitingSecondTap = false;

                            // A tap arriving more than 0.4 s after the stored time only records
                            // the time and is swallowed. For example, with 10.0 stored, a tap at
                            // 10.3 passes (9.9 is not > 10.0). A passing tap leaves the stored
                            // time unchanged.
                            if (touchableObject.RequiresDoubleTap &&
                                Time.time - TouchManager.doubleTapTimeThreshold > touchableObject.LastValidInteractionTime)
                            {
                                touchableObject.SetLastValidInteractionTime(Time.time);
                                awaitingSecondTap = true;
                            }

                            if (awaitingSecondTap == false)
                            {
                                //check for a touch listening behaviour extension
                                ITouchableBehaviour touchableScript = linkedBehaviour as ITouchableBehaviour;
                                ITouchableBehaviourExtended extendedTouchableScript = linkedBehaviour as ITouchableBehaviourExtended;
                                // The extended interface wins over the plain one. The notification
                                // is used only when the behaviour implements neither.
                                if (linkedBehaviour != null && extendedTouchableScript != null)
                                {
                                    extendedTouchableScript.OnTouched(new TouchableBehaviourData(touch, hitInfo, checkPhaseIfPressureTouch));
                                }
                                else if (linkedBehaviour != null && touchableScript != null)
                                {
                                    touchableScript.OnTouched();
                                }
                                else
                                {
                                    INotification notificationMessage;
                                    if (touchableObject.CastEventToParentClass)
                                    {
                                        string parentType   = touchableObject.ParentClassName;
                                        notificationMessage = NotificationTouchableObjectTouched<UnityBehaviour>.CreateNotificationFromParentName(linkedBehaviour, parentType);
                                    }
                                    else
                                    {
                                        notificationMessage = NotificationTouchableObjectTouched<UnityBehaviour>.CreateNotification(linkedBehaviour);
                                    }

                                    this.Trigger(notificationMessage);
                                }
                            }
                        }

                        //Build list of touch objects as a return value
                        if (objectHit &&
                            validLayer)
                        {
                            info.hasTouchedObject = true;
                            info.AddTouchedTouchableObject(touchableObject, hitInfo);
                        }
                    }
                }
            }

            return info;
        }

        #endregion


        #endregion

        #region Structs

        /// <summary>
        /// Both lists stay null until the first hit, so check hasTouchedObject before reading them.
        /// Entries at the same index belong together. Being a struct, copies made before the first
        /// add do not share the lists.
        /// </summary>
        public struct TouchedObjectsInfo
        {
            public List<TouchableObject> TouchedObjects { get; private set; }

            public List<RaycastHit> TouchedObjectsHitInfo { get; private set; }

            public bool hasTouchedObject;

            public void AddTouchedTouchableObject(TouchableObject touchableObject, RaycastHit hitInfo)
            {
                if (this.TouchedObjects == null)
                {
                    this.TouchedObjects         = new List<TouchableObject>();
                    this.TouchedObjectsHitInfo = new List<RaycastHit>();
                }

                this.TouchedObjects.Add(touchableObject);
                this.TouchedObjectsHitInfo.Add(hitInfo);
            }
        }

        #endregion
    }

    /// <summary>
    /// Subscribes on construction. The static AppDomain event holds this instance until Dispose
    /// unsubscribes it.
    /// </summary>
    public class UnhandledExceptionHandler : IDisposable
    {
        public static readonly string logCategory = "Unhandled Exception Handler";

        public UnhandledExceptionHandler()
        {
            System.AppDomain currentDomain = System.AppDomain.CurrentDomain;
            currentDomain.UnhandledException += this.OnUnhandledException;
        }

        public void Dispose()
        {
            System.AppDomain currentDomain = AppDomain.CurrentDomain;
            currentDomain.UnhandledException -= this.OnUnhandledException;
        }

        private void OnUnhandledException(object sender, System.UnhandledExceptionEventArgs arguments)
        {
            var exceptionObject = arguments.ExceptionObject;

            if (exceptionObject is System.Exception)
            {
            }
        }
    }
}
