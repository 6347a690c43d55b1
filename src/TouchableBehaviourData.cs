/*
 * Bundles a touch, the raycast hit it produced and whether it was a pressure touch into one
 * read-only object handed to a touchable behaviour.
 */
using UnityEngine;

namespace Lanvivia
{
    /// <summary>
    /// The tap handed to an extended touchable behaviour.
    /// </summary>
    public class TouchableBehaviourData
    {
        public readonly TouchData touch;
        /// <summary>
        /// RaycastHit is a struct, so this holds a copy of the hit as it was at construction.
        /// </summary>
        public readonly RaycastHit hitInfo;
        public readonly bool isPressureTouch;

        public TouchableBehaviourData(TouchData touch, RaycastHit hitInfo, bool isPressureTouch)
        {
            this.touch = touch;
            this.hitInfo = hitInfo;
            this.isPressureTouch = isPressureTouch;
        }
    }
}
