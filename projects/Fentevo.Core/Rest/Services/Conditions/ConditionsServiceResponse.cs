/*
 * Response with a condition id and an item list, plus code -1 for InsufficientRights. It starts at
 * Status 0 with Message "Success", and Conditions stays null until assigned.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

using Fentevo.Domain;
using Fentevo.Rest.Shared.Responses;

namespace Fentevo.Rest.Services.Conditions
{
    [XmlRoot]
    public class ConditionsServiceResponse : ServiceResponseBase, IServiceResponse
    {
		public const int InsufficientRights = -1;

		public ConditionsServiceResponse()
        {
            Status = 0;
            Message = "Success";
        }

        [XmlElement("id")]
        public int Id { get; set; }
		[XmlElement("item")]
		public List<Condition> Conditions { get; set; }
	}
}
