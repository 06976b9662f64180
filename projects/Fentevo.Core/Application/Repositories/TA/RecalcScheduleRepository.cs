using Fentevo.DAL;
using Fentevo.Domain;
using Fentevo.Domain.TA;
using Fentevo.DomainMaps;
using System;
using System.Collections.Generic;

namespace Fentevo.Application.Repositories.TA
{
    /// <summary>
    /// The days of a user's time attendance that are to be recalculated (RecalcSchedule, one row
    /// a day): the work schedule editor adds them, a recalculation of the days removes them.
    /// </summary>
    public class RecalcScheduleRepository
    {
        /// <summary>
        /// Schedules the days from fromTime to toTime, up to today (later days are calculated as
        /// they come), to be recalculated at recalculateAt; a day already scheduled is kept.
        /// </summary>
        public static void Add(User user, DateTime fromTime, DateTime toTime, DateTime now, DateTime recalculateAt)
        {
            DateTime lastDay = toTime.Date < now.Date ? toTime.Date : now.Date;
            for (DateTime day = fromTime.Date; day <= lastDay; day = day.AddDays(1))
            {
                if (RecalcScheduleMap.Count(UserDayWhere, UserDayParameters(user.Id, day, day)) > 0)
                    continue;
                RecalcScheduleMap.Insert(new RecalcSchedule(user.Id, day) { RecalculateAt = recalculateAt });
            }
        }

        /// <summary>
        /// Removes the user's scheduled days from startDay to endDay (both included).
        /// </summary>
        public static int DeleteForUser(int userId, DateTime startDay, DateTime endDay)
        {
            return RecalcScheduleMap.DeleteAllWhere(UserDayWhere, UserDayParameters(userId, startDay.Date, endDay.Date));
        }

        private static string UserDayWhere => $"WHERE UserId = {DBManager.DbParamChar}userId AND RecalculateDate BETWEEN {DBManager.DbParamChar}fromDay AND {DBManager.DbParamChar}toDay";

        private static List<DbMapParameter> UserDayParameters(int userId, DateTime fromDay, DateTime toDay)
        {
            return new List<DbMapParameter>
            {
                DBManager.MakeDbMapParameter("userId", System.Data.DbType.Int32, userId),
                DBManager.MakeDbMapParameter("fromDay", DBManager.DbDateType, fromDay),
                DBManager.MakeDbMapParameter("toDay", DBManager.DbDateType, toDay),
            };
        }
    }
}
