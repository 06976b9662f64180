/*
 * Holds one keyword's translations keyed by language code, with its English text as the fallback.
 * AddTranslation stores or overwrites one entry, and Translate looks an entry up, using "en" when
 * no language is given.
 */
using Fentevo.FentevoLib.Definitions;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Security.Cryptography;
using Fentevo.FentevoLib.Utils;
using System.Web;
using Fentevo.FentevoLib.Logger;

namespace Fentevo.FentevoLib.Translations
{
    public class TranslationKeyword
    {
        private static string defaultLanguage = "en";
        private Dictionary<string, string> Translations = new Dictionary<string, string>();

        public string keyword;
        public string englishText;
        public string description;

        public TranslationKeyword()
        {

        }

        public void AddTranslation(string toLang , string translation)
        {
            // The indexer overwrites an existing entry for the same language instead of throwing.
            Translations[toLang] = translation;
        }

        public string Translate(string toLang)
        {
            if(String.IsNullOrEmpty(toLang))
            {
                toLang = defaultLanguage;
            }

            string res = string.Empty;
            if (Translations.ContainsKey(toLang))
            {
                res = Translations[toLang];
            }

            // A missing entry and a stored empty translation both end up here, so both return
            // englishText.
            if (res == string.Empty)
            {
                res = englishText;
            }

            return res;
        }
    }
}
