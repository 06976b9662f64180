/*
 * Serves four POST endpoints that list, add, delete and update workplaces. Each returns a
 * WorkplacesResponse through JsonResultWrapped. Add, delete and update first check one admin right
 * on the workplace menu and answer -4 without taking a lock when it is missing. When the right is
 * present, each takes a write lock, calls the repository and saves a trace message. Listing has no
 * rights check, runs under an upgradable read lock, and fills each workplace's TariffClassName
 * before returning.
 */
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.Domain;
using Fentevo.FentevoLib.Definitions;
using Fentevo.Rest.Controllers;
using Fentevo.Rest.Extensions;
using Fentevo.Rest.Shared.TravelOrders;

using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;

namespace Fentevo.Rest.Services.TA.Workplaces;

/// <summary>
/// The [action] token routes each endpoint by its method name, so GetWorkplaces is reached at
/// json/GetWorkplaces.
/// </summary>
[ApiController]
[Route("json/[action]")]
public class WorkplaceController : FentevoWebApiControllerBase
{
    public WorkplaceController(IHttpContextAccessor httpContextAccessor)
        : base(typeof(Workplaces.WorkplaceController), httpContextAccessor) { }

    [HttpPost]
    public JsonResult GetWorkplaces()
    {
        using (LockManager.Locker.UpgradableReadLock())
        {
            WorkplacesResponse r = new WorkplacesResponse();
            r.Workplaces = WorkplacesRepository.GetAll();
            // The workplace objects returned by the repository are modified in place before they
            // are serialized.
            AddTariffClassNamesToWorkplaces(r.Workplaces);
            
            SaveTraceMessage(ServiceIds.TAWorkplaceGet, TraceAction.Get, typeof(Workplace), 0, null);
            return r.JsonResultWrapped();
        }
    }

    private void AddTariffClassNamesToWorkplaces(List<Workplace> workplaces)
    {
        // A null or empty list is left as it is, and null entries inside the list are skipped.
        if (workplaces == null || workplaces.Count == 0)
            return;

        foreach (Workplace wp in workplaces)
        {
            if (wp == null)
                continue;

            var tariffClass = wp.TariffClass.ToString();

            // Empty text or the text "Undefined" gets the key takit_choose. Any other value has
            // its underscores replaced by slashes and a dot appended, so "A_B" becomes "A/B.".
            if (string.IsNullOrEmpty(tariffClass) || tariffClass == "Undefined")
            {
                wp.TariffClassName = "takit_choose";
            }
            else
            {
                wp.TariffClassName = tariffClass.Replace('_', '/') + ".";
            }
        }
    }

    [HttpPost]
    public JsonResult AddWorkplace(WorkplacesRequest request)
    {
        WorkplacesResponse r = new WorkplacesResponse();
        // Rights are checked before the write lock is taken, so a denied request never waits on
        // the lock. The response names the Add action and the workplace menu.
        if (!checkAdminAnyRights(new List<AdminRight>() { new AdminRight(AdminRight.ObjectTypeEnum.TimeAttendance, AdminRight.ActionsEnum.Add, AdminRight.MenuActions.TAWorkplaceMenu.ToString()) }))
        {
            r.SetMessageInsufficientRights(-4, "response", AdminRight.ActionsEnum.Add.ToString(), AdminRight.MenuActions.TAWorkplaceMenu.ToString());
            return r.JsonResultWrapped();
        }

        using (LockManager.Locker.WriteLock())
        {
            // The request object itself is passed to the repository as the workplace. On success
            // the response carries no payload.
            WorkplacesRepository.Add(request);
            SaveTraceMessage(ServiceIds.TAWorkplaceAdd, TraceAction.Add, typeof(Workplace), request.Id, null);

            return r.JsonResultWrapped();
        }
    }

    [HttpPost]
    public JsonResult DeleteWorkplace(WorkplacesRequest request)
    {
        WorkplacesResponse r = new WorkplacesResponse();
        if (!checkAdminAnyRights(new List<AdminRight>() { new AdminRight(AdminRight.ObjectTypeEnum.TimeAttendance, AdminRight.ActionsEnum.Delete, AdminRight.MenuActions.TAWorkplaceMenu.ToString()) }))
        {
            r.SetMessageInsufficientRights(-4, "response", AdminRight.ActionsEnum.Delete.ToString(), AdminRight.MenuActions.TAWorkplaceMenu.ToString());
            return r.JsonResultWrapped();
        }

        using (LockManager.Locker.WriteLock())
        {
            // Only request.Id is used here. The trace records the same id.
            WorkplacesRepository.Delete(request.Id);
            SaveTraceMessage(ServiceIds.TAWorkplaceDelete, TraceAction.Delete, typeof(Workplace), request.Id, null);

            return r.JsonResultWrapped();
        }
    }

    [HttpPost]
    public JsonResult UpdateWorkplace(WorkplacesRequest request)
    {
        WorkplacesResponse r = new WorkplacesResponse();
        if (!checkAdminAnyRights(new List<AdminRight>() { new AdminRight(AdminRight.ObjectTypeEnum.TimeAttendance, AdminRight.ActionsEnum.Edit, AdminRight.MenuActions.TAWorkplaceMenu.ToString()) }))
        {
            r.SetMessageInsufficientRights(-4, "response", AdminRight.ActionsEnum.Edit.ToString(), AdminRight.MenuActions.TAWorkplaceMenu.ToString());
            return r.JsonResultWrapped();
        }

        using (LockManager.Locker.WriteLock())
        {
            // The trace entry is saved after Update returns, while the write lock is still held.
            WorkplacesRepository.Update(request);
            SaveTraceMessage(ServiceIds.TAWorkplaceUpdate, TraceAction.Update, typeof(Workplace), request.Id, null);

            return r.JsonResultWrapped();
        }
    }

}
