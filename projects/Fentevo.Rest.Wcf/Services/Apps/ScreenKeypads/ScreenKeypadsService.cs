/*
 * Serves the screen keypad REST endpoints: list, read one, save, delete, and export or import a
 * keypad as an encrypted file. Each endpoint holds a LockManager.Locker lock for its whole body,
 * an upgradable read lock for reads and export and a write lock for changes. It then checks admin
 * rights and the license, in that order, before touching ScreenKeypadsRepository. Failures go into
 * the response's Status and Message, with Translated false when Message is a translation key and
 * true when it is finished text. Export returns a Stream, so it reports failures through the HTTP
 * status instead, and successful calls end with a trace record.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.ServiceModel.Web;
using PelmeRia;
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.Application.Services;
using Fentevo.Domain;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Translations;
using Fentevo.Rest.Shared.Responses;
using Session = Fentevo.Application.Managers.Session;
using System.IO;

namespace Fentevo.Rest.Services.Apps.ScreenKeypads
{
    /// <summary>
    /// checkAdminAnyRights, sessionData and SaveTraceMessage are not declared here, so they come
    /// from ServiceBase; a new endpoint should follow the same order of lock, rights, license,
    /// repository call, then trace.
    /// </summary>
    public class ScreenKeypadsService : ServiceBase, IScreenKeypadsService
    {
        public ScreenKeypadsService()
        {
        }

        public ScreenKeypadsServiceResponse GetAllScreenKeypads()
        {
            // The lock is held across the rights check, license check and repository read, so no
            // write-locked endpoint in this class can change keypads partway through.
            using (LockManager.Locker.UpgradableReadLock())
            {
                var response = new ScreenKeypadsServiceResponse();

                // The list holds one right: Read on the Application object for the ScreenKeypad
                // menu item.
                List<AdminRight> rights = new List<AdminRight>();
                rights.Add(new AdminRight(AdminRight.ObjectTypeEnum.Application,
                    AdminRight.ActionsEnum.Read, AdminRight.MenuActions.ScreenKeypad.ToString()));

                if (!checkAdminAnyRights(rights))
                {
                    // The helper fills the response in place through ref, so the same object is
                    // returned with its Status and Message set.
                    InsufficientScreenKeypadRights(ref response, AdminRight.ObjectTypeEnum.Application, AdminRight.ActionsEnum.Read,
                        AdminRight.MenuActions.ScreenKeypad.ToString());
                    return response;
                }

                // License is checked after rights, so a caller lacking both is told about rights;
                // the message is a translation key, which is why Translated is false.
                if (!CodeksConfigManager.haveLicense(8, 2))
                {
                    response.Status = ScreenKeypadsServiceResponse.StatusMissingLicense;
                    response.Message = "csm_you_do_not_have_license_for_this_product";
                    response.Translated = false;
                    return response;
                }

                // Returns every keypad the repository holds, with no per-user filtering.
                response.ScreenKeypads = Fentevo.Application.Repositories.ScreenKeypadsRepository.GetAll();

                SaveTraceMessage(ServiceIds.ReadScreenKeypads, TraceAction.ReadObject, typeof(ScrKeypad));
                return response;
            }
        }

        public ScreenKeypadsServiceResponse GetScreenKeypad(ScreenKeypadsServiceRequest request)
        {
            using (LockManager.Locker.UpgradableReadLock())
            {
                ScreenKeypadsServiceResponse response = new ScreenKeypadsServiceResponse();
                // Id 0 returns an empty response before any rights, license or trace step; Save
                // treats the same value 0 as a new keypad.
                if (request.Id == 0)
                    return response;

                List<AdminRight> rights = new List<AdminRight>();
                rights.Add(new AdminRight(AdminRight.ObjectTypeEnum.Application,
                    AdminRight.ActionsEnum.Read, AdminRight.MenuActions.ScreenKeypad.ToString()));
                // Administrators need the Read right, while Person sessions need an access group,
                // valid at DateTime.Now, that references this keypad: a person whose groups carry
                // KeypadId 3 and 5 may read 5 but is refused for 7.
                if (sessionData.SessionType == SessionTypes.Administrator)
                {
                    if (!checkAdminAnyRights(rights))
                    {
                        InsufficientScreenKeypadRights(ref response, AdminRight.ObjectTypeEnum.Application, AdminRight.ActionsEnum.Read,
                            AdminRight.MenuActions.ScreenKeypad.ToString());
                        return response;
                    }
                }
                else if (sessionData.SessionType == SessionTypes.Person)
                {
                    var accessGroups = AccessGroupsRepository.GetAccessCollectionsByUserId(sessionData.User.Id, DateTime.Now);
                    if (!accessGroups.Exists(g=>g.KeypadId==request.Id))
                    {
                        InsufficientScreenKeypadRights(ref response, AdminRight.ObjectTypeEnum.Application, AdminRight.ActionsEnum.Read,
                            AdminRight.MenuActions.ScreenKeypad.ToString());
                        return response;
                    }
                }

                if (!CodeksConfigManager.haveLicense(8, 2))
                {
                    response.Status = ScreenKeypadsServiceResponse.StatusMissingLicense;
                    response.Message = "csm_you_do_not_have_license_for_this_product";
                    response.Translated = false;
                    return response;
                }

                // The list is created before the lookup, so an unknown id yields an empty list
                // rather than an error, and the trace is still written.
                response.ScreenKeypads = new List<ScrKeypad>();
                ScrKeypad keypad = Fentevo.Application.Repositories.ScreenKeypadsRepository.Get(request.Id);
                if (keypad != null)
                    response.ScreenKeypads.Add(keypad);

                SaveTraceMessage(ServiceIds.ReadScreenKeypad, TraceAction.ReadObject, typeof(ScrKeypad), request.Id);

                return response;
            }
        }

        public ScreenKeypadsServiceResponse SaveScreenKeypad(ScreenKeypadsServiceRequest request)
        {
            using (LockManager.Locker.WriteLock())
            {
                ScreenKeypadsServiceResponse response = new ScreenKeypadsServiceResponse();

                List<AdminRight> rights = new List<AdminRight>();
                rights.Add(new AdminRight(AdminRight.ObjectTypeEnum.Application,
                    AdminRight.ActionsEnum.Write,AdminRight.MenuActions.ScreenKeypad.ToString()));
                if (!checkAdminAnyRights(rights))
                {
                    InsufficientScreenKeypadRights(ref response, AdminRight.ObjectTypeEnum.Application, AdminRight.ActionsEnum.Write,
                        AdminRight.MenuActions.ScreenKeypad.ToString());
                    return response;
                }

                if (!CodeksConfigManager.haveLicense(8, 2))
                {
                    response.Status = ScreenKeypadsServiceResponse.StatusMissingLicense;
                    response.Message = "csm_you_do_not_have_license_for_this_product";
                    response.Translated = false;
                    return response;
                }
                
                // The returned id, not request.Id, drives the controller loop and the trace,
                // because request.Id is 0 when the keypad is new.
                var keypadId = Fentevo.Application.Repositories.ScreenKeypadsRepository.Save(request.Id, request.Name, request.DisplayRes, request.Buttons);
            
                var controllers = HardwareRepository.GetControllers();
                // Controllers whose CustomKeypadId parameter equals the saved id get
                // KeypadModified set to "true"; the match is on strings, so id 12 matches "12" but
                // not "012".
                foreach (var controller in controllers)
                {
                    if (controller.GetParameterValue("CustomKeypadId") != keypadId.ToString())
                        continue;
                    HardwareRepository.UpdateControllerParameter(controller.Id, "KeypadModified", "true");
                }

                // Request id 0 is traced as an insert and any other id as an update.
                var traceAction = TraceAction.UpdateObject;
                if (request.Id == 0)
                    traceAction = TraceAction.InsertObject;

                SaveTraceMessage(ServiceIds.SaveScreenKeypad, traceAction , typeof(ScrKeypad), keypadId);
                return response;
            }
        }

        public ScreenKeypadsServiceResponse DeleteScreenKeypad(ScreenKeypadsServiceRequest request)
        {
            using (LockManager.Locker.WriteLock())
            {
                ScreenKeypadsServiceResponse response = new ScreenKeypadsServiceResponse();

                List<AdminRight> rights = new List<AdminRight>();
                rights.Add(new AdminRight(AdminRight.ObjectTypeEnum.Application,
                    AdminRight.ActionsEnum.Delete, AdminRight.MenuActions.ScreenKeypad.ToString()));
                if (!checkAdminAnyRights(rights))
                {
                    InsufficientScreenKeypadRights(ref response, AdminRight.ObjectTypeEnum.Application, AdminRight.ActionsEnum.Delete,
                        AdminRight.MenuActions.ScreenKeypad.ToString());
                    return response;
                }

                if (!CodeksConfigManager.haveLicense(8, 2))
                {
                    response.Status = ScreenKeypadsServiceResponse.StatusMissingLicense;
                    response.Message = "csm_you_do_not_have_license_for_this_product";
                    response.Translated = false;
                    return response;
                }
                
                // Gathers the names of everything that still points at the keypad: controllers
                // whose stored CustomKeypadId parameter equals the id, then access groups whose
                // KeypadId matches.
                var controllers = HardwareRepository.GetControllers();
                var list = new List<string>();
                foreach (var controller in controllers)
                {
                    var parameters = HardwareRepository.ReadControllerParameters(controller.Id);
                    foreach (var parameter in parameters)
                    {
                        if (parameter.Keyword == "CustomKeypadId" && parameter.Value == request.Id.ToString())
                            list.Add(controller.Name);
                    }
                }
                var accessGroups = AccessGroupsRepository.Read(false);

                list.AddRange(accessGroups.Where(g => g.KeypadId == request.Id).Select(g => g.Name));
                // Any reference blocks the delete; the names go back in Lockers so the client can
                // show them, and nothing is deleted or traced. One controller and one group give
                // two names.
                if (list.Count > 0)
                {
                    response.Status = ScreenKeypadsServiceResponse.StatusScreenKeypadCannotBeDeleted;
                    response.Message = "csm_screen_keypad_cannot_be_deleted";
                    response.Translated = false;
                    response.Lockers = list;

                    return response;
                }

                Fentevo.Application.Repositories.ScreenKeypadsRepository.Delete(request.Id);

                SaveTraceMessage(ServiceIds.DeleteScreenKeypad, TraceAction.DeleteObject, typeof(ScrKeypad), request.Id);

                return response;
            }
        }

        /// <summary>
        /// Because the result is a raw stream, failures set the HTTP status and description and
        /// return an empty MemoryStream as the body.
        /// </summary>
        public Stream ExportScreenKeypad(ScreenKeypadsServiceRequest request)
        {
            using (LockManager.Locker.UpgradableReadLock())
            {
                List<AdminRight> rights = new List<AdminRight>();
                rights.Add(new AdminRight(AdminRight.ObjectTypeEnum.Application,
                    AdminRight.ActionsEnum.Read, AdminRight.MenuActions.ScreenKeypad.ToString()));

                if (!checkAdminAnyRights(rights))
                {
                    WebOperationContext.Current.OutgoingResponse.StatusCode = HttpStatusCode.Forbidden;
                    WebOperationContext.Current.OutgoingResponse.StatusDescription =
                        "User does not have required right " + AdminRight.ActionsEnum.Read + " on object " +
                        AdminRight.ObjectTypeEnum.Application + " [" + AdminRight.MenuActions.ScreenKeypad + "]";
                    return new MemoryStream();
                }
                
                if (!CodeksConfigManager.haveLicense(8, 2))
                {
                    // Unlike the other endpoints, the license message is translated here on the
                    // server, using the session's language, since it travels in the HTTP status
                    // description.
                    Session session = sessionData;
                    WebOperationContext.Current.OutgoingResponse.StatusCode = HttpStatusCode.Forbidden;
                    WebOperationContext.Current.OutgoingResponse.StatusDescription =
                        TranslationManager.Translate("csm_you_do_not_have_license_for_this_product", session.Language);
                    return new MemoryStream();
                }
                
                ScrKeypad keypad = ScreenKeypadsRepository.Get(request.Id);
                // An unknown id is reported as 500 with the id in the description.
                if (keypad == null)
                {
                    WebOperationContext.Current.OutgoingResponse.StatusCode = HttpStatusCode.InternalServerError;
                    WebOperationContext.Current.OutgoingResponse.StatusDescription = "Unknown keypad id " + request.Id;
                    return new MemoryStream();
                }
                // The keypad is passed through ScrKeypadImportHandler.Export before serialization;
                // the serialized content is encrypted and that encrypted stream is what the client
                // receives, while fileContent is disposed on return.
                keypad = ScrKeypadImportHandler.Export(keypad);
                using (var fileContent = ScrKeypadImportHandler.Serialize(keypad))
                {
                    var encryptedStream = ScrKeypadImportHandler.Encrypt(fileContent);
                    SaveTraceMessage(ServiceIds.ExportScreenKeypad, TraceAction.ReadObject, typeof(ScrKeypad), request.Id);
                    return encryptedStream;
                }
            }
        }

        public ScreenKeypadsServiceResponse ImportScreenKeypad(Stream stream)
        {
            using (LockManager.Locker.WriteLock())
            {
                ScreenKeypadsServiceResponse response = new ScreenKeypadsServiceResponse();

                List<AdminRight> rights = new List<AdminRight>();
                rights.Add(new AdminRight(AdminRight.ObjectTypeEnum.Application,
                    AdminRight.ActionsEnum.Write, AdminRight.MenuActions.ScreenKeypad.ToString()));

                if (!checkAdminAnyRights(rights))
                {
                    InsufficientScreenKeypadRights(ref response, AdminRight.ObjectTypeEnum.Application, AdminRight.ActionsEnum.Write,
                        AdminRight.MenuActions.ScreenKeypad.ToString());
                    return response;
                }

                if (!CodeksConfigManager.haveLicense(8, 2))
                {
                    response.Status = ScreenKeypadsServiceResponse.StatusMissingLicense;
                    response.Message = "csm_you_do_not_have_license_for_this_product";
                    response.Translated = false;
                    return response;
                }

                // The upload is decrypted, then deserialized; a null keypad, a system keypad, or a
                // keypad locked to other installations is rejected with StatusImportFailed and
                // plain text, so Translated is true.
                using (Stream fileContent = ScrKeypadImportHandler.Decrypt(stream))
                {
                    ScrKeypad keypad = ScrKeypadImportHandler.Deserialize(fileContent);

                    if (keypad == null)
                    {
                        response.Status = ScreenKeypadsServiceResponse.StatusImportFailed;
                        response.Message = "Falied to deserialize keypad!";
                        response.Translated = true;
                        return response;
                    }

                    if (keypad.IsSystem)
                    {
                        response.Status = ScreenKeypadsServiceResponse.StatusImportFailed;
                        response.Message = "Failed to import system keypad!";
                        response.Translated = true;
                        return response;
                    }

                    // An empty SystemGUIDs list means the keypad imports anywhere; otherwise this
                    // installation's SystemGUID must be in it, so a list of A and B imported on
                    // system C fails.
                    if (keypad.SystemGUIDs.Count > 0 && !keypad.SystemGUIDs.Contains(CodeksConfigManager.SystemGUID))
                    {
                        response.Status = ScreenKeypadsServiceResponse.StatusImportFailed;
                        response.Message = "Failed to import locked keypad!";
                        response.Translated = true;
                        return response;
                    }

                    // The id returned by Import is traced as an insert.
                    var keypadId = ScrKeypadImportHandler.Import(keypad);
                    SaveTraceMessage(ServiceIds.ImportScreenKeypad, TraceAction.InsertObject, typeof(ScrKeypad), keypadId);
                    return response;
                }
            }
        }

        /// <summary>
        /// Sets InsufficientRights with a ready English message, hence Translated true; Write on
        /// Application for ScreenKeypad gives "User does not have required right Write on object
        /// Application [ScreenKeypad]".
        /// </summary>
        public void InsufficientScreenKeypadRights(ref ScreenKeypadsServiceResponse r, AdminRight.ObjectTypeEnum type,
           AdminRight.ActionsEnum action, string id)
        {
            r.Status = ScreenKeypadsServiceResponse.InsufficientRights;
            var message = "User does not have required right " + action + " on object " + type + " [" + id + "]";
            r.Message = message;
            r.Translated = true;
        }

        
    }
}
