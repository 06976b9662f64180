/*
 * Describes a license, its upgrade status and a challenge code, each serialized as an XML
 * attribute of one element. The parameterless constructor lets XmlSerializer create instances, and
 * the other constructor leaves ChallengeCode null.
 */
using System.Xml.Serialization;
using System.Xml;
using Fentevo.FentevoLib.Logger;

namespace Fentevo.FentevoLib.Utils
{
    [XmlRoot]
    public class UpgradeRequestLicenseItem
    {
        public UpgradeRequestLicenseItem()
        {

        }

        public UpgradeRequestLicenseItem(string license, UpgradeRequestLicenseStatuses status)
        {
            License = license;
            Status = status;
        }

        [XmlAttribute]
        public string License { get; set; }

        [XmlAttribute]
        public UpgradeRequestLicenseStatuses Status { get; set; }
        
        [XmlAttribute]
        public string ChallengeCode { get; set; }
    }
}
