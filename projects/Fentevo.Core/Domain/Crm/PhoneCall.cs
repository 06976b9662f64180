/*
 * A phone call record with start, end and ringing times, a call type, the numbers on both sides,
 * and links to a partner contact, user and work task. DataMember decides what a data-contract
 * serializer sends, so CallStart, CallEnd and RingingStart are tagged for the mapper only, while
 * CallDuration and UserLastAndFirstName are sent but carry no Property tag.
 */
using Fentevo.DomainMapper;
using System;
using System.Runtime.Serialization;
using Fentevo.FentevoLib.Definitions;

namespace Fentevo.Domain.Crm {
    [DataContract, DBTable()]
    public class PhoneCall {
        [PrimaryKey, DataMember]
        public int Id { get; set; }

        [DataMember, Property(Default = "0")]
        public bool Deleted { get; set; }

        [DataMember, Property()]
        public DbRecordState State { get; set; }

        [Property()]
        public DateTime CallStart { get; set; }

        [Property()]
        public DateTime CallEnd { get; set; }
        
        [DataMember, Property()]
        public PhoneCallTypes CallType { get; set; }

        [DataMember, Property()]
        public bool Ongoing { get; set; }

        [DataMember, Property()]
        public string PartnerContactNumber { get; set; }

        [DataMember, Property()]
        public string UserNumber { get; set; }

        [DataMember, Property(BelongsTo = "Fentevo.Domain.PartnerContact")]
        public int PartnerContactId { get; set; }

        [DataMember, Property()]
        public string TemporaryPartner { get; set; }

        [DataMember, Property()]
        public string TemporaryPartnerContact { get; set; }  

        [DataMember, Property(BelongsTo = "Fentevo.Domain.User")]
        public int UserId { get; set; }

        [DataMember, Property(BelongsTo = "Fentevo.Domain.WorkTask")]
        public int WorkTaskId { get; set; }

        [DataMember, Property()]
        public string Notes { get; set; }

        [DataMember, Property()]
        public long CallId { get; set; }

        [Property()]
        public DateTime RingingStart { get; set; }

        /// <summary>
        /// Milliseconds from CallStart to CallEnd, truncated toward zero by the cast: a 90.7 s call
        /// gives 90700, and with both times unset it gives 0. Spans over about 24.8 days exceed the
        /// int range. The empty setter discards any assigned value.
        /// </summary>
        [DataMember]
        public int CallDuration { get { return (int)(CallEnd - CallStart).TotalMilliseconds; } set { } }

        [DataMember]
        public string UserLastAndFirstName { get; set; }
    }
}
