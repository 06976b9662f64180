/*
 * Defines the data-contract response that returns reason statistics and a second list.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Fentevo.Rest.Shared.Responses;
using Fentevo.Domain;
using Fentevo.eVem;

namespace Fentevo.Rest.Services.Statistics
{
	[DataContract]
	public class StatisticsServiceEBolResponse : ServiceResponseBase
	{
		public StatisticsServiceEBolResponse()
		{
			// This list is set up only for objects built in code. DataContractSerializer skips
			// constructors when deserializing.
			ReasonStatistics = new List<EBolReasonStatistic>();
		}

		#region Properties

		[DataMember]
		public List<EBolReasonStatistic> ReasonStatistics { get; set; }

        /// <summary>
        /// Not initialized, so it stays null unless a handler assigns it.
        /// </summary>
        [DataMember]
        public List<RazlogZadrzanosti> RazlogiZadrzanosti { get; set; }
        #endregion
    }
}
