using System;
using Fentevo.DomainMapper;
using System.Xml.Serialization;

namespace Fentevo.Domain
{
    /// <summary>
    /// Company entity stored in the Companies table; each property below is both an XML attribute
    /// and a mapped column, so renaming an attribute name changes the XML format.
    /// </summary>
    [XmlRoot("Company")]
    [DBTable(Table = "Companies")]
    public class Company : FentevoObject
    {
        /// <summary>
        /// Name of the firm.
        /// </summary>
        [XmlAttribute("name")]
        [Property]
        public String Name
        {
            get;
            set;
        }

        /// <summary>
        /// Short code of firm in a easy rememberable form. Should be unique for every firm. Can be used for referencing the company.
        /// </summary>
        [XmlAttribute("code")]
        [Property]
        public String Code
        {
            get;
            set;
        }

        /// <summary>
        /// Street and housenumber
        /// </summary>
        [XmlAttribute("address1")]
        [Property]
        public String Address1
        {
            get;
            set;
        }

        /// <summary>
        /// If needed, place for mooore address
        /// </summary>
        [XmlAttribute("address2")]
        [Property]
        public String Address3
        {
            get;
            set;
        }

        /// <summary>
        /// City name for address
        /// </summary>
        [XmlAttribute("city")]
        [Property]
        public String City
        {
            get;
            set;
        }

        /// <summary>
        /// Postcode/Zip code required for deliveries or mail.
        /// </summary>
        [XmlAttribute("postcode")]
        [Property]
        public String PostCode
        {
            get;
            set;
        }

        /// <summary>
        /// Country name for address
        /// </summary>
        [XmlAttribute("country")]
        [Property]
        public String Country
        {
            get;
            set;
        }

        /// <summary>
        /// VAT number
        /// </summary>
        [XmlAttribute("vatnumber")]
        [Property]
        public String VatNumber
        {
            get;
            set;
        }

        /// <summary>
        /// registration number
        /// </summary>
        [XmlAttribute("registrationnumber")]
        [Property]
        public String RegistrationNumber
        {
            // Like the other fields, this is a plain string with no format check; any value,
            // including null, is stored as given.
            get;
            set;
        }
    }
}
