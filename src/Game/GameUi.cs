using UnityEngine;

namespace Game
{
    /// <summary>
    /// The game's interface: it shows a busy state while the store waits, and refreshes the store
    /// cells under it.
    /// </summary>
    public class GameUi : MonoBehaviour
    {
        public bool IsBusy { get; private set; }

        public void ShowBusy(bool busy)
        {
            IsBusy = busy;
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
