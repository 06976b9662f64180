/*
 * Serves the payment type code register over HTTP POST endpoints that list all records, fetch one
 * by id and save one. Every handler works inside an upgradable read lock from LockManager wrapped
 * around a database transaction. Within the transaction, the handler calls PaymentTypesRepository,
 * writes a trace via SaveTraceMessage and commits as the final step. Responses are
 * PaymentTypeServiceResponse objects carrying the records in PaymentTypes. Because of the using
 * nesting, the lock is freed only after the transaction is disposed.
 */
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories.CodeRegisters;
using Fentevo.DAL;
using Fentevo.FentevoLib.Definitions;
using Fentevo.Rest.Controllers;
using Fentevo.Rest.Shared.Responses;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using System.Collections.Generic;

namespace Fentevo.Rest.Services.CodeRegisters
{
    [ApiController]
    [Route("CodeRegisters/PaymentTypeService")]
    public class PaymentTypeController : FentevoWebApiControllerBase
    {
        public PaymentTypeController(IHttpContextAccessor httpContextAccessor) : base(typeof(PaymentTypeController), httpContextAccessor)
        {
        }

        /// <summary>
        /// Returns all PaymentTypes
        /// </summary>
        [HttpPost]
        [Route("GetAll")]
        public PaymentTypeServiceResponse GetAllPaymentTypes()
        {
            using (LockManager.Locker.UpgradableReadLock())
            {
                using (FentevoTransaction transactionScope = DBManager.dbHelper.BeginTransaction())
                {
                    PaymentTypeServiceResponse response = new PaymentTypeServiceResponse();
                    response.PaymentTypes = PaymentTypesRepository.GetAll();
                    // The trace uses record id 0 because no single record is involved. Since it
                    // runs before Commit, an exception here means the transaction is disposed
                    // uncommitted.
                    SaveTraceMessage(ServiceIds.GetAllPaymentTypes, TraceAction.Read, typeof(Domain.CodeRegisters.PaymentType), 0, "Get all payment types");
                    transactionScope.Commit();
                    return response;
                }
            }
        }

        [HttpPost]
        [Route("Get")]
        public PaymentTypeServiceResponse GetPaymentType(int id)
        {
            using (LockManager.Locker.UpgradableReadLock())
            {
                using (FentevoTransaction transactionScope = DBManager.dbHelper.BeginTransaction())
                {
                    PaymentTypeServiceResponse response = new PaymentTypeServiceResponse();
                    // Creating the list first guarantees an empty list, not null, when no record
                    // matches.
                    response.PaymentTypes = new List<Domain.CodeRegisters.PaymentType>();
                    Domain.CodeRegisters.PaymentType payment = PaymentTypesRepository.Get(id);
                    if (payment != null)
                    {
                        response.PaymentTypes.Add(payment);
                        SaveTraceMessage(ServiceIds.GetPaymentType, TraceAction.Read, typeof(Domain.CodeRegisters.PaymentType), payment.Id, "Read payment type");
                        // Trace and Commit happen only for a found record. Otherwise the
                        // transaction is disposed without Commit.
                        transactionScope.Commit();
                    }
                    else
                    {
                        // A missing id is reported inside the response body through Status and
                        // Message, not as an HTTP error, so callers need to check Status.
                        response.Status = PaymentTypeServiceResponse.DoesNotExist;
                        response.Message = "PaymentType z zahtevanim id ne obstaja";
                    }
                    return response;
                }
            }
        }

        [HttpPost]
        [Route("Save")]
        public PaymentTypeServiceResponse SavePaymentType(Domain.CodeRegisters.PaymentType PaymentType)
        {
            using (LockManager.Locker.UpgradableReadLock())
            {
                using (FentevoTransaction transactionScope = DBManager.dbHelper.BeginTransaction())
                {
                    PaymentTypeServiceResponse response = new PaymentTypeServiceResponse();
                    // The returned id is applied only to new records. On update it is dropped and
                    // the posted Id is kept.
                    int newId = PaymentTypesRepository.Save(PaymentType);
                    TraceAction traceAction = TraceAction.Update;
                    string message = "Save payment type";
                    if (PaymentType.Id == 0)
                    {
                        // Example: a PaymentType posted with Id 0 and saved as 12 is returned with
                        // Id 12, and its trace is a Create for 12.
                        PaymentType.Id = newId;
                        traceAction = TraceAction.Create;
                        message = "Save new payment type";
                    }
                    response.PaymentTypes = new List<Domain.CodeRegisters.PaymentType>();
                    // The reply carries the caller's posted object rather than a copy re-read
                    // through Get.
                    response.PaymentTypes.Add(PaymentType);
                    SaveTraceMessage(ServiceIds.PaymentTypeSave, traceAction, typeof(Domain.CodeRegisters.PaymentType), PaymentType.Id, message);
                    transactionScope.Commit();
                    return response;
                }
            }
        }
    }
}
