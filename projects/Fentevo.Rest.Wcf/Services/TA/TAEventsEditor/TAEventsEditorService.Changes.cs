/*
 * Applies one statistic to every day of a date range for one or more users and saves each user's
 * changed worktimes. The request is checked first: session, rights, the mandatory change reason,
 * the statistic, each user's existence and TA start date, and the statistic's allowed date window.
 * All of this runs under the global write lock. Users are then processed in parallel, each under
 * their own object lock and database transaction. For each user the code rewrites or adds the day
 * records, recalculates sums and saldo, optionally cancels lunch orders, and writes trace and
 * change-info records. Locked periods and overwritten statistics are reported back through the
 * shared response.
 */
using Fentevo.Application;
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.Application.Repositories.Lunch;
using Fentevo.Application.Repositories.TA;
using Fentevo.Application.TA;
using Fentevo.Application.TA.DataTypes;
using Fentevo.DAL;
using Fentevo.Domain;
using Fentevo.Domain.TA;
using Fentevo.DomainMapper;
using Fentevo.FentevoLib;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Utils;
using Fentevo.FentevoLibEX;
using Fentevo.Models;
using Fentevo.Rest.Services.TA;
using Fentevo.Rest.Shared;
using Fentevo.Rest.Shared.Requests;
using Fentevo.Rest.Shared.Responses;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Fentevo.Rest.Services.TA.TAEventsEditor
{
    internal partial class TAEventsEditorService : ServiceBase, ITAEventsEditor
    {
        public TAEventsEditorResponse ChangeStatPeriod(TAEventsEditorUpdateIntervalRequest request)
        {
            TAEventsEditorResponse response = new TAEventsEditorResponse();

            // License and rights checks run before any lock is taken, so a rejected request never
            // blocks other writers.
            if (checkLicenseAndSession(ref response) == false)
                return response;

            // The rights check uses only DateFrom, together with every requested user id.
            if (!checkRights(ref response, AdminRight.ActionsEnum.Edit, request.DateFrom, request.UserIds, true))
                return response;

            // The change reason is required only when the TA setting demands it; whitespace-only
            // notes count as missing.
            if (TASettings.MandatoryReasonForChanges && string.IsNullOrWhiteSpace(request.ChangeInfo.Notes))
            {
                response.SetMessage(-52, "ta_missing_mandatory_change_reason");
                return response;
            }

            // The global write lock is held for the whole operation, including the parallel
            // per-user loop further down, so no other writer runs until every user is finished.
            using (LockManager.Locker.WriteLock())
            {
                // A StatId of 0 means no statistic was chosen. The message is a translation key,
                // marked untranslated so the client resolves it.
                if (request.StatId == 0)
                {
                    response.Status = -5;
                    response.Message = "ta_please_select_statistic";
                    response.Translated = false;
                    return response;
                }

                Statistic s = StatisticsRepository.GetById(request.StatId);
                if (s == null)
                {
                    response.Status = -5;
                    response.Message = "Unknown statistic. StatId=" + request.StatId;
                    return response;
                }

                List<User> userList = new List<User>();
                // Every user is validated before anything is written, so one bad id aborts the
                // whole request with nothing changed. For example, with TAStartDate = 10 March and
                // DateFrom = 5 March, the request returns -17 at once.
                foreach (int id in request.UserIds)
                {
                    User u = UsersRepository.GetUser(id);
                    if (u == null)
                    {
                        response.Status = -2;
                        response.Message = "Unknown user. Id=" + id;
                        return response;
                    }
                    if (request.DateFrom < u.TAStartDate)
                    {
                        response.Status = -17;
                        response.Message = "Date out of range. User=" + u + ", DateFrom=" + request.DateFrom;
                        return response;
                    }
                    // DateTo is checked separately because the range is not checked for order. A
                    // DateTo that falls before DateFrom but still on or after TAStartDate passes
                    // both checks.
                    if (request.DateTo < u.TAStartDate)
                    {
                        response.Status = -17;
                        response.Message = "Date out of range. User=" + u + ", DateTo=" + request.DateTo;
                        return response;
                    }

                    userList.Add(u);
                }

                // Both dates are formatted with the configured short date pattern, and the
                // statistic's name is looked up again for the trace text.
                string traceMessage = "Changes for: " +
                    "date from: " + request.DateFrom.ToString(CodeksConfigManager.defaultDateTimeFormats.ShortDatePattern) + " " +
                    "date to: " + request.DateTo.ToString(CodeksConfigManager.defaultDateTimeFormats.ShortDatePattern) + " " +
                    "statistic: " + StatisticsRepository.GetStatName(request.StatId);

                // With exactly one user, the statistic's date window can be waived for that user.
                // With several users, it is always enforced.
                if (userList.Count == 1)
                {
                    User user = userList[0];
                    if (user != null)
                    {
                        DateTime month = request.DateFrom;
                        // The user's object lock is taken here only to read the year data
                        // consistently; the lock is released before the parallel loop takes it
                        // again.
                        using (user.Locker.ObjectWriteLock())
                        {
                            UserYearData userData = UserSaldoRepository.GetUserYearData(user.Id, month, DateTime.Now);

                            // The window is enforced only when the statistic has both a start and
                            // an end date. It is then skipped only if the global setting is "true"
                            // and the user's year data also allows using old leave after validity
                            // expires; otherwise CheckStatisticLimit decides.
                            if (s.StatisticStartDate != DateTime.MinValue &&
                                s.StatisticEndDate != DateTime.MinValue &&
                                (!string.Equals(SettingsRepository.GetSetting("taAllowOldLeaveUseAfterValidityExpires", "false").Value, "true", StringComparison.OrdinalIgnoreCase) || !userData.AllowOldLeaveAfterValidityExpires))
                            {
                                bool check = StatisticsRepository.CheckStatisticLimit(s, request.DateFrom, request.DateTo);
                                if (!check)
                                {
                                    response.Status = -30;
                                    response.Message = "Statistic can only be used between " + s.StatisticStartDate.ToString("dd.MM.") + " and " + s.StatisticEndDate.ToString("dd.MM.");
                                    return response;
                                }
                            }
                        }

                        // The single-user trace is saved before any worktime is changed, and the
                        // per-user loop saves another trace later.
                        SaveTraceMessage(ServiceIds.TAEventsEditor, TraceAction.Add, typeof(User), user.Id, traceMessage, ServiceTraceTypes.None, request.DateFrom, request.DateTo);
                    }
                }
                else
                {
                    // For several users, the window check and the "Multi user." trace run only
                    // when the statistic has both dates set.
                    if (s.StatisticStartDate != DateTime.MinValue &&
                        s.StatisticEndDate != DateTime.MinValue)
                    {
                        bool check = StatisticsRepository.CheckStatisticLimit(s, request.DateFrom, request.DateTo);
                        if (!check)
                        {
                            response.Status = -30;
                            response.Message = "Statistic can only be used between " + s.StatisticStartDate.ToString("dd.MM.") + " and " + s.StatisticEndDate.ToString("dd.MM.");
                            return response;
                        }

                        SaveTraceMessage(ServiceIds.TAEventsEditor, TraceAction.Add, typeof(User), 0, "Multi user. " + traceMessage, ServiceTraceTypes.None, request.DateFrom, request.DateTo);
                    }
                }

                Log("ChangeStatPeriod: UserIds=(" + String.Join(", ", request.UserIds) + "), " +
                    "StatId=" + request.StatId + ", " +
                    "DateFrom=" + request.DateFrom + ", " +
                    "DateTo=" + request.DateTo, "", "");
                // The degree of parallelism is capped by the configured maximum number of threads.
                OperationParallelData operationData = new OperationParallelData(CodeksConfigManager.MaxParallelThreads);
                // Users are processed in parallel, each in its own connection and transaction. A
                // failure or lock for one user does not roll back the others. The shared response
                // object is written from several threads; its message list is built under a lock.
                Parallel.ForEach(userList, operationData.parallelOptions, user =>
                {
                    using (user.Locker.ObjectWriteLock())
                    {
                        using (DBManager.dbHelper.GetConnection())
                        {
                            using (FentevoTransaction ts = DBManager.dbHelper.BeginTransaction())
                            {
                                // result collects one line per day whose existing real statistic
                                // is overwritten; when it is non-empty, the -16 status is set.
                                List<string> result = new List<string>();
                                TAWorktimesNavigator worktimes = new TAWorktimesNavigator(user.Id, request.DateFrom, request.DateTo);
                                // When month locking is on and the user's month is locked, this
                                // user is skipped before any write. The transaction is disposed
                                // without Commit, and the other users continue.
                                if (sessionData.CheckMonthLocking && TAUtils.IsEditingLocked(user.Id, request.DateFrom))
                                {
                                    lock (response)
                                    {
                                        // The first locked user creates the client message list,
                                        // its header and the -37 status; each later locked user
                                        // only appends their own name line.
                                        if (response.ClientMessage == null)
                                        {
                                            response.Status = -37; //EditingWorktimesLocked
                                            response.ClientMessage = new List<MessageToTranslate>();
                                            response.AddMessagePart(new MessageToTranslate("Period locked for users:" + Environment.NewLine, true));
                                        }
                                        response.AddMessagePart(new MessageToTranslate(user.LastAndFirstName + Environment.NewLine, true));
                                    }
                                    return;
                                }

                                // Each user gets their own change-info record covering the whole
                                // requested range, and one detail is added to it per processed
                                // day.
                                TAChangeInfo changeInfo = FillBasicChangeInfo(request, user);
                                changeInfo.DateFrom = request.DateFrom;
                                changeInfo.DateTo = request.DateTo;

                                // The range includes both ends: DateFrom 1 March and DateTo 3
                                // March process three days. If DateTo is before DateFrom, no day
                                // is processed, but recalculation and trace still run.
                                for (DateTime day = request.DateFrom; day <= request.DateTo; day = day.AddDays(1))
                                {
                                    Worktime wt = worktimes.GetDayInterval(day);


                                    // The three filters are independent and each is opt-in; a
                                    // skipped day adds neither a detail nor a result line.
                                    if (request.onlyIfWorkObligation && worktimes.IsRestday(wt.EventInPlaceId, day, null))
                                        continue; //nemaju povinost
                                    if (request.onlyIfNotHoliday && worktimes.IsHoliday(wt.EventInPlaceId, day, null))
                                        continue; //je svatek
                                    if (request.onlyIfNotWeekend && worktimes.IsWeekend(wt.EventInPlaceId, day, null))
                                        continue; //je vikend

                                    // A secondary statistic adds a new Statistics record for the
                                    // day and leaves the day's existing interval and statistic
                                    // untouched, so its detail has no old value.
                                    if (request.AddSecondaryStatistic)
                                    {
                                        Worktime newWorktime = worktimes.AddDayRecord(wt.startDay, WorktimesRecordType.Statistics);
                                        newWorktime.datasource = WorktimesDataSource.WTDATASRC_EVENTS_UPDATE;
                                        newWorktime.StatId = request.StatId;
                                        newWorktime.StatChanged = true;

                                        // CoverWorkObligation sets HandTime to the day's work
                                        // obligation. Otherwise the requested HandTime is used
                                        // only for statistics that count work hours, and every
                                        // other counting mode gets 0.
                                        if (request.CoverWorkObligation)
                                        {
                                            newWorktime.HandTime = worktimes.GetWorkObligation(wt.EventInPlaceId, day, null);
                                        }
                                        else
                                        {
                                            newWorktime.HandTime = s.HourCountMode == StatHoursCountType.WrkHoursCount ? request.HandTime : 0;
                                        }

                                        worktimes.Save(newWorktime);

                                        TaChangeInfoDetail detail = new TaChangeInfoDetail()
                                        {
                                            ChangedProperty = TaChangeProperties.Statistic,
                                            OldValue = null,
                                            NewValue = s.Name + " " + s.Description
                                        };
                                        changeInfo.Details.Add(detail);
                                    }
                                    else
                                    {
                                        TaChangeInfoDetail detail = new TaChangeInfoDetail()
                                        {
                                            ChangedProperty = TaChangeProperties.Statistic,
                                            OldValue = null,
                                            NewValue = s.Name + " " + s.Description
                                        };
                                        // The not-present, weekend and holiday placeholder
                                        // statistics are not reported as overwritten. Only a real
                                        // statistic that is still found produces a result line and
                                        // an old value.
                                        if (wt.StatId != TASettings.StatisticNotPresent.Id &&
                                            wt.StatId != TASettings.StatisticWeekend.Id &&
                                            wt.StatId != TASettings.StatisticHoliday.Id)
                                        {
                                            Statistic existingStat = StatisticsRepository.GetById(wt.StatId);
                                            if (existingStat != null)
                                            {
                                                result.Add(wt.startDay.ToString("d") + ": " + existingStat.Description + " -> " + s.Description);
                                                detail.OldValue = existingStat.Name + " " + existingStat.Description;
                                            }
                                        }

                                        changeInfo.Details.Add(detail);

                                        // The day's interval itself is overwritten in place,
                                        // marked as an events-editor update, and flagged with
                                        // StatChanged.
                                        wt.datasource = WorktimesDataSource.WTDATASRC_EVENTS_UPDATE;
                                        wt.StatId = request.StatId;
                                        wt.StatChanged = true;

                                        if (request.CoverWorkObligation)
                                        {
                                            wt.HandTime = worktimes.GetWorkObligation(wt.EventInPlaceId, day, null);
                                        }
                                        else
                                        {
                                            wt.HandTime = s.HourCountMode == StatHoursCountType.WrkHoursCount ? request.HandTime : 0;
                                        }
                                        worktimes.Save(wt);
                                    }
                                }

                                // Sums are recalculated for the exact range, and the saldo is
                                // carried from DateFrom's month to today. Both calls reuse the
                                // same navigator, so they see the records just saved.
                                TAUtils.RecalculateSum(
                                    user.Id,
                                    request.DateFrom,
                                    request.DateTo,
                                    sessionData.CheckMonthLocking,
                                    false,
                                    worktimes);

                                TAUtils.SetNewSaldoToToday(
                                    user.Id,
                                    request.DateFrom.Year,
                                    request.DateFrom.Month,
                                    sessionData.CheckMonthLocking,
                                    now: DateTime.Now,
                                    navigator: worktimes);

                                #region remove lunch
                                // Lunch orders are touched only for time-attendance users, only
                                // when the configuration enables it, and only for absence or
                                // presence-announcement statistics.
                                if (user.IsTimeAttendance &&
                                    CodeksConfigManager.RemoveLunchOrdersOnAbsencePresence &&
                                    (s.isAbsent || s.IsPresenceAnnounce))
                                {
                                    List<Domain.Lunch.LunchUserSelectedMeal> menuesList = LunchUserSelectedMealsRepository.GetOrderedMenues(user.Id, request.DateFrom, request.DateTo);
                                    if (menuesList != null && menuesList.Count > 0)
                                    {
                                        //place
                                        List<Place> listLunchPlace = new List<Place>();
                                        // Places and intervals are fetched once per distinct id
                                        // and then matched per meal, instead of being looked up
                                        // again for every meal.
                                        foreach (int id in menuesList.Select(lp => lp.PlaceId).Distinct())
                                        {
                                            listLunchPlace.Add(PlacesRepository.GetPlace(id));
                                        }
                                        //intervals - menu
                                        List<Interval> listLunchMenu = new List<Interval>();
                                        foreach (int id in menuesList.Select(mfp => mfp.IntervalId).Distinct())
                                        {
                                            listLunchMenu.Add(TimetablesRepository.GetInterval(id));
                                        }
                                        //list with days with orders
                                        List<string> listOrders = new List<string>();

                                        // Every selected meal in the range is passed to
                                        // ChangeUserLunch for this user, whatever its status.
                                        foreach (Domain.Lunch.LunchUserSelectedMeal meal in menuesList)
                                        {
                                            if (meal.Status == Domain.Lunch.LunchUserSelectedMeal.LunchStatus.STATUS_ORDERED)
                                            {
                                                listOrders.Add(meal.Date.ToShortDateString());
                                            }

                                            //get place
                                            Place place = listLunchPlace.FirstOrDefault(lp => lp.Id == meal.PlaceId);

                                            //get meal type
                                            Interval menu = listLunchMenu.FirstOrDefault(li => li.Id == meal.IntervalId);

                                            //change
                                            LunchChangesRepository.ChangeUserLunch(meal.Date, place, menu, 0, new List<int>() { user.Id }, 0, 0);
                                        }
                                    }
                                }
                                #endregion

                                // -16 reports that existing statistics were overwritten. The
                                // lists of parallel users are appended, and a -37 status is kept.
                                if (result.Count > 0)
                                {
                                    lock (response)
                                    {
                                        if (response.Status != -37)
                                            response.Status = -16; //EventsEditor_ChangesApplied
                                        response.Message = string.IsNullOrEmpty(response.Message) ? string.Join("\n", result) : response.Message + "\n" + string.Join("\n", result);
                                    }
                                }

                                // This trace is written once per user actually processed, so users
                                // skipped because of a lock get none.
                                SaveTraceMessage(ServiceIds.TAEventsEditor, TraceAction.Add, typeof(User), user.Id, traceMessage, ServiceTraceTypes.EventsEditorAddNewWorktime, request.DateFrom, request.DateTo);

                                TaTraceRerpository.Add(changeInfo);

                                // The commit comes last, so an exception anywhere above leaves
                                // this user's transaction uncommitted while other users'
                                // transactions are unaffected.
                                ts.Commit();
                            }
                        }
                    }
                });
            }
            // The status stays as initialised unless a locked user (-37) or an overwritten
            // statistic (-16) changed it during the loop.
            return response;
        }
    }
}
