/*
 * Inspector attribute holding a property name, a value to compare it with, and whether the
 * condition is inverted.
 */
using UnityEngine;

namespace Lanvivia
{
	public class DisabledInInspectorAttribute : PropertyAttribute
	{
		public readonly string property;
		public readonly object value;
		public readonly bool inverted;
		/// <summary>
		/// The bool is boxed into value; inverted stays false.
		/// </summary>
		public DisabledInInspectorAttribute( string disablingProperty, bool disablingValue)
		{
			property = disablingProperty;
			value = disablingValue;
			inverted = false;
		}

		public DisabledInInspectorAttribute(string disablingProperty, object disablingValue, bool conditionInverted)
		{
			property = disablingProperty;
			value = disablingValue;
			inverted = conditionInverted;
		}
	}
}
