/*
 * Defines a data-contract request carrying four independent objects: a daily sum, its period, a
 * setting and a timetable setting. None of them is required, so a missing one stays null.
 */
using System.Runtime.Serialization;
using Fentevo.Domain.TA;
using Fentevo.Domain;

namespace Fentevo.Rest.Services
{
	[DataContract]
	public class TADailySumRequest
	{
		#region Properties

		[DataMember]
		public TADailySum TADailySum { get; set; }

		[DataMember]
		public TADailySumPeriod TADailySumPeriod { get; set; }

		[DataMember]
		public TADailySumSetting TADailySumSetting { get; set; }

		[DataMember]
		public TimetableTADailySumSetting TimetableTADailySumSetting { get; set; }

		#endregion
	}
}
