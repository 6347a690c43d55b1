using UnityEngine;

namespace Lanvivia.Gui
{
	/// <summary>
	/// Space kept around an element, at its top left and its bottom right corners.
	/// </summary>
	public class GuiPadding
	{
		public static readonly GuiPadding zero = new GuiPadding(0f, 0f, 0f, 0f);

		public readonly Vector2 topLeft;
		public readonly Vector2 bottomRight;

		public GuiPadding(float left, float top, float right, float bottom)
		{
			topLeft = new Vector2(left, top);
			bottomRight = new Vector2(right, bottom);
		}

		public Vector2 CalculatePaddedSize(Vector2 size)
		{
			return size + topLeft + bottomRight;
		}
	}
}
