using Lanvivia.Collections.Generic;
using UnityEngine;

namespace Lanvivia.Ui
{
    /// <summary>
    /// A cell made from data: it lists the populators that make up the cell.
    /// </summary>
    public class UiCellPopulator : UnityBehaviour
    {
        [SerializeField]
        private UiPopulator[] populatorList = new UiPopulator[0];

        /// <summary>
        /// Drops the listed populators that are in the set.
        /// </summary>
        public void Dereference(HashSet<UiPopulator> populators)
        {
            populatorList = System.Array.FindAll(populatorList, populator => !populators.Contains(populator));
        }
    }
}
