/*
 * Clears either the entry time or the exit time of one worktime record and keeps the user's
 * derived data in step. The two public methods differ only in the flags they pass to one shared
 * routine. That routine first finds the record under the global read lock to learn its owner and
 * day. It then checks license and rights, takes the global write lock, the user's object lock and
 * a transaction, and re-reads the record through a navigator. After clearing the fields it saves,
 * recalculates the day, re-runs automatic intervals for past days, recomputes user status and
 * saldo, and writes trace and change-info records. Any exception rolls the transaction back and is
 * rethrown.
 */
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories.TA;
using Fentevo.Application.TA;
using Fentevo.Rest.Shared;
using Fentevo.Rest.Shared.Requests;
using Fentevo.Rest.Shared.Responses;
using System;
using System.Collections.Generic;
using System.Linq;
using Fentevo.Domain.TA;
using Fentevo.Domain;
using Fentevo.Application.Repositories;
using Fentevo.Application.TA.DataTypes;
using Fentevo.DAL;
using Fentevo.DomainMapper;
using Fentevo.FentevoLib.Definitions;
using Fentevo.Models;

namespace Fentevo.Rest.Services.TA.TAEventsEditor
{
    internal partial class TAEventsEditorService : ServiceBase, ITAEventsEditor
    {
        public TAEventsEditorResponse DeleteWorktimeEntry(TAEventsEditorUpdateIntervalRequest request)
        {
            return DeleteWorktimeEntryExit(request, true, false);
        }

        public TAEventsEditorResponse DeleteWorktimeExit(TAEventsEditorUpdateIntervalRequest request)
        {
            return DeleteWorktimeEntryExit(request, false, true);
        }

        /// <summary>
        /// deleteEntry and deleteExit are independent; each public method sets exactly one of them.
        /// </summary>
        private TAEventsEditorResponse DeleteWorktimeEntryExit(TAEventsEditorUpdateIntervalRequest request, bool deleteEntry, bool deleteExit)
        {
            TAEventsEditorResponse response = new TAEventsEditorResponse();

            // This reason check runs before the license and session check, so a missing reason is
            // reported even without a valid session.
            if (TASettings.MandatoryReasonForChanges && string.IsNullOrWhiteSpace(request.ChangeInfo.Notes))
            {
                response.SetMessage(-52, "ta_missing_mandatory_change_reason");
                return response;
            }

            // fetch worktime

            int worktimeId, userId;
            DateTime dateDay;

            using (LockManager.Locker.ReadLock())
            {
                Worktime wt = WorktimesRepository.GetWorktime(request.WorktimeId);
                if (wt == null)
                {
                    response.Status = -38; //UnknownWorktimesId
                    response.Message = "Worktime with id=" + request.WorktimeId + " was not found";
                    return response;
                }

                dateDay = wt.startDay.Date;
                worktimeId = wt.Id;
                userId = wt.UserId;
            }

            // Union removes duplicate ids, and the filter drops non-positive placeholders. For
            // example, UserIds {5}, ForUserId 0 and owner 5 give {5}.
            List<int> userIds = request.UserIds.Union(new[] { request.ForUserId, userId }).Where(id => id > 0).ToList();
            if (checkLicenseAndSession(ref response) == false || checkRights(ref response, AdminRight.ActionsEnum.Edit, dateDay, userIds) == false)
                return response;

            using (LockManager.Locker.WriteLock())
            {
                User user = UsersRepository.GetUser(userId);
                if (user == null)
                {
                    response.Status = -2;
                    response.Message = "Worktime id=" + worktimeId + " user with id=" + userId + " not found";
                    return response;
                }

                using (user.Locker.ObjectWriteLock())
                using (DBManager.dbHelper.GetConnection()) // needs to be connected to database because of bulk delete in Worktimes manager
                using (var t = DBManager.dbHelper.BeginTransaction())
                {

                    try
                    {
                        // The navigator covers only the record's own day, so all recalculation
                        // below is limited to that single day.
                        TAWorktimesNavigator worktimes = new TAWorktimesNavigator(user.Id, dateDay, dateDay);
                        Worktime wt = worktimes.GetById(request.WorktimeId);
                        if (wt == null)
                        {
                            response.Status = -38;
                            response.Message = "Worktime with id=" + request.WorktimeId + " was not found";
                            // This path rolls back explicitly and returns a response; the catch
                            // block handles only exceptions.
                            t.Rollback();
                            return response;
                        }

                        TAChangeInfo changeInfo = FillBasicChangeInfo(request, user);
                        changeInfo.DateFrom = wt.startDay;
                        changeInfo.DateTo = wt.startDay;

                        if (deleteEntry)
                        {
                            // The old value is captured in sortable "s" format before the field is
                            // cleared, so the change info keeps the previous time.
                            changeInfo.Details.Add(new TaChangeInfoDetail()
                            {
                                ChangedProperty = TaChangeProperties.Entry,
                                OldValue = wt.InTime.ToString("s"),
                                NewValue = null,
                            });

                            // A cleared time is stored as default(DateTime) with place 0 and empty
                            // text, and the In/Out changed flag records the manual edit.
                            wt.InTime = default(DateTime);
                            wt.EventInPlaceId = 0;
                            wt.InTimeText = "";
                            wt.InChanged = true;

                            Log("TAEventsEditorService.DeleteWorktimeEntryExit: Delete entry "
                                + "UserId=" + wt.UserId + ", startDay=" + wt.startDay, "", "");
                        }

                        if (deleteExit)
                        {
                            changeInfo.Details.Add(new TaChangeInfoDetail()
                            {
                                ChangedProperty = TaChangeProperties.Exit,
                                OldValue = wt.OutTime.ToString("s"),
                                NewValue = null,
                            });

                            wt.OutTime = default(DateTime);
                            wt.EventOutPlaceId = 0;
                            wt.OutTimeText = "";
                            wt.OutChanged = true;

                            Log("TAEventsEditorService.DeleteWorktimeEntryExit: Delete exit "
                                + "UserId=" + wt.UserId + ", startDay=" + wt.startDay, "", "");
                        }

                        worktimes.Save(wt);

                        TAUtils.RecalculateSum(userId, dateDay, dateDay, false, false, worktimes);

                        DateTime now = DateTime.Now;
                        // Automatic intervals are re-evaluated only for today or earlier days,
                        // never for future dates.
                        if (dateDay <= now.Date)
                            TAUtils.CheckAutomaticIntervals(userId, dateDay, dateDay, false, worktimes);
                        worktimes.RecomputeUserStatus(dateDay, now);

                        // Month locking is not checked here, unlike in ChangeStatPeriod, so the
                        // saldo is rolled forward from the record's month to today regardless of
                        // locks.
                        TAUtils.SetNewSaldoToToday(
                            userId,
                            dateDay.Year,
                            dateDay.Month,
                            checkMonthLocking: false,
                            now: now,
                            navigator: worktimes);

                        // The trace is dated with the request's startDate, not with the worktime's
                        // day.
                        SaveTraceMessage(ServiceIds.TAEventsEditorDeleteEntryExit, TraceAction.Delete, typeof(User), wt.UserId,
                            "Delete entry: " + deleteEntry + ", Delete exit: " + deleteExit +
                            ", Date: " + wt.startDay.ToString(CodeksConfigManager.defaultDateTimeFormats.ShortDatePattern),
                            ServiceTraceTypes.None,
                            request.startDate);

                        TaTraceRerpository.Add(changeInfo);

                        t.Commit();
                    }
                    catch (Exception)
                    {
                        t.Rollback();
                        throw;
                    }
                }
            }

            return response;
        }
    }
}
