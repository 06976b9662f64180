/*
 * XML envelope for TaTraceDetail records: a TaTraceDetails root with one TaTraceDetail element per
 * item directly beneath it. The list starts empty.
 */
using Fentevo.Domain;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Fentevo.Application.Exports
{
    [XmlRoot("TaTraceDetails")]
    public class TaTraceDetailWrapper
    {
        public TaTraceDetailWrapper()
        {
            listTaTraceDetails = new List<TaTraceDetail>();
        }

        [XmlElement("TaTraceDetail")]
        public List<TaTraceDetail> listTaTraceDetails { get; set; }
    }
}
