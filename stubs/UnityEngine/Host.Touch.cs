// A stand-in for what the engine does for input and the screen that has no API of its own, not the
// engine: it holds the touches given for a frame, the screen's size and density, and the pointers
// over the interface, and finds the live components that ray casts and the main camera look through.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static partial class Host
    {
        private static Touch[] touches = new Touch[0];
        private static int touchesFrame;
        internal static readonly HashSet<int> pointersOverUi = new HashSet<int>();

        /// <summary>
        /// Whether the device reports touch pressure.
        /// </summary>
        public static bool TouchPressureSupported { get; set; }

        /// <summary>
        /// The touches as given for the next frame. In later frames the fingers that ended are gone
        /// and the others are held still.
        /// </summary>
        internal static Touch[] Touches
        {
            get
            {
                if (Time.frameCount > touchesFrame)
                {
                    touches = touches.Where(touch => touch.phase != TouchPhase.Ended && touch.phase != TouchPhase.Canceled)
                        .Select(touch => { touch.phase = TouchPhase.Stationary; return touch; }).ToArray();
                    touchesFrame = Time.frameCount;
                }
                return touches;
            }
        }

        /// <summary>
        /// Sets the touches that Input reports in the next frame, each a finger id, phase, screen
        /// position and pressure; none means no finger is down.
        /// </summary>
        public static void SetTouches(params (int fingerId, TouchPhase phase, Vector2 position, float pressure)[] fingers)
        {
            touchesFrame = Time.frameCount + 1;
            touches = new Touch[fingers.Length];
            for (int i = 0; i < fingers.Length; ++i)
            {
                touches[i] = new Touch { fingerId = fingers[i].fingerId, phase = fingers[i].phase, position = fingers[i].position, rawPosition = fingers[i].position, pressure = fingers[i].pressure, tapCount = 1 };
            }
        }

        public static void SetScreen(int width, int height, float dpi)
        {
            Screen.width = width;
            Screen.height = height;
            Screen.dpi = dpi;
        }

        /// <summary>
        /// Says whether the pointer is over the interface, for the event system to report.
        /// </summary>
        public static void SetPointerOverUi(int pointerId, bool over)
        {
            if (over)
            {
                pointersOverUi.Add(pointerId);
            }
            else
            {
                pointersOverUi.Remove(pointerId);
            }
        }

        private static void ResetInput()
        {
            touches = new Touch[0];
            touchesFrame = 0;
            TouchPressureSupported = false;
            pointersOverUi.Clear();
            SetScreen(Screen.DefaultWidth, Screen.DefaultHeight, Screen.DefaultDpi);
            pendingClick = null;
        }

        /// <summary>
        /// The components of the type on live objects active in the loaded scenes and among the
        /// objects kept on load.
        /// </summary>
        internal static IEnumerable<T> LiveComponents<T>() where T : Component
        {
            foreach (SceneData scene in AllScenes())
            {
                foreach (GameObject root in scene.roots.ToArray())
                {
                    foreach (GameObject current in Subtree(root))
                    {
                        if (current.isDestroyed || !current.activeInHierarchy)
                        {
                            continue;
                        }
                        foreach (Component component in current.components.ToArray())
                        {
                            if (component is T match && !component.isDestroyed)
                            {
                                yield return match;
                            }
                        }
                    }
                }
            }
        }
    }
}
