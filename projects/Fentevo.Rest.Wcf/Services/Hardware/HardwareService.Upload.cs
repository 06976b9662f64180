/*
 * Stores a finger template uploaded directly for a user, outside the enrolment flow. Under the
 * write lock it checks the FINGERPRINTS edit right and confirms the user exists. It then builds a
 * new template record from the arguments and saves it through FingerTemplatesRepository. A save
 * result of 0 or less is reported as an existing fingerprint. Otherwise the new id is returned and
 * a trace entry is saved under the SaveFingerTemplate service id.
 */
using Fentevo.FentevoLibEX;
using System;
using System.Collections.Generic;
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.Domain;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Logger;
using PelmeRia;

namespace Fentevo.Rest.Services.Hardware
{
    public partial class HardwareService
    {
        /// <summary>
        /// Stores a finger template read outside the enrolment (json/UploadFingerTemplate), as SaveFingerTemplate
        /// stores a client enrolment: a user has one template per finger and type, and the controllers get it
        /// with their tables.
        /// </summary>
        public HardwareServiceResponse UploadFingerTemplate(int userId, string template, FingerNames fingerName, FingerTemplateType templateType)
        {
            HardwareServiceResponse response = new HardwareServiceResponse();

            // The write lock covers the rights check, the user lookup and the save together, so
            // the user cannot change between the check and the insert.
            using (LockManager.Locker.WriteLock())
            {
                List<AdminRight> rights = new List<AdminRight>
                {
                    new AdminRight(AdminRight.ObjectTypeEnum.MENU, AdminRight.ActionsEnum.EDIT, AdminRight.MenuActions.FINGERPRINTS.ToString())
                };
                if (!checkAdminAnyRights(rights))
                {
                    InsufficientHardwareRights(ref response, AdminRight.ObjectTypeEnum.MENU, AdminRight.ActionsEnum.EDIT, AdminRight.MenuActions.FINGERPRINTS.ToString());
                    return response;
                }

                // An unknown user ends the call with ObjectNotFound, naming the User type and the
                // requested id, and nothing is stored.
                User user = UsersRepository.GetUserIfSet(userId);
                if (user == null)
                {
                    response.SetMessageObjectNotFound(Shared.Responses.ServiceResponseBase.ObjectNotFound, nameof(User), userId);
                    return response;
                }

                // Id 0 makes the repository create a record. Template and TemplateStr both receive
                // the uploaded string. Changed is set, Deleted is cleared, and both validity dates
                // are DateTime.MinValue, matching what SaveFingerTemplate sets for an enrolled
                // template.
                FingerTemplate fingerTemplate = new FingerTemplate
                {
                    Id = 0,
                    UserId = userId,
                    Finger = fingerName,
                    Template = template,
                    TemplateStr = template,
                    TemplateType = templateType,
                    Changed = true,
                    Deleted = false,
                    ValidFrom = DateTime.MinValue,
                    ValidTill = DateTime.MinValue,
                };

                int id = FingerTemplatesRepository.Save(fingerTemplate);
                // A result of 0 or less is treated as a refusal. It is logged and returned as
                // SERVICE_CALL_FINGERPRINT_EXISTS with the untranslated key csm_already_exist.
                if (id <= 0)
                {
                    response.Status = (int)ServiceStatusValues.SERVICE_CALL_FINGERPRINT_EXISTS;
                    response.Message = "csm_already_exist";
                    response.Translated = false;
                    log.LogMessage(Message.jmwMsgScsScsStr, "Fingerprint already exists", "[userid=" + userId + "] [finger=" + fingerName + "]", nameof(UploadFingerTemplate));
                    return response;
                }

                response.Id = id;
                // The trace is filed under the SaveFingerTemplate service id, so uploads and
                // enrolment saves appear alike in the trace log.
                SaveTraceMessage(ServiceIds.SaveFingerTemplate, TraceAction.CREATE, typeof(FingerTemplate), id);
                log.LogMessage(Message.jmwMsgScsScsStr, "Finger template uploaded", "[userid=" + userId + "] [finger=" + fingerName + "]", nameof(UploadFingerTemplate));
            }
            return response;
        }
    }
}
