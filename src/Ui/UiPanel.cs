using System.Collections.Generic;
using UnityEngine;

namespace Lanvivia.Ui
{
    /// <summary>
    /// The root of a panel prefab: it holds the panel's data and lists the populators under it.
    /// </summary>
    public class UiPanel : UnityBehaviour
    {
        [SerializeField]
        private UiDataStorageAsset dataStorage;

        [SerializeField]
        private List<UiPopulator> elementList = new List<UiPopulator>();

        public UiDataStorageAsset DataStorage
        {
            get { return dataStorage; }
        }

        public void OnRaycasterAdded(GraphicRaycaster raycaster)
        {
        }

        public void OnRaycasterRemoved(GraphicRaycaster raycaster)
        {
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
