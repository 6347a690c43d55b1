// A stand-in for what the engine does for the immediate-mode GUI that has no API of its own, not
// the engine: it queues a click and runs OnGUI on the enabled behaviours once a frame.
using System.Collections.Generic;

namespace UnityEngine
{
    public static partial class Host
    {
        private static Vector2? pendingClick;

        /// <summary>
        /// Queues a click at the GUI position (from the top left) for the next OnGUI pass, where the
        /// first enabled button or toggle that holds it takes it.
        /// </summary>
        public static void Click(Vector2 position)
        {
            pendingClick = position;
        }

        internal static bool TakeClick(Rect rectangle)
        {
            if (pendingClick.HasValue && rectangle.Contains(pendingClick.Value))
            {
                pendingClick = null;
                return true;
            }
            return false;
        }

        /// <summary>
        /// The text and place of each control of the last OnGUI pass, in the order drawn.
        /// </summary>
        public static IReadOnlyList<(string text, Rect position)> GuiControls
        {
            get { return GUI.drawn.ToArray(); }
        }

        private static void SendGui()
        {
            GUI.drawn.Clear();
            GUI.enabled = true;
            SendToStarted("OnGUI");
            pendingClick = null;
        }
    }
}
