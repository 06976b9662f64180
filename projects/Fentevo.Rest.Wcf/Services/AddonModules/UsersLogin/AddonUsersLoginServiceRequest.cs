using Fentevo.Rest.Shared.Responses;
using System.Xml.Serialization;
using Fentevo.FentevoLib;
using Fentevo.Domain;
using System.Collections.Generic;

namespace Fentevo.Rest.Services.AddonModules.UsersLogin
{
    /// <summary>
    /// Shared request body for login and logout; element names must match what clients post.
    /// </summary>
    [XmlRoot("jam_user_login_request")]
    public class AddonUsersLoginServiceRequest
    {
        [XmlElement("username")]
        public string Username { get; set; }

        [XmlElement("password")]
        public string Password { get; set; }

        /// <summary>
        /// Public field, not a property; XmlSerializer handles both, so the element name is what
        /// matters.
        /// </summary>
        [XmlElement("setting")]
        public List<Setting> Settings;

        [XmlElement]
        public bool allowUserCardLogin { get; set; }

        /// <summary>
        /// When non-empty, treated as a one-time login token and checked before the password; when
        /// empty, login is refused if mandatory encryption login is on.
        /// </summary>
        [XmlElement]
        /// <summary>
        /// Clientargument to provide additional information to codeks about the request. i.e. Token checking to prevent plain text password login
        /// </summary>
        public string ClientArg1 { get; set; }
    }
}
