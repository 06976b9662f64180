/*
 * Routes WorkTaskType list, lookup, save and delete calls to
 * FentevoObjectCollection<WorkTaskType>. Unlike the code register repositories, lookups use the
 * collection's Get instead of GetIfSet.
 */
using Fentevo.Domain.Crm;
using Fentevo.DomainMapper;
using System.Collections.Generic;

namespace Fentevo.Application.Repositories.Crm
{
    public class WorkTaskTypesRepository
    {
        public static List<WorkTaskType> GetAllWorkTaskTypes()
        {
            return FentevoObjectCollection<WorkTaskType>.GetAll();
        }

        public static WorkTaskType Get(int WorkTaskTypeId)
        {
            return FentevoObjectCollection<WorkTaskType>.Get(WorkTaskTypeId);
        }

        public static void Save(WorkTaskType workTaskType)
        {
            // The value returned by the collection's Save is discarded, so callers of this method
            // get nothing back.
            FentevoObjectCollection<WorkTaskType>.Save(workTaskType);
        }

        public static void Delete(int workTaskType)
        {
            // Fetches through the collection's Get, the same call this class's Get makes, then
            // deletes the result.
            FentevoObjectCollection<WorkTaskType>.Delete(FentevoObjectCollection<WorkTaskType>.Get(workTaskType));
        }
    }
}
