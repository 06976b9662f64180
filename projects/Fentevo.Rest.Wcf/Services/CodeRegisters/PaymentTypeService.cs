/*
 * Provides list, lookup and save operations for payment types, backed by PaymentTypesRepository.
 * Each operation nests an upgradable read lock, a connection and a transaction, then writes a
 * trace message and commits. Disposal runs in reverse order, transaction first and lock last. A
 * missing id is reported through DoesNotExist with an empty list and no commit.
 */
using System.Collections.Generic;
using Fentevo.DAL;
using Fentevo.Application.Repositories.CodeRegisters;
using Fentevo.Application.Managers;
using Fentevo.Domain.CodeRegisters;
using Fentevo.Rest.Shared.Responses;
using Fentevo.FentevoLib.Definitions;
using Fentevo.Domain;

namespace Fentevo.Rest.Services.CodeRegisters
{
    public class PaymentTypeService : ServiceBase, IPaymentTypeService
    {
        public PaymentTypeServiceResponse GetAllPaymentTypes()
        {
            using (LockManager.Locker.UpgradableReadLock())
            using (DBManager.dbHelper.GetConnection())
            using (var transaction = DBManager.dbHelper.BeginTransaction())
            {
                var response = new PaymentTypeServiceResponse();
                response.PaymentTypes = PaymentTypesRepository.GetAll();

                // The read of the whole register is traced against entity id 0.
                SaveTraceMessage(ServiceIds.GETALLPAYMENTTYPES, TraceAction.READ, typeof(PaymentType), 0, "Get all partner types");

                transaction.Commit();

                return response;
            }
        }

        public PaymentTypeServiceResponse GetPaymentType(int id)
        {
            using (LockManager.Locker.UpgradableReadLock())
            using (DBManager.dbHelper.GetConnection())
            using (var transaction = DBManager.dbHelper.BeginTransaction())
            {
                var response = new PaymentTypeServiceResponse();
                // The list is created first so that a not-found response is empty rather than
                // null.
                response.PaymentTypes = new List<PaymentType>();
                PaymentType partnerUnit = PaymentTypesRepository.Get(id);

                if (partnerUnit != null)
                {
                    response.PaymentTypes.Add(partnerUnit);
                    SaveTraceMessage(ServiceIds.GETPAYMENTTYPE, TraceAction.READ, typeof(PaymentType), partnerUnit.Id, "Read partner type");

                    // Commit is reached only when the payment type exists.
                    transaction.Commit();
                }
                else
                {
                    response.Status = PaymentTypeServiceResponse.DoesNotExist;
                    response.Message = "PaymentType z zahtevanim id ne obstaja";
                }

                return response;
            }
        }

        public PaymentTypeServiceResponse SavePaymentType(PaymentType PaymentType)
        {
            using (LockManager.Locker.UpgradableReadLock())
            using (DBManager.dbHelper.GetConnection())
            using (var transaction = DBManager.dbHelper.BeginTransaction())
            {
                var response = new PaymentTypeServiceResponse();
                // The id that Save returns matters only for a new record, one whose Id is still 0
                // after the call.
                int id = PaymentTypesRepository.Save(PaymentType);

                TraceAction action = TraceAction.UPDATE;
                string description = "Save partner type";
                // For example, a new payment type with Id 0 that Save stores as 5 leaves with Id 5
                // and a CREATE trace. An existing one keeps its Id and is traced as UPDATE.
                if (PaymentType.Id == 0)
                {
                    PaymentType.Id = id;
                    action = TraceAction.CREATE;
                    description = "Save new partner type";
                }

                response.PaymentTypes = new List<PaymentType>();
                response.PaymentTypes.Add(PaymentType);

                // typeof(PaymentType) refers to the class, not to the parameter of the same name.
                SaveTraceMessage(ServiceIds.SAVEPAYMENTTYPE, action, typeof(PaymentType), PaymentType.Id, description);

                transaction.Commit();

                return response;
            }
        }
    }
}
