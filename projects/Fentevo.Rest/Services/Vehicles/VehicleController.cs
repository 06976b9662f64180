/*
 * Serves vehicle listing and maintenance over JSON POST actions routed by action name. Reads run
 * under the shared locker's upgradable read lock and writes under its write lock, and each
 * completed call records a trace message tagged with a service id and action. GetAvailableVehicles
 * narrows the vehicle list by removing any vehicle booked on an open company travel order whose
 * destination dates overlap a requested period. Add, delete and update first check one admin right
 * for the matching action on the Vehicles menu. If that check is refused, they return an
 * insufficient-rights message with code -4 and do not call the repository.
 */
namespace Fentevo.Rest.Services.Vehicles
{
    using Fentevo.Application.Managers;
    using Fentevo.Application.Repositories;
    using Fentevo.Domain;
    using Fentevo.FentevoLib.Definitions;
    using Fentevo.Rest.Controllers;
    using Fentevo.Rest.Extensions;
    using Fentevo.Rest.Shared.TravelOrders;
    using Microsoft.AspNetCore.Http;
    using Microsoft.AspNetCore.Mvc;

    [ApiController]
    [Route("json/[action]")]
    public class VehicleController : FentevoWebApiControllerBase
    {
        public VehicleController(IHttpContextAccessor httpContextAccessor) : base(typeof(VehicleController), httpContextAccessor)
        {

        }

        /// <summary>
        /// Returns every vehicle, passing IncludeLastUser through so the caller decides whether
        /// last-user data is loaded; the using block still releases the lock on dispose although
        /// the return happens inside it.
        /// </summary>
        [HttpPost]
        public JsonResult GetVehicles(VehiclesRequest request)
        {
            VehiclesResponse response = new VehiclesResponse();

            using (LockManager.Locker.UpgradableReadLock())
            {
                response.Vehicles = VehicleRepository.GetAll(request.IncludeLastUser);
                SaveTraceMessage(ServiceIds.VEHICLE_GET_VEHICLES, TraceAction.READ, typeof(Domain.Vehicle));
                return response.JsonResultWrapped(false, true);
            }
        }

        [HttpPost]
        public JsonResult GetAvailableVehicles(AvailableVehiclesRequest request)
        {
            using (LockManager.Locker.UpgradableReadLock())
            {
                VehiclesResponse response = new VehiclesResponse();
                var vehicles = VehicleRepository.GetAll(false);

                // A null or empty period list means no filtering, so the full list is returned.
                if (request.Periods == null || request.Periods.Count == 0)
                {
                    response.Vehicles = vehicles;
                }
                else
                {
                    // Only orders that use a company vehicle, have a vehicle assigned and are
                    // neither completed nor rejected can reserve a vehicle; they are loaded once,
                    // before the loops, instead of once per period.
                    var departureTravelOrders = TravelOrdersRepository.GetTravelOrders(GetUsersLanguage())
                        .Where(to => to.TransportTypeId == TransportTypesEnum.COMPANY && to.VehicleId.HasValue && !IsCompletedOrRejected(to.TravelOrderState))
                        .ToList();

                    var reservedVehicleIds = new HashSet<int>();

                    // A vehicle is reserved if any destination of any qualifying order overlaps
                    // any requested period; the set keeps each id once even when several orders or
                    // periods hit the same vehicle.
                    foreach (var dailyPeriod in request.Periods)
                    {
                        foreach (var period in dailyPeriod.Periods)
                        {
                            foreach (var to in departureTravelOrders)
                            {
                                if (to.TravelOrderDestinations.Any(dest =>
                                    PeriodsOverlap(dest.DateBegin, dest.DateEnd, period.Start, period.End)))
                                {
                                    if (to.VehicleId.HasValue)
                                    {
                                        reservedVehicleIds.Add(to.VehicleId.Value);
                                    }
                                }
                            }
                        }
                    }

                    // Filtering keeps the repository's order and drops only vehicles whose Id is
                    // in the reserved set.
                    response.Vehicles = vehicles.Where(v => !reservedVehicleIds.Contains(v.Id)).ToList();
                }

                // The trace reuses the service id of GetVehicles.
                SaveTraceMessage(ServiceIds.VEHICLE_GET_VEHICLES, TraceAction.READ, typeof(Domain.Vehicle));
                return response.JsonResultWrapped(false, true);
            }
        }

        private bool IsCompletedOrRejected(TravelOrderStates state)
        {
            return state == TravelOrderStates.COMPLETED || state == TravelOrderStates.REJECTED;
        }

        /// <summary>
        /// Both starts must lie strictly before the other range's end. For example 08:00-12:00
        /// against 12:00-14:00 fails on 12:00 &lt; 12:00, so back-to-back bookings do not overlap,
        /// while 10:00-13:00 against 08:00-12:00 passes both tests and does.
        /// </summary>
        private bool PeriodsOverlap(DateTime start1, DateTime end1, DateTime start2, DateTime end2)
        {
            return start1 < end2 && start2 < end1;
        }

        [HttpPost]
        public JsonResult AddVehicle(VehiclesRequest request)
        {
            VehiclesResponse response = new VehiclesResponse();

            List<AdminRight> rights = new List<AdminRight>
            {
                new AdminRight(AdminRight.ObjectTypeEnum.ADD_MENU, AdminRight.ActionsEnum.ADD, Fentevo.Domain.AdminRight.MenuActions.Vehicles.ToString())
            };

            // The rights check runs before the write lock is taken, so refused calls never take
            // the write lock.
            if (!checkAdminAnyRights(rights))
            {
                response.SetMessageInsufficientRights(-4, "response", AdminRight.ActionsEnum.ADD.ToString(), Fentevo.Domain.AdminRight.MenuActions.Vehicles.ToString());
                return response.JsonResultWrapped(false, true);
            }

            using (LockManager.Locker.WriteLock())
            {
                // The repository returns the new vehicle's id, which is both sent back and logged
                // in the trace.
                response.Id = VehicleRepository.Add(request);
                SaveTraceMessage(ServiceIds.VEHICLE_ADD_VEHICLE, TraceAction.ADD, typeof(Domain.Vehicle), response.Id);
                return response.JsonResultWrapped(false, true);
            }
        }

        [HttpPost]
        public JsonResult DeleteVehicle(VehiclesRequest request)
        {
            VehiclesResponse response = new VehiclesResponse();

            List<AdminRight> rights = new List<AdminRight>
            {
                new AdminRight(AdminRight.ObjectTypeEnum.ADD_MENU, AdminRight.ActionsEnum.DELETE, Fentevo.Domain.AdminRight.MenuActions.Vehicles.ToString())
            };

            if (!checkAdminAnyRights(rights))
            {
                response.SetMessageInsufficientRights(-4, "response", AdminRight.ActionsEnum.DELETE.ToString(), Fentevo.Domain.AdminRight.MenuActions.Vehicles.ToString());
                return response.JsonResultWrapped(false, true);
            }

            using (LockManager.Locker.WriteLock())
            {
                // The trace is written only after the repository call returns, so a throwing
                // delete leaves no trace entry; the response is returned after the lock is
                // released.
                VehicleRepository.Delete(request.Id);
                SaveTraceMessage(ServiceIds.VEHICLE_DELETE_VEHICLE, TraceAction.DELETE, typeof(Domain.Vehicle), request.Id);
            }
            return response.JsonResultWrapped(false, true);
        }

        [HttpPost]
        public JsonResult UpdateVehicle(VehiclesRequest request)
        {
            VehiclesResponse response = new VehiclesResponse();

            List<AdminRight> rights = new List<AdminRight>
            {
                new AdminRight(AdminRight.ObjectTypeEnum.ADD_MENU, AdminRight.ActionsEnum.EDIT, Fentevo.Domain.AdminRight.MenuActions.Vehicles.ToString())
            };

            if (!checkAdminAnyRights(rights))
            {
                response.SetMessageInsufficientRights(-4, "response", AdminRight.ActionsEnum.EDIT.ToString(), Fentevo.Domain.AdminRight.MenuActions.Vehicles.ToString());
                return response.JsonResultWrapped(false, true);
            }

            using (LockManager.Locker.WriteLock())
            {
                // The whole request goes to the repository, and the trace identifies the vehicle
                // by request.Id.
                VehicleRepository.Update(request);
                SaveTraceMessage(ServiceIds.VEHICLE_UPDATE_VEHICLE, TraceAction.UPDATE, typeof(Domain.Vehicle), request.Id);
            }
            return response.JsonResultWrapped(false, true);
        }
    }
}
