/*
 * Carries the user ids and date range for a change-history query. Under the data contract the
 * dates travel only as strings in the sortable "s" pattern, parsed back with DateTime.Parse.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Fentevo.Rest.Services.TA.TaTrace
{
    [DataContract]
    public class TATraceRequest
    {
        [DataMember]
        public List<int> UserIds { get; set; }

        [IgnoreDataMember]
        public System.DateTime DateFrom { get; set; }

        [DataMember(Name = "DateFrom")]
        public string DateFromJSON { get => DateFrom.ToString("s"); set { DateFrom = System.DateTime.Parse(value); } }

        [IgnoreDataMember]
        public System.DateTime DateTo { get; set; }

        [DataMember(Name = "DateTo")]
        public string DateToJSON { get => DateTo.ToString("s"); set { DateTo = System.DateTime.Parse(value); } }

    }
}
