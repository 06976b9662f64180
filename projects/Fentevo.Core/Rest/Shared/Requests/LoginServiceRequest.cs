/*
 * Maps the XML body of a login request, rooted at login_request, onto an object. It holds
 * credentials, a user id, extra info, settings, an administrator record and the two-factor request
 * id and code.
 */
using System.Xml.Serialization;
using Fentevo.Domain;
using System.Collections.Generic;

namespace Fentevo.Rest.Shared.Requests
{
    [XmlRoot("login_request")]
    public class LoginServiceRequest
    {
        /// <summary>
        /// Settings and Admin start non-null, so a request without setting or admin elements yields
        /// an empty list and a default Administrator.
        /// </summary>
        public LoginServiceRequest()
        {
            Settings = new List<Setting>();
            Admin = new Administrator();
        }

        [XmlElement("userid")]
        public int UserId { get; set; }

        [XmlElement("username")]
        public string Username { get; set; }

        [XmlElement("password")]
        public string Password { get; set; }

        [XmlElement("info")]
        public string Info { get; set; }

        /// <summary>
        /// No name is given here, so XmlSerializer uses the member name ClientArg1 as the element
        /// name.
        /// </summary>
        [XmlElement]
        public string ClientArg1 { get; set; }

        /// <summary>
        /// XmlElement on a list reads repeated setting elements with no wrapping element around
        /// them.
        /// </summary>
        [XmlElement("setting")]
        public List<Setting> Settings;

        [XmlElement("admin")]
        public Administrator Admin;

        [XmlElement("authenticationrequestid")]
        public string AuthenticationRequestId { get; set; }

        [XmlElement("authenticationcode")]
        public string AuthenticationCode { get; set; }


    }
}
