/*
 * Serves one POST endpoint that returns time and attendance change records for a list of user ids
 * within a date range. A request passes three checks in order: a licence check, session
 * validation, and then a rights check for each user. The first check that fails writes its status
 * and message into the shared response field, and the endpoint returns that field at once. Only
 * after all three checks pass does it query the trace repository and record a trace entry for the
 * read.
 */
using Fentevo.Rest.Controllers;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Fentevo.Application.Repositories.TA;
using Fentevo.Domain;
using Fentevo.FentevoLib.Definitions;
using Fentevo.Application.Managers;
using Fentevo.Rest.Shared.Responses;
using Fentevo.Application.Repositories;

namespace Fentevo.Rest.Services.TA.TaTrace;

[ApiController]
public class TaTraceController : FentevoWebApiControllerBase
{
    #region Members
    /// <summary>
    /// One response object is shared by the endpoint and both check helpers. Each helper writes its
    /// failure details here, so the endpoint can return it directly.
    /// </summary>
    TATraceResponse response = new TATraceResponse();
    #endregion

    #region Constructors

    public TaTraceController(IHttpContextAccessor httpContextAccessor)
        : base(typeof(TaTraceController), httpContextAccessor) { }

    #endregion

    #region Methods

    [HttpPost]
    [Route("ta/TaTrace/GetUserChanges")]
    public TATraceResponse GetUserChanges(TATraceRequest request)
    {
        if (!checkLicenseAndSession()) return response;
        // An empty UserIds list passes this check, because the loop has nothing to test.
        if (!checkRights(AdminRight.ActionsEnum.GetForEdit, request.DateFrom, request.UserIds)) return response;

        string traceDetails = "Get time & attendance editing history";
        // Any non-empty list gets the suffix, including a list with a single id.
        if (request.UserIds.Count > 0)
            traceDetails += " for multiple users";

        response.ChangeInfo = TaTraceRerpository.GetByUsers(request.UserIds, request.DateFrom, request.DateTo);
        SaveTraceMessage(ServiceIds.TATraceUser, TraceAction.Get, typeof(Domain.TaTrace), 0, traceDetails, ServiceTraceTypes.USER_LOCATION, request.DateFrom, request.DateTo);

        return response;
    }

    #endregion

    #region Private Methods

    private bool checkLicenseAndSession()
    {
        // Fails only when neither of the two licence checks passes. In that case the response is
        // marked invalid with -3 before session validation runs.
        if(!CodeksConfigManager.haveLicense(5) && !CodeksConfigManager.haveLicense(6))
        {
            response.SetMessageInvalidLicense(-3);
            return false;
        }

        if (!ValidateSession(response)) return false;

        return true;
    }

    private bool checkRights(AdminRight.ActionsEnum action, DateTime requestDate, List<int> userIds)
    {
        // Stops at the first failing id and returns false. An unknown id gives status -2, and a
        // missing right gives status -3.
        foreach (int id in userIds)
        {
            Domain.User u = UsersRepository.GetUser(id);
            if(u == null)
            {
                response.Status = -2;
                response.Message = "Unknown user. Id=" + id.ToString();
                return false;
            }

            if (!sessionData.HasTimeAttendanceRight(u, action, false, false))
            {
                response.Status = -3;
                // The message is assembled from four parts in order: a translation key, the
                // session user's name, a second key, and the target user's name. The name parts
                // are flagged true and the key parts false.
                response.AddMessagePart(new MessageToTranslate("mm_user", false, 0));
                response.AddMessagePart(new MessageToTranslate(sessionData.LastAndFirstName, true, 0));
                response.AddMessagePart(new MessageToTranslate("csm_do_not_have_right_to_edit_events", false, 0));
                response.AddMessagePart(new MessageToTranslate(u.LastAndFirstName, true, 0));
                return false;
            }
        }

        return true;
    }

    #endregion
}
