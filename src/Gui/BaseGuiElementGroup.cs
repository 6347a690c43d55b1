/*
 * Base for GUI containers, laid out in two passes. CalculateBounds has the subclass's
 * UpdatePositioning place each child, and caches each child's rectangle and the group total.
 * RenderElement then draws the optional box and each child at its cached rectangle.
 * CalculateBounds must run before rendering and again after elements are added or reset, since the
 * cache is indexed by element position. onElementsChanged fires when any child reports that it
 * took input.
 */
using System;
using Lanvivia.Collections.Generic;
using UnityEngine;

namespace Lanvivia.Gui
{
	public abstract class BaseGuiElementGroup : BaseGuiElement, IGuiElementGroup
	{
		protected readonly List<IGuiElement> elements;

		protected Rect[]    elementBounds;
		protected Rect      bounds;

		protected abstract Rect UpdatePositioning(IGuiPositioning positioning, IGuiElement element);

		protected BaseGuiElementGroup(GuiFormat format, Action onElementsChanged = null)
			: base(format)
		{
			elements = new List<IGuiElement>();
			this.onElementsChanged += onElementsChanged;
		}

		protected BaseGuiElementGroup(Action onElementsChanged = null)
			: this(GuiFormat.blank, onElementsChanged)
		{
		}

		public event Action onElementsChanged;

		protected int numElements
		{
			get { return elements.Count; }
		}

		public void Reset()
		{
			elements.Clear();
		}

		public void AddElement(IGuiElement element)
		{
			elements.Add(element);
		}

		public override Rect CalculateBounds(IGuiPositioning positioning)
		{
			Vector2 topLeftPadding		= padding.topLeft;
			Vector2 bottomRightPadding	= padding.bottomRight;
			Rect    positionRect		= positioning.position;

			//positioning is relative to self
			IGuiPositioning relativePositioning	= new GuiPositioning(positionRect.position, positionRect.size - bottomRightPadding);

			relativePositioning.Move(topLeftPadding);

			elementBounds				= new Rect[numElements];
			// Bounds start as a rectangle the size of the top-left padding at the group's origin,
			// and each Union grows it to cover every child. Example: origin (0,0), top-left
			// padding (2,2) and one child at (2,2) sized 50x20 give (0,0,52,22). A bottom-right
			// padding of (2,2) then makes it 54x24.
			bounds						= new Rect(positionRect.position, topLeftPadding);

			for (int elIndex = 0; elIndex < numElements; ++elIndex)
			{
				IGuiElement element         = elements[elIndex];
				Rect        childBounds     = UpdatePositioning(relativePositioning, element);

				//expand our bounds by the children
				bounds = bounds.Union(childBounds);

				elementBounds[elIndex] = childBounds;
			}

			bounds.size += bottomRightPadding;
			
			return bounds;
		}

		protected override bool RenderElement(Rect position)
		{
			// An empty group draws nothing, not even its box, and reports no input.
			if (numElements <= 0)
			{
				return false;
			}

			bool anyElementTookInput = false;

			if ((numElements > 0) && (style != null))
			{
				GUI.Box(bounds, label, style);
			}

			for (int elIndex = 0; elIndex < numElements; ++elIndex)
			{
				IGuiElement		element			= elements[elIndex];
				Rect			childPosition	= elementBounds[elIndex];
				bool            elementTookInput = element.Render(childPosition);

				// Every child renders even after one has taken input, because the render call
				// happens before the OR.
				anyElementTookInput = anyElementTookInput || elementTookInput;
			}
			
			if (anyElementTookInput)
			{
				if (onElementsChanged != null)
				{
					// Fires at most once per render however many children took input. The group
					// then reports input to its own parent too.
					onElementsChanged();	
				}
				
				return true;
			}
			else
			{
				return false;
			}
		}

		
	}
}
