using UnityEngine;

namespace Lanvivia.Gui
{
	/// <summary>
	/// A GUI element built in code: it measures itself at a positioning, then renders at a rect.
	/// </summary>
	public interface IGuiElement
	{
		GuiAlignment alignment { get; }

		Rect CalculateBounds(IGuiPositioning positioning);

		/// <summary>
		/// Returns whether the element took input, such as a changed value.
		/// </summary>
		bool Render(Rect position);
	}

	public interface IGuiElementGroup
	{
		void AddElement(IGuiElement element);
	}

	/// <summary>
	/// Where the next element goes: the position's origin is that element's corner and its size
	/// the space still free.
	/// </summary>
	public interface IGuiPositioning
	{
		Rect position { get; }

		void Move(Vector2 offset);

		void MoveHorizontal(float offset);

		void MoveVertical(float offset);
	}
}
