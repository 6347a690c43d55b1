/*
 * Keeps a networked object's position and velocity, rotation and scale in step across peers. The
 * peer with authority runs a repeating timer every sendIntervalInMs. On each tick it resets the
 * interpolations to the live transform values and sends every registered interpolation's current
 * data unreliably to all clients. The other peers listen for those messages and add them as data
 * points. Each frame they evaluate every interpolation at synchronised time, and onUpdate handlers
 * write the results into the transform and raise the change events. Values are matched to
 * interpolations only by their place in sorted id order, so every peer must register the same ids
 * in each group. OnNetworkObjectReady creates the built-in interpolations, and OnChangeOfAuthority
 * switches between sending and receiving.
 */
using System;
using Lanvivia.Collections.Generic;
using Lanvivia.Execution;
using Lanvivia.Helper;
using Lanvivia.Hierarchy;
using Lanvivia.Linq;
using Lanvivia.Logging;
using Lanvivia.Maths;
using Lanvivia.Networking.PeerToPeer.Unet;
using Lanvivia.NotificationManagement;
using Lanvivia.Timing;
using Lanvivia.Timing.Timer;
using UnityEngine;
using UnityEngine.Networking;

namespace Lanvivia.Networking.PeerToPeer
{
    public class PeerToPeerInterpolation :
        BasePeerToPeerBehaviour
    {
        // Keys
        private const string transformPositionKey = "transform.position";
        /// <summary>
        /// These ids sit among any externally registered ids in sorted order, so choosing another
        /// key can change which slot of a message an interpolation reads.
        /// </summary>
        private const string transformRotationKey = "transform.rotation";
        private const string transformScaleKey = "transform.localscale";

        // Public events
        public event Action<Vector3,Vector3> onNonAuthoritativePositionChanged;
        public event Action<Vector3,Vector3> onNonAuthoritativeVelocityChanged;
        public event Action<Quaternion,Quaternion> onNonAuthoritativeRotationChanged;
        public event Action<Vector3,Vector3> onNonAuthoritativeScaleChanged;

        // Serialised fields
        [SerializeField] private bool synchronisePosition = true;
        [SerializeField] private bool synchroniseRotation = true;
        [SerializeField] private bool synchroniseScale;
        /// <summary>
        /// The send period is in milliseconds. It also sets the error-correction window, which is
        /// three quarters of it, for example 100 ms gives 75 ms.
        /// </summary>
        [Range(50, 1000)]
        [SerializeField] private int sendIntervalInMs = 100;

        // Fields
        private readonly Dictionary<string,IInterpolation<MonotonicInterpolationTime,Normal>>
            normalInterpolationById =
            new Dictionary<string,IInterpolation<MonotonicInterpolationTime,Normal>>();
        /// <summary>
        /// There is one registry per data type, keyed by id. A message carries one sorted list per
        /// registry, so ids only need to agree within the same type group.
        /// </summary>
        private readonly Dictionary<string,IInterpolation<MonotonicInterpolationTime,Quaternion>>
            rotationInterpolationById =
            new Dictionary<string,IInterpolation<MonotonicInterpolationTime,Quaternion>>();
        private readonly Dictionary<string,IInterpolation<MonotonicInterpolationTime,Vector3>>
            positionInterpolationById =
            new Dictionary<string,IInterpolation<MonotonicInterpolationTime,Vector3>>();
        private readonly Dictionary<string,IInterpolation<MonotonicInterpolationTime,Tuple<Vector3,Vector3>>>
            positionVelocityInterpolationById =
            new Dictionary<string,IInterpolation<MonotonicInterpolationTime,Tuple<Vector3,Vector3>>>();        
        /// <summary>
        /// This timer exists only while this peer has authority. It is null otherwise, so
        /// EnableAuthority creates a fresh one after each loss of authority.
        /// </summary>
        private InfiniteRepeatTimer synchronisationTimer;
        /// <summary>
        /// This is computed in Setup and passed to the position-velocity error corrector when the
        /// built-in position interpolation is created.
        /// </summary>
        private TimeSpan errorCorrectionDuration;
        /// <summary>
        /// These three hold the built-in interpolations. Each stays null when its synchronise flag
        /// is off, and every use of them checks for null first.
        /// </summary>
        private IInterpolation<MonotonicInterpolationTime,Tuple<Vector3,Vector3>> positionInterpolation;
        private IInterpolation<MonotonicInterpolationTime,Quaternion> rotationInterpolation;
        private IInterpolation<MonotonicInterpolationTime,Vector3> scaleInterpolation;

        // Debug
        private static readonly DebugHelper.LineAttributes positionDebugLineAttributes =
            new DebugHelper.LineAttributes(Color.white, 10f);       
        /// <summary>
        /// This flag is static, so it turns crosshair drawing on or off for every instance at once.
        /// </summary>
        public static bool renderDebugLines = false;

        // Constructors
        public PeerToPeerInterpolation()
        {
        }

        // Accessors
        private MonotonicTime synchronisedNow { get { return peerToPeerManager.synchronisedNow; } }
        /// <summary>
        /// Only the authoritative side may set this, and the setter throws otherwise.
        /// Non-authoritative updates write transform.position directly, so they do not go through
        /// this check.
        /// </summary>
        public Vector3 currentPosition
        {
            get { return transform.position; }
            set
            {
                if (!hasAuthority)
                {
                    var message = String.Format(
                        "Cannot set position for a non-authoritative behaviour (netId={0}).",
                        netId);
                    throw new InvalidOperationException(message);
                }

                transform.position = value;
            }
        }
        /// <summary>
        /// Velocity is read and written through these events, with no body of its own. A handler
        /// must be attached before the first read or write, or the Invoke call throws. If several
        /// Func handlers are attached, the getter returns the last one's result.
        /// </summary>
        public event Action<Vector3> velocitySetter;
        public event Func<Vector3> velocityGetter;
        public Vector3 currentVelocity
        {
            get
            {
                return velocityGetter.Invoke();
            }
            set
            {
                if (!hasAuthority)
                {
                    var message = String.Format(
                        "Cannot set velocity for a non-authoritative behaviour (netId={0}).",
                        netId);
                    throw new InvalidOperationException(message);
                }

                velocitySetter.Invoke(value);
            }
        }
        public Quaternion currentRotation
        {
            get { return transform.rotation; }
            set
            {
                if (!hasAuthority)
                {
                    var message = String.Format(
                        "Cannot set rotation for a non-authoritative behaviour (netId={0}).",
                        netId);
                    throw new InvalidOperationException(message);
                }
                
                transform.rotation = value;
            }
        }
        public Vector3 currentScale
        {
            get { return transform.localScale; }
            set
            {
                if (!hasAuthority)
                {
                    var message = String.Format(
                        "Cannot set scale for a non-authoritative behaviour (netId={0}).",
                        netId);
                    throw new InvalidOperationException(message);
                }

                transform.localScale = value;
            }
        }

        // Methods
        private void InitialiseSpatialInterpolation()
        {
            // The interpolations all start from one synchronised instant, so they share the same
            // time origin.
            var time = synchronisedNow;
            var monoTime = new MonotonicInterpolationTime(time);

            if (synchronisePosition)
            {
                // The position is stored as item1 and the velocity as item2. This reads
                // currentVelocity, so velocityGetter must already have a handler when
                // OnNetworkObjectReady runs with synchronisePosition set.
                var data = new Tuple<Vector3,Vector3>(currentPosition, currentVelocity);
                var errorCorrector = new Vector3VelocityInterpolatorErrorCorrection(errorCorrectionDuration);

                positionInterpolation =
                    Interpolation<MonotonicInterpolationTime,Tuple<Vector3,Vector3>>
                    .Create<Vector3VelocityLinearMonotonicTimeInterpolator>
                    (
                        monoTime,
                        data,
                        errorCorrector);
                RegisterPositionVelocityPair(transformPositionKey, positionInterpolation);
            }

            if (synchroniseRotation)
            {
                rotationInterpolation =
                    Interpolation<MonotonicInterpolationTime,Quaternion>
                    .Create<QuaternionLinearInterpolator<MonotonicInterpolationTime>>
                    (
                        monoTime,
                        currentRotation);
                RegisterRotation(transformRotationKey, rotationInterpolation);
            }

            if (synchroniseScale)
            {
                scaleInterpolation =
                    Interpolation<MonotonicInterpolationTime,Vector3>
                    .Create<Vector3LinearInterpolator<MonotonicInterpolationTime>>
                    (
                        monoTime,
                        currentScale);
                // Scale goes into the Vector3 registry under its own key, so it travels in the
                // same message list as any registered plain positions.
                RegisterPosition(transformScaleKey, scaleInterpolation);
            }
        }
        /// <summary>
        /// Each interpolation restarts from the live transform state at the given time. On the
        /// sender, this makes currentData equal the transform values just before they are sent.
        /// </summary>
        private void ResetSpatialInterpolation(MonotonicTime time)
        {
            var resetTime = new MonotonicInterpolationTime(time);
            
            if (positionInterpolation != null)
            {
                var velocityPair = new Tuple<Vector3,Vector3>(currentPosition, currentVelocity);
                positionInterpolation.Reset(resetTime, velocityPair);
            }

            if (rotationInterpolation != null)
                rotationInterpolation.Reset(resetTime, currentRotation);

            if (scaleInterpolation != null)
                scaleInterpolation.Reset(resetTime, currentScale);
        }

        // Setup
        public override void Setup(IInitialiser initialiser, bool isClient, bool isServer)
        {
            // For example, 100 ms gives 75 ms, which is stored after base.Setup has run.
            var correctionMilliseconds = sendIntervalInMs * 0.75f;
            
            base.Setup(initialiser, isClient, isServer);
            errorCorrectionDuration = TimeSpan.FromMilliseconds(correctionMilliseconds);
        }

        // Reset
        public override void Reset()
        {
            // This snaps the built-in interpolations back to the current transform state at
            // synchronised now.
            ResetSpatialInterpolation(synchronisedNow);
        }

        // Interpolation Management
        public void RegisterNormal(
            string id,
            IInterpolation<MonotonicInterpolationTime,Normal> interpolation)
        {
            // Dictionary.Add throws if the id is already registered in this group. The Unregister
            // methods do nothing for an unknown id.
            normalInterpolationById.Add(id, interpolation);
        }
        public void UnregisterNormal(string id)
        {
            normalInterpolationById.Remove(id);
        }
        public void RegisterRotation(
            string id,
            IInterpolation<MonotonicInterpolationTime,Quaternion> interpolation)
        {
            rotationInterpolationById.Add(id, interpolation);
        }
        public void UnregisterRotation(string id)
        {
            rotationInterpolationById.Remove(id);
        }
        public void RegisterPosition(
            string id,
            IInterpolation<MonotonicInterpolationTime,Vector3> interpolation)
        {
            positionInterpolationById.Add(id, interpolation);
        }
        public void UnregisterPosition(string id)
        {
            positionInterpolationById.Remove(id);
        }
        public void RegisterPositionVelocityPair(
            string id,
            IInterpolation<MonotonicInterpolationTime,Tuple<Vector3,Vector3>> interpolation)
        {
            positionVelocityInterpolationById.Add(id, interpolation);
        }
        public void UnregisterPositionVelocityPair(string id)
        {
            positionVelocityInterpolationById.Remove(id);
        }

        /// <summary>
        /// Each group is flattened into a list in sorted id order. The receiver relies on that
        /// order to pair values with interpolations.
        /// </summary>
        private void SendInterpolatorsToAllClients(MonotonicTime time)
        {
            var normals = GetDataSortedById(normalInterpolationById);
            var rotations = GetDataSortedById(rotationInterpolationById);
            var positions = GetDataSortedById(positionInterpolationById);
            var positionVelocities = GetDataSortedById(positionVelocityInterpolationById);
            var message = new InterpolationSynchronisationMessage(
                netId,
                time,
                normals,
                rotations,
                positions,
                positionVelocities);
            
            // The socket is unreliable, so a lost update is never resent. The next tick simply
            // carries newer data.
            SendToAllClients(message, PeerToPeerSocket.Unreliable);
        }
        private void EnableAuthority()
        {
            // The timer is created and started only once per spell of authority.
            if (synchronisationTimer == null)
            {
                var timingManager = Initialiser.GetManager<TimingManager>();
                var interval = TimeSpan.FromMilliseconds(sendIntervalInMs);
                var callbacks = new InfiniteRepeatTimer.Callbacks(OnTimerExpired, null);
                
                synchronisationTimer = new InfiniteRepeatTimer(interval, callbacks);
                timingManager.StartTimer(synchronisationTimer);
            }
            
            // While this peer has authority, it stops taking remote state and per-frame
            // evaluation. It also detaches the transform-writing handlers, so its own timer resets
            // do not push values back into the transform.
            this.StopListener<InterpolationSynchronisationMessage>(this);
            
            if (IsRegisteredForUpdate(UpdateType.Update))
                UnregisterForUpdate(UpdateType.Update);

            // Handlers are detached only from interpolations that already exist, so an authority
            // change before OnNetworkObjectReady has nothing to detach.
            if (positionInterpolation != null)
                positionInterpolation.onUpdate -= OnPositionNonAuthoritativeUpdate;
            
            if (rotationInterpolation != null)
                rotationInterpolation.onUpdate -= OnRotationNonAuthoritativeUpdate;

            if (scaleInterpolation != null)
                scaleInterpolation.onUpdate -= OnScaleNonAuthoritativeUpdate;
        }
        private void DisableAuthority()
        {
            // Cancelling the timer and setting the field back to default lets EnableAuthority
            // build a new timer later.
            HandleHelper.CancelAndMakeDefault(ref synchronisationTimer);

            // The IsMyMessage filter limits incoming messages to those meant for this behaviour.
            this.Listen<InterpolationSynchronisationMessage>
            (
                this,
                OnInterpolationSynchronisation,
                IsMyMessage);

            // Per-frame OnUpdate drives CalculateInterpolatedData. That in turn fires onUpdate,
            // which moves the transform.
            RegisterForUpdate(UpdateType.Update);

            // Handlers attach only to interpolations already created. If this runs before
            // OnNetworkObjectReady, these stay unhooked.
            if (positionInterpolation != null)
                positionInterpolation.onUpdate += OnPositionNonAuthoritativeUpdate;
            
            if (rotationInterpolation != null)
                rotationInterpolation.onUpdate += OnRotationNonAuthoritativeUpdate;

            if (scaleInterpolation != null)
                scaleInterpolation.onUpdate += OnScaleNonAuthoritativeUpdate;
        }

        // Overriden methods
        protected override void OnChangeOfAuthority(bool hasAuthority)
        {
            base.OnChangeOfAuthority(hasAuthority);

            // Authority decides the mode: the authoritative side sends on a timer, and the other
            // side receives and interpolates each frame.
            if (hasAuthority)
                EnableAuthority();
            else
                DisableAuthority();
        }
        
        // Callbacks
        private void OnTimerExpired(InfiniteRepeatTimer timer)
        {
            var time = synchronisedNow;
            // The reset comes before sending, so the message carries this instant's transform
            // state rather than older interpolated values.
            ResetSpatialInterpolation(time);
            SendInterpolatorsToAllClients(time);
        }
        private void OnInterpolationSynchronisation(InterpolationSynchronisationMessage message)
        {
            // Each data point is stamped with the sender's synchronised time. Error correction
            // restarts from the receiver's own synchronised time.
            var extrapTime = message.time;
            var extrapMonoTime = new MonotonicInterpolationTime(extrapTime);
            var localTime = synchronisedNow;
            var localMonoTime = new MonotonicInterpolationTime(localTime);

            var normals = message.normals;
            var rotations = message.rotations;
            var positions = message.positions;
            var positionVelocities = message.positionVelocityPairs;
            
            // Each group is matched by sorted position. For example, with rotation ids "a" and
            // "transform.rotation", the first rotation in the message goes to "a" and the second
            // to "transform.rotation".
            UpdateDataSortedById(extrapMonoTime, normals, localMonoTime, normalInterpolationById);
            UpdateDataSortedById(extrapMonoTime, rotations, localMonoTime, rotationInterpolationById);
            UpdateDataSortedById(extrapMonoTime, positions, localMonoTime, positionInterpolationById);            
            UpdateDataSortedById(extrapMonoTime, positionVelocities, localMonoTime, positionVelocityInterpolationById);

            // After the new point is added, a crosshair marks the position the interpolation
            // currently holds.
            if (renderDebugLines && positionInterpolation != null)
            {
                var position = positionInterpolation.currentData.item1;
                DebugHelper.DrawCrosshair(position, 0.05f, positionDebugLineAttributes);
            }
        }
        
        /// <summary>
        /// This runs when the position-velocity interpolation produces a new value. It applies
        /// position and velocity first, and only then raises the events, passing the old and new
        /// values.
        /// </summary>
        private void OnPositionNonAuthoritativeUpdate(
            MonotonicInterpolationTime time,
            Tuple<Vector3,Vector3> data)
        {
            var oldPosition = transform.position;
            var oldVelocity = velocityGetter.Invoke();
            var newPosition = data.item1;
            var newVelocity = data.item2;

            if (renderDebugLines)
                DebugHelper.DrawCrosshair(newPosition, 0.05f, positionDebugLineAttributes);

            // This writes the transform directly instead of using currentPosition, whose setter
            // would throw on a non-authoritative peer.
            transform.position = newPosition;
            velocitySetter.Invoke(newVelocity);

            if (onNonAuthoritativePositionChanged != null)
                onNonAuthoritativePositionChanged(oldPosition, newPosition);
            if (onNonAuthoritativeVelocityChanged != null)
                onNonAuthoritativeVelocityChanged(oldVelocity, newVelocity);
        }
        private void OnRotationNonAuthoritativeUpdate(
            MonotonicInterpolationTime time,
            Quaternion data)
        {
            var oldRotation = transform.rotation;
            var newRotation = data;

            transform.rotation = newRotation;

            if (onNonAuthoritativeRotationChanged != null)
                onNonAuthoritativeRotationChanged(oldRotation, newRotation);
        }
        private void OnScaleNonAuthoritativeUpdate(
            MonotonicInterpolationTime time,
            Vector3 data)
        {
            var oldScale = transform.localScale;
            var newScale = data;

            transform.localScale = newScale;

            if (onNonAuthoritativeScaleChanged != null)
                onNonAuthoritativeScaleChanged(oldScale, newScale);
        }

        // Overriden methods
        protected override void OnNetworkObjectReady()
        {
            base.OnNetworkObjectReady();
            InitialiseSpatialInterpolation();
        }
        public override void OnDestroy()
        {
            HandleHelper.CancelAndMakeDefault(ref synchronisationTimer);
            base.OnDestroy();
        }
        public override void OnNetworkDestroy()
        {
            HandleHelper.CancelAndMakeDefault(ref synchronisationTimer);
            base.OnNetworkDestroy();
        }
        /// <summary>
        /// Only non-authoritative peers register for Update, so only they reach this method.
        /// </summary>
        public override UpdateState OnUpdate()
        {
            var normalInterpolations = normalInterpolationById.Values;
            var rotationInterpolations = rotationInterpolationById.Values;
            var positionInterpolations = positionInterpolationById.Values;            
            var positionVelocityInterpolations = positionVelocityInterpolationById.Values;

            var localTime = synchronisedNow;
            var localMonoTime = new MonotonicInterpolationTime(localTime);
            
            // Every group is evaluated at the same synchronised instant, so position, rotation and
            // scale stay in step within a frame.
            foreach (var normalInterpolation in normalInterpolations)
                normalInterpolation.CalculateInterpolatedData(localMonoTime);
            foreach (var rotationInterpolation in rotationInterpolations)
                rotationInterpolation.CalculateInterpolatedData(localMonoTime);
            foreach (var positionInterpolation in positionInterpolations)
                positionInterpolation.CalculateInterpolatedData(localMonoTime);
            foreach (var positionVelocityInterpolation in positionVelocityInterpolations)
                positionVelocityInterpolation.CalculateInterpolatedData(localMonoTime);

            return UpdateState.Updating;
        }

        // Static methods
        private static IEnumerable<string> GetSortedIds<TInterpolator>(
            Dictionary<string,TInterpolator> interpolatorsByKey)
        {
            // The keys are copied before sorting, so the dictionary is left unchanged. Sender and
            // receiver run this same default string sort, which makes the list indices line up.
            var ids = new List<string>(interpolatorsByKey.Keys);
            ids.Sort();
            
            return ids;
        }
        /// <summary>
        /// The message's i-th value goes to the i-th sorted local id. Local ids beyond the
        /// message's count get no new point. A message with more values than there are local ids
        /// runs past the end of the id list.
        /// </summary>
        private static void UpdateDataSortedById<TData>(
            MonotonicInterpolationTime time,
            IEnumerable<TData> dataCollection,
            MonotonicInterpolationTime errorCorrectionTime,
            Dictionary<string,IInterpolation<MonotonicInterpolationTime,TData>> interpolationById)
        {
            var ids = GetSortedIds(interpolationById);
            var count = dataCollection.Count();
            for (int i = 0; i < count; ++i)
            {
                // ElementAt is called on each pass of the loop, for both ids and data.
                var id = ids.ElementAt(i);
                var interpolation = interpolationById[id];
                var data = dataCollection.ElementAt(i);
                
                interpolation.AddDataPoint(time, data);
                // Error correction restarts for each interpolation that gets a new point.
                interpolation.ResetErrorCorrection(errorCorrectionTime);
            }
        }
        private static IEnumerable<TData> GetDataSortedById<TData>(
            Dictionary<string,IInterpolation<MonotonicInterpolationTime,TData>> interpolationById)
        {
            var ids = GetSortedIds(interpolationById);
            var dataCollection = new List<TData>();
            
            foreach (var id in ids)
            {
                var interpolation = interpolationById[id];
                // This sends the interpolation's current value, not its full history of points.
                var data = interpolation.currentData;
                
                dataCollection.Add(data);
            }
            
            return dataCollection;
        }

        private void UNetVersion()
        {
        }
        public override bool OnSerialize(NetworkWriter writer, bool forceAll)
        {
            return base.OnSerialize(writer, forceAll);
        }
        public override void OnDeserialize(NetworkReader reader, bool initialState)
        {
            base.OnDeserialize(reader, initialState);
        }
    }
}
