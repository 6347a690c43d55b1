/*
 * Holds a title, hooks for registering debug objects and handling input, and attributes that carry
 * option, range and edit-field settings for debug entries. The registration and standard-input
 * hooks are compiled only into development builds, and IsHandlingInput reports false for every
 * pointer.
 */
using UnityEngine;
using System;
using System.Diagnostics;

namespace Lanvivia
{
	/// <summary>
	/// Debug manager.
	/// </summary>
	public class DebugManager : Manager, IInputHandlerManager
	{
		public string Title
		{
			get;
			set;
		}

		/// <summary>
		/// With Conditional, calls to this method, including evaluation of their arguments, are
		/// removed from callers compiled without DEVELOPMENT_BUILD.
		/// </summary>
		[Conditional("DEVELOPMENT_BUILD")]
		public void RegisterObject(object debugObject, string debugObjectName = "")
		{
		}

		[Conditional("DEVELOPMENT_BUILD")]
		public void UnregisterObject(object debugObject)
		{
		}

		public bool IsHandlingInput(int pointerId)
		{
			return false;
		}

		[Conditional("DEVELOPMENT_BUILD")]
		public void HandleStandardInput()
		{
		}
		
		#region Attributes

		/// <summary>
		/// Handles customising the option.
		/// </summary>
		public sealed class OptionAttribute : Attribute
		{
			/// <summary>
			/// Flags defaults to None and ToggleName to an empty string; all three values are fixed
			/// after construction because the setters are private.
			/// </summary>
			public OptionAttribute(string optionName, OptionFlag optionFlags = OptionFlag.None, string optionToggleName = "")
			{
				Name = optionName;
				Flags = optionFlags;
				ToggleName = optionToggleName;
			}
			
			public string Name
			{
				get;
				private set;
			}
			
			public OptionFlag Flags
			{
				get;
				private set;
			}
			
			public string ToggleName
			{
				get;
				private set;
			}
		}
		
		/// <summary>
		/// Handles customising the range.
		/// </summary>
		public sealed class RangeAttribute : Attribute
		{
			public RangeAttribute(float rangeMinimum, float rangeMaximum)
			{
				Minimum = rangeMinimum;
				Maximum = rangeMaximum;
			}
			
			public float Minimum
			{
				get;
				private set;
			}
			
			public float Maximum
			{
				get;
				private set;
			}
		}
		
		/// <summary>
		/// Handles customising the editor field.
		/// </summary>
		public sealed class EditFieldAttribute : Attribute
		{
			public EditFieldAttribute(string fieldTitle, int fieldMaximumCharacters)
			{
				Title = fieldTitle;
				MaximumCharacters = fieldMaximumCharacters;
			}
			
			public string Title
			{
				get;
				private set;
			}
			
			public int MaximumCharacters
			{
				get;
				private set;
			}
		}

		/// <summary>
		/// Each value is a distinct power of two, so they combine with bitwise or; for example
		/// HideValue | CloseWhenPressed is 5.
		/// </summary>
		[Flags]
		public enum OptionFlag : int
		{
			None					= 0,
			HideValue				= 1,
			UseSubOption			= 2,
			CloseWhenPressed		= 4,
		}
		#endregion Attributes
	}
}
