using UnityEngine;

namespace Lanvivia.Gui
{
	/// <summary>
	/// Draws static text and never reports input.
	/// </summary>
	public class GuiElementLabel : BaseGuiElement
	{
		public GuiElementLabel(GuiFormat format)
			: base(format)
		{
		}

		protected override GUIStyle defaultStyle
		{
			get { return GUI.skin.label; }
		}

		protected override bool RenderElement(Rect position)
		{
			// Uses GUI.skin.label unless the format supplies a style.
			GUI.Label(position, label, style);
			
			return false; //we don't want to block the mouse from clicking on the rest of the GUI
		}

		public static GuiElementLabel Create(IGuiElementGroup group, GuiFormat format)
		{
			var label = new GuiElementLabel(format);
			group.AddElement(label);
			return label;
		}
	}
}
