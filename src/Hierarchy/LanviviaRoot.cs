/*
 * Holds the single root instance in a static property and, in play mode only, owns an unhandled
 * exception handler for its lifetime.
 */
using UnityEngine;

using Lanvivia.Helper;

namespace Lanvivia.Hierarchy
{
    public class LanviviaRoot : UnityBehaviour
    {
        public static LanviviaRoot Instance { get; private set; }

        private UnhandledExceptionHandler exceptionHandler;

        public LanviviaRoot()
        {
        }

        public override void Awake()
        {
            base.Awake();

            // A second instance throws and leaves the first as Instance; OnDestroy clears Instance
            // only when it points to this object, so destroying the rejected copy keeps the
            // original.
            if (Instance == null) {
                if (Application.isPlaying)
                    exceptionHandler = new UnhandledExceptionHandler();

                Instance = this;
            } else {
                throw new System.InvalidOperationException("You can only ever instantiate one LanviviaRoot.");
            }
        }

        public override void OnDestroy()
        {
            DisposableHelper.DisposeAndMakeDefault(ref exceptionHandler);
            if (Instance == this)
                Instance = null;

            base.OnDestroy();
        }
    }
}
