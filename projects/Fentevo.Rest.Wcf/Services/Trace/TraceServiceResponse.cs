/*
 * XML response for the trace lookups, which holds their '='-separated strings in ObjectTypes; its
 * two codes are the ones HasRights sets.
 */
using Fentevo.Domain;
using Fentevo.Rest.Shared.Responses;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Fentevo.Rest.Services.Trace
{
    [XmlRoot]
    public class TraceServiceResponse : ServiceResponseBase, IServiceResponse
    {
        [XmlElement]
        public List<string> ObjectTypes { get; set; }

        [XmlElement("tracemessage")]
        public List<TraceMessage> TraceMessages { get; set; }

        public const int StatusInvalidSession = -1;
        public const int StatusInsufficientRights = -2;
    }
}
