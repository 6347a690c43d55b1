// A stand-in for what the engine does for the mouse, the screen's orientation and the UI's drawing
// that has no API of its own, not the engine: it holds the mouse given for the next frame and the
// orientation, and reads the mesh a graphic was last rebuilt with.
using System.Linq;
using UnityEngine.UI;

namespace UnityEngine
{
    public static partial class Host
    {
        private static Vector2 mousePosition;
        private static bool mouseHeld;
        private static bool mouseWasHeld;
        private static int mouseFrame;

        /// <summary>
        /// Sets where the mouse is and whether its left button is held, from the next frame; the
        /// button goes down or up in that frame when it changes.
        /// </summary>
        public static void SetMouse(Vector2 position, bool held)
        {
            mouseWasHeld = mouseHeld;
            mouseHeld = held;
            mousePosition = position;
            mouseFrame = Time.frameCount + 1;
        }

        public static void SetOrientation(ScreenOrientation orientation)
        {
            Screen.orientation = orientation;
        }

        /// <summary>
        /// The positions of the vertices the graphic was last rebuilt with.
        /// </summary>
        public static Vector3[] GraphicVertices(Graphic graphic)
        {
            return graphic.mesh.vertices.Select(vertex => vertex.position).ToArray();
        }

        internal static Vector2 MousePosition
        {
            get { return mousePosition; }
        }

        /// <summary>
        /// Whether the button went down (held) or up (not held) this frame.
        /// </summary>
        internal static bool MouseButton(int button, bool held)
        {
            return button == 0 && Time.frameCount == mouseFrame && mouseHeld == held && mouseWasHeld != held;
        }

        private static void ResetPointer()
        {
            mousePosition = Vector2.zero;
            mouseHeld = mouseWasHeld = false;
            mouseFrame = 0;
            Screen.orientation = ScreenOrientation.LandscapeLeft;
        }
    }
}
