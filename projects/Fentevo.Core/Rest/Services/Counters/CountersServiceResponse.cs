/*
 * Counter response carrying an id, counters, place counters, on-change conditions, conditions and
 * condition actions, plus named codes -1 to -8.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml.Serialization;

using Fentevo.Domain;
using Fentevo.Rest.Shared.Responses;

namespace Fentevo.Rest.Services.Counters
{
	[XmlRoot]
    public class CountersServiceResponse : ServiceResponseBase, IServiceResponse
    {
		public const int InsufficientRights = -1;
		public const int ErrorOnChangeConditionUndefined = -2;
		public const int UnknownCounter = -3;
		public const int CounterValueOutOfRange = -4;
		public const int UndefinedComment = -5;
		public const int MasterCounterNotFound = -6;
		public const int ParkingCounterPlaceUndefined = -7;
        public const int PlaceCounterIdNotSet = -8;

		/// <summary>
		/// Starts at Status 0 with Message "Success". Four lists start empty, but Counters is not
		/// created here and stays null until assigned.
		/// </summary>
		public CountersServiceResponse()
		{
			Status = 0;
			Message = "Success";
			PlaceCounters = new List<PlaceCounter>();
			CounterOnChangeConditions = new List<CounterOnChangeCondition>();
			this.Conditions = new List<Condition>();
			ConditionActions = new List<ConditionAction>();
		}

		[XmlElement("id")]
		[DataMember]
		public int Id { get; set; }
		/// <summary>
		/// Written as repeated item elements with no wrapper; a null list writes no elements.
		/// </summary>
		[XmlElement("item")]
		public List<Counter> Counters { get; set; }
		[DataMember]
		public List<PlaceCounter> PlaceCounters { get; set; }
		[DataMember]
		public List<CounterOnChangeCondition> CounterOnChangeConditions { get; set; }
		[DataMember]
		public List<Condition> Conditions { get; set; }
		[DataMember]
		public List<ConditionAction> ConditionActions { get; set; }
	}
}
