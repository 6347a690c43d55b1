/*
 * Binds a ScrollRect to its data node. Setup, once both references are present, wraps the node's
 * interactable, horizontal, vertical and vertical position values with the ScrollRect's current
 * settings as fallbacks. Vertical position changes are pushed to the ScrollRect as soon as the
 * data value changes, not during Refresh. Refresh writes the three flags every time, relays a
 * scroll start signalled since the last refresh, and applies a pending position reset. Shutdown
 * unsubscribes both handlers, so it relies on Setup having succeeded.
 */
namespace Lanvivia.Ui
{
    using UnityEngine;

    public class UiScrollViewPopulator : UiPopulator
    {
        [SerializeField] ScrollRect scrollRect;

        [ExtendedSerialisationBehaviour.NullPrefabSerialisationAttribute]
        [SerializeField] UiDataStorageNodeScrollView scrollViewData;

        /// <summary>
        /// Set by the ScrollRect's startedScrolling event and consumed in Refresh, so the node
        /// hears of a scroll start during Refresh rather than inside the event; several starts
        /// between two refreshes give one report.
        /// </summary>
        bool hasStartedScrolling;

        public UiPopulator.BooleanValue interactable;
        public UiPopulator.BooleanValue horizontal;
        public UiPopulator.BooleanValue vertical;
        UiPopulator.FloatValue normalizedVerticalPosition;

        public override UiDataStorageNode Node { get { return scrollViewData; } }

        public override void Register(UiDataStorageNode node)
        {
            scrollViewData = (UiDataStorageNodeScrollView)node;
        }

        protected override void Refresh()
        {
            scrollRect.Interactable = interactable.Value;
            scrollRect.horizontal = horizontal.Value;
            scrollRect.vertical = vertical.Value;

            if (hasStartedScrolling)
            {
                // Cleared before notifying so the same start is not reported again on the next
                // refresh.
                hasStartedScrolling = false;
                scrollViewData.OnStartedScrolling();
            }

            // Zero is the bottom-left end. The node's flag is cleared once applied, so the reset
            // happens once per request.
            if (scrollViewData.resetNormalizedPosition)
            {
                scrollRect.normalizedPosition = Vector2.zero;
                scrollViewData.resetNormalizedPosition = false;
            }
        }

        /// <summary>
        /// Called only from Setup after both null checks; the wrappers take the ScrollRect's values
        /// at that moment as their fallbacks.
        /// </summary>
        private void Initialise()
        {
            scrollRect.startedScrolling += OnStartedScrolling;
            interactable = new UiPopulator.BooleanValue(scrollViewData.interactable, scrollRect.Interactable);
            horizontal = new UiPopulator.BooleanValue(scrollViewData.horizontal, scrollRect.horizontal);
            vertical = new UiPopulator.BooleanValue(scrollViewData.vertical, scrollRect.vertical);
            normalizedVerticalPosition = new UiPopulator.FloatValue(scrollViewData.normalizedVerticalPosition, scrollRect.verticalNormalizedPosition);
            normalizedVerticalPosition.onDataValueChanged += OnNormalizedVerticalPositionChanged;
        }

        void OnNormalizedVerticalPositionChanged(float oldValue, float newValue)
        {
            scrollRect.verticalNormalizedPosition = newValue;
        }

        protected override bool Setup()
        {
            if (scrollRect != null && scrollViewData != null)
            {
                Initialise();
                return true;
            }

            return false;
        }

        private void OnStartedScrolling()
        {
            hasStartedScrolling = true;
        }

        protected override void Shutdown()
        {
            normalizedVerticalPosition.onDataValueChanged -= OnNormalizedVerticalPositionChanged;
            scrollRect.startedScrolling -= OnStartedScrolling;
            base.Shutdown();
        }
    }
}
