/*
 * Exposes macro listing, creation, deletion, update and controller assignment as service
 * operations that all follow one pattern. Each takes LockManager.Locker, builds a list of
 * AdminRight entries and passes it to checkAdminAnyRights. On false it fills the response through
 * InsufficientMacroRights and returns early. After the check, each operation calls one or two
 * MacrosRepository methods and records a trace with SaveTraceMessage. GetMacros takes an
 * upgradable read lock, and every other operation holds a write lock for its whole body, so the
 * rights check, repository work and trace run as one unit with respect to other users of that
 * locker.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Web;
using System.Xml.Serialization;
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.Domain;
using Fentevo.FentevoLib.Definitions;
using Fentevo.Rest.Shared.Responses;

namespace Fentevo.Rest.Services.Macros
{

    internal class MacrosService : ServiceBase, IMacrosService
    {
        #region IMacrosService Implementation

        /// <summary>
        /// Returns every macro from MacrosRepository.All as a flat list. The dictionary keys are
        /// dropped, and the list order is whatever the dictionary's enumeration gives.
        /// </summary>
        public MacrosServiceResponse GetMacros()
        {
            using (LockManager.Locker.UpgradableReadLock())
            {
                MacrosServiceResponse response = new MacrosServiceResponse();

                try
                {
                    // Six Select rights, one per menu area, go to checkAdminAnyRights together as
                    // one list, so that method's handling of the list decides whether the read is
                    // allowed.
                    List<AdminRight> requiredRightsList = new List<AdminRight>();
                    requiredRightsList.Add(new AdminRight(AdminRight.ObjectTypeEnum.Macro, AdminRight.ActionsEnum.Select, AdminRight.MenuActions.SystemWindow1Macros.ToString()));
                    requiredRightsList.Add(new AdminRight(AdminRight.ObjectTypeEnum.Macro, AdminRight.ActionsEnum.Select, AdminRight.MenuActions.SystemWindow2Macros.ToString()));
                    requiredRightsList.Add(new AdminRight(AdminRight.ObjectTypeEnum.Macro, AdminRight.ActionsEnum.Select, AdminRight.MenuActions.UserMacros.ToString()));
                    requiredRightsList.Add(new AdminRight(AdminRight.ObjectTypeEnum.Macro, AdminRight.ActionsEnum.Select, AdminRight.MenuActions.ReportWindowMacros.ToString()));
                    requiredRightsList.Add(new AdminRight(AdminRight.ObjectTypeEnum.Macro, AdminRight.ActionsEnum.Select, AdminRight.MenuActions.AdministrationWindowMacros.ToString()));
                    requiredRightsList.Add(new AdminRight(AdminRight.ObjectTypeEnum.Macro, AdminRight.ActionsEnum.Select, AdminRight.MenuActions.ImportSettingsWindowMacros.ToString()));

                    if (!checkAdminAnyRights(requiredRightsList))
                    {
                        // The denial message names SystemWindow1Macros on every denial, not the
                        // whole list of six rights that was checked.
                        InsufficientMacroRights(ref response, AdminRight.ObjectTypeEnum.Macro, AdminRight.ActionsEnum.Select, AdminRight.MenuActions.SystemWindow1Macros.ToString());
                        return response;
                    }

                    Dictionary<Int32, Macro> macroDic = MacrosRepository.All();

                    response.Macros = new List<Macro>(macroDic.Values);

                    SaveTraceMessage(ServiceIds.Macros, TraceAction.Select, typeof(Macro));
                }
                catch (CodeksACLException)
                {
                    // A CodeksACLException thrown anywhere in the try block, including during the
                    // rights check, ends in an empty list with Status not set here. The caller
                    // then sees no macros rather than an error.
                    response.Macros = new List<Macro>();
                }

                return response;
            }
        }

        /// <summary>
        /// Requires only the Insert right on SystemWindow1Macros. The id returned by
        /// MacrosRepository.Add goes into response.Id and into the trace text; for example, id 42
        /// gives "Added macro with id: 42".
        /// </summary>
        public MacrosServiceResponse AddMacro(MacrosServiceRequest request)
        {
            using (LockManager.Locker.WriteLock())
            {
                MacrosServiceResponse response = new MacrosServiceResponse();

                List<AdminRight> rightsList = new List<AdminRight>();
                rightsList.Add(new AdminRight(AdminRight.ObjectTypeEnum.Macro, AdminRight.ActionsEnum.Insert, AdminRight.MenuActions.SystemWindow1Macros.ToString()));

                if (!checkAdminAnyRights(rightsList))
                {
                    InsufficientMacroRights(ref response, AdminRight.ObjectTypeEnum.Macro, AdminRight.ActionsEnum.Insert, AdminRight.MenuActions.SystemWindow1Macros.ToString());
                    return response;
                }

                int macroId = MacrosRepository.Add(request.MacroItem);

                response.Id = macroId;

                SaveTraceMessage(ServiceIds.MacroInsert, TraceAction.Insert, typeof(Macro), macroId, "Added macro with id: " + macroId.ToString());

                return response;
            }
        }

        public MacrosServiceResponse DeleteMacro(MacrosServiceRequest request)
        {
            using (LockManager.Locker.WriteLock())
            {
                MacrosServiceResponse response = new MacrosServiceResponse();

                List<AdminRight> rightsList = new List<AdminRight>();
                rightsList.Add(new AdminRight(AdminRight.ObjectTypeEnum.Macro, AdminRight.ActionsEnum.Delete, AdminRight.MenuActions.SystemWindow1Macros.ToString()));

                if (!checkAdminAnyRights(rightsList))
                {
                    InsufficientMacroRights(ref response, AdminRight.ObjectTypeEnum.Macro, AdminRight.ActionsEnum.Delete, AdminRight.MenuActions.SystemWindow1Macros.ToString());
                    return response;
                }

                // The lookup runs under the same write lock as the delete, so no other writer on
                // this locker can change the macro between the Type check and the removal.
                Macro macro = MacrosRepository.GetMacro(request.MacroId);

                if (macro != null)
                {
                    // Only Type 0 macros may be removed. Any other Type returns IsSystemMacro with
                    // a message key marked untranslated, and nothing is deleted or traced.
                    if (macro.Type != 0)
                    {
                        response.Status = MacrosServiceResponse.IsSystemMacro;
                        response.Message = "ackit_removing_system_macros_is_not_allowed";
                        response.Translated = false;
                        return response;
                    }
                }

                // When no macro is found for the id, the code still reaches this Delete and writes
                // a delete trace; only a found macro with a nonzero Type stops it.
                MacrosRepository.Delete(request.MacroId);

                SaveTraceMessage(ServiceIds.MacroDelete, TraceAction.Delete, typeof(Macro), request.MacroId, "Deleted macro with id: " + request.MacroId.ToString());

                return response;
            }
        }

        public MacrosServiceResponse UpdateMacro(MacrosServiceRequest request)
        {
            using (LockManager.Locker.WriteLock())
            {
                MacrosServiceResponse response = new MacrosServiceResponse();

                List<AdminRight> rightsList = new List<AdminRight>();
                rightsList.Add(new AdminRight(AdminRight.ObjectTypeEnum.Macro, AdminRight.ActionsEnum.Update, AdminRight.MenuActions.SystemWindow1Macros.ToString()));

                if (!checkAdminAnyRights(rightsList))
                {
                    InsufficientMacroRights(ref response, AdminRight.ObjectTypeEnum.Macro, AdminRight.ActionsEnum.Update, AdminRight.MenuActions.SystemWindow1Macros.ToString());
                    return response;
                }

                Macro macro = MacrosRepository.GetMacro(request.MacroItem.Id);

                if (macro != null)
                {
                    // Deletion's rule applies here too: the check reads Type from the stored copy,
                    // so a request whose MacroItem sets Type to 0 still cannot change a stored
                    // macro with a nonzero Type.
                    if (macro.Type != 0)
                    {
                        response.Status = MacrosServiceResponse.IsSystemMacro;
                        response.Message = "ackit_changing_system_macros_is_not_allowed";
                        response.Translated = false;
                        return response;
                    }
                }

                // When Update reports that nothing was changed, a fault is raised and no trace is
                // written.
                bool isExecuted = MacrosRepository.Update(request.MacroItem);

                if (!isExecuted)
                {
                    throw new FaultException("Macro with id: " + request.MacroItem.Id.ToString() + " was not updated");
                }

                SaveTraceMessage(ServiceIds.MacroUpdate, TraceAction.Update, typeof(Macro), request.MacroItem.Id, "Updated macro with id: " + request.MacroItem.Id.ToString());

                response.Id = request.MacroId;

                return response;
            }            
        }

        /// <summary>
        /// Linking a macro to a controller needs the Update right rather than Insert. Neither id is
        /// looked up here, so MacrosRepository.AddMacroToController is left to deal with an id that
        /// does not exist.
        /// </summary>
        public MacrosServiceResponse AddMacroToController(MacrosServiceRequest request)
        {
            using (LockManager.Locker.WriteLock())
            {
                MacrosServiceResponse response = new MacrosServiceResponse();

                List<AdminRight> rightsList = new List<AdminRight>();
                rightsList.Add(new AdminRight(AdminRight.ObjectTypeEnum.Macro, AdminRight.ActionsEnum.Update, AdminRight.MenuActions.SystemWindow1Macros.ToString()));

                if (!checkAdminAnyRights(rightsList))
                {
                    InsufficientMacroRights(ref response, AdminRight.ObjectTypeEnum.Macro, AdminRight.ActionsEnum.Update, AdminRight.MenuActions.SystemWindow1Macros.ToString());
                    return response;
                }

                MacrosRepository.AddMacroToController(request.MacroId, request.ControllerId);

                // The trace is keyed by the macro id, with the controller id only in the text; for
                // example, controller 7 gives "AddMacroToController 7".
                SaveTraceMessage(ServiceIds.MacroAddControllerUpdate, TraceAction.Update, typeof(Macro), request.MacroId, "AddMacroToController " + request.ControllerId.ToString()); 

                return response;
            }
        }

        /// <summary>
        /// Works like AddMacroToController: it needs the same Update right, does no system-macro
        /// check and passes the pair straight to the repository.
        /// </summary>
        public MacrosServiceResponse RemoveMacroFromController(MacrosServiceRequest request)
        {
            using (LockManager.Locker.WriteLock())
            {
                MacrosServiceResponse response = new MacrosServiceResponse();

                List<AdminRight> rightsList = new List<AdminRight>();
                rightsList.Add(new AdminRight(AdminRight.ObjectTypeEnum.Macro, AdminRight.ActionsEnum.Update, AdminRight.MenuActions.SystemWindow1Macros.ToString()));

                if (!checkAdminAnyRights(rightsList))
                {
                    InsufficientMacroRights(ref response, AdminRight.ObjectTypeEnum.Macro, AdminRight.ActionsEnum.Update, AdminRight.MenuActions.SystemWindow1Macros.ToString());
                    return response;
                }

                MacrosRepository.RemoveMacroFromController(request.MacroId, request.ControllerId);

                SaveTraceMessage(ServiceIds.MacroRemoveControllerUpdate, TraceAction.Update, typeof(Macro), request.MacroId, "RemoveMacroFromController " + request.ControllerId.ToString());

                return response;
            }
        }

        /// <summary>
        /// Fills an existing response in place with the InsufficientRights status and a readable
        /// message. It neither returns nor throws, so each caller returns the response itself. For
        /// example, action Insert, type Macro and id "SystemWindow1Macros" give "User does not have
        /// required right Insert on object Macro [SystemWindow1Macros]".
        /// </summary>
        public void InsufficientMacroRights(ref MacrosServiceResponse r, AdminRight.ObjectTypeEnum type, AdminRight.ActionsEnum action, string id)
        {
            r.Status = MacrosServiceResponse.InsufficientRights;
            string msg = "User does not have required right " + action.ToString() + " on object " + type.ToString() + " [" + id + "]";
            r.Message = msg;
            r.Translated = true; // true if it is a specific message
        }
        #endregion
    }
}
