/*
 * Notifications about a touch on a touchable object, all built on an abstract base that stores the
 * touched behaviour. The two concrete kinds, touched and touch-down, each have two static
 * factories. Each factory hands its own open generic type definition to
 * TouchableObjectNotificationHelper, along with either the behaviour's runtime type or a parent
 * class name. The result is returned as a plain INotification.
 */
using Lanvivia.NotificationManagement;
using UnityEngine;

namespace Lanvivia
{
    public class NotificationTouchableObjectTouched<LinkedBehaviour> : NotificationTouchableObjectInteraction<LinkedBehaviour> where LinkedBehaviour : UnityBehaviour
    {
        #region Constructors (1)

        public NotificationTouchableObjectTouched(UnityBehaviour touchLinkedBehaviour) : base(touchLinkedBehaviour)
        {
        }

        #endregion Constructors

        #region Methods (2)

        // Public Methods (2) 

        public static INotification CreateNotification(UnityBehaviour touchLinkedMonoBehaviour)
        {
            // GetType gives the runtime class of the behaviour, not the UnityBehaviour parameter
            // type, so a subclass instance reaches the helper as that subclass; a null behaviour
            // throws here.
            System.Type type = touchLinkedMonoBehaviour.GetType();
            return TouchableObjectNotificationHelper.CreateNotificationFromType(
                typeof(NotificationTouchableObjectTouched<>), type, touchLinkedMonoBehaviour);
        }

        /// <summary>
        /// parentClassName defaults to null and is passed to the helper unchanged along with the
        /// open generic definition.
        /// </summary>
        public static INotification CreateNotificationFromParentName(UnityBehaviour touchLinkedMonoBehaviour, string parentClassName = null)
        {
            return TouchableObjectNotificationHelper.CreateNotificationFromParentName(
                typeof(NotificationTouchableObjectTouched<>), touchLinkedMonoBehaviour, parentClassName);
        }

        #endregion Methods
    }

    public class NotificationTouchDownOnTouchableObject<LinkedBehaviour> : NotificationTouchableObjectInteraction<LinkedBehaviour> where LinkedBehaviour : UnityBehaviour
    {
        #region Constructors (1)

        public NotificationTouchDownOnTouchableObject(UnityBehaviour touchLinkedBehaviour) : base(touchLinkedBehaviour)
        {
        }

        #endregion Constructors

        #region Methods (2)

        // Public Methods (2) 

        public static INotification CreateNotification(UnityBehaviour touchLinkedMonoBehaviour)
        {
            // Same runtime-type lookup as the touched factory, differing only in the open generic
            // definition handed to the helper.
            System.Type type = touchLinkedMonoBehaviour.GetType();
            return TouchableObjectNotificationHelper.CreateNotificationFromType(
                typeof(NotificationTouchDownOnTouchableObject<>), type, touchLinkedMonoBehaviour);
        }

        public static INotification CreateNotificationFromParentName(UnityBehaviour touchLinkedMonoBehaviour, string parentClassName = null)
        {
            return TouchableObjectNotificationHelper.CreateNotificationFromParentName(
                typeof(NotificationTouchDownOnTouchableObject<>), touchLinkedMonoBehaviour, parentClassName);
        }

        #endregion Methods
    }

    public abstract class NotificationTouchableObjectInteraction<LinkedBehaviour> : BaseNotification where LinkedBehaviour : UnityBehaviour
    {
        #region Constructors (1)

        /// <summary>
        /// Takes UnityBehaviour rather than LinkedBehaviour, so the stored behaviour is not checked
        /// against the type argument at compile time.
        /// </summary>
        public NotificationTouchableObjectInteraction(UnityBehaviour touchLinkedBehaviour)
        {
            TouchLinkedBehaviour = touchLinkedBehaviour;
        }

        #endregion Constructors

        #region Properties (1)

        /// <summary>
        /// Protected setter lets subclasses replace the behaviour after construction.
        /// </summary>
        public UnityBehaviour TouchLinkedBehaviour { get; protected set; }

        #endregion Properties
    }
}
