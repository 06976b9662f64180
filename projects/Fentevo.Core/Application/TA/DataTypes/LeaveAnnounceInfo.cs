/*
 * Flattens a LeaveAnnounce into an element whose values are all XML attributes. The converting
 * constructor copies the id, user, replacement, statistic, date range, status and TA-ignore flag
 * in one pass.
 */
using Fentevo.Domain.TA;
using System;
using System.Xml.Serialization;
using Fentevo.DomainMapper;

namespace Fentevo.Application.TA.DataTypes {
    public class LeaveAnnounceInfo {
        /// <summary>
        /// XmlSerializer needs this public parameterless constructor to create instances when
        /// reading XML back.
        /// </summary>
        public LeaveAnnounceInfo() { }

        /// <summary>
        /// A null leaveAnnounce throws NullReferenceException at the first property read; no field
        /// gets a default in that case.
        /// </summary>
        public LeaveAnnounceInfo(LeaveAnnounce leaveAnnounce)
        {
            // Id is read through the FentevoObject base type.
            this.LeaveAnnounceId = ((Fentevo.DomainMapper.FentevoObject)leaveAnnounce).Id;
            this.UserId = leaveAnnounce.UserId;
            this.ReplacementId = (int)leaveAnnounce.ReplacementId;
            this.StatisticId = leaveAnnounce.StatisticId;
            // DateFrom and DateTo are stored under DateStart and DateEnd, the same attribute names
            // the other info types here use for their ranges.
            this.DateStart = leaveAnnounce.DateFrom;
            this.DateEnd = leaveAnnounce.DateTo;
            this.Status = leaveAnnounce.Status;
            this.IgnoreInTA = leaveAnnounce.IgnoreInTA;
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
}
