/*
 * Exposes POST endpoints under access/macros to list, add, delete and update macros, and to attach
 * macros to or detach them from controllers. Each action holds the shared LockManager.Locker for
 * the whole call: an upgradable read lock for listing and a write lock for changes. Each action
 * builds a list of AdminRight values and returns early with a rights error if checkAdminAnyRights
 * rejects it. Otherwise the work goes to MacrosRepository, and a SaveTraceMessage audit entry
 * follows. Status stays at its default on success, becomes -1 on a rights failure and becomes 1
 * when a non-Normal macro is refused.
 */
using System.Collections.Generic;
using Fentevo.Rest.Controllers;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Fentevo.Application.Managers;
using Fentevo.Domain;
using Fentevo.Application.Repositories;
using Fentevo.FentevoLib.Definitions;
using PelmeRia;

namespace Fentevo.Rest.Services.Macros;

[ApiController]
[Route("access/macros")]
public class MacroController : FentevoWebApiControllerBase
{
    public MacroController(IHttpContextAccessor httpContextAccessor) : base(typeof(MacroController), httpContextAccessor)
    {
    }

    [HttpPost]
    [Route("all")]
    public MacrosServiceResponse GetMacros()
    {
        // The using declaration disposes the lock handle when the method returns. This covers the
        // early rights return and the catch path too.
        using var _ = LockManager.Locker.UpgradableReadLock();

        var r = new MacrosServiceResponse();

        try
        {
            // The six View rights cover the Macros menu and its sub-menus, and all six are passed
            // in one call to checkAdminAnyRights.
            var rights = new List<AdminRight>();
            rights.Add(new AdminRight(AdminRight.ObjectTypeEnum.Macros, AdminRight.ActionsEnum.View, AdminRight.MenuActions.Macros.ToString()));
            rights.Add(new AdminRight(AdminRight.ObjectTypeEnum.Macros, AdminRight.ActionsEnum.View, AdminRight.MenuActions.Macros_Buttons.ToString()));
            rights.Add(new AdminRight(AdminRight.ObjectTypeEnum.Macros, AdminRight.ActionsEnum.View, AdminRight.MenuActions.Macros_Reaction.ToString()));
            rights.Add(new AdminRight(AdminRight.ObjectTypeEnum.Macros, AdminRight.ActionsEnum.View, AdminRight.MenuActions.Macros_DeviceActivation.ToString()));
            rights.Add(new AdminRight(AdminRight.ObjectTypeEnum.Macros, AdminRight.ActionsEnum.View, AdminRight.MenuActions.Macros_AlarmActivation.ToString()));
            rights.Add(new AdminRight(AdminRight.ObjectTypeEnum.Macros, AdminRight.ActionsEnum.View, AdminRight.MenuActions.Macros_MacroReactions.ToString()));

            if (!checkAdminAnyRights(rights))
            {
                // The error names only the Macros menu right, even though six rights were checked.
                InsufficientMacroRights(ref r, AdminRight.ObjectTypeEnum.Macros, AdminRight.ActionsEnum.View, AdminRight.MenuActions.Macros.ToString());
                return r;
            }

            // The repository result is treated as a dictionary, and only its Values are copied
            // into a new list for the response.
            var macros = MacrosRepository.All();
            r.Macros = new List<Macro>(macros.Values);

            // The audit entry is written only after the list is built, so a request that is
            // refused or that fails records nothing.
            SaveTraceMessage(ServiceIds.GetMacros, TraceAction.Enumerate, typeof(Macro));
        }
        catch (CodeksACLException)
        {
            // Only CodeksACLException is caught here, and it yields an empty list with Status
            // untouched. Any other exception propagates out of the action.
            r.Macros = new List<Macro>();
        }

        return r;
    }

    [HttpPost]
    [Route("add")]
    public MacrosServiceResponse AddMacro(MacrosServiceRequest request)
    {
        // This action has no try/catch, so a failure in the repository or the audit propagates to
        // the caller.
        using var _ = LockManager.Locker.WriteLock();

        var r = new MacrosServiceResponse();

        var rights = new List<AdminRight>();
        rights.Add(new AdminRight(AdminRight.ObjectTypeEnum.Macros, AdminRight.ActionsEnum.Create, AdminRight.MenuActions.Macros.ToString()));

        if (!checkAdminAnyRights(rights))
        {
            InsufficientMacroRights(ref r, AdminRight.ObjectTypeEnum.Macros, AdminRight.ActionsEnum.Create, AdminRight.MenuActions.Macros.ToString());
            return r;
        }

        // The request's MacroItem goes straight to the repository, and the id it returns is both
        // sent back in r.Id and logged.
        var id = MacrosRepository.Add(request.MacroItem);

        r.Id = id;

        SaveTraceMessage(ServiceIds.AddMacro, TraceAction.Add, typeof(Macro), id, $"Added macro with id: {id}");

        return r;
    }

    [HttpPost]
    [Route("delete")]
    public MacrosServiceResponse DeleteMacro(MacrosServiceRequest request)
    {
        using var _ = LockManager.Locker.WriteLock();

        var r = new MacrosServiceResponse();

        var rights = new List<AdminRight>();
        rights.Add(new AdminRight(AdminRight.ObjectTypeEnum.Macros, AdminRight.ActionsEnum.Delete, AdminRight.MenuActions.Macros.ToString()));

        if (!checkAdminAnyRights(rights))
        {
            InsufficientMacroRights(ref r, AdminRight.ObjectTypeEnum.Macros, AdminRight.ActionsEnum.Delete, AdminRight.MenuActions.Macros.ToString());
            return r;
        }

        // A macro is looked up only to check its Type. The delete itself is keyed on
        // request.MacroId.
        var m = MacrosRepository.GetMacro(request.MacroId);
        // Only macros of type Normal may be removed. A MacroId with no stored macro (null) passes
        // this check and still reaches Delete and the audit entry below.
        if (m != null && m.Type != MacroType.Normal)
        {
            // This refusal uses Status 1 and a key-like message with Translated false. The rights
            // error uses Status -1 and literal English text with Translated true.
            r.Status = 1;
            r.Message = "ackit_removing_system_macros_is_not_allowed";
            r.Translated = false;
            return r;
        }

        MacrosRepository.Delete(request.MacroId);

        base.SaveTraceMessage(ServiceIds.DeleteMacro, TraceAction.Delete, typeof(Macro), request.MacroId, $"Deleted macro with id: {request.MacroId}");

        return r;
    }

    [HttpPost]
    [Route("update")]
    public MacrosServiceResponse UpdateMacro(MacrosServiceRequest request)
    {
        using var _ = LockManager.Locker.WriteLock();

        var r = new MacrosServiceResponse();

        var rights = new List<AdminRight>();
        rights.Add(new AdminRight(AdminRight.ObjectTypeEnum.Macros, AdminRight.ActionsEnum.Edit, AdminRight.MenuActions.Macros.ToString()));

        if (!checkAdminAnyRights(rights))
        {
            InsufficientMacroRights(ref r, AdminRight.ObjectTypeEnum.Macros, AdminRight.ActionsEnum.Edit, AdminRight.MenuActions.Macros.ToString());
            return r;
        }

        // Unlike Delete, this lookup, the type check and the audit entry use MacroItem.Id, not
        // request.MacroId.
        var m = MacrosRepository.GetMacro(request.MacroItem.Id);
        if (m != null && m.Type != MacroType.Normal)
        {
            r.Status = 1;
            r.Message = "ackit_changing_system_macros_is_not_allowed";
            r.Translated = false;
            return r;
        }

        var result = MacrosRepository.Update(request.MacroItem);

        base.SaveTraceMessage(ServiceIds.UpdateMacro, TraceAction.Edit, typeof(Macro), request.MacroItem.Id, $"Updated macro with id: {request.MacroItem.Id}");

        // The returned Id comes from request.MacroId, not from the MacroItem.Id used above.
        r.Id = request.MacroId;

        return r;
    }

    [HttpPost]
    [Route("addtocontroller")]
    public MacrosServiceResponse AddMacroToController(MacrosServiceRequest request)
    {
        using var _ = LockManager.Locker.WriteLock();

        var r = new MacrosServiceResponse();

        var rights = new List<AdminRight>();
        // Attaching a macro needs the Edit right, the same as updating one. There is no Type
        // check, so a non-Normal macro can also be attached.
        rights.Add(new AdminRight(AdminRight.ObjectTypeEnum.Macros, AdminRight.ActionsEnum.Edit, AdminRight.MenuActions.Macros.ToString()));

        if (!checkAdminAnyRights(rights))
        {
            InsufficientMacroRights(ref r, AdminRight.ObjectTypeEnum.Macros, AdminRight.ActionsEnum.Edit, AdminRight.MenuActions.Macros.ToString());
            return r;
        }

        MacrosRepository.AddMacroToController(request.MacroId, request.ControllerId);

        // The audit records the macro as the object and puts the controller id only in the message
        // text.
        base.SaveTraceMessage(ServiceIds.AddMacroToController, TraceAction.Edit, typeof(Macro), request.MacroId, $"AddMacroToController {request.ControllerId}");

        return r;
    }

    [HttpPost]
    [Route("removefromcontroller")]
    public MacrosServiceResponse RemoveMacroFromController(MacrosServiceRequest request)
    {
        using var _ = LockManager.Locker.WriteLock();

        var r = new MacrosServiceResponse();

        var rights = new List<AdminRight>();
        rights.Add(new AdminRight(AdminRight.ObjectTypeEnum.Macros, AdminRight.ActionsEnum.Edit, AdminRight.MenuActions.Macros.ToString()));

        if (!checkAdminAnyRights(rights))
        {
            InsufficientMacroRights(ref r, AdminRight.ObjectTypeEnum.Macros, AdminRight.ActionsEnum.Edit, AdminRight.MenuActions.Macros.ToString());
            return r;
        }

        // The Edit right and the audit format mirror AddMacroToController, and there is no Type
        // check here either.
        MacrosRepository.RemoveMacroFromController(request.MacroId, request.ControllerId);

        base.SaveTraceMessage(ServiceIds.RemoveMacroFromController, TraceAction.Edit, typeof(Macro), request.MacroId, $"RemoveMacroFromController {request.ControllerId}");

        return r;
    }

    private void InsufficientMacroRights(ref MacrosServiceResponse r, AdminRight.ObjectTypeEnum type, AdminRight.ActionsEnum action, string id)
    {
        // For example, action Create on type Macros with id "Macros" sets Message to "User does
        // not have required right Create on object Macros [Macros]".
        r.Status = -1;
        string adminConsoleMessage = "User does not have required right " + action.ToString() + " on object " + type.ToString() + " [" + id + "]";
        r.Message = adminConsoleMessage;
        r.Translated = true;
    }
}
