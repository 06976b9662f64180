/*
 * A leave request with requester, processor, middle and third addressees, replacement, dates,
 * status, notes and calendar (Ics) fields, mapped both for the DomainMapper and for XmlSerializer.
 * Members without Property, such as LeaveDays, the first and last names and the Can flags, exist
 * only on the XML side and are not tagged for the mapper. Named indexes cover the user, the dates
 * and the person ids.
 */
using System;
using Fentevo.DomainMapper;
using System.Xml.Serialization;

namespace Fentevo.Domain.TA
{
    [DBTable()]
    [XmlRoot("leaveannounce")]
    public class LeaveAnnounce : FentevoObject
    {
        [XmlAttribute("userid")]
        [Property( Index = "IX_LeaveAnnounces_UserId")]
        public int UserId { get; set; }

        [XmlAttribute("leavedays")]
        public int LeaveDays { get; set; }

        [XmlAttribute("firstname")]
        public string Firstname { get; set; }

        [XmlAttribute("lastname")]
        public string Lastname { get; set; }

        [XmlAttribute("datefrom")]
        [Property( Index = "IX_LeaveAnnounces_DateFrom")]
        public DateTime DateFrom { get; set; }

        [XmlAttribute("dateto")]
        [Property( Index = "IX_LeaveAnnounces_DateTo")]
        public DateTime DateTo { get; set; }

        /// <summary>
        /// This member and dateprocesed, notes, comment and recipients become child elements, while
        /// the other serialized members are attributes of leaveannounce.
        /// </summary>
        [XmlElement("daterequested")]
        [Property()]
        public DateTime DateRequested { get; set; }

        [XmlElement("dateprocesed")]
        [Property()]
        public DateTime DateProcesed { get; set; }

        [XmlAttribute("procesedby")]
        [Property( Index = "IX_LeaveAnnounces_ProcessedBy")]
        public int ProcessedBy { get; set; }

        [XmlAttribute("pfirstname")]
        public string PFirstname { get; set; }

        [XmlAttribute("plastname")]
        public string PLastname { get; set; }

        [XmlAttribute("status")]
        [Property()]
        public AnnounceStatus Status { get; set; } //ENUM

        [XmlElement("notes")]
        [Property()]
        public string Notes { get; set; }

        [XmlElement("comment")]
        [Property()]
        public string PermitComment { get; set; }

        [XmlAttribute("statisticid")]
        [Property( Index = "IX_LeaveAnnounces_StatisticId")]
        public int StatisticId { get; set; }

        [XmlAttribute("thirdaddresseeid")]
        [Property( Index = "IX_LeaveAnnounces_3rdAddrId")]
        public int ThirdAddresseeId { get; set; }

        [XmlAttribute("requestedby")]
        [Property( Index = "IX_LeaveAnnounces_RequestedBy")]
        public int RequestedBy { get; set; }

        [XmlAttribute("rfirstname")]
        public string RFirstname { get; set; }

        [XmlAttribute("rlastname")]
        public string RLastname { get; set; }

        /// <summary>
        /// Returns true when either CanApprove or CanReject is true, so approve true and reject
        /// false writes true. Setting it assigns the same value to both, so reading
        /// canprocess="true" makes both true. Because CanApprove and CanReject are also written
        /// under their own names, their final values depend on which attribute the serializer
        /// applies last.
        /// </summary>
        [XmlAttribute("canprocess")]
        public bool _CanProcess { get { return CanApprove || CanReject; } set { CanApprove = CanReject = value; } }

        /// <summary>
        /// Mirrors CanCancel under a lower-case name, so the same flag is written twice.
        /// </summary>
        [XmlAttribute("cancancel")]
        public bool _CanCancel { get { return CanCancel; } set { CanCancel = value; } }

        [XmlAttribute()]
        public bool CanApprove { get; set; }
        [XmlAttribute()]
        public bool CanReject { get; set; }
        [XmlAttribute()]
        public bool CanCancel { get; set; }
        [XmlElement("recipients")]
        [Property()]
        public string Recipients { get; set; }
        [XmlAttribute()]
        [Property()]
        public int ReplacementId { get; set; }
        [XmlAttribute()]
        public string ReplacementFirstname { get; set; }
        [XmlAttribute()]
        public string ReplacementLastname { get; set; }

        [XmlAttribute()]
        [Property()]
        public bool IgnoreInTA { get; set; }

        [XmlAttribute()]
        [Property()]
        public int MiddleAddresseeId { get; set; }

        [XmlIgnoreAttributeAttribute()]
        [Property()]
        public string IcsGuid { get; set; }

        /// <summary>
        /// Nullable, so null stays distinct from a sequence of 0.
        /// </summary>
        [XmlIgnoreAttributeAttribute()]
        [Property()]
        public int? IcsSequence { get; set; }
    }
}
