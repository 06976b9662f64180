/*
 * Keeps the cleaner's settings in an XML file under the common application data folder, creating
 * it with defaults on first use. The static constructor opens that file as a mapped configuration
 * and copies the raw appSettings XML into a document. The Read methods query that document by key
 * and fall back to a caller-supplied default. SaveConfigSetting writes through the configuration
 * object and then reloads the document from disk so later reads see the new value. Every member is
 * static and shares these two fields, so the constructor's setup comes before any read or save.
 */
using System.Configuration;
using System.Security.Permissions;
using System.Xml;

namespace CodeksCleaner
{
    public class Util
    {
        /// <summary>
        /// Writable view of the settings file; all saves go through it.
        /// </summary>
        private static Configuration config;
        /// <summary>
        /// Read-side copy queried by GetNodeValue; its root is appSettings after the constructor
        /// but configuration after a save, and the descendant XPath matches either.
        /// </summary>
        private static XmlDocument xmlSettings;

        static Util()
        {
            string fileDir = System.IO.Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Fentevo", "Codeks");
            if (!System.IO.File.Exists(fileDir))
            {
                System.IO.Directory.CreateDirectory(fileDir);
            }
            string filename = System.IO.Path.Combine(fileDir, "CodeksCleanerSettings.xml");

            // On first run the file is written with defaults before it is opened, so a fresh
            // install has an appSettings section to read.
            if (!System.IO.File.Exists(filename))
            {
                InitCleanerConfig(filename);
            }
            ExeConfigurationFileMap map = new ExeConfigurationFileMap();
            map.ExeConfigFilename = filename;
            config = ConfigurationManager.OpenMappedExeConfiguration(map, ConfigurationUserLevel.None);

            var section = config.GetSection("appSettings") as AppSettingsSection;
            xmlSettings = new XmlDocument();
            // Only the section's raw XML is loaded, so lookups start from the appSettings element.
            xmlSettings.LoadXml(section.SectionInformation.GetRawXml());
        }

        /// <summary>
        /// Returns the value attribute of the first add element with that key, or an empty string
        /// when none matches, which the typed readers treat as missing.
        /// </summary>
        private static string GetNodeValue(string key)
        {
            var xmlNode = xmlSettings.SelectSingleNode("//appSettings/add[@key='" + key + "']");
            if (xmlNode != null)
                return xmlNode.Attributes["value"].Value;
            return string.Empty;
        }

        public static decimal ReadConfigDecimalSetting(string key, decimal defualtValue)
        {
            decimal parsedValue;
            var valueString = GetNodeValue(key);
            // For example "730" gives 730, while an absent key yields an empty string that fails
            // to parse and returns the default; parsing follows the current culture.
            if (Decimal.TryParse(valueString, out parsedValue))
            {
                return parsedValue;
            }
            return defualtValue;
        }

        public static bool ReadConfigBooleanSetting(string key, bool defualtValue)
        {
            var valueString = GetNodeValue(key);
            // Empty or whitespace text returns the default.
            if (string.IsNullOrWhiteSpace(valueString))
                return defualtValue;
            // Only the exact lowercase "true" counts as true: "True" or "1" return false, not the
            // default.
            return valueString == "true";
        }

        public static DateTime ReadConfigDateSetting(string key, DateTime defualtValue)
        {
            DateTime parsedValue;
            var valueString = GetNodeValue(key);
            // Missing or unparsable text returns the default, as in the decimal reader.
            if (DateTime.TryParse(valueString, out parsedValue))
            {
                return parsedValue;
            }
            return defualtValue;
        }
        
        public static void SaveConfigSetting(string key, string value)
        {
            // Adds the key if absent, otherwise overwrites its value, then saves the file.
            if (config.AppSettings.Settings[key] == null)
                config.AppSettings.Settings.Add(key, value);
            else
                config.AppSettings.Settings[key].Value = value;

            config.Save();
            // Refreshes the cached appSettings and the typed Settings before the document is
            // reloaded below.
            ConfigurationManager.RefreshSection("appSettings");
            Properties.Settings.Default.Reload();
            var settingsKey = Properties.Settings.Default.SettingsKey;
            var section = config.GetSection("appSettings") as AppSettingsSection;
            // the saved file: Mono keeps the section's raw XML as it was read
            xmlSettings.Load(config.FilePath);
        }

        /// <summary>
        /// Saves the configuration object as it stands; xmlSettings is not refreshed here, so reads
        /// keep the values loaded earlier.
        /// </summary>
        public static void SaveConfig()
        {
            // Full: Mono writes an empty configuration when nothing changed since the last save
            config.Save(ConfigurationSaveMode.Full);
        }

        /// <summary>
        /// Builds a configuration root holding appSettings with one add element per default key and
        /// saves it; the constructor then replaces xmlSettings with the section read back from this
        /// file.
        /// </summary>
        private static void InitCleanerConfig(string filename)
        {
            xmlSettings = new XmlDocument();
            XmlNode configuration = xmlSettings.CreateElement("configuration");

            XmlNode settings = xmlSettings.CreateElement("appSettings");

            InitializeKeyword(ref xmlSettings, ref settings, "codekscleaner_stop_service", "false");
            InitializeKeyword(ref xmlSettings, ref settings, "codekscleaner_clean_older_then", "730");
            InitializeKeyword(ref xmlSettings, ref settings, "codekscleaner_clean_logs", "false");
            InitializeKeyword(ref xmlSettings, ref settings, "codekscleaner_clean_oldevents_pictures", "false");
            InitializeKeyword(ref xmlSettings, ref settings, "codekscleaner_clean_oldevents_pictures_after", "730");
            InitializeKeyword(ref xmlSettings, ref settings, "codekscleaner_clean_oldevents", "false");
            InitializeKeyword(ref xmlSettings, ref settings, "codekscleaner_clean_oldevents_after", "2920");
            InitializeKeyword(ref xmlSettings, ref settings, "codekscleaner_clean_old_reports", "false");
            InitializeKeyword(ref xmlSettings, ref settings, "codekscleaner_clean_old_reports_after", "30");
            InitializeKeyword(ref xmlSettings, ref settings, "codekscleaner_clean_Frontdesk_visitors", "false");
            InitializeKeyword(ref xmlSettings, ref settings, "codekscleaner_clean_Frontdesk_visitors_after", "730");
            InitializeKeyword(ref xmlSettings, ref settings, "codekscleaner_anonimise_Frontdesk_visitors", "false");
            InitializeKeyword(ref xmlSettings, ref settings, "codekscleaner_anonimise_Frontdesk_visitors_after", "730");
            InitializeKeyword(ref xmlSettings, ref settings, "codekscleaner_clean_Lunch_data", "false");
            InitializeKeyword(ref xmlSettings, ref settings, "codekscleaner_clean_Lunch_data_after", "730");
            InitializeKeyword(ref xmlSettings, ref settings, "codekscleaner_anonymize_deleted_users", "false");
            InitializeKeyword(ref xmlSettings, ref settings, "codekscleaner_remove_deleted_users", "false");

            configuration.AppendChild(settings);

            xmlSettings.AppendChild(configuration);

            xmlSettings.Save(filename);
        }

        /// <summary>
        /// Appends to node an add element carrying key and value attributes, the attributes created
        /// in document.
        /// </summary>
        private static void InitializeKeyword(ref XmlDocument document, ref XmlNode node, string key, string value)
        {
            var element = xmlSettings.CreateElement("add");
            var keyatt = document.CreateAttribute("key");
            keyatt.Value = key;
            element.Attributes.Append(keyatt);
            keyatt = document.CreateAttribute("value");
            keyatt.Value = value;
            element.Attributes.Append(keyatt);
            node.AppendChild(element);
        }
    }
}
