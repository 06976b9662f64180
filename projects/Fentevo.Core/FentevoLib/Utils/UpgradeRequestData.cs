/*
 * Holds an upgrade request for XML serialization: Action as a root attribute, and the contact
 * fields, system GUID and license items as elements. The XmlIgnore properties for serials, prices,
 * discount and dates stay in memory only and are lost in an XML round trip.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Fentevo.FentevoLib.Utils
{
    [XmlRoot]
    public class UpgradeRequestData
    {
        [XmlAttribute] public UpgradeRequestActions Action { get; set; }

        [XmlElement] public string ContactEmail { get; set; }
        [XmlElement] public string CompanyName { get; set; }
        [XmlElement] public string Country { get; set; }
        [XmlElement] public int CountryIndex { get; set; }
        [XmlElement] public string SystemGUID { get; set; }

        [XmlIgnore] public bool hasCoreLicense { get; set; }
        [XmlIgnore] public string CoreSerial { get; set; }
        [XmlIgnore] public int LicenseVersion { get; set; }
        [XmlIgnore] public bool hasUpdatesLicense { get; set; }
        [XmlIgnore] public string UpdatesSerial { get; set; }
        [XmlIgnore] public bool hasLunchLicense { get; set; }
        [XmlIgnore] public string LunchSerial { get; set; }

        [XmlIgnore] public decimal Price { get; set; }
        [XmlIgnore] public decimal Discount { get; set; }
        [XmlIgnore] public decimal TotalPrice { get; set; }
        [XmlIgnore] public DateTime? RequestedExpiryDate { get; set; }
        [XmlIgnore] public DateTime ExpiryDate { get; set; }
        [XmlIgnore] public string RequestedComment { get; set; }

        /// <summary>
        /// Because of XmlElement on a list, each item is written as its own Licenses element
        /// directly under the root, with no wrapping element.
        /// </summary>
        [XmlElement] public List<UpgradeRequestLicenseItem> Licenses { get; set; }

        /// <summary>
        /// Starting with an empty list keeps Licenses non-null for callers that add items before
        /// serializing.
        /// </summary>
        public UpgradeRequestData()
        {
            Licenses = new List<UpgradeRequestLicenseItem>();
        }
    }
}
