/*
 * Exposes POST endpoints under "json/[action]" to list, add, update and delete daily allowances,
 * each returning a JsonResult built by JsonResultWrapped. Every action first runs CheckRights; on
 * failure the response is wrapped with true and returned without touching the repository.
 * Repository calls run under LockManager.Locker, with an upgradable read lock for listing and
 * write locks for changes. The listing also fills in each allowance's country name and code from
 * CountriesRepository.
 */
using Fentevo.Rest.Controllers;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Fentevo.Rest.Extensions;
using Fentevo.Rest.Shared.TravelOrders;
using Fentevo.Application.Repositories;
using Fentevo.Domain;
using Fentevo.FentevoLib.Definitions;
using Fentevo.Application.Managers;
using Fentevo.Rest.Shared.Responses;
using static Fentevo.Domain.AdminRight;

namespace Fentevo.Rest.Services.TA.DailyAllowances;

[ApiController]
[Route("json/[action]")]
public class DailyAllowanceController : FentevoWebApiControllerBase
{
    public DailyAllowanceController(IHttpContextAccessor httpContextAccessor) : base(typeof(DailyAllowanceController), httpContextAccessor)
    { }

    [HttpPost]
    public JsonResult GetDailyAllowances()
    {
        var response = new DailyAllowancesResponse();

        // A failed rights check returns before any lock is taken.
        if (!CheckRights(response, ActionsEnum.Read))
            return response.JsonResultWrapped(true);

        using (LockManager.Locker.UpgradableReadLock())
        {
            var dailyAllowances = DailyAllowancesRepository.GetAll();

            foreach (var da in dailyAllowances)
            {
                // A CountryId of 0 means no country, so the name and code stay as loaded.
                // Otherwise the country is looked up twice, and an unknown id leaves both values
                // null through the ?. operator.
                if (da.CountryId != 0)
                {
                    da.CountryName = CountriesRepository.Get(da.CountryId)?.Name;
                    da.CountryCode = CountriesRepository.Get(da.CountryId)?.Code;
                }
            }

            response.DailyAllowances = dailyAllowances;

            SaveTraceMessage(ServiceIds.DailyAllowanceGetAll, TraceAction.GetRecord, typeof(DailyAllowance));
        }

        return response.JsonResultWrapped();
    }

    [HttpPost]
    public JsonResult AddDailyAllowance(DailyAllowancesRequest request)
    {
        var response = new DailyAllowancesResponse();

        if (!CheckRights(response, ActionsEnum.Create))
            return response.JsonResultWrapped(true);

        using (LockManager.Locker.WriteLock())
        {
            // The id returned by Add is sent back to the client and also used in the trace.
            response.Id = DailyAllowancesRepository.Add(request);
            SaveTraceMessage(ServiceIds.DailyAllowanceSave, TraceAction.Inserted, typeof(DailyAllowance), response.Id);
        }

        return response.JsonResultWrapped();
    }

    [HttpPost]
    public JsonResult DeleteDailyAllowance(DailyAllowancesRequest request)
    {
        var response = new DailyAllowancesResponse();

        // The request id is passed so the right is checked against that specific allowance rather
        // than the list menu.
        if (!CheckRights(response, ActionsEnum.Delete, request.Id))
            return response.JsonResultWrapped(true);

        using (LockManager.Locker.WriteLock())
        {
            // Neither delete nor update sends any data back; the client gets only the default
            // wrapped response.
            DailyAllowancesRepository.Delete(request.Id);

            SaveTraceMessage(ServiceIds.DailyAllowanceDelete, TraceAction.Deleted, typeof(DailyAllowance), request.Id);
        }

        return response.JsonResultWrapped();
    }

    [HttpPost]
    public JsonResult UpdateDailyAllowance(DailyAllowancesRequest request)
    {
        var response = new DailyAllowancesResponse();

        if (!CheckRights(response, ActionsEnum.Update, request.Id))
            return response.JsonResultWrapped(true);

        using (LockManager.Locker.WriteLock())
        {
            DailyAllowancesRepository.Update(request);
            SaveTraceMessage(ServiceIds.DailyAllowanceUpdate, TraceAction.Updated, typeof(DailyAllowance), request.Id);
        }

        return response.JsonResultWrapped();
    }

    private bool CheckRights(ServiceResponseBase response, ActionsEnum action, int? objectId = null)
    {
        // The right's id is the object id as text when one is given, for example 12 becomes "12";
        // otherwise it is the ListOfDailyAllowance menu name. Read and Create use the menu name,
        // and Update and Delete use the request id.
        string id = (objectId?.ToString()) ?? MenuActions.ListOfDailyAllowance.ToString();
        return CheckRights<DailyAllowance>(response, 8, 8, ObjectTypeEnum.DailyAllowance, action, id);
    }
}
