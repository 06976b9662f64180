/*
 * Reads worktime rows for absence and schedule views, either through WorktimeMap.SelectAllWhere or
 * through raw commands from DBManager.dbHelper whose rows are mapped by hand into partly filled
 * Worktime objects. The three list queries other than GetLastDaysWithStatistics treat the range as
 * whole days, with fromDate.Date as the inclusive start and toDate.Date plus one day as the
 * exclusive end. Empty user lists and reversed ranges return an empty list without querying.
 * GetAbsenceDays filters rows in memory through IsAbsence, which looks up each row's statistic in
 * StatisticsRepository.
 */
using Fentevo.DAL;
using Fentevo.Domain.TA;
using Fentevo.DomainMaps;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Fentevo.Application.Repositories.TA
{
	public static class WorktimesRepository
	{
		public static Worktime GetWorktime(int id) => WorktimeMap.Select(id);

        /// <summary>
        /// Returns a dictionary with user IDs and the startDay of the last day 
        /// between dateFrom and dateTo where the user has a worktime with any 
        /// of the specified statistic IDs. 
        /// </summary>
        public static Dictionary<int, DateTime> GetLastDaysWithStatistics(DateTime dateFrom, DateTime dateTo, List<int> statisticIds)
        {
            Dictionary<int, DateTime> result = new Dictionary<int, DateTime>();

            // With no ids the IN list would be empty, so the empty dictionary is returned without
            // running the query.
            if (statisticIds.Count == 0) return result;

            using (var cmd = DAL.DBManager.dbHelper.CreateCommand())
            {
                // Only worktimes on or after the user's TAStartDate count, and BETWEEN includes
                // both dates, each cut to midnight by .Date below. GROUP BY yields one row per
                // user, so the Add below never meets a duplicate key, and users without a matching
                // worktime get no entry.
                cmd.CommandText = string.Join('\n',
                        "SELECT",
                        "    u.Id AS UserId,",
                        "    MAX(w.startDay) AS startDay",
                        "FROM Users u",
                        "JOIN Worktimes w",
                        "    ON w.UserId = u.Id",
                        "    AND w.startDay >= u.TAStartDate",
                        $"    AND w.startDay BETWEEN {DBManager.DbParamChar}dateFrom AND {DBManager.DbParamChar}dateTo",
                        $"    AND w.StatId IN ({string.Join(", ", statisticIds)})",
                        "WHERE u.IsTimeAttendance = 1",
                        "AND u.Deleted = 0",
                        "GROUP BY",
                        "    u.Id"
                    );

                var dateFromParameter = cmd.CreateParameter();
                dateFromParameter.ParameterName = "dateFrom";
                dateFromParameter.DbType = DBManager.DbDateType;
                dateFromParameter.Value = dateFrom.Date;
                cmd.Parameters.Add(dateFromParameter);

                var dateToParameter = cmd.CreateParameter();
                dateToParameter.ParameterName = "dateTo";
                dateToParameter.DbType = DBManager.DbDateType;
                dateToParameter.Value = dateTo.Date;
                cmd.Parameters.Add(dateToParameter);

                using var dataReader = cmd.ExecuteReader();

                while (dataReader.HasRows && dataReader.Read())
                {
                    int userId = dataReader.GetInt32(0);
                    DateTime startDay = dataReader.GetDateTime(1);
                    result.Add(userId, startDay);
                }
            }

            return result;
        }

        public static List<Worktime> GetAbsenceDays(List<int> userIds, DateTime fromDate, DateTime toDate)
		{
			if (userIds.Count == 0) return new List<Worktime>();
			// This compares full DateTimes including the time of day, so fromDate at 14:00 and
			// toDate at 09:00 on the same day give an empty list even though their .Date values
			// match.
			if (fromDate > toDate) return new List<Worktime>();

			string sql = string.Join("\n",
				$"WHERE UserId IN ({string.Join(", ", userIds)})",
				$"AND startDay < {DBManager.DbParamChar}toDate",
				$"AND startDay >= {DBManager.DbParamChar}fromDate");

			// toDate becomes the following midnight and is used with <, so a toDate on day D at
			// any hour still includes every worktime starting on D.
			List<DbMapParameter> sqlPars = new List<DbMapParameter>
			{
				new DbMapParameter { Name = "fromDate", ParamType = DBManager.DbDateType, Value = fromDate.Date },
				new DbMapParameter { Name = "toDate", ParamType = DBManager.DbDateType, Value = toDate.Date.AddDays(1) }
			};
			var worktimes = WorktimeMap.SelectAllWhere(sql, sqlPars);

			var tmpList = new List<Worktime>();

			// Absence is decided in memory after the query, with one statistic lookup per row, and
			// results are sorted by Id. The copies carry Id 0 and only four fields.
			foreach (var worktime in worktimes.Where(w => IsAbsence(w)).OrderBy(w => w.Id))
			{
				// Create a new Worktime object and copy only the necessary fields
				Worktime tmpWt = new Worktime
				{
					Id = 0,
					UserId = worktime.UserId,
					startDay = worktime.startDay,
					StatId = worktime.StatId,
					master = worktime.master,
				};
				tmpList.Add(tmpWt);
			}

			return tmpList;
		}

		/// <summary>
		/// The checks run in order. An unknown statistic is never an absence, and absent or
		/// presence-announce statistics count for any record type. Other statistics count only on
		/// Vyhodnocen records that use the holiday statistic or have WorkObligation 0, so a
		/// Vyhodnocen record with an ordinary statistic and WorkObligation 8 gives false.
		/// </summary>
		private static bool IsAbsence(Worktime worktime)
		{
			var stat = StatisticsRepository.GetById(worktime.StatId);
			if (stat == null) return false;
			if (stat.isAbsent) return true;
			if (stat.IsPresenceAnnounce) return true;

			if (worktime.master != WorktimesRecordType.Vyhodnocen) return false;
			if (worktime.StatId == TASettings.StatisticHoliday.Id) return true; // Holiday is always considered as absence
			if (worktime.WorkObligation == 0) return true;
			return false;
		}

		public static List<Worktime> GetForWorkSchedules(List<int> userIds, DateTime fromDate, DateTime toDate)
		{
			if (userIds.Count == 0) return new List<Worktime>();
			if (fromDate > toDate) return new List<Worktime>();

			var result = new List<Worktime>();

			using (var dbCmd = DBManager.dbHelper.CreateCommand())
			{
                // DISTINCT collapses repeated user, day and statistic combinations into one row.
                // Only statistics flagged ShowInWorkSchedules join, the Statistics name is wrapped
                // in DBManager.IQC quote characters, and master is compared with the enum's
                // numeric value from ToString("d").
                dbCmd.CommandText = string.Join('\n',
                    "SELECT DISTINCT",
                    "    w.UserId,",
                    "    w.startDay,",
                    "    w.StatId",
                    "FROM Worktimes w",
                    $"JOIN {DBManager.IQC}Statistics{DBManager.IQC} s",
                    "    ON s.Id = w.StatId",
                    "    AND s.ShowInWorkSchedules = 1",
                    $"WHERE w.UserId IN ({string.Join(", ", userIds)})",
                    $"AND w.startDay >= {DBManager.DbParamChar}fromDate",
                    $"AND w.startDay < {DBManager.DbParamChar}toDate",
                    "AND master = " + WorktimesRecordType.Vyhodnocen.ToString("d")
                );

                dbCmd.AddParameter("fromDate", DBManager.DbDateType, fromDate.Date);
                dbCmd.AddParameter("toDate", DBManager.DbDateType, toDate.Date.AddDays(1));

                using (var reader = dbCmd.ExecuteReader())
				{
					while (reader.HasRows && reader.Read())
					{
						// Only UserId, startDay and StatId are filled; NULL columns become 0 or
						// default(DateTime).
						var wt = new Worktime()
						{
							UserId = reader.IsDBNull(0) ? 0 : reader.GetInt32(0),
							startDay = reader.IsDBNull(1) ? default : reader.GetDateTime(1),
							StatId = reader.IsDBNull(2) ? 0 : reader.GetInt32(2)
						};

						result.Add(wt);
					}
				}
			}
			return result;
		}

		public static List<Worktime> GetForUserSchedules(int userId, DateTime fromDate, DateTime toDate)
		{
			if (userId == 0) return new List<Worktime>();
			if (fromDate > toDate) return new List<Worktime>();

			var result = new List<Worktime>();

			using (var dbCmd = DBManager.dbHelper.CreateCommand())
			{
                // This has the same shape as GetForWorkSchedules, but it covers one user bound as
                // a parameter and statistics flagged ShowWorkScheduleStat or ShowWorkScheduleTime.
                // A user id of 0 already returned an empty list above.
                dbCmd.CommandText = string.Join('\n',
                    "SELECT DISTINCT",
                    "    w.UserId,",
                    "    w.startDay,",
                    "    w.StatId",
                    "FROM Worktimes w",
                    $"JOIN {DBManager.IQC}Statistics{DBManager.IQC} s",
                    "    ON s.Id = w.StatId",
                    "    AND (s.ShowWorkScheduleStat = 1 OR s.ShowWorkScheduleTime = 1)",
                    $"WHERE w.UserId = {DBManager.DbParamChar}userId",
                    $"AND w.startDay >= {DBManager.DbParamChar}fromDate",
                    $"AND w.startDay < {DBManager.DbParamChar}toDate",
                    "AND master = " + WorktimesRecordType.Vyhodnocen.ToString("d")
                );

                dbCmd.AddParameter("userId", System.Data.DbType.Int32, userId);
                dbCmd.AddParameter("fromDate", DBManager.DbDateType, fromDate.Date);
                dbCmd.AddParameter("toDate", DBManager.DbDateType, toDate.Date.AddDays(1));

                using (var reader = dbCmd.ExecuteReader())
				{
					while (reader.HasRows && reader.Read())
					{
						// Rows are mapped as in GetForWorkSchedules, so callers get only the user,
						// day and statistic.
						var wt = new Worktime()
						{
							UserId = reader.IsDBNull(0) ? 0 : reader.GetInt32(0),
							startDay = reader.IsDBNull(1) ? default : reader.GetDateTime(1),
							StatId = reader.IsDBNull(2) ? 0 : reader.GetInt32(2)
						};

						result.Add(wt);
					}
				}
			}
			return result;
		}
	}
}
