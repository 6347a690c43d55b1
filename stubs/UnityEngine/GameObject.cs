// A stand-in for the engine's game object, not the engine: components, activation, layers, tags
// and the scene it sits in; activating a destroyed object throws.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal Host.SceneData sceneData;
        internal bool isAsset;
        private bool activeSelfValue = true;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(typeof(Transform), name)
        {
        }

        internal GameObject(Type transformType, string name)
        {
            this.name = name;
            AddComponentInstance(transformType);
            Host.Attach(this);
        }

        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (Type type in components)
            {
                AddComponent(type);
            }
        }

        public Transform transform
        {
            get { return (Transform)components[0]; }
        }

        /// <summary>
        /// Any number is kept as the layer here, whereas Unity takes only layers 0 to 31 and logs
        /// an error for others.
        /// </summary>
        public int layer { get; set; }

        /// <summary>
        /// Any string is taken as the tag here, whereas Unity throws when the tag is not defined in
        /// the project.
        /// </summary>
        public string tag { get; set; } = "Untagged";

        /// <summary>
        /// An undefined tag simply gives false here, whereas Unity also logs an error for it.
        /// </summary>
        public bool CompareTag(string tag)
        {
            return this.tag == tag;
        }

        public Scene scene
        {
            get { return new Scene(transform.root.gameObject.sceneData); }
        }

        public bool activeSelf
        {
            get { return activeSelfValue; }
        }

        public bool activeInHierarchy
        {
            get
            {
                if (isAsset || isDestroyed || !activeSelfValue)
                {
                    return false;
                }
                Transform parent = transform.parent;
                return parent == null ? sceneData != null : parent.gameObject.activeInHierarchy;
            }
        }

        public void SetActive(bool value)
        {
            if (isDestroyed)
            {
                throw new MissingReferenceException("The game object " + name + " has been destroyed");
            }
            if (value != activeSelfValue)
            {
                Host.ChangeActivation(this, () => activeSelfValue = value);
            }
        }

        /// <summary>
        /// A transform of another kind (a RectTransform) replaces the object's transform.
        /// </summary>
        internal Component AddComponentInstance(Type type)
        {
            var component = (Component)Activator.CreateInstance(type, true);
            component.gameObjectValue = this;
            if (component is Transform replacement && components.Count > 0)
            {
                replacement.TakeOver(transform);
                components[0] = replacement;
            }
            else
            {
                components.Add(component);
            }
            return component;
        }

        /// <summary>
        /// Only the given type is added here, whereas Unity also adds the components named by the
        /// type's RequireComponent attributes.
        /// </summary>
        public Component AddComponent(Type type)
        {
            Component component = AddComponentInstance(type);
            Host.OnComponentAdded(component);
            return component;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component GetComponent(Type type)
        {
            foreach (Component component in components)
            {
                if (type.IsInstanceOfType(component) && !component.isDestroyed)
                {
                    return component;
                }
            }
            return null;
        }

        /// <summary>
        /// A type that is neither a component nor an interface gives default here, whereas Unity
        /// throws an ArgumentException for it.
        /// </summary>
        public T GetComponent<T>()
        {
            object component = GetComponent(typeof(T));
            return component == null ? default(T) : (T)component;
        }

        public T[] GetComponents<T>()
        {
            var results = new List<T>();
            GetComponents(results);
            return results.ToArray();
        }

        public void GetComponents<T>(List<T> results)
        {
            results.Clear();
            foreach (Component component in components)
            {
                if (component is T match && !component.isDestroyed)
                {
                    results.Add(match);
                }
            }
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            T[] found = GetComponentsInChildren<T>(includeInactive);
            return found.Length > 0 ? found[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var results = new List<T>();
            CollectInChildren(transform, includeInactive, results);
            return results.ToArray();
        }

        private static void CollectInChildren<T>(Transform transform, bool includeInactive, List<T> results)
        {
            GameObject gameObject = transform.gameObject;
            if (includeInactive || gameObject.activeInHierarchy)
            {
                foreach (Component component in gameObject.components)
                {
                    if (component is T match && !component.isDestroyed)
                    {
                        results.Add(match);
                    }
                }
            }
            foreach (Transform child in transform.children)
            {
                CollectInChildren(child, includeInactive, results);
            }
        }

        public T GetComponentInParent<T>(bool includeInactive = false)
        {
            T[] found = GetComponentsInParent<T>(includeInactive);
            return found.Length > 0 ? found[0] : default(T);
        }

        public T[] GetComponentsInParent<T>(bool includeInactive = false)
        {
            var results = new List<T>();
            for (Transform current = transform; current != null; current = current.parent)
            {
                if (includeInactive || current.gameObject.activeInHierarchy)
                {
                    foreach (Component component in current.gameObject.components)
                    {
                        if (component is T match && !component.isDestroyed)
                        {
                            results.Add(match);
                        }
                    }
                }
            }
            return results.ToArray();
        }
    }
}
