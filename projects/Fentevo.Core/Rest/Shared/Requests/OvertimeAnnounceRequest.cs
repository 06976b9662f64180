/*
 * Carries the data for a new overtime announcement: the users it is for, a key code and its button
 * name, a time span, a duration and a comment. It also carries the filter values for listing
 * announcements. Numeric and date filters are nullable and text filters are strings, so an unset
 * filter stays null rather than zero.
 */
using System;
using System.Collections.Generic;
using Fentevo.Domain.TA;

namespace Fentevo.Rest.Shared.Requests
{
    public class OvertimeAnnounceRequest
    {
        /// <summary>
        /// Only FilterActions is created up front. ForUserIds stays null until it is set, so code
        /// reading it must handle null.
        /// </summary>
        public OvertimeAnnounceRequest()
        {
            FilterActions = new List<AnnounceStatus>();
        }

        /// <summary>
        /// Filled only by the setter, so a request that lists no users leaves this null rather than
        /// empty.
        /// </summary>
        public List<int> ForUserIds { get; set; }
        public int KeyCode { get; set; }
        public string KeyCodeButtonName { get; set; }
        public DateTime TimeFrom { get; set; }
        public DateTime TimeTo { get; set; }
        public int Duration { get; set; }
        public string Comment { get; set; }

        public int? FilterId { get; set; }
        public string FilterUser { get; set; }
        public DateTime? FilterDateRequested { get; set; }
        public DateTime? FilterDateFrom { get; set; }
        public DateTime? FilterDateTo { get; set; }
        public int? FilterDuration { get; set; }
        public int? FilterTimeFrom { get; set; }
        public int? FilterTimeTo { get; set; }
        public string FilterType { get; set; }
        public string FilterRequestedComment { get; set; }
        public string FilterProcessedComment { get; set; }
        public string FilterNotes { get; set; }
        public List<AnnounceStatus> FilterActions { get; set; }
        public string filterAnnouncedBy { get; set; }              //user who requested the announce
        public string FilterRecipients { get; set; }
    }
}
