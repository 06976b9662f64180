/*
 * Turns domain corrections, permits and announcements into small XML-attribute records that carry
 * an id, user, date range and status. Each record except EBolInfo has a public parameterless
 * constructor, which XmlSerializer needs to create it when reading, plus a constructor that copies
 * fields from one domain object; EBolInfo is filled by setting its properties. The copying
 * constructors read their argument at once, so a null argument throws NullReferenceException.
 */
using System.Xml.Serialization;
using System;
using Fentevo.Domain.TA;
using Fentevo.DomainMapper;

namespace Fentevo.Application.TA.DataTypes
{
    /// <summary>
    /// Either built from a TaCorrection or left for XmlSerializer to fill. All five properties are
    /// attributes named after the properties.
    /// </summary>
    public class TaCorrectionInfo
    {
        public TaCorrectionInfo()
        {
        }
        public TaCorrectionInfo(TaCorrection taCorrection)
        {
            TaCorrectionId = taCorrection.Id;
            UserId = taCorrection.UserId;
            Status = taCorrection.Status;
            DateStart = taCorrection.StartDay;
            DateEnd = taCorrection.StartDay;
        }

        [XmlAttribute]
        public int TaCorrectionId { get; set; }
        [XmlAttribute]
        public int UserId { get; set; }
        /// <summary>
        /// DateTime attributes are written in xs:dateTime form; a date that is never set appears as
        /// DateTime.MinValue.
        /// </summary>
        [XmlAttribute]
        public DateTime DateStart { get; set; }
        [XmlAttribute]
        public DateTime DateEnd { get; set; }
        [XmlAttribute]
        public AnnounceStatus Status { get; set; }

        
        
    }

    public class PermitInfo
    {
        public PermitInfo()
        {
        }
        /// <summary>
        /// Maps the permit's fromTime and toTime onto DateStart and DateEnd, so XML readers see the
        /// same attribute names as for the other records in this file. KeyCode is copied unchanged.
        /// </summary>
        public PermitInfo(Permit permit)
        {
            PermitId = permit.Id;
            UserId = permit.UserId;
            KeyCode = permit.KeyCode;
            DateStart = permit.fromTime;
            DateEnd = permit.toTime;
            Status = permit.Status;
            IgnoreInTA = permit.IgnoreInTA;
        }

        [XmlAttribute]
        public int PermitId { get; set; }
        [XmlAttribute]
        public int UserId { get; set; }
        [XmlAttribute]
        public int KeyCode { get; set; }
        [XmlAttribute]
        public DateTime DateStart { get; set; }
        [XmlAttribute]
        public DateTime DateEnd { get; set; }
        [XmlAttribute]
        public AnnounceStatus Status { get; set; }
        [XmlAttribute]
        public bool IgnoreInTA { get; set; }
    }



    public class LeaveAnnounceInfo
    {
        public LeaveAnnounceInfo()
        {
        }
        public LeaveAnnounceInfo(LeaveAnnounce leaveAnnounce)
        {
            // The cast selects the Id declared on FentevoObject, in case LeaveAnnounce hides it
            // with a member of its own name.
            LeaveAnnounceId = ((DomainMapper.FentevoObject)leaveAnnounce).Id;
            UserId = leaveAnnounce.UserId;
            ReplacementId = leaveAnnounce.ReplacementId;
            StatisticId = leaveAnnounce.StatisticId;
            DateStart = leaveAnnounce.DateFrom;
            DateEnd = leaveAnnounce.DateTo;
            Status = leaveAnnounce.Status;
            IgnoreInTA = leaveAnnounce.IgnoreInTA;
        }

        [XmlAttribute]
        public int LeaveAnnounceId { get; set; }
        [XmlAttribute]
        public int UserId { get; set; }
        [XmlAttribute]
        public int ReplacementId { get; set; }
        [XmlAttribute]
        public int StatisticId { get; set; }
        [XmlAttribute]
        public DateTime DateStart { get; set; }
        [XmlAttribute]
        public DateTime DateEnd { get; set; }
        [XmlAttribute]
        public AnnounceStatus Status { get; set; }
        [XmlAttribute]
        public bool IgnoreInTA { get; set; }
    }

    /// <summary>
    /// Unlike the other records it has no copying constructor and no user id. Its two statuses are
    /// library enums, written as attributes by member name.
    /// </summary>
    public class EBolInfo
    {
        [XmlAttribute]
        public int UserDocumentId { get; set; }
        [XmlAttribute]
        public DateTime DateStart { get; set; }
        [XmlAttribute]
        public DateTime DateEnd { get; set; }
        [XmlAttribute]
        public FentevoLib.Definitions.UserDocumentStatus Status { get; set; }
        [XmlAttribute]
        public FentevoLib.Definitions.UserDocumentProcessingStatus ProcessingStatus { get; set; }
    }

    public class PresenceAnnounceInfo
    {
        public PresenceAnnounceInfo()
        {
        }
        /// <summary>
        /// Same shape as LeaveAnnounceInfo without a replacement id. Id is read directly here,
        /// without the cast used in that constructor.
        /// </summary>
        public PresenceAnnounceInfo(PresenceAnnounce presenceAnnounce)
        {
            PresenceAnnounceId = presenceAnnounce.Id;
            UserId = presenceAnnounce.UserId;
            StatisticId = presenceAnnounce.StatisticId;
            DateStart = presenceAnnounce.DateFrom;
            DateEnd = presenceAnnounce.DateTo;
            Status = presenceAnnounce.Status;
            IgnoreInTA = presenceAnnounce.IgnoreInTA;
        }

        [XmlAttribute]
        public int PresenceAnnounceId { get; set; }
        [XmlAttribute]
        public int UserId { get; set; }
        [XmlAttribute]
        public int StatisticId { get; set; }
        [XmlAttribute]
        public DateTime DateStart { get; set; }
        [XmlAttribute]
        public DateTime DateEnd { get; set; }
        [XmlAttribute]
        public AnnounceStatus Status { get; set; }
        [XmlAttribute]
        public bool IgnoreInTA { get; set; }
    }
}
