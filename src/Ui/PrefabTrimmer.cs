using Lanvivia.Collections.Generic;
using UnityEngine;

namespace Lanvivia.Ui
{
    /// <summary>
    /// Destroys the listed objects in Awake, first detaching populators that would still refer to
    /// them.
    /// </summary>
    public class PrefabTrimmer : MonoBehaviour
    {
        [SerializeField]
        private Object[] destroyObjectList;

        [SerializeField]
        private UiCellPopulator[] cellDereferenceList;

        [SerializeField]
        private UiSelectorPopulator[] selectorDereferenceList;

        void Awake()
        {
            // Collect every GameObject, component and populator under the listed objects so later
            // steps can look them up.
            var gameObjects = new HashSet<GameObject>();
            var ownedComponents = new HashSet<Component>();
            var referencedPopulators = new HashSet<UiPopulator>();

            // First we find all the game objects (and their components, along with specific UiPoplulator instances)
            // that will destroyed. 
            foreach (var destroyObject in destroyObjectList)
            {
                // Only GameObject entries are scanned. Other Object entries are destroyed at the
                // end without any dereferencing.
                GameObject gameObject = destroyObject as GameObject;

                // Skips an entry whose object was already collected, such as a child listed after
                // its parent.
                if (gameObject != null && !gameObjects.Contains(gameObject))
                {
                    // Grab all the transforms, along with their game objects and all their components.
                    var transforms = gameObject.GetComponentsInChildren<Transform>(true);

                    foreach (var childTransform in transforms)
                    {
                        gameObjects.Add(childTransform.gameObject);

                        var components =
                            childTransform.GetComponents<Component>();

                        ownedComponents.UnionWith(components);

                        foreach (var component in components)
                        {
                            UiPopulator populator =
                                component as UiPopulator;

                            if (populator != null)
                            {
                                referencedPopulators.Add(populator);
                            }
                        }
                    }
                }
            }

            // Now we find and remove any populator references that refer to any of the UiPopulators found above.
            // This removes their dependence on the UiPopulators that we are going to delete.
            foreach (var cellPopulator in cellDereferenceList)
            {
                // Cell populators drop references to populators that are about to be destroyed.
                cellPopulator.Dereference(referencedPopulators);
            }

            // Now we find and remove any populator references that refer to game objects, or components attached to game objects
            // from the gameObjects and ownedComponents set above. This removes their dependence on the game objects and components
            // that we are going to destroy.
            foreach (var selectorPopulator in
                selectorDereferenceList)
            {
                // Selector populators drop references to any collected object or component.
                selectorPopulator.Dereference(
                    gameObjects,
                    ownedComponents
                );
            }

            // Now it's deleted time, kids.
            foreach (var destroyObject in destroyObjectList)
            {
                // Runs after every reference has been removed. Object.Destroy defers the actual
                // removal until after the current update loop.
                Object.Destroy(destroyObject);
            }
        }
    }
}
