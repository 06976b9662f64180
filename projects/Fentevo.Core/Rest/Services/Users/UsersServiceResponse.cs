/*
 * Response for user calls that either serializer can write: DataContract and DataMember serve the
 * data contract serializer, XmlRoot and XmlElement set the XML names. The constructor sets status
 * 0 and "Success"; every list stays null until filled.
 */
using System.Xml.Serialization;
using Fentevo.Domain;
using System.Collections.Generic;
using Fentevo.Rest.Shared.Responses;
using System.Runtime.Serialization;
using Fentevo.Domain.Shared;

namespace Fentevo.Rest.Services.Users
{
    [DataContract]    
    [XmlRoot("usersserviceresponse")]
    public class UsersServiceResponse : ServiceResponseBase
    {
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
        public const int UnknownPlace = -16;

        public UsersServiceResponse()
            : base()
        {
            Status = 0;
            Message = "Success";
        }

        [DataMember]
        [XmlElement("id")]
        public int Id { get; set; }

        /// <summary>
        /// In XML each user becomes its own "item" element, with no wrapper; the same holds for
        /// "accessgroup" and "access".
        /// </summary>
        [DataMember]
        [XmlElement("item")]		
        public List<User> Users { get; set; }

        [DataMember]
        [XmlElement("accessgroup")]
        public List<AccessesCollection> AccessGroups { get; set; }

        [DataMember]
        [XmlElement("access")]
        public List<Domain.Access> Accesses { get; set; }

        /// <summary>
        /// With no name given, these elements take the property names.
        /// </summary>
        [DataMember]
        [XmlElement]
        public List<string> AvailableMobileCards { get; set; }

        [DataMember]
        [XmlElement]
        public string CardNumber { get; set; }

        [DataMember]
        [XmlElement]
        public List<UserCard> UserCards { get; set; }

        /// <summary>
        /// No XmlElement attribute, yet as a public read-write property XmlSerializer still writes
        /// it, as a "UserDetails" element.
        /// </summary>
        [DataMember]
        public UserDetail UserDetails { get; set; }
    }
}
