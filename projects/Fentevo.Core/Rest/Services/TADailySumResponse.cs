/*
 * Defines the data-contract response for daily-sum settings. It returns lists of settings and
 * timetable settings, with two extra failure codes.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Fentevo.Rest.Shared.Responses;
using Fentevo.Domain.TA;
using Fentevo.Domain;

namespace Fentevo.Rest.Services
{
	[DataContract]
	public class TADailySumResponse : ServiceResponseBase
	{
		#region Statuses

		/// <summary>
		/// Codes -7 and -8 here mean something different from -7 in the saldo transfer response.
		/// Read `Status` only in the context of this response type.
		/// </summary>
		public const int StatusTADailySumSettingInUse = -7;
		public const int StatusTADailySumSettingManualChanges = -8;

		#endregion

		#region Properties

		[DataMember]
		public List<TADailySumSetting> TADailySumSettings { get; set; }

		[DataMember]
		public List<TimetableTADailySumSetting> TimetableTADailySumSettings { get; set; }

		#endregion
	}
}
