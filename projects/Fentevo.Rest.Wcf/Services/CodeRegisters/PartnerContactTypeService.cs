/*
 * Reads and saves partner contact types through PartnerContactTypesRepository and returns them in
 * a response list. Each method takes an upgradable read lock, opens a connection and begins a
 * transaction, in that order. It then does its repository work, writes a trace message and
 * commits, and the usings release everything in reverse. A lookup that finds nothing sets
 * DoesNotExist and returns without committing or tracing.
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
    public class PartnerContactTypeService : ServiceBase, IPartnerContactTypeService
    {
        public PartnerContactTypeServiceResponse GetAllPartnerContactTypes()
        {
            using (LockManager.Locker.UpgradableReadLock())
            using (DBManager.dbHelper.GetConnection())
            using (var transaction = DBManager.dbHelper.BeginTransaction())
            {
                var response = new PartnerContactTypeServiceResponse();
                response.PartnerContactTypes = PartnerContactTypesRepository.GetAll();

                // The trace entity id is 0 because the read covers the whole register rather than
                // one record.
                SaveTraceMessage(ServiceIds.GETALLPARTNERCONTACTTYPES, TraceAction.READ, typeof(PartnerContactType), 0, "Get all partner types");

                transaction.Commit();

                return response;
            }
        }

        public PartnerContactTypeServiceResponse GetPartnerContactType(int id)
        {
            using (LockManager.Locker.UpgradableReadLock())
            using (DBManager.dbHelper.GetConnection())
            using (var transaction = DBManager.dbHelper.BeginTransaction())
            {
                var response = new PartnerContactTypeServiceResponse();
                // The list exists before the lookup, so a missing id still yields an empty list
                // rather than null.
                response.PartnerContactTypes = new List<PartnerContactType>();
                PartnerContactType partnerUnit = PartnerContactTypesRepository.Get(id);

                if (partnerUnit != null)
                {
                    response.PartnerContactTypes.Add(partnerUnit);
                    SaveTraceMessage(ServiceIds.GETPARTNERCONTACTTYPE, TraceAction.READ, typeof(PartnerContactType), partnerUnit.Id, "Read partner type");

                    transaction.Commit();
                }
                else
                {
                    response.Status = PartnerContactTypeServiceResponse.DoesNotExist;
                    response.Message = "PartnerContactType z zahtevanim id ne obstaja";
                }

                return response;
            }
        }

        public PartnerContactTypeServiceResponse SavePartnerContactType(PartnerContactType PartnerContactType)
        {
            using (LockManager.Locker.UpgradableReadLock())
            using (DBManager.dbHelper.GetConnection())
            using (var transaction = DBManager.dbHelper.BeginTransaction())
            {
                var response = new PartnerContactTypeServiceResponse();
                // Save returns the record's id, which is used only when the incoming Id is still 0
                // afterwards.
                int id = PartnerContactTypesRepository.Save(PartnerContactType);

                TraceAction action = TraceAction.UPDATE;
                string description = "Save partner type";
                // An Id of 0 marks a new record. If Save returns 17, Id becomes 17 and the trace
                // says CREATE; otherwise the existing Id stays and the trace says UPDATE.
                if (PartnerContactType.Id == 0)
                {
                    PartnerContactType.Id = id;
                    action = TraceAction.CREATE;
                    description = "Save new partner type";
                }

                response.PartnerContactTypes = new List<PartnerContactType>();
                response.PartnerContactTypes.Add(PartnerContactType);

                // typeof(PartnerContactType) names the class even though the parameter shares its
                // name. The Id passed here is the one just assigned.
                SaveTraceMessage(ServiceIds.SAVEPARTNERCONTACTTYPE, action, typeof(PartnerContactType), PartnerContactType.Id, description);

                transaction.Commit();

                return response;
            }
        }
    }
}
