/*
 * Data contract response returning LCD line contents plus two option lists keyed by string, one
 * for interval values and one for line content values. The status codes run from -1 to -4.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Fentevo.Domain.TA;
using Fentevo.Rest.Shared.Responses;

namespace Fentevo.Rest.Services.Timetables
{
	[DataContract]
	public class LcdLinesContentResponse : ServiceResponseBase
	{
		public const int StatusNoLicense = -1;
		public const int StatusInvalidSession = -2;
		public const int StatusInsufficientRights = -3;
		public const int StatusLcdLinesContentInUse = -4;

		[DataMember]
		public System.Collections.Generic.List<LcdLinesContent> LcdLinesContent { get; set; }
		/// <summary>
		/// A list of KeyValuePair keeps the string keys in order and allows duplicate keys, which a
		/// dictionary would not.
		/// </summary>
		[DataMember]
		public System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<string, Fentevo.FentevoLib.Definitions.LcdLineContentInterval>> LcdLineContentIntervals { get; set; }
		[DataMember]
		public System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<string, Fentevo.FentevoLib.Definitions.LcdLineContent>> LcdLineContentOptions { get; set; }
		public LcdLinesContentResponse() { }
	}
}
