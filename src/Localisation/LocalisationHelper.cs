/*
 * Builds lookup keys by putting the fixed prefix before the lower-cased key, optionally with a
 * sheet name and an underscore, and resolves a key through a converter. The sheet name keeps its
 * case. Example: sheet Menu and key Play give loc_Menu_play.
 */
using UnityEngine;


namespace Lanvivia.Localisation
{
	public static class LocalisationHelper
	{
		public const string Prefix = "loc_";

		public static string FormatLocalisationKey(string unformattedKey)
		{
			return Prefix + unformattedKey.ToLower();
		}

		public static string FormatLocalisationKey(string sheet, string unformattedKey)
		{
			return Prefix + sheet + "_" + unformattedKey.ToLower();
		}

		public static string LocaliseKey(ILocalisationConverter converter, string unformattedKey)
		{
			return converter.ConvertLocalisationText(FormatLocalisationKey(unformattedKey.ToLower()));
		}
	}
}
