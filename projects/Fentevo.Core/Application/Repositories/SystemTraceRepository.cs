/*
 * Records a system trace entry, stamped with the local current time, and returns its Id.
 */
using Fentevo.Application.Managers;
using Fentevo.Domain;
using Fentevo.DomainMaps;
using Fentevo.FentevoLib.Definitions;
using System;

namespace Fentevo.Application.Repositories
{
    public class SystemTraceRepository
    {
        public static int SaveTraceMessage(SystemTraceAction action, string message = "", int objectId = 0, ServiceTraceTypes traceType = ServiceTraceTypes.General, int masterId = 0)
        {
            // The LockManager write lock is held while the trace is built and inserted, so the
            // insert and the Id read after it happen under the same lock.
            using (LockManager.Locker.WriteLock())
            {
                var trace = new SystemTrace();

                trace.TraceAction = action;
                trace.Message = message;
                trace.ObjectId = objectId;
                trace.TraceType = traceType;
                trace.MasterId = masterId;
                trace.Time = DateTime.Now;

                SystemTraceMap.Insert(trace);

                return trace.Id;
            }
        }
    }
}
