/*
 * Exposes a POST endpoint that builds a data export for the caller's session and returns its
 * filename and download path. The whole request runs under an upgradable read lock. It picks a
 * language from the session, passes the request parameters to DataExport.Generate, and turns an
 * empty filename into a failure response.
 */
using System;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Fentevo.Rest.Controllers;
using Fentevo.Application.Managers;
using Fentevo.Application.Exports;
using Fentevo.Domain;
using Fentevo.FentevoLib.Definitions;
using Fentevo.DomainMapper;

namespace Fentevo.Rest.Services.Exports
{
    [ApiController]
    [Route("ta/export")]
    public class ExportController : FentevoWebApiControllerBase
    {
        public ExportController(IHttpContextAccessor httpContextAccessor) : base(typeof(ExportController), httpContextAccessor) {}

        [HttpPost]
        [Route("generate")]
        public ExportServiceResponse GenerateExport(ExportServiceRequest request)
        {
            using (LockManager.Locker.UpgradableReadLock())
            {
                // Language falls back to "en" when there is no session or neither an admin nor a
                // user is attached. An admin's language takes precedence over a user's.
                string language = "en";
                if (sessionData != null && sessionData.Admin != null)
                    language = sessionData.Admin.Language;
                else if (sessionData != null && sessionData.User != null)
                    language = sessionData.User.Language;

                ExportServiceResponse res = new ExportServiceResponse();

                DataExport exp = new DataExport(sessionData);

                log.LogMessage(Fentevo.FentevoLib.Logger.Message.MessageTypeInfo, "GenerateExport " + request.ExportType.ToString());

                Type tp = null;
                // Generate reports the exported type through tp, which is used only in the trace
                // record on success.
                string exportFilename = exp.Generate(request.ExportType, request.ExportFormat, request.UserIds, request.FromDate, request.ToDate, request.PredictWorktime, language, request.UserExportType, out tp);

                res.Filename = exportFilename;

                if (!String.IsNullOrEmpty(exportFilename))
                {
                    // The url is plain concatenation of the configured exports folder, the session
                    // directory name and the filename, so any separators must already be in those
                    // parts.
                    res.url = CodeksConfigManager.GeneratedExportsFolder + sessionData.DirectoryName + res.Filename;
                    SaveTraceMessage(ServiceIds.GenerateExport, TraceAction.Read, tp, 0, "Generated export: " + exportFilename);
                }
                else
                {
                    // Status -1 with Translated false returns the message as a key, whereas the
                    // rights failure in the function-group controller sets Translated true.
                    res.Status = -1;
                    res.Message = "ta_generate_export_failed";
                    res.Translated = false;
                }

                return res;
            }
        }
    }
}
