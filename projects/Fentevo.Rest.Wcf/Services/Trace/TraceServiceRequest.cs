/*
 * Data-contract request for trace queries: paging through Offset, Limit and Echo, a trace type,
 * filter lists, and dates exchanged as strings.
 */
using Fentevo.Application.Services.DataTypes;
using Fentevo.FentevoLib.Definitions;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Fentevo.Rest.Services.Trace
{
    [DataContract()]
    public class TraceServiceRequest
    {
        [DataMember()]
        public int Echo { get; set; }

        [DataMember()]
        public int Offset { get; set; }

        [DataMember()]
        public int Limit { get; set; }

        [DataMember()]
        public TraceType Type { get; set; }
        [DataMember()]
        public List<TraceAction> Action { get; set; }

        [IgnoreDataMember()]
        public DateTime? DateFrom { get; set; }

        /// <summary>
        /// Exposes DateFrom under the wire name "DateFrom" in the sortable "s" form, year-month-day
        /// "T" hour:minute:second with no zone. The setter parses with DateTime.Parse under the
        /// current culture, maps null to no date, and throws on text it cannot parse.
        /// </summary>
        [DataMember(Name = "DateFrom")]
        public string DateFromJSON
        {
            get
            {
                return DateFrom != null ? ((DateTime)DateFrom).ToString("s") : null;
            }
            set
            {
                DateFrom = value != null ? DateTime.Parse(value) : (DateTime?)null;
            }
        }
        [IgnoreDataMember()]
        public DateTime? DateTo { get; set; }

        /// <summary>
        /// Does the same conversion as DateFromJSON, but for DateTo.
        /// </summary>
        [DataMember(Name = "DateTo")]
        public string DateToJSON
        {
            get
            {
                return DateTo != null ? ((DateTime)DateTo).ToString("s") : null;
            }
            set
            {
                DateTo = value != null ? DateTime.Parse(value) : (DateTime?)null;
            }
        }
        [DataMember()]
        public List<int> AdminChanging { get; set; }
        [DataMember()]
        public List<int> UserChanging { get; set; }
        [DataMember()]
        public List<TraceObjects> ChangedObjects { get; set; }
        [DataMember()]
        public List<ServiceIds> Service { get; set; }

        [DataMember()]
        public TraceFilters DatatableFilters { get; set; }
    }

    /// <summary>
    /// One object filter; GetTrace pairs ObjectType with its ObjectId list.
    /// </summary>
    public class TraceObjects
    {
        public string ObjectType { get; set; }
        public List<int> ObjectId { get; set; }
    }
}
