/*
 * XML response listing interval types as item elements, along with interval modifiers. It also
 * implements IServiceResponse, and its constructor presets Status 0, Message "Success" and
 * Translated false.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using Fentevo.Domain;
using Fentevo.Rest.Shared.Responses;

namespace Fentevo.Rest.Services.Timetables
{
	[XmlRoot("intervaltypes_response")]
	public class IntervalTypesServiceResponse : ServiceResponseBase, IServiceResponse
	{
		public IntervalTypesServiceResponse()
		{
			base.Status = 0;
			base.Message = "Success";
			base.Translated = false;
		}

		[XmlElement("item")]
		public System.Collections.Generic.List<IntervalType> IntervalTypes { get; set; }
		[XmlElement("intervalsmodifiers")]
		public System.Collections.Generic.List<IntervalModifier> Modifier{ get; set; }
	}
}
