/*
 * Administrator management: it lists, creates, deletes and updates administrators, reads their
 * trace log, and lets the logged-in administrator change their own password. Each method holds a
 * lock from LockManager.Locker for its whole body. Reads use an upgradable read lock and changes
 * use a write lock. Every method except SetAdminPassword first hands a list of required menu
 * rights to checkAdminAnyRights; on failure it fills the response through InsufficientAdminRights
 * and returns early. The work itself goes to AdminsRepository, and the main paths record a trace
 * entry with SaveTraceMessage before returning the AdminsServiceResponse.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel.Activation;
using Fentevo.Application;
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.Domain;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Utils;
using Fentevo.Rest.Shared.Responses;

namespace Fentevo.Rest.Services.Admins
{
    public class AdminsService : ServiceBase, IAdminsService
    {
        /// <summary>
        /// Gets all administrators.
        /// 
        /// Accepted HTTP method:
        /// - GET
        /// 
        /// Required rights: Administrators:Any, Administrators:Read
        /// </summary>
        public AdminsServiceResponse GetAdmins()
        {

            // The using block releases the lock on every return path, including the early return
            // for missing rights, so the rights check, the repository read and the trace write all
            // run under the same lock.
            using(LockManager.Locker.UpgradableReadLock())
            {

            AdminsServiceResponse resp = new AdminsServiceResponse();
            try
            {
            // Two rights are offered to checkAdminAnyRights: read on ManageAdministrators and read
            // on ViewTrace.
            List<AdminRight> aRights = new List<AdminRight>();
            aRights.Add(new AdminRight(AdminRight.ObjectTypeEnum.Menu, AdminRight.ActionsEnum.Read, AdminRight.MenuActions.ManageAdministrators.ToString()));
            aRights.Add(new AdminRight(AdminRight.ObjectTypeEnum.Menu, AdminRight.ActionsEnum.Read, AdminRight.MenuActions.ViewTrace.ToString()));

            if (!checkAdminAnyRights(aRights))
            {
                // The denial message names only the ManageAdministrators read right, although the
                // ViewTrace right was also offered.
                InsufficientAdminRights(ref resp, AdminRight.ObjectTypeEnum.Menu, AdminRight.ActionsEnum.Read, AdminRight.MenuActions.ManageAdministrators.ToString());
                return resp;
            }


                List<Administrator> admins = AdminsRepository.All();
                resp.Admins = admins;
            }
            catch (CodeksACLException)
            {
                // An ACL exception becomes an empty list. The response keeps the success status
                // and message set by the AdminsServiceResponse constructor, so the client gets no
                // administrators rather than an error.
                resp.Admins = new List<Administrator>();
            }
                

            // This runs after both the normal path and the caught exception, so a read trace entry
            // is written even when the list came back empty. The denied path returned earlier and
            // writes none.
            SaveTraceMessage(ServiceIds.GetAllAdmins, TraceAction.Read, typeof(Administrator), 0, "Got all administrator");

            return resp;
            }
        }


        /// <summary>
        /// Creates administrator.
        /// An administrator must have Username. Optionally a Password and Description fields can be set. 
        /// Rights for administrator are set using AdminRight object.
        /// Object field is set to one of the following values: Menu, Department, Region. Action field is set to one of the following values: Create, Read, Update, Delete.
        /// 
        /// Accepted HTTP method:
        /// - POST
        /// 
        /// Required rights: Administrators:Any, Administrators:Create
        /// 
        /// Request sample: /Services/AdminServices.asmx/CreateAdmin?request={admin_request}="{admin}={username={cdata[TestAdmin]}, password={cdata[]}, desc={cdata[This user is created for testing purposes]}, rights={admin_rights}={right="{admin_right}={object={cdata[Menu]}, action={cdata[Read]}, id={cdata[ManageAdministrators]}}" right="{admin_right}={object={cdata[Menu]}, action={cdata[Create]}, id={cdata[ManageAdministrators]}}"}}"
        /// </summary>
        public AdminsServiceResponse CreateAdmin(AdminsServiceRequest request)
        {

            // The write lock is held from the rights check through the repository insert and the
            // trace entry.
            using(LockManager.Locker.WriteLock())
            { 


            AdminsServiceResponse resp = new AdminsServiceResponse();
            List<AdminRight> aRights = new List<AdminRight>();
            aRights.Add(new AdminRight(AdminRight.ObjectTypeEnum.Menu, AdminRight.ActionsEnum.Create, AdminRight.MenuActions.ManageAdministrators.ToString()));

            if (!checkAdminAnyRights(aRights))
            {
                InsufficientAdminRights(ref resp, AdminRight.ObjectTypeEnum.Menu, AdminRight.ActionsEnum.Create, AdminRight.MenuActions.ManageAdministrators.ToString());
                return resp;
            }

            // Only a non-empty password is hashed; a null or empty one is handed to the repository
            // as received.
            if (!String.IsNullOrEmpty(request.Admin.Password) &&
                !String.IsNullOrEmpty(request.Admin.Password)) {
                // The stored value is the SHA-256 hash of the system GUID, the username and the
                // plain password joined in that order. SetAdminPassword rebuilds the same string
                // from the stored username, so its comparison only matches while the username is
                // the one used here.
                request.Admin.Password = Hashing.SHA256Hash(CodeksConfigManager.SystemGUID + request.Admin.Username + request.Admin.Password);
            }
            // The id returned by the repository becomes both the response Id sent to the client
            // and the object id of the trace entry.
            resp.Id = AdminsRepository.Add(request.Admin);
            SaveTraceMessage(ServiceIds.CreateAdmin, TraceAction.Add, typeof(Administrator), resp.Id, "Created administrator with id: " + resp.Id.ToString());
                return resp;
            }
        }

        /// <summary>
        /// Deletes administrator.
        /// 
        /// Accepted HTTP method:
        /// - POST
        /// 
        /// Required rights: Administrators:Any, Administrators:Delete
        /// 
        /// Request sample: /Services/AdminServices.asmx/DeleteAdmin?request={admin_request}="{id={int[7]}}"
        /// </summary>
        public AdminsServiceResponse DeleteAdmin(AdminsServiceRequest request)
        {

            using(LockManager.Locker.WriteLock())
            { 

            AdminsServiceResponse resp = new AdminsServiceResponse();
            List<AdminRight> aRights = new List<AdminRight>();
            aRights.Add(new AdminRight(AdminRight.ObjectTypeEnum.Menu, AdminRight.ActionsEnum.Delete, AdminRight.MenuActions.ManageAdministrators.ToString()));

            if (!checkAdminAnyRights(aRights))
            {
                InsufficientAdminRights(ref resp, AdminRight.ObjectTypeEnum.Menu, AdminRight.ActionsEnum.Delete, AdminRight.MenuActions.ManageAdministrators.ToString());
                return resp;
            }

            // Deletion is refused with status 2 when the repository reports the target as the only
            // administrator. The check runs before Delete, so at least one account is left to log
            // in with, and no trace is written on refusal.
            if (AdminsRepository.IsTheOnlyOne(request.Id))
            {
                resp.Status = 2;
                resp.Message = "You can not delete the last administrator. How would you login otherwise?";
                return resp;
            }

            AdminsRepository.Delete(request.Id);
            SaveTraceMessage(ServiceIds.DeleteAdmin, TraceAction.Delete, typeof(Administrator), request.Id, "Deleted administrator with id: " + request.Id.ToString());
                return resp;
            }
        }

        /// <summary>
        /// Updates administrator. Updating administrator is done in manner that is shown in the sample. But if an administrator
        /// password will remain intact if the response to request.getPassword() is an empty string. This means that the administrator
        /// will keep the old password.
        /// 
        /// Accepted HTTP method:
        /// - POST
        /// 
        /// Required rights: Administrators:Any, Administrators:Update
        /// 
        /// Request sample: /Services/AdminServices.asmx/UpdateAdmin?request={id={int[1]}, username={cdata[JohnDoeAdmin]}, password={cdata[]}, desc={cdata[]}, rights={admin_rights}={right="{admin_right}={object={cdata[Menu]}, action={cdata[Read]}, id={cdata[ManageAdministrators]}}"}}
        /// </summary>
        public AdminsServiceResponse UpdateAdmin(AdminsServiceRequest request)
        {
            

            using(LockManager.Locker.WriteLock())
            { 



            AdminsServiceResponse resp = new AdminsServiceResponse();
            List<AdminRight> aRights = new List<AdminRight>();
            aRights.Add(new AdminRight(AdminRight.ObjectTypeEnum.Menu, AdminRight.ActionsEnum.Update, AdminRight.MenuActions.ManageAdministrators.ToString()));

            if (!checkAdminAnyRights(aRights))
            {
                InsufficientAdminRights(ref resp, AdminRight.ObjectTypeEnum.Menu, AdminRight.ActionsEnum.Update, AdminRight.MenuActions.ManageAdministrators.ToString());
                return resp;
            }
            // A request without an admin element leaves Admin null. That case takes the error
            // branch with status 1 and three translation keys for the client.
            if (request.Admin != null)
            {
                // CheckPassword takes request.Admin by reference, so it can reassign the object
                // before Update. Update stores whatever CheckPassword leaves in place.
                AdminsRepository.CheckPassword(ref request.Admin);

                AdminsRepository.Update(request.Admin);
                // This is called after Update, so the session ACL refresh for that administrator
                // sees the rights just stored.
                SessionManager.UpdateAdminSessionACL(request.Admin.Id);
                SaveTraceMessage(ServiceIds.UpdateAdmin, TraceAction.Update, typeof(Administrator), request.Admin.Id, "Updated administrator with id: " + request.Admin.Id.ToString());
            }
            else
            {
                // client is not sending requested admin, report service error
                resp.Status = 1;
                resp.Message = "Error";
                resp.ClientMessage = new List<MessageToTranslate>();
                resp.ClientMessage.Add(new MessageToTranslate("mm_error", false));
                resp.ClientMessage.Add(new MessageToTranslate("csm_administrator",false));
                resp.ClientMessage.Add(new MessageToTranslate("csm_is_null", false));
                }

                return resp;
            }
        }


        /// <summary>
        /// Gets admin trace.
        /// 
        /// Accepted HTTP method:
        /// - POST
        /// 
        /// Required rights: Administrators:Any, Administrators:Read
        /// 
        /// Request sample: /Services/AdminServices.asmx/GetTrace?request={fromtime={datetime[2010-08-01T10:00:00+01:00]}, totime={datetime[2010-08-16T10:00:00+01:00]}, adminid={int[1]}}
        /// </summary>
        public AdminsServiceResponse GetTrace(AdminsServiceRequest request)
        {

            using(LockManager.Locker.UpgradableReadLock())
            { 


            AdminsServiceResponse resp = new AdminsServiceResponse();
            List<AdminRight> aRights = new List<AdminRight>();
            // Only read on ManageAdministrators is offered here; GetAdmins also accepts ViewTrace.
            aRights.Add(new AdminRight(AdminRight.ObjectTypeEnum.Menu, AdminRight.ActionsEnum.Read, AdminRight.MenuActions.ManageAdministrators.ToString()));

            if (!checkAdminAnyRights(aRights))
            {
                InsufficientAdminRights(ref resp, AdminRight.ObjectTypeEnum.Menu, AdminRight.ActionsEnum.Read, AdminRight.MenuActions.ManageAdministrators.ToString());
                return resp;
            }

            // FromTime, ToTime and AdminId go to the repository as they are. A request that omits
            // them passes DateTime.MinValue and 0, the default values of those properties.
            resp.TraceMessages = AdminsRepository.FindAdminTrace(request.FromTime, request.ToTime, request.AdminId);
            SaveTraceMessage(ServiceIds.GetAdminTrace, TraceAction.Read, typeof(Administrator), 0, "Got trace messages");

            return resp;
            }
        }
        /// <summary>
        /// Sets Admin password.
        /// 
        /// Accepted HTTP method:
        /// - POST
        /// 
        /// Required rights: Any
        /// 
        /// Request sample: /Services/AdminServices.asmx/SetAdminPassword?request={currentpassword={cdata[admin]}, newpassword={cdata[admin]}}
        /// </summary>
        public AdminsServiceResponse SetAdminPassword(AdminsServiceRequest request)
        {
            // No rights check runs here; the method works only on the administrator of the current
            // session. The whole body sits in a try block, so an exception in it ends with status
            // 3.
            using (LockManager.Locker.WriteLock())
            {
                AdminsServiceResponse resp = new AdminsServiceResponse();
                try
                {
                    // A session of another type falls through and returns the default success
                    // response unchanged.
                    if (sessionData.SessionType == SessionTypes.ADMIN)
                    {
                        // A local password can be changed unless Active Directory authentication
                        // is on without fallback; only that case gives status 4.
                        if (!CodeksConfigManager.isADAuthentication || CodeksConfigManager.isADFallbackEnabled)
                        {
                            int adminId = sessionData.Admin.Id;

                            // An admin id of 0 also skips the change and returns the default
                            // success response.
                            if (adminId != 0)
                            {
                                Administrator admin = AdminsRepository.Get(adminId);
                                
                                // Both hashes use the same GUID + username + password input as
                                // CreateAdmin, so the sent current password can be compared with
                                // the stored hash directly. For example, user admin sending
                                // current password p is checked against SHA256(SystemGUID +
                                // "admin" + "p").
                                String encodedSentCurrentPass = Hashing.SHA256Hash(CodeksConfigManager.SystemGUID + admin.Username + request.CurrentPassword);
                                String encodedPass = Hashing.SHA256Hash(CodeksConfigManager.SystemGUID + admin.Username + request.NewPassword);
                                // The current password must be non-empty and match the stored
                                // hash, otherwise the result is status 2. Only after that is the
                                // new password checked for emptiness, which gives status 1.
                                if (!String.IsNullOrEmpty(request.CurrentPassword) && admin.Password.Equals(encodedSentCurrentPass))
                                {
                                    if (!String.IsNullOrEmpty(request.NewPassword))
                                    {
                                        admin.Password = encodedPass;
                                        AdminsRepository.Update(admin);
                                        // The trace call follows Update, so a failed Update
                                        // reaches the catch block with status 3 and writes no
                                        // trace entry.
                                        SaveTraceMessage(ServiceIds.SetAdminPassword, TraceAction.Update, typeof(Administrator), admin.Id, "Changed password for admininistrator with id: " + admin.Id.ToString());
                                    }
                                    else
                                    {
                                        resp.Status = 1;
                                        resp.Translated = false;
                                        resp.Message = "ackit_password_was_empty";
                                    }
                                }
                                else
                                {
                                    resp.Status = 2;
                                    resp.Translated = false;
                                    resp.Message = "ackit_current_pass_empty_or_different";
                                }

                            }
                        }
                        else
                        {
                            resp.Status = 4;
                            resp.Message = "Active directory password cannot be changed in codeks";
                        }
                    }
                }
                catch (Exception)
                {
                    resp.Status = 3;
                    resp.Translated = false;
                    resp.Message = "ackit_error_setting_password";
                }
                return resp;
            }
        }
        /// <summary>
        /// Every rights-checked method in this class calls this. It sets status InsufficientRights
        /// (-1) and builds a plain-text message from action, object type and id, for example "User
        /// does not have required right Create on object Menu [ManageAdministrators]". The
        /// password-change errors send message keys with Translated false; this sends text with
        /// Translated true.
        /// </summary>
        public void InsufficientAdminRights(ref AdminsServiceResponse r, AdminRight.ObjectTypeEnum type, AdminRight.ActionsEnum action, String id)
        {
            r.Status = AdminsServiceResponse.InsufficientRights;
            String message = "User does not have required right " + action.ToString() + " on object " + type.ToString() + " [" + id + "]";
            r.Message = message;
            r.Translated = true;
        }
    }
}
