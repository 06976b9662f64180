/*
 * Data-contract response for LCD line content: the content list, plus string-keyed pair lists for
 * content intervals and line-content options.
 */
using Fentevo.Domain.TA;
using Fentevo.FentevoLib.Definitions;
using Fentevo.Rest.Shared.Responses;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Fentevo.Rest.Services.Timetables
{
    [DataContract]
    public class LcdLinesContentResponse : ServiceResponseBase
    {
        [DataMember]
        public List<LcdLinesContent> LcdLinesContent { get; set; }
        [DataMember]
        public List<KeyValuePair<string, LcdLineContentInterval>> LcdLineContentIntervals { get; set; }
        [DataMember]
        public List<KeyValuePair<string, LcdLineContent>> LcdLineContentOptions { get; set; }

        /// <summary>
        /// These failure codes belong to this response only; the same number means something else
        /// elsewhere, e.g. -1 is no license here but invalid session in TraceServiceResponse.
        /// </summary>
        public const int StatusNoLicense = -1;
        public const int StatusInvalidSession = -2;
        public const int StatusInsufficientRights = -3;
        public const int StatusLcdLinesContentInUse = -4;
    }
}
