using System.Collections.Generic;
using Fentevo.Domain;
using System.Xml.Serialization;
using Fentevo.FentevoLib;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Utils;
using System;
using Fentevo.Rest.Services.AddonModules.UsersLogin;
using Fentevo.Application.Services.DataTypes;

namespace Fentevo.Rest.Shared.Responses
{
    /// <summary>
    /// XmlSerializer takes the XML names from these attributes. Changing an element or attribute
    /// string changes the wire format.
    /// </summary>
    [XmlRoot("login_response")]
    public class LoginServiceResponse : ServiceResponseBase
    {
        /// <summary>
        /// User has a session already, Admin panel opens this session checking "User session reuse"
        /// </summary>
        public const int AdminReusingUserSession = 1;

        /// <summary>
        /// The service (DeviceType.Server)'s entire session shall be reused only and only if Id2 is IsUnknwonSession.
        /// </summary>
        public const int ReusingUnknownSession = 2;

        /// <summary>
        /// Failure codes are negative, while the two session-reuse codes above are positive.
        /// </summary>
        public const int LoginFailed = -1;

        public const int InsufficientRights = -2;

        public const int PlainPasswordLoginNotAllowed = -3;

        public const int LoginTokenExpired = -4;

        /// <summary>
        /// A new response starts as a success with a new session type.
        /// </summary>
        public LoginServiceResponse()
        {
            Status = (int)ServiceStatusCodes.Success;
            Message = "Success";
            SessionType = SessionTypes.NewSession;

            //read codeks version
            CodeksVersion = System.Reflection.Assembly.GetEntryAssembly().GetName().Version.ToString();
        }

        [XmlElement("sessionid")]
        public String SessionId { get; set; }

        [XmlElement("sessiontype")]
        public SessionTypes SessionType { get; set; }

        /// <summary>
        /// XmlElement on a list writes each item as a repeated setting element with no wrapper
        /// element.
        /// </summary>
        [XmlElement("setting")]
        public List<Setting> Settings { get; set; }



        [XmlElement("licenseok")]
        public bool LicenseOk { get; set; }

        [XmlElement("admin")]
        public Administrator Admin { get; set; }



        [XmlElement("defaultlanguage")]
        public string DefaultLanguage { get; set; }

        [XmlElement("serialdata")]
        public List<LicenseData> SerialData { get; set; }

        /// <summary>
        /// The list is serialised under the element name country, not under the property name.
        /// </summary>
        [XmlElement("country")]
        public List<string> LicenseData { get; set; }

        [XmlElement("UserDateTimeSettings")]
        public UserDateTimeSettings UserDateTimeSettings { get; set; }

        [XmlElement("usermenu")]
        public List<UserMenuItem> UserMenu { get; set; }

        /// <summary>
        /// The version is written as an attribute on the root login_response element.
        /// </summary>
        [XmlAttribute("version")]
        public String CodeksVersion { get; set; }

        /// <summary>
        /// for future use
        /// </summary>
        [XmlElement]
        public string ServerArg1 { get; set; }

        /// <summary>
        /// for future use
        /// </summary>
        [XmlElement]
        public string ServerArg2 { get; set; }

        /// <summary>
        /// Number of notifications in action center for this user
        /// </summary>
        [XmlElement]
        public int WaitingNotificationsCount { get; set; }

        /// <summary>
        /// Holds DateTime.MinValue when it is never set, because the type does not allow null.
        /// </summary>
        [XmlElement]
        public DateTime UpdatesExpiryDate { get; set; }

        /// <summary>
        /// XmlArray wraps all items in a single ActivatedLicences element, unlike the flat lists
        /// above.
        /// </summary>
        [XmlArray]
        public List<LicenseDataItem> ActivatedLicences { get; set; }
    }
}
