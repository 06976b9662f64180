/*
 * Defines the data contracts for the administrator dashboard: item descriptors and license
 * information. Dates reach DataContract serialization as strings through paired properties, where
 * the DateTime one is ignored and a string wrapper carries its data member name. LicenseDataItem
 * also maps a separate set of properties to XML elements.
 */
using XmlIgnoreAttribute = System.Xml.Serialization.XmlIgnoreAttribute;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Fentevo.Domain;
using Fentevo.FentevoLib.Definitions;
using System.Xml.Serialization;
using Fentevo.FentevoLib.Utils;

namespace Fentevo.Application.Services.DataTypes
{
    [DataContract()]
    public partial class AdminDashboardItem
    {
        public AdminDashboardItem() { }
        /// <summary>
        /// Name is filled from type.DeclaredName(), so the item carries a display name alongside
        /// its enum value.
        /// </summary>
        public AdminDashboardItem(AdminDashboardItemType type)
        {
            this.Type = type;
            this.Name = type.DeclaredName();
        }

        [DataMember()]
        public AdminDashboardItemType Type { get; set; }
        [DataMember()]
        public string Name { get; set; }
    }

    [DataContract()]
    public partial class AdminDashboardLicenseData
    {
        [IgnoreDataMember]
        public DateTime ExpirationDate { get; set; }

        /// <summary>
        /// Serialized under the name ExpirationDate in the sortable form yyyy-MM-ddTHH:mm:ss with
        /// no offset; the setter uses DateTime.Parse, which follows the current culture and throws
        /// on null or unparseable text.
        /// </summary>
        [DataMember(Name = "ExpirationDate")]
        public string ExpirationDateJSON
        {
            get { return this.ExpirationDate.ToString("s"); }
            set { this.ExpirationDate = DateTime.Parse(value); }
        }
        [DataMember()]
        public bool UpgradeValid { get; set; }
        [DataMember()]
        public List<LicenseDataItem> LicenseItem { get; set; }

        public AdminDashboardLicenseData()
        {

        }
    }

    [DataContract()]
    public partial class LicenseDataItem
    {
        /// <summary>
        /// The data contract and XML shapes differ. These first four members are DataMember only
        /// and marked XmlIgnore, whereas ANum through ItemsLimit below carry XML element names but
        /// no DataMember, so the contract serializer skips them.
        /// </summary>
        [DataMember()]
        [XmlIgnore]
        public string Name { get; set; }
        [DataMember()]
        [XmlIgnore]
        public bool Activated { get; set; }
        [IgnoreDataMember]
        [XmlIgnore]
        public DateTime LicenseExpiration { get; set; }
        /// <summary>
        /// Works like ExpirationDateJSON: written as LicenseExpiration with format "s" and parsed
        /// back with DateTime.Parse.
        /// </summary>
        [DataMember(Name = "LicenseExpiration")]
        [XmlIgnore]
        public string LicenseExpirationJSON
        {
            get { return this.LicenseExpiration.ToString("s"); }
            set { this.LicenseExpiration = DateTime.Parse(value); }
        }

        [XmlElement("aNum")]
        public int ANum { get; set; }
        [XmlElement("appName")]
        public string AppName { get; set; }
        [XmlElement("appType")]
        public FentevoLicenseType AppType { get; set; }
        [XmlElement("url")]
        public string Url { get; set; }
        [XmlElement("itemsLimit")]
        public int ItemsLimit { get; set; }

        public LicenseDataItem()
        {

        }
    }
}
