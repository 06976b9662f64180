/*
 * Serves CRM partner addresses over HTTP POST: it lists all of them, fetches one by id, and
 * creates or updates one. Every action first runs CheckCRMRights, which needs the licence check to
 * pass, a WebUser session and a user with CRMFullAccess. When any of these fails, it writes a
 * negative Status and a Message into the response instead of raising an HTTP error. Reads hold the
 * shared upgradable read lock. Save takes the exclusive write lock and then a database
 * transaction, which is committed only after both the repository save and the trace entry succeed.
 * Each successful action records a trace message keyed by a service id.
 */
namespace Fentevo.Rest.Services.Apps.Crm
{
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

    [ApiController]
    [Route("Crm/PartnerAddressService")]
    public class PartnerAddressController : FentevoWebApiControllerBase
    {
        public PartnerAddressController(IHttpContextAccessor httpContextAccessor) : base(typeof(PartnerAddressController), httpContextAccessor)
        {
        }

        #region GetAll

        [HttpPost]
        [Route("GetAll")]
        public PartnerAddressServiceResponse GetAllPartnerAddresses()
        {
            using (LockManager.Locker.UpgradableReadLock())
            {
                PartnerAddressServiceResponse response = new PartnerAddressServiceResponse();

                // A denial returns before PartnerAddresses is assigned here, so a rejected reply
                // carries no list from this method.
                if (!this.CheckCRMRights(ref response, ActionsEnum.Read))
                    return response;


                response.PartnerAddresses = PartnerAddressesRepository.GetAll();

                // A list read is traced with record id 0 because no single address is involved.
                SaveTraceMessage(ServiceIds.PartnerAddress_GetAll, TraceAction.Read, typeof(PartnerAddress),
                    0, "Get all PartnerAddresses");

                return response;
            }
        }
        #endregion

        #region Details

        [HttpPost]
        [Route("Get")]
        public PartnerAddressServiceResponse GetPartnerAddress(int id)
        {
            using (LockManager.Locker.UpgradableReadLock())
            {
                PartnerAddressServiceResponse response = new PartnerAddressServiceResponse();
                // The list is created before the rights check, so a denied or not-found reply
                // still holds an empty list rather than none.
                response.PartnerAddresses = new List<PartnerAddress>();

                if (!this.CheckCRMRights(ref response, ActionsEnum.Read))
                    return response;

                PartnerAddress PartnerAddress = PartnerAddressesRepository.Get(id);

                if (PartnerAddress != null)
                {
                    response.PartnerAddresses.Add(PartnerAddress);

                    SaveTraceMessage(ServiceIds.PartnerAddress_Get, TraceAction.Read, typeof(PartnerAddress),
                        PartnerAddress.Id, "Read PartnerAddress");
                }
                else
                {
                    // For an unknown id, Status becomes DoesNotExist and the list stays empty; no
                    // trace is written on this path.
                    response.Status = PartnerAddressServiceResponse.DoesNotExist;
                    response.Message = "PartnerAddress z zahtevanim id ne obstaja";
                }

                return response;
            }
        }

        #endregion

        #region Save

        /// <summary>
        /// Shrani partner address
        /// </summary>
        /// <param name="PartnerAddress"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("Save")]
        public PartnerAddressServiceResponse SavePartnerAddress(PartnerAddress PartnerAddress)
        {
            PartnerAddressServiceResponse response = new PartnerAddressServiceResponse();

            // Save takes the exclusive write lock, unlike the read actions, and only then opens
            // the transaction.
            using (LockManager.Locker.WriteLock())
            {
                using (FentevoTransaction t = DBManager.dbHelper.BeginTransaction())
                {

                    // The rights check runs inside the try, so a denial returns the response as it
                    // stands and leaves both using blocks without reaching Commit.
                    try
                    {
                        // Id zero is treated as a create and any other Id as an update.
                        if ((PartnerAddress.Id != 0 && !this.CheckCRMRights(ref response, ActionsEnum.Update)) ||
                            (PartnerAddress.Id == 0 && !this.CheckCRMRights(ref response, ActionsEnum.Create)))
                            return response;

                        // The trace action and message are chosen from Id before Save runs. An
                        // object arriving with Id 0 is traced as Create, while the traced id is
                        // whatever Id holds after Save.
                        TraceAction trActoion = TraceAction.Update;
                        string message = "Save PartnerAddress";
                        if (PartnerAddress.Id == 0)
                        {
                            trActoion = TraceAction.Create;
                            message = "Save new PartnerAddress";
                        }

                        PartnerAddressesRepository.Save(PartnerAddress);


                        response.PartnerAddresses = new List<PartnerAddress>(); // ker vracamo nazaj poleg ostalega se novega objekta
                        response.PartnerAddresses.Add(PartnerAddress);

                        // trace
                        SaveTraceMessage(ServiceIds.PartnerAddress_Save, trActoion, typeof(PartnerAddress), PartnerAddress.Id, message);

                        // Commit comes last, after the trace, so an exception from Save or
                        // SaveTraceMessage jumps to the catch with nothing committed.
                        t.Commit();
                    }
                    catch (Exception ex)
                    {
                        // Any exception yields Status -4. The rollback is tried in its own try, so
                        // a failing rollback is only logged and the -4 response is still returned.
                        response.Status = -4;
                        response.Message = "Failed to save partner address";
                        log.LogMessage(Message.E1002, "Failed to save partner address. Trying to do rollback", ex);

                        try
                        {
                            t.Rollback();
                        }
                        catch (Exception ex2)
                        {
                            log.LogMessage(Message.E1002, "Failed to do rollback for save partner address", ex2);
                        }
                    }

                    return response;
                }
            }
        }
        #endregion


        #region Util
        /// <summary>
        /// Preveri pravice uporabnika glede na spodnjo teko
        /// </summary>
        /// <param name="response">Odziv</param>
        /// <param name="action">tip akcije</param>
        /// <returns>True če ima</returns>
        private bool CheckCRMRights(ref PartnerAddressServiceResponse response, ActionsEnum action)
        {
            // Checks run in the order licence, session type, user right, so the first failing one
            // decides the code: -2, -1 or -3. The action argument is never read, so read, create
            // and update all need the same CRMFullAccess right.
            if (!CodeksConfigManager.haveLicense(8, 7))
            {
                response.Status = -2;
                response.Message = "Invalid license";
                return false;
            }

            // Only WebUser sessions pass here, so a Fentevo super-admin session is rejected with
            // -1, unlike in the contact and partner controllers.
            if (sessionData.SessionType != SessionTypes.WebUser)
            {
                response.Status = -1;
                response.Message = "Invalid session type";
                return false;
            }

            // A null User falls through to -3 rather than throwing.
            if (sessionData.User != null && sessionData.User.CRMFullAccess)
            {
                return true;
            }

            response.Status = -3;
            response.Message = "User does not have right for PartnerAddress";
            return false;

        }
        #endregion

    }
}
