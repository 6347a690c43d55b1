using System;
using UnityEngine;

namespace Lanvivia.Gui
{
	/// <summary>
	/// The base class for any form of GUI element.
	/// 
	/// GUI elements are designed to be lightweight. They are created in an IMGUI-styled CodeDraw structure, allowing the developer
	/// to build-up the GUI from minimal code, hands-free, as opposed to building these GUIs in the editor.
	/// </summary>
	public abstract class BaseGuiElement : IGuiElement, IDisposable
	{
		private readonly GuiFormat format;

		protected abstract bool RenderElement(Rect position);

		protected BaseGuiElement(GuiFormat format)
		{
			enabled = true;

			this.format = format;
        }

		protected GUIContent label
		{
			get { return format.content; }
		}

		protected virtual GUIStyle defaultStyle
		{
			get { return null; }
		}

		protected GUIStyle style
		{
			get
			{
				// A style given in the format overrides the element's default.
				if (format.hasStyle) { return format.style; }
				else                 { return defaultStyle; }
			}
		}

		public bool enabled
		{
			get;
			set;
		}

		public GuiPadding padding
		{
			get { return format.padding; }
		}

		public GuiAlignment alignment
		{
			get { return format.alignment; }
		}
		
		public virtual void Dispose()
		{
		}

		/// <summary>
		/// Measures through style.CalcSize. An element whose format has no style and whose class
		/// has no defaultStyle must therefore override this method.
		/// </summary>
		public virtual Rect CalculateBounds(IGuiPositioning positioning)
		{
			Vector2 labelSize       = style.CalcSize(label);
			Vector2 paddedSize      = padding.CalculatePaddedSize(labelSize);
			Rect    positionRect    = positioning.position;
			
			return new Rect(positionRect.x, positionRect.y, paddedSize.x, paddedSize.y);
		}

		public bool Render(Rect position)
		{
			//we don't want to do any GUI when not enabled (such as disabling buttons
			bool previouslyEnabled = GUI.enabled;
			// Sets GUI.enabled from this element's own flag, not combined with the outer value, so
			// an enabled child of a disabled group renders enabled. The old value is restored
			// afterwards so later GUI is unaffected.
			GUI.enabled = enabled;

			bool elementTookInput = RenderElement(position);

			GUI.enabled = previouslyEnabled;

			return elementTookInput;
		}
	}
}
