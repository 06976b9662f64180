/*
 * Exposes POST endpoints under access/admins that list, create, delete and update administrator
 * records, change the signed-in administrator's own password and remove an administrator's TOTP
 * secret. Every endpoint except the TOTP one runs inside LockManager.Locker: an upgradable read
 * lock for listing and the write lock for changes. Five of the six start by building a rights list
 * and checking it with checkAdminAnyRights. On refusal they fill the response through
 * InsufficientAdminRights and return early, while SetAdminPassword instead depends on the session
 * being an administrator one. Outcomes go back through Status, Message and ClientMessage on
 * AdminsServiceResponse, and every endpoint but the TOTP one writes a trace with SaveTraceMessage.
 */
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.Domain;
using Fentevo.DomainMapper;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Utils;
using Fentevo.Rest.Controllers;
using Fentevo.Rest.Shared.Requests;
using Fentevo.Rest.Shared.Responses;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Collections.Generic;
using static Fentevo.Domain.AdminRight;


namespace Fentevo.Rest.Services.Admins
{
    [ApiController]
    [Route("access/admins")]
    public class AdministratorController : FentevoWebApiControllerBase
    {
        public AdministratorController(IHttpContextAccessor httpContextAccessor) : base(typeof(AdministratorController), httpContextAccessor)
        { }

        [HttpPost]
        [Route("get")]
        public AdminsServiceResponse GetAdmins()
        {
            // Listing takes the upgradable read lock, while every changing endpoint here except
            // RemoveTotpUserSecret takes WriteLock on the same LockManager.Locker.
            using (LockManager.Locker.UpgradableReadLock())
            {
                AdminsServiceResponse response = new AdminsServiceResponse();
                try
                {
                    List<Domain.AdminRight> rights = new List<Domain.AdminRight>();
                    // Both rights go into one list that is checked in a single call; on refusal
                    // the message names only the UserManageAccess right.
                    rights.Add(new AdminRight(ObjectTypeEnum.Access, ActionsEnum.Read, MenuActions.UserManageAccess.ToString()));

                    rights.Add(new AdminRight(ObjectTypeEnum.Access, ActionsEnum.Read, MenuActions.ConfigData_ActiveDirectory.ToString()));

                    if (!checkAdminAnyRights(rights))
                    {
                        InsufficientAdminRights(ref response, ObjectTypeEnum.Access, ActionsEnum.Read, MenuActions.UserManageAccess.ToString());
                        return response;
                    }

                    // The full repository list is returned as is, with no filtering by the caller.
                    List<Domain.Administrator> qret = AdminsRepository.All();
                    response.Admins = qret;
                }
                catch (CodeksACLException)
                {
                    // An ACL exception while checking or reading yields an empty list, with Status
                    // and Message left unset instead of an error response.
                    response.Admins = new List<Domain.Administrator>();
                }

                // This runs after the catch as well, so the trace is written even when an ACL
                // exception emptied the list; only the rights refusal above skips it.
                SaveTraceMessage(ServiceIds.Api_Admins_GetAdmins, TraceAction.Get, typeof(Domain.Administrator), 0, "Got all administrator");


                return response;
            }
        }

        [HttpPost]
        [Route("create")]
        public AdminsServiceResponse CreateAdmin(AdminsServiceRequest request)
        {
            using (LockManager.Locker.WriteLock())
            {
                AdminsServiceResponse response = new AdminsServiceResponse();

                List<AdminRight> rights = new List<AdminRight>();
                rights.Add(new AdminRight(ObjectTypeEnum.Access, ActionsEnum.Add, MenuActions.UserManageAccess.ToString()));
                if (!checkAdminAnyRights(rights))
                {
                    InsufficientAdminRights(ref response, ObjectTypeEnum.Access, ActionsEnum.Add, MenuActions.UserManageAccess.ToString());
                    return response;
                }

                if (!string.IsNullOrEmpty(request.Admin.Password) && !string.IsNullOrEmpty(request.Admin.Password))
                {
                    // The stored value is the SHA-256 hash of SystemGUID, username and plain
                    // password concatenated; SetAdminPassword rebuilds the same string to compare.
                    // A null or empty password reaches Add unchanged.
                    request.Admin.Password = Hashing.SHA256Hash(CodeksConfigManager.SystemGUID + request.Admin.Username + request.Admin.Password);
                }

                // Add returns the new record's id, which is both sent to the caller and written
                // into the trace.
                response.Id = AdminsRepository.Add(request.Admin);

                SaveTraceMessage(ServiceIds.Api_Admins_CreateAdmin, TraceAction.Create, typeof(Domain.Administrator), response.Id, "Created administrator with id: " + response.Id);

                return response;
            }
        }

        [HttpPost]
        [Route("delete")]
        public AdminsServiceResponse DeleteAdmin(AdminsServiceRequest request)
        {
            using (LockManager.Locker.WriteLock())
            {
                AdminsServiceResponse response = new AdminsServiceResponse();

                List<AdminRight> rights = new List<AdminRight>();
                rights.Add(new AdminRight(ObjectTypeEnum.Access, ActionsEnum.Remove, Domain.AdminRight.MenuActions.UserManageAccess.ToString()));
                if (!checkAdminAnyRights(rights))
                {
                    InsufficientAdminRights(ref response, ObjectTypeEnum.Access, ActionsEnum.Remove, MenuActions.UserManageAccess.ToString());
                    return response;
                }

                // The check runs on request.Id before anything is deleted, so the sole remaining
                // administrator cannot be removed through this endpoint.
                bool isTheOnlyOne = AdminsRepository.IsTheOnlyOne(request.Id);

                if (isTheOnlyOne)
                {
                    // Status 2 marks this refusal; nothing is deleted or traced.
                    response.Status = 2;
                    response.Message = "You can not delete the last administrator. How would you login otherwise?";

                    return response;
                }

                AdminsRepository.Delete(request.Id);

                SaveTraceMessage(ServiceIds.Api_Admins_DeleteAdmin, TraceAction.Delete, typeof(Domain.Administrator), request.Id, "Deleted administrator with id: " + request.Id);

                return response;
            }
        }

        [HttpPost]
        [Route("update")]
        public AdminsServiceResponse UpdateAdmin(AdminsServiceRequest request)
        {
            using (LockManager.Locker.WriteLock())
            {
                AdminsServiceResponse response = new AdminsServiceResponse();

                List<AdminRight> rights = new List<AdminRight>();
                rights.Add(new AdminRight(ObjectTypeEnum.Access, ActionsEnum.Modify, MenuActions.UserManageAccess.ToString()));
                if (!checkAdminAnyRights(rights))
                {
                    InsufficientAdminRights(ref response, ObjectTypeEnum.Access, ActionsEnum.Modify, MenuActions.UserManageAccess.ToString());
                    return response;
                }
                if (request.Admin != null)
                {
                    if (!string.IsNullOrEmpty(request.Admin.Password))
                    {
                        // The password-change trace is written before CheckPassword and Update
                        // run, so it is recorded even if those calls later fail.
                        SaveTraceMessage(ServiceIds.Api_Admins_UpdateAdmin_Setting_New_Password, TraceAction.Change, typeof(Domain.Administrator), request.Admin.Id, $"Changed password for admininistrator with id: {request.Admin.Id} ({request.Admin.Username})");
                    }


                    // CheckPassword receives the request field by reference and may replace or
                    // adjust request.Admin; every later line reads the object it leaves there.
                    AdminsRepository.CheckPassword(ref request.Admin);
                    // The flag is captured after CheckPassword but before Update, so a change that
                    // Update makes to SuperHero on the same object shows up in the comparison
                    // below.
                    bool wasAdmin = request.Admin.SuperHero;
                    AdminsRepository.Update(request.Admin);

                    // When Update altered the flag, the client gets a translation key saying the
                    // super admin role cannot be turned off. The update itself still counts as
                    // done.
                    if (wasAdmin != request.Admin.SuperHero)
                    {
                        response.ClientMessage = new List<MessageToTranslate>();
                        response.ClientMessage.Add(new MessageToTranslate("ta_the_super_admin_role_cannot_be_turned_off", false, 0));
                    }

                    // This is called only after Update, so it works from the saved record.
                    SessionManager.UpdateAdminSessionACL(request.Admin.Id);

                    SaveTraceMessage(ServiceIds.Api_Admins_UpdateAdmin, TraceAction.Change, typeof(Domain.Administrator), request.Admin.Id, $"Updated administrator with id: {request.Admin.Id} ({request.Admin.Username})");
                }
                else
                {
                    // A missing Admin gives Status 1 with three translation keys, in order, for
                    // the error text.
                    response.Status = 1;
                    response.Message = "Error";
                    response.ClientMessage = new List<MessageToTranslate>();
                    response.ClientMessage.Add(new MessageToTranslate("mm_error", false, 0));
                    response.ClientMessage.Add(new MessageToTranslate("csm_administrator", false, 0));
                    response.ClientMessage.Add(new MessageToTranslate("csm_is_null", false, 0));
                }

                return response;
            }
        }

        [HttpPost]
        [Route("setadminpassword")]
        public AdminsServiceResponse SetAdminPassword(AdminsServiceRequest request)
        {
            using (LockManager.Locker.WriteLock())
            {
                // Status codes used here: 1 for an empty new password, 2 for a current password
                // that is empty or different, 3 for any exception, and 4 for an AD-managed
                // password.
                AdminsServiceResponse response = new AdminsServiceResponse();
                try
                {
                    // Only administrator sessions are handled; any other session gets the response
                    // back with nothing set on it.
                    if (sessionData.SessionType == SessionTypes.Admin)
                    {
                        // Local passwords can be changed unless AD authentication is on without
                        // fallback, which leads to status 4.
                        if (CodeksConfigManager.isADAuthentication == false || CodeksConfigManager.isADFallbackEnabled == true)
                        {
                            int id = sessionData.Admin.Id;
                            // An id of 0 also falls through, leaving the response untouched.
                            if (id != 0)
                            {
                                Administrator administrator = FentevoObjectCollection<Administrator>.GetIfSet(id);

                                // Both hashes follow the same SystemGUID + username + password
                                // layout as CreateAdmin, so the current one can be compared with
                                // the stored value. A wrong current password yields a different
                                // hash and status 2.
                                string password = Hashing.SHA256Hash(CodeksConfigManager.SystemGUID + administrator.Username + request.CurrentPassword);
                                string newPassword = Hashing.SHA256Hash(CodeksConfigManager.SystemGUID + administrator.Username + request.NewPassword);
                                // A null or empty current password fails here regardless of the
                                // comparison, giving status 2.
                                if (!string.IsNullOrEmpty(request.CurrentPassword) && administrator.Password.Equals(password))
                                {
                                    if (!string.IsNullOrEmpty(request.NewPassword))
                                    {
                                        administrator.Password = newPassword;

                                        // The new hash is saved through FentevoObjectCollection
                                        // rather than AdminsRepository.
                                        FentevoObjectCollection<Administrator>.Save(administrator);

                                        SaveTraceMessage(ServiceIds.Api_Admins_UpdateAdmin_Setting_New_Password, TraceAction.Change, typeof(Domain.Administrator), administrator.Id, $"Changed password for admininistrator with id: {administrator.Id} ({administrator.Username})");
                                    }
                                    else
                                    {
                                        response.Status = 1;
                                        response.Translated = false;
                                        response.Message = "ackit_password_was_empty";
                                    }
                                }
                                else
                                {
                                    response.Status = 2;
                                    response.Translated = false;
                                    response.Message = "ackit_current_pass_empty_or_different";
                                }
                            }
                        }
                        else
                        {
                            // Only this branch leaves Translated unset and uses a plain English
                            // message.
                            response.Status = 4;
                            response.Message = "Active directory password cannot be changed in codeks";
                        }
                    }
                }
                catch (Exception)
                {
                    // Any exception from lookup, hashing or saving becomes status 3.
                    response.Status = 3;
                    response.Translated = false;
                    response.Message = "ackit_error_setting_password";
                }

                return response;
            }
        }

        [HttpPost]
        [Route("RemoveTotpUserSecret")]
        public AdminsServiceResponse RemoveTotpUserSecret(AdminsServiceRequest request)
        {
            // Unlike the other endpoints, this one takes no LockManager lock and writes no trace.
            AdminsServiceResponse response = new AdminsServiceResponse();

            List<AdminRight> rights = new List<AdminRight>();
            rights.Add(new AdminRight(ObjectTypeEnum.Access, ActionsEnum.Modify, MenuActions.UserManageAccess.ToString()));
            if (!checkAdminAnyRights(rights))
            {
                InsufficientAdminRights(ref response, ObjectTypeEnum.Access, ActionsEnum.Modify, MenuActions.UserManageAccess.ToString());
                return response;
            }

            // The target comes from request.AdminId, not from request.Id or request.Admin; nothing
            // about the removal's outcome is put into the response.
            TwoFactorAuthenticationManager.removeUserSecret(request.AdminId, true);
            return response;
        }

        /// <summary>
        /// This is the shared refusal writer. It sets Status -1, marks Translated true and builds
        /// an English message from action, object type and menu id, e.g. "User does not have
        /// required right Add on object Access [UserManageAccess]".
        /// </summary>
        void InsufficientAdminRights(ref AdminsServiceResponse r, AdminRight.ObjectTypeEnum type, AdminRight.ActionsEnum action, string id)
        {
            r.Status = -1;
            string msg = "User does not have required right " + action.ToString() + " on object " + type.ToString() + " [" + id + "]";
            r.Message = msg;
            r.Translated = true;
        }
    }
}
