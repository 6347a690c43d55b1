/*
 * Stacks children top to bottom. Each child gets its measured height and at least the
 * positioning's full width, and the shared positioning then moves down by that height.
 */
using System;
using UnityEngine;

namespace Lanvivia.Gui
{
	public class GuiElementVerticalGroup : BaseGuiElementGroup
	{
		private const float indentSpacing = 10f;

		public GuiElementVerticalGroup(Action onElementsChanged = null)
			: base(onElementsChanged)
		{
		}

		public GuiElementVerticalGroup(GuiFormat format, Action onElementsChanged = null)
			: base(format, onElementsChanged)
		{
		}

		protected override Rect UpdatePositioning(IGuiPositioning positioning, IGuiElement element)
		{
			Rect    position		= positioning.position;
			Rect    bounds			= element.CalculateBounds(positioning);
			// Alignment is not consulted here. Example: in a column 200 wide, a child measuring
			// 80x20 gets 200x20 and the positioning moves by 20.
			float   width			= Mathf.Max(position.width, bounds.width);
			float   height			= bounds.height;
			Rect	childPosition   = new Rect(position.x, position.y, width, height);
			
			positioning.MoveVertical(height);

			return childPosition;
		}

		public static GuiElementVerticalGroup Create(IGuiElementGroup group)
		{
            var instance = new GuiElementVerticalGroup();
			group.AddElement(instance);
			return instance;
		}

		public static GuiElementVerticalGroup Create(IGuiElementGroup group, GuiFormat format)
		{
            var instance = new GuiElementVerticalGroup(format);
			group.AddElement(instance);
			return instance;
		}
	}
}
