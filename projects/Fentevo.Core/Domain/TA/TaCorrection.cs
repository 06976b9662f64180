using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Fentevo.DomainMapper;
using Fentevo.FentevoLib.Utils;

namespace Fentevo.Domain.TA
{
    /// <summary>
    /// TA correction detail
    /// </summary>
    [DataContract]
    [DBTable()]
    public class TaCorrectionDetail
    {
        /// <summary>
        /// Works with serialization
        /// </summary>
        public TaCorrectionDetail() { }

        /// <summary>
        /// Internal id
        /// </summary>
        [DataMember()]
        [PrimaryKey()]
        public int Id { get; set; }

        /// <summary>
        /// Internal TA correction id
        /// </summary>
        [DataMember()]
        [Property(ForeignKey = typeof(TaCorrection), Index = "IX_TaCorrDet_TaCorrectionId")]
        public Int32 TaCorrectionId { get; set; }

        /// <summary>
        /// Type of detail - Edit, Delete or Insert
        /// </summary>
        [IgnoreDataMember()]
        [Property()]
        public TaCorrectionDetailAction Action { get; set; }

        /// <summary>
        /// Type of detail - Edit, Delete or Insert
        /// </summary>
        [DataMember(Name = "Action")]
        public string ActionJSON
        {
            // Action is exchanged by member name, e.g. "Delete", not by its number.
            get { return Action.ToString(); }
            // Case-sensitive parse: "delete" or an unknown name throws during deserialisation.
            set { Action = (TaCorrectionDetailAction)Enum.Parse(typeof(TaCorrectionDetailAction), value); }
        }

        /// <summary>
        /// Internal id of old hardware event (on place for detail TaCorrectionDetailAction == Delete)
        /// </summary>
        [DataMember()]
        [Property(ForeignKey = typeof(HardwareEvent), Index = "IX_TaCorrDet_OldHwEventId")]
        public Int32? OldHardwareEventId { get; set; }

        /// <summary>
        /// Internal id of new hardware event (on place for detail TaCorrectionDetailAction == Edit | Insert)
        /// </summary>
        [DataMember()]
        [Property(ForeignKey = typeof(HardwareEvent), Index = "IX_TaCorrDet_NewHwEventId")]
        public Int32? NewHardwareEventId { get; set; }

        /// <summary>
        /// Internal id of place
        /// </summary>
        [DataMember()]
        [Property(ForeignKey = typeof(Place), Index = "IX_TaCorrDet_PlaceId")]
        public Int32? PlaceId { get; set; }

        /// <summary>
        /// Name of place
        /// </summary>
        [DataMember()]
        public String PlaceName { get; set; }

        /// <summary>
        /// KeyCode of user from TA section
        /// </summary>
        [DataMember()]
        [Property()]
        public Int32 KeyCode { get; set; }

        /// <summary>
        /// Card number
        /// </summary>
        [DataMember()]
        [Property()]
        public string CardNumber { get; set; }

        /// <summary>
        /// Hardware event time.
        /// </summary>
        [IgnoreDataMember()]
        [Property()]
        public DateTime EventTime { get; set; }

        /// <summary>
        /// Hardware event time in ISO 8601 format without time zone (YYYY-MM-DDThh:mm:ss)
        /// </summary>
        [DataMember(Name = "EventTime")]
        public String EventTimeJSON
        {
            // Seconds precision only; milliseconds of the hardware event are lost on the way to
            // the client and back.
            get { return EventTime.ToString("s"); }
            // Parsed with the current culture; a null or malformed value throws.
            set { EventTime = DateTime.Parse(value); }
        }
    }

    /// <summary>
    /// Represents TA correction requested by user
    /// </summary>
    [DataContract]
    [DBTable()]
    public class TaCorrection
    {
        /// <summary>
        /// Works with serialization
        /// </summary>
        public TaCorrection()
        {
            // Details starts as an empty list so callers can add items without a null check; a
            // deserialiser that assigns the member may still replace it.
            Details = new List<TaCorrectionDetail>();
        }

        /// <summary>
        /// Internal id
        /// </summary>
        [DataMember()]
        [PrimaryKey()]
        public int Id { get; set; }

        /// <summary>
        /// User to which this TA correction belongs to
        /// </summary>
        [DataMember()]
        [Property(ForeignKey = typeof(User), Index = "IX_TaCorr_UserId")]
        public Int32 UserId { get; set; }

        /// <summary>
        /// User's last name
        /// </summary>
        [DataMember()]
        public String Lastname { get; set; }

        /// <summary>
        /// User's first name
        /// </summary>
        [DataMember()]
        public string Firstname { get; set; }

        /// <summary>
        /// Third addressee id (Not used now, reserved for future sick leaves)
        /// </summary>
        [DataMember()]
        [Property(ForeignKey = typeof(User), Index = "IX_TaCorr_ThirdAddresseeId")]
        public Int32? ThirdAddresseeId { get; set; }

        /// <summary>
        /// Start day for which this TA correction is requested
        /// </summary>
        [IgnoreDataMember()]
        [Property()]
        public DateTime StartDay { get; set; }

        /// <summary>
        /// Start day of the TA correction, serialized as string in format: 'YYYY-MM-DDThh:mm:ss' (ISO 8601)
        /// </summary>
        [DataMember(Name = "StartDay")]
        public String StartDayJSON
        {
            get
            {
                // Serialised in the sortable "s" pattern without zone information.
                return StartDay.ToString("s");
            }
            set
            {
                // Throws on null or unparsable input, as the other date setters do.
                StartDay = DateTime.Parse(value);
            }
        }

        /// <summary>
        /// Internal statuts of TA correction
        /// </summary>
        [IgnoreDataMember()]
        [Property()]
        public AnnounceStatus Status { get; set; }

        /// <summary>
        /// Status of TA correction serialized to json (DraftByUser/DraftByAdministrator/WaitingForApproval/Approved/Rejected)
        /// </summary>
        [DataMember(Name = "Status")]
        public String StatusJSON
        {
            // Exchanged by enum member name, matching the status strings listed in the summary.
            get { return Status.DeclaredName(); }
            // Case-sensitive parse that throws on unknown names or null.
            set { Status = (AnnounceStatus)Enum.Parse(typeof(AnnounceStatus), value); }
        }


        /// <summary>
        /// Who requested the TA correction - internal id
        /// </summary>
        [DataMember()]
        [Property(ForeignKey = typeof(User), Index = "IX_TaCorr_RequestedBy")]
        public int? RequestedBy { get; set; }

        /// <summary>
        /// Lastname of person that requested - user or admin
        /// </summary>
        [DataMember()]
        public string RequestedLastname { get; set; }

        /// <summary>
        /// Name of person that requested - user or admin
        /// </summary>
        [DataMember()]
        public string RequestedFirstname { get; set; }

        /// <summary>
        /// When the TA correction has been requested. In database.
        /// </summary>
        [IgnoreDataMember()]
        [Property()]
        public DateTime RequestedAt { get; set; }

        /// <summary>
        /// Date when the TA correction has been requested, serialized as string in format: 'YYYY-MM-DDThh:mm:ss' (ISO 8601)
        /// </summary>
        [DataMember(Name = "RequestedAt")]
        public String RequestedAtJSON
        {
            get
            {
                // A default value is written as 0001-01-01T00:00:00.
                return RequestedAt.ToString("s");
            }
            set
            {
                // Null or malformed text throws.
                RequestedAt = DateTime.Parse(value);
            }
        }

        /// <summary>
        /// Comment for TA correction request
        /// </summary>
        [DataMember()]
        [Property()]
        public string RequestedComment { get; set; }

        /// <summary>
        /// e-Mail recipients for notifications (separated by ;)
        /// </summary>
        [DataMember()]
        [Property()]
        public string RequestedRecipients { get; set; }


        /// <summary>
        /// Who processed the TA correction - internal id
        /// </summary>
        [DataMember()]
        [Property(ForeignKey = typeof(User), Index = "IX_TaCorr_ProcessedBy")]
        public int? ProcessedBy { get; set; }

        /// <summary>
        /// Lastname of administrator that processed this correction from admin. panel
        /// </summary>
        [DataMember()]
        public string ProcessedLastname { get; set; }

        /// <summary>
        /// Name of administrator that processed this correction from admin. panel
        /// </summary>
        [DataMember()]
        public string ProcessedFirstname { get; set; }

        /// <summary>
        /// When the TA correction has been processed - database
        /// </summary>
        [IgnoreDataMember()]
        [Property()]
        public DateTime ProcessedAt { get; set; }

        /// <summary>
        /// Date when the TA correction has been processed, serialized as string in format: 'YYYY-MM-DDThh:mm:ss' (ISO 8601)
        /// </summary>
        [DataMember(Name = "ProcessedAt")]
        public String ProcessedAtJSON
        {
            get
            {
                // Written even when the correction has not been processed, then as the default
                // date.
                return ProcessedAt.ToString("s");
            }
            set
            {
                // Null or malformed text throws.
                ProcessedAt = DateTime.Parse(value);
            }
        }

        /// <summary>
        /// Comment for TA correction processing - admin panel
        /// </summary>
        [DataMember()]
        [Property()]
        public string ProcessedComment { get; set; }

        /// <summary>
        /// e-Mail recipients for notifications (separated by ;) - admin panel
        /// </summary>
        [DataMember()]
        [Property()]
        public string ProcessedRecipients { get; set; }

        /// <summary>
        /// Used internally
        /// </summary>
        [IgnoreDataMember()]
        public string ProcessedIPAddress { get; set; }


        /// <summary>
        /// If logged-in administrator can approve TA correction request
        /// </summary>
        [DataMember()]
        public bool CanApprove { get; set; }

        /// <summary>
        /// If logged-in administrator can reject TA correction request
        /// </summary>
        [DataMember()]
        public bool CanReject { get; set; }

        /// <summary>
        /// If logged-in administrator can cancel TA correction request
        /// </summary>
        [DataMember()]
        public bool CanCancel { get; set; }

        /// <summary>
        /// List of details - corrections, insertions, etc.
        /// </summary>
        [DataMember()]
        public List<TaCorrectionDetail> Details { get; set; }
    }
}
