/*
 * Serves CRM partner contacts over HTTP POST: list all, fetch by id, a DataTables paged list, the
 * contacts of one partner, save and delete. Read actions pass through CheckCRMRights, which
 * accepts a Fentevo super-admin session or a user with CRMFullAccess once the licence check
 * passes. Save and delete instead test inline for a super-admin session and then the licence.
 * Every action runs under the shared upgradable read lock, and save adds a database transaction
 * that is committed only after the repository save and the trace succeed. Outcomes are reported
 * through a Status code and Message on the response, and successful actions write a trace message.
 */
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories.Crm;
using Fentevo.DAL;
using Fentevo.Domain;
using static Fentevo.Domain.AdminRight;
using Fentevo.Domain.Crm;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Logger;
using Fentevo.Rest.Controllers;
using Fentevo.Rest.Shared.Responses;
using Microsoft.AspNetCore.Connections.Features;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Collections.Generic;

namespace Fentevo.Rest.Services.Apps.Crm
{
    /// <summary>
    /// 'Stičišče' za kontakte uporabnikov.
    /// </summary>
    [ApiController]
    [Route("Crm/PartnerContactService")]
    public class PartnerContactController : FentevoWebApiControllerBase
    {
        /// <summary>
        /// Unlike addresses, contact reads also admit a Fentevo super-admin session, while save
        /// and delete admit only that session.
        /// </summary>
        public PartnerContactController(IHttpContextAccessor httpContextAccessor) : base(typeof(PartnerContactController), httpContextAccessor)
        {
        }

        /// <summary>
        /// Dobimo vse kontakte.
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        [Route("GetAll")]
        public PartnerContactServiceResponse GetAllPartnerContacts()
        {
            using (LockManager.Locker.UpgradableReadLock())
            {
                PartnerContactServiceResponse response = new PartnerContactServiceResponse();

                // A denial leaves PartnerContacts unassigned here, unlike GetPartnerContact, which
                // creates an empty list before checking.
                if (!this.CheckCRMRights(ref response, ActionsEnum.Read))
                    return response;

                response.PartnerContacts = PartnerContactsRepository.GetAll(true);

                SaveTraceMessage(ServiceIds.PartnerContact_GetAll, TraceAction.Read, typeof(PartnerContact),
                    0, "Get all PartnerContacts");

                return response;
            }
        }

        /// <summary>
        /// Dobimo na podlagi ID kontaka.
        /// </summary>
        /// <param name="id">ID kontakta</param>
        /// <returns></returns>
        [HttpPost]
        [Route("Get")]
        public PartnerContactServiceResponse GetPartnerContact(int id)
        {
            using (LockManager.Locker.UpgradableReadLock())
            {
                PartnerContactServiceResponse response = new PartnerContactServiceResponse();
                // The list is created before the rights check, so even a denied or not-found reply
                // holds an empty list.
                response.PartnerContacts = new List<PartnerContact>();

                if (!this.CheckCRMRights(ref response, ActionsEnum.Read))
                    return response;

                PartnerContact partnerContact = PartnerContactsRepository.Get(id);

                if (partnerContact != null)
                {
                    response.PartnerContacts.Add(partnerContact);

                    SaveTraceMessage(ServiceIds.PartnerContact_Get, TraceAction.Read, typeof(PartnerContact),
                        partnerContact.Id, "Read PartnerContact");
                }
                else
                {
                    // Not found sets Status to DoesNotExist and skips the trace.
                    response.Status = PartnerContactServiceResponse.DoesNotExist;
                    response.Message = "PartnerContact z zahtevanim id ne obstaja";
                }

                return response;
            }
        }

        #region Save

        /// <summary>
        /// Shrani kontakt.
        /// </summary>
        /// <param name="partnerContact">Kontakt</param>
        /// <returns>Odziv</returns>
        [HttpPost]
        [Route("Save")]
        public PartnerContactServiceResponse SavePartnerContact(PartnerContact partnerContact)
        {
            PartnerContactServiceResponse response = new PartnerContactServiceResponse();

            #region Validacije in pridobivanje podatkov
            // Save checks the session before the licence, the reverse order of CheckCRMRights. A
            // non-super-admin without a licence therefore gets -1 here but -2 on reads, and
            // CRMFullAccess web users cannot save at all.
            if (CurrentSessionType != SessionTypes.Fentevo || sessionData.IsSuperAdmin == false)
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
            #endregion

            // Save holds the upgradable read lock, not the write lock that the address save takes,
            // and opens the transaction inside it.
            using (LockManager.Locker.UpgradableReadLock())
            {
                using (FentevoTransaction t = DBManager.dbHelper.BeginTransaction())
                {
                    try
                    {
                        // The repository save runs first, and its returned id is kept for the
                        // create case below.
                        int newId = PartnerContactsRepository.Save(partnerContact);

                        TraceAction trActoion = TraceAction.Update;
                        string message = "Save PartnerContact";
                        // Create versus update is decided after Save from Id. If Id is still 0,
                        // newId is copied in and the action becomes Create. For example, Id 0
                        // saved as 57 is returned and traced as 57.
                        if (partnerContact.Id == 0) 
                        {
                            partnerContact.Id = newId;
                            trActoion = TraceAction.Create;
                            message = "Save new PartnerContact";
                        }

                        response.PartnerContacts = new List<PartnerContact>(); // ker vracamo nazaj poleg ostalega se novega objekta
                        response.PartnerContacts.Add(partnerContact);

                        // trace
                        SaveTraceMessage(ServiceIds.PartnerContact_Save, trActoion, typeof(PartnerContact), partnerContact.Id, message);

                        // Commit follows the trace, so an exception from Save or the trace reaches
                        // the catch with nothing committed.
                        t.Commit();
                    }
                    catch (Exception ex)
                    {
                        // Status -4 marks a failed save. The rollback runs in its own try, so its
                        // failure is logged without replacing the response.
                        response.Status = -4;
                        response.Message = "Failed to save partner";
                        log.LogMessage(Message.E1002, "Failed to save partner contect. Trying to do rollback", ex);

                        try
                        {
                            t.Rollback();
                        }
                        catch (Exception ex2)
                        {
                            log.LogMessage(Message.E1002, "Failed to do rollback for save partner contact", ex2);
                        }
                    }

                    return response;
                }




            }
        }
        #endregion

        /// <summary>
        /// Izbrišemo kontakt.
        /// </summary>
        /// <param name="partnerContactId">ID kontakta</param>
        /// <returns>Odziv</returns>
        [HttpPost]
        [Route("Delete")]
        public PartnerContactServiceResponse DeletePartnerContact([FromBody] int partnerContactId)
        {
            // The lock is taken before the session and licence checks, whereas SavePartnerContact
            // checks first and locks afterwards.
            using (LockManager.Locker.UpgradableReadLock())
            {
                PartnerContactServiceResponse response = new PartnerContactServiceResponse();

                if (CurrentSessionType != SessionTypes.Fentevo || sessionData.IsSuperAdmin == false)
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

                // Loading the contact first turns an unknown id into a reported error before any
                // Delete call.
                PartnerContact partnerToDelete = PartnerContactsRepository.Get(partnerContactId);

                if (partnerToDelete == null)
                {
                    // Not found reuses Status -1, the same code as an invalid session, so only
                    // Message tells the two apart.
                    response.Status = -1;
                    response.Message = "PartnerContact does not exits!";
                    return response;
                }

                // Status 0 and the trace are reached only if Delete returns; an exception from it
                // propagates out of the action.
                PartnerContactsRepository.Delete(partnerToDelete);

                response.Status = 0;
                response.Message = "PartnerContact successfully deleted";
                // The delete trace is keyed by the requested id, with an empty message and the
                // Planned trace type.
                SaveTraceMessage(ServiceIds.PartnerContact_Delete, TraceAction.Delete, typeof(PartnerContact),
                                partnerContactId, "", ServiceTraceTypes.Planned);
                return response;
            }
        }

        #region GetPartnerContactsPaged

        /// <summary>
        /// Dobimo kontakte iz partnerjev s straničenjem.
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("GetPartnerContactsPaged")]
        public PartnerContactServiceResponse GetPartnerContactsPaged(DataTablesRequest request)
        {
            // The DataTables request is unpacked: start and length pick the page, columns, order
            // and search are handed to the repository, and draw is echoed back.
            int draw = request.draw;
            DataTablesColumn[] columns = request.columns;
            DataTablesOrder[] orders = request.order;
            int start = request.start;
            int length = request.length;
            DataTablesSearch search = request.search;

            PartnerContactServiceResponse response;
            List<PartnerContact> tmp;

            int totalCount;
            int filteredCount;

            using (LockManager.Locker.UpgradableReadLock())
            {
                response = new PartnerContactServiceResponse();

                if (!this.CheckCRMRights(ref response, ActionsEnum.Read))
                    return response;

                // GetPaged returns the page and reports two counts through out parameters, which
                // become iTotalRecords and iTotalDisplayRecords.
                tmp = PartnerContactsRepository.GetPaged(start, length, columns, orders, search, out totalCount, out filteredCount);

                // Returning the caller's draw number as sEcho lets the client match this reply to
                // its request.
                response.sEcho = draw;
                response.iTotalRecords = totalCount;
                response.iTotalDisplayRecords = filteredCount;
                response.PartnerContacts = tmp;

                SaveTraceMessage(ServiceIds.Partner_TableGetAll, TraceAction.Read, typeof(PartnerContact),
                    0, "Get all PartnerContacts");

                return response;
            }
        }
        #endregion

        /// <summary>
        /// Dobi vse kontakte za neki partnerain.
        /// </summary>
        /// <param name="partnerId">ID partnerja</param>
        /// <returns></returns>
        [HttpPost]
        [Route("GetContactsForPartner")]
        public PartnerContactServiceResponse GetContactsForPartner([FromBody] int partnerId)
        {
            // The response is created before the lock here, but as elsewhere it is only filled
            // inside it.
            PartnerContactServiceResponse response = new PartnerContactServiceResponse();

            using (LockManager.Locker.UpgradableReadLock())
            {
                if (!this.CheckCRMRights(ref response, ActionsEnum.Read))
                    return response;

                // An unknown partnerId is not treated as an error; whatever the repository returns
                // is passed on with Status untouched.
                response.PartnerContacts = PartnerContactsRepository.GetForPartner(partnerId);

                // The trace record id is the constant 1, and the partner id appears only in the
                // message text.
                SaveTraceMessage(ServiceIds.Crm_PartnerContactFindForPartner, TraceAction.Read, typeof(PartnerContact),
                    1, "Got contacts for partner with id: " + partnerId.ToString());
            }

            return response;
        }


        /// <summary>
        /// Grants access to a Fentevo super-admin session or to a user with CRMFullAccess; the
        /// action argument is not used, so read, create and update need the same right.
        /// </summary>
        private bool CheckCRMRights(ref PartnerContactServiceResponse response, ActionsEnum action)
        {
            // The licence check comes first, so an unlicensed call yields -2 whatever the session.
            if (!CodeksConfigManager.haveLicense(8, 7))
            {
                response.Status = -2;
                response.Message = "Invalid license";
                return false;
            }

            // A super-admin session passes without needing a User. Otherwise a null User falls
            // through to -3 instead of throwing.
            if (CurrentSessionType == SessionTypes.Fentevo && sessionData.IsSuperAdmin)
            {
                return true;
            }

            if (sessionData.User != null && sessionData.User.CRMFullAccess)
            {
                return true; ;
            }

            response.Status = -3;
            response.Message = "User does not have right for PartnerContacts";
            return false;
        }
    }

}
