/*
 * Loads keyword translations from an XML file into a static per-language table and answers lookups
 * from it. The static constructor fills the list of supported language codes, picks the file
 * location and calls Init. Init builds one dictionary per supported code and fills it from each
 * keyword element's children, matched by their id attribute. Every Translate overload ends in the
 * three-argument form, which falls back to an English default or the keyword itself and
 * URL-decodes what it returns. Init can be called again to load another file.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.IO;
using System.Reflection;
using System.Configuration;
using System.Web;
using Fentevo.FentevoLib.Utils;

namespace Fentevo.FentevoLib.Translations
{
    public class TranslationManager
    {
        /// <summary>
        /// Holds no members of its own; named by callers that alias it.
        /// </summary>
        public static class CommonTranslations
        {
        }

        private static XmlDocument TranslationsXML;
        /// <summary>
        /// Outer key is a language code and inner key a keyword; each inner value is the translated
        /// text.
        /// </summary>
        private static Dictionary<string,Dictionary<string, string>> Translations;
        public static string defaultLanguage;

        /// <summary>
        /// Code and display-name pairs in the order added; Init creates a table only for these
        /// codes, so file entries with any other id are dropped.
        /// </summary>
        public static List<KeyValuePair<string, string>> supportedLanguages;

        static TranslationManager()
        {
            defaultLanguage = "en";

            supportedLanguages = new List<KeyValuePair<string, string>>();
            KeyValuePair<string, string> item = new KeyValuePair<string, string>("en", "English");
            supportedLanguages.Add(item);

            item = new KeyValuePair<string, string>("sl", "Slovenščina");
            supportedLanguages.Add(item);

            item = new KeyValuePair<string, string>("hr", "Hrvatski");
            supportedLanguages.Add(item);

            item = new KeyValuePair<string, string>("hu", "Magyar");
            supportedLanguages.Add(item);

            item = new KeyValuePair<string, string>("fi", "Suomen kieli");
            supportedLanguages.Add(item);

            item = new KeyValuePair<string, string>("mk", "Makedonski jezik");
            supportedLanguages.Add(item);

            item = new KeyValuePair<string, string>("de", "Deutsch");
            supportedLanguages.Add(item);

            item = new KeyValuePair<string, string>("no", "Norsk");
            supportedLanguages.Add(item);

            item = new KeyValuePair<string, string>("nl", "Dutch");
            supportedLanguages.Add(item);

            item = new KeyValuePair<string, string>("sr", "Srpski latinica");
            supportedLanguages.Add(item);

            item = new KeyValuePair<string, string>("ru", "Russkiy yazyk");
            supportedLanguages.Add(item);

            item = new KeyValuePair<string, string>("da", "Dansk");
            supportedLanguages.Add(item);

            item = new KeyValuePair<string, string>("bs", "Bosanski");
            supportedLanguages.Add(item);

            item = new KeyValuePair<string, string>("bg", "Balgarski ezik");
            supportedLanguages.Add(item);

            item = new KeyValuePair<string, string>("it", "Italiano");
            supportedLanguages.Add(item);

            item = new KeyValuePair<string, string>("sq", "Shqip");
            supportedLanguages.Add(item);

            item = new KeyValuePair<string, string>("pl", "Język polski");
            supportedLanguages.Add(item);

            item = new KeyValuePair<string, string>("sk", "Slovenčina");
            supportedLanguages.Add(item);

            item = new KeyValuePair<string, string>("fr", "Français");
            supportedLanguages.Add(item);

            Assembly currentAssembly = Assembly.GetExecutingAssembly();
            string path = Path.GetDirectoryName(currentAssembly.Location);
            // The file is looked for first in the folder named by the WebRoot app setting, or in a
            // WebRoot folder beside the assembly when that setting is empty.
            string db_root = ConfigurationManager.AppSettings["WebRoot"];
            if (string.IsNullOrEmpty(db_root))
            {
                db_root = JDirectory.SafePathCombine(path, new string[] { "WebRoot" });
            }
            var translationsPath = JDirectory.SafePathCombine(db_root, new string[] { "jantartranslations.xml" });

            if (!System.IO.File.Exists(translationsPath))
            {
                //back to old location
                translationsPath = JDirectory.SafePathCombine(path, new string[] { "jantartranslations.xml" });
            }
            // Init throws FileNotFoundException when neither location holds the file; thrown from
            // the static constructor, this makes the first use of the class fail.
            Init(translationsPath);
        }

        /// <summary>
        /// Loads the translations from the given file, replacing those loaded before.
        /// </summary>
        public static void Init(string translationsPath)
        {
            TranslationsXML = new XmlDocument();
            if (System.IO.File.Exists(translationsPath))
            {
                XmlTextReader textReader = new XmlTextReader(translationsPath);
                // With no resolver, the reader does not fetch external resources, such as DTDs or
                // entities, that the file refers to.
                textReader.XmlResolver = null;
                textReader.Read();
                TranslationsXML.Load(textReader);
                // The table is replaced only once the file exists, so a missing file leaves
                // earlier translations in place.
                Translations = new Dictionary<string, Dictionary<string, string>>();
                
                // Every supported code gets an empty dictionary, so lookups for those codes always
                // find the outer key.
                foreach(KeyValuePair<string,string> lang in supportedLanguages)
                    Translations.Add(lang.Key, new Dictionary<string, string>());

                // A keyword element with name="Save" holding a child with id="de" and text
                // Speichern yields Translations["de"]["Save"] = "Speichern".
                XmlNodeList nodes = TranslationsXML.SelectNodes("/localization/translations/keyword");
                foreach (XmlNode node in nodes)
                {
                    // Keyword elements without a name attribute, or with a blank name, are
                    // skipped.
                    if (node.Attributes == null || node.Attributes["name"] == null)
                    {
                        continue;
                    }
                    string keyword = node.Attributes["name"].Value;
                    if (string.IsNullOrWhiteSpace(keyword))
                    {
                        continue;
                    }

                    foreach (XmlNode child in node.ChildNodes)
                    {
                        // Children with blank text are skipped; this also covers whitespace text
                        // nodes between elements.
                        if(!string.IsNullOrWhiteSpace(child.InnerText))
                        {
                            // Handle possible 'cdatasection-elements' attribute (not actual xml standard attribute)
                            if (child.Attributes == null || child.Attributes["id"] == null)
                            {
                                continue;
                            }
                            if (Translations.ContainsKey(child.Attributes["id"].Value))
                            {
                                // Dictionary.Add throws ArgumentException when the same keyword
                                // appears twice for one language, which stops Init partway.
                                Translations[child.Attributes["id"].Value].Add(keyword, child.InnerText);
                            }
                        }
                    }
                }
            }
            else
            {
                throw new FileNotFoundException("Can't init translation manager, translations file not found.", translationsPath);
            }
        }

        public static string Translate(TranslationKeyword tk, string toLanguage)
        {
            // Only the keyword and englishText are used; the TranslationKeyword's own translations
            // are not consulted.
            return Translate(tk.keyword, tk.englishText, toLanguage);
        }

        public static string Translate(string keyword, string language)
        {
            // The keyword serves as its own English default, so an unknown keyword comes back
            // unchanged.
            return Translate(keyword, keyword, language);
        }

        /// <summary>
        /// Translate string to a language from keyword
        /// </summary>
        /// <param name="keyword">keyword in translation file</param>
        /// <param name="englishDefault">in case keyword is not recognized show this value. No value, show keyword</param>
        /// <param name="toLanguage">2letter language Key</param>
        /// <returns></returns>
        public static string Translate(string keyword, string englishDefault, string toLanguage)
        {
            string ret = string.Empty;
            if(string.IsNullOrEmpty(toLanguage))
            {
                // An empty language code falls back to defaultLanguage, which the static
                // constructor sets to "en".
                toLanguage = defaultLanguage;
            }
            // Any exception here, such as ContainsKey throwing on a null keyword, is swallowed and
            // leaves ret empty, so an empty string is returned.
            try
            {
                // Lookup order: the requested language, then englishDefault if it is not empty,
                // then the English table, then the keyword itself; Translate("Save", "", "xx")
                // with "xx" unsupported returns Translations["en"]["Save"] if present, otherwise
                // "Save".
                if(Translations.ContainsKey(toLanguage) && Translations[toLanguage].ContainsKey(keyword))
                {
                    ret = Translations[toLanguage][keyword];
                }
                else
                {
                    if(string.IsNullOrEmpty(englishDefault))
                    {
                        if (Translations["en"].ContainsKey(keyword)) ret = Translations["en"][keyword]; else ret = keyword;
                    }
                    else
                        ret = englishDefault;
                }
            }
            catch(Exception)
            {
            }
            // Decoding applies to the fallback values as well, so "%20" and "+" in any returned
            // text both become spaces.
            ret = HttpUtility.UrlDecode(ret);
            return ret;
        }
    }
}
