/*
 * Layout element that reports its minimum and preferred sizes multiplied by a factor from a
 * reference rect's width or height over targetSize. Flexible sizes pass through unchanged.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Lanvivia.Ui
{
	[AddComponentMenu("Layout/Scaled Layout Element", 140)]
	public class ScaledLayoutElement : LayoutElement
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

		public override float preferredWidth
		{
			// Setters store the raw value and getters scale it: storing 200 with a factor of 1.5
			// reads back as 300, and writing that 300 back would read 450.
			get { return base.preferredWidth * Scale; }
			set { base.preferredWidth = value; }
		}

		public override float preferredHeight
		{
			get { return base.preferredHeight * Scale; }
			set { base.preferredHeight = value; }
		}

		public override float minWidth
		{
			get { return base.minWidth * Scale; }
			set { base.minWidth = value; }
		}

		public override float minHeight
		{
			get { return base.minHeight * Scale; }
			set { base.minHeight = value; }
		}
	}
}
