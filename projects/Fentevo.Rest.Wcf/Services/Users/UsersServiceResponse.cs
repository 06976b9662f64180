/*
 * Result of user operations, shaped for both DataContract and XML serialization, with the XML root
 * element "usersserviceresponse". It holds several optional payloads: users, access groups,
 * accesses, mobile cards, a card number, user cards and user details. Callers fill only the
 * payloads relevant to their operation, and the rest stay null. A new instance reports status 0
 * with "Success"; the negative constants are the failure codes used by the user services.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using Fentevo.Rest.Shared.Responses;
using Fentevo.Domain;
using Fentevo.Domain.Shared;

namespace Fentevo.Rest.Services.Users
{
	[DataContract]
	[XmlRoot("usersserviceresponse")]
	public class UsersServiceResponse : ServiceResponseBase
  {
    /// <summary>
    /// Failure codes are negative and distinct from 0, which means success.
    /// </summary>
    public const int UnknownUser = -2;
    public const int InvalidLicense = -7;
    public const int UserDoNotHaveRight = -8;
    public const int RevisionForDateAlreadyExists = -9;

    public const int DriveRouteNotFound = -10;
    public const int InvalidUser = -11;
    public const int InvalidType = -12;
    public const int DriveRouteTooShort = -13;
    public const int UnknownDepartment = -14;
    public const int DriveRouteDataNotValid = -15;

    public UsersServiceResponse()
    {
      Status = 0;
      Message = "Success";
    }

    /// <summary>
    /// Each XmlElement name sets the element used for a property, and list items repeat that
    /// element name.
    /// </summary>
    [XmlElement("id")]
    [DataMember]
    public int Id { get; set; }

    [XmlElement("item")]
    [DataMember]
    public List<User> Users { get; set; }

    [XmlElement("accessgroup")]
    [DataMember]
    public List<AccessesCollection> AccessGroups { get; set; }

    [XmlElement("access")]
    [DataMember]
    public List<Access> Accesses { get; set; }

    [XmlElement]
    [DataMember]
    public List<string> AvailableMobileCards { get; set; }

    [XmlElement]
    [DataMember]
    public string CardNumber { get; set; }

		[DataMember]
		[XmlElement]
		public List<UserCard> UserCards { get; set; }

    [DataMember]
    public UserDetail UserDetails { get; set; }
  }
}
