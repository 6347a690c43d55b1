using UnityEngine;

namespace Lanvivia.Gui
{
	/// <summary>
	/// Moving the origin shrinks the free space by the same amount.
	/// </summary>
	public class GuiPositioning : IGuiPositioning
	{
		private Vector2 origin;
		private Vector2 size;

		public GuiPositioning(Vector2 origin, Vector2 size)
		{
			this.origin = origin;
			this.size = size;
		}

		public Rect position
		{
			get { return new Rect(origin, size); }
		}

		public void Move(Vector2 offset)
		{
			origin += offset;
			size -= offset;
		}

		public void MoveHorizontal(float offset)
		{
			Move(new Vector2(offset, 0f));
		}

		public void MoveVertical(float offset)
		{
			Move(new Vector2(0f, offset));
		}
	}
}
