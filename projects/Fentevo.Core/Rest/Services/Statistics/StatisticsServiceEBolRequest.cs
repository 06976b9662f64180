/*
 * Defines the data-contract request that carries a list of reason statistics.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Fentevo.Domain;


namespace Fentevo.Rest.Services.Statistics
{
	[DataContract]
	public class StatisticsServiceEBolRequest
	{
		/// <summary>
		/// The constructor leaves `ReasonStatistics` null. A missing member also stays null.
		/// </summary>
		public StatisticsServiceEBolRequest()
		{
		}

		#region Properties

		[DataMember]
		public List<EBolReasonStatistic> ReasonStatistics { get; set; }

		#endregion
	}
}
