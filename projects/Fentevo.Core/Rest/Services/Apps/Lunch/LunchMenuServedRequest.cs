/*
 * Request reporting served lunches in a batch; each LunchMenuServedData entry records a time, a
 * user or visitor id, menu, place and interval ids, and a card string.
 */
using System;
using System.Xml.Serialization;
using System.Collections.Generic;

namespace Fentevo.Rest.Services.Apps.Lunch
{
    public class LunchMenuServedRequest
    {
        public LunchMenuServedRequest()
        {
            ServedLunches = new List<LunchMenuServedData>();
        }

        /// <summary>
        /// XmlElement on the list writes each entry as a repeated ServedLunches element, with no
        /// wrapper element around them.
        /// </summary>
        [XmlElement]
        public List<LunchMenuServedData> ServedLunches { get; set; }
    }

    public class LunchMenuServedData
    {
        public LunchMenuServedData()
        {
            
        }

        /// <summary>
        /// CacheId is a long, which is the same type as the ids in
        /// LunchMenuServedResponse.SavedIds.
        /// </summary>
        [XmlAttribute]
        public long CacheId { get; set; }

        [XmlAttribute]
        public DateTime TimeServed { get; set; }

        [XmlAttribute]
        public int UserId { get; set; }

        [XmlAttribute]
        public int MenuId { get; set; }

        [XmlAttribute]
        public int PlaceId { get; set; }

        [XmlAttribute]
        public int IntervalId { get; set; }

        [XmlAttribute]
        public string Card { get; set; }

        [XmlAttribute]
        public int VisitorId { get; set; }
    }
}
