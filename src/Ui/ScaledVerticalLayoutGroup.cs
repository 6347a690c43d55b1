/*
 * Vertical layout group whose spacing is recomputed from unscaledSpacing times a factor from a
 * reference rect's width or height over targetSize.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Lanvivia.Ui
{
	public class ScaledVerticalLayoutGroup : VerticalLayoutGroup
	{
		public enum Mode
		{
			Unscaled,
			Width,
			Height
		}

		public RectTransform referenceTransform;
		public Mode mode = Mode.Unscaled;
		public float targetSize = 0f;

		public float unscaledSpacing = 0f;

		private float Scale
		{
			get
			{
				if (referenceTransform != null)
				{
					switch (mode)
					{
						case Mode.Width:
							{
								return referenceTransform.rect.width / targetSize;
							}
						case Mode.Height:
							{
								return referenceTransform.rect.height / targetSize;
							}
					}
				}
				return 1f;
			}
		}

		public override void CalculateLayoutInputHorizontal()
		{
			// Spacing is set in the horizontal pass, which the layout system runs before the
			// vertical pass that lays out this column.
			spacing = unscaledSpacing * Scale;

			base.CalculateLayoutInputHorizontal();
		}
	}
}
