/*
 * Exposes POST endpoints under json/<action> that list, add, delete and update vehicle groups.
 * Each action creates a response, checks the caller's admin right for its operation through the
 * private CheckRights helper, and returns the wrapped response at once if the check fails.
 * Otherwise it calls the vehicle group repository and writes a trace entry while holding
 * LockManager's shared lock. Listing takes an upgradable read lock and changes take a write lock.
 */
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.Domain;
using Fentevo.FentevoLib.Definitions;
using Fentevo.Rest.Controllers;
using Fentevo.Rest.Extensions;
using Fentevo.Rest.Shared.Responses;
using Fentevo.Rest.Shared.TravelOrders;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using static Fentevo.Domain.AdminRight;
using static Fentevo.FentevoLib.Definitions.ServiceIds;
using static Fentevo.FentevoLib.Definitions.TraceAction;

namespace Fentevo.Rest.Services.VehicleGroups;

[ApiController]
[Route("json/[action]")]
public class VehicleGroupsController : FentevoWebApiControllerBase
{
    public VehicleGroupsController(IHttpContextAccessor httpContextAccessor) : base(typeof(VehicleGroupsController), httpContextAccessor) { }

    [HttpPost]
    public JsonResult GetVehicleGroups()
    {
        var response = new VehicleGroupsServiceResponse();

        if (!CheckRights(response, AdminRight.ActionsEnum.View))
            return response.JsonResultWrapped(true);

        // The trace entry is saved before the lock is released, so reading and logging happen
        // under the same lock.
        using (LockManager.Locker.UpgradableReadLock())
        {
            response.VehicleGroups = VehicleGroupRepository.GetAll();

            // Object id 0 is logged because this read covers every group rather than one.
            SaveTraceMessage(GetVehicleGroups_, TraceAction.View, typeof(VehicleGroup), 0, "Got all vehicle groups");
        }

        return response.JsonResultWrapped();
    }

    [HttpPost]
    public JsonResult AddVehicleGroup(VehicleGroupsServiceRequest request)
    {
        var response = new VehicleGroupsServiceResponse();

        if (!CheckRights(response, AdminRight.ActionsEnum.Insert))
            return response.JsonResultWrapped(true);

        using (LockManager.Locker.WriteLock())
        {
            // The id returned by the repository goes back to the caller and is also the trace's
            // object id.
            response.Id = VehicleGroupRepository.Add(request.Name);

            SaveTraceMessage(AddVehicleGroup_, Insert, typeof(VehicleGroup), response.Id);
        }

        return response.JsonResultWrapped();
    }

    [HttpPost]
    public JsonResult DeleteVehicleGroup(VehicleGroupsServiceRequest request)
    {
        var response = new VehicleGroupsServiceResponse();

        if (!CheckRights(response, AdminRight.ActionsEnum.Delete))
            return response.JsonResultWrapped(true);

        using (LockManager.Locker.WriteLock())
        {
            // The id from the request is used both for the repository call and as the trace's
            // object id.
            VehicleGroupRepository.Delete(request.Id);

            SaveTraceMessage(DeleteVehicleGroup_, TraceAction.Delete, typeof(VehicleGroup), request.Id);
        }

        return response.JsonResultWrapped();
    }

    [HttpPost]
    public JsonResult UpdateVehicleGroup(VehicleGroupsServiceRequest request)
    {
        var response = new VehicleGroupsServiceResponse();

        if (!CheckRights(response, AdminRight.ActionsEnum.Update))
            return response.JsonResultWrapped(true);

        using (LockManager.Locker.WriteLock())
        {
            VehicleGroupRepository.Update(request.Id, request.Name);

            SaveTraceMessage(UpdateVehicleGroup_, TraceAction.Update, typeof(VehicleGroup), request.Id);
        }

        return response.JsonResultWrapped(true);
    }

    private bool CheckRights(ServiceResponseBase response, ActionsEnum action)
    {
        // All four actions share these fixed arguments for the VehicleGroup form under the fleet
        // settings menu, so only the action differs between checks.
        return CheckRights<VehicleGroup>(response, 8, 8, ObjectTypeEnum.Form, action, MenuActions.FleetSettings.ToString());

    }
}
