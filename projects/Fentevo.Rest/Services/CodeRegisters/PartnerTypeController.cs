/*
 * Serves the partner type code register over HTTP POST endpoints for listing, fetching by id and
 * saving. Each handler holds an upgradable read lock from LockManager around a database
 * transaction. Inside it, the handler calls PartnerTypesRepository, logs a trace with
 * SaveTraceMessage and commits last. Replies are PartnerTypeServiceResponse objects with the
 * records in PartnerTypes. The lock is released only after the transaction has been disposed.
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
    [Route("CodeRegisters/PartnerTypeService")]
    public class PartnerTypeController : FentevoWebApiControllerBase
    {
        public PartnerTypeController(IHttpContextAccessor httpContextAccessor) : base(typeof(PartnerTypeController), httpContextAccessor)
        {
        }

        /// <summary>
        /// Returns all PartnerTypes
        /// </summary>
        [HttpPost]
        [Route("GetAll")]
        public PartnerTypeServiceResponse GetAllPartnerTypes()
        {
            using (LockManager.Locker.UpgradableReadLock())
            {
                using (FentevoTransaction transactionScope = DBManager.dbHelper.BeginTransaction())
                {
                    PartnerTypeServiceResponse response = new PartnerTypeServiceResponse();
                    response.PartnerTypes = PartnerTypesRepository.GetAll();
                    // Id 0 stands for the whole list in the trace. Because tracing precedes
                    // Commit, a tracing failure leaves the transaction disposed without Commit.
                    SaveTraceMessage(ServiceIds.GetAllPartnerTypes, TraceAction.Read, typeof(Domain.CodeRegisters.PartnerType), 0, "Get all partner types");
                    transactionScope.Commit();
                    return response;
                }
            }
        }

        [HttpPost]
        [Route("Get")]
        public PartnerTypeServiceResponse GetPartnerType(int id)
        {
            using (LockManager.Locker.UpgradableReadLock())
            {
                using (FentevoTransaction transactionScope = DBManager.dbHelper.BeginTransaction())
                {
                    PartnerTypeServiceResponse response = new PartnerTypeServiceResponse();
                    // An empty list is prepared first, so a failed lookup returns an empty list
                    // rather than null.
                    response.PartnerTypes = new List<Domain.CodeRegisters.PartnerType>();
                    Domain.CodeRegisters.PartnerType partner = PartnerTypesRepository.Get(id);
                    if (partner != null)
                    {
                        response.PartnerTypes.Add(partner);
                        SaveTraceMessage(ServiceIds.GetPartnerType, TraceAction.Read, typeof(Domain.CodeRegisters.PartnerType), partner.Id, "Read partner type");
                        // Only a successful lookup is traced and committed. A miss disposes the
                        // transaction without Commit.
                        transactionScope.Commit();
                    }
                    else
                    {
                        // Not-found is signalled in Status and Message while the call itself still
                        // succeeds, so clients have to inspect Status.
                        response.Status = PartnerTypeServiceResponse.DoesNotExist;
                        response.Message = "PartnerType z zahtevanim id ne obstaja";
                    }
                    return response;
                }
            }
        }

        [HttpPost]
        [Route("Save")]
        public PartnerTypeServiceResponse SavePartnerType(Domain.CodeRegisters.PartnerType partnerType)
        {
            using (LockManager.Locker.UpgradableReadLock())
            {
                using (FentevoTransaction transactionScope = DBManager.dbHelper.BeginTransaction())
                {
                    PartnerTypeServiceResponse response = new PartnerTypeServiceResponse();
                    // newId matters only for inserts. When Id is nonzero, the value is discarded
                    // and the posted Id stays.
                    int newId = PartnerTypesRepository.Save(partnerType);
                    TraceAction traceAction = TraceAction.Update;
                    string message = "Save partner type";
                    if (partnerType.Id == 0)
                    {
                        // Example: a PartnerType posted with Id 0 and stored as 5 comes back with
                        // Id 5, traced as Create for 5.
                        partnerType.Id = newId;
                        traceAction = TraceAction.Create;
                        message = "Save new partner type";
                    }
                    response.PartnerTypes = new List<Domain.CodeRegisters.PartnerType>();
                    // The posted object itself is returned, not a fresh read from the repository.
                    response.PartnerTypes.Add(partnerType);
                    SaveTraceMessage(ServiceIds.PartnerTypeSave, traceAction, typeof(Domain.CodeRegisters.PartnerType), partnerType.Id, message);
                    transactionScope.Commit();
                    return response;
                }
            }
        }
    }
}
