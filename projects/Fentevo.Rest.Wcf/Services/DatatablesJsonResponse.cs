/*
 * Data-contract response that adds two record counts, an echo number and a grid of rows to the
 * base status fields. In aaData, each inner list of strings is one row.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Fentevo.Rest.Shared.Responses;

namespace Fentevo.Rest.Services
{
    [DataContract]
    public class DatatablesJsonResponse : ServiceResponseBase
    {
        [DataMember]
        public int iTotalRecords { get; set; }

        [DataMember]
        public int iTotalDisplayRecords { get; set; }

        [DataMember]
        public long sEcho { get; set; }

        [DataMember(Name = "aaData")]
        public List<List<string>> aaData { get; set; }
    }
}
