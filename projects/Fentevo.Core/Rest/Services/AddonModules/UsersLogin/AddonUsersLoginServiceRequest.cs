/*
 * Defines the XML body of the user login request, with root element jam_user_login_request, which
 * XmlSerializer fills from child elements; nothing here checks or combines the values.
 */
using Fentevo.Domain;
using Fentevo.Application.Services.DataTypes;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;


namespace Fentevo.Rest.Services.AddonModules.UsersLogin
{
  [XmlRoot("jam_user_login_request")]
  public class AddonUsersLoginServiceRequest
  {
    /// <summary>
    /// XmlSerializer needs this parameterless constructor to create the object before it sets the
    /// members.
    /// </summary>
    public AddonUsersLoginServiceRequest() { }

    [XmlElement("userid")]
    public int UserId { get; set; }

    [XmlElement("username")]
    public string Username { get; set; }

    [XmlElement("password")]
    public string Password { get; set; }

    [XmlElement]
    public bool allowUserCardLogin { get; set; }

    [XmlElement]
    public string ClientArg1 { get; set; }

    [XmlElement("setting")]
    public List<Setting> Settings;

    [XmlElement("authenticationrequestid")]
    public string AuthenticationRequestId { get; set; }

    [XmlElement("authenticationcode")]
    public string AuthenticationCode { get; set; }
    }
}
