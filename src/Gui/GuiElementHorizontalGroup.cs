/*
 * Lays children out left to right. Each child keeps its measured height and gets a width clamped
 * by its alignment, or at least the positioning's current width if it has none. The shared
 * positioning then moves right by that width.
 */
using System;
using UnityEngine;

namespace Lanvivia.Gui
{
	public class GuiElementHorizontalGroup : BaseGuiElementGroup
	{
		public GuiElementHorizontalGroup(Action onElementsChanged = null)
			: base (onElementsChanged)
		{
		}

		public GuiElementHorizontalGroup(GuiFormat format, Action onElementsChanged = null)
			: base(format, onElementsChanged)
		{
		}

		public static GuiElementHorizontalGroup Create(IGuiElementGroup group)
		{
            var instance = new GuiElementHorizontalGroup();
			group.AddElement(instance);
			return instance;
		}

		public static GuiElementHorizontalGroup Create(IGuiElementGroup group, GuiFormat format)
		{
            var instance = new GuiElementHorizontalGroup(format);
			group.AddElement(instance);
			return instance;
		}

		protected override Rect UpdatePositioning(IGuiPositioning positioning, IGuiElement element)
		{
			Rect    position		= positioning.position;
			Rect    bounds			= element.CalculateBounds(positioning);
			float   desiredWidth	= bounds.width;

			//this makes the width as large as is needed
            var alignment			= element.alignment;
			// Example: in a row 300 wide, a child needing 80 with no alignment gets 300. With
			// FixedWidth(100) it gets 100. With an alignment whose width bounds are zero, it keeps
			// its own 80.
			float width				= alignment != null ? alignment.CalculateWidth(desiredWidth) : Mathf.Max(position.width, desiredWidth);
			float height			= bounds.height;
			Rect childPosition		= new Rect(position.x, position.y, width, height);
			
			// Moving the shared positioning here is what makes the next child's UpdatePositioning
			// call start after this one.
			positioning.MoveHorizontal(width);
			
			return childPosition;
		}
	}
}
