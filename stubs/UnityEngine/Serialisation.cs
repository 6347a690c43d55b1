// A stand-in for the engine's serialisation rules, not the engine: which fields are serialised
// (public or [SerializeField], not static, readonly or [NonSerialized], of a serialisable type),
// and the deep copy that instantiation makes of them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class Serialisation
    {
        private static readonly Dictionary<Type, FieldInfo[]> fieldsByType = new Dictionary<Type, FieldInfo[]>();

        public static FieldInfo[] Fields(Type type)
        {
            FieldInfo[] fields;
            if (!fieldsByType.TryGetValue(type, out fields))
            {
                var found = new List<FieldInfo>();
                bool isEngineValue = type.IsValueType && type.Assembly == typeof(Object).Assembly;
                if (isEngineValue)
                {
                    found.AddRange(type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Reverse());
                }
                for (Type current = type; !isEngineValue && current != null && current != typeof(object); current = current.BaseType)
                {
                    foreach (FieldInfo field in current.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        bool marked = field.IsPublic || field.IsDefined(typeof(SerializeField), true);
                        if (marked && !field.IsInitOnly && (field.Attributes & FieldAttributes.NotSerialized) == 0 && IsSerialisable(field.FieldType))
                        {
                            found.Add(field);
                        }
                    }
                }
                found.Reverse();
                fields = found.ToArray();
                fieldsByType[type] = fields;
            }
            return fields;
        }

        public static bool IsSerialisable(Type type)
        {
            if (type.IsArray)
            {
                // Each level is checked on its own, so jagged arrays, lists of lists and arrays of
                // lists pass here, while Unity serialises no nested container.
                return type.GetArrayRank() == 1 && IsSerialisable(type.GetElementType());
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                return IsSerialisable(type.GetGenericArguments()[0]);
            }
            if (type.IsGenericType && type.BaseType != null && type.BaseType.IsGenericType && type.BaseType.GetGenericTypeDefinition() == typeof(List<>))
            {
                return false;
            }
            return type.IsPrimitive || type.IsEnum || type == typeof(string) || typeof(Object).IsAssignableFrom(type)
                || (type.IsValueType && type.Assembly == typeof(Object).Assembly)
                || (type.IsDefined(typeof(SerializableAttribute), false) && !type.IsAbstract && !type.IsGenericTypeDefinition && !typeof(Delegate).IsAssignableFrom(type));
        }

        public static object CreateInstance(Type type)
        {
            if (type.IsValueType || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
            {
                return Activator.CreateInstance(type, true);
            }
            return System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
        }

        /// <summary>
        /// Copies the serialised fields of one object onto another, mapping references to objects of
        /// the copied hierarchy onto their copies.
        /// </summary>
        public static void CopyFields(object source, object target, Dictionary<Object, Object> map)
        {
            foreach (FieldInfo field in Fields(source.GetType()))
            {
                field.SetValue(target, Copy(field.GetValue(source), field.FieldType, map));
            }
        }

        private static object Copy(object value, Type type, Dictionary<Object, Object> map)
        {
            // A null field copies as null here, while Unity's serialiser turns a null array, list
            // or plain serialisable class field into an empty or new value.
            if (value == null)
            {
                return null;
            }
            if (value is Object reference)
            {
                Object mapped;
                return map.TryGetValue(reference, out mapped) ? mapped : reference;
            }
            if (type.IsArray)
            {
                var source = (Array)value;
                Type elementType = type.GetElementType();
                Array copy = Array.CreateInstance(elementType, source.Length);
                for (int i = 0; i < source.Length; ++i)
                {
                    copy.SetValue(Copy(source.GetValue(i), elementType, map), i);
                }
                return copy;
            }
            if (value is IList list && type.IsGenericType)
            {
                Type elementType = type.GetGenericArguments()[0];
                var copy = (IList)Activator.CreateInstance(type);
                foreach (object element in list)
                {
                    copy.Add(Copy(element, elementType, map));
                }
                return copy;
            }
            if (value is string || type.IsValueType)
            {
                return value;
            }
            // The copy takes the value's own runtime type, so a subclass keeps its extra fields;
            // Unity, without SerializeReference, copies a plain class as the field's declared
            // type.
            object instance = CreateInstance(value.GetType());
            // Plain classes nest to any depth here, while Unity's serialiser stops at a depth
            // limit of ten levels.
            CopyFields(value, instance, map);
            return instance;
        }
    }

    internal static class Cloning
    {
        public static Object Clone(Object original, Transform parent, bool setPose, Vector3 position, Quaternion rotation)
        {
            if (original is GameObject gameObject)
            {
                return CloneGameObject(gameObject, parent, setPose, position, rotation);
            }
            if (original is Component component)
            {
                GameObject copy = CloneGameObject(component.gameObject, parent, setPose, position, rotation);
                return copy.components[component.gameObject.components.IndexOf(component)];
            }
            var instance = (Object)Serialisation.CreateInstance(original.GetType());
            Serialisation.CopyFields(original, instance, new Dictionary<Object, Object>());
            instance.name = original.name + "(Clone)";
            if (instance is ScriptableObject)
            {
                Host.Send(instance, "Awake");
                Host.Send(instance, "OnEnable");
            }
            return instance;
        }

        private static GameObject CloneGameObject(GameObject original, Transform parent, bool setPose, Vector3 position, Quaternion rotation)
        {
            var map = new Dictionary<Object, Object>();
            GameObject copy;
            Host.creatingAsset++;
            try
            {
                copy = CopyHierarchy(original, map);
                foreach (KeyValuePair<Object, Object> pair in map)
                {
                    if (pair.Key is Component && pair.Key.GetType() != typeof(Transform))
                    {
                        Serialisation.CopyFields(pair.Key, pair.Value, map);
                    }
                }
            }
            finally
            {
                Host.creatingAsset--;
            }
            copy.name = original.name + "(Clone)";
            Host.PlaceClone(copy, map.Values.OfType<GameObject>(), parent);
            if (setPose)
            {
                copy.transform.position = position;
                copy.transform.rotation = rotation;
            }
            Host.ActivateTree(copy);
            return copy;
        }

        private static GameObject CopyHierarchy(GameObject original, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(original.transform.GetType(), original.name);
            copy.layer = original.layer;
            copy.tag = original.tag;
            copy.SetActive(original.activeSelf);
            map[original] = copy;

            Transform sourceTransform = original.transform;
            Transform targetTransform = copy.transform;
            targetTransform.localPosition = sourceTransform.localPosition;
            targetTransform.localRotation = sourceTransform.localRotation;
            targetTransform.localScale = sourceTransform.localScale;
            map[sourceTransform] = targetTransform;

            foreach (Component component in original.components)
            {
                if (!(component is Transform))
                {
                    Component componentCopy = copy.AddComponentInstance(component.GetType());
                    if (component is Behaviour behaviour)
                    {
                        ((Behaviour)componentCopy).enabled = behaviour.enabled;
                    }
                    map[component] = componentCopy;
                }
            }
            foreach (Transform child in sourceTransform.children)
            {
                GameObject childCopy = CopyHierarchy(child.gameObject, map);
                childCopy.transform.parentValue = targetTransform;
                targetTransform.children.Add(childCopy.transform);
            }
            return copy;
        }
    }
}
