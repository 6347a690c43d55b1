/*
 * Invisible element that only takes up space. It reports a fixed rectangle at the current position
 * and draws nothing. Its format has empty content, no style and an alignment fixed to the same
 * size, so a horizontal group clamping by alignment gives it exactly that width.
 */
using UnityEngine;

namespace Lanvivia.Gui
{
	public class GuiElementSpacing : BaseGuiElement
	{
		private readonly Vector2 spacing;
		
		/// <summary>
		/// One value spaces both axes equally.
		/// </summary>
		public GuiElementSpacing(float spacing)
			: base(new GuiFormat(GUIContent.none, null, GuiPadding.zero, GuiAlignment.FixedSize(spacing)))
		{
			this.spacing = new Vector2(spacing, spacing);
		}

		public GuiElementSpacing(float horizontalSpacing, float verticalSpacing)
			: base(new GuiFormat(GUIContent.none, null, GuiPadding.zero, GuiAlignment.FixedSize(horizontalSpacing, verticalSpacing)))
		{
			this.spacing = new Vector2(horizontalSpacing, verticalSpacing);
		}

		public GuiElementSpacing(Vector2 spacing)
			: base(new GuiFormat(GUIContent.none, null, GuiPadding.zero, GuiAlignment.FixedSize(spacing)))
		{
			this.spacing = spacing;
		}

		/// <summary>
		/// Overridden because the base measurement calls CalcSize on style, which is null for this
		/// element.
		/// </summary>
		public override Rect CalculateBounds(IGuiPositioning positioning)
		{
            Rect position = positioning.position;
            return new Rect(position.x, position.y, spacing.x, spacing.y);
        }

        protected override bool RenderElement(Rect position)
		{
            return false;   //looks like we don't need to render anything out, since this is just a pretty spacer
		}

		public static GuiElementSpacing Create(IGuiElementGroup group, float spacing)
		{
			var elementSpacing = new GuiElementSpacing(spacing);
			group.AddElement(elementSpacing);
			return elementSpacing;
		}


		public static GuiElementSpacing Create(IGuiElementGroup group, float horizontalSpacing, float verticalSpacing)
		{
			var elementSpacing = new GuiElementSpacing(horizontalSpacing, verticalSpacing);
			group.AddElement(elementSpacing);
			return elementSpacing;
		} 

		public static GuiElementSpacing Create(IGuiElementGroup group, Vector2 spacing)
        {
			var elementSpacing = new GuiElementSpacing(spacing);
			group.AddElement(elementSpacing);
			return elementSpacing;
		}

		/// <summary>
		/// Example: adds a spacer of 4 by 4 using the two constants below.
		/// </summary>
		public static GuiElementSpacing CreateDefault(IGuiElementGroup group)
		{
			return Create(group, defaultHorizontal, defaultVertical);
		}

		public const float defaultHorizontal = 4f;

		public const float defaultVertical = 4f;
	}
}
