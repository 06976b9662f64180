using Fentevo.DAL;
using Fentevo.Domain.TA;
using Fentevo.DomainMaps;

namespace Fentevo.Application.Repositories.TA
{
    public class WorkScheduleRepository
    {
        /// <summary>
        /// Convenience overload for a single user.
        /// </summary>
        public static List<WorkSchedule> GetAll(int userId, DateTime startTime, DateTime endTime)
        {
            return GetAll([userId], startTime, endTime);
        }

        public static List<WorkSchedule> GetAll(List<int> userIds, DateTime startTime, DateTime endTime)
        {
            // Returns early for no users, which also avoids building an empty IN list.
            if (userIds.Count == 0)
                return [];

            if (startTime > endTime) //i pianificati devono convogliare dalla data di inizio a quella di richiesta di fine
                return [];

            // Overlap test on half-open ranges: a schedule 08:00–12:00 is not returned for the
            // range 12:00–18:00, because touching ends do not overlap. The ids are integers
            // written into the text; the dates go as parameters.
            string clause = string.Join('\n',
                "WHERE UserId IN (" + string.Join(", ", userIds) + ")",
                "AND StartTime < " + DBManager.DbParamChar + "endTime",
                "AND EndTime > " + DBManager.DbParamChar + "startTime");

            var parameters = new List<DbMapParameter>
            {
                DBManager.MakeDbMapParameter("startTime", DBManager.DbDateType, startTime),
                DBManager.MakeDbMapParameter("endTime", DBManager.DbDateType, endTime)
            };
            var results = WorkScheduleMap.SelectAllWhere(clause, parameters);

            return results;
        }

        public static int Save(WorkSchedule workSchedule)
        {
            int result = 0;


            // Only a strictly earlier end removes the schedule; equal start and end are still
            // saved. A schedule never stored (Id 0) is neither saved nor deleted here, and 0 is
            // returned.
            if (workSchedule.StartTime > workSchedule.EndTime)
            {
                //remove the workSchedule from DB if end time is prior to start time
                result += Delete(workSchedule);
                return result;
            }

            // check if exists, but that is what the PK is for

            if (workSchedule.Id == 0)
            {
                // Id 0 marks a schedule not yet stored.
                result += Insert(workSchedule);
            }
            else
            {
                result += Update(workSchedule);
            }


            return result;
        }

        public static WorkSchedule Select(int id)
        {
            return WorkScheduleMap.Select(id);
        }

        private static int Insert(WorkSchedule workSchedule)
        {
            // The result is clamped to 0..1 so Save counts at most one per inserted schedule.
            var inserted = WorkScheduleMap.Insert(workSchedule);
            //attenzione Insert  ested Insert è sbagliato (create log duplicati)

            return Math.Clamp(inserted, 0, 1);
        }

        private static int Update(WorkSchedule workSchedule)
        {
            return WorkScheduleMap.Update(workSchedule);
        }

        public static int Delete(WorkSchedule workSchedule)
        {
            if (workSchedule.Id == 0) //not inserted? nothing to remove
                return 0;
            return WorkScheduleMap.Delete(workSchedule);
        }
    }
}
