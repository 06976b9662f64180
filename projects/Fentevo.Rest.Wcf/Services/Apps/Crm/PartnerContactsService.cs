/*
 * Exposes partner contacts over the service layer: listing, single lookup, DataTables paging,
 * per-partner listing, saving and deleting. Each method builds a PartnerContactServiceResponse and
 * reports refusals and failures through its Status and Message. The codes are -1 for a wrong
 * session or a missing contact on delete, -2 for the license check, -3 for missing CRM rights and
 * -4 for a failed save. Read methods go through CheckCRMRights, which admits super admins in an
 * admin session or users with CRMFullAccess, while save and delete admit only super admins in an
 * admin session. The repository calls in every method run inside an upgradable read lock and an
 * open connection, and successful calls write a trace record.
 */
using System;
using System.Collections.Generic;
using Fentevo.Domain;
using Fentevo.FentevoLib;
using Fentevo.Rest.Shared.Responses;
using Fentevo.FentevoLib.Definitions;
using System.ServiceModel;
using Fentevo.Application.Managers;
using Fentevo.DAL;
using Fentevo.Application.Repositories.Crm;
using static Fentevo.Domain.AdminRight;
using Fentevo.Domain.Crm;
using Fentevo.FentevoLib.Logger;

namespace Fentevo.Rest.Services.Apps.Crm
{
    /// <summary>
    /// Methods here rely on the inherited session state (CurrentSessionType, sessionData) and on
    /// the log field declared at the bottom.
    /// </summary>
    public class PartnerContactsService : ServiceBase, IPartnerContactsService
    {

        public PartnerContactServiceResponse GetAllPartnerContacts()
        {
            // The connection variable is not read again; its using block only ties the
            // connection's lifetime to the repository call and trace below, and it is released on
            // every return path, including the early rights return.
            using (LockManager.Locker.UpgradableReadLock())
            using (var conn = DBManager.dbHelper.GetConnection())
            {
                var response = new PartnerContactServiceResponse();
                // On a denied check CheckCRMRights has already filled Status and Message, and
                // PartnerContacts is left unassigned here, unlike GetPartnerContact, which creates
                // an empty list first.
                if (!CheckCRMRights(ref response, ActionsEnum.VIEW))
                    return response;

                // Passing true (includeDeleted) reads every contact from the database, deleted
                // ones included; the paged list leaves deleted contacts out.
                response.PartnerContacts = PartnerContactsRepository.GetAll(true);
                // Trace object id 0 marks a read of the whole set rather than of one record.
                SaveTraceMessage(ServiceIds.GetAllPartnerContacts_53001, TraceAction.Read, typeof(PartnerContact), 0, "Get all PartnerContacts");

                return response;
            }
        }
        public PartnerContactServiceResponse GetPartnerContact(int id)
        {
            using (LockManager.Locker.UpgradableReadLock())
            using (var conn = DBManager.dbHelper.GetConnection())
            {
                var response = new PartnerContactServiceResponse();
                // The list is created before the rights check so that every response from this
                // method, whether denied or not found, carries a list that is empty when nothing
                // was found.
                response.PartnerContacts = new List<PartnerContact>();

                if (!CheckCRMRights(ref response, ActionsEnum.VIEW))
                    return response;

                var partnerContact = PartnerContactsRepository.Get(id);
                // A missing id is not an exception: the response gets the DoesNotExist status and
                // a message, and no trace is written.
                if (partnerContact != null)
                {
                    response.PartnerContacts.Add(partnerContact);
                    SaveTraceMessage(ServiceIds.GetPartnerContact_53002, TraceAction.Read, typeof(PartnerContact), partnerContact.Id, "Read PartnerContact");
                }
                else
                {
                    response.Status = PartnerContactServiceResponse.DoesNotExist;
                    response.Message = "PartnerContact z zahtevanim id ne obstaja";
                }

                return response;
            }
        }

        /// <summary>
        /// Saves a new or existing contact inside one transaction; Commit runs only after both the
        /// repository save and the trace call have returned without throwing.
        /// </summary>
        public PartnerContactServiceResponse SavePartnerContact(PartnerContact partnerContact)
        {
            var response = new PartnerContactServiceResponse();

            //Check session
            if ((CurrentSessionType != SessionTypes.AdminSession) || !sessionData.IsSuperAdmin)
            {
                response.Status = -1;
                response.Message = "Invalid session type";
                return response;
            }

            if (!CodeksConfigManager.haveLicense(8, 7))
            {
                response.Status = -2;
                response.Message = "Invalid license";

                return response;
            }

            using (LockManager.Locker.UpgradableReadLock())
            using (var conn = DBManager.dbHelper.GetConnection())
            using (var transaction = DBManager.dbHelper.BeginTransaction())
            {
                try
                {
                    // The returned id is copied onto the contact only for new records (Id 0). For
                    // example, a new contact with Id 0 stored as row 42 gets Id 42 and is traced
                    // as Added with 42, while an existing contact with Id 7 keeps 7 and is traced
                    // as Edited.
                    var id = PartnerContactsRepository.Save(partnerContact);
                    var ta = TraceAction.Edited;
                    var str = "Save PartnerContact";
                    if (partnerContact.Id == 0)
                    {
                        partnerContact.Id = id;
                        ta = TraceAction.Added;
                        str = "Save new PartnerContact";
                    }

                    // The list is filled before the trace and Commit, so if either of those throws
                    // the caller gets status -4 with the contact still in PartnerContacts; Status
                    // is what tells success apart.
                    response.PartnerContacts = new List<PartnerContact>();
                    response.PartnerContacts.Add(partnerContact);

                    SaveTraceMessage(ServiceIds.SavePartnerContact_53003, ta, typeof(PartnerContact), partnerContact.Id, str);

                    transaction.Commit();
                }
                catch (Exception ex)
                {
                    response.Status = -4;
                    response.Message = "Failed to save partner";
                    log.LogMessage(Message.Error_Unexpected, $"Failed to save partner contect. Trying to do rollback", ex);
                    // A failing rollback is logged and swallowed, so the caller still receives the
                    // -4 response rather than the rollback exception.
                    try
                    {
                        transaction.Rollback();
                    }
                    catch (Exception rex)
                    {
                        log.LogMessage(Message.Error_Unexpected, $"Failed to do rollback for save partner contact", rex);
                    }
                }
                return response;
            }
        }

        public PartnerContactServiceResponse DeletePartnerContact(int partnerContactId)
        {
            using (LockManager.Locker.UpgradableReadLock())
            using (var conn = DBManager.dbHelper.GetConnection())
            {
                // Unlike SavePartnerContact, this method runs its session and license checks after
                // the lock and connection are taken.
                var response = new PartnerContactServiceResponse();
                //Check session
                if ((CurrentSessionType != SessionTypes.AdminSession) || !sessionData.IsSuperAdmin)
                {
                    response.Status = -1;
                    response.Message = "Invalid session type";
                    return response;
                }

                if (!CodeksConfigManager.haveLicense(8, 7))
                {
                    response.Status = -2;
                    response.Message = "Invalid license";

                    return response;
                }

                var partnerContact = PartnerContactsRepository.Get(partnerContactId);

                // A missing contact reuses status -1, the same code as a wrong session, so callers
                // can tell the two apart only by Message.
                if(partnerContact == null)
                {
                    response.Status = -1;
                    response.Message = "PartnerContact does not exits!";
                    return response;
                }

                // The delete runs without a transaction or try block, so an exception from it
                // propagates out of this method and no trace is written.
                PartnerContactsRepository.Delete(partnerContact);

                response.Status = 0;
                response.Message = "PartnerContact successfully deleted";
                SaveTraceMessage(ServiceIds.DeletePartnerContact_53004, TraceAction.Deleted, typeof(Partner), partnerContactId, "", ServiceTraceTypes.ToServer);

                return response;
            }
        }

        public PartnerContactServiceResponse GetPartnerContactsPaged(int draw, DataTablesColumn[] columns, DataTablesOrder[] order, int start, int length, DataTablesSearch search)
        {
            using (LockManager.Locker.UpgradableReadLock())
            using (var conn = DBManager.dbHelper.GetConnection())
            {
                var response = new PartnerContactServiceResponse();
                if (!CheckCRMRights(ref response, ActionsEnum.VIEW))
                    return response;

                int totalData;
                int totalFiltered;
                var partnerContacts = PartnerContactsRepository.GetPaged(start, length, columns, order, search, out totalData, out totalFiltered);

                // The client's draw counter is echoed as sEcho so a DataTables client can match
                // this reply to its request. The two totals come from GetPaged's out parameters
                // and fill the unfiltered and filtered counts that the DataTables protocol reads.
                response.sEcho = draw;
                response.iTotalRecords = totalData;
                response.iTotalDisplayRecords = totalFiltered;

                response.PartnerContacts = partnerContacts;
                SaveTraceMessage(ServiceIds.GetPartnerContactsPaged_53006, TraceAction.Read, typeof(PartnerContact), 0, "Get all PartnerContacts");

                return response;
            }
        }

        public PartnerContactServiceResponse GetContactsForPartner(int partnerId)
        {
            // The response is created outside the using blocks so the single return after them
            // hands it back once the connection is closed.
            var response = new PartnerContactServiceResponse();

            using (LockManager.Locker.UpgradableReadLock())
            using (var conn = DBManager.dbHelper.GetConnection())
            {
                if (!CheckCRMRights(ref response, ActionsEnum.VIEW))
                    return response;

                response.PartnerContacts = PartnerContactsRepository.GetForPartner(partnerId);

                SaveTraceMessage(ServiceIds.GetContactsForPartner_53005, TraceAction.Read, typeof(PartnerContact), 1, $"Got contacts for partner with id: {partnerId}");
            }

            return response;
        }

        /// <summary>
        /// Checks in a fixed order. The license check comes first (-2 on failure), then a super
        /// admin in an admin session is admitted, then any session whose user has CRMFullAccess;
        /// everything else, including a session with no user, ends with -3 written into the
        /// response.
        /// </summary>
        private bool CheckCRMRights(ref PartnerContactServiceResponse response, ActionsEnum action)
        {
            if (!CodeksConfigManager.haveLicense(8, 7))
            {
                response.Status = -2;
                response.Message = "Invalid license";

                return false;
            }

            if ((CurrentSessionType == SessionTypes.AdminSession) && sessionData.IsSuperAdmin)
                return true;

            if ((sessionData.User != null) && sessionData.User.CRMFullAccess)
                return true;
          
            response.Status = -3;
            response.Message = "User does not have right for PartnerContacts";

            return false;
        }

        /// <summary>
        /// Each service instance gets its logger when constructed; only the save path uses it, to
        /// record the failure and any rollback failure.
        /// </summary>
        private IMessageLog log = MessageLogFactory.GetMessageLogger();
    }
}
