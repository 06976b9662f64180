/*
 * Request body for creating or changing a time-attendance correction. StartDay and Status travel
 * on the wire as strings through the JSON-named wrapper properties, while code works with the
 * typed ones.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Fentevo.Domain.TA;

namespace Fentevo.Rest.Services.AddonModules.TaCorrections
{
    [DataContract]
    public class AddonTaCorrectionsRequest
    {
        public AddonTaCorrectionsRequest()
        {
        }

        [DataMember]
        public int Id { get; set; }

        [DataMember]
        public int UserId { get; set; }

        [DataMember]
        public int? ThirdAddresseeId { get; set; }

        [IgnoreDataMember]
        public DateTime StartDay { get; set; }

        /// <summary>
        /// Serializes StartDay in the sortable "s" pattern (date, then 'T', then time, no zone).
        /// DateTime.Parse throws a FormatException when a client sends text it cannot read.
        /// </summary>
        [DataMember(Name = "StartDay")]
        public string StartDayJSON { get => StartDay.ToString("s"); set => StartDay = DateTime.Parse(value); }

        [IgnoreDataMember]
        public AnnounceStatus Status { get; set; }

        /// <summary>
        /// Enum.Parse here is case-sensitive and throws an ArgumentException for an unknown name.
        /// It also accepts numeric strings.
        /// </summary>
        [DataMember(Name = "Status")]
        public string StatusJSON { get => Status.ToString(); set => Status = (AnnounceStatus) Enum.Parse(typeof(AnnounceStatus), value); }

        [DataMember]
        public string Comment { get; set; }

        [DataMember]
        public List<TaCorrectionDetail> Details { get; set; }
    }
}
