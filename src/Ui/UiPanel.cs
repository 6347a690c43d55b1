using System.Collections.Generic;
using UnityEngine;

namespace Lanvivia.Ui
{
    /// <summary>
    /// The root of a panel prefab: it holds the panel's data and lists the populators and the ray
    /// casters under it.
    /// </summary>
    public class UiPanel : UnityBehaviour
    {
        [SerializeField]
        private UiDataStorageAsset dataStorage;

        [SerializeField]
        private List<UiPopulator> elementList = new List<UiPopulator>();

        private readonly List<GraphicRaycaster> raycasterList = new List<GraphicRaycaster>();

        public UiDataStorageAsset DataStorage
        {
            get { return dataStorage; }
        }

        /// <summary>
        /// The ray casters that cast for the panel's canvases.
        /// </summary>
        public IReadOnlyList<GraphicRaycaster> Raycasters
        {
            get { return raycasterList; }
        }

        public void OnRaycasterAdded(GraphicRaycaster raycaster)
        {
            raycasterList.Add(raycaster);
        }

        public void OnRaycasterRemoved(GraphicRaycaster raycaster)
        {
            raycasterList.Remove(raycaster);
        }

        /// <summary>
        /// Adds the populator to the list of the panel above it, once.
        /// </summary>
        public static void RegisterElement(UiPopulator element)
        {
            UiPanel panel = element.GetComponentInParent<UiPanel>(true);

            if (panel != null && !panel.elementList.Contains(element))
                panel.elementList.Add(element);
        }
    }
}
