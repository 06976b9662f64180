using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Fentevo.Rest.Services.Apps.Lunch
{
    /// <summary>
    /// Data contract request; only members marked DataMember travel over the wire.
    /// </summary>
    [DataContract]
    public class LunchUserSelectedMealsRequest
    {
        public LunchUserSelectedMealsRequest()
        {
        }

        [DataMember]
        public List<int> UserIds { get; set; }
        [DataMember]
        public int PlaceId { get; set; }
        [DataMember]
        public int IntervalId { get; set; }
        /// <summary>
        /// DateFrom and DateTo carry no DataMember, so a data contract serializer never reads or
        /// writes them.
        /// </summary>
        public DateTime DateFrom { get; set; }
        public DateTime DateTo { get; set; }
        [DataMember]
        public int VisitorId { get; set; }
    }
}
