/*
 * Dispatches one export request to an exporter class chosen by the export type. It passes along
 * the session captured at construction and whichever of the format, user list, date range,
 * worktime-prediction flag, language and user export type that exporter accepts. The exporter's
 * returned string is handed back unchanged, and the out parameter reports which exporter class
 * produced it. Any exception from an exporter is logged and written to the console, and an empty
 * string is returned instead of throwing.
 */
using System;
using System.Collections.Generic;
using Fentevo.Application.Managers;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Logger;

namespace Fentevo.Application.Exports
{
    public class DataExport
    {
        /// <summary>
        /// Session of the caller, fixed at construction and passed as the first argument to every
        /// exporter's Generate.
        /// </summary>
        private Session callerSessionData;
        /// <summary>
        /// Logger for failures; the local string named log inside Generate shadows it, so the catch
        /// block reaches it through this.log.
        /// </summary>
        private IMessageLog log = MessageLogFactory.GetMessageLogger();

        /// <summary>
        /// The session is stored as given and reused for every Generate call on this instance.
        /// </summary>
        public DataExport(Session callerSession)
        {
            callerSessionData = callerSession;
        }

        /// <summary>
        /// Returns the exporter's string, or an empty string when the type matches no case or an
        /// exporter throws; in both of those cases exportType stays null, because it is assigned
        /// only after the exporter's Generate returns.
        /// </summary>
        public string Generate(ExportType type, ExportFormat format, List<int> UserIds, DateTime FromDate, DateTime ToDate, bool predictWorktime, string userLang, UserExportType userExportType, out Type exportType)
        {
            string log = string.Empty;
            exportType = null;

            try
            {
                // Each case builds a fresh exporter, so no exporter state carries over between
                // calls; arguments an exporter does not take, such as userLang outside TA_USERS,
                // are simply not passed on.
                switch (type)
                {
                    case (ExportType.STATS):
                        Fentevo.Application.Exports.TA.StatisticsExport statsExporter = new TA.StatisticsExport();
                        log = statsExporter.Generate(callerSessionData, format, UserIds, FromDate, ToDate, predictWorktime);
                        exportType = typeof(Fentevo.Application.Exports.TA.StatisticsExport);
                        break;

                    case (ExportType.TA_USERS):
                        Fentevo.Application.Exports.TA.TAUsersExport taExporter = new TA.TAUsersExport();
                        log = taExporter.Generate(callerSessionData, format, UserIds, FromDate, ToDate, predictWorktime, userLang, userExportType);
                        exportType = typeof(Fentevo.Application.Exports.TA.TAUsersExport);
                        break;

                    case (ExportType.ZENDENIA_ABSENCE):
                        Fentevo.Application.Exports.TA.ZendeniaExportAbsence attendanceExporter = new TA.ZendeniaExportAbsence();
                        log = attendanceExporter.Generate(callerSessionData, UserIds, FromDate, ToDate, predictWorktime);
                        exportType = typeof(Fentevo.Application.Exports.TA.ZendeniaExportAbsence);
                        break;

                    case (ExportType.ZENDENIA_OT):
                        Fentevo.Application.Exports.TA.ZendeniaExportOvertime overtimeExporter = new TA.ZendeniaExportOvertime();
                        log = overtimeExporter.Generate(callerSessionData, UserIds, FromDate, ToDate);
                        exportType = typeof(Fentevo.Application.Exports.TA.ZendeniaExportOvertime);
                        break;

                    case (ExportType.BELVABEX):
                        Fentevo.Application.Exports.TA.BelvabexExport belvabexExporter = new TA.BelvabexExport();
                        log = belvabexExporter.Generate(callerSessionData, UserIds, FromDate, ToDate, predictWorktime);
                        exportType = typeof(Fentevo.Application.Exports.TA.BelvabexExport);
                        break;

                    // TA_STATISTICS and TA_STATISTICS_EACH_USER share one exporter class and
                    // differ only in the boolean passed, false here and true below; neither
                    // receives the user list, format or dates.
                    case (ExportType.TA_STATISTICS):
                        Fentevo.Application.Exports.TA.TAStatisticsExport TAexporter = new TA.TAStatisticsExport();
                        log = TAexporter.Generate(callerSessionData, false);
                        exportType = typeof(Fentevo.Application.Exports.TA.TAStatisticsExport);
                        break;

                    case ExportType.TA_STATISTICS_EACH_USER:
                        Fentevo.Application.Exports.TA.TAStatisticsExport ExportTAEachUser = new TA.TAStatisticsExport();
                        log = ExportTAEachUser.Generate(callerSessionData, true);
                        exportType = typeof(Fentevo.Application.Exports.TA.TAStatisticsExport);
                        break;
                    case ExportType.SAP:
                        Fentevo.Application.Exports.TA.SAPExport sapExporter = new TA.SAPExport();
                        log = sapExporter.Generate(callerSessionData, format, UserIds, FromDate, ToDate);
                        exportType = typeof(Fentevo.Application.Exports.TA.SAPExport);
                        break;
                    case (ExportType.BAAN):
                        Fentevo.Application.Exports.TA.BAANExport baanExporter = new TA.BAANExport();
                        log = baanExporter.Generate(callerSessionData, format, UserIds, FromDate, ToDate);
                        exportType = typeof(Fentevo.Application.Exports.TA.BAANExport);
                        break;
                }
                return log;
            }
            catch (Exception exc)
            {
                // Logged under the export error message with the method name; the exception does
                // not propagate to the caller.
                this.log.LogMessage(Message.EXPORT_ERROR, "Generate", exc);
                Console.WriteLine(exc.ToString());
                return string.Empty;
            }
        }
    }
}
