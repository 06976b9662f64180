/*
 * Provides endpoints under ta/userssaldo that edit users' saldo records and their monthly
 * statistic sums (fonds). Every endpoint first checks the license and session, then runs
 * checkRights for each affected user: the user must exist, the month must not be locked and the
 * caller needs the time attendance right. Changes are made under the global write lock and then
 * each user's object write lock. The batch endpoints open and commit one database transaction per
 * user, so earlier users stay saved if a later one fails. Each change writes a per-user trace
 * record, and each endpoint adds a summary trace at the end. The fond endpoints recompute the
 * requested month's first day afterwards.
 */
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.Application.Repositories.TA;
using Fentevo.Application.TA;
using Fentevo.Application.TA.DataTypes;
using Fentevo.DAL;
using Fentevo.Domain;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Logger;
using Fentevo.Rest.Controllers;
using Fentevo.Rest.Shared.Responses;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Fentevo.Rest.Services.UsersSaldo
{
    [ApiController]
    [Route("ta/userssaldo")]
    public class UserSaldoController : FentevoWebApiControllerBase
    {
        public UserSaldoController(IHttpContextAccessor httpContextAccessor) : base(typeof(UserSaldoController), httpContextAccessor)
        {
        }

        /// <summary>
        /// Adds the caller's session type and username to each message, or "Unauthorized access"
        /// when there is no session data, and logs it at Information level.
        /// </summary>
        private void Log(string message, string parameters = "")
        {
            var seesionData = sessionData;
            var sessionInfo = seesionData != null ? seesionData.SessionType.ToString() + ": " + seesionData.Username : "Unauthorized access";
            log.LogMessage(Message.Information, message + " [" + sessionInfo + "]", parameters);
        }

        [HttpPost]
        [Route("saveusersleave")]
        public UsersSaldoServiceResponse SaveUsersLeave(UsersSaldoServiceRequest request)
        {
            // The whole batch, including the rights checks, runs under the global write lock.
            using (LockManager.Locker.WriteLock())
            {
                var response = new UsersSaldoServiceResponse();
                // Rights are checked against 31 December of the earliest year in the batch, with
                // year data included; entries for years Y and Y+1 are checked at the end of Y. An
                // empty UserSaldo list makes Min throw before any check runs.
                var forDate = request.UserSaldo.Select(s => new DateTime(s.ForYear, 12, 31)).Min();
                var userIds = request.UserSaldo.Select(s => s.UserId).ToList();
                // Rights are checked only when license and session pass, and whichever check fails
                // fills in the response's status and message.
                if (!checkLicenseAndSession(ref response) || !checkRights(ref response, forDate, userIds, checkYearData: true))
                {
                    return response;
                }
                var entryDate = DateTime.Now;
                foreach (var userSaldo in request.UserSaldo)
                {
                    Log("TAEventsEditorService.SaveUsersLeave: UserId=" + userSaldo.UserId + ", Year=" + userSaldo.ForYear + ", Month=" + userSaldo.Month, "");

                    // checkRights has already confirmed that every user id in the batch exists.
                    var user = UsersRepository.GetUser(userSaldo.UserId);
                    // The per-user object lock is taken before the transaction opens, and the
                    // transaction is committed only after the update, the saldo propagation and
                    // the trace; an exception before Commit skips it.
                    using (user.Locker.ObjectWriteLock())
                        using (var transaction = DBManager.dbHelper.BeginTransaction())
                        {
                            // The record is read with month 0 rather than the entry's Month, so
                            // leave and limits are edited on the user's record for the year.
                            var dbUserSaldo = UserSaldoRepository.GetUserSaldoForMonth(user.Id, userSaldo.ForYear,0, false,false);
                            // Each request flag picks one field to copy, and fields whose flag is
                            // false keep their database value, so one request can change a subset
                            // of fields for every user.
                            if (request.isLeave)
                            {
                                dbUserSaldo.Leave = userSaldo.Leave;
                            }
                            if (request.isOldLeave)
                            {
                                dbUserSaldo.OldLeave = userSaldo.OldLeave;
                            }
                            if (request.isTotalLeave)
                            {
                                dbUserSaldo.TotalLeave = userSaldo.TotalLeave;
                            }

                            if (request.isMaxPlus)
                            {
                                // The request value is multiplied by 60, so 8 becomes 480.
                                dbUserSaldo.Plus = userSaldo.Plus * 60; // In database is in minutes
                            }
                            if (request.isCanNegativePlus)
                            {
                                dbUserSaldo.CanNegativePlus = userSaldo.CanNegativePlus;
                            }
                            if (request.isEnableSaldoTransferCut)
                            {
                                dbUserSaldo.EnableSaldoTransferCut = userSaldo.EnableSaldoTransferCut;
                            }
                            if (request.isMaxOvertime)
                            {
                                dbUserSaldo.Overtime = userSaldo.Overtime * 60; // In database is in minutes
                            }
                            if (request.isMaxStimulation)
                            {
                                dbUserSaldo.Stimulation = userSaldo.Stimulation * 60; // In database is in minutes
                            }
                            if (request.isMaxMonthyPlus)
                            {
                                dbUserSaldo.MonthlyPlus = userSaldo.MonthlyPlus * 60; // In database is in minutes
                            }
                            if (request.isAllowedOldLeaveAfterExpired)
                            {
                                dbUserSaldo.AllowOldLeaveAfterExpired = userSaldo.AllowOldLeaveAfterExpired;
                            }
                            UserSaldoRepository.Update(dbUserSaldo);

                            // After the yearly record is updated, the change is carried forward
                            // from the entry's year and month using the current time.
                            TAUtils.SetNewSaldoToToday(userSaldo.UserId, userSaldo.ForYear, userSaldo.Month, true, DateTime.Now);
                            SaveTraceMessage(ServiceIds.SAVE_USER_SALDOS, TraceAction.Edit, typeof(User), userSaldo.UserId, "Updated leave for month: " + userSaldo.Month + ", year: " + userSaldo.ForYear, ServiceTraceTypes.Record);
                            transaction.Commit();
                        }
                }
                // One summary trace with id 0 is written after all users are processed.
                SaveTraceMessage(ServiceIds.SAVE_USER_SALDOS, TraceAction.Edit, typeof(Domain.TA.UserSaldo), 0, null);
                return response;
            }
        }

        [HttpPost]
        [Route("saveusersovertimeplus")]
        public UsersSaldoServiceResponse SaveUsersOvertimePlus(UsersSaldoServiceRequest request)
        {
            using (LockManager.Locker.WriteLock())
            {
                var response = new UsersSaldoServiceResponse();
                // Rights are checked for the first day of the earliest year and month in the
                // batch, without year data. A Month outside 1 to 12 makes the DateTime constructor
                // throw.
                var forDate = request.UserSaldo.Select(s => new DateTime(s.ForYear, s.Month, 1)).Min();
                var userIds = request.UserSaldo.Select(s => s.UserId).ToList();
                if (!checkLicenseAndSession(ref response) || !checkRights(ref response, forDate, userIds, checkYearData: false))
                {
                    return response;
                }

                foreach (var userSaldo in request.UserSaldo)
                {
                    var user = UsersRepository.GetUser(userSaldo.UserId);
                    // A missing user is logged and skipped so the rest of the batch still runs.
                    if (user == null)
                    {
                        Log("TAEventsEditorService.SaveUsersOvertimePlus: User missing!", "UserId=" + userSaldo.UserId);
                        continue;
                    }
                    using (user.Locker.ObjectWriteLock())
                        using (var transaction = DBManager.dbHelper.BeginTransaction())
                        {
                            Log("TAEventsEditorService.SaveUsersOvertimePlus: UserId=" + userSaldo.UserId + ", Year=" + userSaldo.ForYear + ", Month=" + userSaldo.Month, "");
                            // The session's CheckMonthLocking setting is passed through so the
                            // repository applies the same month locking rule.
                            UserSaldoRepository.SaveUsersOvertimePlus(userSaldo, sessionData.CheckMonthLocking);
                            SaveTraceMessage(ServiceIds.SAVE_USER_OVERTIME_PLUS, TraceAction.Edit, typeof(User), userSaldo.UserId, "Saved overtime for month: " + userSaldo.Month + ", year: " + userSaldo.ForYear, ServiceTraceTypes.Record);
                            transaction.Commit();
                        }
                }
                SaveTraceMessage(ServiceIds.SAVE_USER_OVERTIME_PLUS, TraceAction.Edit, typeof(Domain.TA.UserSaldo), 0, null);
                return response;
            }
        }

        [HttpPost]
        [Route("resetsaldovalue")]
        public UsersSaldoServiceResponse ResetUsersSaldo(UsersSaldoServiceResetRequest request)
        {
            using (LockManager.Locker.WriteLock())
            {
                var response = new UsersSaldoServiceResponse();
                // When leave is not reset, checkYearData is false and rights for the month are
                // enough.
                var resetLeave = request.SaldoPropertyNames.Contains("leave") || request.SaldoPropertyNames.Contains("oldleave"); // Resetting leave recomputes whole year! Checks if same rights as for overall recomputing are required
                if (!checkLicenseAndSession(ref response) || !checkRights(ref response, new DateTime(request.ForYear, request.Month, 1), request.UserIds, resetLeave))
                {
                    return response;
                }

                // One timestamp is shared by every user reset in this batch.
                DateTime entryDate = DateTime.Now;
                foreach (int userId in request.UserIds)
                {
                    var user = UsersRepository.GetUser(userId);
                    if (user == null)
                    {
                        Log("TAEventsEditorService.ResetUsersSaldo: User missing!", "UserId=" + userId);
                        continue;
                    }
                    using (user.Locker.ObjectWriteLock())
                        using (var transaction = DBManager.dbHelper.BeginTransaction())
                        {
                            Log("TAEventsEditorService.ResetUsersSaldo: UserId=" + userId + ", Year=" + request.ForYear + ", Month=" + request.Month, "");
                            UserSaldoRepository.ResetUsersSaldo(user, request.ForYear, request.Month, request.SaldoPropertyNames, sessionData.CheckMonthLocking, entryDate);
                            SaveTraceMessage(ServiceIds.RESET_USER_SALDOS, TraceAction.Edit, typeof(User), userId, "Reset saldo for month: " + request.Month + ", year: " + request.ForYear, ServiceTraceTypes.Record);
                            transaction.Commit();
                        }
                }
                SaveTraceMessage(ServiceIds.RESET_USER_SALDOS, TraceAction.Edit, typeof(Domain.TA.UserSaldo), 0, null);
                return response;
            }
        }

        [HttpPost]
        [Route("resetinitialfondvalue")]
        public UsersSaldoServiceResponse ResetInitialFondValue(UserSaldoServiceFondRequest request)
        {
            // Unlike the batch endpoints, the user is checked and the rights are verified before
            // the global write lock is taken.
            var response = new UsersSaldoServiceResponse();
            // Month must be 1 to 12 and Year valid, or the DateTime constructor throws before any
            // check.
            var forDate = new DateTime(request.Year, request.Month, 1);

            var user = UsersRepository.GetUser(request.ForUser);
            if (user == null)
            {
                response.Status = ErrorState.USER_NOT_FOUND;
                response.Message = "Unknown user. Id=" + request.ForUser;
                return response;
            }

            if (!checkLicenseAndSession(ref response) || !checkRights(ref response, forDate, user.Id))
            {
                return response;
            }

            using (LockManager.Locker.WriteLock())
            {
                using (user.Locker.ObjectWriteLock())
                {
                    var dbFond = MonthlyStatisticSumRepository.GetMonthlyStatisticSumById(request.FondId);

                    // The fond is reset only when it belongs to this user and to the requested
                    // year and month; otherwise nothing changes, but the trace below is still
                    // written and the response still reports success.
                    if (dbFond != null && dbFond.UserId == user.Id && dbFond.Year == request.Year && dbFond.Month == request.Month)
                    {
                        // Clearing the flag and value removes the hand-entered starting amount, so
                        // the recompute can derive it again.
                        dbFond.IsHandFromPrevious = false;
                        dbFond.HandFromPrevious = 0;
                        MonthlyStatisticSumRepository.Save(dbFond);

                        var dbStat = StatisticsRepository.GetById(dbFond.StatId);
                        SaveTraceMessage(ServiceIds.RESET_INITIAL_FOND_VALUE, TraceAction.Edit, typeof(User), user.Id, "Reset fond " + dbStat.Name + " for month:" + dbFond.Month + ", year" + dbFond.Year, ServiceTraceTypes.Record);
                        // The recompute covers only the first day of the requested month and keeps
                        // manual entries (no skip, overwrite or delete).
                        var recomputeInput = new RecomputeInputInfo()
                        {
                            CallerSessionData = sessionData,
                            UserId = user.Id,
                            StartDay = forDate,
                            EndDay = forDate,
                            SkipManual = false,
                            OverwriteManual = false,
                            DeleteManual = false,
                            CheckMonthLocking = sessionData.CheckMonthLocking,
                            WorktimesNavigator = new TAWorktimesNavigator(request.ForUser, forDate, forDate)
                        };
                        TAUtils.Recompute(recomputeInput);
                    }
                }

                // This trace is written whether or not a fond was reset.
                SaveTraceMessage(ServiceIds.RESET_INITIAL_FOND_VALUE, TraceAction.Edit, typeof(Domain.TA.MonthlyStatisticSum), request.FondId, "Fond value was reset");
                return response;
            }
        }

        [HttpPost]
        [Route("saveinitialfondvalue")]
        public UsersSaldoServiceResponse SaveInitialFondValues(UserSaldoServiceFondRequest request)
        {
            var response = new UsersSaldoServiceResponse();
            var user = UsersRepository.GetUser(request.ForUser);
            if (user == null)
            {
                response.Status = ErrorState.USER_NOT_FOUND;
                response.Message = "Unknown user. Id=" + request.ForUser;
                return response;
            }

            var forDate = new DateTime(request.Year, request.Month, 1);

            if (!checkLicenseAndSession(ref response) || !checkRights(ref response, forDate, user.Id))
            {
                return response;
            }

            using (LockManager.Locker.WriteLock())
            {
                using (user.Locker.ObjectWriteLock())
                {
                    // Each submitted sum is loaded by id, and only sums owned by this user are
                    // considered.
                    foreach (var newFond in request.StatisticSums)
                    {
                        var dbFond = MonthlyStatisticSumRepository.GetMonthlyStatisticSumById(newFond.Id);
                        if (dbFond != null && dbFond.UserId == user.Id)
                        {
                            // The condition holds when either the flag or the value differs: a
                            // stored (true, 5) with a new (true, 5) is skipped, while a new (true,
                            // 7) or (false, 5) is saved and traced.
                            if ((dbFond.IsHandFromPrevious != newFond.IsHandFromPrevious) || (dbFond.IsHandFromPrevious == newFond.IsHandFromPrevious && dbFond.HandFromPrevious != newFond.HandFromPrevious))
                            {
                                dbFond.IsHandFromPrevious = newFond.IsHandFromPrevious;
                                dbFond.HandFromPrevious = newFond.HandFromPrevious;
                                MonthlyStatisticSumRepository.Save(dbFond);

                                var dbStat = StatisticsRepository.GetById(dbFond.StatId);
                                SaveTraceMessage(ServiceIds.SAVE_INITIAL_FOND_VALUE, TraceAction.Edit, typeof(User), user.Id, "Set start value for fond " + dbStat.Name + " for month:" + dbFond.Month + ", year" + dbFond.Year, ServiceTraceTypes.Record);
                            }
                        }
                    }

                    SaveTraceMessage(ServiceIds.SAVE_INITIAL_FOND_VALUE, TraceAction.Edit, typeof(User), user.Id, null);
                    // The recompute runs even if no sum was changed.
                    var recomputeInput = new RecomputeInputInfo()
                    {
                        CallerSessionData = sessionData,
                        UserId = user.Id,
                        StartDay = forDate,
                        EndDay = forDate,
                        SkipManual = false,
                        OverwriteManual = false,
                        DeleteManual = false,
                        CheckMonthLocking = sessionData.CheckMonthLocking,
                        WorktimesNavigator = new TAWorktimesNavigator(request.ForUser, forDate, forDate)
                    };
                    TAUtils.Recompute(recomputeInput);

                    return response;
                }
            }
        }

        /// <summary>
        /// Fails when neither the CheckStore nor the CheckPatrol module is licensed; with at least
        /// one licensed, it then requires a valid session for the request's session id.
        /// </summary>
        bool checkLicenseAndSession(ref UsersSaldoServiceResponse response)
        {
            if (!CodeksConfigManager.haveLicense((int)LicenseConstants.Module.CheckStore, (int)LicenseConstants.Submodule.None) &&
                !CodeksConfigManager.haveLicense((int)LicenseConstants.Module.CheckPatrol, (int)LicenseConstants.Submodule.None))
            {
                response.Status = ErrorState.INVALID_LICENSE;
                response.Message = "Invalid license";
                return false;
            }

            if (SessionManager.CheckAnySessionStatus(GetSessionId()) != ErrorState.NO_ERROR)
            {
                response.Status = ErrorState.INVALID_SESSION;
                response.Message = "Invalid session";
                return false;
            }

            return true;
        }

        /// <summary>
        /// Single-user form used by the fond endpoints; it checks month rights without year data.
        /// </summary>
        bool checkRights(ref UsersSaldoServiceResponse response, DateTime requestDate, int userId)
        {
            return checkRights(ref response, requestDate, new List<int>() { userId }, false);
        }

        /// <summary>
        /// Checks users in order and stops at the first failure, leaving that user's reason in the
        /// response. For each user it tests existence, then month locking (only when the session's
        /// CheckMonthLocking is set), then the LimitedTimeAttendanceView right with checkYearData
        /// passed through.
        /// </summary>
        bool checkRights(ref UsersSaldoServiceResponse response, DateTime requestDate, List<int> userIds, bool checkYearData)
        {
            foreach (int userId in userIds)
            {
                var user = UsersRepository.GetUser(userId);
                if (user == null)
                {
                    response.Status = ErrorState.USER_NOT_FOUND;
                    response.Message = "Unknown user. Id=" + userId;
                    return false;
                }

                if (sessionData.CheckMonthLocking && TAUtils.IsEditingLocked(user.Id, requestDate))
                {
                    response.Status = ErrorState.ALREADY_LOCKED;
                    // The message is a translation key, so Translated is set to false for the
                    // client to translate it.
                    response.Message = "csm_editing_already_locked";
                    response.Translated = false;
                    return false;
                }

                if (!sessionData.HasTimeAttendanceRight(user, AdminRight.ActionsEnum.LimitedTimeAttendanceView, checkYearData, false))
                {
                    // The message is built from translation keys mixed with the caller's and the
                    // target user's names, which are marked as already translated so they are
                    // shown as is.
                    response.Status = ErrorState.NO_ADMIN_RIGHT;
                    response.AddMessagePart(new MessageToTranslate("mm_user"));
                    response.AddMessagePart(new MessageToTranslate(sessionData.LastAndFirstName, isTranslated: true));
                    response.AddMessagePart(new MessageToTranslate("csm_do_not_have_right_to_edit_events"));
                    response.AddMessagePart(new MessageToTranslate(user.LastAndFirstName, isTranslated: true));
                    return false;
                }
            }
            return true;
        }
    }
}
