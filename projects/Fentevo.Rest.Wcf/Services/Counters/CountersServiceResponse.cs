/*
 * Holds the result of a counters service call: a status code and message, an id, and lists of
 * counters, place counters, on-change conditions, conditions and condition actions. The
 * constructor starts each instance as status 0 with empty lists, so handlers only overwrite the
 * status on failure and add items. Negative constants name the failure statuses.
 */
namespace Fentevo.Rest.Services.Counters
{
    using System.Collections.Generic;
    using System.Runtime.Serialization;
    using System.Xml.Serialization;
    using Fentevo.Domain;
    using Fentevo.Rest.Shared.Responses;

    /// <summary>
    /// Contains items used in the return for counters service.
    /// </summary>
    [XmlRoot]
    public class CountersServiceResponse : ServiceResponseBase, IServiceResponse
    {
        /// <summary>
        /// Failure codes are negative, so none collides with the success value 0 set in the
        /// constructor.
        /// </summary>
        public const int InsufficientRights = -1;
        public const int ErrorOnChangeConditionUndefined = -2;
        public const int UnknownCounter = -3;
        public const int CounterValueOutOfRange = -4;
        public const int UndefinedComment = -5;
        public const int MasterCounterNotFound = -6;
        public const int ParkingCounterPlaceUndefined = -7;
        public const int PlaceCounterIdNotSet = -8;

        public CountersServiceResponse()
        {
            this.Status = 0;
            this.Message = "Success";
            // Lists start empty rather than null, so callers can iterate them directly.
            this.PlaceCounters = new List<PlaceCounter>();
            this.CounterOnChangeConditions = new List<CounterOnChangeCondition>();
            this.Conditions = new List<Condition>();
            this.ConditionActions = new List<ConditionAction>();
        }

        /// <summary>
        /// Gets/sets the unique ID of the counter
        /// </summary>
        [XmlElement("id")]
        [DataMember]
        public int Id { get; set; }

        /// <summary>
        /// Unlike the other lists, this one is not created by the constructor and stays null until
        /// assigned.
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
