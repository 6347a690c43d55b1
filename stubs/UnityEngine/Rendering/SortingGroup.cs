// A stand-in for the engine's sorting group, not the engine: the order is kept as set; nothing is
// drawn.
namespace UnityEngine.Rendering
{
    public class SortingGroup : Behaviour
    {
        [SerializeField] private int sortingOrderValue;

        public int sortingOrder
        {
            get { return sortingOrderValue; }
            set { sortingOrderValue = value; }
        }
    }
}
