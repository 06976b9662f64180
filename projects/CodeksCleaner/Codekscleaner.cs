/*
 * Runs one data-retention pass. The constructor sets up the domain layer and reads, once, an
 * on/off flag and an age in days for each cleanup step from appSettings. Clean() then runs each
 * enabled step in a fixed order. File steps delete files whose last write is older than the age
 * through deleteFilesFromDirectory, then prune empty folders with CleanEmptySubdirectories.
 * Database steps compute a cutoff of today minus N days and delete or overwrite rows through the
 * map classes, using a bound cutoff parameter. The Codeks service can optionally be stopped for
 * the pass and is restarted in a finally block.
 */
using Fentevo.DAL;
using Fentevo.DomainMaps;
using Fentevo.Domain;
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.CodeksServiceManager.Utils;
using Fentevo.FentevoLib.Logger;
using Fentevo.Application.TA;
using System.ComponentModel.Design.Serialization;
using System.Configuration;
using System.IO;
using System.Data.Common;
using System.Collections.Generic;
using System;
using System.Linq;
using Fentevo.Domain.Mail;

namespace CodeksCleaner
{
    /// <summary>
    /// Every cleanup method reads the fields set in the constructor rather than the config, so a
    /// changed setting only takes effect in a new instance.
    /// </summary>
    public class CodeksCleaner
    {
        /// <summary>
        /// Ages in days. Each is turned into an int by Convert.ToInt32, which rounds half to even:
        /// 730.5 becomes 730 and 731.5 becomes 732.
        /// </summary>
        private decimal cleanLogsAfter;
        private decimal cleanPicsAfter;
        private decimal cleanReportsAfter;
        private decimal cleanFdVisitorsAfter;
        private decimal anonimiseFdVisitorsAfter;
        private decimal cleanOldEventsAfter;
        private decimal cleanLunchDataAfter;
        private decimal cleanTraceMessagesAfter;
        private decimal cleanGeneratedExportsAfter;
        private decimal cleanCrmMailContentAfter;
        
        /// <summary>
        /// Step switches. Every one defaults to false, so a step runs only when its key is
        /// explicitly set to true.
        /// </summary>
        private bool cleanOldReports;
        private bool cleanOldEventsPictures;
        private bool cleanOldLogs;
        private bool cleanFdVisitors;
        private bool anonimiseFdVisitors;
        private bool cleanOldEvents;
        private bool cleanLunchData;
        private bool anonymizeDeletedUsers;
        private bool removeDeletedUsers;
        /// <summary>
        /// When true, Clean stops the Codeks service before the steps and may restart it
        /// afterwards.
        /// </summary>
        private bool stopService;
        private bool celanTraceMessages;
        private bool cleanGeneratedExports;
        private bool cleanCrmMailContent;
        private string lang;

        /// <summary>
        /// Shared by all instances because it is static.
        /// </summary>
        protected static Fentevo.FentevoLib.Logger.IMessageLog log = Fentevo.FentevoLib.Logger.MessageLogFactory.GetMessageLogger(typeof(CodeksCleaner), "");

        public CodeksCleaner()
        {
            log.LogMessage(Fentevo.FentevoLib.Logger.Message.Info, "CodeksCleaner starting.", "");
            // The domain layer is set up from Database.config and the crypto key file before any
            // repository or map below is used.
            DomainInitializer domainIninatilizer = new DomainInitializer("Database.config", CodeksConfigManager.GetCryptoKeyFileLocation(), null, false, TAUtils.RecalculateDailySums);
            lang = SettingsRepository.GetValue("DefaultLanguage", "en");
            // Makes the next appSettings reads come from the file on disk instead of a cached
            // copy, so values written by earlier runs are seen.
            ConfigurationManager.RefreshSection("appSettings");
            stopService = Util.ReadConfigBooleanSetting("codekscleaner_stop_service", false);
            // Defaults are 730 days (about two years) for most steps, 2920 days (about eight
            // years) for hardware events and 30 days for reports.
            cleanLogsAfter = Util.ReadConfigDecimalSetting("codekscleaner_clean_older_then", 730);
            cleanPicsAfter = Util.ReadConfigDecimalSetting("codekscleaner_clean_oldevents_pictures_after", 730);
            cleanOldEventsAfter = Util.ReadConfigDecimalSetting("codekscleaner_clean_oldevents_after", 2920);
            cleanReportsAfter = Util.ReadConfigDecimalSetting("codekscleaner_clean_old_reports_after", 30);
            cleanFdVisitorsAfter = Util.ReadConfigDecimalSetting("codekscleaner_clean_Frontdesk_visitors_after", 730);
            anonimiseFdVisitorsAfter = Util.ReadConfigDecimalSetting("codekscleaner_anonimise_Frontdesk_visitors_after", 730);
            cleanLunchDataAfter = Util.ReadConfigDecimalSetting("codekscleaner_clean_Lunch_data_after", 730);
            cleanTraceMessagesAfter = Util.ReadConfigDecimalSetting("codekscleaner_clean_tracemessages_after", 730);
            cleanGeneratedExportsAfter = Util.ReadConfigDecimalSetting("codekscleaner_clean_generated_exports_after", 730);
            cleanCrmMailContentAfter = Util.ReadConfigDecimalSetting("codekscleaner_clean_crm_mail_content_after", 730);
            cleanOldLogs = Util.ReadConfigBooleanSetting("codekscleaner_clean_logs", false);
            cleanOldEventsPictures = Util.ReadConfigBooleanSetting("codekscleaner_clean_oldevents_pictures", false);
            cleanOldEvents = Util.ReadConfigBooleanSetting("codekscleaner_clean_oldevents", false);
            cleanOldReports = Util.ReadConfigBooleanSetting("codekscleaner_clean_old_reports", false);
            cleanFdVisitors = Util.ReadConfigBooleanSetting("codekscleaner_clean_Frontdesk_visitors", false);
            anonimiseFdVisitors = Util.ReadConfigBooleanSetting("codekscleaner_anonimise_Frontdesk_visitors", false);
            cleanLunchData = Util.ReadConfigBooleanSetting("codekscleaner_clean_Lunch_data", false);
            anonymizeDeletedUsers = Util.ReadConfigBooleanSetting("codekscleaner_anonymize_deleted_users", false);
            removeDeletedUsers = Util.ReadConfigBooleanSetting("codekscleaner_remove_deleted_users", false);
            celanTraceMessages = Util.ReadConfigBooleanSetting("codekscleaner_clean_tracemessages", false);
            cleanGeneratedExports = Util.ReadConfigBooleanSetting("codekscleaner_clean_generated_exports", false);
            cleanCrmMailContent = Util.ReadConfigBooleanSetting("codekscleaner_clean_crm_mail_content", false);
        }

        /// <summary>
        /// Deletes report files, including those in subfolders, whose last write falls before
        /// midnight N days back, then removes empty folders.
        /// </summary>
        public void CleanOldReports()
        {
            int olderThen = Convert.ToInt32(cleanReportsAfter);

            log.LogMessage(Message.Info, "Clean Reports older then " + olderThen.ToString() + " from " + CodeksConfigManager.GeneratedReportsDirectory, "");
            List<string> deletedFiles = deleteFilesFromDirectory(CodeksConfigManager.GeneratedReportsDirectory, olderThen, true);
            // Counts only files that were actually deleted; files that fail to delete are skipped
            // silently and not counted.
            log.LogMessage(Message.Debug, "Cleaned " + deletedFiles.Count.ToString() + " Reports", "", "", null, 3);
        }

        public void CleanOldEventPictures()
        {
            int olderThen = Convert.ToInt32(cleanPicsAfter);

            log.LogMessage(Message.Info, "Clean Event pictures older then " + olderThen.ToString() + " from " + CodeksConfigManager.EventPicturesDirectory, "");
            List<string> deletedFiles = deleteFilesFromDirectory(CodeksConfigManager.EventPicturesDirectory, olderThen, true);
            log.LogMessage(Message.Debug, "Cleaned " + deletedFiles.Count.ToString() + " Event pictures", "", "", null, 3);
        }

        public void CleanLogs()
        {
            int olderThen = Convert.ToInt32(cleanLogsAfter);

            log.LogMessage(Message.Info, "Clean Logs older then " + olderThen.ToString() + " from " + CodeksConfigManager.LogsDirectory, "");
            // Passing false limits the search to the top folder, so log files in subfolders are
            // kept, although empty subfolders are still removed.
            List<string> deletedFiles = deleteFilesFromDirectory(CodeksConfigManager.LogsDirectory, olderThen, false);
            log.LogMessage(Message.Debug, "Cleaned " + deletedFiles.Count.ToString() + " Logs", "", "", null, 3);
        }

        /// <summary>
        /// Deletes ActiveVisitors rows of the regular and unregulated types whose TimeOut is before
        /// midnight N days ago. With N = 730, a visitor who left 731 days ago is removed, and one
        /// who left at 10:00 exactly 730 days ago is kept.
        /// </summary>
        private void CleanFdVisitors()
        {
            int olderThen = Convert.ToInt32(cleanFdVisitorsAfter);
            DateTime dateTill;
            dateTill = DateTime.Today.AddDays(olderThen * -1);
            log.LogMessage(Message.Info, "Clean Frontdesk Visitors before " + dateTill.ToString("s"), "");
            // The enum values are written into the SQL as plain integers by ToString("d"). Only
            // the cutoff is a bound parameter.
            string whereClause = "WHERE VisitorType IN (" + ((int)Fentevo.Domain.ActiveVisitorType.regular).ToString("d") + ", " + ((int)Fentevo.Domain.ActiveVisitorType.unregulated).ToString("d") + ") AND TimeOut < " + Fentevo.DAL.DBManager.DbParamChar + "cleanBefore";
            List<Fentevo.DAL.DbMapParameter> parameters = new System.Collections.Generic.List<Fentevo.DAL.DbMapParameter>
            { new Fentevo.DAL.DbMapParameter
                { Name = "cleanBefore", ParamType = Fentevo.DAL.DBManager.DbDateType, Value = dateTill}
            };
            ActiveVisitorMap.DeleteAllWhere(whereClause, parameters);
            // Reached only after the delete returns. If the delete throws, the stored setting
            // keeps its previous value.
            Util.SaveConfigSetting("codekscleaner_FrontdeskVisitorsCleanedBefore", dateTill.ToString("s"));
        }

        /// <summary>
        /// Deletes every trace message whose Time is before midnight N days ago. Unlike the visitor
        /// steps, no setting is saved afterwards.
        /// </summary>
        private void CleanTraceMessages()
        {
            int olderThen = Convert.ToInt32(cleanTraceMessagesAfter);
            DateTime dateTill;
            dateTill = DateTime.Today.AddDays(olderThen * -1);
            log.LogMessage(Message.Info, "Clean TraceMessages before " + dateTill.ToString("s"), "");
            string whereClause = "WHERE Time < " + Fentevo.DAL.DBManager.DbParamChar + "cleanBefore";
            List<Fentevo.DAL.DbMapParameter> parameters = new System.Collections.Generic.List<Fentevo.DAL.DbMapParameter>
            { new Fentevo.DAL.DbMapParameter
                { Name = "cleanBefore", ParamType = Fentevo.DAL.DBManager.DbDateType, Value = dateTill}
            };
            TraceMessageMap.DeleteAllWhere(whereClause, parameters);
        }

        /// <summary>
        /// Overwrites personal data of visitors in the window [last saved cutoff, new cutoff). It
        /// then saves the new cutoff as the next lower bound, so each run only touches rows that
        /// aged past the cutoff since the previous run. For example, a run seven days after the
        /// last one updates only rows whose TimeOut falls in those seven days.
        /// </summary>
        private void AnonimiseFdVisitors()
        {
            // AddDays applies this value as a count of days.
            int yearsBack = Convert.ToInt32(anonimiseFdVisitorsAfter);
            DateTime dateTill;
            dateTill = DateTime.Today.AddDays(yearsBack * -1);
            // When the setting is absent, a fixed early default is used, which makes the first
            // run's window start far enough back to cover older rows.
            var lastUpdated = Util.ReadConfigDateSetting("codekscleaner_FrontdeskVisitorsAnonimiseBefore", new DateTime(2000, 1, 1));
            log.LogMessage(Message.Info, "Anonimise Frontdesk Visitors before " + dateTill.ToString("s"), "");
            using (FentevoCommand comm = DBManager.dbHelper.CreateCommand())
            {
                // Lastname becomes "Visitor" and Firstname becomes the row's own Id, so rows stay
                // distinguishable. The document, address and company fields are emptied, and
                // BirthDate is set to a fixed value. The rows themselves are kept.
                comm.CommandText = "update ActiveVisitors set Lastname =" + DBManager.DbParamChar + "Lastname, Firstname = Id, DocumentNumber =" + DBManager.DbParamChar + "DocNum, BirthDate =" + DBManager.DbParamChar + "BirthDate, Address =" + DBManager.DbParamChar + "Address, PostCode =" + DBManager.DbParamChar + "PostCode, City =" + DBManager.DbParamChar + "City, Country =" + DBManager.DbParamChar + "Country, Company =" + DBManager.DbParamChar + "Company where TimeOut >= " + DBManager.DbParamChar + "lastAnonimise and TimeOut < " + DBManager.DbParamChar + "anonimiseBefore";
                DbParameter param = comm.CreateParameter();
                param.DbType = System.Data.DbType.String;
                param.ParameterName = "Lastname";
                param.Value = "Visitor";
                comm.Parameters.Add(param);
                param = comm.CreateParameter();
                param.DbType = System.Data.DbType.String;
                param.ParameterName = "DocNum";
                param.Value = string.Empty;
                comm.Parameters.Add(param);
                param = comm.CreateParameter();
                param.DbType = DBManager.DbDateType;
                param.ParameterName = "BirthDate";
                param.Value = new DateTime(2000, 1, 1);
                comm.Parameters.Add(param);
                param = comm.CreateParameter();
                param.DbType = System.Data.DbType.String;
                param.ParameterName = "Address";
                param.Value = string.Empty;
                comm.Parameters.Add(param);
                param = comm.CreateParameter();
                param.DbType = System.Data.DbType.String;
                param.ParameterName = "PostCode";
                param.Value = string.Empty;
                comm.Parameters.Add(param);
                param = comm.CreateParameter();
                param.DbType = System.Data.DbType.String;
                param.ParameterName = "City";
                param.Value = string.Empty;
                comm.Parameters.Add(param);
                param = comm.CreateParameter();
                param.DbType = System.Data.DbType.String;
                param.ParameterName = "Country";
                param.Value = string.Empty;
                comm.Parameters.Add(param);
                param = comm.CreateParameter();
                param.DbType = System.Data.DbType.String;
                param.ParameterName = "Company";
                param.Value = string.Empty;
                comm.Parameters.Add(param);
                param = comm.CreateParameter();
                param.DbType = DBManager.DbDateType;
                param.ParameterName = "lastAnonimise";
                param.Value = lastUpdated;
                comm.Parameters.Add(param);
                param = comm.CreateParameter();
                param.DbType = DBManager.DbDateType;
                param.ParameterName = "anonimiseBefore";
                param.Value = dateTill;
                comm.Parameters.Add(param);
                comm.ExecuteNonQuery();
                // The command object is reused, so its parameters are cleared before the second
                // statement binds its own three.
                comm.Parameters.Clear();
                // Repeats the anonymisation on hardware events in the same window, now by
                // EventTime. Only events with VisitorId > 0 are touched, and Username takes the
                // VisitorId value.
                comm.CommandText = "update HardwareEvents set UserLastname=" + DBManager.DbParamChar + "Lastname, Username=VisitorId where EventTime >= " + DBManager.DbParamChar + "lastAnonimise and EventTime < " + DBManager.DbParamChar + "anonimiseBefore and VisitorId > 0";
                param = comm.CreateParameter();
                param.DbType = System.Data.DbType.String;
                param.ParameterName = "Lastname";
                param.Value = "Visitor";
                comm.Parameters.Add(param);
                param = comm.CreateParameter();
                param.DbType = DBManager.DbDateType;
                param.ParameterName = "lastAnonimise";
                param.Value = lastUpdated;
                comm.Parameters.Add(param);
                param = comm.CreateParameter();
                param.DbType = DBManager.DbDateType;
                param.ParameterName = "anonimiseBefore";
                param.Value = dateTill;
                comm.Parameters.Add(param);
                comm.ExecuteNonQuery();
                // Saved only after both updates succeed. If either throws, the next run retries
                // from the old lower bound.
                Util.SaveConfigSetting("codekscleaner_FrontdeskVisitorsAnonimiseBefore", dateTill.ToString("s"));
            }
        }
        /// <summary>
        /// Returns the hardware event ids referenced as the old or new event by TA corrections
        /// whose StartDay is before the cutoff. Each id is paired with that correction's StartDay,
        /// not the event's own time. UNION drops duplicate (id, StartDay) pairs, though one id can
        /// still appear with two different days.
        /// </summary>
        private List<EventIdAndTime> GetEventIdsNotToDelete(DateTime cleanBefore) {
            var resultList = new List<EventIdAndTime>();
            var parameters = new List<DbMapParameter>
            {
                new DbMapParameter
                    { Name = "cleanBefore", ParamType = Fentevo.DAL.DBManager.DbDateType, Value = cleanBefore}
            };
            using (FentevoCommand comm = DBManager.dbHelper.CreateCommand())
            {
                var query = "SELECT td.OldHardwareEventId AS EventId, t.StartDay FROM tacorrectiondetails td JOIN tacorrections t ON td.TaCorrectionId = t.Id WHERE t.StartDay < " + DBManager.DbParamChar + "cleanBefore AND td.OldHardwareEventId IS NOT NULL UNION SELECT td.NewHardwareEventId AS EventId, t.StartDay FROM tacorrectiondetails td JOIN tacorrections t ON td.TaCorrectionId = t.Id WHERE t.StartDay < " + DBManager.DbParamChar + "cleanBefore AND td.NewHardwareEventId IS NOT NULL";
                comm.CommandText = query;
                if (parameters != null && parameters.Count > 0)
                {
                    foreach (DbMapParameter p in parameters)
                    {
                        DbParameter param = comm.CreateParameter();
                        param.ParameterName = p.Name;
                        param.DbType = p.ParamType;
                        param.Value = p.Value;
                        DBManager.dbHelper.PrepareParameter(ref param);
                        comm.Parameters.Add(param);
                    }
                }
                using (DbDataReader reader = comm.ExecuteReader(System.Data.CommandBehavior.Default))
                {
                    var id = -1;

                    // An empty result ends the loop without a single read.
                    while (reader.HasRows && reader.Read())
                    {
                        // Only the id column is null-checked. Both UNION branches already filter
                        // out null ids, and StartDay is read directly.
                        if (!reader.IsDBNull(0))
                        {
                            id = reader.GetInt32(0);
                            DateTime? eventTime = reader.GetDateTime(1);
                            resultList.Add(new EventIdAndTime(id, (DateTime)eventTime));
                        }
                    }
                }
            }
            // GetBatchFromIdList relies on this ascending order to cut batches at day boundaries.
            resultList.Sort((x, y) => x.eventTime.CompareTo(y.eventTime));
            return resultList;
        }
        /// <summary>
        /// Splits a sorted list into a batch and a remainder. The batch is the first 250 items plus
        /// any following items on the same calendar day as the 250th. Example: with 600 items where
        /// indices 249 to 262 share day D and index 263 is on D+1, the batch has 263 items and the
        /// remainder 337. An empty or null input gives two empty lists, and 250 or fewer gives a
        /// copy plus an empty list.
        /// </summary>
        private (List<EventIdAndTime>, List<EventIdAndTime>) GetBatchFromIdList(List<EventIdAndTime> originalList)
        {
            var batchSize = 250;
            if (originalList == null || originalList.Count == 0)
                return (new List<EventIdAndTime>(), new List<EventIdAndTime>());
            if (originalList.Count <= batchSize)
                return (new List<EventIdAndTime>(originalList), new List<EventIdAndTime>());
            DateTime fullEventsDate;
            // Index 249 is the last of the first 250 items, and its date decides how far the batch
            // extends.
            var currentEventTime = originalList[batchSize - 1].eventTime;
            fullEventsDate = currentEventTime.Date;

            // now slice the list into two separate ones
            int indexOnWhichToStartNewBatch = 0;
            bool found = false;
            for (int i = batchSize; i < originalList.Count; i++)
            {
                // Check if the current date is greater than the comparison date
                currentEventTime = originalList[i].eventTime;
                if ((currentEventTime.Date > fullEventsDate))
                {
                    // Store the index and break out of the loop
                    indexOnWhichToStartNewBatch = i;
                    found = true;
                    break;
                }
            }

            // Every item after the first 250 falls on the same day, so the whole list becomes one
            // batch.
            if (!found)
            { 
                indexOnWhichToStartNewBatch = originalList.Count;
            }
            
            List<EventIdAndTime> listOfIdsToClean = originalList.GetRange(0, indexOnWhichToStartNewBatch);
            List<EventIdAndTime> listOfIdsToCheckInSubsequentBatch = originalList.GetRange(indexOnWhichToStartNewBatch, originalList.Count - indexOnWhichToStartNewBatch);
            return (listOfIdsToClean, listOfIdsToCheckInSubsequentBatch);
        }
        /// <summary>
        /// Deletes hardware events older than the cutoff while keeping those referenced by TA
        /// corrections. How it does so depends on how many protected ids there are: none gives one
        /// plain delete, fewer than 500 gives one delete with a NOT IN list, and 500 or more gives
        /// a series of time-windowed deletes, each excluding one batch.
        /// </summary>
        private void CleanOldEvents()
        {
            int olderThen = Convert.ToInt32(cleanOldEventsAfter);
            DateTime dateTill;
            dateTill = DateTime.Today.AddDays(olderThen * -1);
            
            var ids = GetEventIdsNotToDelete(dateTill);
            if (ids.Count == 0)
            {
                var parameters = new List<Fentevo.DAL.DbMapParameter>
                {
                    new Fentevo.DAL.DbMapParameter { Name = "cleanBefore", ParamType = Fentevo.DAL.DBManager.DbDateType, Value = dateTill }
                };
                string whereClause = "WHERE EventTime < " + Fentevo.DAL.DBManager.DbParamChar + "cleanBefore";
                HardwareEventMap.DeleteAllWhere(whereClause, parameters);
            }
            else if (ids.Count < 500)
            {
                // The int ids are joined straight into the SQL text, for example "12, 40, 97".
                // Only the cutoff is bound as a parameter.
                var serializedList = string.Join(", ", ids.Select(item => item.id).ToArray());

                var parameters = new System.Collections.Generic.List<Fentevo.DAL.DbMapParameter>
                {
                    new Fentevo.DAL.DbMapParameter { Name = "cleanBefore", ParamType = Fentevo.DAL.DBManager.DbDateType, Value = dateTill }
                };
                string whereClause = "WHERE EventTime < " + Fentevo.DAL.DBManager.DbParamChar + "cleanBefore AND Id NOT IN (" + serializedList + ")";
                HardwareEventMap.DeleteAllWhere(whereClause, parameters);
            }
            else
            {
                // Each loop pass deletes EventTime in a half-open window [from, to) and excludes
                // only the current batch's ids. The first window starts at DateTime.MinValue.
                var cleanFromEventTime = DateTime.MinValue;
                DateTime cleanToEventTime;
                List<EventIdAndTime> remainingList = ids;

                while (remainingList.Count > 0)
                {
                    (List<EventIdAndTime> IdsToClean, List<EventIdAndTime> IdLeftovers) = GetBatchFromIdList(remainingList);
                    // The leftovers become the input of the next pass, and the loop ends when none
                    // remain.
                    remainingList = IdLeftovers;
                    if (IdsToClean.Count == 0 && IdLeftovers.Count == 0) {
                        break;
                    }
                    var serializedBatchList = string.Join(", ", IdsToClean.Select(item => item.id).ToArray());

                    // The window ends one day after the batch's last StartDay. If that StartDay is
                    // day D at 00:00, the window ends at D+1 00:00.
                    cleanToEventTime = IdsToClean[IdsToClean.Count - 1].eventTime.AddDays(1);
                    // The final batch's window is opened to the maximum and then clamped below, so
                    // the last delete reaches exactly to the cutoff.
                    if (IdsToClean.Count != 0 && IdLeftovers.Count == 0)
                    {
                        cleanToEventTime = DateTime.MaxValue;
                    }
                    // No window may pass the cutoff, so events from the last N days are never
                    // deleted.
                    if (cleanToEventTime >= dateTill)
                    {
                        cleanToEventTime = dateTill;
                    }

                    // Both bounds are sent as "yyyy-MM-dd HH:mm:ss" strings even though they are
                    // typed as dates.
                    var parameters = new List<DbMapParameter>
                    {
                        new DbMapParameter { Name = "cleanFromTimestamp", ParamType = DBManager.DbDateType, Value = cleanFromEventTime.ToString("yyyy-MM-dd HH:mm:ss") },
                        new DbMapParameter { Name = "cleanToTimestamp", ParamType = DBManager.DbDateType, Value = cleanToEventTime.ToString("yyyy-MM-dd HH:mm:ss") }
                    };
                    
                    string whereClause = "WHERE EventTime >= " + DBManager.DbParamChar + "cleanFromTimestamp AND EventTime < " + DBManager.DbParamChar + "cleanToTimestamp AND Id NOT IN (" + serializedBatchList + ")";
                    HardwareEventMap.DeleteAllWhere(whereClause, parameters);
                    // The next window starts where this one ended, so the windows are contiguous
                    // and do not overlap.
                    cleanFromEventTime = cleanToEventTime;
                }   
                       
            }
        }

        /// <summary>
        /// Deletes lunch menus and selected meals whose Date is before midnight N days ago. The
        /// same clause and parameter list serve both tables, menus first.
        /// </summary>
        private void CleanOldLunchData()
        {
            int olderThen = Convert.ToInt32(cleanLunchDataAfter);
            DateTime dateTill;
            dateTill = DateTime.Today.AddDays(olderThen * -1);
            log.LogMessage(Message.Info, "Clean Old Lunch data before " + dateTill.ToString("s"), "");
            // The column name Date is wrapped in DomainConfig.IQC on both sides.
            string whereClause = "WHERE " + Fentevo.Domain.DomainConfig.IQC + "Date" + Fentevo.Domain.DomainConfig.IQC + " < " + DBManager.DbParamChar + "cleanBefore";
            List<Fentevo.DAL.DbMapParameter> parameters = new System.Collections.Generic.List<Fentevo.DAL.DbMapParameter>
            { new Fentevo.DAL.DbMapParameter
                { Name = "cleanBefore", ParamType = Fentevo.DAL.DBManager.DbDateType, Value = dateTill}
            };
            
            LunchMenuMap.DeleteAllWhere(whereClause, parameters);
            LunchUserSelectedMealMap.DeleteAllWhere(whereClause, parameters);
        }

        /// <summary>
        /// All the work is done in UsersRepository; here it is only logged and called.
        /// </summary>
        private void AnonymizeDeletedUsers() 
        {
            log.LogMessage(Message.Info, "Anonymizing deleted users", "");
            UsersRepository.AnonymizeDeletedUsers();
        }
        /// <summary>
        /// Deletes every row flagged Deleted = true, first from the users table and then from user
        /// details. Both use the same clause and bool parameter.
        /// </summary>
        private void RemoveDeletedUsers()
        {
            log.LogMessage(Message.Info, "Removing deleted users from database", "");
            var whereClause = "WHERE Deleted = " + Fentevo.DAL.DBManager.DbParamChar + "deleted";
            var parameters = new List<DbMapParameter> { new DbMapParameter { Name = "deleted", Value = true, ParamType = Fentevo.DAL.DBManager.DbBoolType } };

            UserMap.DeleteAllWhere(whereClause, parameters);
            log.LogMessage(Message.Info, "Removing details of deleted users from database", "");
            UserDetailMap.DeleteAllWhere(whereClause, parameters);
        }

        /// <summary>
        /// Same as report cleanup, applied to the generated-exports folder and its subfolders.
        /// </summary>
        public void CleanGeneratedExports()
        {
            int olderThen = Convert.ToInt32(cleanGeneratedExportsAfter);

            log.LogMessage(Message.Info, "Clean Generated Exports older then " + olderThen.ToString() + " from " + CodeksConfigManager.GeneratedExportsDirectory, "");
            List<string> deletedFiles = deleteFilesFromDirectory(CodeksConfigManager.GeneratedExportsDirectory, olderThen, true);
            log.LogMessage(Message.Debug, "Cleaned " + deletedFiles.Count.ToString() + " Generated Exports", "", "", null, 3);
        }

        /// <summary>
        /// Deletes received and then sent mails transferred before the cutoff that are linked to no
        /// user, partner or work task. Each deletion goes through MailRepository, and after each
        /// group the empty folders under that mail directory are pruned.
        /// </summary>
        public void CleanCrmMailContent()
        {
            int olderThen = Convert.ToInt32(cleanCrmMailContentAfter);
            DateTime dateTill;
            dateTill = DateTime.Today.AddDays(olderThen * -1);
            log.LogMessage(Message.Info, "Clean CRM unconnected emails before " + dateTill.ToString("s"), "");
            string serializedClause;
            // The clause parts are joined with newlines, which SQL treats as whitespace.
            serializedClause = string.Join("\n", new string[]
            {
                "WHERE TransferredOn < " + Fentevo.DAL.DBManager.DbParamChar + "cleanBefore",
                "AND CodeksUserId IS NULL",
                "AND PartnerId IS NULL",
                "AND WorkTaskId IS NULL"
            });
            List<Fentevo.DAL.DbMapParameter> parameters = new System.Collections.Generic.List<Fentevo.DAL.DbMapParameter>
            { new Fentevo.DAL.DbMapParameter
                { Name = "cleanBefore", ParamType = Fentevo.DAL.DBManager.DbDateType, Value = dateTill}
            };
            int deleteCount = 0;
            List<ReceivedMail> receivedMails;
            // The same clause and parameters are reused for the sent-mail query below.
            receivedMails = ReceivedMailMap.SelectAllWhere(serializedClause, parameters);
            foreach (ReceivedMail mail in receivedMails)
            {
                // When no storage path is stored, one is built as
                // AssetsDirectory/<MailType>s/yyyy_MM/dd/<Id padded to ten digits>. For example,
                // Id 4521 becomes 0000004521.
                if (mail.MailStoragePath == null)
                {
                    mail.MailStoragePath = Path.Combine(CodeksConfigManager.AssetsDirectory, mail.MailType + "s", mail.TransferredOn.ToString("yyyy_MM"), mail.TransferredOn.ToString("dd"), mail.Id.ToString().PadLeft(10, '0'));
                }
                // A mail is counted only when the repository reports more than zero deleted.
                if (MailRepository.DeleteReceived(mail) > 0)
                {
                    deleteCount += 1;
                }
            }
            log.LogMessage(Message.Info, "Cleaned " + deleteCount.ToString() + " received mails", "");
            CleanEmptySubdirectories(CodeksConfigManager.ReceivedMailDirectory);

            // The counter is reset so the sent-mail log line counts only sent mails.
            deleteCount = 0;
            List<SentMail> sentMails;
            sentMails = SentMailMap.SelectAllWhere(serializedClause, parameters);
            foreach (SentMail mail in sentMails)
            {
                if (mail.MailStoragePath == null)
                {
                    mail.MailStoragePath = Path.Combine(CodeksConfigManager.AssetsDirectory, mail.MailType + "s", mail.TransferredOn.ToString("yyyy_MM"), mail.TransferredOn.ToString("dd"), mail.Id.ToString().PadLeft(10, '0'));
                }
                if (MailRepository.DeleteSent(mail) > 0)
                {
                    deleteCount += 1;
                }
            }
            log.LogMessage(Message.Info, "Cleaned " + deleteCount.ToString() + " sent mails", "");
            CleanEmptySubdirectories(CodeksConfigManager.SentMailDirectory);
        }

        /// <summary>
        /// Entry point for a pass. Only the steps whose flags are true run.
        /// </summary>
        public void Clean()
        {
            // Holds the current stopped state first. When stopService is set, it is overwritten
            // with StopService's result.
            bool serviceWasStopped = Fentevo.CodeksServiceManager.Utils.CodeksServiceController.IsServiceStopped();
            log.LogMessage(Message.Debug, "Is Codeks service running: " + serviceWasStopped.ToString(), "", "Clean", null, -1);
            if (stopService)
            {
                serviceWasStopped = Fentevo.CodeksServiceManager.Utils.CodeksServiceController.StopService();
                log.LogMessage(Message.Debug, "StopService returned " + serviceWasStopped.ToString(), "", "Clean", null, -1);
            }
            // The steps run in this fixed order. An exception in any step ends the pass before the
            // later steps, but the service is still restarted.
            try
            {
            if (cleanOldReports)
                CleanOldReports();

            if (cleanOldEventsPictures)
                CleanOldEventPictures();

            if (cleanOldLogs)
                CleanLogs();

            if (cleanFdVisitors)
                CleanFdVisitors();

            if (anonimiseFdVisitors)
                AnonimiseFdVisitors();

            if (cleanOldEvents)
                CleanOldEvents();

            if (cleanLunchData)
                CleanOldLunchData();

            if (anonymizeDeletedUsers)
                AnonymizeDeletedUsers();

            if (removeDeletedUsers)
                RemoveDeletedUsers();

            if (celanTraceMessages)
                CleanTraceMessages();

            if (cleanGeneratedExports)
                CleanGeneratedExports();

            if (cleanCrmMailContent)
                CleanCrmMailContent();
            }
            finally
            {
            // A restart happens only when stopping was requested and serviceWasStopped is true.
            // When stopService is false, nothing is started, even if the service was already
            // stopped.
            if ((stopService & serviceWasStopped))
            {
                Fentevo.CodeksServiceManager.Utils.CodeksServiceController.StartService();
            }
            }
        }

        // delete files in directory for older then
        private List<string> deleteFilesFromDirectory(string directory, int olderThen, bool deleteinSubDirectorys = false)
        {
            // Deletes files whose LastWriteTime is before midnight N days back and returns their
            // names without paths. Run at 15:00 with N = 30, a file written at 09:00 thirty days
            // earlier is kept and one from thirty-one days earlier is deleted. A missing directory
            // gives an empty list.
            SearchOption searchOptions = SearchOption.TopDirectoryOnly;
            if (deleteinSubDirectorys)
                searchOptions = SearchOption.AllDirectories;

            List<string> deletedFilelist = new List<string>();
            DateTime deleteTillLastwriteDate;
            DateTime? compareDate = DateTime.Now;
            compareDate = compareDate?.AddDays(-1 * olderThen);
            // Truncating to the date makes the cutoff midnight, so the time of day of the run does
            // not shift which files qualify.
            deleteTillLastwriteDate = compareDate.Value.Date;

            if (Directory.Exists(directory))
            {
                var dir = new DirectoryInfo(directory);
                foreach (var file in dir.GetFiles("*", searchOptions))
                {
                    // Failures are caught per file, so one undeletable file does not stop the
                    // rest. Failed files are left out of the returned list.
                    try
                    {
                        if (file.LastWriteTime < deleteTillLastwriteDate)
                        {
                            File.Delete(file.FullName);
                            deletedFilelist.Add(file.Name);
                        }
                    }
                    catch
                    {

                    }
                }
            }
            // Runs even when the directory does not exist; the called method then does nothing. It
            // is not inside the try, so its exceptions reach the caller.
            CleanEmptySubdirectories(directory);
            return deletedFilelist;
        }

        /// <summary>
        /// Removes empty folders below startLocation, never startLocation itself. It recurses into
        /// each child first, so a parent that held only empty folders becomes empty and is removed
        /// in the same pass: for a/b/c with no files, c goes, then b. Exceptions are not caught
        /// here, and when reached from Clean they end the pass.
        /// </summary>
        private static void CleanEmptySubdirectories(string startLocation)
        {
            if (Directory.Exists(startLocation))
            {
                foreach (var directory in Directory.GetDirectories(startLocation))
                {
                    CleanEmptySubdirectories(directory);
                    if (Directory.GetFiles(directory).Length == 0 &&
                        Directory.GetDirectories(directory).Length == 0)
                    {
                        // The non-recursive delete is used only after the checks show the folder
                        // has no files or subfolders.
                        Directory.Delete(directory, false);
                    }
                }
            }
        }
    }
}
