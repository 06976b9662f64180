namespace Fentevo.Rest.Services.Counters
{
	using System.Collections.Generic;
	using System.Runtime.Serialization;
	using System.Xml.Serialization;

	using Fentevo.Domain;

	/// <summary>
	/// Contains items used in the request of counters service.
	/// </summary>
	[DataContract]
    [XmlRoot("counters_request")]
    public class CountersServiceRequest
	{
		/// <summary>
		/// Gets/sets the unique ID of the counter
		/// </summary>
		[DataMember]
        [XmlAttribute("id")]
		public int CounterId { get; set; }

		/// <summary>
		/// Gets/sets the actual counter value
		/// </summary>
		[DataMember]
		public int Value { get; set; }

		/// <summary>
		/// Gets/sets the reason for making a change to the counter (required)
		/// </summary>
		[DataMember]
		public string Comment { get; set; }

        /// <summary>
        /// Written as an attribute on counters_request; stays 0 when absent.
        /// </summary>
        [XmlAttribute]
		[DataMember]
		public int PlaceId { get; set; }

        /// <summary>
        /// Flattened: every ID is its own PlaceIds element, with no wrapping list element.
        /// </summary>
        [XmlElement]
		[DataMember]
		public List<int> PlaceIds { get; set; }

        /// <summary>
        /// One counter travels as the item element.
        /// </summary>
        [XmlElement("item")]
		[DataMember]
		public Counter Counter { get; set; }

		[DataMember]
		public List<Counter> CounterList { get; set; }

        /// <summary>
        /// Without DataMember only the XML serializer carries this list; the data contract leaves
        /// it out.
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
