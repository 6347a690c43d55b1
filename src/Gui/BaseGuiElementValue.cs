/*
 * Base for GUI elements that hold one value. Subclasses assign value during rendering, and the
 * setter raises onValueChanged and sets valueHasChanged only when Equals says the value differs.
 */
using UnityEngine;

namespace Lanvivia.Gui
{
	public abstract class BaseGuiElementValue<TValue> : BaseGuiElement
	{
		private TValue internalValue;

		public event System.Action<TValue> onValueChanged;

		protected BaseGuiElementValue(GuiFormat format, TValue initialValue)
			: base(format)
		{
			internalValue = initialValue;
		}

		protected BaseGuiElementValue(GuiFormat format, TValue initialValue, System.Action<TValue> onValueChanged)
			: base(format)
		{
			internalValue = initialValue;
			this.onValueChanged += onValueChanged;
		}

		protected bool valueHasChanged
		{
			get;
			set;
		}

		public TValue value
		{
			get { return internalValue; }
			protected set
			{
				if (!Equals(internalValue, value))
				{
					if (onValueChanged != null)
					{
						// Handlers run before the field is updated, so reading value inside
						// onValueChanged still gives the old value.
						onValueChanged(value);
					}

					internalValue = value;
					valueHasChanged = true;
				}
			}
		}
	}
}
