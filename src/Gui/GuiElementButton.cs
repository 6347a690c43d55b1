/*
 * Button element that raises onPressed when the engine's immediate-mode button reports a click. It
 * uses the skin's button style when its format has none.
 */
using System;
using UnityEngine;

namespace Lanvivia.Gui
{
	public class GuiElementButton : BaseGuiElement
	{
		public GuiElementButton(GuiFormat format, Action onPressed)
			: base(format)
		{
			this.onPressed += onPressed;
		}

		public event Action onPressed;

		protected override GUIStyle defaultStyle
		{
			get { return GUI.skin.button; }
		}

		protected override bool RenderElement(Rect position)
		{
			bool isPressed = GUI.Button(position, label, style);

			if (isPressed && onPressed != null)
			{
				onPressed();
			}

			return false; //we don't want to block the mouse from clicking on the rest of the GUI
		}


		/// <summary>
		/// Creates the button and appends it in one step, so its place in the group's layout
		/// follows call order.
		/// </summary>
		public static GuiElementButton Create(IGuiElementGroup group, GuiFormat format, Action onPressed)
		{
			var button = new GuiElementButton(format, onPressed);
			group.AddElement(button);
			return button;
		}
	}
}
