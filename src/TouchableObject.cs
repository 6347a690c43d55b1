using System;
using System.Collections.Generic;
using System.Linq;
using Lanvivia.VirtualPrefabManagement;
using UnityEngine;

namespace Lanvivia
{
    /// <summary>
    /// A scene object that reacts to touches on any of its linked colliders. Which touches count
    /// depends on the valid touch phase, touch mode, pressure phase and double-tap flag.
    /// Notifications for it are bound to the linked behaviour.
    /// </summary>
    public class TouchableObject : ManagedBehaviour<TouchManager>
    {
        /// <summary>
        /// The MonoBehaviour which is linked to this Touch Object.
        /// Notifications will be linked to this MonoBehaviour when it sends notifications to game centers to send commands to.
        /// </summary>
        public UnityBehaviour LinkedBehaviour
        {
            get
            {
                return linkedBehaviour;
            }
        }
        [SerializeField]
        private UnityBehaviour linkedBehaviour;

        /// <summary>
        /// Minus one sets every bit, so by default every layer is included.
        /// </summary>
        [SerializeField]
        private LayerMask touchLayerMask = -1;
        public LayerMask TouchLayerMask
        {
            get
            { return touchLayerMask;}
            set { touchLayerMask = value;}
        }

        [SerializeField]
        protected Collider[] colliders;

        [SerializeField]
        private bool requiresDoubleTap;
        public bool RequiresDoubleTap
        {
            get
            {
                return requiresDoubleTap;
            }
        }

        /// <summary>
        /// Initially touches would just end, and we then called the touch manager to end processing touches for a frame.
        /// However, this would cause issues with other touch scripts, which might need to react to a touch (on a standard object, like a button)
        /// Now we simply disable colliders after the touch has ended for a single frame, forcing objects to end processing the touch in accordance with unity's discovery engine
        /// but also circumventing that system to only allow one response to the end of a touch, which clears the way for other systems in unity to respond to the touch easier,
        /// without messing with our code, since they know they will only get touch up or hover events via unity's 'on mouse x' methods! Woo!
        /// </summary>
        public float LastValidInteractionTime { get; private set;}

        //  Where one object requres a double tap, and another just a single tap, touch movement will be disabled upon first tap for both.
        // This gives the doulbe tap an exemption from that rule, if it knows the object is in doubleTouchMode
        public bool DoesNotRequireSingleTapAndLift
        {
            get
            {
                return doesNotRequireSingleTapAndLift;
            }
            set
            {
                doesNotRequireSingleTapAndLift = value;
            }
        }

        [SerializeField]
        protected bool doesNotRequireSingleTapAndLift;

        public enum TouchMode
        {
            NonPressure,
            Pressure,
            Both
        }

        public enum PressureTouchPhase
        {
            Began,
            Ended
        }

        [SerializeField]
        protected TouchPhase validTouchPhase = TouchPhase.Began | TouchPhase.Ended;
        public TouchPhase ValidTouchPhase
        {
            get { return validTouchPhase;}
            set { validTouchPhase = value;}
        }

        [SerializeField]
        private TouchMode touchMode;

        public TouchMode ValidTouchMode { get { return touchMode; } }

        [SerializeField]
        private PressureTouchPhase pressureTouchPhase;

        public PressureTouchPhase ValidPressureTouchPhase { get { return pressureTouchPhase; } }

        /// <summary>
        /// The list is built on first access from the serialized array, and the array is then set
        /// to null. After that the list is the only source. RemoveAllColliderLinks leaves an empty
        /// list that is never refilled from the array. SyncInspectorColliders yields an empty list
        /// unless SetColliders or CacheAllChildColliders has filled the array again.
        /// </summary>
        public Collections.Generic.List<Collider> Colliders
        {
            get
            {
                if (colliderList == null)
                {
                    colliderList = new Collections.Generic.List<Collider>();
                    if (colliders != null)
                    {
                        colliderList.AddRange(colliders); // We can use this, because at the point this would be called, there are no collider links in the collider list yet
                    }
                    // Care needs to be taken to add links before AddColliderLink is called if you require this to be cleared, because we need to use the colliders[] to add them to our empty list
                    colliders = null; // Don't need to reference a monobehaviour type in the inspector anymore
                }
                return colliderList;
            }
        }

        /// <summary>
        /// Some business logic is sent to a main game centre for management.
        /// We will send our notification to the parent type of whatever our linked monobehaviour is, meaning we can use things this way
        /// </summary>
        public bool CastEventToParentClass
        {
            get
            {
                return castEventToParentClass;
            }
        }

        [SerializeField]
        private bool castEventToParentClass;

        /// <summary>
        /// If set, this touchable will cast to a parent class of the linked behaviour in the hierarchy and send a notification attached to that type -
        /// This is useful for storing notifications for a certain type which can be accessed through game center commands by different classes, for instance, so the game center does not need to have multiple functions to process command
        /// for a controller and a derived controller
        /// </summary>
        public string ParentClassName
        {
            get
            {
                return parentClassName;
            }
        }

        [SerializeField]
        private string parentClassName;

        /// <summary>
        /// Returns true if the instance id of the given collider is linked to a collider on this object (so as pointed out in the properties above,
        /// we keep a list of colliders where there are 'sub' colliders
        /// </summary>
        /// <param name="collider"></param>
        public bool IsLinkedToCollider(Collider collider)
        {
            // A null collider is never reported as linked.
            if (collider == null)
            {
                return false;
            }

            // Matching is by instance id, so only the same collider object matches. Null entries
            // are skipped. Reading Colliders here also triggers its lazy build.
            var colliderId = collider.GetInstanceID();
            for (int i = 0; i < Colliders.Count; i++)
            {
                if (Colliders[i] != null)
                {
                    var newColliderInstanceId = Colliders[i].GetInstanceID();
                    if (colliderId == newColliderInstanceId)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Resets colliders
        /// </summary>
        public void RemoveAllColliderLinks()
        {
            // This leaves an empty list rather than null, so the Colliders getter will not rebuild
            // it from the serialized array.
            colliderList = new Collections.Generic.List<Collider>();
        }

        /// <summary>
        /// Adds a collider to the list of linked colliders, if it is not already included.
        /// </summary>
        /// <param name="collider"></param>
        public void AddColliderLink(Collider collider)
        {
            // Colliders already in the list are ignored, so adding through here never creates a
            // duplicate.
            if (!IsLinkedToCollider(collider))
            {
                Colliders.Add(collider);
            }
        }

        /// <summary>
        /// This will set the monobehaviour that will be linked to notifications (such as touch commands) to the touch manager, to be sent to the gamecentres for processing
        /// </summary>
        /// <param name="behaviour"></param>
        public void SetLinkedBehaviour(UnityBehaviour behaviour)
        {
            linkedBehaviour = behaviour;
        }

        /// <summary>
        /// This will change the valid touch phase.
        /// </summary>
        /// <param name="phase"></param>
        public void ChangeValidTouchPhase(TouchPhase phase)
        {
            validTouchPhase = phase;
        }

        /// <summary>
        /// This will use the last colliders, set through the inspector, or via the various methods we have to make sure
        /// we have colliders of the child to set
        /// </summary>
        /// <param name="enable"></param>
        public void EnableColliders(bool enable)
        {
            // This covers every linked collider, including ones on inactive children gathered by
            // CacheAllChildColliders.
            foreach (Collider c in Colliders)
            {
                c.enabled = enable;
            }
        }

        /// <summary>
        /// Caches all child colliders to be used with the touch manager..
        /// Query 'getComponent'
        /// Ex: Bounding colliders activated and deactivated..
        /// </summary>
        public void CacheAllChildColliders()
        {
            // Passing true includes colliders on inactive children, so colliders that are switched
            // off and on later are still cached.
            var childColliders = GetComponentsInChildren<Collider>(true);
            colliderList = new Collections.Generic.List<Collider>();
            foreach (Collider childCollider in childColliders)
            {
                // Outside play mode, colliders under a VirtualPrefabChild are left out of the
                // cache.
                if (Application.isPlaying == false)
                {
                    var virtualChildObject = childCollider.GetComponentInParent<VirtualPrefabChild>();
                    if (virtualChildObject != null)
                    {
                        continue;
                    }
                }
                // This could be a TouchableObject attached directly to the same gameobject the child collider exists on
                var attachedTouchable = childCollider.gameObject.GetComponent<TouchableObject>();
                // Or it will be an object parented to the object with the child collider, within the tree of this object
                if (attachedTouchable == null)
                {
                    // Walk up to the nearest TouchableObject above the collider. The collider sits
                    // under this object, so the walk stops here at the latest.
                    var currentParent = childCollider.transform.parent;
                    while (attachedTouchable == null)
                    {
                        attachedTouchable = currentParent.GetComponent<TouchableObject>();
                        currentParent = currentParent.parent;
                    }
                }

                // We will just use the same instance id on the gameobject this touchable is attached to, rather than the behaviour
                if (attachedTouchable.GetInstanceID() == GetInstanceID())
                {
                    // Only colliders whose nearest TouchableObject is this one are kept. A nested
                    // TouchableObject owns its own subtree, and its colliders never end up here.
                    colliderList.Add(childCollider);
                }
            }
            
            // The result is written back to the serialized array, so a later
            // SyncInspectorColliders restores the same set.
            colliders = colliderList.ToArray();
        }

        /// <summary>
        /// Sets the colliders which will be linked to this touch object
        /// </summary>
        /// <param name="setColliders"></param>
        public void SetColliders(Collider[] setColliders)
        {
            // This replaces both the array and the list. A null array leaves an empty list.
            colliders = setColliders;
            colliderList = new Collections.Generic.List<Collider>();
            if (colliders != null)
            {
                colliderList.AddRange(colliders);
            }
        }

        /// <summary>
        /// Sync touch objects collider references with the serialized array via the inspector
        /// </summary>
        public void SyncInspectorColliders()
        {
            // Any links added through AddColliderLink that are not in the array are dropped.
            colliderList = new Collections.Generic.List<Collider>();
            if (colliders != null)
            {
                colliderList.AddRange(colliders);
            }
        }

        /// <summary>
        /// Sets the last valid interaction time, which will let us know for how long to wait before re-enabling colliders,
        /// in order to circumvent issues with scripts not receiving hover 'leave' events that follow touches.
        /// </summary>
        /// <param name="time"></param>
        public void SetLastValidInteractionTime(float time)
        {
            LastValidInteractionTime = time;
        }

        #region Private members

        private Collections.Generic.List<Collider> colliderList;

        #endregion
    }
}
