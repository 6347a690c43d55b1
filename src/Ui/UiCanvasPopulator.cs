/*
 * Maps the canvas node's disabled value onto a Canvas component's enabled flag. Setup wraps the
 * node's value with the canvas's current state as the fallback, and the value is registered for
 * observation while observers are in use.
 */
using UnityEngine;

namespace Lanvivia.Ui
{
    /// <summary>
    /// Switches a canvas off while its node's disabled value is set, as soon as the value changes.
    /// </summary>
    public class UiCanvasPopulator : UiPopulator
    {
        [NullPrefabSerialisation] [SerializeField] private UiDataStorageNodeCanvas canvasData;
        [SerializeField] private Canvas canvas;

        private BooleanValue disabled;

        public override UiDataStorageNode Node
        {
            get { return canvasData; }
        }

        protected override bool useObservers
        {
            get { return true; }
        }

        public override void Register(UiDataStorageNode node)
        {
            canvasData = (UiDataStorageNodeCanvas)node;
        }

        protected override bool Setup()
        {
            if (canvasData != null && canvas != null)
            {
                // The fallback is the canvas's enabled flag inverted, so an unset node leaves the
                // canvas as it was: an enabled canvas gives false and stays enabled.
                disabled = new BooleanValue(canvasData.disabled, !canvas.enabled);
                return true;
            }

            return false;
        }

        protected override void Refresh()
        {
            // Only the Canvas component is toggled; the game object and its children stay active.
            canvas.enabled = !disabled.Value;
        }

        protected override void RegisterObservers()
        {
            base.RegisterObservers();

            RegisterForObservation(disabled);
        }

        protected override void UnregisterObservers()
        {
            // This undoes RegisterObservers in reverse order: the base class registers first and
            // unregisters last.
            UnregisterForObservation(disabled);

            base.UnregisterObservers();
        }
    }
}
