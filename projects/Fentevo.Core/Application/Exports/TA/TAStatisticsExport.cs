/*
 * Writes statistic definitions, their groups and their icons to one XML file. With exportAll it
 * also adds intervals, timetables, timetable intervals, daily-sum settings and custom reports, all
 * gathered in one FentevoImportWrapper and serialized at once. Icons are read from the statistics
 * icons directory and embedded as base64 text. Generate returns only the file name, which ends in
 * the current UTC time in milliseconds.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Xml.Serialization;
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.Application.Repositories.TA;
using Fentevo.Application.TA;
using Fentevo.Domain;
using Fentevo.Domain.TA;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Utils;

namespace Fentevo.Application.Exports.TA;

using System.IO;

public class TAStatisticsExport
{
    private IMessageLog log;

    public TAStatisticsExport()
    {
        log = MessageLogFactory.GetMessageLogger();
    }

    /// <summary>
    /// callerSessionData may be null; its report creator is then passed on as null.
    /// </summary>
    public string Generate(Session callerSessionData, bool exportAll)
    {
        // Setup file path
        var fileName = $"TAStatisticsExport_{DateTimeUtils.GetUTCTimeInMiliseconds()}.xml";
        var wrapper = new FentevoImportWrapper();
        // exportAll only adds data and changes the file name; statistics and groups are exported
        // in both cases.
        if (exportAll)
        {
            wrapper.IntervalsWrapper.listIntervals = TimetablesRepository.GetAllIntervals();
            wrapper.TimetablesWrapper.listTimetables = TimetablesRepository.All();
            wrapper.TimetableIntervalsWrapper.listTimetableIntervals = Fentevo.DomainMapper.FentevoObjectCollection<TimetableInterval>.GetAll();
            wrapper.TADailySumSettingsWrapper.listTADailySumSettings = TADailySumRepository.GetSettings();
            wrapper.TimetableTADailySumSettingsWrapper.listTimetableTADailySumSettings =
                TADailySumRepository.GetTimetableSettings();
            wrapper.CustomReportWrapper.listCustomReports = CustomReportsRepository.GetAll();

            // This name ends in the current UTC time in milliseconds, like the name above.
            fileName = $"TATimetablesIntervalsStatisticsExport_{DateTimeUtils.GetUTCTimeInMiliseconds()}.xml";
        }

        var fullFilePath =
            JDirectory.GetFullPath(callerSessionData?.ReportCreator, CodeksConfigManager.GeneratedExportsDirectory,
                fileName);

        wrapper.statiGroupsWrapper.listStatGroups = StatisticsRepository.GetStatisticsGroups();
        wrapper.statisticsWrapper.listStatistics = StatisticsRepository.GetAll();

        // Each distinct icon name is read once, even when many statistics share it; icons that
        // cannot be read are left out.
        foreach (var icon in wrapper.statisticsWrapper.listStatistics.Select(st => st.IconName).Distinct())
        {
            var iconPath = JDirectory.SafePathCombine(CodeksConfigManager.StatisticsIconsDirectory, icon);
            var encodedImage = GetAndEncodeImage(iconPath);
            if (encodedImage == null)
                continue;

            var iconObject = new IconWrapper { iconName = icon, iconFile = encodedImage };
            wrapper.iconsWrapper.listIcons.Add(iconObject);
        }

        #region Export

        var xsIntervalExportWrapper =
            new XmlSerializer(typeof(FentevoImportWrapper), "");

        // FileMode.Create replaces a file of the same name.
        var fileStream = new FileStream(fullFilePath, FileMode.Create);
        var charset = SettingsRepository.TAExportsCharSet;
        var ns = new XmlSerializerNamespaces();
        // Serialized elements use the ns1 prefix for the export namespace.
        ns.Add("ns1", @"http://api.example/statisticsexport");
        var strXML = new XmlTextWriter(fileStream, charset);
        xsIntervalExportWrapper.Serialize(fileStream, wrapper, ns);

        fileStream.Close();

        #endregion
        return fileName;
    }

    /// <summary>
    /// Returns the file's bytes as base64 text, or null after a warning when reading fails for any
    /// reason.
    /// </summary>
    public string GetAndEncodeImage(string filePath)
    {
        string base64String;
        try
        {
            var imageBytes = File.ReadAllBytes(filePath);
            base64String = Convert.ToBase64String(imageBytes);
        }
        catch (Exception e)
        {
            log.LogMessage(Message.WARNING, "Missing icon: " + filePath, e);
            base64String = null;
        }
        return base64String;
    }
}
