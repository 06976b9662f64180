/*
 * Copies a TaCorrection into an XML-attribute record with its id, user, status and day.
 */
using System;
using Fentevo.Domain.TA;
using System.Xml.Serialization;

namespace Fentevo.Application.TA.DataTypes
{
    public class TaCorrectionInfo
    {
        public TaCorrectionInfo()
        {
        }

        /// <summary>
        /// The argument must not be null. Both DateStart and DateEnd are read from StartDay.
        /// </summary>
        public TaCorrectionInfo(TaCorrection taCorrection)
        {
            TaCorrectionId = taCorrection.Id;
            UserId = taCorrection.UserId;
            Status = taCorrection.Status;
            DateStart = taCorrection.StartDay;
            DateEnd = taCorrection.StartDay;
        }

        [XmlAttribute]
        public Int32 TaCorrectionId { get; set; }


        [XmlAttribute]
        public Int32 UserId { get; set; }


        [XmlAttribute]
        public DateTime DateStart { get; set; }


        [XmlAttribute]
        public DateTime DateEnd { get; set; }
        

        /// <summary>
        /// The status uses the same AnnounceStatus enum as presence announcements, written as its
        /// name.
        /// </summary>
        [XmlAttribute]
        public AnnounceStatus Status { get; set; }
    }
}
