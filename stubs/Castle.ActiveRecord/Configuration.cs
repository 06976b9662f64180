// Stand-in for Castle.ActiveRecord (the library is not served): the configuration sources. The
// NHibernate properties are read from <activerecord><config><add key=".." value=".."/></config>.
using System.Collections.Generic;
using System.Xml;

namespace Castle.ActiveRecord.Framework
{
    /// <summary>Gives the NHibernate properties ActiveRecordStarter configures with.</summary>
    public interface IConfigurationSource
    {
        IDictionary<string, string> GetProperties();
    }
}

namespace Castle.ActiveRecord.Framework.Config
{
    using Castle.ActiveRecord.Framework;

    /// <summary>Reads the properties from an XML file with an activerecord/config section.</summary>
    public class XmlConfigurationSource : IConfigurationSource
    {
        private readonly Dictionary<string, string> properties = new Dictionary<string, string>();

        public XmlConfigurationSource(string xmlFileName)
        {
            var document = new XmlDocument();
            document.Load(xmlFileName);
            foreach (XmlElement add in document.SelectNodes("//activerecord/config/add"))
            {
                // ActiveRecord accepted the keys with and without the "hibernate." prefix.
                string key = add.GetAttribute("key");
                if (key.StartsWith("hibernate."))
                    key = key.Substring("hibernate.".Length);
                properties[key] = add.GetAttribute("value");
            }
        }

        public IDictionary<string, string> GetProperties()
        {
            return properties;
        }
    }
}
