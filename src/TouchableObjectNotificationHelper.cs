using System;
using System.Reflection;
using Lanvivia.NotificationManagement;
using UnityEngine;

namespace Lanvivia
{
    /// <summary>
    /// Creates notifications bound to the behaviour linked to a touchable object.
    /// </summary>
    public static class TouchableObjectNotificationHelper
    {
        /// <summary>
        /// Closes the open generic notificationType over type, then calls its constructor that
        /// takes exactly one parameter of that type, passing the behaviour. For example,
        /// notificationType Foo&lt;&gt; with type Bar needs a constructor Foo&lt;Bar&gt;(Bar).
        /// </summary>
        public static INotification CreateNotificationFromType(Type notificationType, Type type, UnityBehaviour linkedBehaviour)
        {
            // Get generic argument types
            var genericTypes = new[] { type };
            // Create objects for parameter types
            var parameterTypes = new[] { type };
            var parameters = new object[] { linkedBehaviour };

            // Get type and use it to create instance
            var generic = notificationType.MakeGenericType(genericTypes);
            // GetConstructor returns null when no such constructor exists, and Invoke then throws.
            // Invoke also throws if the behaviour is not assignable to type.
            var constructor = generic.GetConstructor(parameterTypes);
            var newInstance = constructor.Invoke(parameters);

            // Cast to INotification
            return newInstance as INotification;

        }

        /// <summary>
        /// If a parent class name is passed, any notifications will be sent to a dictionary which hold notifications related to the parent class
        /// </summary>
        /// <param name="notificationType"></param>
        /// <param name="touchLinkedMonoBehaviour"></param>
        /// <param name="parentClassName"></param>
        /// <returns></returns>
        public static INotification CreateNotificationFromParentName(Type notificationType,
            UnityBehaviour touchLinkedMonoBehaviour, string parentClassName = null)
        {
            Type parentType = null;
            // Only a null name selects the direct base type. The behaviour's own type is never
            // used.
            if (parentClassName == null)
            {
                parentType = touchLinkedMonoBehaviour.GetType().BaseType;
            }
            else
            {
                // This assumes the object that will be saved to the game center is either the parent type, or is somewhere within its hierarchy
                var parentFinder = touchLinkedMonoBehaviour.GetType().BaseType;
                // The search starts at the base type and compares Name only, without namespace.
                // The nearest ancestor with that simple name wins.
                while (parentFinder != null && parentType == null)
                {
                    if (parentFinder.Name == parentClassName)
                    {
                        parentType = parentFinder;
                    }
                    else
                    {
                         parentFinder = parentFinder.BaseType;
                    }
                }

                // No ancestor matched, so no notification can be built.
                if (parentType == null)
                {
                    string name = touchLinkedMonoBehaviour.name;
                    throw new Exception("Class: '" + name + "' does not have a parent: '" + parentClassName + "' within its hierarchy");
                }
                
            }
            return CreateNotificationFromType(notificationType, parentType, touchLinkedMonoBehaviour);
        }
    }
}
