/*
 * Runs the presence-announce add-on: a user announces presence for a statistic over a date range,
 * a manager or a named third addressee approves or rejects it, and an announce can later be
 * cancelled or have its cancellation approved. Each request method first checks the add-on licence
 * and that the session is external, then works under LockManager.Locker, taking a write lock for
 * changes and an upgradable read lock for queries. Changes to an existing announce also take the
 * announced user's object lock, open a connection and run in a transaction that is committed last,
 * after the status update, any attendance recompute, e-mail and trace. SendEmail and
 * GetTraceMessage build the notification and the audit text from the announce's status as it
 * stands when they are called.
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
using Fentevo.Domain;
using static Fentevo.Domain.AdminRight;
using Fentevo.Domain.Lunch;
using Fentevo.Domain.TA;
using Fentevo.DomainMapper;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.ExtentionMethods;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Translations;
using Fentevo.FentevoLib.Utils;

namespace Fentevo.Rest.Services.AddonModules.PresenceAnnounces
{
  /// <summary> Service for presence announces </summary>
  public class AddonPresenceAnnounceService : ServiceBase, IAddonPresenceAnnounceService
  {
    /// <summary> Message logger </summary>
    IMessageLog log = MessageLogFactory.GetMessageLogger();

    #region Request
    /// <summary> Cancels presence announce </summary>
    /// <param name="request"> Addon presence announce request </param>
    /// <returns> Addon presence announce response </returns>
    public AddonPresenceAnnounceResponse CancelPresenceAnnounce(AddonPresenceAnnounceRequest request)
    {
      AddonPresenceAnnounceResponse response = new AddonPresenceAnnounceResponse();
      // The global write lock is held for the whole cancellation, including the e-mail and trace;
      // the query methods below take an upgradable read lock on the same LockManager.Locker.
      using (LockManager.Locker.WriteLock())
      {
        // Translated is false because Message holds a translation key rather than finished text,
        // in contrast to the absence and presence messages later, which are translated here and
        // flagged true.
        if (!CodeksConfigManager.haveLicense((int)ProductModules.TimeAttendance, (int)ProductModuleSpecificTiers.AddonPresenceAnnounce))
        {
          response.Status = (int)AddonPresenceAnnounceStatuses.NoLicense;
          response.Message = "csm_you_do_not_have_license_for_this_product";
          response.Translated = false;
          return response;
        }

        // Only external sessions are served; any other session type gets InvalidSession before any
        // data is read.
        if (CurrentSessionType != SessionTypes.External)
        {
          response.Status = (int)AddonPresenceAnnounceStatuses.InvalidSession;
          response.Message = "Invalid session";
          return response;
        }

        Session sessionData = this.sessionData;


        PresenceAnnounce presenceAnnounce = PresenceAnnounceRepository.Select(request.PresenceAnnounceId);

        // Only the announced user or the user who created the announce may cancel it. A missing ID
        // and an announce belonging to someone else both report InvalidPresenceAnnounceId, so the
        // caller cannot tell the two apart.
        if (presenceAnnounce == null || (presenceAnnounce.UserId != sessionData.User.Id && presenceAnnounce.RequestedBy != sessionData.User.Id))
        {
          response.Status = (int)AddonPresenceAnnounceStatuses.InvalidPresenceAnnounceId;
          response.Message = "Invalid presence announce ID";
          return response;
        }

        // The announced user, not the caller, is loaded because that user's object lock,
        // department and ID drive the locking, recipients and recompute below.
        User user = UsersRepository.GetUser(presenceAnnounce.UserId);
        if (user == null)
        {
          response.Status = (int)AddonPresenceAnnounceStatuses.InvalidUser;
          response.Message = "User does not exist.";
          return response;
        }

        // Locks are taken in the order global lock, user object lock, connection, transaction;
        // ProcessPresenceAnnounce uses the same order.
        using (user.Locker.ObjectWriteLock())
        {
          using (DBManager.dbHelper.GetConnection())
          {
            using (FentevoTransaction transaction = DBManager.dbHelper.BeginTransaction())
            {
              // Stays null unless an immediate cancellation recomputes attendance; GetTraceMessage
              // then adds no list of remaining days.
              HashSet<DateTime> deletedDays = null;
              // The stored status picks the transition: NotProcessed goes to Canceled, Approved
              // goes to PendingCancellation or Canceled depending on settings, and
              // PendingCancellation goes back to Approved.
              switch (presenceAnnounce.Status)
              {
                case AnnounceStatus.NotProcessed:
                  // The period must start no earlier than today plus
                  // PresenceAnnouncesDaysInAdvanceToCancel days. With a setting of 3 and today the
                  // 10th, an announce starting on the 12th is rejected and one starting on the
                  // 13th can be cancelled.
                  if (presenceAnnounce.DateFrom < DateTime.Today.AddDays(TASettings.PresenceAnnouncesDaysInAdvanceToCancel))
                  {
                    response.Status = (int)AddonPresenceAnnounceStatuses.InvalidDates;
                    response.Message = "Period announced is invalid.";
                    return response;
                  }
                  // An unprocessed announce has not yet been applied to attendance, so it is only
                  // marked Canceled, with the caller recorded as processor and no recompute.
                  presenceAnnounce.Status = AnnounceStatus.Canceled;
                  presenceAnnounce.ProcessedBy = sessionData.User.Id;
                  PresenceAnnounceRepository.Update(presenceAnnounce);
                  break;
                case AnnounceStatus.Approved:
                  // Unless settings allow it, an approved announce cannot be cancelled here. The
                  // message names the user stored in ProcessedBy.
                  if (!TASettings.PresenceAnnouncesCancelApprovedRequests)
                  {
                    response.Status = (int)AddonPresenceAnnounceStatuses.PresenceAnnounceAlreadyProcessed;
                    response.Message = "This announce has already been processed by " + UsersRepository.GetUser(presenceAnnounce.ProcessedBy).ToString();
                    return response;
                  }

                  if (presenceAnnounce.DateFrom < DateTime.Today.AddDays(TASettings.PresenceAnnouncesDaysInAdvanceToCancel))
                  {
                    response.Status = (int)AddonPresenceAnnounceStatuses.InvalidDates;
                    response.Message = "Period announced is invalid.";
                    return response;
                  }

                  // Even a period far enough ahead is refused when editing is already locked for
                  // the user at DateFrom.
                  if (TAUtils.IsEditingLocked(presenceAnnounce.UserId, presenceAnnounce.DateFrom))
                  {
                    response.Status = (int)AddonPresenceAnnounceStatuses.InvalidDates;
                    response.Message = "csm_editing_already_locked";
                    response.Translated = false;
                    return response;
                  }

                  // With cancellation approval switched on, the request only moves to
                  // PendingCancellation, and attendance stays as approved until
                  // ProcessPresenceAnnounce handles ApproveCancellation.
                  if (TASettings.PresenceAnnouncesApproveCancellationOfApprovedRequests)
                  {
                    presenceAnnounce.Status = AnnounceStatus.PendingCancellation;
                    PresenceAnnounceRepository.Update(presenceAnnounce);
                  }
                  else
                  {
                    // An immediate cancellation is stored first, so the recompute that follows
                    // sees the announce as Canceled rather than Approved.
                    presenceAnnounce.Status = AnnounceStatus.Canceled;
                    presenceAnnounce.ProcessedBy = sessionData.User.Id;
                    PresenceAnnounceRepository.Update(presenceAnnounce);

                    // The recompute covers exactly DateFrom..DateTo for the announced user. It
                    // skips manual changes instead of overwriting or deleting them, and it checks
                    // month locking.
                    RecomputeInputInfo recompInfo = new RecomputeInputInfo()
                    {
                      CallerSessionData = sessionData,
                      UserId = presenceAnnounce.UserId,
                      TraceMasterId = 0,
                      SkipManual = true,
                      OverwriteManual = false,
                      DeleteManual = false,
                      CheckMonthLocking = true,
                      StartDay = presenceAnnounce.DateFrom,
                      EndDay = presenceAnnounce.DateTo,
                      WorktimesNavigator = new TAWorktimesNavigator(presenceAnnounce.UserId, presenceAnnounce.DateFrom, presenceAnnounce.DateTo, true, true)
                    };
                    TAUtils.Recompute(recompInfo);
                    // Days the recompute removed are kept so the trace can list the days of the
                    // period that were left untouched.
                    deletedDays = recompInfo.DeletedDays;
                  }

                  break;
                // Cancelling an announce whose cancellation is still pending withdraws that
                // cancellation request and restores Approved, without a recompute.
                case AnnounceStatus.PendingCancellation:
                  presenceAnnounce.Status = AnnounceStatus.Approved;
                  PresenceAnnounceRepository.Update(presenceAnnounce);
                  break;
                // Any other stored status, for example Rejected or Canceled, cannot be cancelled
                // and is reported as an invalid ID.
                default:
                  response.Status = (int)AddonPresenceAnnounceStatuses.InvalidPresenceAnnounceId;
                  response.Message = "Invalid presence announce ID";
                  return response;
              }

              // get recipients
              List<User> recipients = UsersRepository.GetRecipients(ObjectTypeEnum.TAAddonPresenceAnnouncesManagePending, user.DepartmentId, sessionData.User.Id, new int[] { user.Id, presenceAnnounce.ThirdAddresseeId });

              // Recipients are chosen by the ManagePending right in the user's department, with
              // the user and the third addressee passed as extra IDs. The mail reports the status
              // just stored.
              response.SentEmail = SendEmail(presenceAnnounce, user, recipients);

              // The trace passes AbsenceConfirmationAction.None, which
              // GetAbsenceConfirmationActionTranslation words the same as skipping manual changes.
              string message = GetTraceMessage(presenceAnnounce, AbsenceConfirmationAction.None, presenceAnnounce.DateFrom, presenceAnnounce.DateTo, deletedDays);
              SaveTraceMessage(ServiceIds.TA_PresenceAnnounce_Cancel, TraceAction.Update, typeof(User), presenceAnnounce.UserId, message, ServiceTraceTypes.None, presenceAnnounce.DateFrom, presenceAnnounce.DateTo);
              // Commit is the last step, so every early return inside the transaction block leaves
              // it without reaching Commit.
              transaction.Commit();
            }
          }
        }
      }

      return response;
    }

    /// <summary> Gets pending presence announces </summary>
    /// <param name="request"> Addon presence announce request </param>
    /// <returns> Addon presence announce response </returns>
    public AddonPresenceAnnounceResponse GetPendingPresenceAnnounces(AddonPresenceAnnounceRequest request)
    {
      // A query, so it takes only the upgradable read lock on the global locker.
      using (LockManager.Locker.UpgradableReadLock())
      {
        AddonPresenceAnnounceResponse response = new AddonPresenceAnnounceResponse();
        if (!CodeksConfigManager.haveLicense((int)ProductModules.TimeAttendance, (int)ProductModuleSpecificTiers.AddonPresenceAnnounce))
        {
          response.Status = (int)AddonPresenceAnnounceStatuses.NoLicense;
          response.Message = "csm_you_do_not_have_license_for_this_product";
          response.Translated = false;
          return response;
        }

        if (CurrentSessionType != SessionTypes.External)
        {
          response.Status = (int)AddonPresenceAnnounceStatuses.InvalidSession;
          response.Message = "Invalid session";
          return response;
        }

        Session sessionData = this.sessionData;

        // The repository receives the caller's ID together with every filter from the request, and
        // it returns the pending announces that this caller may handle.
        response.PresenceAnnounces = PresenceAnnounceRepository.GetPendingUsersPresenceAnnounces(sessionData.User.Id, request.FilterId,
          request.FilterUser, request.FilterDateRequested, request.FilterDateRequested, request.FilterDateFrom,
          request.FilterDateTo, request.FilterType, request.FilterComment, request.FilterNotes, request.FilterPUser, request.FilterRecipients, request.FilterActions);

        // Only statistics flagged IsPresenceAnnounce are sent, which are the same ones
        // PresenceAnnounce accepts as a StatisticId.
        response.Statistics = StatisticsRepository.GetAll().Where(s => s.IsPresenceAnnounce).ToList();

        // Read access is traced against the caller's own user ID.
        SaveTraceMessage(ServiceIds.TA_PresenceAnnounce_GetPending, TraceAction.Read, typeof(User), sessionData.User.Id);

        return response;
      }
    }

    /// <summary> Gets time attendance users with right <see cref="ObjectTypeEnum.TAAddonPresenceAnnouncesCreateThird"/> </summary>
    /// <param name="request"> Addon presence announce request </param>
    /// <returns> Addon presence announce response </returns>
    public AddonPresenceAnnounceResponse GetThirdAddresseesPresence(AddonPresenceAnnounceRequest request)
    {
      using (LockManager.Locker.UpgradableReadLock())
      {
        AddonPresenceAnnounceResponse response = new AddonPresenceAnnounceResponse();
        if (!CodeksConfigManager.haveLicense((int)ProductModules.TimeAttendance, (int)ProductModuleSpecificTiers.AddonPresenceAnnounce))
        {
          response.Status = (int)AddonPresenceAnnounceStatuses.NoLicense;
          response.Message = "csm_you_do_not_have_license_for_this_product";
          response.Translated = false;
          return response;
        }

        if (CurrentSessionType != SessionTypes.External)
        {
          response.Status = (int)AddonPresenceAnnounceStatuses.InvalidSession;
          response.Message = "Invalid session";
          return response;
        }

        Session sessionData = this.sessionData;

        // A ForUserId of 0 or less means the caller asks for themselves.
        int userId = (request.ForUserId > 0) ? request.ForUserId : sessionData.User.Id;
        User usr = UsersRepository.GetUser(userId);
        // Candidates are the users holding the CreateThird right in the target user's department.
        // The target user is excluded so nobody can be their own third addressee.
        List<User> users = UsersRepository.GetUsersWithDepartmentRight(ObjectTypeEnum.TAAddonPresenceAnnouncesCreateThird,
                                                                       usr.DepartmentId).Where(u => u.Id != usr.Id).ToList();

        // Add to the response
        foreach (User u in users)
        {
          // Only the ID and names are returned for each candidate.
          response.PresenceAnnounceAddressees.Add(new MinimalUser(u.Id, u.Firstname, u.Lastname));
        }

        SaveTraceMessage(ServiceIds.TA_PresenceAnnounce_GetThirdAddresses, TraceAction.Read, typeof(User), userId);

        return response;
      }
    }

    /// <summary> Presence announce </summary>
    /// <param name="request"> Addon presence announce request </param>
    /// <returns> Addon presence announce response </returns>
    public AddonPresenceAnnounceResponse PresenceAnnounce(AddonPresenceAnnounceRequest request)
    {
      AddonPresenceAnnounceResponse response = new AddonPresenceAnnounceResponse();
      // A write lock is taken even though the period checks only read, because a new announce is
      // inserted at the end.
      using (LockManager.Locker.WriteLock())
      {
        if (!CodeksConfigManager.haveLicense((int)ProductModules.TimeAttendance, (int)ProductModuleSpecificTiers.AddonPresenceAnnounce))
        {
          response.Status = (int)AddonPresenceAnnounceStatuses.NoLicense;
          response.Message = "csm_you_do_not_have_license_for_this_product";
          response.Translated = false;
          return response;
        }

        if (CurrentSessionType != SessionTypes.External)
        {
          response.Status = (int)AddonPresenceAnnounceStatuses.InvalidSession;
          response.Message = "Invalid session";
          return response;
        }

        // Unlike GetThirdAddresseesPresence, ForUserId is not defaulted here, so a request with 0
        // ends with InvalidUser unless the repository has such a user.
        User user = UsersRepository.GetUser(request.ForUserId);
        if (user == null)
        {
          response.Status = (int)AddonPresenceAnnounceStatuses.InvalidUser;
          response.Message = "User does not exist.";
          return response;
        }

        Session sessionData = this.sessionData;

        // The caller must be allowed, through the CreateForOthers right, to manage ForUserId, and
        // that user must be a time-attendance user.
        if (!UsersRepository.GetUsersForDepartmentManager(sessionData.User.Id, true, ObjectTypeEnum.TAAddonPresenceAnnouncesCreateForOthers).Any(u => u.IsTimeAttendance && u.Id == request.ForUserId))
        {
          response.Status = (int)AddonPresenceAnnounceStatuses.UserIsNotDepartmentManager;
          response.Message = "User is not department manager.";
          return response;
        }

        // Without a third addressee the announce must still reach someone. If GetRecipients finds
        // nobody for the Create right, the request is refused.
        if (request.ThirdAddresseeId == 0 && !UsersRepository.GetRecipients(ObjectTypeEnum.TAAddonPresenceAnnouncesCreate, user.DepartmentId, sessionData.User.Id, new int[] { user.Id, request.ThirdAddresseeId }).Any())
        {
          response.Status = (int)AddonPresenceAnnounceStatuses.NoAddresseeSelected;
          response.Message = "csm_no_addressee_selected";
          response.Translated = false;
          return response;
        }

        // A chosen third addressee must be one of the users holding the CreateThird right in the
        // target user's department, the same list GetThirdAddresseesPresence offers.
        if (request.ThirdAddresseeId != 0 && !UsersRepository.GetUsersWithDepartmentRight(ObjectTypeEnum.TAAddonPresenceAnnouncesCreateThird,
                                                                                          user.DepartmentId).Any(u => u.Id == request.ThirdAddresseeId))
        {
          response.Status = (int)AddonPresenceAnnounceStatuses.UserIsNotThirdAddressee;
          response.Message = "User is not third addressee.";
          return response;
        }

        // The time is rounded to whole seconds, and this value becomes DateRequested; its date
        // part is the base for the window below.
        DateTime now = DateTimeUtils.RoundTimeToSeconds(DateTime.Now);
        DateTime today = now.Date;
        // Accepted only if DateFrom is no earlier than today plus PresenceAnnouncesDaysInAdvance,
        // editing is not locked at DateFrom, DateFrom is not after DateTo, and DateTo is before
        // the same date next year. With an advance of 1 and today 10 May, DateFrom must be 11 May
        // or later and DateTo at most 9 May next year.
        if (request.DateFrom < today.AddDays(TASettings.PresenceAnnouncesDaysInAdvance) || TAUtils.IsEditingLocked(user.Id, request.DateFrom) ||
            request.DateFrom > request.DateTo || request.DateTo >= today.AddYears(1) /* prevent year 3000+ dates in fields */)
        {
          response.Status = (int)AddonPresenceAnnounceStatuses.InvalidDates;
          response.Message = "Period announced is invalid.";
          return response;
        }

        // The statistic must exist and be a presence-announce statistic; the same object is used
        // for the date-window check below.
        Statistic stat = StatisticsRepository.GetById(request.StatisticId);
        if (stat == null || !stat.IsPresenceAnnounce)
        {
          response.Status = (int)AddonPresenceAnnounceStatuses.InvalidStatistic;
          response.Message = "Statistic is invalid.";
          return response;
        }

        // check for possible interval overlap
        UserAttendanceData uad = null;
        // The user's object lock is held only while attendance data for the requested period is
        // read.
        using (user.Locker.ObjectWriteLock())
        {
          uad = TAUtils.GetUserAttendanceData(user, request.DateFrom, request.DateTo);
        }

        List<string> canceledMeals = null;
        // With lunch removal switched on, ordered meals in the period only trigger a warning here;
        // the orders themselves are not changed by this method.
        if (CodeksConfigManager.RemoveLunchOrdersOnAbsencePresence)
        {
          List<LunchUserSelectedMeal> meals = Fentevo.Application.Repositories.Lunch.LunchUserSelectedMealsRepository.GetOrderedMenues(user.Id, request.DateFrom, request.DateTo);
          if (meals != null && meals.Count > 0)
          {
            canceledMeals = new List<string>();
            foreach (LunchUserSelectedMeal meal in meals)
            {
              if (meal.Status == LunchUserSelectedMeal.LunchStatus.Ordered)
              {
                canceledMeals.Add(meal.Date.ToShortDateString());
              }
            }

            if (canceledMeals.Count > 0)
            {
              // Success is set together with a warning key. Any later failing check replaces
              // Status and Message, so the warning reaches the client only when the announce is
              // saved.
              response.Status = (int)AddonPresenceAnnounceStatuses.Success;
              response.Message = "lunch_selected_period_contains_orders_that_will_be_canceled";
              response.Translated = false;
            }
            
          }
        }
        // The statistic's window applies only when both its start and end dates are after 1
        // January 2001.
        DateTime dbInvalidDate = new DateTime(2001, 1, 1);
        // Only months and days are compared, never years. The request is refused when it is not
        // strictly inside the window's months and it starts before the start day in the start
        // month, ends after the end day in the end month, or has a month outside the window. With
        // a window of 10 March to 20 June, 5–8 March is refused, while 15–25 March and 1 April–30
        // May are accepted.
        if (stat.StatisticStartDate > dbInvalidDate && stat.StatisticEndDate > dbInvalidDate &&
          !(stat.StatisticStartDate.Month < request.DateFrom.Month && request.DateFrom.Month < stat.StatisticEndDate.Month && stat.StatisticStartDate.Month < request.DateTo.Month && request.DateTo.Month < stat.StatisticEndDate.Month) &&
          (stat.StatisticStartDate.Day > request.DateFrom.Day && stat.StatisticStartDate.Month == request.DateFrom.Month || stat.StatisticEndDate.Day < request.DateTo.Day && stat.StatisticEndDate.Month == request.DateTo.Month ||
          !(stat.StatisticStartDate.Month <= request.DateFrom.Month && request.DateFrom.Month <= stat.StatisticEndDate.Month && stat.StatisticStartDate.Month <= request.DateTo.Month && request.DateTo.Month <= stat.StatisticEndDate.Month)))
        {
          response.Status = (int)AddonPresenceAnnounceStatuses.InvalidDates;
          response.Message = "csm_statistic_now_allowed_in_this_period";
          response.Translated = false;
          return response;
        }

        // Statistics are loaded once and split into absence IDs and presence-announce IDs for
        // classifying the existing intervals.
        List<Statistic> stats = StatisticsRepository.GetAll();
        List<int> stats_absences = stats.Where(s => s.isAbsent)
                                        .Select(st => st.Id)
                                        .ToList();

        List<int> stats_presences = stats.Where(s => s.IsPresenceAnnounce)
                                        .Select(st => st.Id)
                                        .ToList();

        bool containsPresences = false,
             containsAbsences = false;
        List<string> absences = new List<string>(),
                     presences= new List<string>();
        // Each existing work interval in the period is tested as an absence first, then as a
        // presence. Each match adds its start date and statistic description to the matching list.
        foreach (Worktime w in uad.WorkIntervals)
        {
          if (stats_absences.Contains(w.StatId))
          {
            containsAbsences = true;
            absences.Add(w.startDay.ToShortDateString() + " - " + StatisticsRepository.GetById(w.StatId).Description);
          }
          else if (stats_presences.Contains(w.StatId))
          {
            containsPresences = true;
            presences.Add(w.startDay.ToShortDateString() + " - " + StatisticsRepository.GetById(w.StatId).Description);
          }
        }

        // Absences take priority: if any were found, only they are reported, even when presences
        // exist too. Both cases use the AbsenceExistsInPeriod status.
        if (containsAbsences)
        {
          response.Status = (int)AddonPresenceAnnounceStatuses.AbsenceExistsInPeriod;
          // The message is translated here into the announced user's language and flagged
          // Translated, with one listed line per conflicting interval.
          response.Message = TranslationManager.Translate("csm_period_contains_absences", "The selected period already contains an absence statistics:", user.Language) +
                                     " " + Environment.NewLine + String.Join(Environment.NewLine, absences);
          response.Translated = true;
          return response;
        }
        else if (containsPresences)
        {
          response.Status = (int)AddonPresenceAnnounceStatuses.AbsenceExistsInPeriod;
          response.Message = TranslationManager.Translate("csm_period_contains_presences", "The selected period already contains presence statistics:", user.Language) +
                                     " " + Environment.NewLine + String.Join(Environment.NewLine, presences);
          response.Translated = true;
          return response;
        }

        // get recipients
        List<User> recipients = UsersRepository.GetRecipients(ObjectTypeEnum.TAAddonPresenceAnnouncesCreate, user.DepartmentId, sessionData.User.Id, new int[] { request.ForUserId, request.ThirdAddresseeId });

        // The new announce starts as NotProcessed. Recipients stores the recipients' distinct
        // e-mail addresses, sorted, joined with ", " and passed through Truncate with 254.
        PresenceAnnounce presenceAnnounce = new PresenceAnnounce()
        {
          UserId = request.ForUserId,
          ThirdAddresseeId = request.ThirdAddresseeId,
          DateFrom = request.DateFrom,
          DateTo = request.DateTo,
          StatisticId = request.StatisticId,
          AnnounceComment = request.Comment,
          Status = AnnounceStatus.NotProcessed,
          RequestedBy = sessionData.User.Id,
          DateRequested = now,
          Recipients = string.Join(", ", recipients.Select(u => u.Email).Distinct().OrderBy(m => m)).Truncate(254)
        };

        // The insert comes before SendEmail, whose link for recipients other than the user
        // includes presenceAnnounce.Id.
        PresenceAnnounceRepository.Insert(presenceAnnounce);

        response.SentEmail = SendEmail(presenceAnnounce, user, recipients);
        // The client gets back the same joined address string that was stored on the announce.
        response.Recipient = presenceAnnounce.Recipients;

        string message = GetTraceMessage(presenceAnnounce, AbsenceConfirmationAction.None, presenceAnnounce.DateFrom, presenceAnnounce.DateTo, null);
        SaveTraceMessage(ServiceIds.TA_PresenceAnnounce_Announce, TraceAction.Update, typeof(User), presenceAnnounce.UserId, message, ServiceTraceTypes.None, presenceAnnounce.DateFrom, presenceAnnounce.DateTo);
      }

      return response;
    }

    /// <summary> Process presence announce </summary>
    /// <param name="request"> Addon presence announce request </param>
    /// <returns> Addon presence announce response </returns>
    public AddonPresenceAnnounceResponse ProcessPresenceAnnounce(AddonPresenceAnnounceRequest request)
    {
      AddonPresenceAnnounceResponse response = new AddonPresenceAnnounceResponse();
      // The processing runs under the global write lock, as CancelPresenceAnnounce does.
      using (LockManager.Locker.WriteLock())
      {
        if (!CodeksConfigManager.haveLicense((int)ProductModules.TimeAttendance, (int)ProductModuleSpecificTiers.AddonPresenceAnnounce))
        {
          response.Status = (int)AddonPresenceAnnounceStatuses.NoLicense;
          response.Message = "csm_you_do_not_have_license_for_this_product";
          response.Translated = false;
          return response;
        }

        if (CurrentSessionType != SessionTypes.External)
        {
          response.Status = (int)AddonPresenceAnnounceStatuses.InvalidSession;
          response.Message = "Invalid session";
          return response;
        }

        Session sessionData = this.sessionData;

        // Unlike cancellation, the lookup does not check who owns the announce; that is decided by
        // the permission check after the action is validated.
        PresenceAnnounce pa = PresenceAnnounceRepository.Select(request.PresenceAnnounceId);
        if (pa == null)
        {
          response.Status = (int)AddonPresenceAnnounceStatuses.InvalidPresenceAnnounceId;
          response.Message = "Invalid presence announce ID";
          return response;
        }

        User user = UsersRepository.GetUser(pa.UserId);
        if (user == null)
        {
          response.Status = (int)AddonPresenceAnnounceStatuses.InvalidUser;
          response.Message = "User does not exist.";
          return response;
        }

        // Processing is refused for every action once editing is locked at the announce's start
        // date.
        if (TAUtils.IsEditingLocked(pa.UserId, pa.DateFrom))
        {
          response.Status = (int)AddonPresenceAnnounceStatuses.InvalidDates;
          response.Message = "csm_editing_already_locked";
          response.Translated = false;
          return response;
        }

        // Approved and Rejected are accepted only for a NotProcessed announce. ApproveCancellation
        // and RejectCancellation are accepted only for a PendingCancellation one; any other action
        // is refused.
        switch (request.Action)
        {
          case AnnounceStatus.Approved:
            if (pa.Status != AnnounceStatus.NotProcessed)
            {
              response.Status = (int)AddonPresenceAnnounceStatuses.InvalidProcessingAction;
              response.Message = "Invalid processing action";
              return response;
            }
            break;
          case AnnounceStatus.Rejected:
            if (pa.Status != AnnounceStatus.NotProcessed)
            {
              response.Status = (int)AddonPresenceAnnounceStatuses.InvalidProcessingAction;
              response.Message = "Invalid processing action";
              return response;
            }
            break;
          case AnnounceStatus.ApproveCancellation:
            if (pa.Status != AnnounceStatus.PendingCancellation)
            {
              response.Status = (int)AddonPresenceAnnounceStatuses.InvalidProcessingAction;
              response.Message = "Invalid processing action";
              return response;
            }
            break;
          case AnnounceStatus.RejectCancellation:
            if (pa.Status != AnnounceStatus.PendingCancellation)
            {
              response.Status = (int)AddonPresenceAnnounceStatuses.InvalidProcessingAction;
              response.Message = "Invalid processing action";
              return response;
            }
            break;
          default:
            response.Status = (int)AddonPresenceAnnounceStatuses.InvalidProcessingAction;
            response.Message = "Invalid processing action";
            return response;
        }

        // Refused when the caller is the announced user without ProcessOwnPresence, or when the
        // caller is neither that user nor the third addressee and does not manage that user
        // through the Manage right. A third addressee passes without the manager check.
        if ((sessionData.User.Id == pa.UserId && !sessionData.User.ProcessOwnPresence) ||
            sessionData.User.Id != pa.UserId && sessionData.User.Id != pa.ThirdAddresseeId && !UsersRepository.GetUsersForDepartmentManager(sessionData.User.Id, false, ObjectTypeEnum.TAAddonPresenceAnnouncesManage).Any(u => u.Id == pa.UserId))
        {
          response.Status = (int)AddonPresenceAnnounceStatuses.UserIsNotDepartmentManager;
          response.Message = "User is not department manager.";
          return response;
        }

        // From here on the user's object lock, a connection and a transaction are held, in the
        // same order as in CancelPresenceAnnounce.
        using (user.Locker.ObjectWriteLock())
        {
          using (DBManager.dbHelper.GetConnection())
          {
            using (FentevoTransaction transaction = DBManager.dbHelper.BeginTransaction())
            {
              // One navigator over the announce period serves both the manual-change check and the
              // recompute.
              TAWorktimesNavigator worktimeNavigator = new TAWorktimesNavigator(pa.UserId, pa.DateFrom, pa.DateTo, true, true);
              List<string> canceledMeals = null;
              // This path depends on the Lunch FoodOrdering licence, not on the
              // RemoveLunchOrdersOnAbsencePresence setting that PresenceAnnounce reads.
              if (CodeksConfigManager.haveLicense((int)ProductModules.Lunch, (int)ProductModuleLunchSpecificTiers.FoodOrdering))
              {
                List<LunchUserSelectedMeal> meals = Fentevo.Application.Repositories.Lunch.LunchUserSelectedMealsRepository.GetOrderedMenues(pa.UserId, pa.DateFrom, pa.DateTo);
                if (meals != null && meals.Count > 0)
                {
                  canceledMeals = new List<string>();
                  List<Place> places = new List<Place>();
                  List<Interval> intervals = new List<Interval>();
                  // Each distinct place and interval is loaded once and then matched to its meals
                  // by ID.
                  foreach (int i in meals.Select(lp => lp.PlaceId).Distinct())
                  {
                    places.Add(Fentevo.Application.Repositories.PlacesRepository.GetPlace(i));
                  }
                  foreach (int j in meals.Select(mfp => mfp.IntervalId).Distinct())
                  {
                    intervals.Add(Fentevo.Application.Repositories.TimetablesRepository.GetInterval(j));
                  }
                  foreach (LunchUserSelectedMeal meal in meals)
                  {
                    if (meal.Status == LunchUserSelectedMeal.LunchStatus.Ordered)
                    {
                      canceledMeals.Add(meal.Date.ToShortDateString());
                    }
                    Place place = places.FirstOrDefault(lp => lp.Id == meal.PlaceId);
                    Interval interval = intervals.FirstOrDefault(li => li.Id == meal.IntervalId);
                    // ChangeUserLunch is called for every meal in the period, whatever its status,
                    // for this one user. Only meals with status Ordered are listed as cancelled.
                    Fentevo.Application.Repositories.Lunch.LunchChangesRepository.ChangeUserLunch(meal.Date, place, interval, 0, new List<int>() { pa.UserId }, 0, 0);
                  }

                  // Success is set here, but the ConfirmationNeeded branch below can still replace
                  // it.
                  if (canceledMeals.Count > 0)
                  {
                    response.Status = (int)AddonPresenceAnnounceStatuses.Success;
                  }
                }
              }

              // Get confirmation action for manual changes
              AbsenceConfirmationAction confirmationAction = TASettings.PresenceAnnouncesConfirmationAction;
              // A confirmation action fixed in settings takes precedence; the client's
              // Confirm.Action is used only when the setting is None.
              if (confirmationAction == AbsenceConfirmationAction.None)
                confirmationAction = request.Confirm.Action;

              bool skipManual = false;
              bool overwriteManual = false;
              bool deleteManual = false;
              // Each action sets one recompute flag: Commit skips manual changes, Overwrite
              // overwrites them and Delete deletes them. Confirm and unknown values throw.
              switch (confirmationAction)
              {
                case AbsenceConfirmationAction.None:
                  // With no action chosen, existing manual changes in the period end the request
                  // with ConfirmationNeeded before the announce is updated, so the client can
                  // repeat it with an explicit action.
                  if (worktimeNavigator.CheckManualChanges(pa.DateFrom, pa.DateTo))
                  {
                    response.Status = (int)AddonPresenceAnnounceStatuses.ConfirmationNeeded;
                    response.ConfirmationNeeded = true;
                    return response;
                  }
                  // When there are no manual changes, None is handled as Commit, that is, skipping
                  // manual changes.
                  goto case AbsenceConfirmationAction.Commit;
                case AbsenceConfirmationAction.Commit:
                  skipManual = true;
                  break;
                case AbsenceConfirmationAction.Overwrite:
                  overwriteManual = true;
                  break;
                case AbsenceConfirmationAction.Delete:
                  deleteManual = true;
                  break;
                case AbsenceConfirmationAction.Confirm:
                default:
                  throw new ArgumentOutOfRangeException(nameof(request.Confirm.Action), request.Confirm.Action, "Presence confirmation action not supported!");
              }

              // The requested action is stored as the new status as given, so an approved
              // cancellation is saved as ApproveCancellation and a rejected one as
              // RejectCancellation.
              DateTime now = DateTime.Now;
              pa.DateProcesed = now;
              pa.ProcessedBy = sessionData.User.Id;
              pa.Status = request.Action;
              pa.Notes = request.Notes;
              PresenceAnnounceRepository.Update(pa);

              HashSet<DateTime> deletedDays = null;
              // Only approvals and approved cancellations recompute attendance; rejections just
              // store the new status.
              switch (request.Action)
              {
                case AnnounceStatus.Approved:
                case AnnounceStatus.ApproveCancellation:
                  // Run recompute
                  RecomputeInputInfo recompInfo = new RecomputeInputInfo()
                  {
                    CallerSessionData = sessionData,
                    UserId = pa.UserId,
                    TraceMasterId = 0,
                    SkipManual = skipManual,
                    OverwriteManual = overwriteManual,
                    DeleteManual = deleteManual,
                    CheckMonthLocking = true,
                    StartDay = pa.DateFrom,
                    EndDay = pa.DateTo,
                    WorktimesNavigator = worktimeNavigator
                  };
                  TAUtils.Recompute(recompInfo);
                  // Days removed by the recompute are passed on so the trace can list the days
                  // that remained.
                  deletedDays = recompInfo.DeletedDays;
                  break;
              }

              // get recipients
              List<User> recipients = UsersRepository.GetRecipients(ObjectTypeEnum.TAAddonPresenceAnnouncesManagePending, user.DepartmentId, sessionData.User.Id, new int[] { user.Id, pa.ThirdAddresseeId });

              // The cancelled meal dates are passed on so the mail can add the lunch-cancellation
              // note.
              response.SentEmail = SendEmail(pa, user, recipients, canceledMeals);

              // The trace uses the effective confirmation action, whether it came from settings,
              // from the request or from the None-to-Commit fallback.
              string message = GetTraceMessage(pa, confirmationAction, pa.DateFrom, pa.DateTo, deletedDays);
              SaveTraceMessage(ServiceIds.TA_PresenceAnnounce_Process, TraceAction.Update, typeof(User), pa.UserId, message, ServiceTraceTypes.None, pa.DateFrom, pa.DateTo);
              // Commit is reached only after the update, the recompute, the e-mail and the trace
              // have all run.
              transaction.Commit();
            }
          }
        }
      }

      return response;
    }

    /// <summary> Gets presence announce status </summary>
    /// <param name="request"> Addon presence announce request </param>
    /// <returns> Addon presence announce response </returns>
    public AddonPresenceAnnounceResponse GetPresenceAnnounceStatus(AddonPresenceAnnounceRequest request)
    {
      // A query, so it takes only the upgradable read lock on the global locker.
      using (LockManager.Locker.UpgradableReadLock())
      {
        AddonPresenceAnnounceResponse response = new AddonPresenceAnnounceResponse();
        if (!CodeksConfigManager.haveLicense((int)ProductModules.TimeAttendance, (int)ProductModuleSpecificTiers.AddonPresenceAnnounce))
        {
          response.Status = (int)AddonPresenceAnnounceStatuses.NoLicense;
          response.Message = "csm_you_do_not_have_license_for_this_product";
          response.Translated = false;
          return response;
        }

        if (CurrentSessionType != SessionTypes.External)
        {
          response.Status = (int)AddonPresenceAnnounceStatuses.InvalidSession;
          response.Message = "Invalid session";
          return response;
        }

        Session sessionData = this.sessionData;

        // The caller's own announces come from the repository keyed on the session user.
        response.PresenceAnnounces = PresenceAnnounceRepository.GetUsersPresenceAnnounces(sessionData.User);

        // The same user list as the CreateForOthers check in PresenceAnnounce, so the client can
        // offer exactly the users that the check will accept.
        List<User> allUsers = UsersRepository.GetUsersForDepartmentManager(sessionData.User.Id, true, ObjectTypeEnum.TAAddonPresenceAnnouncesCreateForOthers).Where(u => u.IsTimeAttendance).ToList();
        foreach (User u in allUsers)
        {
          response.PresenceUsers.Add(new MinimalUser(u.Id, u.Firstname, u.Lastname));
        }

        // The offered statistics are the presence-announce ones, matching the check in
        // PresenceAnnounce.
        response.Statistics = StatisticsRepository.GetAll().Where(s => s.IsPresenceAnnounce).ToList();

        response.UserId = sessionData.User.Id;
        // The advance days are lengthened so the first selectable day falls after
        // EditingLockMonth. With an advance of 2, today the 10th and EditingLockMonth the 20th,
        // the result is 2 + (21st − 12th = 9) = 11. If the lock date is already earlier, nothing
        // is added.
        response.DaysInAdvance = TASettings.PresenceAnnouncesDaysInAdvance + Math.Max((int)(TASettings.EditingLockMonth.AddDays(1) - DateTime.Today.AddDays(TASettings.PresenceAnnouncesDaysInAdvance)).TotalDays, 0);

        // Read access is traced against the caller's own user ID.
        SaveTraceMessage(ServiceIds.TA_PresenceAnnounce_GetStatus, TraceAction.Read, typeof(User), sessionData.User.Id);

        return response;
      }
    }
    #endregion

    /// <summary> Sends new presence announce email </summary>
    /// <param name="presenceAnnounce"> Presence announces </param>
    /// <param name="user"> User </param>
    /// <param name="recipients"> List of Users </param>
    /// <param name="canceledMeals"> Dates of canceled meals </param>
    /// <returns> Sent successfully or not. </returns>
    public bool SendEmail(PresenceAnnounce presenceAnnounce, User user, List<User> recipients, List<string> canceledMeals = null)
    {
      // Check if should send emails
      if (!SettingsRepository.GetValue("mail_send_on_approval_or_rejection", true))
        return true;

      // Returns true both when mailing is switched off in settings and when there is nobody to
      // mail; the empty case is only logged.
      if (recipients.Count == 0)
      {
        log.LogMessage(Message.CodeksEmailNoSuchMail, "No email recipients for " + user + ".", "Id = " + presenceAnnounce.Id, "SendEmail");
        return true;
      }

      // A missing statistic shows as an empty string in the mail rather than failing.
      Statistic stat = StatisticsRepository.GetById(presenceAnnounce.StatisticId);
      string statString = (stat != null) ? stat.ToString() : String.Empty;
      // Read once, before the loop, and applied to every group.
      bool noLinks = SettingsRepository.GetValue("mail_do_not_send_links", false);
      // Create mails
      foreach (var group in recipients.GroupBy(u => Tuple.Create(u.Id == user.Id, u.Language)))
      {
        // Recipients are grouped by whether they are the announced user and by language, so each
        // group gets one mail in its own language. An empty language falls back to the
        // installation default.
        string defLang = CodeksConfigManager.codeksDefaultLanguage;
        if (!string.IsNullOrEmpty(group.Key.Item2)) defLang = group.Key.Item2;

        // Subject
        string subject = TranslationManager.Translate("am_menu_announce_presence", "Announce presence", defLang) + " (" + user.LastAndFirstName + ")";
        // Message body
        string message = TranslationManager.Translate("mm_user", "user", defLang) + " " + user.LastAndFirstName + " " + TranslationManager.Translate("csm_has_announced_presence", "has announced presence", defLang) + ".<br>";
        // DateRequested is shown with the general short date and time pattern of the current
        // culture.
        message += TranslationManager.Translate("am_permit_date_requested", "Date requested", defLang) + ": " + presenceAnnounce.DateRequested.ToString("g") + "<br>";
        message += TranslationManager.Translate("am_stat_presence_date_period", "Presence period", defLang) + ": " + presenceAnnounce.DateFrom.ToLongDateString() + " - " + presenceAnnounce.DateTo.ToLongDateString() + "<br>";
        message += TranslationManager.Translate("am_presence_reason", "Type of presence", defLang) + ": " + statString + "<br>";
        // The status text comes from the key "am_stat_" plus the lowercase declared status name,
        // with "?" as the fallback.
        message += TranslationManager.Translate("am_stat_status", "Status", defLang) + ": " + TranslationManager.Translate("am_stat_" + presenceAnnounce.Status.DeclaredName().ToLower(), "?", defLang) + "<br>";
        // The comment and notes are HTML-encoded because the body is sent as HTML.
        if (!String.IsNullOrWhiteSpace(presenceAnnounce.AnnounceComment))
          message += TranslationManager.Translate("am_permit_comment", "Comment", defLang) + ": " + System.Net.WebUtility.HtmlEncode(presenceAnnounce.AnnounceComment) + "<br>";
        if (!String.IsNullOrWhiteSpace(presenceAnnounce.Notes))
          message += TranslationManager.Translate("am_permit_notes", "Notes", defLang) + ": " + System.Net.WebUtility.HtmlEncode(presenceAnnounce.Notes) + "<br>";
        // The lunch note appears only when a non-empty list of cancelled meals was passed in.
        if (canceledMeals?.Count > 0)
          message += TranslationManager.Translate("lunch_selected_period_contains_orders_that_will_be_canceled", "Selected period contains lunch orders that will be canceled", defLang) + "<br>";
        // With links disabled, a plain instruction replaces the link. Otherwise the announced user
        // gets a link to their own list and every other recipient gets a link to the pending page
        // for this announce ID.
        if (noLinks)
          message += TranslationManager.Translate("csm_edit_presence_permission", "Edit presence permission in Codeks application.", defLang) + "<br>";
        else if (group.Key.Item1)
          message += "<a href=\"" + TASettings.ServerURL + "/addons/presenceannounces/showpresenceannounces.html\">" + TranslationManager.Translate("am_menu_announce_presence", "Announce presence", defLang) + "</a><br>";
        else
          message += "<a href=\"" + TASettings.ServerURL + "/addons/presenceannounces/showpendingpresenceannounces.html?id=" + presenceAnnounce.Id + "\">" + TranslationManager.Translate("am_menu_announce_presence", "Announce presence", defLang) + "</a><br>";
        // The automated-message footer closes every mail body.
        message += "<br>" + TranslationManager.Translate("csm_this_is_an_automated_message", "This is an automated message, please do not reply to it.", defLang);

        log.LogMessage(Message.CodeksEmailSent, "Sending email for " + user + ".", "Id = " + presenceAnnounce.Id, "SendEmail");
        // One mail goes to all addresses in the group, and the final true argument marks the body
        // as HTML.
        MailManager.Send(null, group.Select(u => u.Email), subject, message, true);
      }
      return true;
    }

    /// <summary> Gets trace message </summary>
    /// <param name="presenceAnnounce"> Presence announce </param>
    /// <param name="confirmationAction"> Confirmation action </param>
    /// <param name="dateFrom"> Date from </param>
    /// <param name="dateTo"> Date to </param>
    /// <param name="deletedDays"> Collection of deleted days </param>
    /// <returns> Trace message </returns>
    static string GetTraceMessage(PresenceAnnounce presenceAnnounce, AbsenceConfirmationAction confirmationAction, DateTime dateFrom, DateTime dateTo, HashSet<DateTime> deletedDays)
    {
      // The message reads status, statistic, from-date and to-date in the installation's default
      // language and short date pattern. If the statistic is missing, its numeric ID is shown
      // instead.
      string message = TranslationManager.Translate("am_stat_" + presenceAnnounce.Status.DeclaredName().ToLower(), CodeksConfigManager.codeksDefaultLanguage) + " " +
                       (StatisticsRepository.GetById(presenceAnnounce.StatisticId)?.ToString() ?? presenceAnnounce.StatisticId.ToString()) + " " +
                       TranslationManager.Translate("mm_from", CodeksConfigManager.codeksDefaultLanguage).ToLower() + " " +
                       presenceAnnounce.DateFrom.ToString(CodeksConfigManager.defaultDateTimeFormats.ShortDatePattern) + " " +
                       TranslationManager.Translate("mm_to", CodeksConfigManager.codeksDefaultLanguage).ToLower() + " " +
                       presenceAnnounce.DateTo.ToString(CodeksConfigManager.defaultDateTimeFormats.ShortDatePattern);
      // With deletedDays null the lifted comparison is false, so nothing is added. For a 3-day
      // period with 1 deleted day, 1 < 3 holds and the 2 remaining days are appended.
      if (deletedDays?.Count < ((dateTo.Date - dateFrom.Date).Days + 1))
      {
        List<DateTime> remainingDays = new List<DateTime>();
        for (DateTime d = dateFrom.Date; d <= dateTo.Date; d = d.AddDays(1))
          if (!deletedDays.Contains(d))
            remainingDays.Add(d);

        // The remaining days follow the wording of the confirmation action, so the trace shows how
        // manual changes were handled on them.
        message += ", " + GetAbsenceConfirmationActionTranslation(confirmationAction) +
                   ": " + String.Join(", ", remainingDays.Select(d => d.ToString(CodeksConfigManager.defaultDateTimeFormats.ShortDatePattern)));
      }
      return message;
    }

    /// <summary> Gets absence confirmation action translation </summary>
    /// <param name="confirmationAction"> Absence confirmation action </param>
    /// <returns> Absence confirmation action translation </returns>
    static string GetAbsenceConfirmationActionTranslation(AbsenceConfirmationAction confirmationAction)
    {
      // Maps the confirmation action to a translated phrase in the installation's default language
      // for trace messages.
      switch (confirmationAction)
      {
        case AbsenceConfirmationAction.Commit:
          return TranslationManager.Translate("am_stat_skip_manual_changes", CodeksConfigManager.codeksDefaultLanguage);
        case AbsenceConfirmationAction.Overwrite:
          return TranslationManager.Translate("am_stat_overwrite_manual_changes", CodeksConfigManager.codeksDefaultLanguage);
        case AbsenceConfirmationAction.Delete:
          return TranslationManager.Translate("am_stat_reset_manual_changes", CodeksConfigManager.codeksDefaultLanguage);
        // None, Confirm and any other value are worded the same as Commit, skipping manual
        // changes.
        default:
          return TranslationManager.Translate("am_stat_skip_manual_changes", CodeksConfigManager.codeksDefaultLanguage);
      }
    }
  }
}
