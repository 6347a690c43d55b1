/*
 * UI Text whose font size is recomputed on each layout input pass as targetFontSize times a factor
 * from a reference rect's width or height over targetSize.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Lanvivia.Ui
{
	public class ScaledText : Text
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
		public int targetFontSize = 0;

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
			base.CalculateLayoutInputHorizontal();

			// The cast truncates, so target 30 at a factor of 0.75 gives 22, not 23. The font size
			// is set after the base pass has run.
			fontSize = (int)(targetFontSize * Scale);
		}

		public override void CalculateLayoutInputVertical()
		{
			base.CalculateLayoutInputVertical();

			fontSize = (int)(targetFontSize * Scale);
		}
	}
}
