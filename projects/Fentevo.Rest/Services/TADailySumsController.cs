/*
 * Exposes POST endpoints that manage daily time-attendance sum settings, their links to
 * timetables, and per-user sum periods. Every endpoint takes the global lock from LockManager and
 * checks the licence (Finance or TimeAttendance) and the caller's rights through
 * CheckLicenseAndRights. It then validates the referenced objects through the repositories, writes
 * inside a FentevoTransaction, records a trace message and commits. Failures fill the
 * TADailySumResponse with a status and message and return it early, before Commit is reached. The
 * period endpoints also lock the affected user and recalculate daily sums over the range by which
 * the period's end date moved.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Fentevo.Application;
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.Application.Repositories.TA;
using Fentevo.Application.TA;
using Fentevo.DAL;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Utils;
using Fentevo.Rest.Controllers;
using Fentevo.Rest.Shared.Responses;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;

namespace Fentevo.Rest.Services
{
    /// <summary>
    /// Each public action is reached at TADailySums/ActionName through the [action] token, and all
    /// of them accept only POST.
    /// </summary>
    [ApiController]
    [Route("TADailySums/[action]")]
    public class TADailySumsController : FentevoWebApiControllerBase
    {
        /// <summary>
        /// Only forwards its own type and the context accessor to the base constructor.
        /// </summary>
        public TADailySumsController(IHttpContextAccessor httpContextAccessor)
            : base(typeof(TADailySumsController), httpContextAccessor)
        {
        }

        /// <summary>
        /// Changes the end date of an existing sum period and its initial and closing counts and
        /// minutes. It then recalculates the sums for the days between the old and new end dates.
        /// Only periods whose setting has the StatisticOutside type are accepted.
        /// </summary>
        [HttpPost]
        public TADailySumResponse SavePeriod(TADailySumRequest request)
        {
            // The global write lock is held across validation and saving, so the checks and the
            // write happen under the same lock the other writing endpoints of this controller
            // take.
            using (LockManager.Locker.WriteLock())
            {
                // On success user, setting and period are all non-null, and the response created
                // inside the check is the one returned on every later path.
                if (!CheckLicenseAndRights(out var response, out Domain.User user, out Domain.TA.TADailySumSetting dailySumSetting, out Domain.TA.TADailySumPeriod dailySumPeriod, request))
                {
                    return response;
                }

                // Any sum type other than StatisticOutside is rejected as out of range, with the
                // type named in the message.
                switch (dailySumSetting.SumType)
                {
                    case Domain.TA.TADailySumType.StatisticOutside:
                        break;
                    default:
                        response.SetMessageArgumentOutOfRange((int)ServiceErrorStatuses.InvalidObject, nameof(Domain.TA.TADailySumSetting.SumType), dailySumSetting.SumType);
                        return response;
                }

                // Runs only when the session asks for month locking, and tests the stored period
                // range, not the requested end date.
                if (sessionData.CheckMonthLocking && TAUtils.IsEditingLocked(user.Id, dailySumPeriod.DateFrom, dailySumPeriod.DateTo))
                {
                    response.SetMessage((int)ServiceErrorStatuses.InvalidObject, "csm_editing_already_locked", false);
                    return response;
                }

                // A requested end before the stored start is rejected, while an end equal to the
                // start is allowed.
                if (request.TADailySumPeriod.DateTo < dailySumPeriod.DateFrom)
                {
                    response.SetMessageArgumentOutOfRange((int)ServiceErrorStatuses.InvalidObject, nameof(Domain.TA.TADailySumPeriod.DateTo), request.TADailySumPeriod?.DateTo);
                    return response;
                }

                // The user's object lock is taken before the transaction opens and released after
                // it is disposed, since stacked using blocks unwind in reverse order.
                using (user.Locker.ObjectWriteLock())
                using (FentevoTransaction tran = DBManager.dbHelper.BeginTransaction())
                {
                    // One timestamp is passed to the initial-value update and to the
                    // recalculation, so both receive the same moment.
                    DateTime now = DateTime.Now;

                    // request.TADailySum is dereferenced without a null check here, so a period
                    // save request must carry it.
                    TADailySumRepository.SetPeriodInitialValues(user, dailySumSetting, dailySumPeriod, request.TADailySum.InitialCount, request.TADailySum.InitialMinutes, request.TADailySum.ClosingCount, request.TADailySum.ClosingMinutes, now);

                    // The old end date is copied before it is overwritten, so the changed range
                    // can still be found after saving.
                    DateTime dateTo = dailySumPeriod.DateTo;
                    // Only the date part of the requested end is stored, so any time of day sent
                    // by the client is dropped.
                    dailySumPeriod.DateTo = request.TADailySumPeriod.DateTo.Date;

                    TADailySumRepository.SavePeriod(user, dailySumSetting, dailySumPeriod);

                    // Recalculation covers the span between the old and new end dates in either
                    // direction. Example: an old end on day 31 and a new end on day 15 gives a
                    // range from day 15 to day 31, and moving from 15 to 31 gives the same range.
                    // An unchanged end date skips recalculation.
                    if (dateTo != dailySumPeriod.DateTo)
                    {
                        DateTime dateFrom = DateTimeUtils.MinOrDefault(dateTo, dailySumPeriod.DateTo);
                        dateTo = DateTimeUtils.MaxOrDefault(dateTo, dailySumPeriod.DateTo);
                        TAUtils.RecalculateDailySums(user, dateFrom, dateTo, now, dailySumSetting.Id);
                    }

                    // The trace text names the statistic or setting and the period's year, as
                    // built by GetMessage.
                    string message = this.GetMessage(dailySumSetting, dailySumPeriod);
                    SaveTraceMessage(ServiceIds.SavePeriodForDailyTASums, TraceAction.Change, typeof(Domain.User), user.Id, message);

                    // Commit is the last step, so an exception from saving, recalculation or
                    // tracing leaves the transaction uncommitted.
                    tran.Commit();
                }

                return response;
            }
        }

        /// <summary>
        /// Lets the repository reset a StatisticOutside period, then recalculates the days between
        /// the end date before and after the reset. Unlike SavePeriod, it reads nothing from the
        /// request beyond the period Id used by the check.
        /// </summary>
        [HttpPost]
        public TADailySumResponse ResetPeriod(TADailySumRequest request)
        {
            using (LockManager.Locker.WriteLock())
            {
                if (!CheckLicenseAndRights(out var response, out Domain.User user, out Domain.TA.TADailySumSetting dailySumSetting, out Domain.TA.TADailySumPeriod dailySumPeriod, request))
                {
                    return response;
                }

                // Same sum type rule as SavePeriod: only StatisticOutside periods may be reset.
                switch (dailySumSetting.SumType)
                {
                    case Domain.TA.TADailySumType.StatisticOutside:
                        break;
                    default:
                        response.SetMessageArgumentOutOfRange((int)ServiceErrorStatuses.InvalidObject, nameof(Domain.TA.TADailySumSetting.SumType), dailySumSetting.SumType);
                        return response;
                }

                // Same month-locking rule as SavePeriod, tested on the stored range.
                if (sessionData.CheckMonthLocking && TAUtils.IsEditingLocked(user.Id, dailySumPeriod.DateFrom, dailySumPeriod.DateTo))
                {
                    response.SetMessage((int)ServiceErrorStatuses.InvalidObject, "csm_editing_already_locked", false);
                    return response;
                }

                using (user.Locker.ObjectWriteLock())
                using (FentevoTransaction tran = DBManager.dbHelper.BeginTransaction())
                {
                    DateTime now = DateTime.Now;

                    // The repository call below may move dailySumPeriod.DateTo in place, and this
                    // copy is what it is compared against afterwards.
                    DateTime dateTo = dailySumPeriod.DateTo;

                    TADailySumRepository.ResetPeriod(user, dailySumSetting, dailySumPeriod, now);

                    // Same min and max range as SavePeriod. If the reset leaves the end date
                    // unchanged, no days are recalculated.
                    if (dateTo != dailySumPeriod.DateTo)
                    {
                        DateTime dateFrom = DateTimeUtils.MinOrDefault(dateTo, dailySumPeriod.DateTo);
                        dateTo = DateTimeUtils.MaxOrDefault(dateTo, dailySumPeriod.DateTo);
                        TAUtils.RecalculateDailySums(user, dateFrom, dateTo, now, dailySumSetting.Id);
                    }

                    string message = GetMessage(dailySumSetting, dailySumPeriod);
                    SaveTraceMessage(ServiceIds.ResetPeriodForDailyTASums, TraceAction.Change, typeof(Domain.User), user.Id, message);

                    tran.Commit();
                }

                return response;
            }
        }

        /// <summary>
        /// Returns all sum settings and all timetable links in one response. Although it only
        /// reads, it demands the ModifyData right on the statistical tasks menu, the same level as
        /// the save endpoints.
        /// </summary>
        [HttpPost]
        public TADailySumResponse GetSettings()
        {
            // Takes the upgradable read lock rather than the write lock, since nothing is written
            // and no transaction is opened.
            using (LockManager.Locker.UpgradableReadLock())
            {
                if (!this.CheckLicenseAndRights(out var response, Domain.AdminRight.ObjectTypeEnum.Service, Domain.AdminRight.ActionsEnum.ModifyData, Domain.AdminRight.MenuActions.ta_manage_statistical_tasks))
                {
                    return response;
                }

                response.TADailySumSettings = TADailySumRepository.GetSettings();
                response.TimetableTADailySumSettings = TADailySumRepository.GetTimetableSettings();

                // No object Id is passed, so the trace records a read of the settings as a whole.
                SaveTraceMessage(ServiceIds.TADailySumSetting, TraceAction.Obtain, typeof(Domain.TA.TADailySumSetting));
                return response;
            }
        }

        /// <summary>
        /// Inserts a setting when its Id is 0 and updates it otherwise. It first checks that an
        /// existing Id is found and that StatisticId fits the sum type. The request's own object is
        /// returned in TADailySumSettings.
        /// </summary>
        [HttpPost]
        public TADailySumResponse SaveSetting(TADailySumRequest request)
        {
            // The transaction is opened before the rights check, so every early return leaves the
            // using block without calling Commit.
            using (LockManager.Locker.WriteLock())
            using (FentevoTransaction tran = DBManager.dbHelper.BeginTransaction())
            {
                TraceAction traceAction;
                Domain.AdminRight.ActionsEnum accessType;
                // A missing setting makes this comparison false, so the request is checked as a
                // change with modify rights. It is then rejected as not found below. An Id of 0
                // means insert and needs the ModifyData level as well.
                if (request.TADailySumSetting?.Id == 0)
                {
                    traceAction = TraceAction.Insert;
                    accessType = Domain.AdminRight.ActionsEnum.ModifyData;
                }
                else
                {
                    traceAction = TraceAction.Change;
                    accessType = Domain.AdminRight.ActionsEnum.ModifyData;
                }

                if (!this.CheckLicenseAndRights(out var response, Domain.AdminRight.ObjectTypeEnum.Service, accessType, Domain.AdminRight.MenuActions.ta_manage_statistical_tasks))
                {
                    return response;
                }

                // Not-found is reported without an Id because no setting object was sent at all.
                if (request.TADailySumSetting == null)
                {
                    response.SetMessageObjectNotFound((int)ServiceErrorStatuses.ObjectNotFound, nameof(Domain.TA.TADailySumSetting));
                    return response;
                }

                // Only updates are checked against the store, and an insert skips this lookup.
                if (request.TADailySumSetting.Id != 0)
                {
                    Domain.TA.TADailySumSetting setting = TADailySumRepository.GetSetting(request.TADailySumSetting.Id);
                    if (setting == null)
                    {
                        response.SetMessageObjectNotFound((int)ServiceErrorStatuses.ObjectNotFound, nameof(Domain.TA.TADailySumSetting), request.TADailySumSetting.Id);
                        return response;
                    }
                }

                // StatisticIncasso and StatisticOutside may reference a statistic, which must then
                // exist, and having none is allowed. CustomSaving must not reference one. Any
                // other type is rejected.
                switch (request.TADailySumSetting.SumType)
                {
                    case Domain.TA.TADailySumType.StatisticIncasso:
                    case Domain.TA.TADailySumType.StatisticOutside:
                        if (request.TADailySumSetting.StatisticId.HasValue)
                        {
                            Domain.Statistic statistic = StatisticsRepository.GetById(request.TADailySumSetting.StatisticId.Value);
                            if (statistic == null)
                            {
                                response.SetMessageObjectNotFound((int)ServiceErrorStatuses.ObjectNotFound, nameof(Domain.Statistic), request.TADailySumSetting.StatisticId);
                                return response;
                            }
                        }

                        break;
                    case Domain.TA.TADailySumType.CustomSaving:
                        if (request.TADailySumSetting.StatisticId.HasValue)
                        {
                            response.SetMessageArgumentOutOfRange((int)ServiceErrorStatuses.InvalidObject, nameof(Domain.TA.TADailySumSetting.StatisticId), request.TADailySumSetting.StatisticId);
                            return response;
                        }

                        break;
                    default:
                        response.SetMessageArgumentOutOfRange((int)ServiceErrorStatuses.InvalidObject, nameof(Domain.TA.TADailySumSetting.SumType), request.TADailySumSetting.SumType);
                        return response;
                }

                // Saved with the current time. The trace below reads the Id from the same request
                // object after this call.
                TADailySumRepository.SaveSetting(request.TADailySumSetting, DateTime.Now);

                response.TADailySumSettings = [request.TADailySumSetting];

                SaveTraceMessage(ServiceIds.TADailySumSetting, traceAction, typeof(Domain.TA.TADailySumSetting), request.TADailySumSetting.Id);

                tran.Commit();
                return response;
            }
        }

        /// <summary>
        /// Deletes a setting only if no timetable uses it, it exists, and the repository's
        /// CheckSetting accepts it. It needs the Delete right instead of ModifyData.
        /// </summary>
        [HttpPost]
        public TADailySumResponse DeleteSetting(TADailySumRequest request)
        {
            using (LockManager.Locker.WriteLock())
            using (FentevoTransaction tran = DBManager.dbHelper.BeginTransaction())
            {
                if (!this.CheckLicenseAndRights(out var response, Domain.AdminRight.ObjectTypeEnum.Service, Domain.AdminRight.ActionsEnum.Delete, Domain.AdminRight.MenuActions.ta_manage_statistical_tasks))
                {
                    return response;
                }

                if (request.TADailySumSetting == null)
                {
                    response.SetMessageObjectNotFound((int)ServiceErrorStatuses.ObjectNotFound, nameof(Domain.TA.TADailySumSetting));
                    return response;
                }

                // The in-use check runs before the existence check, so an Id still linked to
                // timetables is reported as in use even when the setting itself no longer loads.
                List<Domain.TimetableTADailySumSetting> timetableTADailySumSettings = TADailySumRepository.GetTimetableSettingsBySettingId(request.TADailySumSetting.Id);
                if (timetableTADailySumSettings.Count > 0)
                {
                    // The message is a translated key followed by each linked timetable's name on
                    // its own line. Links whose timetable does not load are left out of the list
                    // but still block the delete. Example: two links, one loading and one not,
                    // give the key, a newline and one name.
                    response.Status = (int)ServiceErrorStatuses.ObjectInUse;
                    response.ClientMessage = new List<MessageToTranslate>();
                    response.AddMessagePart(new MessageToTranslate("ta_sum_setting_cannot_be_deleted_used_on"));
                    foreach (Domain.TimetableTADailySumSetting item in timetableTADailySumSettings)
                    {
                        Domain.Timetable timetable = TimetablesRepository.Get(item.TimetableId);
                        if (timetable != null)
                        {
                            response.AddMessagePart(new MessageToTranslate(Environment.NewLine, true));
                            response.AddMessagePart(new MessageToTranslate(timetable.Name, true));
                        }
                    }

                    return response;
                }

                Domain.TA.TADailySumSetting setting = TADailySumRepository.GetSetting(request.TADailySumSetting.Id);
                if (setting == null)
                {
                    response.SetMessageObjectNotFound((int)ServiceErrorStatuses.ObjectNotFound, nameof(Domain.TA.TADailySumSetting), request.TADailySumSetting.Id);
                    return response;
                }

                // A false result from CheckSetting blocks deletion with the message key about
                // manual changes.
                if (!TADailySumRepository.CheckSetting(request.TADailySumSetting))
                {
                    response.SetMessage((int)ServiceErrorStatuses.CannotBeDeleted, "ta_sum_setting_cannot_be_deleted_due_to_manual_changes");
                    return response;
                }

                // The request object, not the loaded one, is passed to the repository and echoed
                // back.
                TADailySumRepository.DeleteSetting(request.TADailySumSetting);

                response.TADailySumSettings = [request.TADailySumSetting];

                SaveTraceMessage(ServiceIds.TADailySumSetting, TraceAction.Delete, typeof(Domain.TA.TADailySumSetting), request.TADailySumSetting.Id);

                tran.Commit();
                return response;
            }
        }

        /// <summary>
        /// Links a sum setting to a time-attendance timetable, or updates an existing link. An
        /// insert for a timetable and setting pair that is already linked returns the existing link
        /// instead of adding a second one.
        /// </summary>
        [HttpPost]
        public TADailySumResponse SaveTimetableSetting(TADailySumRequest request)
        {
            using (LockManager.Locker.WriteLock())
            using (FentevoTransaction tran = DBManager.dbHelper.BeginTransaction())
            {
                TraceAction traceAction;
                Domain.AdminRight.ActionsEnum accessType;
                // Same insert-or-change rule as SaveSetting. An Id of 0 is an insert needing the
                // ModifyData level as well.
                if (request.TimetableTADailySumSetting?.Id == 0)
                {
                    traceAction = TraceAction.Insert;
                    accessType = Domain.AdminRight.ActionsEnum.ModifyData;
                }
                else
                {
                    traceAction = TraceAction.Change;
                    accessType = Domain.AdminRight.ActionsEnum.ModifyData;
                }

                if (!this.CheckLicenseAndRights(out var response, Domain.AdminRight.ObjectTypeEnum.Service, accessType, Domain.AdminRight.MenuActions.ta_manage_statistical_tasks))
                {
                    return response;
                }

                if (request.TimetableTADailySumSetting == null)
                {
                    response.SetMessageObjectNotFound((int)ServiceErrorStatuses.ObjectNotFound, nameof(Domain.TimetableTADailySumSetting));
                    return response;
                }

                if (request.TimetableTADailySumSetting.Id != 0)
                {
                    Domain.TimetableTADailySumSetting timetableSetting = TADailySumRepository.GetTimetableSetting(request.TimetableTADailySumSetting.Id);
                    if (timetableSetting == null)
                    {
                        response.SetMessageObjectNotFound((int)ServiceErrorStatuses.ObjectNotFound, nameof(Domain.TimetableTADailySumSetting), request.TimetableTADailySumSetting.Id);
                        return response;
                    }
                }
                else
                {
                    // Searches the timetable's links for one with the same setting Id. When one is
                    // found it is returned with no save, no trace and no commit, and the response
                    // keeps its default status.
                    Domain.TimetableTADailySumSetting timetableSetting = TADailySumRepository.GetTimetableSettingsByTimetableId(request.TimetableTADailySumSetting.TimetableId).Find(delegate (Domain.TimetableTADailySumSetting ts) { return ts.TADailySumSettingId == request.TimetableTADailySumSetting.TADailySumSettingId; });
                    if (timetableSetting != null)
                    {
                        response.TimetableTADailySumSettings = [timetableSetting];
                        return response;
                    }
                }

                // Timetable and setting existence, and the timetable's IsTimeAttendance flag, are
                // checked for both inserts and updates.
                Domain.Timetable timetable = TimetablesRepository.Get(request.TimetableTADailySumSetting.TimetableId);
                if (timetable == null)
                {
                    response.SetMessageObjectNotFound((int)ServiceErrorStatuses.ObjectNotFound, nameof(Domain.Timetable), request.TimetableTADailySumSetting.TimetableId);
                    return response;
                }

                if (!timetable.IsTimeAttendance)
                {
                    response.SetMessageArgumentOutOfRange((int)ServiceErrorStatuses.InvalidObject, nameof(Domain.Timetable.IsTimeAttendance), timetable.IsTimeAttendance);
                    return response;
                }

                Domain.TA.TADailySumSetting setting = TADailySumRepository.GetSetting(request.TimetableTADailySumSetting.TADailySumSettingId);
                if (setting == null)
                {
                    response.SetMessageObjectNotFound((int)ServiceErrorStatuses.ObjectNotFound, nameof(Domain.TA.TADailySumSetting), request.TimetableTADailySumSetting.TADailySumSettingId);
                    return response;
                }

                // The response holds whatever list the repository returns, not the request object.
                response.TimetableTADailySumSettings = TADailySumRepository.SaveTimetableSetting(request.TimetableTADailySumSetting);

                // The trace is recorded against the timetable type and the timetable's Id, not the
                // link's Id.
                SaveTraceMessage(ServiceIds.TimetableTADailySumSetting, traceAction, typeof(Domain.Timetable), request.TimetableTADailySumSetting.TimetableId);

                tran.Commit();
                return response;
            }
        }

        /// <summary>
        /// Removes one timetable link by Id, with the Delete right. Only the link's existence is
        /// checked, and unlike DeleteSetting there is no in-use check.
        /// </summary>
        [HttpPost]
        public TADailySumResponse DeleteTimetableSetting(TADailySumRequest request)
        {
            using (LockManager.Locker.WriteLock())
            using (FentevoTransaction tran = DBManager.dbHelper.BeginTransaction())
            {
                if (!this.CheckLicenseAndRights(out var response, Domain.AdminRight.ObjectTypeEnum.Service, Domain.AdminRight.ActionsEnum.Delete, Domain.AdminRight.MenuActions.ta_manage_statistical_tasks))
                {
                    return response;
                }

                if (request.TimetableTADailySumSetting == null)
                {
                    response.SetMessageObjectNotFound((int)ServiceErrorStatuses.ObjectNotFound, nameof(Domain.TimetableTADailySumSetting));
                    return response;
                }

                Domain.TimetableTADailySumSetting timetableSetting = TADailySumRepository.GetTimetableSetting(request.TimetableTADailySumSetting.Id);
                if (timetableSetting == null)
                {
                    response.SetMessageObjectNotFound((int)ServiceErrorStatuses.ObjectNotFound, nameof(Domain.TimetableTADailySumSetting), request.TimetableTADailySumSetting.Id);
                    return response;
                }

                // The request object is deleted and returned, and the loaded copy only proves that
                // the Id exists.
                TADailySumRepository.DeleteTimetableSetting(request.TimetableTADailySumSetting);

                response.TimetableTADailySumSettings = [request.TimetableTADailySumSetting];

                SaveTraceMessage(ServiceIds.DeleteTimetableTADailySum, TraceAction.Delete, typeof(Domain.Timetable), request.TimetableTADailySumSetting.TimetableId);

                tran.Commit();
                return response;
            }
        }

        /// <summary>
        /// Builds the trace text. It starts from the setting's ToString and is replaced by the
        /// statistic's description when the setting references a statistic that loads. The period's
        /// start year is then appended in parentheses. Example: a description of Outside work and a
        /// period starting in year N give "Outside work (N)".
        /// </summary>
        private string GetMessage(Domain.TA.TADailySumSetting dailySumSetting, Domain.TA.TADailySumPeriod dailySumPeriod)
        {
            string message = dailySumSetting.ToString();
            if (dailySumSetting.StatisticId.HasValue)
            {
                Domain.Statistic statistic = StatisticsRepository.GetById(dailySumSetting.StatisticId.Value);
                if (statistic != null)
                {
                    message = statistic.Description;
                }
            }

            message += " (" + dailySumPeriod.DateFrom.Year + ")";
            return message;
        }

        /// <summary>
        /// Validates a period request in this order: licence, period, its setting, its user, then
        /// the caller's time-attendance modify right on that user. Out values not yet found stay null
        /// when it returns false.
        /// </summary>
        private bool CheckLicenseAndRights(out TADailySumResponse response, [NotNullWhen(true)] out Domain.User user, [NotNullWhen(true)] out Domain.TA.TADailySumSetting dailySumSetting, [NotNullWhen(true)] out Domain.TA.TADailySumPeriod dailySumPeriod, TADailySumRequest request)
        {
            // Out parameters must be assigned on every return path, so all three start as null and
            // are filled one by one as each lookup succeeds.
            user = null;
            dailySumSetting = null;
            dailySumPeriod = null;

            // CheckLicense also creates the response, so it has to run first, and every later
            // failure writes into that same object.
            if (!CheckLicense(out response))
            {
                return response.SetMessageInvalidLicense((int)ServiceErrorStatuses.InvalidLicense);
            }

            if (request.TADailySumPeriod == null)
            {
                return response.SetMessageObjectNotFound((int)ServiceErrorStatuses.ObjectNotFound, nameof(Domain.TA.TADailySumPeriod));
            }

            // Only the period Id is taken from the request here. The setting and the user are then
            // loaded from the stored period, not from the request.
            dailySumPeriod = TADailySumRepository.GetPeriod(request.TADailySumPeriod.Id);
            if (dailySumPeriod == null)
            {
                return response.SetMessageObjectNotFound((int)ServiceErrorStatuses.ObjectNotFound, nameof(Domain.TA.TADailySumPeriod), request.TADailySumPeriod.Id);
            }

            dailySumSetting = TADailySumRepository.GetSetting(dailySumPeriod.TADailySumSettingId);
            if (dailySumSetting == null)
            {
                return response.SetMessageObjectNotFound((int)ServiceErrorStatuses.ObjectNotFound, nameof(Domain.TA.TADailySumSetting), dailySumPeriod.TADailySumSettingId);
            }

            user = UsersRepository.GetUser(dailySumPeriod.UserId);
            if (user == null)
            {
                return response.SetMessageObjectNotFound((int)ServiceErrorStatuses.ObjectNotFound, nameof(Domain.User), dailySumPeriod.UserId);
            }

            // The right is checked for the period's owner, not against the statistical tasks menu
            // that the setting endpoints use.
            if (!HasTimeAttendanceRight(user, Domain.AdminRight.ActionsEnum.ModifyData))
            {
                return response.SetMessageInsufficientRights((int)ServiceErrorStatuses.MissingRight, nameof(Domain.User), Domain.AdminRight.ActionsEnum.ModifyData.ToString(), user.Id.ToString());
            }

            return true;
        }

        /// <summary>
        /// Checks the licence, then a right given by object type, action and the menu enum's name
        /// as a string.
        /// </summary>
        private bool CheckLicenseAndRights(out TADailySumResponse response, Domain.AdminRight.ObjectTypeEnum type, Domain.AdminRight.ActionsEnum action, Domain.AdminRight.MenuActions menu)
        {
            if (!CheckLicense(out response))
            {
                return response.SetMessageInvalidLicense((int)ServiceErrorStatuses.InvalidLicense);
            }

            if (!HasRight(type, action, menu.ToString()))
            {
                return response.SetMessageInsufficientRights((int)ServiceErrorStatuses.MissingRight, type.ToString(), action.ToString(), menu.ToString());
            }

            return true;
        }

        /// <summary>
        /// Always creates a fresh response. The check passes when either the Finance or the
        /// TimeAttendance licence is present, and fails only when both are missing.
        /// </summary>
        private bool CheckLicense(out TADailySumResponse response)
        {
            response = new TADailySumResponse();

            if (!CodeksConfigManager.haveLicense(LicenseSettingsIds.Finance) && !CodeksConfigManager.haveLicense(LicenseSettingsIds.TimeAttendance))
            {
                return response.SetMessageInvalidLicense((int)ServiceErrorStatuses.InvalidLicense);
            }

            return true;
        }
    }
}
