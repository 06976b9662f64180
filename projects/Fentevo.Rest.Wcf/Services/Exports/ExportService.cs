/*
 * Produces one data export per request and turns the result into a response. Under an upgradable
 * read lock, it picks a language from the inherited sessionData: the admin's language first, then
 * the user's, otherwise "en". It then opens a database connection and passes the request fields to
 * DataExport.Generate. A non-empty file name yields a download URL and a READ trace record for the
 * source type that Generate reports. A null or empty name marks the response as failed instead.
 * The same sessionData is handed to DataExport, so generation runs in the caller's session
 * context.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using Fentevo.FentevoLib.Logger;

using System.Xml.Serialization;
using System.Xml;
using Fentevo.Application.Managers;
using Fentevo.Domain;
using Fentevo.FentevoLib;
using Fentevo.FentevoLib.Definitions;
using Fentevo.DAL;
using Fentevo.Rest.Services;
using Fentevo.Rest.Shared.Responses;
using Fentevo.Rest.Shared.Requests;
using Fentevo.Rest.Services.Users;

using Fentevo.DomainMapper;
using Fentevo.Application.Repositories;

using Fentevo.Application.Exports;

namespace Fentevo.Rest.Services.Exports
{
     /// <summary>
     /// Service for handling user exports
     /// </summary>
     public class ExportService : ServiceBase, IExportService
     {
          /// <summary>
          /// Log object for purpouse of debugging
          /// </summary>
          private IMessageLog log;

          public ExportService()
          {
               // Logger bound to this type; GenerateExport uses it to record each requested export
               // type.
               log = GetLogger(typeof(ExportService));
          }

          /// <summary>
          /// Generate report based on the passed parameters
          /// </summary>
          /// <param name="request"></param>
          /// <returns></returns>
          public ExportServiceResponse GenerateExport(ExportServiceRequest request)
          {
               // The lock is released when the block ends, including when Generate throws.
               using (LockManager.Locker.UpgradableReadLock())
               {
                    string language = "en";

                    // Admin language takes precedence. A session with both Admin and User set uses
                    // the admin's language, and with no session the default "en" stays.
                    if (sessionData != null && sessionData.Admin != null)
                         language = sessionData.Admin.Language;
                    else if (sessionData != null && sessionData.User != null)
                         language = sessionData.User.Language;

                    ExportServiceResponse r = new ExportServiceResponse();

                    DataExport dataExport = new DataExport(sessionData);

                    // The connection stays open for both Generate and the trace save, and is
                    // disposed when the block ends.
                    using (DBManager.dbHelper.GetConnection())
                    {
                         // Logged before generation, so a request that later fails still leaves an
                         // entry with its export type.
                         log.LogMessage(Message.PROCESS_GENERAL, "GenerateExport " + request.ExportType.ToString(), "", "");
                         string filename = null;

                         Type sourceObject;

                         // DataExport.Generate writes the export of each type it has a generator for
                         // (statistics, users, ZENDENIA, BELVABEX, SAP, BAAN); any other type gives an
                         // empty file name, which the response reports as a failed generation
                         filename = dataExport.Generate(
                              request.ExportType,
                              request.ExportFormat,
                              request.UserIds,
                              request.FromDate,
                              request.ToDate,
                              request.PredictWorktime,
                              language,
                              request.UserExportType,
                              out sourceObject);

                         // Filename is copied even when it is empty, so a failed response carries
                         // the same value that triggered the failure.
                         r.Filename = filename;

                         if (!String.IsNullOrEmpty(filename))
                         {
                              // The URL is plain concatenation, so the folder setting must already
                              // end with its separator; folder "exports/" and file "a.xlsx" give
                              // "exports/a.xlsx".
                              r.url = CodeksConfigManager.GeneratedExportsFolder + r.Filename;
                              // The trace passes 0 as the object id and puts the file name in the
                              // text, with sourceObject as the traced type.
                              SaveTraceMessage(
                                   ServiceIds.EXPORT,
                                   TraceAction.READ,
                                   sourceObject,
                                   0,
                                   "Generated export: " + filename);
                         }
                         else
                         {
                              // Message holds a key rather than readable text, which is why
                              // Translated is set to false.
                              r.Status = ExportServiceResponse.StatusGenerateFailed;
                              r.Message = "ta_generate_export_failed";
                              r.Translated = false;
                         }
                    }

                    return r;
               }
          }
     }
}
