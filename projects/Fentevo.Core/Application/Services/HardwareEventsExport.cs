using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using Fentevo.Application.Exports;
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.DAL;
using Fentevo.Domain;
using Fentevo.DomainMaps;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Utils;

namespace Fentevo.Application.Services
{
    /// <summary>
    /// The automatic report that exports hardware events: each run writes the events since the
    /// report's last run (HardwareEventsWrapper XML) into the generated exports folder and only
    /// then stamps the report as generated, so events are neither lost nor exported twice.
    /// </summary>
    public static class HardwareEventsExport
    {
        private static readonly IMessageLog log = MessageLogFactory.GetMessageLogger(typeof(HardwareEventsExport), "");

        /// <summary>
        /// Exports the events after autoReport.LastGenerated up to now; returns the file's path.
        /// </summary>
        public static string Execute(DateTime now, AutomaticReport autoReport)
        {
            string sqlWhere = $"WHERE EventTime > {DBManager.DbParamChar}fromTime AND EventTime <= {DBManager.DbParamChar}toTime ORDER BY EventTime, Id";
            var dbParams = new List<DbMapParameter>
            {
                DBManager.MakeDbMapParameter("fromTime", DBManager.DbDateType, autoReport.LastGenerated),
                DBManager.MakeDbMapParameter("toTime", DBManager.DbDateType, now),
            };
            var wrapper = new HardwareEventsWrapper { listHardwareEvents = HardwareEventMap.SelectAllWhere(sqlWhere, dbParams) };

            Directory.CreateDirectory(CodeksConfigManager.GeneratedExportsDirectory);
            string path = JDirectory.SafePathCombine(CodeksConfigManager.GeneratedExportsDirectory, $"HardwareEvents_{autoReport.Id}_{now:yyyyMMdd_HHmmss}.xml");
            using (var writer = new StreamWriter(path))
            {
                new XmlSerializer(typeof(HardwareEventsWrapper)).Serialize(writer, wrapper);
            }
            log.LogMessage(Message.Info, $"Automatic report {autoReport.Id}: {wrapper.listHardwareEvents.Count} events exported to {path}", "", "Execute");

            autoReport.LastGenerated = now;
            AutomaticReportRepository.Save(autoReport);
            return path;
        }
    }
}
