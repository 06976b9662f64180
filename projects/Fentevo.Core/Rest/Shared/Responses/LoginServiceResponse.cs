/*
 * Describes the XML reply to a login call, rooted at a login_response element. The constructor
 * fills in a success status, an unknown session type and a version string. Everything else, such
 * as the session, user, settings, licence and menu data, is left for the code that builds the
 * reply. The integer constants are result codes for the login exchange: the two positive ones mean
 * a running session can be reused, and the negative ones mean the login was refused.
 */
using Fentevo.Application.Services.DataTypes;
using Fentevo.Domain;
using Fentevo.FentevoLib;
using Fentevo.FentevoLib.Definitions;
using Fentevo.Rest.Services.AddonModules.UsersLogin;
using System;
using System.Xml.Serialization;

namespace Fentevo.Rest.Shared.Responses
{
    [XmlRoot("login_response")]
    public class LoginServiceResponse : ServiceResponseBase
    {
        public LoginServiceResponse()
        {
            this.Status = ResponseStatuses.Success;
            this.Message = ResponseMessages.Success;
            this.SessionType = SessionTypes.UnknownSession;
            this.CodeksVersion = "1.0.0.0";
            var assembly = System.Reflection.Assembly.GetEntryAssembly();
            if (assembly != null)
            {
                this.CodeksVersion = assembly.GetName().Version.ToString();
            }
        }

        #region results from conversation with server

        /// <summary>
        /// Result code 1, the only positive code besides ReusingUnknownSession; all of the refusal
        /// codes below are negative.
        /// </summary>
        public const int AdminReusingUserSession = 1;

        /// <summary>
        /// If client provides session id (SessionId) and status of LoginResult is set to 2 it means that client can reuse that session because
        /// SessionId is running on server. SessionType can be used to find ot what type of session it is.
        /// </summary>
        public const int ReusingUnknownSession = 2;

        /// <summary>
        /// Username and/or password are wrong and login failed.
        /// </summary>
        public const int LoginFailed = -1;

        /// <summary>
        /// User does not have sufficient rights to login.
        /// </summary>
        public const int InsufficientRights = -2;

        /// <summary>
        /// Plain password can't be used for login
        /// </summary>
        public const int PlainPasswordLoginNotAllowed = -3;

        public const int LoginTokenExpired = -4;

        public const int InvalidAuthenticationCode = -5;
        #endregion

        //
        // RESPONSE
        //
        private DateTime updatesExpiryDate;

        /// <summary>
        /// Stays null unless set, and XmlSerializer writes no element for a null string, so the
        /// reply then has no authenticationrequestid element.
        /// </summary>
        private string authenticationRequestId = null;

        [XmlElement("authenticationrequestid")]
        public string AuthenticationRequestId
        {
            get { return authenticationRequestId; }
            set { authenticationRequestId = value; }
        }

        private string sessionId = null;
        [XmlElement("sessionid")]
        public string SessionId
        {
            get { return sessionId; }
            set { sessionId = value; }
        }

        private SessionTypes sessionType;
        [XmlElement("sessiontype")]
        public SessionTypes SessionType
        {
            get { return sessionType; }
            set { sessionType = value; }
        }

        /// <summary>
        /// Written as repeated setting elements directly under the root, with no wrapping element;
        /// a null list writes none.
        /// </summary>
        [XmlElement("setting")]
        public System.Collections.Generic.List<Setting> Settings { get; set; }

        [XmlElement("licenseok")]
        public bool LicenseOk { get; set; }

        [XmlElement("admin")]
        public Administrator Admin { get; set; }

        [XmlElement("userid")]
        public int UserId { get; set; }

        [XmlElement]
        public string ServerArg1 { get; set; }

        [XmlElement]
        public string ServerArg2 { get; set; }

        [XmlElement]
        public int WaitingNotificationsCount { get; set; }

        private UserDateTimeSettings userDateTimeSettings;

        [XmlElement("UserDateTimeSettings")]
        public UserDateTimeSettings UserDateTimeSettings
        {
            get { return userDateTimeSettings; }
            set
            {
                userDateTimeSettings = value;
            }
        }

        private string defaultLanguage;
        [XmlElement("defaultlanguage")]
        public string DefaultLanguage
        {
            get { return defaultLanguage; }
            set { defaultLanguage = value; }
        }

        private string codeksVersion = null;
        /// <summary>
        /// Written as the version attribute of the root element rather than as a child element.
        /// </summary>
        [XmlAttribute("version")]
        public string CodeksVersion
        {
            get { return codeksVersion; }
            set { codeksVersion = value; }
        }

        [XmlElement("serialdata")]
        public System.Collections.Generic.List<LicenseDataObject> SerialData { set; get; }

        /// <summary>
        /// Each string is written as its own repeated country element.
        /// </summary>
        [XmlElement("country")]
        public System.Collections.Generic.List<string> LicenseData { set; get; }

        /// <summary>
        /// A non-nullable DateTime is always written; if it is never set it holds
        /// DateTime.MinValue.
        /// </summary>
        [XmlElement]
        public DateTime UpdatesExpiryDate
        {
            get { return updatesExpiryDate; }
            set { updatesExpiryDate = value; }
        }

        /// <summary>
        /// Unlike the lists above, XmlArray wraps the items in a single ActivatedLicences element.
        /// </summary>
        [XmlArray]
        public System.Collections.Generic.List<LicenseDataItem> ActivatedLicences { set; get; }

        [XmlElement("usermenu")]
        public System.Collections.Generic.List<UserMenuItem> UserMenu { set; get; }

        /// <summary>
        /// XmlSerializer writes a byte array as base64 text.
        /// </summary>
        [XmlElement("usersecretqrcode")]
        public byte[] UserSecretQRCode { set; get; }

    }
}
