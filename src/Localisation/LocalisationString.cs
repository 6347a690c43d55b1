/*
 * Serialisable localisation key that looks up its text and caches the result. Only the key is
 * serialised; the cached text is rebuilt on demand by the converter. That converter must come from
 * a constructor or from Initialise before Value can translate. Changing the key through Key or
 * Copy clears the cache.
 */
using System;
using UnityEngine;

namespace Lanvivia.Localisation
{
	[Serializable]
	public class LocalisationString
	{
		[SerializeField]
		string localisationKey;

		[NonSerialized]
		string localisationValue;

		ILocalisationConverter converter;

		public string Key
		{
			get
			{
				return localisationKey;
			}
			set
			{
				localisationKey = value;
				// Mark the localisation value as dirty so it gets re-queried.
				localisationValue = null;
			}
		}

		public string Value
		{
			get
			{
				if (localisationValue != null)
				{
					return localisationValue;
				}

				if (converter != null)
				{
					localisationValue = converter.ConvertLocalisationText(localisationKey);
					return localisationValue;
				}

				// Without a converter nothing is cached, and the key is returned marked with an
				// asterisk. Example: key title gives *title.
				return "*" + localisationKey;
			}
		}

		public LocalisationString(string initialKey)
		{
			localisationKey = initialKey;
		}

		public LocalisationString(ILocalisationConverter localisationConverter, string initialKey)
		{
			converter = localisationConverter;
			localisationKey = initialKey;
		}

		/// <summary>
		/// Setting a converter leaves any cached text in place, so text from an earlier converter
		/// stays until the key changes.
		/// </summary>
		public void Initialise(ILocalisationConverter localisationConverter)
		{
			converter = localisationConverter;
		}

		public void Initialise(LocalisationString other)
		{
			converter = other.converter;
		}

		public void Copy(LocalisationString other)
		{
			Key = other.localisationKey;
		}

		/// <summary>
		/// Two strings with the same key are equal, whatever their converters.
		/// </summary>
		public override bool Equals(object obj)
		{
			var other = obj as LocalisationString;
			return other != null && other.localisationKey == localisationKey;
		}

		public override int GetHashCode()
		{
			return localisationKey == null ? 0 : localisationKey.GetHashCode();
		}

		public static implicit operator LocalisationString(string localisationKey)
		{
			return new LocalisationString(localisationKey);
		}

		/// <summary>
		/// A null LocalisationString throws NullReferenceException here.
		/// </summary>
		public static implicit operator string(LocalisationString localisationString)
		{
			return localisationString.Value;
		}
	}
}
