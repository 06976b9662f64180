/*
 * Serves delivery-type records in three ways: all records, one record by id, or saving one record.
 * Each call nests an upgradable read lock, a database connection and a transaction, in that order.
 * Each builds a DeliveryTypeServiceResponse and writes a trace entry through SaveTraceMessage
 * inside the same transaction. Every commit comes after that trace, and nothing is committed when
 * a requested id is missing.
 */
using Fentevo.Application.Managers;
using Fentevo.Domain.CodeRegisters;
using Fentevo.FentevoLib.Definitions;
using Fentevo.Rest.Shared.Responses;
using Fentevo.Application.Repositories.CodeRegisters;
using Fentevo.DAL;

namespace Fentevo.Rest.Services.CodeRegisters
{
    public class DeliveryTypeService : ServiceBase, IDeliveryTypeService
    {
        #region IDeliveryTypeService Members

        public DeliveryTypeServiceResponse GetAllDeliveryTypes()
        {
            // The lock is taken first and the transaction last, so on exit the transaction is
            // disposed before the connection, and the connection before the lock is released.
            using (LockManager.Locker.UpgradableReadLock())
            using (DBManager.dbHelper.GetConnection())
            using (var transaction = DBManager.dbHelper.BeginTransaction())
            {
                var response = new DeliveryTypeServiceResponse();
                response.DeliveryTypes = DeliveryTypesRepository.GetAll();
                // The trace uses 0 as the record id because the read covers the whole set rather
                // than one row.
                SaveTraceMessage(ServiceIds.GET_ALL_DELIVERY_TYPES, TraceAction.READ, typeof(DeliveryType), 0, "Get all delivery types");
                transaction.Commit();
                return response;
            }
        }

        public DeliveryTypeServiceResponse GetDeliveryType(int id)
        {
            using (LockManager.Locker.UpgradableReadLock())
            using (DBManager.dbHelper.GetConnection())
            using (var transaction = DBManager.dbHelper.BeginTransaction())
            {
                var response = new DeliveryTypeServiceResponse();
                response.DeliveryTypes = new System.Collections.Generic.List<DeliveryType>();
                var deliveryType = DeliveryTypesRepository.Get(id);
                if (deliveryType != null)
                {
                    response.DeliveryTypes.Add(deliveryType);
                    SaveTraceMessage(ServiceIds.GET_DELIVERY_TYPE, TraceAction.READ, typeof(DeliveryType), deliveryType.Id, "Read delivery type");
                    transaction.Commit();
                }
                else
                {
                    // A missing id raises no exception: the caller gets an empty DeliveryTypes
                    // list plus the DoesNotExist status, no trace is written, and the transaction
                    // is disposed without a commit.
                    response.Status = DeliveryTypeServiceResponse.DoesNotExist;
                    response.Message = "DeliveryType z zahtevanim id ne obstaja";
                }

                return response;
            }
        }

        public DeliveryTypeServiceResponse SaveDeliveryType(DeliveryType DeliveryType)
        {
            using (LockManager.Locker.UpgradableReadLock())
            using (DBManager.dbHelper.GetConnection())
            using (var transaction = DBManager.dbHelper.BeginTransaction())
            {
                var response = new DeliveryTypeServiceResponse();
                var id = DeliveryTypesRepository.Save(DeliveryType);
                var traceAction = TraceAction.UPDATE;
                var traceMessage = "Save delivery type";
                // If Id is still 0 after Save, the record counts as new: for example, if Save
                // returns 17, the object's Id becomes 17 and the trace is logged as CREATE. A
                // non-zero Id keeps its value, the returned id is not used, and the trace is
                // logged as UPDATE.
                if (DeliveryType.Id == 0)
                {
                    DeliveryType.Id = id;
                    traceAction = TraceAction.CREATE;
                    traceMessage = "Save new delivery type";
                }
                response.DeliveryTypes = new System.Collections.Generic.List<DeliveryType>();
                // The response carries the same object the caller passed in, with its Id filled in
                // for new records.
                response.DeliveryTypes.Add(DeliveryType);
                SaveTraceMessage(ServiceIds.SAVE_DELIVERY_TYPE, traceAction, typeof(DeliveryType), DeliveryType.Id, traceMessage);
                transaction.Commit();
                return response;
            }
        }

        #endregion
    }
}
