/*
 * Checkbox element holding a bool. It reports input only on frames where the click actually
 * flipped the value.
 */
using System;
using UnityEngine;

namespace Lanvivia.Gui
{
	public class GuiElementToggle : BaseGuiElementValue<bool>
	{
		public GuiElementToggle(GuiFormat format, bool initialValue, Action<bool> onValueChanged = null)
			: base(format, initialValue, onValueChanged)
		{
		}

		protected override GUIStyle defaultStyle
		{
			get { return GUI.skin.toggle; }
		}

		protected override bool RenderElement(Rect position)
		{
			// Cleared first so the return reflects this frame only. The setter sets it true and
			// raises onValueChanged only when GUI.Toggle returns a different value.
			valueHasChanged = false;
			value = GUI.Toggle(position, value, label, style);

			return valueHasChanged;
		}

		public static GuiElementToggle Create(IGuiElementGroup group, GuiFormat format, bool initialValue, Action<bool> onValueChanged = null)
		{
			var toggle = new GuiElementToggle(format, initialValue, onValueChanged);
			group.AddElement(toggle);
			return toggle;
		}
	}
}
