/*
 * Describes a visitor or guest currently on site. Each visitor is stored in a table that is also
 * used in mobile, and is serialized as an activevisitor element. Extra cards and extra services
 * live in two companion tables, linked back through ActiveVisitorId. They travel with the visitor
 * as XML element lists. Several read-only display properties, such as the room name, the access
 * group name and the combined name, are computed from lookups or fields. Their setters are empty,
 * so incoming values are discarded on deserialization.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using Fentevo.DomainMapper;
using Fentevo.FentevoLib.Definitions;
using PelmeRia;

namespace Fentevo.Domain
{
    [DBTableAttribute(UsedInMobile = true)]
    [XmlRoot("activevisitor")]
    public class ActiveVisitor
    {
        /// <summary>
        /// Both child lists start out empty rather than null, so code can add items straight after
        /// construction.
        /// </summary>
        public ActiveVisitor()
        {
            GuestAddititonalCards = new List<ActiveVisitorsAdditionalCards>();
            GuestAdditionalServices = new List<ActiveVisitorService>();
        }

        [XmlAttribute("id")]
        [PrimaryKey]
        public int Id { get; set; }


        [PropertyAttribute()]
        [XmlAttribute("visitorid")]
        [DataMember]
        public int VisitorId { get; set; }

        [PropertyAttribute()]
        [XmlAttribute("lastname")]
        [DataMember]
        public string Lastname { get; set; }

        [PropertyAttribute()]
        [XmlAttribute("firstname")]
        [DataMember]
        public string Firstname { get; set; }

        [PropertyAttribute()]
        [XmlAttribute("picture")]
        [DataMember]
        public string Picture { get; set; }

        [PropertyAttribute()]
        [XmlAttribute("documentnumber")]
        [DataMember]
        public string DocumentNumber { get; set; }

        [PropertyAttribute()]
        [XmlAttribute("document")]
        [DataMember]
        public DocumentType Document { get; set; }

        [PropertyAttribute()]
        [XmlAttribute("address")]
        [DataMember]
        public string Address { get; set; }

        [PropertyAttribute()]
        [XmlAttribute("city")]
        [DataMember]
        public string City { get; set; }

        [PropertyAttribute()]
        [XmlAttribute("postcode")]
        [DataMember]
        public string PostCode { get; set; }

        [PropertyAttribute()]
        [XmlAttribute("country")]
        [DataMember]
        public string Country { get; set; }

        [PropertyAttribute()]
        [XmlAttribute("birthdate")]
        [DataMember]
        public DateTime BirthDate { get; set; }


        /// <summary>
        /// Both the id and the name of the visit target are stored, under the XML names visittoid
        /// and visitto.
        /// </summary>
        [PropertyAttribute()]
        [XmlAttribute("visittoid")]
        [DataMember]
        public int visitoid { get; set; }

        [PropertyAttribute()]
        [XmlAttribute("visitto")]
        [DataMember]
        public string visitto { get; set; }

        [PropertyAttribute()]
        [XmlAttribute("company")]
        [DataMember]
        public string Company { get; set; }

        [PropertyAttribute()]
        [XmlAttribute("comments")]
        [DataMember]
        public string Comments { get; set; }

        /// <summary>
        /// Card and the check-in and check-out times are indexed, so lookups by card or by time
        /// range can use those indexes.
        /// </summary>
        [PropertyAttribute(Index = "IX_ActiveVisitors_Card")]
        [XmlAttribute("card")]
        [DataMember]
        public string Card { get; set; }

        [PropertyAttribute(Index = "IX_ActiveVisitors_TimeIn")]
        [XmlAttribute("timein")]
        [DataMember]
        public DateTime TimeIn { get; set; }

        [PropertyAttribute(Index = "IX_ActiveVisitors_TimeOut")]
        [XmlAttribute("timeout")]
        [DataMember]
        public DateTime TimeOut { get; set; }

        [PropertyAttribute()]
        [XmlAttribute("accessgroup")]
        [DataMember]
        public int AccessGroup { get; set; }

        [PropertyAttribute()]
        [XmlAttribute("presentstatus")]
        [DataMember]
        public bool PresentStatus { get; set; }


        [PropertyAttribute()]
        [XmlAttribute("visitortype")]
        [DataMember]
        public ActiveVisitorType VisitorType { get; set; }


        [PropertyAttribute()]
        [XmlAttribute]
        [DataMember]
        public string Email { get; set; }

        [PropertyAttribute()]
        [XmlAttribute]
        [DataMember]
        public string Phone { get; set; }
        [PropertyAttribute()]
        [XmlAttribute]
        [DataMember]
        public int GuestRoomId { get; set; }
        /// <summary>
        /// The column default of -1 applies when no card type is written.
        /// </summary>
        [PropertyAttribute(Default ="-1")]
        [XmlAttribute]
        [DataMember]
        public UserIDType CardType { get; set; }

        [PropertyAttribute()]
        [XmlAttribute]
        [DataMember]
        public int GuestGroupResevationId { get; set; }
        [PropertyAttribute()]
        [XmlAttribute]
        [DataMember]
        public DateTime LastChange { get; set; }
        [PropertyAttribute()]
        [XmlAttribute]
        [DataMember]
        public int ReservationId { get; set; }

        /// <summary>
        /// Returns an empty string when GuestRoomId is 0 or negative, or when the room is not
        /// found. The empty setter lets XML round-trips succeed without storing anything.
        /// </summary>
        [XmlAttribute]
        [DataMember]
        public string GuestRoomName
        {
            get
            {
                if (GuestRoomId > 0)
                {
                    var room = FentevoObjectCollection<HotelRoom>.GetIfSet(GuestRoomId);
                    if (room != null)
                        return room.Name;
                }
                return string.Empty;
            }
            set
            {
            }
        }
        /// <summary>
        /// Unlike GuestRoomName, this property has no positive-id guard and relies only on GetIfSet
        /// returning null. In that case it returns an empty string.
        /// </summary>
        [XmlAttribute]
        [DataMember]
        public string AccessGroupName
        {
            get
            {
                var access = FentevoObjectCollection<AccessesCollection>.GetIfSet(AccessGroup);
                if (access != null)
                    return access.Name;
                else
                    return string.Empty;
            }
            set
            {
            }
        }

        /// <summary>
        /// CardUserName and CardUserDepartment carry no PropertyAttribute. Unlike the stored fields
        /// above, they are not mapped as columns.
        /// </summary>
        [XmlAttribute]
        [DataMember]
        public string CardUserName { get; set; }
        [XmlAttribute]
        [DataMember]
        public string CardUserDepartment { get; set; }

        /// <summary>
        /// This list holds the additional card rows whose ActiveVisitorId matches this visitor. It
        /// carries no PropertyAttribute, so it is filled separately from the visitor row.
        /// </summary>
        [XmlElement]
        [DataMember]
        public List<ActiveVisitorsAdditionalCards> GuestAddititonalCards { get; set; }

        [XmlElement]
        [DataMember]
        public List<ActiveVisitorService> GuestAdditionalServices { get; set; }


        /// <summary>
        /// Joins the two names with a space when both are present. For example, Lastname "X" and
        /// Firstname "Y" give "X Y", and only Lastname "X" gives "X". It falls back to an empty
        /// string when both are null or empty.
        /// </summary>
        [XmlElement]
        [DataMember]
        public string LastAndFirstName
        {
            get
            {
                bool last = !string.IsNullOrEmpty(Lastname);
                bool first = !string.IsNullOrEmpty(Firstname);

                if (last && first)
                    return Lastname + " " + Firstname;
                else if (last && !first)
                    return Lastname;
                else if (!last && first)
                    return Firstname;
                return string.Empty;
            }
            set
            { }
        }
    }

    /// <summary>
    /// Each row is an extra card issued to one active visitor, tagged with its guest card type.
    /// </summary>
    [DBTableAttribute(Table = "ActiveVisitorsAdditionalCards", UsedInMobile = true)]
    [XmlRoot]
    [DataContract]
    public class ActiveVisitorsAdditionalCards
    {
        public ActiveVisitorsAdditionalCards() { }
        [XmlAttribute]
        [DataMember]
        [PrimaryKey]
        public int Id { get; set; }
        [XmlAttribute]
        [DataMember]
        [PropertyAttribute]
        public int ActiveVisitorId { get; set; }
        [XmlAttribute]
        [DataMember]
        [PropertyAttribute]
        public string Card { get; set; }
        [XmlAttribute]
        [DataMember]
        [PropertyAttribute]
        public GuestCardTypes CardType { get; set; }
    }

    /// <summary>
    /// Each row attaches one additional service to an active visitor. ObjectId is interpreted
    /// together with Type.
    /// </summary>
    [DBTableAttribute(UsedInMobile = true)]
    [XmlRoot]
    public class ActiveVisitorService
    {
        [PrimaryKey]
        [XmlAttribute]
        public int Id { get; set; }
        [PropertyAttribute()]
        [XmlAttribute]
        public int ActiveVisitorId { get; set; }
        [PropertyAttribute()]
        [XmlAttribute]
        public HotelAdditionalServiceType Type { get; set; }
        [PropertyAttribute()]
        [XmlAttribute]
        public int ObjectId { get; set; }
    }
}
