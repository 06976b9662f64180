using Fentevo.DomainMapper;
using Fentevo.FentevoLib.Definitions;
using System.Runtime.Serialization;
using System;
using Fentevo.FentevoLib.Utils;

namespace Fentevo.Domain.TA
{
    /// <summary>
    /// Represents a day off (DomainMapper object).
    /// </summary>
    [DataContract]
    [DBTable()]
    public class OvertimeAnnounce
    {
        /// <summary>
        /// Constructor (for (de)serialization compatibility)
        /// </summary>
        public OvertimeAnnounce() { }

        /// <summary>
        /// Id.
        /// </summary>
        [DataMember()]
        [PrimaryKey()]
        public int Id { get; set; }

        /// <summary>
        /// User id (for whom the day off is)
        /// </summary>
        [DataMember()]
        [Property(ForeignKey = typeof(User), Index = "IX_OtAnn_UserId")]
        public int UserId { get; set; }

        /// <summary>
        /// User's surname
        /// </summary>
        [DataMember()]
        public string Lastname { get; set; }

        /// <summary>
        /// User's name.
        /// </summary>
        [DataMember()]
        public string Firstname { get; set; }

        /// <summary>
        /// Used internally
        /// </summary>
        [IgnoreDataMember()]
        [Property()]
        public DateTime FromTime { get; set; }

        /// <summary>
        /// User's day off beginning
        /// </summary>
        [DataMember(Name = "FromTime")]
        public String FromTimeJSON
        {
            // The "s" format drops the time zone and fractional seconds, e.g. 2024-03-01T08:30:00;
            // the DateTime Kind is not carried to the client.
            get { return FromTime.ToString("s"); }
            // DateTime.Parse uses the current culture and throws on null or unparsable text, which
            // fails deserialisation of the whole object.
            set { FromTime = DateTime.Parse(value); }
        }

        /// <summary>
        /// Used internally
        /// </summary>
        [IgnoreDataMember()]
        [Property()]
        public DateTime ToTime { get; set; }

        /// <summary>
        /// User's day off ending,
        /// </summary>
        [DataMember(Name = "ToTime")]
        public String ToTimeJSON
        {
            // Serialised the same way as FromTime, sortable pattern without zone or milliseconds.
            get { return ToTime.ToString("s"); }
            // Same parsing rules as FromTimeJSON: a null or malformed value throws.
            set { ToTime = DateTime.Parse(value); }
        }

        /// <summary>
        /// Day off duration (in seconds)
        /// </summary>
        [Property()]
        public int Duration { get; set; }

        /// <summary>
        /// <para> KeyCode of user's section. </para>
        /// <para> Differs from permit's keycode that check group can change it.</para>
        /// <para> It is used for checking removal entries from the TA</para>
        /// </summary>
        [Property()]
        public int KeyCode { get; set; }

        /// <summary>
        /// true if the day off has been already used otherwise false.
        /// </summary>
        [Property()]
        public bool Used { get; set; }

        /// <summary>
        /// Used internally
        /// </summary>
        [IgnoreDataMember()]
        [Property()]
        public AnnounceStatus Status { get; set; }

        /// <summary>
        /// Used with JSON. Value of enum AnnounceStatus in string format (DraftByUser/DraftByAdministrator/WaitingForApproval/Approved/Rejected)
        /// </summary>
        [DataMember(Name = "Status")]
        public String StatusJSON
        {
            // Status travels as the enum member name so the client never depends on the numeric
            // values.
            get
            {
                return Status.DeclaredName();
            }
            set
            {
                // Enum.Parse is case-sensitive here and throws on an unknown name or null; a
                // numeric string is also accepted and may yield a value with no named member.
                Status = (AnnounceStatus)Enum.Parse(typeof(AnnounceStatus), value);
            }
        }

        /// <summary>
        /// The person that requested the day off (can be user or administrator)
        /// </summary>
        [DataMember()]
        [Property(ForeignKey = typeof(User), Index = "IX_OtAnn_RequestedBy")]
        public int? RequestedBy { get; set; }

        /// <summary>
        /// [the person's surname that requested] (can be user or administrator)
        /// </summary>
        [DataMember()]
        public string RequestedLastname { get; set; }

        /// <summary>
        /// [the person's name that requested] (can be user or administrator)
        /// </summary>
        [DataMember()]
        public string RequestedFirstname { get; set; }

        /// <summary>
        /// Used internally
        /// </summary>
        [IgnoreDataMember()]
        [Property()]
        public DateTime RequestedAt { get; set; }

        /// <summary>
        /// Date when the day off was requested (yyyy-mm-ddThh:mm:ss)
        /// </summary>
        [DataMember(Name = "RequestedAt")]
        public String RequestedAtJSON
        {
            // A default RequestedAt serialises as 0001-01-01T00:00:00 rather than being omitted.
            get { return RequestedAt.ToString("s"); }
            // Parsing throws on null or bad text, so the client must always send this member in a
            // parsable form.
            set { RequestedAt = DateTime.Parse(value); }
        }

        /// <summary>
        /// Comment for day off request
        /// </summary>
        [DataMember()]
        [Property()]
        public string RequestedComment { get; set; }


        /// <summary>
        /// E-Mail recipients if day off is approved/rejected/cancelled (separated by ;)
        /// </summary>
        [DataMember()]
        [Property()]
        public string RequestedRecipients { get; set; }


        /// <summary>
        /// The person that processed the day off (can be user or administrator)
        /// </summary>
        [DataMember()]
        [Property(ForeignKey = typeof(User), Index = "IX_OtAnn_ProcessedBy")]
        public int? ProcessedBy { get; set; }

        /// <summary>
        /// [the person's surname that processed the day off] (can be user or administrator)
        /// </summary>
        [DataMember()]
        public string ProcessedLastname { get; set; }

        /// <summary>
        /// [the person's name that processed the day off] (can be user or administrator)
        /// </summary>
        [DataMember()]
        public string ProcessedFirstname { get; set; }

        /// <summary>
        /// Used internally
        /// </summary>
        [IgnoreDataMember()]
        [Property()]
        public DateTime ProcessedAt { get; set; }

        /// <summary>
        /// Date when the day off was processed (yyyy-mm-ddThh:mm:ss)
        /// </summary>
        [DataMember(Name = "ProcessedAt")]
        public String ProcessedAtJSON
        {
            // An unprocessed request still serialises ProcessedAt, as 0001-01-01T00:00:00, because
            // the field is not nullable.
            get { return ProcessedAt.ToString("s"); }
            // Same parsing rules as the other date strings; null or malformed input throws.
            set { ProcessedAt = DateTime.Parse(value); }
        }

        /// <summary>
        /// Comment for day off processing
        /// </summary>
        [DataMember()]
        [Property()]
        public string ProcessedComment { get; set; }

        /// <summary>
        /// E-Mail recipients if day off is approved/rejected/cancelled (separated by ;)
        /// </summary>
        [DataMember()]
        [Property()]
        public string ProcessedRecipients { get; set; }


        /// <summary>
        /// If logged-in administrator can approve overtime request
        /// </summary>
        [DataMember()]
        public bool CanApprove { get; set; }

        /// <summary>
        /// If logged-in administrator can reject approve overtime request
        /// </summary>
        [DataMember()]
        public bool CanReject { get; set; }

        /// <summary>
        /// If logged-in administrator can cancel approve overtime request
        /// </summary>
        [DataMember()]
        public bool CanCancel { get; set; }

        /// <summary>
        /// true if the day off shouldn't be taken into the TA (overtrained, etc.).
        /// </summary>
        [DataMember()]
        [Property()]
        public bool IgnoreInTA { get; set; }

        /// <summary>
        /// Determines whether day off is valid in defined dateTime.
        /// </summary>
        /// <param name="dateTime"> Checked DateTime </param>
        /// <returns> True if day off is valid for specified dateTime. Otherwise false. </returns>
        public bool IsValid(DateTime dateTime)
        {
            // Half-open interval as in Permit.IsValid: the start instant is included, the end
            // instant is not.
            return FromTime <= dateTime && ToTime > dateTime;
        }
    }
}
