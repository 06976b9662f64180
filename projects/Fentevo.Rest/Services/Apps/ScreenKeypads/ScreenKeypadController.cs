/*
 * Serves the screen keypad admin screens as POST endpoints under apps/screenkeypads: list, get
 * one, save, delete, export to an encrypted file and import from one. Every action first takes the
 * shared LockManager lock. Queries and export use the upgradable read lock, and changes use the
 * write lock. Each action then checks the caller's right on the CSM_ScrKeypads menu item and the
 * CMS Codecs license before it touches ScreenKeypadsRepository. Most failures come back as a
 * Status and Message inside a normal response body, while export answers with HTTP status codes
 * because it returns a file. Each successful action ends by writing a trace message that names its
 * ServiceId and action.
 */
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.Domain;
using Fentevo.DomainMapper;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Utils;
using Fentevo.FentevoLibEX;
using Fentevo.Rest.Controllers;
using Fentevo.Rest.Shared.Responses;
using Fentevo.Application.Services;
using Fentevo.Models;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;


namespace Fentevo.Rest.Services.Apps.ScreenKeypads
{
    [ApiController]
    [Route("apps/screenkeypads")]
    public class ScreenKeypadController : FentevoWebApiControllerBase
    {
        public ScreenKeypadController(IHttpContextAccessor httpContextAccessor): base(typeof(ScreenKeypadController), httpContextAccessor)
        {

        }

        /// <summary>
        /// Returns every keypad after a View-right check and a license check. Failure codes in this
        /// controller's responses are 1 for a missing license, 2 for a keypad still in use, 3 for
        /// missing rights and 5 for import failures.
        /// </summary>
        [HttpPost]
        [Route("getall")]
        public ScreenKeypadsServiceResponse GetAllScreenKeypads()
        {
            using (Application.Managers.LockManager.Locker.UpgradableReadLock())
            {
                var response = new ScreenKeypadsServiceResponse();
                var requiredRights = new List<AdminRight>();
                requiredRights.Add(new AdminRight(AdminRight.ObjectTypeEnum.MenuItem, AdminRight.ActionsEnum.View, AdminRight.MenuActions.CSM_ScrKeypads.ToString()));

                if (!checkAdminAnyRights(requiredRights))
                {
                    InsufficientScreenKeypadRights(ref response, AdminRight.ObjectTypeEnum.MenuItem, AdminRight.ActionsEnum.View, AdminRight.MenuActions.CSM_ScrKeypads.ToString());
                    return response;
                }
                if (!CodeksConfigManager.haveLicense(ProductTypes.CMS, ProductID.Codecs))
                {
                    // Translated is false here because Message holds a csm_ translation key. The
                    // literal English messages further down set it to true.
                    response.Status = 1;
                    response.Message = "csm_you_do_not_have_license_for_this_product";
                    response.Translated = false;
                    return response;
                }
                response.ScreenKeypads = ScreenKeypadsRepository.GetAll();
                SaveTraceMessage(ServiceIds.GetAllScreenKeypads, TraceAction.View, typeof(ScrKeypad));
                return response;
            }
        }

        /// <summary>
        /// Returns a list that holds at most the one requested keypad. Admin sessions need the View
        /// right. User sessions instead need an access collection, valid at the current time, whose
        /// KeypadId equals the requested id.
        /// </summary>
        [HttpPost]
        [Route("get")]
        public ScreenKeypadsServiceResponse GetScreenKeypad(ScreenKeypadsServiceRequest request)
        {
            using (Application.Managers.LockManager.Locker.UpgradableReadLock())
            {
                ScreenKeypadsServiceResponse response = new ScreenKeypadsServiceResponse();
                // An id of 0 returns before any rights, license or repository work, so
                // ScreenKeypads is not assigned by this method.
                if (request.Id == 0)
                {
                    return response;
                }
                var requiredRights = new List<AdminRight>();
                requiredRights.Add(new AdminRight(AdminRight.ObjectTypeEnum.MenuItem, AdminRight.ActionsEnum.View, AdminRight.MenuActions.CSM_ScrKeypads.ToString()));

                if (sessionData.SessionType == SessionTypes.Admin)
                {
                   if(!checkAdminAnyRights(requiredRights))
                    {
                        InsufficientScreenKeypadRights(ref response, AdminRight.ObjectTypeEnum.MenuItem, AdminRight.ActionsEnum.View, AdminRight.MenuActions.CSM_ScrKeypads.ToString());
                        return response;
                    }
                }
                else if (sessionData.SessionType == SessionTypes.User)
                {
                    // Access collections are evaluated at DateTime.Now, so a user's access to a
                    // keypad can depend on when the request arrives.
                    var accessCollections = AccessGroupsRepository.GetAccessCollectionsByUserId(sessionData.User.Id, DateTime.Now);
                    if (!accessCollections.Exists(g => g.KeypadId == request.Id))
                    {
                        InsufficientScreenKeypadRights(ref response, AdminRight.ObjectTypeEnum.MenuItem, AdminRight.ActionsEnum.View, AdminRight.MenuActions.CSM_ScrKeypads.ToString());
                        return response;
                    }
                }
                if (!CodeksConfigManager.haveLicense(ProductTypes.CMS, ProductID.Codecs))
                {
                    response.Status = 1;
                    response.Message = "csm_you_do_not_have_license_for_this_product";
                    response.Translated = false;
                    return response;
                }

                // A missing keypad gives an empty list with the status unchanged, not an error,
                // and the trace is still written.
                response.ScreenKeypads = new List<ScrKeypad>();
                ScrKeypad screenKeypad = ScreenKeypadsRepository.Get(request.Id);
                if (screenKeypad != null)
                {
                    response.ScreenKeypads.Add(screenKeypad);
                }
                SaveTraceMessage(ServiceIds.GetScreenKeypad, TraceAction.View, typeof(ScrKeypad), request.Id);
                return response;
            }
        }

        /// <summary>
        /// Creates or updates a keypad, with an Id of 0 meaning create, and flags every controller
        /// that uses the keypad so the change can be picked up. This needs the Edit right.
        /// </summary>
        [HttpPost]
        [Route("save")]
        public ScreenKeypadsServiceResponse SaveScreenKeypad(ScreenKeypadsServiceRequest request)
        {
            using (Application.Managers.LockManager.Locker.WriteLock())
            {
                ScreenKeypadsServiceResponse response = new ScreenKeypadsServiceResponse();
                var requiredRights = new List<AdminRight>();
                requiredRights.Add(new AdminRight(AdminRight.ObjectTypeEnum.MenuItem, AdminRight.ActionsEnum.Edit, AdminRight.MenuActions.CSM_ScrKeypads.ToString()));

                if (!checkAdminAnyRights(requiredRights))
                {
                    InsufficientScreenKeypadRights(ref response, AdminRight.ObjectTypeEnum.MenuItem, AdminRight.ActionsEnum.Edit, AdminRight.MenuActions.CSM_ScrKeypads.ToString());
                    return response;
                }
                if (!CodeksConfigManager.haveLicense(ProductTypes.CMS, ProductID.Codecs))
                {
                    response.Status = 1;
                    response.Message = "csm_you_do_not_have_license_for_this_product";
                    response.Translated = false;
                    return response;
                }
                // Save returns the stored keypad's id. For a new keypad this is the id just
                // assigned, so controller matching and the trace use it rather than request.Id.
                int keypadId = ScreenKeypadsRepository.Save(request.Id, request.Name, request.DisplayRes, request.Buttons);
                foreach (var controller in HardwareRepository.GetControllers())
                {
                    // Compares the keypad id as a string against the controller's CustomKeypadId
                    // parameter. For example, keypadId 7 matches only a parameter value of exactly
                    // "7".
                    if (controller.GetParameterValue("CustomKeypadId") != keypadId.ToString()) continue;

                    HardwareRepository.UpdateControllerParameter(controller.Id, "KeypadModified", "true");
                }
                // The trace records Add or Change from the incoming Id, because keypadId is never
                // 0 after a save.
                TraceAction traceAction = request.Id == 0 ? TraceAction.Add : TraceAction.Change;
                SaveTraceMessage(ServiceIds.SaveScreenKeypad, traceAction, typeof(ScrKeypad), keypadId);
                return response;
            }
        }

        /// <summary>
        /// Deletes a keypad only when no controller and no access group refers to it. Otherwise it
        /// returns status 2 and lists the names of the referring objects in Lockers. This needs the
        /// Delete right.
        /// </summary>
        [HttpPost]
        [Route("delete")]
        public ScreenKeypadsServiceResponse DeleteScreenKeypad(ScreenKeypadsServiceRequest request)
        {
            using (Application.Managers.LockManager.Locker.WriteLock())
            {
                ScreenKeypadsServiceResponse response = new ScreenKeypadsServiceResponse();
                var requiredRights = new List<AdminRight>();
                requiredRights.Add(new AdminRight(AdminRight.ObjectTypeEnum.MenuItem, AdminRight.ActionsEnum.Delete, AdminRight.MenuActions.CSM_ScrKeypads.ToString()));

                if (!checkAdminAnyRights(requiredRights))
                {
                    InsufficientScreenKeypadRights(ref response, AdminRight.ObjectTypeEnum.MenuItem, AdminRight.ActionsEnum.Delete, AdminRight.MenuActions.CSM_ScrKeypads.ToString());
                    return response;
                }
                if (!CodeksConfigManager.haveLicense(ProductTypes.CMS, ProductID.Codecs))
                {
                    response.Status = 1;
                    response.Message = "csm_you_do_not_have_license_for_this_product";
                    response.Translated = false;
                    return response;
                }

                List<string> lockerNames = new List<string>();

                // Reads each controller's raw parameter list. A controller name is added once for
                // every matching CustomKeypadId parameter it has.
                foreach (Fentevo.Domain.Controller controller in HardwareRepository.GetControllers())
                {
                    foreach (ControllerParameter parameter in HardwareRepository.ReadControllerParameters(controller.Id))
                    {
                        if (parameter.Keyword == "CustomKeypadId" && parameter.Value == request.Id.ToString())
                        {
                            lockerNames.Add(controller.Name);
                        }
                    }
                }

                // Access group names are appended after the controller names, so Lockers can mix
                // both kinds of name.
                lockerNames.AddRange(AccessGroupsRepository.Read().Where(g => g.KeypadId == request.Id).Select(g => g.Name));

                // Any reference at all blocks the delete. The repository Delete is never reached
                // in that case.
                if (lockerNames.Count > 0)
                {
                    response.Status = 2;
                    response.Message = "csm_screen_keypad_cannot_be_deleted";
                    response.Translated = false;
                    response.Lockers = lockerNames;
                    return response;
                }

                ScreenKeypadsRepository.Delete(request.Id);
                SaveTraceMessage(ServiceIds.DeleteScreenKeypad, TraceAction.Delete, typeof(ScrKeypad), request.Id);
                return response;
            }
        }

        /// <summary>
        /// Streams one keypad as a .jsk download. The keypad goes through Export, then Serialize,
        /// then Encrypt. Because the result is a file, failures are HTTP 403 for rights or license
        /// and HTTP 500 for an unknown id.
        /// </summary>
        [HttpPost]
        [Route("export")]
        public async Task<IActionResult> ExportScreenKeypad(ScreenKeypadsServiceRequest request)
        {
            using (Application.Managers.LockManager.Locker.UpgradableReadLock())
            {
                var requiredRights = new List<AdminRight>();
                requiredRights.Add(new AdminRight(AdminRight.ObjectTypeEnum.MenuItem, AdminRight.ActionsEnum.View, AdminRight.MenuActions.CSM_ScrKeypads.ToString()));

                if (!checkAdminAnyRights(requiredRights))
                {
                    var message = "User does not have required right " +
                            AdminRight.ActionsEnum.View + " on object " +
                            AdminRight.ObjectTypeEnum.MenuItem +
                            " [" + AdminRight.MenuActions.CSM_ScrKeypads + "]";
                    // The 403 text repeats the wording of InsufficientScreenKeypadRights, but it
                    // is built here because there is no response object to fill.
                    return StatusCode(StatusCodes.Status403Forbidden, message);
                }
                if (!CodeksConfigManager.haveLicense(ProductTypes.CMS, ProductID.Codecs))
                {
                    var session = sessionData;
                    // The license message is translated into the session language on the server,
                    // since a raw key in an HTTP body would not be translated by the client.
                    var message = FentevoLib.Translations.TranslationManager.Translate(
                        "csm_you_do_not_have_license_for_this_product", session.Language);
                    return StatusCode(StatusCodes.Status403Forbidden, message);
                }

                ScrKeypad screenKeypad = ScreenKeypadsRepository.Get(request.Id);
                if (screenKeypad == null) return StatusCode(500, "Unknown keypad id " + request.Id);

                // Export's result replaces the fetched keypad, and that result is the one
                // serialized and named. The file name is taken from its KeypadName plus ".jsk".
                screenKeypad = ScrKeypadImportHandler.Export(screenKeypad);
                Stream encryptedStream;
                // The serialized stream is disposed once Encrypt returns. The encrypted stream is
                // handed to File, and the file result disposes it after writing the response.
                using (Stream stream = ScrKeypadImportHandler.Serialize(screenKeypad))
                {
                    encryptedStream = ScrKeypadImportHandler.Encrypt(stream);
                }
                SaveTraceMessage(ServiceIds.ExportScreenkeypad, TraceAction.View, typeof(ScrKeypad), request.Id);
                return File(encryptedStream, "application/octet-stream", screenKeypad.KeypadName + ".jsk");
            }
        }

        /// <summary>
        /// Reads an uploaded .jsk file, reverses the export steps (decrypt, then deserialize) and
        /// adds the keypad after validation. This needs the Edit right, and every validation
        /// failure returns status 5.
        /// </summary>
        [HttpPost]
        [Route("import")]
        public ScreenKeypadsServiceResponse ImportScreenKeypad(IFormFile fileField)
        {
            using (Application.Managers.LockManager.Locker.WriteLock())
            {
                ScreenKeypadsServiceResponse response = new ScreenKeypadsServiceResponse();
                var requiredRights = new List<AdminRight>();
                requiredRights.Add(new AdminRight(AdminRight.ObjectTypeEnum.MenuItem, AdminRight.ActionsEnum.Edit, AdminRight.MenuActions.CSM_ScrKeypads.ToString()));

                if (!checkAdminAnyRights(requiredRights))
                {
                    InsufficientScreenKeypadRights(ref response, AdminRight.ObjectTypeEnum.MenuItem, AdminRight.ActionsEnum.Edit, AdminRight.MenuActions.CSM_ScrKeypads.ToString());
                    return response;
                }
                if (!CodeksConfigManager.haveLicense(ProductTypes.CMS, ProductID.Codecs))
                {
                    response.Status = 1;
                    response.Message = "csm_you_do_not_have_license_for_this_product";
                    response.Translated = false;
                    return response;
                }
                // The uploaded file name is validated before any bytes are read, and an invalid
                // name returns the StatusInvalidFileName code.
                if (!JDirectory.IsValidFileName(fileField.FileName))
                {
                    response.SetMessage(ScreenKeypadsServiceResponse.StatusInvalidFileName, "Document file name is not valid");
                    return response;
                }

                using (Stream stream = fileField.OpenReadStream())
                using (Stream decryptedStream = ScrKeypadImportHandler.Decrypt(stream))
                {
                    ScrKeypad screenKeypad = ScrKeypadImportHandler.Deserialize(decryptedStream);
                    // A null result from Deserialize is treated as unreadable content.
                    if (screenKeypad == null)
                    {
                        response.Status = 5;
                        response.Message = "Falied to deserialize keypad!";
                        response.Translated = true;
                        return response;
                    }
                    // Keypads marked IsSystem are refused.
                    if (screenKeypad.IsSystem)
                    {
                        response.Status = 5;
                        response.Message = "Failed to import system keypad!";
                        response.Translated = true;
                        return response;
                    }
                    // An empty SystemGUIDs list means the keypad can be imported anywhere. A
                    // non-empty list restricts the import to systems whose SystemGUID is in that
                    // list.
                    if (screenKeypad.SystemGUIDs.Count > 0 &&
                        !screenKeypad.SystemGUIDs.Contains(Application.Managers.CodeksConfigManager.SystemGUID))
                    {
                        response.Status = 5;
                        response.Message = "Failed to import locked keypad!";
                        response.Translated = true;
                        return response;
                    }
                    // Import returns the new keypad's id, which is used only for the trace. The
                    // response keeps its default status.
                    int keypadID = ScrKeypadImportHandler.Import(screenKeypad);
                    SaveTraceMessage(ServiceIds.ImportScreenkeypad, TraceAction.Add, typeof(ScrKeypad), keypadID);
                    return response;
                }
            }
        }

        /// <summary>
        /// Fills the response with status 3 and an English message built from the enum names. For
        /// example, Edit, MenuItem and "CSM_ScrKeypads" give "User does not have required right
        /// Edit on object MenuItem [CSM_ScrKeypads]". Translated is set to true so the text is
        /// shown as it stands.
        /// </summary>
        private void InsufficientScreenKeypadRights(ref ScreenKeypadsServiceResponse r, AdminRight.ObjectTypeEnum type,
            AdminRight.ActionsEnum action, string id)
        {
            r.Status = 3;
            var message = "User does not have required right " +
                          action + " on object " + type +
                          " [" + id + "]";
            r.Message = message;
            r.Translated = true;
        }
    }
}
