/*
 * Edits users' time-attendance balances: yearly leave and limits, monthly overtime and plus,
 * resets of selected properties, and the starting values of monthly statistic sums. Before
 * changing anything, every public method runs checkLicenseAndSession and then checkRights.
 * checkRights rejects the whole request if any listed user is unknown, has a locked month or lacks
 * the edit right. Work runs under the global write lock with an open connection, then under a
 * per-user object write lock; the balance methods also open one transaction per user. The
 * statistic-sum methods finish by recomputing the requested day.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.Application.Repositories.TA;
using Fentevo.Application.TA;
using Fentevo.Application.TA.DataTypes;
using Fentevo.DAL;
using static Fentevo.Domain.AdminRight;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Logger;
using Fentevo.Rest.Shared.Responses;

namespace Fentevo.Rest.Services.UsersSaldo
{
  public class UsersSaldoService : ServiceBase, IUsersSaldoService
  {
    /// <summary>
    /// Created once per service instance and used only by Log.
    /// </summary>
    private IMessageLog log = MessageLogFactory.GetMessageLogger();

    /// <summary>
    /// Each message ends with the session type and user name in brackets, or with "Unauthorized
    /// access" when sessionData is null.
    /// </summary>
    private void Log(string message, string parameters = "")
    {
      var session = sessionData;
      string who = session == null ? "Unauthorized access" : session.SessionType + ": " + session.Username;
      log.LogMessage(Fentevo.FentevoLib.Logger.Message.Normal, message + " [" + who + "]", parameters);
    }

    public UsersSaldoServiceResponse SaveUsersLeave(UsersSaldoServiceRequest request)
    {
      using (LockManager.Locker.WriteLock())
      using (DBManager.dbHelper.GetConnection())
      {
        var response = new UsersSaldoServiceResponse();

        // Rights are checked at 31 December of the earliest ForYear in the request. UserSaldo must
        // be non-empty, because Min throws on an empty sequence.
        DateTime minDate = request.UserSaldo.Select(s => new DateTime(s.ForYear, 12, 31)).Min();
        var usersIds = request.UserSaldo.Select(s => s.UserId).ToList();
        // checkRights reads sessionData, so the short-circuit || lets it run only after the
        // licence and session check passes; true is passed as checkYearData.
        if (!checkLicenseAndSession(ref response) || !checkRights(ref response, minDate, usersIds, true))
          return response;

        foreach (var USaldo in request.UserSaldo)
        {
          Log("TAEventsEditorService.SaveUsersLeave: UserId=" + USaldo.UserId + ", Year=" + USaldo.ForYear + ", Month=" + USaldo.Month, "");

					var user = UsersRepository.GetUser(USaldo.UserId);
					using(user.Locker.ObjectWriteLock())
					using (var transaction = DBManager.dbHelper.BeginTransaction())
					{
						// The saldo is always read with month 0, whatever USaldo.Month holds;
						// Month only appears in the log and trace text.
						var userSaldo = UserSaldoRepository.GetUserSaldoForMonth(user.Id, USaldo.ForYear, 0, false, false);
						// Each is* flag selects one field to copy, and fields whose flag is false
						// keep their stored value.
						if (request.isLeave)
							userSaldo.Leave = USaldo.Leave;
						if (request.isOldLeave)
							userSaldo.OldLeave = USaldo.OldLeave;
						if (request.isTotalLeave)
							userSaldo.TotalLeave = USaldo.TotalLeave;
						// Hour values are stored as minutes, so 8 becomes 480.
						if (request.isMaxPlus)
							userSaldo.Plus = USaldo.Plus * 60; // reqest is sent in hours
						if (request.isCanNegativePlus)
							userSaldo.CanNegativePlus = USaldo.CanNegativePlus;
						if (request.isMaxOvertime)
							userSaldo.Overtime = USaldo.Overtime * 60; // reqest is sent in hours
						if (request.isMaxStimulation)
							userSaldo.Stimulation = USaldo.Stimulation * 60; // reqest is sent in hours
						if (request.isMaxMonthyPlus)
							userSaldo.MonthlyPlus = USaldo.MonthlyPlus * 60; // reqest is sent in hours
						if (request.isAllowedOldLeaveAfterExpired)
							userSaldo.AllowOldLeaveAfterExpired = USaldo.AllowOldLeaveAfterExpired;
						UserSaldoRepository.Update(userSaldo);
						// Runs after Update so it works from the new values; it is given month 1
						// of ForYear and the current time.
						TAUtils.SetNewSaldoToToday(USaldo.UserId, USaldo.ForYear, 1, true, DateTime.Now);

						SaveTraceMessage(ServiceIds.SaveUsersLeave, TraceAction.Edit, typeof(Domain.User), USaldo.UserId, "Updated leave for month: " + USaldo.Month + ", year: " + USaldo.ForYear);
						// Each user commits separately after the trace entry, so a failure on a
						// later user leaves earlier users' commits in place.
						transaction.Commit();
					}
        }
        // One summary trace for the whole batch follows the per-user entries.
        SaveTraceMessage(ServiceIds.SaveUsersLeave, TraceAction.Edit, typeof(Domain.TA.UserSaldo));

        return response;
      }
    }

    public UsersSaldoServiceResponse SaveUsersOvertimePlus(UsersSaldoServiceRequest request)
    {

      using (LockManager.Locker.WriteLock())
      using (DBManager.dbHelper.GetConnection())
      {
        var response = new UsersSaldoServiceResponse();
        // Rights are checked at day 1 of the earliest year and month; for example, month 5 of one
        // year and month 1 of the next give day 1 of month 5. An empty list makes Min throw.
        DateTime minDate = request.UserSaldo.Select(s => new DateTime(s.ForYear, s.Month, 1)).Min();
        var usersIds = request.UserSaldo.Select(s => s.UserId).ToList();
        if (!checkLicenseAndSession(ref response) || !checkRights(ref response, minDate, usersIds, false))
          return response;

        foreach (var uSaldo in request.UserSaldo)
        {
          var user = UsersRepository.GetUser(uSaldo.UserId);
          // checkRights has already rejected unknown ids, so this only skips a user who cannot be
          // loaded on this second read.
          if (user == null)
          {
            Log("TAEventsEditorService.SaveUsersOvertimePlus: User missing!", "UserId=" + uSaldo.UserId);
            continue;
          }

          using (user.Locker.ObjectWriteLock())
          using (var transaction = DBManager.dbHelper.BeginTransaction())
          {
            Log("TAEventsEditorService.SaveUsersOvertimePlus: UserId=" + uSaldo.UserId + ", Year=" + uSaldo.ForYear + ", Month=" + uSaldo.Month, "");

            // The repository does the whole per-entry change inside this transaction, using the
            // session's month-locking setting.
            UserSaldoRepository.SaveUsersOvertimePlus(uSaldo, sessionData.CheckMonthLocking);
            
						SaveTraceMessage(ServiceIds.SaveUsersOvertimePlus, TraceAction.Edit, typeof(Domain.User), uSaldo.UserId, "Saved overtime for month: " + uSaldo.Month + ", year: " + uSaldo.ForYear);
						transaction.Commit();
					}
        }
        SaveTraceMessage(ServiceIds.SaveUsersOvertimePlus, TraceAction.Edit, typeof(Domain.TA.UserSaldo));

        return response;
      }
    }

    public UsersSaldoServiceResponse ResetUsersSaldo(UsersSaldoServiceResetRequest request)
    {
      using (LockManager.Locker.WriteLock())
      using (DBManager.dbHelper.GetConnection())
      {
        var response = new UsersSaldoServiceResponse();

        // Only the exact, case-sensitive names "leave" and "oldleave" turn on checkYearData, the
        // flag SaveUsersLeave always passes.
        bool checkYearData = request.SaldoPropertyNames.Contains("leave") || request.SaldoPropertyNames.Contains("oldleave");
        // The date checked is the single requested month rather than a minimum over entries.
        if (!checkLicenseAndSession(ref response) || !checkRights(ref response, new DateTime(request.ForYear, request.Month, 1), request.UserIds, checkYearData))
          return response;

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

            UserSaldoRepository.ResetUsersSaldo(user, request.ForYear, request.Month, request.SaldoPropertyNames, sessionData.CheckMonthLocking, DateTime.Now);
						
						SaveTraceMessage(ServiceIds.ResetUsersSaldo, TraceAction.Edit, typeof(Domain.User), userId, "Reset saldo for month: " + request.Month + ", year: " + request.ForYear);
						transaction.Commit();
					}
        }
        SaveTraceMessage(ServiceIds.ResetUsersSaldo, TraceAction.Edit, typeof(Domain.TA.UserSaldo));

        return response;
      }
    }

    public UsersSaldoServiceResponse ResetInitialFondValue(UserSaldoServiceFondRequest request)
    {
      var response = new UsersSaldoServiceResponse();
      var forDate = new DateTime(request.Year, request.Month, 1);
      // The user lookup and the licence, session and rights checks all run before any lock is
      // taken.
      var user = UsersRepository.GetUser(request.ForUser);
      if (user == null)
      {
        response.Status = UsersSaldoServiceResponse.UnknownUser;
        response.Message = "Unknown user. Id=" + request.ForUser;
        return response;
      }

      if (!checkLicenseAndSession(ref response) || !checkRights(ref response, forDate, user.Id))
        return response;

      using (LockManager.Locker.WriteLock())
      using (DBManager.dbHelper.GetConnection())
      {
        using (user.Locker.ObjectWriteLock())
        {
          var sum = MonthlyStatisticSumRepository.GetMonthlyStatisticSumById(request.FondId);
          // Only a sum that belongs to this user and to the requested year and month is reset.
          // Otherwise nothing changes, but the trace below is still written and the response
          // reports success.
          if (sum != null && sum.UserId == user.Id && sum.Year == request.Year && sum.Month == request.Month)
          {
            sum.IsHandFromPrevious = false;
            sum.HandFromPrevious = 0;
            MonthlyStatisticSumRepository.Save(sum);
            var stat = StatisticsRepository.GetById(sum.StatId);
            SaveTraceMessage(ServiceIds.ResetInitialFondValue, TraceAction.Edit, typeof(Domain.User), user.Id, "Reset fond " + stat.Name + " for month:" + sum.Month + ", year" + sum.Year);

            // Recomputes only the first day of the requested month, with every manual-entry option
            // switched off.
            var recomputeInfo = new RecomputeInputInfo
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
            TAUtils.Recompute(recomputeInfo);
          }
        }

        // Written whether or not a sum was reset.
        SaveTraceMessage(ServiceIds.ResetInitialFondValue, TraceAction.Edit, typeof(Domain.TA.MonthlyStatisticSum), request.FondId, "Fond value was reset");

        return response;
      }
    }

    public UsersSaldoServiceResponse SaveInitialFondValues(UserSaldoServiceFondRequest request)
    {
      var response = new UsersSaldoServiceResponse();
      var user = UsersRepository.GetUser(request.ForUser);
			DateTime forDate;
			if (user == null)
			{
				response.Status = UsersSaldoServiceResponse.UnknownUser;
				response.Message = "Unknown user. Id=" + request.ForUser;
				return response;
			}
			else
			{
				forDate = new DateTime(request.Year, request.Month, 1);
			}

			if (!checkLicenseAndSession(ref response) || !checkRights(ref response, forDate, user.Id))
        return response;

      using (LockManager.Locker.WriteLock())
      using (DBManager.dbHelper.GetConnection())
      using (user.Locker.ObjectWriteLock())
      {
        foreach (var stat in request.StatisticSums)
        {
          var sum = MonthlyStatisticSumRepository.GetMonthlyStatisticSumById(stat.Id);
          // Missing sums and sums owned by another user are skipped silently.
          if (sum != null && sum.UserId == user.Id)
          {
            // A sum is saved whenever its flag or value differs from the request. Stored (true,
            // 30) against requested (true, 30) is skipped with no trace, while (true, 45) is saved
            // and traced.
            if (sum.IsHandFromPrevious != stat.IsHandFromPrevious) 
            {
              sum.IsHandFromPrevious = stat.IsHandFromPrevious;
              sum.HandFromPrevious = stat.HandFromPrevious;
              MonthlyStatisticSumRepository.Save(sum);
            }
            else if(sum.IsHandFromPrevious == stat.IsHandFromPrevious)
            {
              if (sum.HandFromPrevious == stat.HandFromPrevious)
                continue;

              sum.IsHandFromPrevious = stat.IsHandFromPrevious;
              sum.HandFromPrevious = stat.HandFromPrevious;
              MonthlyStatisticSumRepository.Save(sum);
            }

            var s = StatisticsRepository.GetById(sum.StatId);
            SaveTraceMessage(ServiceIds.SaveInitialFondValue, TraceAction.Edit, typeof(Domain.User), user.Id, "Set start value for fond " + s.Name + " for month:" + sum.Month + ", year" + sum.Year);

          }
        }
        SaveTraceMessage(ServiceIds.SaveInitialFondValue, TraceAction.Edit, typeof(Domain.User), user.Id);

        // The recompute runs once for forDate, even when no sum changed.
        var recomputeInfo = new RecomputeInputInfo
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
        TAUtils.Recompute(recomputeInfo);

        return response;
      }
    }

    /// <summary>
    /// The licence is checked before the session, so an unlicensed server reports InvalidLicense
    /// even when the session is also invalid.
    /// </summary>
    private bool checkLicenseAndSession(ref UsersSaldoServiceResponse response)
    {
			bool haveLicense = CodeksConfigManager.haveLicense(5, 0) || CodeksConfigManager.haveLicense(6, 0); // T&A or T&A kit
			if (!haveLicense)
      {
        response.Status = UsersSaldoServiceResponse.InvalidLicense;
        response.Message = "Invalid license";
        return false;
      }
      if (SessionManager.CheckAnySessionStatus(GetSessionId()) != Fentevo.Application.Managers.SessionStatus.OK)
      {
        response.Status = UsersSaldoServiceResponse.StatusInvalidSession;
        response.Message = "Invalid session";
        return false;
      }
      return true;
    }

    /// <summary>
    /// Single-user form used by the statistic-sum methods; it always passes checkYearData as false.
    /// </summary>
    private bool checkRights(ref UsersSaldoServiceResponse response, DateTime requestDate, int userId)
    {
      return checkRights(ref response, requestDate, new List<int>() { userId }, false);
    }

    /// <summary>
    /// Stops at the first failing user, so the response describes only that user, while an empty
    /// list passes. Each user is checked in this order: existence, month lock, then the edit right.
    /// </summary>
    private bool checkRights(ref UsersSaldoServiceResponse response, DateTime requestDate, List<int> userIds, bool checkYearData)
    {
      foreach (int userId in userIds)
      {
        var user = UsersRepository.GetUser(userId);
        if (user == null)
        {
          response.Status = UsersSaldoServiceResponse.UnknownUser;
          response.Message = "Unknown user. Id=" + userId;
          return false;
        }

        // The lock is enforced only when the session has CheckMonthLocking set, and is tested at
        // requestDate rather than at each entry's own date.
        bool crationMonthEditingIsLocked = sessionData.CheckMonthLocking && TAUtils.IsEditingLocked(user.Id, requestDate);
        if (crationMonthEditingIsLocked)
        {
          response.Status = UsersSaldoServiceResponse.MonthAlreadyLocked;
          // Message holds a text key rather than prose, and Translated is set false for it.
          response.Message = "csm_editing_already_locked";
          response.Translated = false;
          return false;
        }

        if (!sessionData.HasTimeAttendanceRight(user, ActionsEnum.Edit, checkYearData, false))
        {
          response.Status = UsersSaldoServiceResponse.UserDoNotHaveRight;
          // The message has four parts: two text keys alternating with the caller's and the target
          // user's names, and the names are flagged true.
          response.AddMessagePart(new MessageToTranslate("mm_user", false));
          response.AddMessagePart(new MessageToTranslate(sessionData.LastAndFirstName, true));
          response.AddMessagePart(new MessageToTranslate("csm_do_not_have_right_to_edit_events", false));
          response.AddMessagePart(new MessageToTranslate(user.LastAndFirstName, true));
          return false;
        }
      }

      return true;
    }
  }
}
