/*
 * Holds light, read-only shapes of user data for lists, presence views and card-status protocols,
 * next to the full User entity. MinimalUser is one row of an AJAX list view: its JSON names are
 * the column positions "0" to "7" plus row id and row class keys, and its other properties have no
 * JSON name and are skipped there. PresentUser, ProtocolCardStatus and ProtocolCardStatusCount are
 * each filled from one DbDataReader row by column ordinal. The query that feeds them must
 * therefore return its columns in exactly the order their constructors read them, and a NULL
 * column leaves its property at the default.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Runtime.Serialization;
using System.Text;
using System.Xml.Serialization;
using System.Text.Json.Serialization;

namespace Fentevo.Domain
{
    /// <summary>
    /// A pair of group id and name, written as the XML attributes "id" and "name" and as data
    /// contract members.
    /// </summary>
    [DataContract]
    public class acGroup
    {
        [XmlAttribute("id")]
        [DataMember] public int Id { get; set; }

        [XmlAttribute("name")]
        [DataMember] public string Name { get; set; }
    }

    #region Web Search List

    [DataContract]
    public class MinimalUser
    {
        #region Brigde properties used for AJAX in Listviews

        /// <summary>
        /// Serialized under the JSON name DT_RowId rather than a column number, so the id travels
        /// as the row's identifier and not as a shown cell.
        /// </summary>
        [XmlAttribute("id")]
        [JsonPropertyName("DT_RowId")]
        public int Id { get; set; }

        /// <summary>
        /// The JSON names "0" to "7" are column positions in the list; renumbering one moves its
        /// value to another column, and the change must agree with the numbers in ResultOrder.
        /// </summary>
        [XmlAttribute]
        [JsonPropertyName("0")]
        public string Lastname { get; set; }

        [XmlAttribute]
        [JsonPropertyName("1")]
        public string Firstname { get; set; }

        [XmlAttribute("personalid")]
        [JsonPropertyName("2")]
        public string PersonalId { get; set; }

        [XmlAttribute("card")]
        [JsonPropertyName("3")]
        public string Card { get; set; }

        [XmlAttribute("departmentname")]
        [JsonPropertyName("4")]
        public string DepartmentName { get; set; }

        [XmlAttribute("subunitname")]
        [JsonPropertyName("5")]
        public string SubunitName { get; set; }

       
        /// <summary>
        /// GroupId and GroupName stay out of the JSON row; groups reach the list only through
        /// GroupIds and GroupNames, which are columns 6 and 7.
        /// </summary>
        [JsonIgnore]
        public int GroupId { get; set; }

        [JsonIgnore]
        public string GroupName { get; set; }

        /// <summary>
        /// XmlElement on a list writes one repeated element per entry with no wrapping element; a
        /// null list writes no elements.
        /// </summary>
        [XmlElement("accessGroupid")]
        [JsonPropertyName("6")]
        public List<int> GroupIds { get; set; }

        [XmlElement("accessGroupName")]
        [JsonPropertyName("7")]
        public List<string> GroupNames { get; set; }

        [XmlAttribute("DT_RowClass")]
        [JsonPropertyName("DT_RowClass")]
        public string DT_RowClass { get; set; }

        #endregion
        #region Properties not used for AJAX
        /// <summary>
        /// These carry only JsonIgnore, so they stay out of the list rows but are still written as
        /// XML elements by XmlSerializer, which includes public read-write properties by default.
        /// </summary>
        [JsonIgnore] public string Email { get; set; }
        [JsonIgnore] public DateTime TimeRegistrationStartDate { get; set; }
        [JsonIgnore] public string PIN { get; set; }
        [JsonIgnore] public string Username { get; set; }
        [JsonIgnore] public string Calendar { get; set; }
        [JsonIgnore] public string ExternalID { get; set; }
        [JsonIgnore] public string ExportID { get; set; }
        [JsonIgnore] public string CustomField1 { get; set; }
        [JsonIgnore] public string CustomField2 { get; set; }
        [JsonIgnore] public string CustomField3 { get; set; }

        [JsonIgnore] public string VehicleRegistrationPlate { get; set; }
        [JsonIgnore] public bool HasAdditionalAccesses { get; set; }
        [JsonIgnore] public bool HasTimetable { get; set; }
        [JsonIgnore] public bool PaysForLunch { get; set; }
        [JsonIgnore] public bool IsPresent { get; set; }
        [JsonIgnore] public bool IsInHouse { get; set; }
        [JsonIgnore] public DateTime InTime { get; set; }

        [JsonIgnore] public int TAStatusStatisticId { get; set; }
        [JsonIgnore] public int VisitorId { get; set; }
        #endregion

        /// <summary>
        /// The column numbers (mDataProp) the paged user search sorts and filters by: 0 to 7 are
        /// the JSON names above, the rest the columns UsersRepository sorts without showing them.
        /// </summary>
        public enum ResultOrder
        {
            /// <summary>
            /// Values 5 (SubunitName) and 7 (GroupNames) have no member here, 6 stands for the
            /// group column, and the values from 8 upward match no JSON name of this class.
            /// </summary>
            RO_LASTNAME = 0, RO_FIRSTNAME = 1, RO_PERSONALID = 2, RO_CARD = 3, RO_DEPARTMENTNAME = 4, RO_GROUPNAME = 6,
            RO_EMAIL = 8, RO_USERNAME = 11, RO_CALENDAR = 12, RO_EXTERNALID = 13, RO_EXPORTID = 14,
            RO_CUSTOMFIELD1 = 15, RO_CUSTOMFIELD2 = 16, RO_CUSTOMFIELD3 = 17, RO_VEHICLEREGISTRATIONPLATE = 18,
        }

        /// <summary>
        /// The names start as empty strings, not null; Card, the other strings and both group lists
        /// stay null until they are set.
        /// </summary>
        public MinimalUser()
        {
            Id = 0;
            Firstname = String.Empty;
            Lastname  = String.Empty;
        }

        /// <summary>
        /// Stores the arguments as given, so null names stay null instead of becoming empty strings
        /// as in the parameterless constructor.
        /// </summary>
        public MinimalUser (int id, string firstname, string lastname) 
        {
            Id        = id;
            Firstname = firstname;
            Lastname  = lastname;
        }

		/// <summary>
		/// The same as the three-argument form, with Card added; every other property keeps its
		/// default.
		/// </summary>
		public MinimalUser (int id, string firstname, string lastname, string card)
		{
			Id = id;
			Firstname = firstname;
			Lastname = lastname;
			Card = card;
		}

    }
    #endregion

    /// <summary>
    /// Reprezentuje jednoduchou informaci o uzivateli, ktery je v dochazkovem systemu evidovan jako prochazejici. 
    /// </summary>
    [DataContract]
    public class PresentUser
    {
        [DataMember] public int Id { get; set; }
        [DataMember] public UserCardType CardType { get; set; }
        [DataMember] public string Lastname { get; set; }
        [DataMember] public string Firstname { get; set; }
        [DataMember] public string PersonalId { get; set; }
        [DataMember] public string DepartmentName { get; set; }
        [DataMember] public string UserTokenProtected { get; set; }
        /// <summary>
        /// EventTime has no DataMember, so a data contract serializer leaves it out while it sends
        /// the other properties.
        /// </summary>
        public DateTime EventTime { get; set; }

        [DataMember] public int PlaceId { get; set; }

        public PresentUser()
        {

        }

        /// <summary>
        /// Reads ordinals 0 to 8 as Id, CardType, Lastname, Firstname, PersonalId, DepartmentName,
        /// UserTokenProtected, EventTime and PlaceId. A NULL column is skipped and leaves 0, null
        /// or DateTime.MinValue. CardType is cast from the integer with no range check, so any
        /// stored number becomes a UserCardType value.
        /// </summary>
        public PresentUser(DbDataReader reader)
        {
            if (!reader.IsDBNull(0)) Id = reader.GetInt32(0);
            if (!reader.IsDBNull(1)) CardType = (UserCardType)reader.GetInt32(1);
            if (!reader.IsDBNull(2)) Lastname = reader.GetString(2);
            if (!reader.IsDBNull(3)) Firstname = reader.GetString(3);
            if (!reader.IsDBNull(4)) PersonalId = reader.GetString(4);
            if (!reader.IsDBNull(5)) DepartmentName = reader.GetString(5);
            if (!reader.IsDBNull(6)) UserTokenProtected = reader.GetString(6);
            if (!reader.IsDBNull(7)) EventTime = reader.GetDateTime(7);
            if (!reader.IsDBNull(8)) PlaceId = reader.GetInt32(8);
        }

        /// <summary>
        /// Joins the last name and then the first name with one space, dropping a part that is null
        /// or empty. "Novak" and "Jan" give "Novak Jan", "Novak" and "" give "Novak", and two empty
        /// parts give an empty string. The setter discards its value.
        /// </summary>
        public string LastAndFirstName
        {
            get
            {
                bool b_lastname = (!String.IsNullOrEmpty(Lastname));
                bool b_firstname = (!String.IsNullOrEmpty(Firstname));

                if (b_lastname && b_firstname)
                {
                    return Lastname + " " + Firstname;
                }
                else if (b_lastname && !b_firstname)
                {
                    return Lastname;
                }
                else if (!b_lastname && b_firstname)
                {
                    return Firstname;
                }
                else
                {
                    return String.Empty;
                }
            }
            set
            {
            }
        }
    }

    /// <summary>
    /// The key status of one card, with the holder's names and the time of the change; it can be
    /// built only from a reader row.
    /// </summary>
    public class ProtocolCardStatus
    {
        [FentevoActiveRecordProperty]
        public string Lastname { get; set; }
        [FentevoActiveRecordProperty]
        public string Firstname { get; set; }
        [FentevoActiveRecordProperty]
        public string Card { get; set; }

        [FentevoActiveRecordProperty]
        public UserCardKeyStatus Status { get; set; }

        [FentevoActiveRecordProperty]
        public DateTime ChangedAt { get; set; }


        /// <summary>
        /// Follows the same rule as PresentUser.LastAndFirstName but has no setter.
        /// </summary>
        public string LastAndFirstName
        {
            get
            {
                bool b_lastname = (!String.IsNullOrEmpty(Lastname));
                bool b_firstname = (!String.IsNullOrEmpty(Firstname));

                if (b_lastname && b_firstname)
                {
                    return Lastname + " " + Firstname;
                }
                else if (b_lastname && !b_firstname)
                {
                    return Lastname;
                }
                else if (!b_lastname && b_firstname)
                {
                    return Firstname;
                }
                else
                {
                    return String.Empty;
                }
            }
        }


        /// <summary>
        /// Ordinals 0 to 4 are Lastname, Firstname, Card, Status and ChangedAt. A NULL column
        /// leaves null, the enum's zero value or DateTime.MinValue, and Status is cast from the
        /// integer with no range check.
        /// </summary>
        public ProtocolCardStatus (DbDataReader reader)
        {
            if (!reader.IsDBNull(0)) Lastname = reader.GetString(0);
            if (!reader.IsDBNull(1)) Firstname = reader.GetString(1);
            if (!reader.IsDBNull(2)) Card = reader.GetString(2);
            if (!reader.IsDBNull(3)) Status = (UserCardKeyStatus)reader.GetInt32(3);
            if (!reader.IsDBNull(4)) ChangedAt = reader.GetDateTime(4);
        }
    }

    /// <summary>
    /// The number of cards in each key status, read from a single row of five integer columns.
    /// </summary>
    public class ProtocolCardStatusCount
    {
        [FentevoActiveRecordProperty]
        public int Undefined { get; set; }
        [FentevoActiveRecordProperty]
        public int Pending { get; set; }
        [FentevoActiveRecordProperty]
        public int Changed { get; set; }
        [FentevoActiveRecordProperty]
        public int Canceled { get; set; }
        [FentevoActiveRecordProperty]
        public int Error { get; set; }

        /// <summary>
        /// Ordinals 0 to 4 are Undefined, Pending, Changed, Canceled and Error; a NULL count stays
        /// 0.
        /// </summary>
        public ProtocolCardStatusCount (DbDataReader reader)
        {
            if (!reader.IsDBNull(0)) Undefined= reader.GetInt32(0);
            if (!reader.IsDBNull(1)) Pending  = reader.GetInt32(1);
            if (!reader.IsDBNull(2)) Changed  = reader.GetInt32(2);
            if (!reader.IsDBNull(3)) Canceled = reader.GetInt32(3);
            if (!reader.IsDBNull(4)) Error    = reader.GetInt32(4);
        }
    }
}
