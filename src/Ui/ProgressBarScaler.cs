/*
 * Sizes a UI rect from one parent edge so its length follows a progress value between a minimum
 * and a maximum fraction of the parent. Start caches the rect and its parent, then either
 * initialises at once or disables the component and goes through DimensionsChanged, which
 * initialises only when a parent exists. Initialise records the starting size and the anchor
 * insets that Update reads every frame.
 */
using System;
using UnityEngine;

namespace Lanvivia.Ui
{
	[ExecuteInEditMode]
	public class ProgressBarScaler : UnityBehaviour, ICustomUiComponent
	{
		[SerializeField]
		private RectTransform.Edge edge = default(RectTransform.Edge);

		[Range(0f, 1f)]
		public float progress = 0f;

		[SerializeField]
		private float minimumScale = 0f;

		[SerializeField]
		private float maximumScale = 1f;

		private float left;
		private float right;
		private float top;
		private float bottom;
		private float width;
		private float height;
		private RectTransform localTransform;
		private RectTransform parentTransform;

		public void Start()
		{
			localTransform = GetComponent<RectTransform>();
			parentTransform = localTransform.parent as RectTransform;

			// Without a parent the component stays disabled. A zero width or height is set to 1
			// before initialising, because Update divides by the stored width and height.
			if (parentTransform == null || localTransform.rect.width == 0 || localTransform.rect.height == 0)
			{
				enabled = false;
				if (localTransform.rect.width == 0)
				{
					localTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 1f);
				}
				if (localTransform.rect.height == 0)
				{
					localTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 1f);
				}
				DimensionsChanged();
			}
			else
			{
				Initialise();
			}
		}

		private void Initialise()
		{
			// Insets are taken once, as anchors times parent size: anchorMin.x 0.1 in a 400-wide
			// parent gives left 40. Update keeps using these values even if the parent resizes
			// later.
			var parentRectangle = parentTransform.rect;

			width = localTransform.rect.width;
			height = localTransform.rect.height;

			left = localTransform.anchorMin.x * parentRectangle.width;
			right = (1f - localTransform.anchorMax.x) * parentRectangle.width;

			top = (1f - localTransform.anchorMax.y) * parentRectangle.height;
			bottom = localTransform.anchorMin.y * parentRectangle.height;

			enabled = true;
		}

		private void DimensionsChanged()
		{
			if (parentTransform != null)
			{
				if (!enabled)
				{
					Initialise();
				}
			}
		}

		public void Update()
		{
			// The ratios cancel the stored size, so the length set is scale times the parent size.
			// For example, progress 0.25 between 0 and 1 in a 400-wide parent gives 0.25 × width ×
			// 400/width = 100 on the left or right edge.
			float horizontalRatio = parentTransform.rect.width / width;
			float verticalRatio = parentTransform.rect.height / height;

			var scale = Mathf.Lerp(minimumScale, maximumScale, progress);

			switch (edge)
			{
				case RectTransform.Edge.Left:
					{
						localTransform.SetInsetAndSizeFromParentEdge(edge, left, scale * width * horizontalRatio);
						break;
					}
				case RectTransform.Edge.Right:
					{
						localTransform.SetInsetAndSizeFromParentEdge(edge, right, scale * width * horizontalRatio);
						break;
					}
				case RectTransform.Edge.Top:
					{
						localTransform.SetInsetAndSizeFromParentEdge(edge, top, scale * height * verticalRatio);
						break;
					}
				case RectTransform.Edge.Bottom:
					{
						localTransform.SetInsetAndSizeFromParentEdge(edge, bottom, scale * height * verticalRatio);
						break;
					}
				default:
					{
						throw new InvalidOperationException("Unsupported edge mode");
					}
			}
		}
	}
}
