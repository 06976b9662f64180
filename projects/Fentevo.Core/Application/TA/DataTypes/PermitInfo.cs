/*
 * Flattens a Permit into an element whose values are all XML attributes. The constructor copies
 * the id, user, key code, time range, status and TA-ignore flag.
 */
using Fentevo.Domain.TA;
using System;
using System.Xml.Serialization;

namespace Fentevo.Application.TA.DataTypes
{
    public class PermitInfo
    {
        /// <summary>
        /// XmlSerializer needs this parameterless constructor to deserialize instances.
        /// </summary>
        public PermitInfo() { }

        public PermitInfo(Permit permit)
        {
            this.PermitId = permit.Id;
            // Explicit casts turn the permit's UserId and KeyCode into the int these attributes
            // hold.
            this.UserId = (int)permit.UserId;
            this.KeyCode = (int)permit.KeyCode;
            // The lowercase fromTime and toTime become DateStart and DateEnd, matching the other
            // info types.
            this.DateStart = permit.fromTime;
            this.DateEnd = permit.toTime;
            this.Status = permit.Status;
            this.IgnoreInTA = permit.IgnoreInTA;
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
}
