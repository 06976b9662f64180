/*
 * XML request that names a condition in the id attribute and carries one Condition as an item
 * element.
 */
using System.Xml.Serialization;

using Fentevo.Domain;

namespace Fentevo.Rest.Services.Conditions
{
	[XmlRoot("conditions_request")]
    public class ConditionsServiceRequest
    {
		[XmlAttribute("id")]
		public int ConditionId { get; set; }

		[XmlElement("item")]
		public Condition Condition { get; set; }
	}
}
