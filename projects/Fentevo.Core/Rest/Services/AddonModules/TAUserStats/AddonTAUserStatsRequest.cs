/*
 * Request for leave and time-attendance statistics operations. It names who the leave is for, the
 * optional replacement, middle and third addressees, the statistic, the period and a comment. It
 * also carries a set of filters plus a sort order for listing announces.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Fentevo.Domain.TA;

namespace Fentevo.Rest.Services.AddonModules.TAUserStats
{
    [XmlRoot("jam_tauser_stats_request")]
    public class AddonTAUserStatsRequest
    {
        public AddonTAUserStatsRequest()
        {
            // Starts empty, so the list is non-null on a fresh request even when no filteraction
            // element arrives.
            FilterActions = new List<AnnounceStatus>();
        }

        [XmlElement("foruserid")]
        public int ForUserId { get; set; }

        [XmlElement()]
        public int ReplacementUserId { get; set; }
        [XmlElement()]
        public int MiddleAddresseeId { get; set; }

        [XmlElement("thirdaddresseeid")]
        public int ThirdAddresseeId { get; set; }

        [XmlElement("statisticid")]
        public int StatisticId { get; set; }

        /// <summary>
        /// An absent element leaves DateTime.MinValue, and DateTo behaves the same.
        /// </summary>
        [XmlElement("datefrom")]
        public DateTime DateFrom { get; set; }

        [XmlElement("dateto")]
        public DateTime DateTo { get; set; }

        [XmlElement("comment")]
        public string Comment { get; set; }

        /// <summary>
        /// Nullable, so an absent element stays null and means no filter, distinct from an id of 0;
        /// the date filters below work the same way.
        /// </summary>
        [XmlElement("filterid")]
        public int? FilterId { get; set; }

        [XmlElement("filteruser")]
        public string FilterUser { get; set; }

        /// <summary>
        /// Not nullable, so an absent element reads as 0, which a handler cannot tell apart from an
        /// explicit 0.
        /// </summary>
        [XmlElement("filterleavedays")]
        public int FilterLeaveDays { get; set; }
        
        [XmlElement()]
        public string FilterDepartment { get; set; }

        [XmlElement("filterdaterequested")]
        public DateTime? FilterDateRequested { get; set; }

        [XmlElement("filterdatefrom")]
        public DateTime? FilterDateFrom { get; set; }

        [XmlElement("filterdateto")]
        public DateTime? FilterDateTo { get; set; }

        [XmlElement("filtertype")]
        public string FilterType { get; set; }

        [XmlElement("filtercomment")]
        public string FilterComment { get; set; }

        [XmlElement("filternotes")]
        public string FilterNotes { get; set; }

        [XmlElement("filteraction")]
        public List<AnnounceStatus> FilterActions { get; set; }

        [XmlElement("filterpuser")]
        public string FilterPUser { get; set; }

        [XmlElement("filterrecipients")]
        public string FilterRecipients { get; set; }

        [XmlElement()]
        public string FilterRplUser { get; set; }

        [XmlElement()]
        public string OrderBy { get; set; }
    }
}
