using Fentevo.FentevoLib.Definitions;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Fentevo.Application.Services.DataTypes
{
    /// <summary>
    /// Only members marked DataMember take part in data-contract serialization.
    /// </summary>
    public partial class AdminDashboardItem
    {
    }

    /// <summary>
    /// ExpirationDate carries no DataMember, so it is not sent with this data contract.
    /// </summary>
    public partial class AdminDashboardLicenseData
    {
    }


    /// <summary>
    /// License data that is based on ANum, items are summed and license are added to items.
    /// </summary>
    public partial class LicenseDataItem
    {

    }

    /// <summary>
    /// Every field is serialized under a fixed element name, so renaming one breaks existing XML.
    /// </summary>
    [XmlRoot]
    public class LicenseDataObject
    {
        #region Public properties

        /// <summary>
        ///     License VISIBLE codede as string using base32 format.
        ///     All letters and digits are changed to unique 
        /// </summary>
        [XmlElement("serial")]
        public string Serial { get; set; }

        /// <summary>
        ///     Serial encrypted as string using license specific key
        /// </summary>
        [XmlElement("serialData")]
        public string SerialData { get; set; }

        /// <summary>
        ///     Application Number
        /// </summary>
        [XmlElement("aNum")]
        public int ApplicationNumber { get; set; }

        /// <summary>
        ///     Version of the licfile
        /// </summary>
        [XmlElement("aVersion")]
        public int ApplicationVersion { get; set; }

        /// <summary>
        ///     Application name.
        /// </summary>
        [XmlElement("appName")]
        public string ApplicationName { get; set; }

        /// <summary>
        ///     Type of application.
        /// </summary>
        [XmlElement("appType")]
        public FentevoLicenseType ApplicationType { get; set; }

        /// <summary>
        ///     License server url
        /// </summary>
        [XmlElement("url")]
        public string URL { get; set; }


        /// <summary>
        /// Defaults to DataBaseType.unlicensed in the constructor.
        /// </summary>
        [XmlElement("dbNum")]
        public DataBaseType DatabaseNumber { get; set; }

        /// <summary>
        ///     License number for activation or upgrade in Base32 format
        /// </summary>
        [XmlElement("lNum")]
        public int LicenseNumber { get; set; }

        /// <summary>
        ///     Validation days counted from activation date
        /// </summary>
        [XmlElement("validTo")]
        public int ValidTo { get; set; }

        /// <summary>
        /// System time calculated from ValidTo * DateTime
        /// </summary>
        [XmlElement("expirationDate")]
        public System.DateTime ExpirationDate { get; set; }

        /// <summary>
        /// Date of first activation
        /// </summary>
        [XmlElement("firstActivation")]
        public System.DateTime FirstActivation { get; set; }



        /// <summary>
        /// CheckItemsLimit compares against this value.
        /// </summary>
        [XmlElement("itemsLimit")]
        public int ItemsLimit { get; set; }

        /// <summary>
        /// Element name keeps its capital letters, unlike its neighbours.
        /// </summary>
        [XmlElement("CanActivate")]
        public bool CanActivate { get; set; }

        [XmlElement("isActivated")]
        public bool IsActivated { get; set; }

        /// <summary>
        ///     Activation date is different from license active hardware
        /// </summary>
        [XmlElement("activationDateDifferentHardware")]
        public bool ActivationDateDifferentHardware { get; set; }

        /// <summary>
        /// These three flags use the property names as element names.
        /// </summary>
        [XmlElement]
        public bool IsCore { get; set; }

        [XmlElement]
        public bool IsV10 { get; set; }

        [XmlElement]
        public bool IsValid { get; set; }

        #endregion Public properties

        /// <summary>
        /// -2 marks an unset application number and validity; FirstActivation uses
        /// DateTime.MinValue for never activated.
        /// </summary>
        public LicenseDataObject()
        {
            Serial = SerialData = "";
            // Assigns -2 to both ValidTo and ApplicationNumber; ValidTo is set to -2 again below.
            ApplicationNumber = ValidTo = -2;
            ApplicationName = string.Empty;
            DatabaseNumber = DataBaseType.unlicensed;
            ValidTo = -2;
            // Chained assignment sets all three flags to false.
            CanActivate = IsActivated = ActivationDateDifferentHardware = false;
            URL = string.Empty;
            FirstActivation = System.DateTime.MinValue;
        }


        /// <summary>
        /// Verify if Limit applied to free update services
        /// </summary>
        /// <param name="limit"></param>
        /// <returns></returns>
        public bool CheckItemsLimit(int limit)
        {
            // Core and plugin licenses need an exact match; every other type only needs a lower
            // bound.
            switch (ApplicationType)
            {
                case FentevoLicenseType.Core:
                case FentevoLicenseType.Plugin:
                    {
                        // Example: ItemsLimit 1024 checked against limit 1024 passes, and against
                        // 512 fails.
                        return ItemsLimit == limit;
                    }
                default:
                    {
                        // The requirement is capped at 1023: with limit 5000, an ItemsLimit of
                        // 1023 or more passes; with limit 100, 100 is enough.
                        return ItemsLimit >= System.Math.Min(limit, 1023);
                    }
            }
        }
    }
}
