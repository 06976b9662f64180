/*
 * Builds an XML posting of per-user time details for a date range and writes it to a newly named
 * file. For each user, attendance data is computed under the user's write lock. Each work interval
 * whose statistic exists and is marked for export becomes one detail, and two further details per
 * user carry the drive and lunch counts. EmployeeTimingWrapper, BrgstHeaderWrapper and
 * BrgstDetailWrapper define the XML shape that XmlSerializer writes, and each detail receives a
 * REFKEY from shared static counters when it is constructed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.Application.Repositories.TA;
using Fentevo.Application.TA;
using Fentevo.Application.TA.DataTypes;
using Fentevo.Domain;
using Fentevo.Domain.TA;
using Fentevo.DomainMapper;
using Fentevo.FentevoLib;
using Fentevo.FentevoLib.Utils;

namespace Fentevo.Application.Exports.TA
{
    public class BelvabexExport
    {
        public BelvabexExport() { }

        public String Generate(Session callerSessionData, List<int> UserIds, DateTime FromDate, DateTime ToDate, bool predictWorktime)
        {
            // The UTC millisecond timestamp in the name gives each call its own file unless two
            // calls fall in the same millisecond.
            string fileName = "DayStatsExport_" + DateTimeUtils.GetUTCTimeInMiliseconds().ToString() + ".xml";

            string FileNameFull = JDirectory.GetFullPath(callerSessionData.ReportCreator, CodeksConfigManager.GeneratedExportsDirectory, fileName);
            var ret = new EmployeeTimingWrapper();

            foreach (int UserId in UserIds)
            {
                User user = UsersRepository.GetUserIfSet(UserId);
                UserAttendanceData data;
                using (user.Locker.ObjectWriteLock())
                {
                    data = TAUtils.GetUserAttendanceData(user, FromDate, ToDate, predictWorktime);

                    foreach (var w in data.WorkIntervals)
                    {
                        // Intervals whose statistic id is not found, or whose statistic is not
                        // flagged for export, are left out.
                        var ss = FentevoObjectCollection<Statistic>.GetIfSet(w.StatId);
                        if (ss == null || !ss.Export)
                            continue;

                        var wr = new BrgstDetailWrapper();
                        wr.EMPNUMBER = user.PersonalId;
                        wr.STARTDATE = w.startDay.ToString( "yyyyMMdd" );
                        wr.ENDDATE = w.startDay.ToString("yyyyMMdd");
                        wr.SUBTYPE = ss.Name;
                        wr.INFOTYPE = ss.InfoType;
                        wr.STARTTIME = w.InTime.ToString("HHmm");
                        wr.ENDTIME = w.OutTime.ToString("HHmm");
                        // DayTotal is in minutes, and whole days are folded into hours, so the
                        // hour part can exceed 24. For example, 1530 minutes is 1 day, 1 hour and
                        // 30 minutes, which gives "25" and "30", so "2530"; 450 minutes gives
                        // "0730".
                        var hoursMins = new TimeSpan(0,w.DayTotal, 0);
                        wr.HOURS = ((hoursMins.Days*24)+hoursMins.Hours).ToString("##00") + hoursMins.Minutes.ToString("00");
                        ret.Details.Add(wr);
                    }
                }

                // Per-user summary rows span the whole FromDate to ToDate range and carry a count
                // rather than an hhmm value in HOURS. They leave STARTTIME and ENDTIME null, so
                // XmlSerializer omits those elements.
                var d = new BrgstDetailWrapper();
				d.EMPNUMBER = user.PersonalId;
                d.STARTDATE = FromDate.ToString("yyyyMMdd");
                d.ENDDATE = ToDate.ToString("yyyyMMdd");
                d.SUBTYPE = TASettings.BrgstDriveSubtype;
                d.INFOTYPE = TASettings.BrgstDriveInfotype;
                d.HOURS = data.DriveCount.ToString();
                ret.Details.Add(d);

                d = new BrgstDetailWrapper();
                d.EMPNUMBER = user.PersonalId; ;
                d.STARTDATE = FromDate.ToString("yyyyMMdd");
                d.ENDDATE = ToDate.ToString("yyyyMMdd");
                d.SUBTYPE = TASettings.BrgstLunchSubtype;
                d.INFOTYPE = TASettings.BrgstLunchInfotype;
                d.HOURS = data.LunchCount.ToString();

                ret.Details.Add(d);
            }

            // The serializer's default namespace is empty and the namespace table binds the prefix
            // ns1 to the root's namespace. As a result, only the root element is written
            // qualified, while the Header and Details elements stay unqualified.
            XmlSerializer serializer = new XmlSerializer(typeof(EmployeeTimingWrapper), "");
            // FileMode.Create replaces any existing file of the same name.
            FileStream fs = new FileStream(FileNameFull, FileMode.Create);
            Encoding exportFileEncoding = SettingsRepository.TAExportsCharSet;
            XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
            ns.Add("ns1", "http://hr-posting.example/pt/timing");
            XmlTextWriter writer = new XmlTextWriter(fs, exportFileEncoding);
            serializer.Serialize(fs, ret, ns);
            fs.Close();

            return fileName;
        }
    }
    
    [XmlRoot("EmployeeTimingPosting", Namespace = "http://hr-posting.example/pt/timing")]
    public class EmployeeTimingWrapper
    {
        /// <summary>
        /// XmlSerializer needs this public parameterless constructor. It also seeds the header from
        /// the configured settings and starts with an empty detail list.
        /// </summary>
        public EmployeeTimingWrapper()
        {
            this.Header = new BrgstHeaderWrapper();
            this.Header.CCODE = TASettings.BrgstCCODE;
            this.Header.SYSTID = TASettings.BrgstSYSTID;
            this.Details = new List<BrgstDetailWrapper>();
        }

        [XmlElement("Header", Namespace = "")]
        public BrgstHeaderWrapper Header { get; set; }
        /// <summary>
        /// XmlElement on the list makes each detail a repeated Details element directly under the
        /// root, with no enclosing collection element.
        /// </summary>
        [XmlElement("Details", Namespace = "")]
        public List<BrgstDetailWrapper> Details { get; set; }
    }

    [XmlRoot("Header", Namespace = "")]
    public class BrgstHeaderWrapper
    {
        /// <summary>
        /// Source system.
        /// </summary>
        [XmlElement]
        public String SYSTID { get; set; }
        /// <summary>
        /// Country code like "ESP".
        /// </summary>
        [XmlElement]
        public String CCODE { get; set; }
    }

    [XmlRoot("Details", Namespace = "")]
    public class BrgstDetailWrapper
    {
        /// <summary>
        /// Each detail obtains its REFKEY at construction, so the order of creation determines the
        /// keys.
        /// </summary>
        public BrgstDetailWrapper()
        {
            GenerateREFKEY();
        }

        /// <summary>
        /// These static fields are shared by all instances: the last timestamp used and the counter
        /// appended to it.
        /// </summary>
        private static string LastTimeStamp = String.Empty;
        private static int UniqeModifier = 0;
        private void GenerateREFKEY()
        {
            // The timestamp is precise to ten-thousandths of a second. A new timestamp resets the
            // counter to 0, and a repeat of the same timestamp increments it, so two details
            // created in the same tick get keys ending "00000" and "00001".
            string tempTimeStamp = DateTime.Now.ToString("yyyyMMddHHmmssffff");
            if (tempTimeStamp != LastTimeStamp)
            {
                UniqeModifier = 0;
                REFKEY = tempTimeStamp + UniqeModifier.ToString("00000");
                LastTimeStamp = tempTimeStamp;
            }
            else
            {
                UniqeModifier++;
                REFKEY = tempTimeStamp + UniqeModifier.ToString("00000");
            }
        }

        [XmlElement]
        public String REFKEY { get; set; }
        [XmlElement]
        public String EMPNUMBER { get; set; }
        [XmlElement]
        public String INFOTYPE { get; set; }
        [XmlElement]
        public String SUBTYPE { get; set; }
        [XmlElement]
        public String STARTDATE { get; set; }
        [XmlElement]
        public String ENDDATE { get; set; }
        [XmlElement]
        public String STARTTIME { get; set; }
        [XmlElement]
        public String ENDTIME { get; set; }
        [XmlElement]
        public String HOURS { get; set; }
        /// <summary>
        /// The export above never assigns AMOUNT, CURRENCY, MARKEDFORDELETION or PREVIOUSDAY, so
        /// they stay null and are not written.
        /// </summary>
        [XmlElement]
        public String AMOUNT { get; set; }
        [XmlElement]
        public String CURRENCY { get; set; }
        [XmlElement]
        public String MARKEDFORDELETION { get; set; }
        [XmlElement]
        public String PREVIOUSDAY { get; set; }
    }
}
