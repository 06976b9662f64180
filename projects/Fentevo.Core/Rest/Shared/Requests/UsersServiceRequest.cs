/*
 * Defines the user request, which serves two formats. DataContractSerializer reads the members
 * marked `DataMember`, using their property names. XmlSerializer reads all public properties,
 * using the names given in the `Xml` attributes. So one value can travel under different names,
 * for example `UserId` versus the `id` attribute. A few members exist in only one format.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using Fentevo.Domain;
using Fentevo.Domain.Shared;
using Fentevo.FentevoLib.Definitions;

namespace Fentevo.Rest.Shared.Requests
{
	[DataContract]
	[XmlRoot("UsersServiceRequest")]
	public class UsersServiceRequest
	{
		/// <summary>
		/// XmlSerializer runs this constructor, so the `get*` flags default to true when their
		/// attribute is missing. DataContractSerializer skips constructors, so on that path a
		/// missing flag member reads as false.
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

		[DataMember]
		[XmlAttribute("id")]
		public int UserId { get; set; }

		[DataMember]
		[XmlAttribute("card")]
		public string Card { get; set; }

		[DataMember]
		[XmlElement("istimeattendance")]
		public bool IsTimeAttendance { get; set; }

		/// <summary>
		/// Has no `DataMember`, and System.Text.Json ignores it, so only the XML format carries
		/// `tastartdate`.
		/// </summary>
		[System.Text.Json.Serialization.JsonIgnore]
		[XmlElement("tastartdate")]
		public DateTime TAStartDate { get; set; }

		[DataMember]
		[XmlElement("group")]
		public List<int> GroupIds { get; set; }

		[DataMember]
		[XmlElement("confirm")]
		public bool Confirm { get; set; }

		[DataMember]
		[XmlElement("userid")]
		public List<int> UserIds { get; set; }

		[DataMember]
		[XmlElement("user")]
		public User User { get; set; }

		[DataMember]
		[XmlElement("timetableid")]
		public int TimetableId { get; set; }

		[DataMember]
		[XmlElement("placeid")]
		public int PlaceId { get; set; }

		/// <summary>
		/// Both - 0, In only - 1, Out only - 2
		/// </summary>
		[DataMember]
		[XmlElement("action")]
		public int Action { get; set; }

		[DataMember]
		[XmlElement("useraccessid")]
		public int UserAccessId { get; set; }

		[DataMember]
		[XmlElement("useraccesstype")]
		public int AccessType { get; set; }

		[DataMember]
		[XmlElement("setgroup")]
		public bool SetGroup { get; set; }

		[DataMember]
		[XmlElement("setdepartment")]
		public bool SetDepartment { get; set; }

		[DataMember]
		[XmlElement("setvalidtill")]
		public bool SetValidTill { get; set; }

		/// <summary>
		/// With no name given, the element is named after the property in PascalCase, unlike the
		/// lowercase names around it. The same rule applies to `IsUserBlocked`.
		/// </summary>
		[DataMember]
		[XmlElement]
		public bool IsAlternativeActionActive { get; set; }

		[DataMember]
		[XmlElement]
		public bool IsUserBlocked { get; set; }

		[DataMember]
		[XmlElement("newright")]
		public List<UserRight> NewRights { get; set; }

		/// <summary>
		/// Has no `DataMember`, so this list exists only in the XML format.
		/// </summary>
		[XmlElement("changedrightsforflexibleworkinghours")]
		public List<UserRight> ChangedRightsForFlexibleWorkingHours { get; set; }

		[DataMember]
		[XmlElement("access")]
		public List<Access> Accesses { get; set; }

		[DataMember]
		[XmlElement("deletedaccessid")]
		public List<int> DeletedAccessesIds { get; set; }

		[DataMember]
		[XmlElement("usercard")]
		public List<UserCard> UserCard { get; set; }

		[DataMember]
		[XmlElement("deletedusercardid")]
		public List<int> DeletedUserCardId { get; set; }

		[DataMember]
		[XmlAttribute("onlytausers")]
		public bool onlyTAUsers { get; set; }

		[DataMember]
		[XmlAttribute("offset")]
		public int Offset { get; set; }

		[DataMember]
		[XmlAttribute("limit")]
		public int Limit { get; set; }

		[DataMember]
		[XmlAttribute("getUserCards")]
		public bool getUserCards { get; set; }

		[DataMember]
		[XmlAttribute("getAccessGroups")]
		public bool getAccessGroups { get; set; }

		[DataMember]
		[XmlAttribute("getUserRights")]
		public bool getUserRights { get; set; }

		[DataMember]
		[XmlAttribute("getFingerTemplates")]
		public bool getFingerTemplates { get; set; }

		[DataMember]
		[XmlAttribute("getDriveRoutes")]
		public bool getDriveRoutes { get; set; }

		/// <summary>
		/// The data-contract name is `oldpassword`, while the XML attribute is `currentpassword`.
		/// Clients of each format must use their own name.
		/// </summary>
		[DataMember]
		[XmlAttribute("currentpassword")]
		public string oldpassword { get; set; }

		[DataMember]
		[XmlAttribute("newpassword")]
		public string newpassword { get; set; }

		[DataMember]
		[XmlAttribute("numberofusers")]
		public int NumberOfUsers { get; set; }

		[DataMember]
		[XmlAttribute("startsequentialnumber")]
		public int StartSequentialNumber { get; set; }

		/// <summary>
		/// This and the next two attributes are named after their properties, in PascalCase.
		/// </summary>
		[DataMember]
		[XmlAttribute]
		public int AccessRevisionId { get; set; }

		[DataMember]
		[XmlAttribute]
		public bool Anonymize { get; set; }

		[DataMember]
		[XmlAttribute]
		public bool CreateNewRevision { get; set; }

		[DataMember]
		[XmlElement]
		public string RevisionName { get; set; }

		/// <summary>
		/// Datum za koji se gledaju dodatni user detail podaci
		/// </summary>
		[XmlElement]
		public DateTime ForDate { get; set; }

		/// <summary>
		/// ForDate on the WCF layer's (020) JSON wire: "ForDate" as text ("s" form) for DataContractJsonSerializer.
		/// </summary>
		[DataMember(Name = "ForDate")]
		[System.Text.Json.Serialization.JsonIgnore]
		[System.Xml.Serialization.XmlIgnore]
		public string ForDateJSON
		{
		    // The "s" pattern writes the date as yyyy-MM-ddTHH:mm:ss, dropping fractions of a
		    // second and any offset or kind. An unset `ForDate` is written as `DateTime.MinValue`
		    // in that form.
		    get => ForDate.ToString("s");
		    // The text must parse as a date. Null or malformed text makes `DateTime.Parse` throw
		    // during deserialization, and the parse uses the current culture.
		    set => ForDate = DateTime.Parse(value);
		}

		/// <summary>
		/// XmlSerializer still writes this as a `UserDetails` element, because public properties
		/// are included unless marked `XmlIgnore`.
		/// </summary>
		[DataMember]
		public UserDetail UserDetails { get; set; }

		[DataMember]
		[XmlElement]
		public DriveRouteSet DriveRoute { get; set; }

		[DataMember]
		[XmlElement]
		public List<DriveRouteData> DriveRouteData { get; set; }

		/// <summary>
		/// Named after the property in both formats.
		/// </summary>
		[DataMember]
		[XmlElement]
		public bool SetPassCard { get; set; }
	}
}
