/*
 * Exposes a POST endpoint that returns the repository's company list as JSON. The caller must
 * first pass a read-rights check against the travel-order menu. The fetch and its trace record
 * then run inside the lock manager's upgradable read lock.
 */
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.Domain;
using static Fentevo.Domain.AdminRight;
using Fentevo.Rest.Extensions;
using Fentevo.Rest.Shared.Responses;
using Fentevo.Rest.Shared.TravelOrders;
using Fentevo.FentevoLib.Definitions;
using Fentevo.Rest.Controllers;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;

namespace Fentevo.Rest.Services.Regions
{
    [ApiController]
    [Route("json/[action]")]
    public class CompanyController : FentevoWebApiControllerBase
    {
        public CompanyController(IHttpContextAccessor httpContextAccessor)
            : base(typeof(CompanyController), httpContextAccessor)
        { }

        [HttpPost]
        public JsonResult GetAllCompanies()
        {
            CompaniesResponse response = new CompaniesResponse();
            // A failed check returns the response as it stands, without taking the lock or reading
            // the repository.
            if (!CheckRights(response, AdminRight.ActionsEnum.Read))
                return response.JsonResultWrapped();
            using (LockManager.Locker.UpgradableReadLock())
            {
                // The trace is saved before the fetch, so an entry is recorded even if the read
                // then throws.
                SaveTraceMessage(ServiceIds.GetCompanys, TraceAction.GetAll, typeof(Company));
                return GetAll(response);
            }
        }

        /// <summary>
        /// This is called only from GetAllCompanies, which already holds the lock.
        /// </summary>
        private JsonResult GetAll(CompaniesResponse response)
        {
            response.Companies = CompanysRepository.GetAll();
            return response.JsonResultWrapped();
        }

        private bool CheckRights(ServiceResponseBase response, AdminRight.ActionsEnum action, int? objectId = null)
        {
            // With no object id, the id string passed on is the name of
            // MenuActions.DailyAllowancesSlo. Both menu arguments are TaStart and the object type
            // is TA.
            string idStr = objectId?.ToString() ?? AdminRight.MenuActions.DailyAllowancesSlo.ToString();
            return CheckRights<Company>(response, (int)AdminRight.MenuEnum.TaStart, (int)AdminRight.MenuEnum.TaStart, AdminRight.ObjectTypeEnum.TA, action, idStr);
        }
    }
}
