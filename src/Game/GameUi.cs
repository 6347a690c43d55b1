using UnityEngine;

namespace Game
{
    /// <summary>
    /// The game's interface: it shows its busy object while the store waits, and refreshes the
    /// store cells under it.
    /// </summary>
    public class GameUi : MonoBehaviour
    {
        [SerializeField] private GameObject busyObject;

        public void ShowBusy(bool busy)
        {
            busyObject.SetActive(busy);
        }

        public void Refresh()
        {
            foreach (StoreCell cell in GetComponentsInChildren<StoreCell>())
            {
                cell.Refresh();
            }
        }
    }
}
