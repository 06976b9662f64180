using Fentevo.Rest.Shared.Responses;
using System.Xml.Serialization;
using System.Reflection;
using Fentevo.FentevoLib;
using Fentevo.FentevoLib.Definitions;
using Fentevo.Domain;
using System.Collections.Generic;
using Fentevo.Application.Services.DataTypes;
using System;

namespace Fentevo.Rest.Services.AddonModules.UsersLogin
{
    /// <summary>
    /// Reply for login, logout and session data. Status codes below are negative; success uses the
    /// common success code.
    /// </summary>
    [XmlRoot("jam_user_login_response")]
    public class AddonUsersLoginServiceResponse : ServiceResponseBase,IServiceResponse
    {
        /// <summary>
        /// Logindata not valid (meaning user did something against server policy, i.e. not calling login every 2 minutes)
        /// </summary>
        public const int LoginTimeout = -1;
        /// <summary>
        /// The username or password was wrong
        /// </summary>
        public const int InvalidUsernameOrPassword = -2;
        /// <summary>
        /// Mandatory encryption login is set and client is trying to login without the extra information
        /// </summary>
        public const int PlainPasswordLoginNotAllowed = -3;
        /// <summary>
        /// The login token has expired.
        /// </summary>
        public const int LoginTokenExpired = -4;

        /// <summary>
        /// Defaults to success with an undefined session type; only FillUserLoginResponse sets a
        /// real session.
        /// </summary>
        public AddonUsersLoginServiceResponse()
        {
            Status = CommonResponseStatusCodes.OperationSuccessful;
            Message = "Success";
            SessionType = SessionTypes.Undefined;

            CurrentTime = DateTime.Now;
            // Version of the entry assembly, sent as the version attribute; GetEntryAssembly can
            // be null when hosted without a managed entry point.
            CodeksVersion = Assembly.GetEntryAssembly().GetName().Version.ToString();
        }

        [XmlElement("sessionid")]
        public string SessionId { get; set; }

        [XmlElement("sessiontype")]
        public SessionTypes SessionType { get; set; }

        [XmlElement("setting")]
        public List<Setting> Settings { get; set; }

        [XmlElement("defaultlanguage")]
        public string DefaultLanguage { get; set; }


        [XmlElement("usermenu")]
        public List<UserMenuItem> UserMenu { get; set; }

        [XmlElement("licensenumber")]
        public int LicenseNumber { get; set; }

        [XmlElement("UserDateTimeSettings")]
        public UserDateTimeSettings UserDateTimeSettings { get; set; }

        [XmlElement("user")]
        public User User { get; set; }

        /// <summary>
        /// Written as an attribute on the root element, not as a child element.
        /// </summary>
        [XmlAttribute("version")]
        public string CodeksVersion { get; set; }

        [XmlElement("haveVirtualCard")]
        public bool haveVirtualCard { get; set; }

        [XmlElement]
        public bool WEBRegistrationPlaceRequired { get; set; }

        /// <summary>
        /// Set in the constructor and again when filling session data, so it reflects server local
        /// time at reply time.
        /// </summary>
        [XmlElement]
        public DateTime CurrentTime { get; set; }

        [XmlElement]
        public int WaitingNotificationsCount { get; set; }

        /// <summary>
        /// Written as a wrapping element around each item, unlike the flat setting lists.
        /// </summary>
        [XmlArray]
        public List<LicenseDataItem> ActivatedLicences { get; set; }
    }
}
