/*
 * Serves CRM partners over HTTP POST: list all, fetch by id, a DataTables paged list, save and
 * delete. Reads go through CheckCRMRights, which, after the licence check, admits a Fentevo
 * super-admin session or a user with CRMFullAccess. Save and delete check inline for a super-admin
 * session first and the licence second. Every action holds the shared upgradable read lock, and
 * save wraps the repository call and the trace in a database transaction committed only when both
 * succeed. Outcomes are reported as a Status code and Message on the response.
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
    [ApiController]
    [Route("Crm/PartnerService")]
    public class PartnerController : FentevoWebApiControllerBase
    {
        public PartnerController(IHttpContextAccessor httpContextAccessor) : base(typeof(PartnerController), httpContextAccessor)
        {
        }

        #region GetAll

        [HttpPost]
        [Route("GetAll")]
        public PartnerServiceResponse GetAllPartners()
        {
            using (LockManager.Locker.UpgradableReadLock())
            {
                PartnerServiceResponse response = new PartnerServiceResponse();

                // A denial leaves Partners unassigned, whereas GetPartner creates an empty list
                // first.
                if (!this.CheckCRMRights(ref response, ActionsEnum.Read))
                    return response;

                response.Partners = PartnersRepository.GetAll();

                SaveTraceMessage(ServiceIds.Partner_GetAll, TraceAction.Read, typeof(Domain.Crm.Partner),
                    0, "Get all partners");

                return response;
            }
        }
        #endregion

        #region Details

        [HttpPost]
        [Route("Get")]
        public PartnerServiceResponse GetPartner(int id)
        {
            using (LockManager.Locker.UpgradableReadLock())
            {
                PartnerServiceResponse response = new PartnerServiceResponse();
                // Set before the rights check, so denied and not-found replies carry an empty
                // list.
                response.Partners = new List<Domain.Crm.Partner>();

                if (!this.CheckCRMRights(ref response, ActionsEnum.Read))
                    return response;

                Domain.Crm.Partner partner = PartnersRepository.Get(id);

                if (partner != null)
                {
                    response.Partners.Add(partner);

                    SaveTraceMessage(ServiceIds.Partner_Get, TraceAction.Read, typeof(Domain.Crm.Partner),
                        partner.Id, "Read partner");
                }
                else
                {
                    // For an unknown id: Status DoesNotExist, an empty list and no trace.
                    response.Status = PartnerServiceResponse.DoesNotExist;
                    response.Message = "Partner z zahtevanim id ne obstaja";
                }

                return response;
            }
        }

        [HttpPost]
        [Route("GetPartnersPaged")]
        public PartnerServiceResponse GetPartnersPaged(DataTablesRequest request)
        {
            // Start and length pick the page, columns, order and search go to the repository
            // unchanged, and draw is echoed back.
            int draw = request.draw;
            DataTablesColumn[] columns = request.columns;
            DataTablesOrder[] orders = request.order;
            int start = request.start;
            int length = request.length;
            DataTablesSearch search = request.search;

            PartnerServiceResponse response;
            List<Domain.Crm.Partner> tmp;

            int totalCount;
            int filteredCount;


            using (LockManager.Locker.UpgradableReadLock())
            {
                response = new PartnerServiceResponse();

                if (!this.CheckCRMRights(ref response, ActionsEnum.Read))
                    return response;

                // The page comes back as the result, and the total and filtered counts come
                // through out parameters.
                tmp = PartnersRepository.GetPaged(start, length, columns, orders, search, out totalCount, out filteredCount);

                // Echoing draw as sEcho lets the client pair this reply with its request; the two
                // counts feed the table's total and filtered figures.
                response.sEcho = draw;
                response.iTotalRecords = totalCount;
                response.iTotalDisplayRecords = filteredCount;
                response.Partners = tmp;

                SaveTraceMessage(ServiceIds.Partner_TableGetAll, TraceAction.Read, typeof(Domain.Crm.Partner),
                    0, "Get all partners");

                return response;
            }
        }

        #endregion

        #region Save

        /// <summary>
        /// Shrani partnerja
        /// </summary>
        /// <param name="Partner"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("Save")]
        public PartnerServiceResponse SavePartner(Domain.Crm.Partner Partner)
        {
            PartnerServiceResponse response = new PartnerServiceResponse();

            // Save accepts only a Fentevo super-admin session, narrower than reads, which also
            // admit web users with CRMFullAccess.
            if (CurrentSessionType != SessionTypes.Fentevo || sessionData.IsSuperAdmin == false)
            {
                response.Status = -1;
                response.Message = "Invalid session type";
                return response;
            }
            // The licence is checked second here, so a non-super-admin session without a licence
            // gets -1, while reads give -2 for the same case.
            if (!CodeksConfigManager.haveLicense(8, 7))
            {
                response.Status = -2;
                response.Message = "Invalid license";
                return response;
            }


            // Save holds the upgradable read lock like the reads, and the transaction is opened
            // inside it.
            using (LockManager.Locker.UpgradableReadLock())
            {
                using (FentevoTransaction t = DBManager.dbHelper.BeginTransaction())
                {
                    try
                    {
                        // Create or update is judged from Id before Save, so an incoming Id 0 is
                        // traced as Create. The traced and returned Id is whatever Partner holds
                        // after Save.
                        TraceAction trActoion = TraceAction.Update;
                        string message = "Save partner";
                        if (Partner.Id == 0)
                        {
                            trActoion = TraceAction.Create;
                            message = "Save new partner";
                        }

                        PartnersRepository.Save(Partner);

                        response.Partners = new List<Domain.Crm.Partner>(); // ker vracamo nazaj poleg ostalega se novega objekta
                        response.Partners.Add(Partner);

                        // trace
                        SaveTraceMessage(ServiceIds.Partner_Save, trActoion, typeof(Domain.Crm.Partner), Partner.Id, message);

                        // Commit is last, after the trace, so a failing Save or trace reaches the
                        // catch with nothing committed.
                        t.Commit();
                    }
                    catch (Exception ex)
                    {
                        // Any exception gives Status -4. A failed rollback is logged in its own
                        // catch, and the -4 response still goes out.
                        response.Status = -4;
                        response.Message = "Failed to save partner";
                        log.LogMessage(Message.E1002, "Failed to save partner. Trying to do rollback", ex);

                        try
                        {
                            t.Rollback();
                        }
                        catch (Exception ex2)
                        {
                            log.LogMessage(Message.E1002, "Failed to do rollback for save partner", ex2);
                        }
                    }

                    return response;
                }
            }
        }
        #endregion

        /// <summary>
        /// Izbrišemo partnerja.
        /// </summary>
        /// <param name="partnerId">ID partnerja</param>
        /// <returns>Odziv</returns>
        [HttpPost]
        [Route("Delete")]
        public PartnerServiceResponse DeletePartner([FromBody] int partnerId)
        {
            PartnerServiceResponse response = new PartnerServiceResponse();

            // The session is checked before the licence and before the lock is taken.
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

            using (LockManager.Locker.UpgradableReadLock())
            {
                // Loading the partner first turns an unknown id into a reply before any Delete
                // call.
                Domain.Crm.Partner partnerToDelete = PartnersRepository.Get(partnerId);

                if (partnerToDelete == null)
                {
                    // Not found reuses -1, the invalid-session code; only Message differs.
                    response.Status = -1;
                    response.Message = "Partner does not exits!";
                    return response;
                }

                // Status 0 and the trace are reached only if Delete returns; an exception
                // propagates out of the action.
                PartnersRepository.Delete(partnerToDelete);

                response.Status = 0;
                response.Message = "Partner successfully deleted";
                // The delete is traced by the requested id, with an empty message and the Planned
                // trace type.
                SaveTraceMessage(ServiceIds.Partner_Delete, TraceAction.Delete, typeof(Domain.Crm.Partner),
                                partnerId, "", ServiceTraceTypes.Planned);
                return response;
            }
        }



        /// <summary>
        /// Checks the licence, then a super-admin session, then the user's CRMFullAccess; the first
        /// that decides sets the result. It returns -2 for the licence and -3 when neither access
        /// path holds. The action argument is never read, so every read needs the same right.
        /// </summary>
        private bool CheckCRMRights(ref PartnerServiceResponse response, ActionsEnum action)
        {
            if (!CodeksConfigManager.haveLicense(8, 7))
            {
                response.Status = -2;
                response.Message = "Invalid license";
                return false;
            }

            if (CurrentSessionType == SessionTypes.Fentevo && sessionData.IsSuperAdmin)
            {
                return true;
            }

            // A null User is not an error here; it falls through to -3.
            if (sessionData.User != null && sessionData.User.CRMFullAccess)
            {
                return true; ;
            }

            response.Status = -3;
            response.Message = "User does not have right for Partner";
            return false;
        }
    }
}
