/*
 * Extends Unity's ScrollRect with events and an interactability switch. Drag state goes true in
 * OnBeginDrag and false in OnEndDrag, OnDisable, or when interaction is turned off. Its setter
 * raises draggingChanged only on a real change. OnDrag measures how far normalizedPosition lies
 * outside 0..1 and reports it as held, and OnEndDrag reports the last such value as released.
 * LateUpdate reports changes in the base class's content bounds.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Lanvivia.Ui
{
	public class ScrollRect : UnityEngine.UI.ScrollRect
	{
		public event Action startedScrolling;
		public event Action<Vector3> contentSizeChanged;
		public event Action<bool> draggingChanged;
		public event Action<Vector2, Vector2, bool> draggingOverLimit;

		private bool draggingValue = false;
		private bool interactionDisabled = false;
		private Vector2? draggedOverLimit = null;

		// Stores the last known size of the contents.
		private Vector3 currentContentSize;

		public Vector2 ScaledVelocity
		{
			get
			{
				var dimensions = viewport.rect.size;
				// Velocity is expressed in viewport sizes per second, so 600 px/s across a
				// 300-wide viewport reads as 2.
				var scale = new Vector2(1f / dimensions.x, 1f / dimensions.y);

				return Vector2.Scale(velocity, scale);
			}
		}

		public bool Dragging
		{
			get { return draggingValue; }
			private set
			{
				// Repeated sets to the same value are silent, so the several paths that clear
				// dragging raise the event at most once.
				if (value != draggingValue)
				{
					draggingValue = value;

					if (draggingChanged != null)
					{
						draggingChanged(draggingValue);
					}
				}
			}
		}

		public Rect GetContentRectangle(RectTransform content)
		{
			// Content corners go through world space into viewport local space, so the result can
			// be compared directly with viewport.rect.
			var rect = content.rect;

			var bottomLeftWorldPosition = content.TransformPoint(rect.xMin, rect.yMin, 0f);
			var topRightWorldPosition = content.TransformPoint(rect.xMax, rect.yMax, 0f);

			var bottomLeftViewportPosition = viewport.InverseTransformPoint(bottomLeftWorldPosition);
			var topRightViewportPosition = viewport.InverseTransformPoint(topRightWorldPosition);

			return new Rect(bottomLeftViewportPosition, topRightViewportPosition - bottomLeftViewportPosition);
		}

		protected override void OnDisable()
		{
			base.OnDisable();

			// If the scroll view is disabled (e.g.: By an animation), we need to
			// cancel any and all dragging.
			Dragging = false;
		}

		protected override void OnEnable()
		{
			base.OnEnable();

			// Reinitialise the normalized position so if objects were already added it doesn't scroll from origin
			normalizedPosition = normalizedPosition;
		}

		public bool Interactable
		{
			get { return !interactionDisabled; }
			set
			{
				interactionDisabled = !value;
				if (interactionDisabled)
				{
					// Handle the case where interactions have been disabled part-way through a scroll view engagement.
					Dragging = false;
				}
			}
		}

		protected override void LateUpdate()
		{
			base.LateUpdate();

			// The bounds are read after base.LateUpdate has refreshed them. currentContentSize
			// starts at zero, so the first non-zero bounds raise the event.
			var changedSize = m_ContentBounds.size;
			if (!changedSize.Equals(currentContentSize))
			{
				if (contentSizeChanged != null)
				{
					contentSizeChanged(changedSize);
				}
				currentContentSize = changedSize;
			}
		}

		public override void OnBeginDrag(PointerEventData eventData)
		{
			if (Interactable)
			{
				base.OnBeginDrag(eventData);

				if (startedScrolling != null)
				{
					startedScrolling();
				}

				// startedScrolling fires for any button, but the drag state is only set for the
				// left button on an active component.
				if ((eventData.button == PointerEventData.InputButton.Left) && IsActive())
				{
					Dragging = true;
				}
			}
		}

		public override void OnDrag(PointerEventData eventData)
		{
			if (Interactable)
			{
				// The overshoot is the part of normalizedPosition below 0 or above 1 on each axis.
				// For example, (0, 1.2) gives (0, 0.2), (-0.1, 0.5) gives (-0.1, 0), and an
				// in-range position gives zero, which clears the stored value.
				var normalisedPositionLimitMin = Vector2.Min(Vector2.zero, normalizedPosition);
				var normalisedPositionLimitMax = Vector2.Max(Vector2.zero, normalizedPosition - Vector2.one);

				var normalisedPositionLimit = normalisedPositionLimitMin + normalisedPositionLimitMax;

				if (normalisedPositionLimit.sqrMagnitude > Mathf.Epsilon)
				{
					if (draggingOverLimit != null)
					{
						draggingOverLimit(normalisedPositionLimit, velocity, true);
					}

					draggedOverLimit = normalisedPositionLimit;
				}
				else
				{
					draggedOverLimit = null;
				}

				// The overshoot is measured before the base moves the content, so it reflects the
				// position left by the previous drag event.
				base.OnDrag(eventData);
			}
		}

		public override void OnEndDrag(PointerEventData eventData)
		{
			if (Interactable)
			{
				base.OnEndDrag(eventData);

				if (PointerEventData.InputButton.Left.Equals(eventData.button))
				{
					// The last overshoot recorded while dragging is reported once more with held
					// false, then cleared.
					if (draggedOverLimit != null)
					{
						if (draggingOverLimit != null)
						{
							draggingOverLimit((Vector2)draggedOverLimit, velocity, false);
						}
						draggedOverLimit = null;
					}

					Dragging = false;
				}
			}
		}
	}
}
