/*
 * Defines the wire shapes for front-desk visitor operations. XmlSerializer fills the request
 * classes from XML attributes and elements. The response classes extend ServiceResponseBase with
 * visitor lists and per-operation status codes. Each response constructor presets a success status
 * and message, so a handler only overwrites them when something fails. The one DataContract
 * response pages active visitors for JSON and rewrites unset visitor dates whenever its list is
 * read.
 */
using Fentevo.Domain;
using Fentevo.Rest.Shared.Responses;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Web;
using System.Xml.Serialization;

namespace Fentevo.Rest.Services.AddonModules.FrontDesk
{
    /// <summary>
    /// Paged JSON envelope for active visitors, serialized through data contract attributes rather
    /// than the XML attributes used below, so only DataMember members are written.
    /// </summary>
    [DataContract]
    public class ActiveVisitorsJsonPagedResponse : ServiceResponseBase
    {
        [DataMember]
        public int iTotalRecords { get; set; }

        [DataMember]
        public int iTotalDisplayRecords { get; set; }

        [DataMember]
        public int sEcho { get; set; }

        /// <summary>
        /// Only the getter has logic; the setter stores the array as given, so date normalization
        /// happens when the list is read, typically at serialization, not on assignment.
        /// </summary>
        [DataMember]
        public ActiveVisitor[] aaData
        {
            get
            {
                // A null array is walked as an empty one, so reading aaData does not throw on an
                // unset list.
                foreach (ActiveVisitor visitor in visitors ?? new ActiveVisitor[0])
                {

                    // A date still at DateTime.MinValue is replaced by MinValue converted to UTC,
                    // giving it Utc kind so the JSON serializer is not left to convert a local
                    // minimum date itself. The == test compares ticks and ignores kind, so a
                    // visitor can be rewritten again on a later read.
                    if (visitor.BirthDate == DateTime.MinValue)
                        visitor.BirthDate = DateTime.MinValue.ToUniversalTime();

                    if (visitor.TimeIn == DateTime.MinValue)
                        visitor.TimeIn = DateTime.MinValue.ToUniversalTime();

                    if (visitor.TimeOut == DateTime.MinValue)
                        visitor.TimeOut = DateTime.MinValue.ToUniversalTime();

                    if (visitor.LastChange == DateTime.MinValue)
                        visitor.LastChange = DateTime.MinValue.ToUniversalTime();
                }

                // The ActiveVisitor objects are modified in place, so every holder of the same
                // instances sees the rewritten dates; a null array comes back as null, not empty.
                return visitors;
            }

            set
            {
                visitors = value;
            }
        }

        private ActiveVisitor[] visitors;
    }

    [XmlRoot("jam_frontdesk_accesses_response")]
    public class AddonFrontDeskAccessesResponse : ServiceResponseBase
    {
        public const int StatusSuccess = 0;
        public const int StatusInvalidSession = -1;

        /// <summary>
        /// Starts in the success state; StatusInvalidSession is the only failure code this response
        /// defines.
        /// </summary>
        public AddonFrontDeskAccessesResponse()
        {
            this.Status = StatusSuccess;
            this.Message = "Success";
        }

        [XmlElement("visitoraccesses")]
        public List<AccessesCollection> VisitorAccesses { get; set; }
    }

    [XmlRoot("jam_frontdesk_activevisitors_response")]
    public class AddonFrontDeskActiveVisitorsResponse : ServiceResponseBase
    {
        public const int StatusSuccess = 0;
        public const int StatusInvalidSession = -1;
        /// <summary>
        /// Codes are local to each response type: the add-visitor response gives InsufficientRights
        /// the value -10.
        /// </summary>
        public const int InsufficientRights = -2;

        public AddonFrontDeskActiveVisitorsResponse()
        {
            this.Status = StatusSuccess;
            this.Message = "Success";
            // Translated is set here but not by the accesses response constructor above.
            this.Translated = true;
        }

        [XmlElement("activevisitors")]
        public List<ActiveVisitor> ActiveVisitors { get; set; }
    }

    /// <summary>
    /// Visitor data arrives as attributes of the root element, while reservation guest ids,
    /// announce data and meals are child elements. No list is created by the constructor, so an
    /// absent element leaves it null.
    /// </summary>
    [XmlRoot("jam_frontdesk_addvisitor_request")]
    public class AddonFrontDeskAddVisitorRequest
    {
        public AddonFrontDeskAddVisitorRequest() { }
        
        [XmlAttribute("visitorid")]
        public int VisitorId { get; set; }
        [XmlAttribute("lastname")]
        public string Lastname { get; set; }
        [XmlAttribute("firstname")]
        public string Firstname { get; set; }
        [XmlAttribute("picture")]
        public string Picture { get; set; }
        [XmlAttribute("documentnumber")]
        public string DocumentNumber { get; set; }
        /// <summary>
        /// Enum attributes must hold an enum member name, otherwise deserialization fails.
        /// </summary>
        [XmlAttribute("document")]
        public DocumentType Document { get; set; }
        [XmlAttribute("address")]
        public string Address { get; set; }
        [XmlAttribute("city")]
        public string City { get; set; }
        [XmlAttribute("postcode")]
        public string PostCode { get; set; }
        [XmlAttribute("country")]
        public string Country { get; set; }
        /// <summary>
        /// DateTime attributes are not nullable: if omitted they stay at DateTime.MinValue, the
        /// same value the JSON response above rewrites.
        /// </summary>
        [XmlAttribute("birthdate")]
        public DateTime BirthDate { get; set; }
        [XmlAttribute("visittoid")]
        public int visitoid { get; set; }
        [XmlAttribute("visitto")]
        public string visitto { get; set; }
        [XmlAttribute("company")]
        public string Company { get; set; }
        [XmlAttribute("comments")]
        public string Comments { get; set; }
        [XmlAttribute("card")]
        public string Card { get; set; }
        [XmlAttribute("timein")]
        public DateTime TimeIn { get; set; }
        [XmlAttribute("timeout")]
        public DateTime TimeOut { get; set; }
        [XmlAttribute("accessgroup")]
        public int AccessGroup { get; set; }
        [XmlAttribute("visitortype")]
        public ActiveVisitorType VisitorType { get; set; }
        [XmlAttribute("sourcecard")]
        public string SourceCard { get; set; }
        /// <summary>
        /// Written as a wrapper element holding one ReservationGuestId element per id.
        /// </summary>
        [XmlArray]
        [XmlArrayItem("ReservationGuestId")]
        public List<int> ReservationGuestIds { get; set; }
        [XmlAttribute]
        public int GroupReservationId { get; set; }

        [XmlElement]
        public HotelReservation AnnounceData { get; set; }

        [XmlArray]
        public List<HotelReservationGuestMeal> SelectedMeals { get; set; }
    }

    /// <summary>
    /// Failure codes -1 to -12 belong to adding a visitor. Success is the literal 0 set in the
    /// constructor, with no named constant.
    /// </summary>
    [XmlRoot("jam_frontdesk_addvisitor_response")]
    public class AddonFrontDeskAddVisitorResponse : ServiceResponseBase
    {
        public const int StatusInvalidSession = -1;
        public const int StatusErrorAddingVistor = -2;
        public const int StatusWrongTimeIn = -3;
        public const int StatusMissingData = -4;
        public const int InvalidLicense = -5;
        public const int InvalidCard = -6;
        public const int StatusNotFrontDeskCard = -7;
        public const int UnknownUser = -8;
        public const int UserWithoutGroup = -9;
        public const int InsufficientRights = -10;
        public const int UnknownReservationGuest = -11;
        public const int InvalidReservationGuestStatus = -12;

        public AddonFrontDeskAddVisitorResponse()
        {
            Status = 0;
            Message = "Success";
        }

        /// <summary>
        /// Stays 0 unless a handler assigns it.
        /// </summary>
        [XmlElement]
        public int GroupAnnounceId { get; set; }
    }

    [XmlRoot("jam_frontdesk_frequentvisitors_request")]
    public class AddonFrontDeskFrequentVisitorsRequest
    {
        public AddonFrontDeskFrequentVisitorsRequest() { }

        [XmlAttribute("searchlastname")]
        public string SearchLastname { get; set; }
        [XmlAttribute("searchfirstname")]
        public string SearchFirstname { get; set; }
    }

    [XmlRoot("jam_frontdesk_frequentvisitors_response")]
    public class AddonFrontDeskFrequentVisitorsResponse : ServiceResponseBase
    {
        public const int StatusSuccess = 0;
        public const int StatusInvalidSession = -1;
        public const int InsufficientRights = -2;

        /// <summary>
        /// Same defaults as the active-visitors response: success, a Success message and Translated
        /// set before any handler runs.
        /// </summary>
        public AddonFrontDeskFrequentVisitorsResponse()
        {
            this.Status = AddonFrontDeskFrequentVisitorsResponse.StatusSuccess;
            this.Message = "Success";
            this.Translated = true;
        }

        [XmlElement("visitors")]
        public List<Visitor> Visitors { get; set; }
    }
}
