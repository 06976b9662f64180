/*
 * Response listing ControllerFunction entries as repeated item elements; it starts with Status 0,
 * Message "Success" and an empty list.
 */
using System.Xml.Serialization;
using System.Collections.Generic;

using Fentevo.FentevoLib.Definitions;
using Fentevo.Rest.Shared.Responses;

namespace Fentevo.Rest.Services.ControllerFunctions
{
	[XmlRoot]
    public class ControllerFunctionsServiceResponse : ServiceResponseBase, IServiceResponse
	{
		public ControllerFunctionsServiceResponse()
		{
			Status = 0;
			Message = "Success";
			items = new List<ControllerFunction>();
		}

		[XmlElement("item")]
		public List<ControllerFunction> items { get; set; }


	}
}
