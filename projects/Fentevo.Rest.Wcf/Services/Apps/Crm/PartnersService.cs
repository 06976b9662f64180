/*
 * Serves CRM partners to clients: all partners, one by id, a DataTables page, plus save and
 * delete. The methods share one pattern: build a PartnerServiceResponse, check rights, call
 * PartnersRepository under an upgradable read lock and an open connection, then write a trace
 * record. Refusals and failures are reported in Status and Message: -1 for a wrong session or a
 * missing partner on delete, -2 for the license check, -3 for missing CRM rights and -4 when a
 * save throws. Reads go through CheckCRMRights, while save and delete admit only super admins in
 * an admin session and check that before taking the lock.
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
    public class PartnersService : ServiceBase, IPartnersService
    {

        public PartnerServiceResponse GetAllPartners()
        {
            using (LockManager.Locker.UpgradableReadLock())
            using (var conn = DBManager.dbHelper.GetConnection())
            {
                var response = new PartnerServiceResponse();
                // A denied check returns with Status and Message already set and Partners left
                // unassigned.
                if (!CheckCRMRights(ref response, ActionsEnum.VIEW))
                    return response;

                response.Partners = PartnersRepository.GetAll();
                SaveTraceMessage(ServiceIds.GetAllPartners_52001, TraceAction.Read, typeof(Partner), 0, "Get all partners");

                return response;
            }
        }
        public PartnerServiceResponse GetPartner(int id)
        {
            using (LockManager.Locker.UpgradableReadLock())
            using (var conn = DBManager.dbHelper.GetConnection())
            {
                var response = new PartnerServiceResponse();
                // Created before the rights check so that even a denied or not-found reply carries
                // an empty list.
                response.Partners = new List<Partner>();

                if (!CheckCRMRights(ref response, ActionsEnum.VIEW))
                    return response;

                var partner = PartnersRepository.Get(id);
                if (partner != null)
                {
                    response.Partners.Add(partner);
                    SaveTraceMessage(ServiceIds.GetPartner_52002, TraceAction.Read, typeof(Partner), partner.Id, "Read partner");
                }
                else
                {
                    // Not found is reported through the DoesNotExist status, with no trace record
                    // and no exception.
                    response.Status = PartnerServiceResponse.DoesNotExist;
                    response.Message = "Partner z zahtevanim id ne obstaja";
                }

                return response;
            }
        }

        public PartnerServiceResponse GetPartnersPaged(int draw, DataTablesColumn[] columns, DataTablesOrder[] order, int start, int length, DataTablesSearch search)
        {
            using (LockManager.Locker.UpgradableReadLock())
            using (var conn = DBManager.dbHelper.GetConnection())
            {
                var response = new PartnerServiceResponse();
                if (!CheckCRMRights(ref response, ActionsEnum.VIEW))
                    return response;

                int totalData;
                int totalFiltered;
                var partners = PartnersRepository.GetPaged(start, length, columns, order, search, out totalData, out totalFiltered);

                // sEcho hands back the caller's draw counter so a DataTables client can pair
                // replies with requests, and the two totals come from GetPaged's out parameters.
                response.sEcho = draw;
                response.iTotalRecords = totalData;
                response.iTotalDisplayRecords = totalFiltered;

                response.Partners = partners;
                SaveTraceMessage(ServiceIds.GetPartnersCountries_52004, TraceAction.Read, typeof(Partner), 0, "Get all partners");

                return response;
            }
        }

        /// <summary>
        /// Saves one partner in a transaction that is committed only after both the repository save
        /// and the trace call return without throwing.
        /// </summary>
        public PartnerServiceResponse SavePartner(Partner Partner)
        {
            // Session and license are checked before any lock or connection is taken, so refused
            // calls never reach the database.
            var response = new PartnerServiceResponse();

            //Check session
            if ((CurrentSessionType != SessionTypes.AdminSession) || !sessionData.IsSuperAdmin)
            {
                // This is stricter than CheckCRMRights: users with CRMFullAccess but no super
                // admin admin session are refused here.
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
                    // Added versus Edited is decided from Id before Save runs, so a partner sent
                    // with Id 0 is traced as Added. Save's return value is not read, and the trace
                    // uses whatever Partner.Id holds afterwards.
                    var ta = TraceAction.Edited;
                    var str = "Save partner";
                    if (Partner.Id == 0)
                    {
                        ta = TraceAction.Added;
                        str = "Save new partner";
                    }

                    PartnersRepository.Save(Partner);

                    response.Partners = new List<Partner>();
                    // The instance passed in is the one returned, carrying any change Save made to
                    // it.
                    response.Partners.Add(Partner);

                    SaveTraceMessage(ServiceIds.SavePartner_52003, ta, typeof(Partner), Partner.Id, str);

                    transaction.Commit();
                }
                catch (Exception ex)
                {
                    response.Status = -4;
                    response.Message = "Failed to save partner";
                    log.LogMessage(Message.Error_Unexpected, $"Failed to save partner. Trying to do rollback", ex);
                    // A rollback failure is only logged; the caller still receives status -4, and
                    // the response is returned after the using blocks close.
                    try
                    {
                        transaction.Rollback();
                    }
                    catch (Exception rex)
                    {
                        log.LogMessage(Message.Error_Unexpected, $"Failed to do rollback for save partner", rex);
                    }
                }
            }

            return response;
        }

        public PartnerServiceResponse DeletePartner(int partnerId)
        {
            var response = new PartnerServiceResponse();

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

            // By this point the session and license checks have passed. Lookup and delete run
            // without a transaction or try block, so an exception from either leaves this method.
            using (LockManager.Locker.UpgradableReadLock())
            using (var conn = DBManager.dbHelper.GetConnection())
            {
                var partner = PartnersRepository.Get(partnerId);

                // A missing partner returns -1, the same code used for a wrong session; Message is
                // what distinguishes them.
                if(partner == null)
                {
                    response.Status = -1;
                    response.Message = "Partner does not exits!";
                    return response;
                }

                PartnersRepository.Delete(partner);

                response.Status = 0;
                response.Message = "Partner successfully deleted";
                SaveTraceMessage(ServiceIds.DeletePartner_52005, TraceAction.Deleted, typeof(Partner), 0, "", ServiceTraceTypes.ToServer);
            }

            return response;
        }

        /// <summary>
        /// Returns true when the license check passes and either the session is a super admin's
        /// admin session or the user has CRMFullAccess. Otherwise it writes -2 or -3 into the
        /// response and returns false; a session with no user and no super admin rights gets -3.
        /// </summary>
        private bool CheckCRMRights(ref PartnerServiceResponse response, ActionsEnum action)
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
            response.Message = "User does not have right for Partner";

            return false;
        }

        /// <summary>
        /// Logger created per service instance and used by SavePartner for save and rollback
        /// errors.
        /// </summary>
        private IMessageLog log = MessageLogFactory.GetMessageLogger();
    }
}
