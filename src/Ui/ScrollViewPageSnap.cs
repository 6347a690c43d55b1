/*
 * Turns a ScrollRect's children into pages and eases the scroll position onto a chosen page. When
 * the content size changes, the active children are collected as pages. When a drag ends, the
 * target becomes the most visible page, moved one page further if the fling was fast enough. Each
 * change registers for updates, and OnUpdate interpolates normalizedPosition toward the target.
 * OnUpdate keeps returning Updating while the gap is above a threshold, then snaps and reports
 * Finished, or reports Cancelled if a drag is in progress.
 */
using System;
using UnityEngine;
using Lanvivia.Collections.Generic;
using Lanvivia.Execution;

namespace Lanvivia.Ui 
{
	[RequireComponent(typeof(ScrollRect))]
	public class ScrollViewPageSnap : UnityBehaviour
	{
		[SerializeField]
		private ScrollRect scrollRect = null;
		[SerializeField]
		private RectTransform content = null;

		private List<RectTransform> pageList;
		private int targetPage;

		[SerializeField]
		private float smoothing = 0.01f;

		[SerializeField]
		private float jogVelocityThreshold = 0.5f;

		private const float PositionDifferenceEpsilon = 1e-6f;

		public bool Cancelled { get; private set; }

		public bool Finished { get; private set; }

		public event Action<Vector2, Vector2, bool> draggingOverLimit;

		public int PageCount { get { return pageList.Count; } }

		public int ActivePage
		{
			get { return targetPage; }
			set
			{
				// Settings made during a drag are ignored. With no pages, Mathf.Clamp returns -1,
				// which OnUpdate never indexes because it needs more than one page.
				if (!scrollRect.Dragging)
				{
					targetPage = Mathf.Clamp(value, 0, PageCount - 1);
					
					if (!IsRegisteredForUpdate(UpdateType.Update))
					{
						RegisterForUpdate(UpdateType.Update);
					}
				}
			}
		}

		public bool Interactable 
		{
			get { return scrollRect.Interactable; }
			set { scrollRect.Interactable = value; }
		}

		public override void Awake()
		{
			base.Awake();

			pageList = new List<RectTransform>();

			// These handlers are removed again in OnDestroy.
			scrollRect.contentSizeChanged += ContentSizeChanged;
			scrollRect.draggingChanged += DraggingChanged;
			scrollRect.draggingOverLimit += OnDraggingOverLimit;
		}

		void OnDraggingOverLimit(Vector2 limit, Vector2 velocity, bool held)
		{
			if (draggingOverLimit != null)
			{
				draggingOverLimit(limit, velocity, held);
			}
		}

		public override void OnDestroy()
		{
			scrollRect.contentSizeChanged -= ContentSizeChanged;
			scrollRect.draggingChanged -= DraggingChanged;
			scrollRect.draggingOverLimit -= OnDraggingOverLimit;
			
			base.OnDestroy();
		}

		private void ContentSizeChanged(Vector3 size)
		{
			var contentTransform = scrollRect.content;

			// Pages follow child order, and inactive or non-RectTransform children are skipped, so
			// page indices are positions among the active children only.
			pageList.Clear();
			for (int i = 0; i < contentTransform.childCount; i++)
			{
				var rectTransform = contentTransform.GetChild(i) as RectTransform;

				if ((rectTransform != null) && rectTransform.gameObject.activeInHierarchy)
				{
					pageList.Add(rectTransform);
				}
			}

			// A target page past the pages left moves to the last of them.
			targetPage = Mathf.Clamp(targetPage, 0, PageCount - 1);

			if (!IsRegisteredForUpdate(UpdateType.Update))
			{
				RegisterForUpdate(UpdateType.Update);
			}
		}

		private void DraggingChanged(bool dragging)
		{
			if (!dragging)
			{
				// The target is chosen only on release, from the velocity at that moment.
				targetPage = TargetPage;

				if (!IsRegisteredForUpdate(UpdateType.Update))
				{
					RegisterForUpdate(UpdateType.Update);
				}
			}
		}

		private int ClosestPage
		{
			get
			{
				var viewportRectangle = scrollRect.viewport.rect;
				var largestRectangleArea = 0f;

				var closestPage = 0;

				for (int pageIndex = 0; pageIndex < PageCount; pageIndex++)
				{
					var pageTransform = pageList[pageIndex];
					var pageRectangle = scrollRect.GetContentRectangle(pageTransform);

					Rect intersectionRectangle;
					if (RectExtensions.Intersect(viewportRectangle, pageRectangle, out intersectionRectangle))
					{
						// Candidates are ranked by width² + height² of the overlap rather than by
						// true area. A 100 by 50 overlap scores 12500 and loses to 80 by 80 at
						// 12800. Page 0 is returned when nothing overlaps.
						var rectangleArea = intersectionRectangle.size.sqrMagnitude;

						if (rectangleArea > largestRectangleArea)
						{
							closestPage = pageIndex;
							largestRectangleArea = rectangleArea;
						}
					}
				}

				return closestPage;
			}
		}

		private int TargetPage
		{
			get
			{
				var velocity = scrollRect.ScaledVelocity;

				var page = ClosestPage;

				// The threshold is in viewport sizes per second, so 0.5 means half a viewport. For
				// velocity (-1.2, 0.1), x dominates, its sign is flipped to 1.2, and the page
				// advances by one, clamped to the last page.
				if (velocity.sqrMagnitude > jogVelocityThreshold * jogVelocityThreshold)
				{
					var direction = Math.Abs(velocity.x) > Math.Abs(velocity.y) ? -velocity.x : velocity.y;

					page += (direction <= 0) ? -1 : 1;
					page = Mathf.Max(page, 0);
					page = Mathf.Min(page, PageCount - 1);
				}

				return page;
			}
		}

		public override UpdateState OnUpdate()
		{
			// Until this run ends, neither outcome of an earlier run holds.
			Finished = false;
			Cancelled = false;

			if (scrollRect.Dragging)
			{
				Cancelled = true;
			}
			else if (PageCount > 1)
			{
				// Inertia is cleared so the ScrollRect does not move the content while this method
				// eases it.
				scrollRect.velocity = Vector2.zero;
				var pagePosition = (Vector2)pageList[targetPage].localPosition;

				var contentRect = content.rect;
				var viewportRect = scrollRect.viewport.rect;

				// Adjust for height of viewport
				var viewportHeight = viewportRect.height;
				var viewportWidth = viewportRect.width;

				// The closeness threshold is one content-height unit squared, floored at 1e-6. A
				// content 500 tall gives 4e-6, while 2000 tall gives 2.5e-7, which is raised to
				// 1e-6.
				var normaliseScalar = 1 / contentRect.height;
				var normalisedPositionDifferenceEpsilon = normaliseScalar * normaliseScalar;
				normalisedPositionDifferenceEpsilon = Mathf.Max(normalisedPositionDifferenceEpsilon, PositionDifferenceEpsilon);

				// Subtracting the viewport leaves the scrollable range that normalizedPosition
				// spans. The page y is shifted by the viewport height before it is normalised into
				// that range.
				contentRect.width -= viewportWidth;
				contentRect.height -= viewportHeight;
				pagePosition.y -= viewportHeight;

				var targetNormalisedPosition = Rect.PointToNormalized(contentRect, pagePosition);
				// The same frame-rate independent easing is used as in RectTransformFollower: the
				// fraction of the gap left after one second equals smoothing.
				var smoothingRatio = 1f - Mathf.Pow(smoothing, Time.deltaTime);

				var currentNormalisedPosition = scrollRect.normalizedPosition;
				currentNormalisedPosition = Vector2.Lerp(currentNormalisedPosition, targetNormalisedPosition, smoothingRatio);

				if ((currentNormalisedPosition - targetNormalisedPosition).sqrMagnitude >= normalisedPositionDifferenceEpsilon)
				{
					scrollRect.normalizedPosition = currentNormalisedPosition;
					return UpdateState.Updating;
				}

				// Once inside the threshold, the position snaps exactly onto the target.
				scrollRect.normalizedPosition = targetNormalisedPosition;
				Finished = true;
			}

			// This is also reached while dragging, with Cancelled set, and with one page or none,
			// where neither flag is set.
			return UpdateState.Finished;
		}
	}
}
