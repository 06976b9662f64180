/*
 * Defines the XML reply to the user login request, with root element jam_user_login_response, and
 * the menu item type nested in it. A new response starts as success and is stamped with the local
 * time and the entry assembly's version. A handler then fills in session, user, menu and license
 * data before XmlSerializer writes the reply. The negative constants are the Status values for the
 * failure cases.
 */
using Fentevo.FentevoLib;
using Fentevo.FentevoLib.Definitions;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Fentevo.Domain;
using Fentevo.Application.Services.DataTypes;
using Fentevo.Rest.Shared.Responses;

namespace Fentevo.Rest.Services.AddonModules.UsersLogin
{
  [XmlRoot("jam_user_login_response")]
  public class AddonUsersLoginServiceResponse : ServiceResponseBase, IServiceResponse
  {
    /// <summary>
    /// These are the failure values for Status; 0 means success, as the constructor sets it.
    /// </summary>
    public const int LoginTimeout = -1;
    public const int InvalidUsernameOrPassword = -2;
    public const int PlainPasswordLoginNotAllowed = -3;
    public const int LoginTokenExpired = -4;
    public const int InvalidAuthenticationCode = -5;
    /// <summary>
    /// Starts as success with a session type of None (-1), so the response names no session type until a
    /// handler assigns one.
    /// </summary>
    public AddonUsersLoginServiceResponse()
    {
      Status = 0;
      Message = "Success";
      SessionType = SessionTypes.None;
      // DateTime.Now gives local server time, not UTC.
      CurrentTime = DateTime.Now;
      CodeksVersion = "1.0.0.0";
      var assembly = System.Reflection.Assembly.GetEntryAssembly();
      if (assembly != null)
      {
        CodeksVersion = assembly.GetName().Version.ToString();
      }

    }

    [XmlElement("sessionid")]
    public string SessionId { get; set; }

    [XmlElement("sessiontype")]
    public SessionTypes SessionType { get; set; }

    [XmlElement("setting")]
    public List<Setting> Settings { get; set; }

    [XmlElement("defaultlanguage")]
    public string DefaultLanguage { get; set; }

    /// <summary>
    /// Because the list uses XmlElement, its items appear as repeated usermenu elements directly
    /// under the root, with no wrapping element.
    /// </summary>
    [XmlElement("usermenu")]
    public List<UserMenuItem> UserMenu { get; set; }

    [XmlElement("licensenumber")]
    public int LicenseNumber { get; set; }

    [XmlElement("UserDateTimeSettings")]
    public UserDateTimeSettings UserDateTimeSettings { get; set; }

    [XmlElement("user")]
    public User User {get;set;}

    [XmlElement("userid")]
    public int UserId { get; set; }

    /// <summary>
    /// version of Codeks process
    /// </summary>
    [XmlAttribute("version")]
    public string CodeksVersion { get; set; }

    [XmlElement("haveVirtualCard")]
    public bool haveVirtualCard { get; set; }
    
    [XmlElement]
    public bool WEBRegistrationPlaceRequired { get; set; }

    
    [XmlElement]
    public DateTime CurrentTime { get; set; }

    [XmlElement]
    public int WaitingNotificationsCount { get; set; }

    /// <summary>
    /// Unlike the XmlElement lists, XmlArray wraps these items in one ActivatedLicences element.
    /// </summary>
    [XmlArray]
    public List<LicenseDataItem> ActivatedLicences { get; set; }
    [XmlElement("authenticationrequestid")]
    public string AuthenticationRequestId { get; set; }

    /// <summary>
    /// XmlSerializer writes a byte array as base64 text.
    /// </summary>
    [XmlElement("usersecretqrcode")]
    public byte[] UserSecretQRCode {get; set; }
}

  [XmlRoot("jam_users_menu_item")]
  public class UserMenuItem
  {
    public enum UserMenuItemType
    {
      core = 0,
      app = 1,
      addon = 2
    }



    [XmlAttribute("name")]
    public string Name { get; set; }

    [XmlAttribute("position")]
    public int Position { get; set; }

    [XmlAttribute("url")]
    public string Url { get; set; }

    [XmlAttribute("type")]
    public string Type { get; set; }

    [XmlAttribute("disableditem")]
    public bool Disabled { get; set; }

    [XmlAttribute("actionname")]
    public Fentevo.Domain.AdminRight.MenuActions ActionName { get; set; }

    /// <summary>
    /// Each item can hold further items, so a menu tree can be any depth.
    /// </summary>
    [XmlElement("submenu")]
    public List<UserMenuItem> Submenu { get; set; }

    /// <summary>
    /// New items start disabled, with no action and an empty type, so a handler must enable each
    /// item it wants to be usable.
    /// </summary>
    public UserMenuItem()
    {
      Type = string.Empty;
      ActionName = Fentevo.Domain.AdminRight.MenuActions.no;
      Disabled = true;
    }
  }
}
