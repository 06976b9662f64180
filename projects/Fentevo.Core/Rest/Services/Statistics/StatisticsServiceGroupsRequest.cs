/*
 * Defines the XML request that wraps a single `StatisticsGroup`.
 */
using Fentevo.Domain.TA;
using System.Xml.Serialization;

namespace Fentevo.Rest.Services.Statistics
{
	[XmlRoot]
	public class StatisticsServiceGroupsRequest
	{
		[XmlElement]
		public StatisticsGroup StatisticsGroup { get; set; }
	}
}
