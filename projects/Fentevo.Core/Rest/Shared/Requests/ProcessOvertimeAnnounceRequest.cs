/*
 * Names one overtime announcement by id, gives the status to move it to and a comment for that
 * step. It also carries nullable filter values of the same kind used when listing announcements.
 */
using System;
using System.Collections.Generic;
using Fentevo.Domain.TA;

namespace Fentevo.Rest.Shared.Requests
{
    public class ProcessOvertimeAnnounceRequest
    {
        /// <summary>
        /// A new instance starts with an empty FilterActions list. It is null only if it is set to
        /// null later.
        /// </summary>
        public ProcessOvertimeAnnounceRequest()
        {
            FilterActions = new List<AnnounceStatus>();
        }

        public int OvertimeAnnounceId { get; set; }
        public AnnounceStatus Action { get; set; }
        public string ProcessedComment { get; set; }


        /// <summary>
        /// Unlike OvertimeAnnounceRequest, this filter set has no duration filter, and its comment
        /// filter is the single FilterComment.
        /// </summary>
        public int? FilterId { get; set; }
        public string FilterUser { get; set; }
        public DateTime? FilterDateRequested { get; set; }
        public DateTime? FilterDateFrom { get; set; }
        public DateTime? FilterDateTo { get; set; }
        public int? FilterTimeFrom { get; set; }
        public int? FilterTimeTo { get; set; }
        public string FilterType { get; set; }
        public string FilterComment { get; set; }         //requestedComment
        public string FilterNotes { get; set; }
        public List<AnnounceStatus> FilterActions { get; set; }
        public string FilterPUser { get; set; }              //user who processed the announce
        public string FilterRecipients { get; set; }
    }
}
