/*
 * Serves the partner contact type code register over three HTTP POST endpoints: list all records,
 * fetch one by id, and save one. Each endpoint runs the same sequence. It takes an upgradable read
 * lock from LockManager, opens a database transaction, calls PartnerContactTypesRepository,
 * records a trace through the inherited SaveTraceMessage, and then commits. Results always return
 * inside a PartnerContactTypeServiceResponse, with the records in its PartnerContactTypes list.
 * Because the usings are nested, the transaction is disposed before the lock is released.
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
    [Route("CodeRegisters/PartnerContactTypeService")]
    public class PartnerContactTypeController : FentevoWebApiControllerBase
    {
        public PartnerContactTypeController(IHttpContextAccessor httpContextAccessor) : base(typeof(PartnerContactTypeController), httpContextAccessor)
        {
        }

        /// <summary>
        /// Returns all PartnerContactTypes
        /// </summary>
        [HttpPost]
        [Route("GetAll")]
        public PartnerContactTypeServiceResponse GetAllPartnerContactTypes()
        {
            using (LockManager.Locker.UpgradableReadLock())
            {
                using (FentevoTransaction transactionScope = DBManager.dbHelper.BeginTransaction())
                {
                    PartnerContactTypeServiceResponse response = new PartnerContactTypeServiceResponse();
                    response.PartnerContactTypes = PartnerContactTypesRepository.GetAll();
                    // The trace is written before Commit, so if tracing throws, Commit is skipped
                    // and the transaction is disposed uncommitted. Record id 0 is passed because
                    // this read covers the whole list, not one record.
                    SaveTraceMessage(ServiceIds.GetAllPartnerContactTypes, TraceAction.Read, typeof(Domain.CodeRegisters.PartnerContactType), 0, "Get all partner types");
                    transactionScope.Commit();
                    return response;
                }
            }
        }

        [HttpPost]
        [Route("Get")]
        public PartnerContactTypeServiceResponse GetPartnerContactType(int id)
        {
            using (LockManager.Locker.UpgradableReadLock())
            {
                using (FentevoTransaction transactionScope = DBManager.dbHelper.BeginTransaction())
                {
                    PartnerContactTypeServiceResponse response = new PartnerContactTypeServiceResponse();
                    // The list is created up front so that a missing record yields an empty list
                    // instead of null.
                    response.PartnerContactTypes = new List<Domain.CodeRegisters.PartnerContactType>();
                    Domain.CodeRegisters.PartnerContactType partner = PartnerContactTypesRepository.Get(id);
                    if (partner != null)
                    {
                        response.PartnerContactTypes.Add(partner);
                        SaveTraceMessage(ServiceIds.GetPartnerContactType, TraceAction.Read, typeof(Domain.CodeRegisters.PartnerContactType), partner.Id, "Read partner type");
                        // Commit runs only when the record is found. On a miss, no trace is
                        // written and the transaction is disposed without Commit.
                        transactionScope.Commit();
                    }
                    else
                    {
                        // A missing record is reported through Status and Message rather than an
                        // HTTP error code, so callers must check Status.
                        response.Status = PartnerContactTypeServiceResponse.DoesNotExist;
                        response.Message = "PartnerContactType z zahtevanim id ne obstaja";
                    }
                    return response;
                }
            }
        }

        [HttpPost]
        [Route("Save")]
        public PartnerContactTypeServiceResponse SavePartnerContactType(Domain.CodeRegisters.PartnerContactType PartnerContactType)
        {
            using (LockManager.Locker.UpgradableReadLock())
            {
                using (FentevoTransaction transactionScope = DBManager.dbHelper.BeginTransaction())
                {
                    PartnerContactTypeServiceResponse response = new PartnerContactTypeServiceResponse();
                    // The returned id is only used when Id is 0. For updates it is ignored and the
                    // caller's Id is kept.
                    int newId = PartnerContactTypesRepository.Save(PartnerContactType);
                    TraceAction traceAction = TraceAction.Update;
                    string message = "Save partner type";
                    if (PartnerContactType.Id == 0)
                    {
                        // Example: posting a record with Id 0 that the repository stores as 17
                        // returns the same object with Id 17, and the trace logs Create for 17.
                        PartnerContactType.Id = newId;
                        traceAction = TraceAction.Create;
                        message = "Save new partner type";
                    }
                    response.PartnerContactTypes = new List<Domain.CodeRegisters.PartnerContactType>();
                    // The response echoes the caller's own object rather than reading it back
                    // through Get.
                    response.PartnerContactTypes.Add(PartnerContactType);
                    SaveTraceMessage(ServiceIds.PartnerContactTypeSave, traceAction, typeof(Domain.CodeRegisters.PartnerContactType), PartnerContactType.Id, message);
                    transactionScope.Commit();
                    return response;
                }
            }
        }
    }
}
