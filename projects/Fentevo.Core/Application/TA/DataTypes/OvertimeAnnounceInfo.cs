/*
 * Flattens an OvertimeAnnounce into an element whose values are all XML attributes. The
 * constructor copies the id, user, key code, time range, duration, status and TA-ignore flag.
 */
using Fentevo.Domain.TA;
using System;
using System.Xml.Serialization;

namespace Fentevo.Application.TA.DataTypes {
    public class OvertimeAnnounceInfo {
        /// <summary>
        /// XmlSerializer needs this public parameterless constructor when it rebuilds instances
        /// from XML.
        /// </summary>
        public OvertimeAnnounceInfo() { }

        public OvertimeAnnounceInfo(OvertimeAnnounce overtimeAnnounce) {
            this.OvertimeAnnounceId = overtimeAnnounce.Id;
            this.UserId = overtimeAnnounce.UserId;
            this.KeyCode = overtimeAnnounce.KeyCode;
            // FromTime and ToTime are stored as DateStart and DateEnd to match the other info
            // types.
            this.DateStart = overtimeAnnounce.FromTime;
            this.DateEnd = overtimeAnnounce.ToTime;
            // Duration is copied as stored rather than computed from the two times.
            this.Duration = overtimeAnnounce.Duration;
            this.Status = overtimeAnnounce.Status;
            this.IgnoreInTA = overtimeAnnounce.IgnoreInTA;
        }

        [XmlAttribute]
        public int OvertimeAnnounceId { get; set; }

        [XmlAttribute]
        public int UserId { get; set; }

        [XmlAttribute]
        public int KeyCode { get; set; }

        [XmlAttribute]
        public DateTime DateStart { get; set; }

        [XmlAttribute]
        public DateTime DateEnd { get; set; }

        [XmlAttribute]
        public int Duration { get; set; }

        [XmlAttribute]
        public AnnounceStatus Status { get; set; }

        [XmlAttribute]
        public bool IgnoreInTA { get; set; }
    }
}
