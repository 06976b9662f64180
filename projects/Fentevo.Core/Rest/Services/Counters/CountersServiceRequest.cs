/*
 * Counter request shaped for both XmlSerializer and data contract serializers. It carries counter
 * ids, a value and comment, place ids, counters, on-change conditions, conditions and actions.
 */
using System.Runtime.Serialization;
using System.Xml.Serialization;
using System.Collections.Generic;

using Fentevo.Domain;

namespace Fentevo.Rest.Services.Counters
{
	[DataContract]
	[XmlRoot("counters_request")]
    public class CountersServiceRequest
	{
		[DataMember]
        [XmlAttribute("id")]
		public int CounterId { get; set; }
		/// <summary>
		/// XmlSerializer ignores DataMember, so Value and Comment, which lack Xml attributes, are
		/// written as child elements named after their properties.
		/// </summary>
		[DataMember]
		public int Value { get; set; }
		[DataMember]	
		public string Comment { get; set; }
		[XmlAttribute]
		[DataMember]
		public int PlaceId { get; set; }
		[XmlElement]
		[DataMember]
		public List<int> PlaceIds { get; set; }
		[XmlElement("item")]
		[DataMember]
		public Counter Counter { get; set; }
		[DataMember]
		public List<Counter> CounterList {get; set;}
		/// <summary>
		/// Because it has no DataMember, OnChangeConditions is left out under data contract
		/// serialization.
		/// </summary>
		[XmlElement]
		public List<CounterOnChangeCondition> OnChangeConditions { get; set; }
		[DataMember]
		public int CounterOnChangeConditionId { get; set; }
		[DataMember]
		public int PlaceCounterId { get; set; }
		[DataMember]
		public CounterOnChangeCondition CounterOnChangeCondition { get; set; }
		[DataMember]
		public List<Condition> Conditions { get; set; }
		[DataMember]
		public List<ConditionAction> ConditionActions { get; set; }
	}
}
