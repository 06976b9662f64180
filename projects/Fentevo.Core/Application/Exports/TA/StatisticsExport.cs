/*
 * Exports each user's summed statistics for a period. Generate builds one UserStatWrapper per
 * exported statistic sum and collects them in a UserStatsListWrapper. The XmlRoot and XmlElement
 * attributes on these two classes fix the element names that both the stylesheet and the xml
 * output see. The file is named after the current UTC time in milliseconds and written under the
 * caller's report creator's export directory, and Generate returns only the name.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Fentevo.Application.Managers;
using Fentevo.Application.TA;
using Fentevo.Application.Repositories;
using Fentevo.Domain;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Utils;
using System.Xml.Serialization;
using System.Xml;
using System.IO;
using System.Xml.Xsl;
using System.Xml.XPath;
using System.Xml.Schema;
using Fentevo.Application.TA.DataTypes;
using Fentevo.DomainMapper;
using Fentevo.Domain.TA;
using Fentevo.FentevoLib.Logger;

namespace Fentevo.Application.Exports.TA
{
    /// <summary>
    /// Collects the sums of exported statistics per user and period, serializes them to XML in
    /// memory, and turns them into the file through StatisticsExportCSV.xsl beside the assembly;
    /// the xml format writes that XML as it is.
    /// </summary>
    public class StatisticsExport
    {
        public StatisticsExport()
        {
        }

        public string Generate(Session callerSessionData, ExportFormat format, List<int> UserIds, DateTime FromDate, DateTime ToDate, bool predictWorktime)
        {
            // Formats other than csv and xml get no extension.
            string fileName = "StatisticsExport_" + DateTimeUtils.GetUTCTimeInMiliseconds().ToString();
            switch (format)
            {
                case ExportFormat.csv:
                    fileName += ".csv";
                    break;
                case ExportFormat.xml:
                    fileName += ".xml";
                    break;
            }
            string fullFilePath = JDirectory.GetFullPath(callerSessionData.ReportCreator, CodeksConfigManager.GeneratedExportsDirectory, fileName);
            UserStatsListWrapper statsList = new UserStatsListWrapper();

            foreach (int id in UserIds)
            {
                User user = UsersRepository.GetUserIfSet(id);
                UserAttendanceData attendance;
                // The user's lock is held only while the attendance is read.
                using(user.Locker.ObjectWriteLock())
                {
                    attendance = TAUtils.GetUserAttendanceData(user, FromDate, ToDate, predictWorktime);
                }
                foreach (UserStatisticSum sum in attendance.StatisticSums)
                {
                    Statistic statistic = StatisticsRepository.GetById(sum.StatisticId);
                    // Sums whose statistic is unknown or not exported are left out; each kept sum
                    // carries the whole period.
                    if (statistic != null && statistic.Export)
                    {
                        UserStatWrapper userStat = new UserStatWrapper();
                        userStat.User = user;
                        userStat.DateFrom = FromDate;
                        userStat.DateTo = ToDate;
                        userStat.StatisticSum = sum;
                        statsList.UserStats.Add(userStat);
                    }
                }
            }
            #region Export work day

            XmlSerializer xsIntervalExportWrapper = new XmlSerializer(typeof(UserStatsListWrapper), "");
            MemoryStream xmlMemoryStream = new MemoryStream();
            xsIntervalExportWrapper.Serialize(xmlMemoryStream, statsList);
            // Rewinds the stream so XPathDocument reads the XML from its start.
            xmlMemoryStream.Position = 0;

            XPathDocument xDoc = new XPathDocument(xmlMemoryStream);
            XslCompiledTransform xTr = new XslCompiledTransform();
            // The stylesheet is loaded from the running assembly's folder, even when the xml
            // format does not use it.
            xTr.Load(Path.Combine(new FileInfo(System.Reflection.Assembly.GetExecutingAssembly().Location).DirectoryName, "StatisticsExportCSV.xsl"));
            // FileMode.Create replaces a file of the same name.
            FileStream fileStream = new FileStream(fullFilePath, FileMode.Create);
            Encoding charset = SettingsRepository.TAExportsCharSet;
            XmlTextWriter strXML = new XmlTextWriter(fileStream, charset);
            XsltArgumentList lst = new XsltArgumentList();
            // The xml format is the serialized list itself; the other formats run the stylesheet.
            // Both use the configured export charset.
            if (format == ExportFormat.xml)
                xsIntervalExportWrapper.Serialize(strXML, statsList);
            else
                xTr.Transform(xDoc, lst, strXML);
            fileStream.Close();

            #endregion
            return fileName;
        }
    }

    [XmlRoot("userstatslist")]
    public class UserStatsListWrapper
    {
        public UserStatsListWrapper()
        {
            UserStats = new List<UserStatWrapper>();
        }

        /// <summary>
        /// XmlElement on a list writes each item as a repeated userstat element directly under
        /// userstatslist, with no wrapping element.
        /// </summary>
        [XmlElement("userstat")]
        public List<UserStatWrapper> UserStats { get; set; }
    }

    [XmlRoot("userstat")]
    public class UserStatWrapper
    {
        public UserStatWrapper()
        {
        }

        [XmlElement("user")]
        public User User { get; set; }

        [XmlElement("datefrom")]
        public DateTime DateFrom { get; set; }

        [XmlElement("dateto")]
        public DateTime DateTo { get; set; }

        [XmlElement("statisticsum")]
        public UserStatisticSum StatisticSum { get; set; }
    }
}
