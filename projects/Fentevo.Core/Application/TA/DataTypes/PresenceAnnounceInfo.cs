/*
 * Copies a PresenceAnnounce domain object into a flat record whose members all serialize as XML
 * attributes. The constructor renames DateFrom and DateTo to DateStart and DateEnd, and copies the
 * other fields under their own names.
 */
using System;
using Fentevo.Domain.TA;
using System.Xml.Serialization;

namespace Fentevo.Application.TA.DataTypes
{
    public class PresenceAnnounceInfo
    {
        /// <summary>
        /// XmlSerializer needs a public parameterless constructor to rebuild the record when
        /// deserializing.
        /// </summary>
        public PresenceAnnounceInfo()
        {
        }

        /// <summary>
        /// The argument must not be null, because its members are read directly. Every value is
        /// copied at construction, so later changes to the domain object do not show up here.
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
        public Int32 PresenceAnnounceId { get; set; }


        [XmlAttribute]
        public Int32 UserId { get; set; }


        [XmlAttribute]
        public Int32 StatisticId { get; set; }


        [XmlAttribute]
        public DateTime DateStart { get; set; }


        [XmlAttribute]
        public DateTime DateEnd { get; set; }


        [XmlAttribute]
        public AnnounceStatus Status { get; set; }


        [XmlAttribute]
        public Boolean IgnoreInTA { get; set; }

    }

}
