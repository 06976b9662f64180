/*
 * Serves the partner type register: list all, fetch one by id, or save one, each through
 * PartnerTypesRepository. Every call runs inside an upgradable read lock, an open connection and a
 * transaction, records a trace message for the operation and commits before returning. When no
 * partner type matches the id, the response carries DoesNotExist and an empty list, and the
 * transaction is left uncommitted.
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
    public class PartnerTypeService : ServiceBase, IPartnerTypeService
    {
        public PartnerTypeServiceResponse GetAllPartnerTypes()
        {
            using (LockManager.Locker.UpgradableReadLock())
            using (DBManager.dbHelper.GetConnection())
            using (var transaction = DBManager.dbHelper.BeginTransaction())
            {
                var response = new PartnerTypeServiceResponse();
                // The result of GetAll is returned as is, so the response holds whatever list the
                // repository gives.
                response.PartnerTypes = PartnerTypesRepository.GetAll();

                SaveTraceMessage(ServiceIds.GETALLPARTNERTYPES, TraceAction.READ, typeof(PartnerType), 0, "Get all partner types");

                transaction.Commit();

                return response;
            }
        }

        public PartnerTypeServiceResponse GetPartnerType(int id)
        {
            using (LockManager.Locker.UpgradableReadLock())
            using (DBManager.dbHelper.GetConnection())
            using (var transaction = DBManager.dbHelper.BeginTransaction())
            {
                var response = new PartnerTypeServiceResponse();
                // Set before the lookup so that the not-found response still serializes an empty
                // list.
                response.PartnerTypes = new List<PartnerType>();
                PartnerType partnerType = PartnerTypesRepository.Get(id);

                if (partnerType != null)
                {
                    response.PartnerTypes.Add(partnerType);
                    SaveTraceMessage(ServiceIds.GETPARTNERTYPE, TraceAction.READ, typeof(PartnerType), partnerType.Id, "Read partner type");

                    transaction.Commit();
                }
                else
                {
                    // No trace message is written on this path; only the status and the message
                    // tell the caller.
                    response.Status = PartnerTypeServiceResponse.DoesNotExist;
                    response.Message = "PartnerType z zahtevanim id ne obstaja";
                }

                return response;
            }
        }

        public PartnerTypeServiceResponse SavePartnerType(PartnerType partnerType)
        {
            using (LockManager.Locker.UpgradableReadLock())
            using (DBManager.dbHelper.GetConnection())
            using (var transaction = DBManager.dbHelper.BeginTransaction())
            {
                var response = new PartnerTypeServiceResponse();
                int id = PartnerTypesRepository.Save(partnerType);

                TraceAction action = TraceAction.UPDATE;
                string description = "Save partner type";
                // Id is checked after Save. A value of 0 means the record was new, so the returned
                // id is copied in and the trace action becomes CREATE; any other Id keeps UPDATE.
                if (partnerType.Id == 0)
                {
                    partnerType.Id = id;
                    action = TraceAction.CREATE;
                    description = "Save new partner type";
                }

                response.PartnerTypes = new List<PartnerType>();
                response.PartnerTypes.Add(partnerType);

                // The trace refers to the saved record's Id, whether it is new or existing.
                SaveTraceMessage(ServiceIds.SAVEPARTNERTYPE, action, typeof(PartnerType), partnerType.Id, description);

                transaction.Commit();

                return response;
            }
        }
    }
}
