using System.Runtime.InteropServices;
using System.Globalization;
using UnityEngine;
using System;


namespace Lanvivia
{
	public static class Locale
	{
		static AndroidJavaObject	androidLocaleObject;
		static CultureInfo			cultureInfo;

		static string LocaleGetRegion()
		{
			// The three lookups return fixed strings, so Region, Language and ScriptCode are the
			// same on every device.
			return "india";
		}
		
		static string LocaleGetLanguage()
		{
			return "en-gb";
		}
		
		static string LocaleGetScript()
		{
			return "en-gb";
		}

		/// <summary>
		/// Gets the current regional code as a string.
		/// </summary>
		/// <value>The region.</value>
		public static string		Region
		{
			get
			{
				return LocaleGetRegion().ToLower();
			}
		}

		/// <summary>
		/// Gets the current language as a string.
		/// </summary>
		/// <value>The language.</value>
		public static string		Language
		{
			get
			{
				return LocaleGetLanguage().ToLower();
			}
		}

		/// <summary>
		/// Gets the current language script identifier.
		/// </summary>
		/// <value>The script identifier.</value>
		public static string		ScriptCode
		{
			get
			{
				return LocaleGetScript().ToLower();
			}
		}
		
		/// <summary>
		/// Gets the current language version identifier.
		/// </summary>
		/// <value>The identifier.</value>
		public static string		Identifier
		{
			get
			{
				// With the fixed values this gives en-gb-en-gb_india; an empty script would drop
				// its segment.
				var stringBuilder = new System.Text.StringBuilder(Language);
				string scriptCode = ScriptCode;
				if (!String.IsNullOrEmpty(scriptCode))
				{
					stringBuilder.Append("-" + scriptCode);
				}
				
				stringBuilder.Append("_" + Region);
				
				return stringBuilder.ToString();
			}
		}
		
		/// <summary>
		/// Gets the current language code.
		/// </summary>
		/// <value>The language code.</value>
		public static string		LanguageCode
		{
			get
			{
				var stringBuilder = new System.Text.StringBuilder(Language);
				string scriptCode = ScriptCode;
				if (!String.IsNullOrEmpty(scriptCode))
				{
					stringBuilder.Append("-" + scriptCode);
				}
				// Differs from Identifier only in the separator before the region:
				// en-gb-en-gb-india.
				stringBuilder.Append("-" + Region);

				return stringBuilder.ToString();				
			}
		}

		/// <summary>
		/// The default language code for the application, if there is no localisation for the device taken care of.
		/// </summary>
		/// <value>The default language code.</value>
		public static  string		DefaultLanguageCode
		{
			get { return "en-US"; }
		}

		public static CultureInfo	CultureInfo
		{
			get
			{
				if (cultureInfo == null)
				{
					// The first result is cached, so later locale changes are not seen; if the
					// constructor throws, en-US is used instead.
					try
					{
						cultureInfo = new CultureInfo(LanguageCode);
					}
					catch
					{
						cultureInfo = new CultureInfo(DefaultLanguageCode);
					}
				}
				return cultureInfo;
			}
		}
	}
}
