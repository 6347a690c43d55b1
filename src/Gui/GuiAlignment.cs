/*
 * Clamps an element's width and height between a minimum and a maximum. A bound of zero or less on
 * an axis means no limit on that axis. Every factory sets min and max equal, so a positive size
 * fixes that axis exactly and zero leaves it free.
 */
using UnityEngine;

namespace Lanvivia.Gui
{
    public class GuiAlignment
    {
        private readonly Vector2 minSize;
        private readonly Vector2 maxSize;

        protected GuiAlignment(Vector2 minSize, Vector2 maxSize)
        {
			this.minSize = minSize;
            this.maxSize = maxSize;
        }

        /// <summary>
        /// Example: min 0 and max 120 leave a width of 80 as 80 and cut 200 to 120. With
        /// FixedWidth(100), any width becomes 100.
        /// </summary>
        public float CalculateWidth(float width)
        {
            if (minSize.x > 0f) { width = Mathf.Max(minSize.x, width); }
            // Max is applied after min, so when max is below min the result is max.
            if (maxSize.x > 0f) { width = Mathf.Min(width    , maxSize.x); }

            return width;
        }

        public float CalculateHeight(float height)
        {
            if (minSize.y > 0f) { height = Mathf.Max(minSize.y, height); }
            if (maxSize.y > 0f) { height = Mathf.Min(height    , maxSize.y); }

            return height;
        }
        
		public static GuiAlignment FixedWidth(float width)
		{
            var size = new Vector2(width, 0f);
            return new GuiAlignment(size, size);
		}

		/// <summary>
		/// Width bounds are zero here, so CalculateWidth returns any width unchanged.
		/// </summary>
		public static GuiAlignment FixedHeight(float height)
		{
            var size = new Vector2(0f, height);
            return new GuiAlignment(size, size);
		}

		public static GuiAlignment FixedSize(float size)
		{
            var fixedSize = new Vector2(size, size);
            return new GuiAlignment(fixedSize, fixedSize);
        }

		public static GuiAlignment FixedSize(float horizontalSize, float verticalSize)
		{
            var fixedSize = new Vector2(horizontalSize, verticalSize);
            return new GuiAlignment(fixedSize, fixedSize);
        }

        public static GuiAlignment FixedSize(Vector2 size)
        {
            return new GuiAlignment(size, size);
        }
	}
}
