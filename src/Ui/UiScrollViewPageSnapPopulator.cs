/*
 * Mirrors a page-snapping scroll view onto its data node. Setup wraps the node's interactable and
 * target page values, with the view's current settings as fallbacks, and subscribes to target page
 * assignments and to drags past the view's edge. Each Refresh pushes interactability, applies the
 * target page once pages exist, reports the active page under id, and forwards at most one pending
 * over-limit drag. Shutdown removes both subscriptions and reads targetPage, so it relies on a
 * Setup that returned true.
 */
namespace Lanvivia.Ui
{
    using UnityEngine;

    public class UiScrollViewPageSnapPopulator : UiPopulator
    {
        [ExtendedSerialisationBehaviour.NullPrefabSerialisationAttribute]
        [SerializeField] UiDataStorageNodeScrollViewPageSnap scrollViewPageSnapData;
        [SerializeField] ScrollViewPageSnap scrollViewPageSnap;
        /// <summary>
        /// Per-axis speed that a drag past the edge must exceed, moving with a sign opposite to the
        /// limit's, before it is recorded.
        /// </summary>
        [SerializeField] Vector2 scrollLimitVelocity = new Vector2(1.0f, 1.0f);
        BooleanValue interactable;
        IntegerValue targetPage;
        /// <summary>
        /// Set the first time the target page is applied, so later page changes come only from the
        /// view itself or from OnTargetPageAssigned.
        /// </summary>
        bool activePageSet;
        /// <summary>
        /// Holds the latest qualifying drag between the view's event and the next Refresh.
        /// </summary>
        DragLimit draggedOverLimit;

        [SerializeField] string id;

        public override UiDataStorageNode Node { get { return scrollViewPageSnapData; } }

        public override void Register(UiDataStorageNode node)
        {
            scrollViewPageSnapData = (UiDataStorageNodeScrollViewPageSnap)node;
        }

        protected override bool Setup()
        {
            if (scrollViewPageSnapData != null && scrollViewPageSnap != null)
            {
                interactable = new BooleanValue(scrollViewPageSnapData.interactable, scrollViewPageSnap.Interactable);
                targetPage = new IntegerValue(scrollViewPageSnapData.targetPage, scrollViewPageSnap.ActivePage);
                targetPage.onDataValueAssigned += OnTargetPageAssigned;
                scrollViewPageSnap.draggingOverLimit += OnDraggingOverLimit;
                return true;
            }

            return false;
        }

        void OnDraggingOverLimit(Vector2 limit, Vector2 velocity, bool held)
        {
            // && binds tighter than ||, so each axis is tested on its own. Example with the
            // default threshold of 1: limit.x = 1 and velocity.x = -2.5 passes, because 2.5 > 1
            // and the signs differ, while velocity.x = 2.5 fails on sign.
            if (Mathf.Abs(velocity.x) > scrollLimitVelocity.x && Mathf.Sign(velocity.x) != Mathf.Sign(limit.x) ||
                Mathf.Abs(velocity.y) > scrollLimitVelocity.y && Mathf.Sign(velocity.y) != Mathf.Sign(limit.y))
            {
                // Each call overwrites the pending drag and a failing call clears it, so Refresh
                // sees only the latest event.
                draggedOverLimit = new DragLimit(limit, velocity, held);
            }
            else
            {
                draggedOverLimit = null;
            }
        }

        void OnTargetPageAssigned(int oldValue, int value)
        {
            scrollViewPageSnap.ActivePage = value;
        }

        protected override void Shutdown()
        {
            targetPage.onDataValueAssigned -= OnTargetPageAssigned;
            scrollViewPageSnap.draggingOverLimit -= OnDraggingOverLimit;
            base.Shutdown();
        }

        protected override void Refresh()
        {
            scrollViewPageSnap.Interactable = interactable.Value;

            // Waits until the view reports at least one page, so the first page assignment and the
            // instance report are both held back until then.
            if (scrollViewPageSnap.PageCount > 0)
            {
                if (!activePageSet)
                {
                    scrollViewPageSnap.ActivePage = targetPage.Value;
                    activePageSet = true;
                }

                // Reported on every refresh, not only when the page changes.
                scrollViewPageSnapData.RegisterInstance(id, scrollViewPageSnap.ActivePage);
            }

            if (draggedOverLimit != null)
            {
                scrollViewPageSnapData.DraggedOverLimit(id, draggedOverLimit.Limit, draggedOverLimit.Held);
                // Cleared after forwarding so one drag is reported once.
                draggedOverLimit = null;
            }
        }

        class DragLimit
        {
            public readonly Vector2 Limit;
            public readonly Vector3 Velocity;
            public readonly bool Held;

            public DragLimit(Vector2 dragLimit, Vector3 dragVelocity, bool dragHeld)
            {
                Limit = dragLimit;
                Velocity = dragVelocity;
                Held = dragHeld;
            }
        }
    }
}
