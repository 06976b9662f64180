using Fentevo.DomainMapper;
using Fentevo.FentevoLib.Definitions;
using System.Runtime.Serialization;
using System;
using System.Text.Json.Serialization;
using Fentevo.FentevoLib.Utils;

namespace Fentevo.Domain.TA
{
    /// <summary>
    /// Represents a announce of presence(DomainMapper object).
    /// </summary>
    [DataContract]
    [DBTable()]
    public class PresenceAnnounce
    {
        /// <summary>
        /// Id. 
        /// </summary>
        [DataMember()]
        [PrimaryKey]
        public int Id { get; set; }
        /// <summary>
        ///  User's id (for whom the pre-announce is).
        /// </summary>
        [DataMember()]
        [Property(Index= "IX_PresenceAnnounces_UserId")]
        public int UserId { get; set; }
        /// <summary>
        /// User's name.
        /// </summary>
        [DataMember()]
        public String Firstname { get; set; }
        /// <summary>
        /// User's surname 
        /// </summary>
        [DataMember()]
        public String Lastname { get; set; }
        /// <summary>
        /// User's stay begining.
        /// </summary>
        [Property(Index= "IX_PresenceAnnounces_DateFrom")]
        public DateTime DateFrom { get; set; }
        /// <summary>
        /// User's stay end.
        /// </summary>
        [Property(Index= "IX_PresenceAnnounces_DateTo")]
        public DateTime DateTo { get; set; }
        /// <summary>
        /// Administrator's id (that processed the pre-announce).  
        /// </summary>
        [DataMember()]
        [Property(Index= "IX_PresenceAnnounces_ProcBy")]
        public int ProcessedBy { get; set; }
        /// <summary>
        /// Administrator's name. 
        /// </summary>
        [DataMember()]
        [Property()]
        public String PFirstname { get; set; }
        /// <summary>
        /// Administrator's surname.
        /// </summary>
        [DataMember()]
        [Property()]
        public String PLastname { get; set; }
        /// <summary>
        /// Pre-announce status.
        /// </summary>
        /// <seealso cref="AnnounceStatus"/>
        [JsonIgnore()]
        [Property()]
        public AnnounceStatus Status { get; set; }
        /// <summary>
        /// Only System.Text.Json reads this name; the member has no DataMember, so data-contract
        /// serialisation skips both Status and StatusJSON.
        /// </summary>
        [JsonPropertyName("Status")]
        public String StatusJSON
        {
            get
            {
                // Status is exchanged as the enum member name.
                return Status.DeclaredName();
            }
            set
            {
                // Case-sensitive parse that throws on an unknown name or null.
                Status = (AnnounceStatus)Enum.Parse(typeof(AnnounceStatus), value);
            }
        }
            /// <summary>
            /// Date when the pre-announce was requested.
            /// </summary>
        [Property()]
        public DateTime DateRequested { get; set; }

        /// <summary>
        /// Date when the pre-announce was processed.
        /// </summary>
        [Property()]
        public DateTime DateProcesed { get; set; }
        /// <summary>
        /// Selected Category, id.
        /// </summary>
        [DataMember()]
        [Property(Index = "IX_PresenceAnnounces_StatId")]
        public int StatisticId { get; set; }
        /// <summary>
        /// Notes.
        /// </summary>
        [DataMember()]
        [Property()]
        public string Notes { get; set; }
        /// <summary>
        /// Comment to announce.
        /// </summary>
        [DataMember()]
        [Property()]
        public string AnnounceComment { get; set; }
        /// <summary>
        /// ThirdAddressee id (Not used now, reserved for future sick leaves).
        /// </summary>
        [DataMember()]
        [Property(Index= "IX_PresenceAnnounces_3rdAddrId")]
        public int ThirdAddresseeId { get; set; }
        /// <summary>
        /// RequestedBy administrator id.
        /// </summary>
        [DataMember()]
        [Property(Index= "IX_PresenceAnnounces_ReqBy")]
        public int RequestedBy { get; set; }
        /// <summary>
        /// RequestedBy administrator's name. 
        /// </summary>
        [DataMember()]
        public String RFirstname { get; set; }
        /// <summary>
        /// RequestedBy administrator's surname.
        /// </summary>
        [DataMember()]
        public String RLastname { get; set; }
        /// <summary>
        /// true if the announce can be approved by the viewer (FentevoAdministrator). Otherwise false.
        /// </summary>
        [DataMember()]
        public bool CanApprove { get; set; }
        /// <summary>
        /// true if the announce can be rejected by the viewer (FentevoAdministrator). Otherwise false.
        /// </summary>
        [DataMember()]
        public bool CanReject { get; set; }
        /// <summary>
        /// true if the announce can be canceled by the viewer (FentevoAdministrator). Otherwise false.
        /// </summary>
        [DataMember()]
        public bool CanCancel { get; set; }
        /// <summary>
        /// e-Mail recipients when announce status is changed. 
        /// </summary>
        [DataMember()]
        [Property()]
        public string Recipients { get; set; }
        /// <summary>
        /// true if the absence should be not taken into account (overtime, business trip, etc.). Otherwise false.
        /// </summary>
        [DataMember()]
        [Property()]
        public bool IgnoreInTA { get; set; }

        /// <summary>
        /// Unique identifier for iCalendar
        /// </summary>
        [IgnoreDataMember()]
        [Property()]
        public string IcsGuid { get; set; }

        /// <summary>
        /// Incremental part of unique identifier for iCalendar
        /// </summary>
        [IgnoreDataMember()]
        [Property()]
        public int? IcsSequence { get; set; }


        /// <summary>
        /// Constructor. Need for (de)serialization.
        /// </summary>
        public PresenceAnnounce() { }
    }
}
