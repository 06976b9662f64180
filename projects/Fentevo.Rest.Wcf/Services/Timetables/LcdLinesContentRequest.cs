/*
 * Data-contract request that carries a single LcdLinesContent object.
 */
using Fentevo.Domain.TA;
using System.Runtime.Serialization;

namespace Fentevo.Rest.Services.Timetables
{
    [DataContract]
    public class LcdLinesContentRequest
    {
        [DataMember]
        public LcdLinesContent LcdLinesContent { get; set; }
    }
}
