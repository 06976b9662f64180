/*
 * Holds process-wide database settings in static fields: the database type, a quote character and
 * the command timeout. The config path defaults to Database.config located through JDirectory when
 * the type initializes, and SetDatabaseConfigFileName can replace it. GetConfiguredDatabase reads
 * that XML file and, besides returning the type, updates DatabaseType, IQC and CommandTimeout as a
 * side effect. Until it runs, those fields keep their declared defaults.
 */
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Utils;
using System;
using System.Xml;

namespace Fentevo.Domain
{
    public class DomainConfig
    {
        public static SupportedDatabases DatabaseType = SupportedDatabases.MSSqlServer05;
        /// <summary>
        /// Set to a backtick when the MySQL dialect is read; otherwise stays a double quote.
        /// </summary>
        public static char IQC = '"';
        public static int CommandTimeout = 30;
        
        private static String databaseConfigFileName = "";

        static DomainConfig()
        {
            DomainConfig.databaseConfigFileName = JDirectory.GetExecutingAssemblyLocation(new String[] { "Database.config" });
        }

        public static String GetDatabaseConfigFileName()
        {
            return DomainConfig.databaseConfigFileName;
        }
        
        public static void SetDatabaseConfigFileName(String fileName)
        {
            DomainConfig.databaseConfigFileName = fileName;
        }
        
        public static SupportedDatabases GetConfiguredDatabase()
        {
            String file = DomainConfig.GetDatabaseConfigFileName();
            // A null or empty path skips reading entirely, returns MSSqlServer05 and leaves every
            // static field unchanged.
            if (file != null && file != String.Empty)
            {
                XmlTextReader reader = new XmlTextReader(file);
                // DTDs are ignored and no resolver is set, so no external resources are fetched
                // while loading.
                reader.DtdProcessing = DtdProcessing.Ignore;
                reader.XmlResolver = null;
                reader.Read();

                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.Load(reader);
                reader.Close();

                // The dialect entry is required: without the add element or its value attribute,
                // the lines below dereference null and throw.
                XmlNode node = doc.SelectSingleNode("//activerecord//config//add[@key='dialect']");
                XmlNamedNodeMap map = node.Attributes;
                XmlAttribute attribute = (XmlAttribute)map.GetNamedItem("value");
                String type = attribute.Value;
                // For example "NHibernate.Dialect.MySQL" becomes "MySQL", which the
                // case-insensitive parse maps to the MySQL member.
                type = type.Replace("NHibernate.Dialect.", "");

                SupportedDatabases db = SupportedDatabases.MSSqlServer05;
                if (!Enum.TryParse<SupportedDatabases>(type, true, out db))
                {
                    // Not supported database, the default value is kept
                }

                if (db == SupportedDatabases.MySQL)
                {
                    IQC = '`';
                }
                DatabaseType = db;

                // Extract command timeout from config
                node = doc.SelectSingleNode("//activerecord//config//add[@key='command_timeout']");
                // The timeout entry is optional: a missing node, missing value or non-integer text
                // leaves CommandTimeout as it was, 30 unless changed earlier.
                if (node != null)
                {
                    map = node.Attributes;
                    if (map != null)
                    {
                        attribute = (XmlAttribute)map.GetNamedItem("value");
                        int timeout;
                        if (attribute != null && int.TryParse(attribute.Value, out timeout))
                        {
                            CommandTimeout = timeout;
                        }
                    }
                }

                return db;
            }

            return SupportedDatabases.MSSqlServer05;
        }
    }
}
