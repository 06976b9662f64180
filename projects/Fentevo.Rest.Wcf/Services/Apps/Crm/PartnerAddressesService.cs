/*
 * Serves CRM partner addresses: listing all of them, reading one by id, and saving one. Each
 * public method is gated by a CheckCRMRights that is the same as the mail service's apart from its
 * denial message. Reads hold LockManager.Locker in upgradable-read mode with a connection. A save
 * holds the write lock, a connection and a transaction, and writes the trace before committing.
 * Any exception in the save gives Status -4, a log entry and a rollback.
 */
using System;
using System.Collections.Generic;
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories.Crm;
using Fentevo.DAL;
using static Fentevo.Domain.AdminRight;
using Fentevo.Domain.Crm;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Logger;
using Fentevo.Rest.Shared.Responses;
using RWLSExtension = Fentevo.Application.Managers.RWLSExtension;

namespace Fentevo.Rest.Services.Apps.Crm
{
    public class PartnerAddressesService : ServiceBase, IPartnerAddressesService
    {

        /// <summary>
        /// Written to only from SavePartnerAddress's catch blocks.
        /// </summary>
        IMessageLog log = MessageLogFactory.GetMessageLogger();

        public PartnerAddressServiceResponse GetAllPartnerAddresses()
        {
            using (RWLSExtension.UpgradableReadLock(LockManager.Locker))
            using (DBManager.dbHelper.GetConnection())
            {
                PartnerAddressServiceResponse response = new PartnerAddressServiceResponse();

                // In this class the rights check runs after the lock and connection are taken, so
                // a denied caller still waits for the lock.
                if (!CheckCRMRights(ref response, ActionsEnum.Read))
                    return response;
                response.PartnerAddresses = PartnerAddressesRepository.GetAll();

                this.SaveTraceMessage(ServiceIds.PartnerAddressesService_GetAllPartnerAddresses,TraceAction.Read,typeof(PartnerAddress),0,"Get all PartnerAddresses");
                return response;
            }
        }

        public PartnerAddressServiceResponse GetPartnerAddress(int id)
        {
            using (RWLSExtension.UpgradableReadLock(LockManager.Locker))
            using (DBManager.dbHelper.GetConnection())
            {
                PartnerAddressServiceResponse response = new PartnerAddressServiceResponse();
                // The list is created before the rights check, so even a denied or not-found
                // response carries an empty list rather than null.
                response.PartnerAddresses = new List<PartnerAddress>();
                if (!CheckCRMRights(ref response, ActionsEnum.Read))
                    return response;
                PartnerAddress PartnerAddress = PartnerAddressesRepository.Get(id);

                if (PartnerAddress != null)
                {
                    response.PartnerAddresses.Add(PartnerAddress);
                    this.SaveTraceMessage(ServiceIds.PartnerAddressesService_GetPartnerAddress, TraceAction.Read, typeof (PartnerAddress), PartnerAddress.Id, "Read PartnerAddress");
                }
                else
                {
                    // Not-found uses the response type's DoesNotExist code rather than a literal,
                    // and no trace is written for it.
                    response.Status = PartnerAddressServiceResponse.DoesNotExist;
                    response.Message = "PartnerAddress z zahtevanim id ne obstaja";
                }

                return response;
            }
        }

        /// <summary>
        /// Saves an address. Id 0 means a new record and needs the Create right; any other Id
        /// needs Update.
        /// </summary>
        public PartnerAddressServiceResponse SavePartnerAddress(PartnerAddress PartnerAddress)
        {
            PartnerAddressServiceResponse response = new PartnerAddressServiceResponse();
            // The rights check below runs inside the try and after the transaction has begun, so a
            // denied save returns without Commit.
            using (RWLSExtension.WriteLock(LockManager.Locker))
            using (DBManager.dbHelper.GetConnection())
            using (FentevoTransaction transaction = DBManager.dbHelper.BeginTransaction())
            {
                try
                {
                    // && binds tighter than ||, so this reads as (Id!=0 and no Update right) or
                    // (Id==0 and no Create right).
                    if (PartnerAddress.Id != 0 && !CheckCRMRights(ref response, ActionsEnum.Update) || PartnerAddress.Id == 0 && !CheckCRMRights(ref response, ActionsEnum.Create))
                        return response;

                    // The Create or Update choice is taken from Id before Save runs. The trace
                    // below reads PartnerAddress.Id after Save, so it records whatever Id Save
                    // leaves on the object.
                    TraceAction action = TraceAction.Update;
                    string actionMessage = "Save PartnerAddress";
                    if (PartnerAddress.Id == 0)
                    {
                        action = TraceAction.Create;
                        actionMessage = "Save new PartnerAddress";
                    }

                    PartnerAddressesRepository.Save(PartnerAddress);

                    response.PartnerAddresses = new List<PartnerAddress>();
                    response.PartnerAddresses.Add(PartnerAddress);
                    this.SaveTraceMessage(ServiceIds.PartnerAddressesService_SavePartnerAddress, action, typeof (PartnerAddress), PartnerAddress.Id, actionMessage);
                    // Commit comes last, so an exception from Save or from the trace skips it and
                    // reaches the rollback below.
                    transaction.Commit();
                }
                catch (Exception e)
                {
                    // Save failures use -4, a code that CheckCRMRights never sets, so callers can
                    // tell them apart from rights failures.
                    response.Status = -4;
                    response.Message = "Failed to save partner address";
                    log.LogMessage(Message.Lever10, "Failed to save partner address. Trying to do rollback", e);
                    try
                    {
                        transaction.Rollback();
                    }
                    catch (Exception ex)
                    {
                        // A rollback failure is only logged, so the -4 response is still returned.
                        log.LogMessage(Message.Lever10, "Failed to do rollback for save partner address", ex);
                    }
                }
                return response;
            }
        }

        /// <summary>
        /// Same gate as the mail service: license, then session type, then CRMFullAccess on a
        /// non-null user, with Status -2, -1 or -3 on failure.
        /// </summary>
        private bool CheckCRMRights(ref PartnerAddressServiceResponse response, ActionsEnum action)
        {
            if (!CodeksConfigManager.haveLicense(8, 7))
            {
                response.Status = -2;
                response.Message = "Invalid license";
                return false;
            }
            if (sessionData.SessionType != SessionTypes.Codeks)
            {
                response.Status = -1;
                response.Message = "Invalid session type";
                return false;
            }

            if (sessionData.User != null && sessionData.User.CRMFullAccess)
                return true;
            response.Status = -3;
            response.Message = "User does not have right for PartnerAddress";
            return false;
        }
    }
}
