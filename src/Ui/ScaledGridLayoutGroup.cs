/*
 * Grid layout whose cell size and spacing are kept unscaled and multiplied, before each layout
 * input pass, by a factor taken from the width or height of a reference rect relative to
 * targetSize.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Lanvivia.Ui
{
	public class ScaledGridLayoutGroup : GridLayoutGroup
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

		public Vector2 unscaledCellSize = new Vector2(100, 100);
		public Vector2 unscaledSpacing = new Vector2(0f, 0f);

		/// <summary>
		/// A reference width of 540 with targetSize 1080 in Width mode gives 0.5, so a 100 by 100
		/// cell becomes 50 by 50. With Unscaled mode or no reference the factor is 1.
		/// </summary>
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
			cellSize = unscaledCellSize * Scale;
			spacing = unscaledSpacing * Scale;

			base.CalculateLayoutInputHorizontal();
		}

		public override void CalculateLayoutInputVertical()
		{
			cellSize = unscaledCellSize * Scale;
			spacing = unscaledSpacing * Scale;

			base.CalculateLayoutInputVertical();
		}
	}
}
