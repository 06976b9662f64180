/*
 * XML request with root element login_request that carries credentials, an info string, a client
 * argument, repeated setting elements and an admin element.
 */
using System.Xml.Serialization;
using System.Collections.Generic;

namespace Fentevo.Rest.Shared.Requests
{
    [XmlRoot("login_request")]
    public class LoginServiceRequest
    {
        public LoginServiceRequest()
        {
            // The constructor runs after the field initializers and replaces their nulls with
            // empty objects. Settings and Admin are therefore non-null even when the XML omits
            // them.
            Settings = new List<Fentevo.Domain.Setting>();
            Admin = new Fentevo.Domain.Administrator();
        }

        [XmlElement("username")]
        public string Username { get; set; }

        [XmlElement("password")]
        public string Password { get; set; }

        [XmlElement("info")]
        public string Info { get; set; }

        [XmlElement("setting")]
        public List<Fentevo.Domain.Setting> Settings = null;

        //administrator
        [XmlElement("admin")]
        public Fentevo.Domain.Administrator Admin = null;

        [XmlElement]
        public string ClientArg1 { get; set; }

    }
}
