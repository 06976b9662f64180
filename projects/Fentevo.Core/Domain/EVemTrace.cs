/*
 * Holds one trace entry, stored through the domain mapper and sent out as a DataContract or
 * System.Text.Json payload. TraceAction and TraceType are hidden from JSON and go out as their
 * declared names through the matching ...JSON string properties. Entries can link to a master
 * entry through MasterId.
 */
using Fentevo.DomainMapper;
using Fentevo.FentevoLib.Definitions;
using System;
using System.Runtime.Serialization;
using System.Text.Json.Serialization;
using Fentevo.FentevoLib.Utils;

namespace Fentevo.Domain
{
    [DataContract]
    [DBTable]
    public class EVemTrace
    {
        public EVemTrace() { }

        [DataMember]
        [PrimaryKey]
        public int Id { get; set; }

        [JsonIgnore]
        [Property]
        public EVemTraceAction TraceAction { get; set; }

        /// <summary>
        /// Reading gives the enum's declared name. Writing parses with Enum.Parse, which is
        /// case-sensitive and throws on null or on a name the enum doesn't declare.
        /// </summary>
        [JsonPropertyName("TraceAction")]
        public string TraceActionJSON
        {
            get
            {
                return TraceAction.DeclaredName();
            }
            set
            {
                TraceAction = (EVemTraceAction)Enum.Parse(typeof(EVemTraceAction), value);
            }
        }

        /// <summary>
        /// Carries no DataMember, so DataContract serialization leaves it out, as it does
        /// DateParamFrom and DateParamTo.
        /// </summary>
        [Property]
        public DateTime Time { get; set; }

        [DataMember]
        [Property]
        public string Message { get; set; }

        [DataMember]
        [Property]
        public ServiceCallerTypes CallerType { get; set; }

        /// <summary>
        /// Carries no [Property] mark, unlike the stored columns, and neither does HasDetails.
        /// </summary>
        [DataMember]
        public string Caller { get; set; }

        [DataMember]
        [Property]
        public int ObjectId { get; set; }

        [DataMember]
        [Property]
        public int AdminId { get; set; }

        [DataMember]
        [Property]
        public int UserId { get; set; }

        [Property]
        public DateTime DateParamFrom { get; set; }

        [Property]
        public DateTime DateParamTo { get; set; }

        [JsonIgnore]
        [Property]
        public ServiceTraceTypes TraceType { get; set; }

        [JsonPropertyName("TraceType")]
        public string TraceTypeJSON
        {
            get
            {
                return TraceType.DeclaredName();
            }
            set
            {
                TraceType = (ServiceTraceTypes)Enum.Parse(typeof(ServiceTraceTypes), value);
            }
        }

        [DataMember]
        [Property]
        public int MasterId { get; set; }

        [DataMember]
        public bool HasDetails { get; set; }
    }
}
