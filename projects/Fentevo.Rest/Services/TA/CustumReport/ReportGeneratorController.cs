/*
 * Manages custom report definitions under "ta/customreport": add, update, delete, fetch one, fetch
 * all, and download a stored template file. The JSON actions start from getResponseFromLicense and
 * then check the CustumReport menu right, and they touch the repository only while the status is
 * still StatusOk. A failed license does not stop the rights check, so a caller without rights gets
 * InsufficientRights in place of the license status. Repository access runs under
 * LockManager.Locker, with write locks for changes and upgradable read locks for reads. The add
 * action locks its whole body, while the others lock only the repository step.
 * GetCustomReportTemplate answers with raw HTTP status codes and a file instead of a response
 * object.
 */
using Fentevo.Rest.Controllers;
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories.TA;
using Fentevo.Domain;
using static Fentevo.Domain.AdminRight;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Translations;
using Fentevo.Rest.Shared;
using Fentevo.Rest.Shared.Responses;
using Macross.Json.Extensions;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using MimeKit;
using Fentevo.Domain.TA;

namespace Fentevo.Rest.Services.TA.CustumReport;

/// <inheritdoc />
[ApiController]
[Route("ta/customreport")]
public class ReportGeneratorController : FentevoWebApiControllerBase
{
    #region c-tor

    /// <inheritdoc />
    public ReportGeneratorController(IHttpContextAccessor httpContextAccessor) : base(typeof(ReportGeneratorController), httpContextAccessor)
    { }

    #endregion

    /// <summary>
    /// Adding new report with report template.
    /// </summary>
    /// <param name="request">Custom report and report name.</param>
    [HttpPost]
    [Route("add")]
    public CustomReportServiceResponse AddReportGenerator(CustomReportServiceRequest request)
    {
        // Everything here runs under the write lock, including the license and rights checks and
        // the trace.
        using (LockManager.Locker.WriteLock())
        {
            // An invalid license only marks the response here; the method keeps going, and the
            // status decides later whether anything is saved.
            var response = getResponseFromLicense();

            var rights = new List<AdminRight>();
            rights.Add(new AdminRight(ObjectTypeEnum.Menu, ActionsEnum.Create, MenuActions.CustumReport.ToString()));
            if (!checkAdminAnyRights(rights))
            {
                // The rights status replaces any license status already set on the response.
                InsufficientCustomReportRights(ref response, ObjectTypeEnum.Menu, ActionsEnum.Create, MenuActions.CustumReport.ToString());
                return response;
            }

            if (response.Status == CustomReportServiceResponse.StatusOk && request.CustomReport != null)
            {
                // Id is reset to 0 so the add path never passes a client-supplied id to the save
                // method that the update action also uses; update requires Id > 0.
                request.CustomReport.Id = 0;
                CustomReportsRepository.UpdateSaveCustomReport(request.CustomReport, request.UploadedTemplateName);
                // The request's report object is returned as the single list entry, including any
                // values the repository wrote into it while saving.
                response.CustomReportList = new List<CustomReport>();
                response.CustomReportList.Add(request.CustomReport);
            }

            // The trace is written even when the license is invalid or no report was sent, and the
            // id falls back to 0 when CustomReport is null.
            SaveTraceMessage(ServiceIds.CustomReportAdd, TraceAction.GetRecord, typeof(CustomReport), request.CustomReport?.Id ?? 0);

            return response;
        }
    }

    /// <summary>
    /// Deleting report with report template.
    /// </summary>
    /// <param name="request">Custom report id.</param>
    [HttpPost]
    [Route("delete")]
    public CustomReportServiceResponse DeleteReportGenerator(CustomReportServiceRequest request)
    {
        // The license and rights checks run outside the lock; the write lock is taken only for the
        // repository step below.
        var response = getResponseFromLicense();

        var rights = new List<AdminRight>();
        rights.Add(new AdminRight(ObjectTypeEnum.Menu, ActionsEnum.Delete, MenuActions.CustumReport.ToString()));
        if (!checkAdminAnyRights(rights))
        {
            InsufficientCustomReportRights(ref response, ObjectTypeEnum.Menu, ActionsEnum.Delete, MenuActions.CustumReport.ToString());
            return response;
        }

        if (response.Status == CustomReportServiceResponse.StatusOk)
        {
            using (LockManager.Locker.WriteLock())
            {
                // A full report object takes precedence over Id. If CustomReport is null and Id is
                // 0, nothing is deleted and the response still carries StatusOk.
                if (request.CustomReport != null)
                {
                    CustomReportsRepository.Delete(request.CustomReport);
                    SaveTraceMessage(ServiceIds.CustomReportDelete, TraceAction.Deleted, typeof(CustomReport), request.CustomReport.Id);
                }
                else if (request.Id != 0)
                {
                    CustomReportsRepository.Delete(request.Id);
                    SaveTraceMessage(ServiceIds.CustomReportDelete, TraceAction.Deleted, typeof(CustomReport), request.Id);
                }
            }
        }

        return response;
    }

    /// <summary>
    /// Updating report with report template.
    /// </summary>
    /// <param name="request">Custom report and report name.</param>
    [HttpPost]
    [Route("update")]
    public CustomReportServiceResponse UpdateReportGenerator(CustomReportServiceRequest request)
    {
        var response = getResponseFromLicense();

        var rights = new List<AdminRight>();
        rights.Add(new AdminRight(ObjectTypeEnum.Menu, ActionsEnum.Update, MenuActions.CustumReport.ToString()));
        if (!checkAdminAnyRights(rights))
        {
            InsufficientCustomReportRights(ref response, ObjectTypeEnum.Menu, ActionsEnum.Update, MenuActions.CustumReport.ToString());
            return response;
        }

        // A missing report or an Id of 0 or less skips the save silently, and the response returns
        // with its status unchanged and no list.
        if (response.Status == CustomReportServiceResponse.StatusOk 
          && request.CustomReport != null
          && request.CustomReport.Id > 0)
        {
            using (LockManager.Locker.WriteLock())
            {
                CustomReportsRepository.UpdateSaveCustomReport(request.CustomReport, request.UploadedTemplateName);
                response.CustomReportList = new List<CustomReport>();
                response.CustomReportList.Add(request.CustomReport);

                SaveTraceMessage(ServiceIds.CustomReportSave, TraceAction.Updated, typeof(CustomReport), request.CustomReport.Id);
            }
        }

        return response;
    }

    /// <summary>
    /// Retriving predefined report for load.
    /// </summary>
    /// <param name="request">Report id.</param>
    [HttpPost]
    [Route("get")]
    public CustomReportServiceResponse GetCustomReport(CustomReportServiceRequest request)
    {
        var response = getResponseFromLicense();

        var rights = new List<AdminRight>();
        rights.Add(new AdminRight(ObjectTypeEnum.Menu, ActionsEnum.Read, MenuActions.CustumReport.ToString()));
        if (!checkAdminAnyRights(rights))
        {
            InsufficientCustomReportRights(ref response, ObjectTypeEnum.Menu, ActionsEnum.Read, MenuActions.CustumReport.ToString());
            return response;
        }

        if (response.Status == CustomReportServiceResponse.StatusOk)
        {
            using (LockManager.Locker.UpgradableReadLock())
            {
                // An unknown id leaves CustomReportList unset and writes no trace, while the
                // status stays StatusOk.
                var customReport = CustomReportsRepository.Get(request.Id);

                if (customReport != null)
                {
                    response.CustomReportList = new List<CustomReport>();
                    response.CustomReportList.Add(customReport);

                    SaveTraceMessage(ServiceIds.CustomReportGet, TraceAction.GetRecord, typeof(CustomReport), customReport.Id);
                }
            }
        }
        return response;
    }

    /// <summary>
    /// Retriving all predefined reports.
    /// </summary>
    /// <param name="request">Request.</param>
    [HttpPost]
    [Route("getall")]
    public CustomReportServiceResponse GetAllCustomReport(CustomReportServiceRequest request)
    {
        var response = getResponseFromLicense();

        // The menu right is checked only for admin sessions; other session types receive the list
        // subject only to the license check.
        if(sessionData.SessionType == SessionTypes.Admin)
        {
            var rights = new List<AdminRight>();
            rights.Add(new AdminRight(ObjectTypeEnum.Menu, ActionsEnum.Read, MenuActions.CustumReport.ToString()));
            if (!checkAdminAnyRights(rights))
            {
                InsufficientCustomReportRights(ref response, ObjectTypeEnum.Menu, ActionsEnum.Read, MenuActions.CustumReport.ToString());
                return response;
            }
        }

        if (response.Status == CustomReportServiceResponse.StatusOk)
        {
            using (LockManager.Locker.UpgradableReadLock())
            {
                response.CustomReportList = CustomReportsRepository.GetAll();
                SaveTraceMessage(ServiceIds.CustomReportGetAll, TraceAction.GetRecord, typeof(CustomReport));
            }
        }
        return response;
    }

    /// <summary>
    /// Retriving predefined report template for inline reporting.
    /// </summary>
    /// <param name="request">Report id.</param>
    /// <returns>404 if report missing with details.</returns>
    [HttpPost]
    [Route("gettemplate")]
    public async Task<IActionResult> GetCustomReportTemplate(CustomReportServiceRequest request)
    {
        // The license check is repeated inline because this action returns an IActionResult; the
        // refusal message is translated into the session's language.
        if (!CodeksConfigManager.haveLicense(5, 0)
          && !CodeksConfigManager.haveLicense(6, 0))
        {
            var session = this.sessionData;
            var message = TranslationManager.Translate("csm_you_do_not_have_license_for_this_product", session.Language);
            return StatusCode(StatusCodes.Status403Forbidden, message);
        }

        // Non-admin sessions are refused with 403 before the menu right is checked.
        if (sessionData.SessionType != SessionTypes.Admin)
        {
            string message = "User does not have the right to read CustomReportTemplate";
            return StatusCode(StatusCodes.Status403Forbidden, message);
        }

        var rights = new List<AdminRight>();
        rights.Add(new AdminRight(ObjectTypeEnum.Menu, ActionsEnum.Read, MenuActions.CustumReport.ToString()));
        if (!checkAdminAnyRights(rights))
        {
            string message = "User does not have required right " + ActionsEnum.Read.ToString()
              + " on object " + ObjectTypeEnum.Menu.ToString()
              + " [" + MenuActions.CustumReport.ToString() + "]";
            return StatusCode(StatusCodes.Status403Forbidden, message);
        }

        var report = CustomReportsRepository.Get(request.Id);
        // A missing report gives 404 with a plain message.
        if (report == null)
        {
            string message = "Template missing";
            return StatusCode(StatusCodes.Status404NotFound, message);
        }

        // The content type comes from the template name through MimeKit's MimeTypes.GetMimeType,
        // and the same name is used as the download file name.
        return File(report.TemplateFile, MimeTypes.GetMimeType(report.TemplateName), report.TemplateName);
    }

    /// <summary>
    /// Base response for license info.
    /// </summary>
    private CustomReportServiceResponse getResponseFromLicense()
    {
        // A freshly built response keeps its default status, so callers treat it as passing unless
        // the license check below changes it.
        CustomReportServiceResponse response = new();

        // Holding either license is enough; the response is marked invalid only when both checks
        // fail.
        if(!CodeksConfigManager.haveLicense(5, 0)
          && !CodeksConfigManager.haveLicense(6, 0))
        {
            response.Status = CustomReportServiceResponse.StatusInvalidLicens;
            response.Message = "Invalid license";
        }

        return response;
    }
    /// <summary>
    /// Adding detailed messages for not sufficient rights.
    /// </summary>
    /// <param name="r">Response reference.</param>
    /// <param name="type">Admin right type of object for detailed message.</param>
    /// <param name="action">Admin right type of action for detailed message.</param>
    /// <param name="id">Admin right type of menu/id for detailed message.</param>
    private void InsufficientCustomReportRights(ref CustomReportServiceResponse r, Fentevo.Domain.AdminRight.ObjectTypeEnum type, ActionsEnum action, string id)
    {
        // The response is changed through the ref parameter, overwriting Status, Message and
        // Translated on the caller's object.
        r.Status = CustomReportServiceResponse.InsufficientRights;
        string msg = "User does not have required right " + action.ToString() + " on object " + type.ToString() + " [" + id + "]";
        r.Message = msg;
        r.Translated = true;
    }    
}
