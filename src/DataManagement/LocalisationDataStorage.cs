/*
 * Serves translations from localisation nodes. The nodes are indexed by key into per-language
 * maps. Translate starts from the selected language and moves to shorter codes, then to the
 * default language, until one has an entry.
 */
using System;
using Lanvivia.Collections.Generic;
using UnityEngine;

namespace Lanvivia.DataManagement
{
    public class LocalisationDataStorage : DataStorage
    {
        /// <summary>
        /// Lower-cased once. String comparisons against it are case-sensitive.
        /// </summary>
        public static readonly string DefaultLanguage = Locale.DefaultLanguageCode.ToLower();

        [ReadOnlyInInspector(false)]
        [SerializeField]
        protected string assetHash;

        private Dictionary<string, Dictionary<string, string>> cachedMap;

        /// <summary>
        /// Starts from Locale.Language. SetLanguage replaces it without clearing cachedMap, which
        /// is fine because the map holds every language.
        /// </summary>
        private string language = Locale.Language;

        public override Type AssetType
        {
            get
            {
                return typeof(LocalisationDataStorageAsset);
            }
        }

        public Dictionary<string, Dictionary<string, string>> Map
        {
            get
            {
                // Built once from all localisation nodes; nodes added to the asset afterwards are
                // not picked up.
                if (cachedMap == null)
                {
                    var map = new Dictionary<string, Dictionary<string, string>>();
                    var localisationList = GetDataStorage<LocalisationDataStorageNode>();
                    foreach (var localisation in localisationList)
                    {
                        map.Add(localisation.key, localisation.Map);
                    }
                    cachedMap = map;
                }

                return cachedMap;
            }
        }

        public void SetLanguage(string languageCode)
        {
            language = languageCode;
        }

        /// <summary>
        /// Removes the last hyphen-separated part, so "pt-br-x" becomes "pt-br" and then "pt". A
        /// code without a hyphen falls back to DefaultLanguage. Passing DefaultLanguage itself
        /// throws, so callers must stop before reaching it.
        /// </summary>
        public static bool TryGetFallbackLanguageCode(string languageCode, out string fallbackLanguageCode)
        {
            if (languageCode == DefaultLanguage)
            {
                throw new InvalidOperationException("Trying to get the fallback language for the default language");
            }

            if (languageCode.Contains("-"))
            {
                fallbackLanguageCode = languageCode.Substring(0, languageCode.LastIndexOf("-"));
                return true;
            }

            if (languageCode != DefaultLanguage)
            {
                fallbackLanguageCode = DefaultLanguage;
                return true;
            }

            fallbackLanguageCode = languageCode;
            return false;
        }

        public string Translate(string key)
        {
            if (string.IsNullOrEmpty(language))
            {
                throw new InvalidOperationException("The language has not been set");
            }

            Dictionary<string, string> localisationMap;
            // A null key, or one absent from the map, is returned unchanged, so untranslated keys
            // display as themselves.
            if (key != null && Map.TryGetValue(key, out localisationMap))
            {
                var currentLanguage = language;
                string translation;
                // Walks the fallback chain until a language has an entry for this key. If the
                // default language is reached without a match, the key is reported missing.
                while (!localisationMap.TryGetValue(currentLanguage, out translation))
                {
                    // The DefaultLanguage test comes first so that TryGetFallbackLanguageCode is
                    // never called with it. Example: language "fr-ca" with only "fr" present
                    // misses "fr-ca", falls back to "fr", and returns that entry.
                    if (currentLanguage == DefaultLanguage || !TryGetFallbackLanguageCode(currentLanguage, out currentLanguage))
                    {
                        // Reports the originally selected language, not the last one tried.
                        return "Missing: " + language + ": " + key;
                    }
                }

                return translation;
            }

            return key;
        }
    }
}
