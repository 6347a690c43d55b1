/*
 * Exposes one Transform through the locator interfaces: position and rotation in world space,
 * scale as local scale, and helpers that find or add components and attach children to it.
 * Instantiation goes through HierarchyHelper with the initialiser given at construction.
 */
using UnityEngine;

using Lanvivia.Maths;

namespace Lanvivia.Hierarchy
{
    public class TransformLocator : IComponentLocator, IMutableLocator
    {
        private readonly IInitialiser initialiser;
        private readonly Transform transform;

        public TransformLocator(IInitialiser initialiser, Transform transform)
        {
            this.initialiser = initialiser;
            this.transform = transform;
        }

        private GameObject gameObject
        {
            get { return transform.gameObject; }
        }

        public Vector3 position
        {
            get { return transform.position; }
            set { transform.position = value; }
        }

        public Quaternion rotation
        {
            get { return transform.rotation; }
            set { transform.rotation = value; }
        }

        public Vector3 scale
        {
            get { return transform.localScale; }
            set { transform.localScale = value; }
        }

        public Normal forward
        {
            // Transform.forward is already unit length, so it is passed straight to
            // FromNormalisedVector.
            get { return Normal.FromNormalisedVector(transform.forward); }
        }

        /// <summary>
        /// Returns the existing component of that type or adds one, so repeated calls do not add a
        /// second.
        /// </summary>
        public TComponent AcquireComponent<TComponent>() where TComponent : Component
        {
            TComponent component = transform.GetComponent<TComponent>();
            if (component == null)
                component = gameObject.AddComponent<TComponent>();

            return component;
        }

        public void LinkChild(Transform childTransform)
        {
            // worldPositionStays is false: the child keeps its local position, rotation and scale,
            // now measured from this transform.
            childTransform.SetParent(transform, false);
        }

        /// <summary>
        /// Created without a parent and then linked, so its pose follows LinkChild's local-values
        /// rule.
        /// </summary>
        public GameObject InstantiateChild(GameObject prefab)
        {
            GameObject gameObject = HierarchyHelper.Instantiate(initialiser, prefab, (Transform)null);
            Transform childTransform = gameObject.transform;
            LinkChild(childTransform);

            return gameObject;
        }

        public GameObject InstantiateChild(GameObject prefab, Vector3 position, Quaternion rotation)
        {
            GameObject gameObject = HierarchyHelper.Instantiate(initialiser, prefab, position, rotation, (Transform)null);
            Transform childTransform = gameObject.transform;
            LinkChild(childTransform);

            return gameObject;
        }
    }
}
