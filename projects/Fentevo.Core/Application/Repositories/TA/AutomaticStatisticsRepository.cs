/*
 * Loads and stores AutomaticStatistic records through AutomaticStatisticMap.
 * GetAutomaticStatisticsForUser builds a parameterized WHERE and ORDER BY clause and passes it,
 * with its parameter list, to SelectAllWhere. The other methods forward one record or id to the
 * map unchanged.
 */
using Fentevo.DAL;
using Fentevo.DomainMaps;
using System;
using System.Collections.Generic;
using Fentevo.Domain.TA;
using static Fentevo.Domain.TA.AutomaticStatistic;

namespace Fentevo.Application.Repositories.TA
{
	public static class AutomaticStatisticsRepository
	{

		public static List<AutomaticStatistic> GetAutomaticStatisticsForUser( int userId, DateTime fromDate, DateTime toDate, bool includeIgnored )
		{
			// A record matches when it starts before the day after toDate and either ends on or
			// after fromDate or has toDate equal to DateTime.MinValue. Example: for 3 to 5 March,
			// the bounds are 3 March 00:00 and 6 March 00:00, so a record starting late on 5 March
			// is included.
			string query = string.Join( "\n",
				$"WHERE UserId = {DBManager.DbParamChar}userId",
				$"AND fromDate < {DBManager.DbParamChar}toDate",
				$"AND (toDate >= {DBManager.DbParamChar}fromDate OR toDate = {DBManager.DbParamChar}minDate)",
				includeIgnored ? string.Empty : "AND IgnoreInTA <> 1",
				"ORDER BY fromDate, toDate, Id"
				);

			List<DbMapParameter> parameters = new List<DbMapParameter>
			{
				new DbMapParameter { Name = "userId", ParamType = System.Data.DbType.Int32, Value = userId },
				new DbMapParameter { Name = "fromDate", ParamType = DBManager.DbDateType, Value = fromDate.Date },
				new DbMapParameter { Name = "toDate", ParamType = DBManager.DbDateType, Value = toDate.Date.AddDays(1) },
				new DbMapParameter { Name = "minDate", ParamType = DBManager.DbDateType, Value = DateTime.MinValue },
			};

			List<AutomaticStatistic> result = AutomaticStatisticMap.SelectAllWhere( query, parameters );
			return result;
		}


		public static AutomaticStatistic Select( int id )
		{
			return AutomaticStatisticMap.Select( id );
		}

		public static int Insert( AutomaticStatistic automaticStatistic )
		{
			return AutomaticStatisticMap.Insert( automaticStatistic );
		}
		public static int Update( AutomaticStatistic automaticStatistic )
		{
			return AutomaticStatisticMap.Update( automaticStatistic );
		}
		public static int Delete( AutomaticStatistic automaticStatistic )
		{
			return AutomaticStatisticMap.Delete( automaticStatistic );
		}

	}
}
