// A stand-in for the engine's base object, not the engine: identity, names, the engine's null
// check for destroyed objects, deferred destruction and instantiation by copying.
using System;

namespace UnityEngine
{
    public class Object
    {
        private static int nextInstanceId;

        /// <summary>
        /// Ids count up from 1 in creation order, so every id is positive. The engine gives objects
        /// created at runtime negative ids.
        /// </summary>
        private readonly int instanceId = ++nextInstanceId;
        private string objectName;

        internal bool isDestroyed;

        /// <summary>
        /// A destroyed object still returns its name here. In the engine, reading the name of a
        /// destroyed object throws.
        /// </summary>
        public virtual string name
        {
            get { return objectName; }
            set { objectName = value; }
        }

        public int GetInstanceID()
        {
            return instanceId;
        }

        public override int GetHashCode()
        {
            return instanceId;
        }

        public override bool Equals(object other)
        {
            if (other == null)
            {
                return isDestroyed;
            }
            return ReferenceEquals(this, other);
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        public static bool operator ==(Object first, Object second)
        {
            bool firstIsNull = first is null || first.isDestroyed;
            bool secondIsNull = second is null || second.isDestroyed;
            if (firstIsNull || secondIsNull)
            {
                return firstIsNull && secondIsNull;
            }
            return ReferenceEquals(first, second);
        }

        public static bool operator !=(Object first, Object second)
        {
            return !(first == second);
        }

        public static implicit operator bool(Object value)
        {
            return !(value is null) && !value.isDestroyed;
        }

        /// <summary>
        /// The object goes at the end of the current frame, or of the next frame stepped.
        /// </summary>
        public static void Destroy(Object value)
        {
            Host.ScheduleDestroy(value);
        }

        /// <summary>
        /// The live components of the type on active objects of the loaded scenes.
        /// </summary>
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return Host.FindSceneComponents<T>(false);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject gameObject = target as GameObject ?? (target as Component)?.gameObject;
            if (gameObject != null)
            {
                Host.MoveToDontDestroyOnLoad(gameObject.transform.root.gameObject);
            }
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Cloning.Clone(original, null, false, Vector3.zero, Quaternion.identity);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)Cloning.Clone(original, parent, false, Vector3.zero, Quaternion.identity);
        }

        public static T Instantiate<T>(T original, Transform parent, bool instantiateInWorldSpace) where T : Object
        {
            if (!instantiateInWorldSpace || parent == null)
            {
                return Instantiate(original, parent);
            }
            Transform source = (original as GameObject)?.transform ?? ((Component)(object)original).transform;
            return (T)Cloning.Clone(original, parent, true, source.localPosition, source.localRotation);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Cloning.Clone(original, null, true, position, rotation);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            return (T)Cloning.Clone(original, parent, true, position, rotation);
        }
    }
}
