/*
 * Request shared by many user operations. Each member carries both XmlSerializer and data-contract
 * attributes, so one type serves both formats, though a few members exist in only one of them. XML
 * names are mostly lowercase and often differ from the property names, and some map to attributes
 * rather than elements. All collections start null. The constructor fills in defaults for the
 * flags, and other scalars keep their type defaults.
 */
using Fentevo.Domain;
using Fentevo.Domain.Shared;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Fentevo.Rest.Shared.Requests
{
    [DataContract]
    [XmlRoot("UsersServiceRequest")]
    public class UsersServiceRequest
    {
        /// <summary>
        /// XmlSerializer runs this constructor before reading, so an absent get* flag means true.
        /// DataContractSerializer does not run constructors, so in a data-contract body those
        /// absent flags stay false.
        /// </summary>
        public UsersServiceRequest()
        {
            Confirm = false;
            onlyTAUsers = false;
            getUserCards = true;
            getAccessGroups = true;
            getUserRights = true;
            getFingerTemplates = true;
            getDriveRoutes = true;
        }

        /// <summary>
        /// Id and card are XML attributes on the root element, not child elements.
        /// </summary>
        [XmlAttribute("id")]
        [DataMember]
        public int UserId { get; set; }

        [XmlAttribute("card")]
        [DataMember]
        public string Card { get; set; }

        [XmlElement("istimeattendance")]
        [DataMember]
        public bool IsTimeAttendance { get; set; }

        /// <summary>
        /// Exists only in XML; data-contract bodies never carry it.
        /// </summary>
        [XmlElement("tastartdate")]
        [IgnoreDataMember]
        public DateTime TAStartDate { get; set; }

        /// <summary>
        /// With XmlElement on a list, each repeated group element adds one id and there is no
        /// wrapper element. A missing group leaves GroupIds null, because no list is created
        /// beforehand. The same applies to the other lists below.
        /// </summary>
        [XmlElement("group")]
        [DataMember]
        public List<int> GroupIds { get; set; }

        [XmlElement("confirm")]
        [DataMember]
        public bool Confirm { get; set; }

        [XmlElement("userid")]
        [DataMember]
        public List<int> UserIds { get; set; }

        [XmlElement("user")]
        [DataMember]
        public User User { get; set; }

        [XmlElement("timetableid")]
        [DataMember]
        public int TimetableId { get; set; }

        [XmlElement("placeid")]
        [DataMember]
        public int PlaceId { get; set; }

        [XmlElement("action")]
        [DataMember]
        public int Action { get; set; }

        [XmlElement("useraccessid")]
        [DataMember]
        public int UserAccessId { get; set; }

        [XmlElement("useraccesstype")]
        [DataMember]
        public int AccessType { get; set; }

        [XmlElement("setgroup")]
        [DataMember]
        public bool SetGroup { get; set; }

        [XmlElement("setdepartment")]
        [DataMember]
        public bool SetDepartment { get; set; }

        [XmlElement("setvalidtill")]
        [DataMember]
        public bool SetValidTill { get; set; }

        [XmlElement]
        [DataMember]
        public bool IsAlternativeActionActive { get; set; }

        [XmlElement("newright")]
        [DataMember]
        public List<UserRight> NewRights { get; set; }

        /// <summary>
        /// Accesses and DeletedAccessesIds are separate lists of objects and ids. Nothing here
        /// checks them against each other; the same holds for UserCard and DeletedUserCardId.
        /// </summary>
        [XmlElement("access")]
        [DataMember]
        public List<Access> Accesses { get; set; }

        [XmlElement("deletedaccessid")]
        [DataMember]
        public List<int> DeletedAccessesIds { get; set; }

        [XmlElement("usercard")]
        [DataMember]
        public List<UserCard> UserCard { get; set; }

        [XmlElement("deletedusercardid")]
        [DataMember]
        public List<int> DeletedUserCardId { get; set; }

        [XmlAttribute("onlytausers")]
        [DataMember]
        public bool onlyTAUsers { get; set; }

        /// <summary>
        /// Offset and Limit have no range checks and default to 0 when absent.
        /// </summary>
        [XmlAttribute("offset")]
        [DataMember]
        public int Offset { get; set; }

        [XmlAttribute("limit")]
        [DataMember]
        public int Limit { get; set; }

        [XmlAttribute("getUserCards")]
        [DataMember]
        public bool getUserCards { get; set; }

        [XmlAttribute("getAccessGroups")]
        [DataMember]
        public bool getAccessGroups { get; set; }

        [XmlAttribute("getUserRights")]
        [DataMember]
        public bool getUserRights { get; set; }

        [XmlAttribute("getFingerTemplates")]
        [DataMember]
        public bool getFingerTemplates { get; set; }

        [XmlAttribute("getDriveRoutes")]
        [DataMember]
        public bool getDriveRoutes { get; set; }

        // ChangeUserPassword

        [XmlAttribute("currentpassword")]
        [DataMember]
        public string oldpassword { get; set; }

        /// <summary>
        /// The XML attribute names do not match the properties: oldpassword is read from
        /// currentpassword, while newpassword keeps its own name.
        /// </summary>
        [XmlAttribute("newpassword")]
        [DataMember]
        public string newpassword { get; set; }

        // GetUsersCount
        [XmlAttribute("numberofusers")]
        [DataMember]
        public int NumberOfUsers { get; set; }

        /// <summary>
        /// An XmlAttribute without a name uses the property name, so the attribute here is
        /// AccessRevisionId.
        /// </summary>
        [XmlAttribute]
        [DataMember]
        public int AccessRevisionId { get; set; }

        [XmlAttribute]
        [DataMember]
        public bool Anonymize { get; set; }

        [XmlAttribute]
        [DataMember]
        public bool CreateNewRevision { get; set; }

        [XmlElement]
        [DataMember]
        public string RevisionName { get; set; }

        /// <summary>
        /// Carries ForDate as a string in the data contract, using the same "s" round trip as the
        /// other date strings. Because it has no XmlIgnore, XmlSerializer also writes it as a
        /// ForDateJSON element beside ForDate. The default DateTime.MinValue still formats and
        /// parses back.
        /// </summary>
        [DataMember(Name = "ForDate")]
        public string ForDateJSON
        {
            get
            {
                return ForDate.ToString("s");
            }
            set
            {
                // Throws on a null or malformed value.
                ForDate = DateTime.Parse(value);
            }
        }
        [XmlElement]
        [IgnoreDataMember]
        public DateTime ForDate { get; set; }

        /// <summary>
        /// Has no XML attribute, so XmlSerializer still includes it under the default element name
        /// UserDetails.
        /// </summary>
        [DataMember]
        public UserDetail UserDetails { get; set; }

        [XmlElement]
        [DataMember]
        public DriveRouteSet DriveRoute { get; set; }

        [XmlElement]
        [DataMember]
        public List<DriveRouteData> DriveRouteData { get; set; }

        [XmlElement]
        [DataMember]
        public bool SetPassCard { get; set; }

    }
}
