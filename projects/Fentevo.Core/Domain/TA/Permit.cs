using Fentevo.DomainMapper;
using Fentevo.FentevoLib.Definitions;
using System;
using System.Xml.Serialization;

namespace Fentevo.Domain.TA
{
    /// <summary>
    /// Represents a pre-announcement of a stay (DomainMapper object).
    /// </summary>
    [XmlRoot("permit")]
    [DBTable()]
    public class Permit
    {
        /// <summary>
        /// Id.
        /// </summary>
        [XmlAttribute("id")]
        [PrimaryKey()]
        public int Id { get; set; }

        /// <summary>
        /// User id (for whom the pre-announce is)
        /// </summary>
        [XmlAttribute("userid")]
        [Property(Index = "IX_Permits_UserId")]
        public int UserId { get; set; }

        /// <summary>
        /// User's name.
        /// </summary>
        [XmlAttribute("firstname")]
        public string Firstname { get; set; }

        /// <summary>
        /// User's surname
        /// </summary>
        [XmlAttribute("lastname")]
        public string Lastname { get; set; }

        /// <summary>
        /// User's stay beginning.
        /// </summary>
        [XmlAttribute("fromtime")]
        [Property(Index = "IX_Permits_fromTime")]
        public DateTime fromTime { get; set; }

        /// <summary>
        /// User's stay ending,
        /// </summary>
        [XmlAttribute("totime")]
        [Property(Index = "IX_Permits_toTime")]
        public DateTime toTime { get; set; }

        /// <summary>
        /// Id for Placem, where user stays.
        /// </summary>
        [XmlAttribute("location")]
        [Property]
        public int location { get; set; }

        /// <summary>
        /// True if the pre-announce has been already used otherwise false.
        /// </summary>
        [XmlAttribute("used")]
        [Property()]
        public bool Used { get; set; }

        /// <summary>
        /// Pre-announce comment.
        /// </summary>
        [XmlElement("comment")]
        [Property()]
        public string PermitComment { get; set; }

        /// <summary>
        /// Pre-announce status.
        /// </summary>
        /// <seealso cref="AnnounceStatus"/>
        [XmlAttribute("status")]
        [Property()]
        public AnnounceStatus Status { get; set; }

        /// <summary>
        /// Administrator that processed the pre-announce (DomainMapper id).
        /// </summary>
        [XmlAttribute("procesedby")]
        [Property(Index = "IX_Permits_ProcessedBy")]
        public int ProcessedBy { get; set; }

        /// <summary>
        /// Administrator's name.
        /// </summary>
        [XmlAttribute("pfirstname")]
        public string PFirstname { get; set; }

        /// <summary>
        /// Administrator's surname
        /// </summary>
        [XmlAttribute("plastname")]
        public string PLastname { get; set; }

        /// <summary>
        /// Date when the pre-announce was requested.
        /// </summary>
        [XmlElement("daterequested")]
        [Property()]
        public DateTime DateRequested { get; set; }

        /// <summary>
        /// Date when the pre-announce was processed.
        /// </summary>
        [XmlElement("dateprocesed")]
        [Property()]
        public DateTime DateProcesed { get; set; }

        /// <summary>
        /// User stay's reason (localisation)
        /// </summary>
        /// <seealso cref="ExitReasonType"/>
        [XmlElement("reason")]
        [Property()]
        public ExitReasonType Reason { get; set; }

        /// <summary>
        /// Comment regarding localisation.
        /// </summary>
        [XmlElement("notes")]
        [Property()]
        public string Notes { get; set; }

        /// <summary>
        /// <para> KeyCode of user's section. </para>
        /// <para> Differs from announce's keycode that check group can change it.</para>
        /// <para> It is used for checking removal entries from the TA</para>
        /// </summary>
        [XmlAttribute("keycode")]
        [Property(Index = "IX_Permits_KeyCode")]
        public int KeyCode { get; set; }

        /// <summary>
        /// If announcement is user to announce sick-leave, used for requesting.
        /// </summary>
        [XmlAttribute("thirdaddresseeid")]
        [Property(Index = "IX_Permits_ThirdAddresseeId")]
        public int ThirdAddresseeId { get; set; }

        /// <summary>
        /// Administrator that requested the pre-announce (DomainMapper id).
        /// </summary>
        [XmlAttribute("requestedby")]
        [Property(Index = "IX_Permits_RequestedBy")]
        public int RequestedBy { get; set; }

        /// <summary>
        /// Administrator's name.
        /// </summary>
        [XmlAttribute("rfirstname")]
        public string RFirstname { get; set; }

        /// <summary>
        /// Administrator's surname
        /// </summary>
        [XmlAttribute("rlastname")]
        public string RLastname { get; set; }

        /// <summary>
        /// Combination of 'CanApprove' or 'CanReject' (used in webclient)
        /// </summary>
        [XmlAttribute("canprocess")]
        public bool _CanProcess
        {
            // The web client sees a single flag that is true when either approval or rejection is
            // allowed; it cannot tell the two apart.
            get { return CanApprove || CanReject; }
            // Writing the flag sets both CanApprove and CanReject to the same value, so a round
            // trip through XML loses any difference between them.
            set { CanApprove = CanReject = value; }
        }

        /// <summary>
        /// Mapping 'CanCancel' (used in webclient)
        /// </summary>
        [XmlAttribute("cancancel")]
        public bool _CanCancel
        {
            // This only renames CanCancel for the web client; both attributes are written, so the
            // XML carries the same value twice.
            get { return CanCancel; }
            set { CanCancel = value; }
        }

        /// <summary>
        /// true if the pre-announce can be approved by the viewer (FentevoAdministrator). Otherwise false.
        /// </summary>
        [XmlAttribute()]
        public bool CanApprove { get; set; }

        /// <summary>
        /// true if the pre-announce can be rejected by the viewer (FentevoAdministrator). Otherwise false.
        /// </summary>
        [XmlAttribute()]
        public bool CanReject { get; set; }

        /// <summary>
        /// true if the pre-announce can be canceled by the viewer (FentevoAdministrator). Otherwise false.
        /// </summary>
        [XmlAttribute()]
        public bool CanCancel { get; set; }

        /// <summary>
        /// e-Mail recipients when pre-announce status is changed.
        /// </summary>
        [XmlElement("recipients")]
        [Property()]
        public string Recipients { get; set; }

        /// <summary>
        /// true if the permit shouldn't be taken into the TA (overtrained, etc.).
        /// </summary>
        [XmlAttribute()]
        [Property()]
        public bool IgnoreInTA { get; set; }


        /// <summary>
        /// Unique identifier for iCalendar
        /// </summary>
        [XmlIgnoreElement()]
        [Property()]
        public string IcsGuid { get; set; }

        /// <summary>
        /// Incremental part of unique identifier for iCalendar
        /// </summary>
        [XmlIgnoreElement()]
        [Property()]
        public int? IcsSequence { get; set; }

        /// <summary>
        /// Determines whether permit is valid in defined dateTime.
        /// </summary>
        /// <param name="dateTime"> Checked DateTime </param>
        /// <returns> True if permit is valid for specified dateTime. Otherwise false. </returns>
        public bool IsValid(DateTime dateTime)
        {
            // The interval is half-open: a permit from 08:00 to 16:00 covers 08:00 but not 16:00,
            // so back-to-back permits never both match one instant.
            return fromTime <= dateTime && toTime > dateTime;
        }

    }
}
