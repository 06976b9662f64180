/*
 * Data contract request for one date, place and interval; only the three DataMember properties
 * take part in data contract serialization.
 */
using System;
using System.Runtime.Serialization;

namespace Fentevo.Rest.Services.Apps.Lunch
{
    [DataContract]
    public class LunchMealsStatusRequest
    {
        public LunchMealsStatusRequest()
        {}

        [DataMember]
        public DateTime Date { get; set; }
        [DataMember]
        public int PlaceId { get; set; }
        [DataMember]
        public int IntervalId { get; set; }
    }
}
