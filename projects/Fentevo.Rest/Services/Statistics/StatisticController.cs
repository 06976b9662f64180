/*
 * Serves HTTP POST endpoints under ta/statistics and EBol/Statistics for reading, saving and
 * deleting statistic definitions and statistics groups, and for reading calculation settings, enum
 * option lists, icon file names and reason-statistic mappings. Most actions follow one pattern:
 * build an empty response, check the session and admin rights through base-class helpers, run
 * repository calls under the shared LockManager.Locker, then record a trace message. Failures do
 * not throw; the action returns the response early with a negative Status (-2 for missing rights,
 * -3 to -6 for validation) and a Message or ClientMessage. Reads take a read or upgradable read
 * lock, while every repository write runs under the write lock.
 */
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.Application.Repositories.TA;
using Fentevo.Domain;
using Fentevo.Domain.TA;
using Fentevo.FentevoLib.Definitions;
using Fentevo.Rest.Controllers;
using Fentevo.Rest.Shared.Responses;
using Fentevo.eVem;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Fentevo.Rest.Services.Statistics
{
    [ApiController]
    public class StatisticController : FentevoWebApiControllerBase
    {
        /// <summary>
        /// Passes its own type and the HTTP context accessor to the base controller, which supplies
        /// sessionData, the rights and session checks, and SaveTraceMessage used by every action
        /// below.
        /// </summary>
        public StatisticController(IHttpContextAccessor httpContextAccessor) : base(typeof(StatisticController), httpContextAccessor) { }

        /// <summary>
        /// Returns every statistic definition. The rights check applies only to admin sessions; any
        /// other session type skips it and gets the full list.
        /// </summary>
        [HttpPost]
        [Route("ta/statistics/getall")]
        public StatisticsListServiceResponse StatisticsGetAll()
        {
            // The upgradable read lock covers the rights check, the repository read and the trace
            // call, so the whole response is built from one consistent view.
            using (LockManager.Locker.UpgradableReadLock())
            {
                var result = new StatisticsListServiceResponse();
                List<Statistic> statistics;

                if (sessionData.SessionType == SessionTypes.Admin)
                {
                    // Three reading rights are offered to checkAdminAnyRights; the same list is
                    // used by GetStatisticsGroups.
                    var adminRights = new List<AdminRight>
                    {
                        new AdminRight(AdminRight.ObjectTypeEnum.TA_Settings, AdminRight.ActionsEnum.Reading, AdminRight.MenuActions.MenuTA_Settings_Statistics.ToString()),
                        new AdminRight(AdminRight.ObjectTypeEnum.TA_Settings, AdminRight.ActionsEnum.Reading, AdminRight.MenuActions.MenuTA_Settings_WorkTimeObligatoryList.ToString()),
                        new AdminRight(AdminRight.ObjectTypeEnum.TA_Settings, AdminRight.ActionsEnum.Reading, AdminRight.MenuActions.MenuTA_Settings_CountTaxRegulationsList.ToString())
                    };
                    if (!checkAdminAnyRights(adminRights))
                    {
                        // The refusal message always names the Statistics menu right, even though
                        // the other two rights were also checked.
                        result.SetMessageInsufficientRights(-2, AdminRight.ObjectTypeEnum.TA_Settings.ToString(), AdminRight.ActionsEnum.Reading.ToString(), AdminRight.MenuActions.MenuTA_Settings_Statistics.ToString());
                        return result;
                    }
                }

                statistics = StatisticsRepository.GetAll();

                // Statistics ends up holding the list returned by the repository itself.
                result.Statistics = new List<Statistic>();
                result.Statistics = statistics;

                // The trace is written only on the success path; the early return above records
                // nothing.
                SaveTraceMessage(ServiceIds.Statistic_Request_GetAll, TraceAction.View, typeof(Statistic));
                return result;
            }
        }


        /// <summary>
        /// Returns the statistic calculation settings. Unlike StatisticsGetAll, the reading-right
        /// check runs for every session type, not only for admin sessions.
        /// </summary>
        [HttpPost]
        [Route("ta/statistics/getallstatcalcsettings")]
        public StatisticsListServiceResponse GetAllStatCalcSettings()
        {
            using (LockManager.Locker.UpgradableReadLock())
            {
                var result = new StatisticsListServiceResponse();

                var adminRights = new List<AdminRight>()
            {
                new AdminRight(AdminRight.ObjectTypeEnum.TA_Settings, AdminRight.ActionsEnum.Reading, AdminRight.MenuActions.MenuTA_Settings_Statistics.ToString()),
            };

                if (!checkAdminAnyRights(adminRights))
                {
                    result.SetMessageInsufficientRights(-2, AdminRight.ObjectTypeEnum.TA_Settings.ToString(), AdminRight.ActionsEnum.Reading.ToString(), AdminRight.MenuActions.MenuTA_Settings_Statistics.ToString());
                    return result;
                }

                // init() is called before StatCalcSettingsArray is read; the response carries
                // whatever array init leaves in place.
                var sltf = new StatCalcSettingsList();
                sltf.init();

                result.StatCalcSettings = new List<StatCalcSettings>();
                result.StatCalcSettings = sltf.StatCalcSettingsArray;
                SaveTraceMessage(ServiceIds.Statistic_Request_GetAllStatCalcSettings, TraceAction.View, typeof(Statistic));
                return result;
            }
        }


        /// <summary>
        /// Returns the statistics whose hours counter is Fund, the same set StatisticDelete
        /// protects. The rights check runs before any lock is taken, only the repository read is
        /// under a plain read lock, and no trace message is written.
        /// </summary>
        [HttpPost]
        [Route("ta/statistics/getfundstatistics")]
        public StatisticsListServiceResponse GetFundStatistics()
        {
            var result = new StatisticsListServiceResponse();

            var adminRights = new List<AdminRight>()
            {
                new AdminRight(AdminRight.ObjectTypeEnum.TA_Settings, AdminRight.ActionsEnum.Reading, AdminRight.MenuActions.MenuTA_Settings_Statistics.ToString()),
            };

            if (!checkAdminAnyRights(adminRights))
            {
                result.SetMessageInsufficientRights(-2, AdminRight.ObjectTypeEnum.TA_Settings.ToString(), AdminRight.ActionsEnum.Reading.ToString(), AdminRight.MenuActions.MenuTA_Settings_Statistics.ToString());
                return result;
            }

            using (LockManager.Locker.ReadLock()) result.Statistics = StatisticsRepository.GetStatistics(StatHoursType.Fund);
            return result;
        }


        /// <summary>
        /// Creates or updates one statistic from the request. The session must be valid and an
        /// admin session; the right required (Update or Insert) depends on the request Id, so the
        /// rights check happens inside the write lock once the branch is known. Validation order is
        /// name present (-4), name unique (-5), then the licensed weekly-view rule (-6); the first
        /// failure returns without saving.
        /// </summary>
        [HttpPost]
        [Route("ta/statistics/save")]
        public StatisticsServiceResponse StatisticSave(StatisticsServiceRequest request)
        {
            var result = new StatisticsServiceResponse();

            bool isUpdate = false;

            if (!ValidateSession(result)) return result;

            if (!IsAdminSession(result)) return result;

            var adminRights = new List<AdminRight>();

            using (LockManager.Locker.WriteLock())
            {
                Statistic statistic;
                // An Id greater than zero means update and loads the existing record; zero or a
                // negative Id creates a new Statistic.
                if (request.Id > 0)
                {
                    adminRights.Add(new AdminRight(AdminRight.ObjectTypeEnum.TA_Settings, AdminRight.ActionsEnum.Update, AdminRight.MenuActions.MenuTA_Settings_Statistics.ToString()));
                    if (!checkAdminAnyRights(adminRights))
                    {
                        result.SetMessageInsufficientRights(-2, AdminRight.ObjectTypeEnum.TA_Settings.ToString(), AdminRight.ActionsEnum.Update.ToString(), AdminRight.MenuActions.MenuTA_Settings_Statistics.ToString());
                        return result;
                    }
                    // isUpdate only chooses between the Update and Insert trace actions at the
                    // end.
                    statistic = StatisticsRepository.GetById(request.Id);
                    isUpdate = true;
                }
                else
                {
                    adminRights.Add(new AdminRight(AdminRight.ObjectTypeEnum.TA_Settings, AdminRight.ActionsEnum.Insert, AdminRight.MenuActions.MenuTA_Settings_Statistics.ToString()));
                    if (!checkAdminAnyRights(adminRights))
                    {
                        result.SetMessageInsufficientRights(-2, AdminRight.ObjectTypeEnum.TA_Settings.ToString(), AdminRight.ActionsEnum.Insert.ToString(), AdminRight.MenuActions.MenuTA_Settings_Statistics.ToString());
                        return result;
                    }
                    statistic = new Statistic();
                }

                // Name acts as the statistic's code; a null, empty or whitespace-only name is
                // refused. The two entries are translation keys for the client, both flagged
                // false.
                if (string.IsNullOrWhiteSpace(request.Name))
                {
                    result.Status = -4;
                    result.ClientMessage = new List<MessageToTranslate>();
                    result.ClientMessage.Add(new MessageToTranslate("am_fd_code", false));
                    result.ClientMessage.Add(new MessageToTranslate("am_is_required_field", false));
                    return result;
                }

                // Receives both the name and request.Id, so a name clash is judged against the
                // record being saved. The clashing name itself is added with the flag true, unlike
                // the surrounding keys.
                if (StatisticsRepository.AnotherStatisticWithName(request.Name, request.Id))
                {
                    result.Status = -5;
                    result.ClientMessage = new List<MessageToTranslate>();
                    result.ClientMessage.Add(new MessageToTranslate("ta_statistic_with_code", false));
                    result.ClientMessage.Add(new MessageToTranslate(request.Name, true));
                    result.ClientMessage.Add(new MessageToTranslate("csm_already_exist", false));
                    return result;
                }

                // Only when this license check passes, a statistic marked editable in the weekly
                // view must use the AskHours count mode. For example, UserEditableInWeeklyView
                // true with any other HourCountMode is refused with Status -6 and a Message key
                // instead of a ClientMessage.
                if (CodeksConfigManager.haveLicense(7, 11))
                {
                    if (request.UserEditableInWeeklyView && request.HourCountMode != StatHoursCountType.AskHours)
                    {
                        result.Status = -6;
                        result.Message = "ta_only_askhours_useredit";
                        return result;
                    }
                }

                // From here every listed field is copied from the request onto the entity, so on
                // an update each of them is overwritten, including with default values the client
                // did not set.
                statistic.Name = request.Name;
                statistic.Description = request.Description;
                statistic.Export = request.Export;
                statistic.Overwrite = request.Overwrite;
                statistic.AddToStatId = request.AddToStatId;
                statistic.AddToStat = request.AddToStat;
                statistic.PrintPosition = request.PrintPosition;

                statistic.HourCountMode = request.HourCountMode;
                statistic.FixedHours = request.FixedHours;
                statistic.CountDrive = request.CountDrive;
                statistic.CountLunch = request.CountLunch;
                statistic.CountLeave = request.CountLeave;
                statistic.CountOldLeave = request.CountOldLeave;
                statistic.CountPreviousLeave = request.CountPreviousLeave;
                statistic.CountWorkHours = request.CountWorkHours;
                statistic.CountStatistic = request.CountStatistic;
                statistic.NotCountInWorkObligation = request.NotCountInWorkObligation;
                statistic.CountInDayStatistic = request.CountInDayStatistic;
                statistic.CountInTimeCut = request.CountInTimeCut;
                statistic.CountInStandby = request.CountInStandby;
                statistic.Print = request.Print;
                statistic.ShowInOverview = request.ShowInOverview;
                statistic.ShowInMenus = request.ShowInMenus;
                statistic.ShowInWorkSchedules = request.ShowInWorkSchedules;
                statistic.ShowWorkScheduleStat = request.ShowWorkScheduleStat;
                statistic.ShowWorkScheduleTime = request.ShowWorkScheduleTime;
                statistic.isAbsent = request.isAbsent;
                statistic.isSickness = request.isSickness;
                statistic.isZENDENIAAbsent = request.isZENDENIAAbsent;
                statistic.isZENDENIAOvertime = request.isZENDENIAOvertime;
                statistic.isZENDENIAContinue = request.isZENDENIAContinue;
                statistic.isZENDENIAMinutes = request.isZENDENIAMinutes;
                statistic.PeriodMaxTimeMode = request.PeriodMaxTimeMode;
                statistic.PeriodMaxTime = request.PeriodMaxTime;
                statistic.PeriodMaxOverflowMode = request.PeriodMaxOverflowMode;
                statistic.CountOnlyOnce = request.CountOnlyOnce;
                statistic.decreasePresenceBonus = request.decreasePresenceBonus;
                statistic.StatHoursCounter = request.StatHoursCounter;
                statistic.isConfirmable = request.isConfirmable;
                statistic.isFundExpirable = request.isFundExpirable;
                // The expiry month count is kept only when isFundExpirable is exactly true;
                // otherwise -1 is stored. Example: isFundExpirable false with
                // MonthsUntilExpiration 6 stores -1.
                statistic.MonthsUntilExpiration = request.isFundExpirable == true ? request.MonthsUntilExpiration : -1;
                // Only WorkObligation statistics keep a link to an hours fund; any other counter
                // type stores -1. Example: a WorkObligation statistic sent with UseHoursFundId 12
                // keeps 12, while a Fund statistic sent with 12 stores -1. StatisticDelete relies
                // on this link.
                statistic.UseHoursFundId = request.StatHoursCounter == StatHoursType.WorkObligation ? request.UseHoursFundId : -1;
                statistic.UserEditableInWeeklyView = request.UserEditableInWeeklyView;
                statistic.isWorkPlanStat = request.isWorkPlanStat;
                statistic.StatGroupId = request.StatGroupId;
                statistic.NotCountStatGroupSum = request.NotCountStatGroupSum;
                statistic.InterruptWorkdayStreak = request.InterruptWorkdayStreak;
                statistic.IsNonDefaultLocation = request.IsNonDefaultLocation;
                statistic.IsPresenceAnnounce = request.IsPresenceAnnounce;
                statistic.PeriodRoundType = request.PeriodRoundType;
                statistic.PeriodRoundTime = request.PeriodRoundTime;
                // The colour is stored as the string form of whatever type request.Color has.
                statistic.Color = request.Color.ToString();
                statistic.StatisticStartDate = request.StatisticStartDate;
                statistic.StatisticEndDate = request.StatisticEndDate;
                statistic.DayMaxTimeMode = request.DayMaxTimeMode;
                statistic.DayMaxTime = request.DayMaxTime;
                statistic.DayMaxOverflowMode = request.DayMaxOverflowMode;
                statistic.DayMaxOverflowStatId = request.DayMaxOverflowStatId;
                statistic.DayMaxNotify = request.DayMaxNotify;
                statistic.WeekMaxTimeMode = request.WeekMaxTimeMode;
                statistic.WeekMaxTime = request.WeekMaxTime;
                statistic.WeekMaxOverflowMode = request.WeekMaxOverflowMode;
                statistic.WeekMaxOverflowStatId = request.WeekMaxOverflowStatId;
                statistic.WeekMaxNotify = request.WeekMaxNotify;
                statistic.PeriodMaxTimeMode = request.PeriodMaxTimeMode;
                statistic.PeriodMaxTime = request.PeriodMaxTime;
                statistic.PeriodMaxOverflowMode = request.PeriodMaxOverflowMode;
                statistic.PeriodMaxOverflowStatId = request.PeriodMaxOverflowStatId;
                statistic.PeriodMaxNotify = request.PeriodMaxNotify;
                statistic.YearMaxTimeMode = request.YearMaxTimeMode;
                statistic.YearMaxTime = request.YearMaxTime;
                statistic.YearMaxOverflowMode = request.YearMaxOverflowMode;
                statistic.YearMaxOverflowStatId = request.YearMaxOverflowStatId;
                statistic.YearMaxNotify = request.YearMaxNotify;
                statistic.isAskHoursDefaultWO = request.isAskHoursDefaultWO;
                statistic.InfoType = request.InfoType;
                // An empty IconName keeps the icon already on the entity; any other value, null
                // included, replaces it.
                if (request.IconName != "") statistic.IconName = request.IconName;

                // Enum.Parse matches the name ignoring case and also accepts a numeric string. An
                // unknown, empty or null value throws here, and the catch stores the error text in
                // Message.
                try
                {
                    statistic.StatCalcMode = (StatCalcType)Enum.Parse(typeof(StatCalcType), request.StatCalcType, true);
                }
                catch (Exception e)
                {
                    // The save is not aborted: StatCalcMode keeps the value it already had and the
                    // record is still written. The response can therefore carry both an Id and
                    // this message.
                    result.Message = "StatCalcType not found! " + e.Message;
                }

                // The id returned by the repository is sent back as a string and written to the
                // trace, so for an insert the client learns the new record's id here.
                var newId = StatisticsRepository.UpdateSaveStatistic(statistic);
                result.Id = newId.ToString();

                // The trace action records whether the request updated an existing statistic or
                // inserted a new one.
                if (isUpdate)
                {
                    SaveTraceMessage(ServiceIds.Statistic_Request_Save, TraceAction.Update, typeof(Statistic), newId, "Updated statistic with id: " + newId);
                }
                else
                {
                    SaveTraceMessage(ServiceIds.Statistic_Request_Save, TraceAction.Insert, typeof(Statistic), newId, "Created statistic with id: " + newId);
                }
                return result;
            }
        }


        /// <summary>
        /// Deletes one statistic by request.Id after checking the session, the admin session type
        /// and the Delete right. The rights check runs outside the lock; the fund-usage check and
        /// the delete share one write lock, so no link can be added between them.
        /// </summary>
        [HttpPost]
        [Route("ta/statistics/delete")]
        public StatisticsServiceResponse StatisticDelete(StatisticsServiceRequest request)
        {
            var result = new StatisticsServiceResponse();

            if (!ValidateSession(result)) return result;

            if (!IsAdminSession(result)) return result;

            var adminRights = new List<AdminRight>()
            {
                new AdminRight(AdminRight.ObjectTypeEnum.TA_Settings, AdminRight.ActionsEnum.Delete, AdminRight.MenuActions.MenuTA_Settings_Statistics.ToString())
            };

            if (!checkAdminAnyRights(adminRights))
            {
                result.SetMessageInsufficientRights(-2, AdminRight.ObjectTypeEnum.TA_Settings.ToString(), AdminRight.ActionsEnum.Delete.ToString(), AdminRight.MenuActions.MenuTA_Settings_Statistics.ToString());
                return result;
            }

            using (LockManager.Locker.WriteLock())
            {
                int id = 0;
                id = request.Id;

                // The fetched record is needed only to read its hours counter type and Id for the
                // fund-usage check below.
                var statistic = StatisticsRepository.GetById(id);

                // A Fund statistic cannot be removed while any WorkObligation statistic points to
                // it through UseHoursFundId. Example: deleting fund 12 while statistics A
                // (UseHoursFundId 12) and B (-1) exist returns Status -3 with a message that names
                // only A's Description.
                if (statistic.StatHoursCounter == StatHoursType.Fund)
                {
                    var workObligationStatistics = StatisticsRepository.GetStatistics(StatHoursType.WorkObligation);
                    if (workObligationStatistics.Select(f => f.UseHoursFundId).Contains(statistic.Id))
                    {
                        result.Status = -3;
                        result.Message = "Statistic cannot be deleted, because it is used by: " + string.Join(", ", workObligationStatistics.Where(f => f.UseHoursFundId == statistic.Id).Select(s => s.Description));
                        return result;
                    }
                }

                // Statistics of any other counter type, or funds with no WorkObligation statistic
                // linked to them, are deleted without further checks.
                StatisticsRepository.DeleteStatistic(id);

                SaveTraceMessage(ServiceIds.Statistic_Request_Delete, TraceAction.Delete, typeof(Statistic), id, "Deleted statistic with id:" + id);

                return result;
            }
        }

        /// <summary>
        /// Builds the option lists a client needs for editing a statistic, taken from five enums,
        /// with some members filtered out. There is no session or rights check.
        /// </summary>
        [HttpPost]
        [Route("ta/statistics/gethourcalctypes")]
        public StatHourCountTypesResponse GetStatHourCountTypesList()
        {
            using (LockManager.Locker.UpgradableReadLock())
            {
                var result = new StatHourCountTypesResponse();

                // Enum.GetValues returns one entry per member name, so names that share a numeric
                // value appear more than once; Distinct collapses them. AskHoursCName is then
                // removed from the choices.
                result.StatCalcTypes =
                    Enum.GetValues(typeof(StatHoursCountType)).Cast<StatHoursCountType>().Distinct()
                    .Where(t => t != StatHoursCountType.AskHoursCName).ToList();

                // The two yearly work-hours limit types are left out of the offered max-time
                // types. This list has no Distinct, so any aliased values would stay.
                result.StatMaxTimeTypes =
                    Enum.GetValues(typeof(StatPeriodMaxType)).Cast<StatPeriodMaxType>()
                    .Where(t => t != StatPeriodMaxType.WorkHoursSingleYear && t != StatPeriodMaxType.WorkHoursAdditionalYear).ToList();

                // FundInHours and FundAdd are left out of the offered overflow behaviours.
                result.StatMaxOverflowTypes =
                    Enum.GetValues(typeof(StatPeriodMaxOverflowType)).Cast<StatPeriodMaxOverflowType>()
                    .Where(t => t != StatPeriodMaxOverflowType.FundInHours && t != StatPeriodMaxOverflowType.FundAdd).ToList();

                // Every distinct hours-counter type is offered, including Fund and WorkObligation,
                // which Save and Delete treat specially.
                result.StatHoursCounterTypes =
                    Enum.GetValues(typeof(StatHoursType)).Cast<StatHoursType>().Distinct().ToList();

                // All round types are offered, unfiltered.
                result.StatRoundTypes =
                    Enum.GetValues(typeof(StatPeriodRoundType)).Cast<StatPeriodRoundType>().ToList();

                SaveTraceMessage(ServiceIds.Statistic_Request_GetHourCalcTypes, TraceAction.View, typeof(Statistic));
                return result;
            }
        }

        /// <summary>
        /// Lists every file in the configured icons directory as a path the client can use. There
        /// is no lock, session or rights check, and the order is whatever GetFiles returns. If the
        /// directory does not exist, GetFiles throws and the action fails with that exception.
        /// </summary>
        [HttpPost]
        [Route("ta/statistics/getallstaticons")]
        public GetStatisticsIconsResponse GetAllStatIcons()
        {

            var result = new GetStatisticsIconsResponse();
            result.AllStatIcons = new List<string>();

            var dir = new DirectoryInfo(CodeksConfigManager.StatisticsIconsDirectory);
            var filesDir = dir.GetFiles();
            int n = filesDir.Length;

            // The folder prefix is joined by plain concatenation, so it must carry its own
            // separator. For example, a folder prefix "icons/" and a file "a.png" give
            // "icons/a.png".
            for (int i = 0; i < n; i++) result.AllStatIcons.Add(CodeksConfigManager.StatIconsFolder + filesDir[i].Name);

            SaveTraceMessage(ServiceIds.Statistic_Request_GetAllStatIcons, TraceAction.View, typeof(Statistic));
            return result;
        }

        /// <summary>
        /// Returns all statistics groups. It uses the same three reading rights as
        /// StatisticsGetAll, and they are likewise checked only for admin sessions. Unlike
        /// StatisticsGetAll, this action takes no lock.
        /// </summary>
        [HttpPost]
        [Route("ta/statistics/getstatisticsgroups")]
        public StatisticsServiceGroupsResponse GetStatisticsGroups()
        {
            var result = new StatisticsServiceGroupsResponse();

            var adminRights = new List<AdminRight>()
            {
                new AdminRight(AdminRight.ObjectTypeEnum.TA_Settings, AdminRight.ActionsEnum.Reading, AdminRight.MenuActions.MenuTA_Settings_Statistics.ToString()),
                new AdminRight(AdminRight.ObjectTypeEnum.TA_Settings, AdminRight.ActionsEnum.Reading, AdminRight.MenuActions.MenuTA_Settings_WorkTimeObligatoryList.ToString()),
                new AdminRight(AdminRight.ObjectTypeEnum.TA_Settings, AdminRight.ActionsEnum.Reading, AdminRight.MenuActions.MenuTA_Settings_CountTaxRegulationsList.ToString())
            };

            if (sessionData.SessionType == SessionTypes.Admin)
            {
                if (!checkAdminAnyRights(adminRights))
                {
                    result.SetMessageInsufficientRights(-2, AdminRight.ObjectTypeEnum.TA_Settings.ToString(), AdminRight.ActionsEnum.Reading.ToString(), AdminRight.MenuActions.MenuTA_Settings_Statistics.ToString());
                    return result;
                }
            }

            List<StatisticsGroup> statisticsGroups = StatisticsRepository.GetStatisticsGroups();

            // StatisticsGroups ends up holding the repository's list itself.
            result.StatisticsGroups = new List<StatisticsGroup>();
            result.StatisticsGroups = statisticsGroups;

            SaveTraceMessage(ServiceIds.StatisticsGroup_Request_GetStatisticsGroups, TraceAction.View, typeof(StatisticsGroup));
            return result;
        }

        /// <summary>
        /// Deletes one statistics group after checking the session, the admin session type and the
        /// Delete right. No check is made here for statistics whose StatGroupId still points at the
        /// group.
        /// </summary>
        [HttpPost]
        [Route("ta/statistics/deletestatisticsgroup")]
        public StatisticsServiceGroupsResponse DeleteStatisticsGroup(StatisticsServiceGroupsRequest request)
        {
            var result = new StatisticsServiceGroupsResponse();

            if (!ValidateSession(result)) return result;

            if (!IsAdminSession(result)) return result;

            var adminRights = new List<AdminRight>()
            {
                new AdminRight(AdminRight.ObjectTypeEnum.TA_Settings, AdminRight.ActionsEnum.Delete, AdminRight.MenuActions.MenuTA_Settings_Statistics.ToString())
            };

            if (!checkAdminAnyRights(adminRights))
            {
                result.SetMessageInsufficientRights(-2, AdminRight.ObjectTypeEnum.TA_Settings.ToString(), AdminRight.ActionsEnum.Delete.ToString(), AdminRight.MenuActions.MenuTA_Settings_Statistics.ToString());
                return result;
            }

            // A missing group or Id 0 returns the untouched response, which carries no error
            // status, so the client cannot tell that nothing was deleted.
            if (request.StatisticsGroup == null || request.StatisticsGroup.Id == 0) return result;

            using (LockManager.Locker.WriteLock())
            {
                StatisticsRepository.DeleteStatisticsGroup(request.StatisticsGroup.Id);

                SaveTraceMessage(ServiceIds.StatisticsGroup_Request_Delete, TraceAction.Delete, typeof(StatisticsGroup), request.StatisticsGroup.Id, "Deleted statistics group with id:" + request.StatisticsGroup.Id);
            }

            return result;
        }

        /// <summary>
        /// Inserts or updates a statistics group. Either the Update or the Insert right is enough,
        /// though the refusal message always names Update. Validation runs before the write lock in
        /// this order: group present (-3), Name present (-4), Description present (-6), then Name
        /// unique among other groups (-5).
        /// </summary>
        [HttpPost]
        [Route("ta/statistics/savestatisticsgroup")]
        public StatisticsServiceGroupsResponse SaveStatisticsGroup(StatisticsServiceGroupsRequest request)
        {
            var result = new StatisticsServiceGroupsResponse();

            if (!ValidateSession(result)) return result;

            if (!IsAdminSession(result)) return result;

            var adminRights = new List<AdminRight>()
            {
                new AdminRight(AdminRight.ObjectTypeEnum.TA_Settings, AdminRight.ActionsEnum.Update, AdminRight.MenuActions.MenuTA_Settings_Statistics.ToString()),
                new AdminRight(AdminRight.ObjectTypeEnum.TA_Settings, AdminRight.ActionsEnum.Insert, AdminRight.MenuActions.MenuTA_Settings_Statistics.ToString())
            };

            if (!checkAdminAnyRights(adminRights))
            {
                result.SetMessageInsufficientRights(-2, AdminRight.ObjectTypeEnum.TA_Settings.ToString(), AdminRight.ActionsEnum.Update.ToString(), AdminRight.MenuActions.MenuTA_Settings_Statistics.ToString());
                return result;
            }

            if (request.StatisticsGroup == null)
            {
                result.Status = -3;
                result.Message = "Invalid request parameters";
                return result;
            }

            // Name serves as the group's code and gets the same required-field message keys as a
            // statistic's name.
            if (String.IsNullOrWhiteSpace(request.StatisticsGroup.Name))
            {
                result.Status = -4;
                result.ClientMessage = new List<MessageToTranslate>();
                result.ClientMessage.Add(new MessageToTranslate("am_fd_code", false));
                result.ClientMessage.Add(new MessageToTranslate("am_is_required_field", false));
                return result;
            }

            if (String.IsNullOrWhiteSpace(request.StatisticsGroup.Description))
            {
                result.Status = -6;
                result.ClientMessage = new List<MessageToTranslate>();
                result.ClientMessage.Add(new MessageToTranslate("mm_name", false));
                result.ClientMessage.Add(new MessageToTranslate("am_is_required_field", false));
                return result;
            }

            // The group's own Id is passed with the name, so an existing group can keep its name
            // when it is re-saved.
            if (StatisticsRepository.AnotherStatisticsGroupWithName(request.StatisticsGroup.Name, request.StatisticsGroup.Id))
            {
                result.Status = -5;
                result.ClientMessage = new List<MessageToTranslate>();
                result.ClientMessage.Add(new MessageToTranslate("ta_stat_group_with_code", false));
                result.ClientMessage.Add(new MessageToTranslate(request.StatisticsGroup.Name, true));
                result.ClientMessage.Add(new MessageToTranslate("csm_already_exist", false));
                return result;
            }

            using (LockManager.Locker.WriteLock())
            {
                StatisticsRepository.SaveStatisticsGroup(request.StatisticsGroup);

                // Inserts and updates are both traced as Update, with the Id the request carried.
                SaveTraceMessage(ServiceIds.StatisticsGroup_Request_SaveStatisticsGroup, TraceAction.Update, typeof(StatisticsGroup), request.StatisticsGroup.Id, "Saved statistics group: " + request.StatisticsGroup.Name);
            }

            return result;
        }


        /// <summary>
        /// Returns the reason-to-statistic mappings together with the RazlogiZadrzanosti list from
        /// Sifranti, so the client can show both sides of each mapping. No session or rights check
        /// is made.
        /// </summary>
        [HttpPost]
        [Route("EBol/Statistics/GetAllReasonStatistics")]
        public StatisticsServiceEBolResponse GetAllEBolReasonStatistics()
        {
            using (LockManager.Locker.UpgradableReadLock())
            {
                var result = new StatisticsServiceEBolResponse();

                result.ReasonStatistics = EBolReasonStatisticsRepository.GetEBolReasonStatisticMaps();

                result.RazlogiZadrzanosti = Sifranti.RazlogiZadrzanosti;

                return result;
            }
        }

        /// <summary>
        /// Stores reason-to-statistic mappings for an admin session that holds the Update right on
        /// statistics settings. No trace message is written.
        /// </summary>
        [HttpPost]
        [Route("EBol/Statistics/AddSaveReasonStatistics")]
        public StatisticsServiceEBolResponse AddSaveEBolReasonStatistics(StatisticsServiceEBolRequest request)
        {
            var result = new StatisticsServiceEBolResponse();

            if (!ValidateSession(result)) return result;

            if (!IsAdminSession(result)) return result;

            var adminRights = new List<AdminRight>()
            {
                new AdminRight(AdminRight.ObjectTypeEnum.TA_Settings, AdminRight.ActionsEnum.Update, AdminRight.MenuActions.MenuTA_Settings_Statistics.ToString())
            };

            if (!checkAdminAnyRights(adminRights))
            {
                result.SetMessageInsufficientRights(-2, AdminRight.ObjectTypeEnum.TA_Settings.ToString(), AdminRight.ActionsEnum.Update.ToString(), AdminRight.MenuActions.MenuTA_Settings_Statistics.ToString());
                return result;
            }

            using (LockManager.Locker.WriteLock())
            {
                // A null or empty list returns the response unchanged without calling the
                // repository, which the client cannot tell apart from a successful save.
                if (request.ReasonStatistics != null && request.ReasonStatistics.Count > 0)
                {
                    EBolReasonStatisticsRepository.AddUpdateReasonStatisticMaps(request.ReasonStatistics);
                }

                return result;
            }
        }
    }
}
