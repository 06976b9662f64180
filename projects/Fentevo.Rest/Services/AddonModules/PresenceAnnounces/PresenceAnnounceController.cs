/*
 * Handles the lifecycle of presence announcements over HTTP POST: filing a new announce for
 * oneself or a managed user, listing announces and the choices a form needs, cancelling, and
 * processing approvals, rejections and cancellation requests. An announce's Status moves from
 * Pending to Approved, Rejected, Deleted or CancelRequested, and a cancellation request ends as
 * CancelConfirmed or CancelRejected. Attendance is recomputed by TAUtils.Recompute only when an
 * approved period is withdrawn or newly approved. Each change mails the configured recipients
 * through SendEmail and writes a trace built by GetTraceMessage. SendEmail can attach a calendar
 * invitation from CreateIcsAttachment and then raises the announce's stored IcsSequence, so later
 * mails for the same IcsGuid replace earlier calendar entries.
 */
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories.TA;
using Fentevo.Application.Repositories;
using Fentevo.Application.TA.DataTypes;
using Fentevo.Application.TA;
using Fentevo.DAL;
using Fentevo.Domain.TA;
using Fentevo.Domain;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Utils;
using Fentevo.Rest.Controllers;
using Fentevo.Rest.Shared.Responses;
using Fentevo.Application.Repositories.Lunch;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using System;
using System.IO;
using System.Net;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Fentevo.Domain.Lunch;
using Fentevo.Application;
using Fentevo.FentevoLib.Translations;
using System.Runtime.ConstrainedExecution;
using Fentevo.FentevoLib.ExtentionMethods;
using System.ComponentModel.DataAnnotations;
using static Fentevo.Domain.AdminRight;
using MimeKit;

namespace Fentevo.Rest.Services.AddonModules.PresenceAnnounces
{
    /// <summary>
    /// Endpoints for announcing, listing, cancelling and processing presence announcements. Every
    /// endpoint checks the add-on licence and a time-attendance session before doing anything else.
    /// Endpoints that change data hold the global write lock for the whole call.
    /// </summary>
    [ApiController]
    [Route("Addon/PresenceAnnounce/[action]")]
    public class PresenceAnnounceController : FentevoWebApiControllerBase
    {
        public PresenceAnnounceController(IHttpContextAccessor httpContextAccessor) : base(typeof(PresenceAnnounceController), httpContextAccessor) { }

        /// <summary>
        /// Withdraws the announce named by request.PresenceAnnounceId on behalf of the announced
        /// user or the person who requested it. Failed checks return an error code in the response
        /// body instead of throwing. On success the response keeps the status it was created with,
        /// and SentEmail reports the mail outcome.
        /// </summary>
        [HttpPost]
        public AddonPresenceAnnounceResponse CancelPresenceAnnounce(AddonPresenceAnnounceRequest request)
        {
            var response = new AddonPresenceAnnounceResponse();

            // The global write lock is taken before the user's object lock and the transaction,
            // the same order ProcessPresenceAnnounce uses.
            using (LockManager.Locker.WriteLock())
            {
                if (!CodeksConfigManager.haveLicense((int)SepModuleIds.TIME_ATTENDANCE, (int)TAAddonIds.CODEKS_PRESENCE_ANNOUNCES))
                {
                    response.Status = (int)ErrorCode.InvalidLicense;
                    // Message carries a translation key here, and Translated = false asks the
                    // client to translate it. Plain English messages, such as the session error
                    // below, leave Translated unset.
                    response.Message = "csm_you_do_not_have_license_for_this_product";
                    response.Translated = false;
                    return response;
                }

                if (CurrentSessionType != SessionTypes.TIME_ATTENDANCE)
                {
                    response.Status = (int)ErrorCode.InvalidSession;
                    response.Message = "Invalid session";
                    return response;
                }

                // The session is read once into a local, and its User identifies the caller in
                // every check and record below.
                var userSession = sessionData;
                // The announce is loaded before any user lock is taken. Its status is checked
                // again only inside the switch below, under the user's object lock.
                var presenceAnnounce = PresenceAnnounceRepository.Select(request.PresenceAnnounceId);
                // Only the announced user or the person who made the request may cancel. Anyone
                // else gets the same answer as for an unknown id.
                if (presenceAnnounce == null || presenceAnnounce.UserId != userSession.User.Id && presenceAnnounce.RequestedBy != userSession.User.Id)
                {
                    response.Status = (int)ErrorCode.InvalidPresenceAnnounce;
                    response.Message = "Invalid presence announce ID";
                    return response;
                }

                // This is the announced user, not the caller. Their object lock, department and
                // language drive the rest of the method.
                var user = UsersRepository.GetUser(presenceAnnounce.UserId);
                if (user == null)
                {
                    response.Status = (int)ErrorCode.UserNotFound;
                    response.Message = "User does not exist.";
                    return response;
                }

                // The announced user's object lock is taken inside the global write lock and held
                // across the status change, the recompute, the mail and the commit.
                using (user.Locker.ObjectWriteLock())
                {
                    using (FentevoTransaction transaction = DBManager.dbHelper.BeginTransaction())
                    {
                        // deletedDays stays null unless the period is recomputed. GetTraceMessage
                        // then lists no remaining work days.
                        HashSet<DateTime> deletedDays = null;
                        // Set only when an approved announce is deleted and recomputed. It later
                        // decides whether the acting user gets a calendar invitation without the
                        // pending-announcement setting.
                        var recomputed = false;
                        switch (presenceAnnounce.Status)
                        {
                            case AnnounceStatus.Pending:
                                // Pending announces can be withdrawn only while DateFrom is at
                                // least the configured number of days ahead of today.
                                if (presenceAnnounce.DateFrom < DateTime.Today.AddDays(TASettings.PresenceAnnouncesDaysInAdvanceToCancel))
                                {
                                    // For example, with the notice setting at 2 and today being
                                    // day 10, the threshold is day 12, so an announce starting on
                                    // day 11 is refused here and one starting on day 12 is
                                    // withdrawn.
                                    response.Status = (int)ErrorCode.InvalidTimePeriod;
                                    response.Message = "Period announced is invalid.";
                                    return response;
                                }
                                // ProcessedBy records who withdrew the announce. DateProcesed is
                                // not touched on this path.
                                presenceAnnounce.Status = AnnounceStatus.Deleted;
                                presenceAnnounce.ProcessedBy = userSession.User.Id;
                                PresenceAnnounceRepository.Update(presenceAnnounce);
                                break;

                            // Cancelling an approved announce needs the feature switched on, the
                            // notice period respected, and an unlocked month. Depending on
                            // settings it either asks for confirmation first or deletes and
                            // recomputes right away.
                            case AnnounceStatus.Approved:
                                if (!TASettings.PresenceAnnouncesCancelApprovedRequests)
                                {
                                    response.Status = (int)ErrorCode.AlreadyProcessed;
                                    // When withdrawing approved announces is switched off, the
                                    // caller is told who processed it. That user is looked up by
                                    // ProcessedBy and shown through its ToString.
                                    response.Message = "This announce has already been processed by " + UsersRepository.GetUser(presenceAnnounce.ProcessedBy).ToString();
                                    return response;
                                }
                                if (presenceAnnounce.DateFrom < DateTime.Today.AddDays(TASettings.PresenceAnnouncesDaysInAdvanceToCancel))
                                {
                                    response.Status = (int)ErrorCode.InvalidTimePeriod;
                                    response.Message = "Period announced is invalid.";
                                    return response;
                                }
                                // The locked-month test uses only DateFrom, so a period that
                                // starts in an open month passes even if it runs into a later
                                // month.
                                if (TAUtils.IsEditingLocked(presenceAnnounce.UserId, presenceAnnounce.DateFrom))
                                {
                                    response.Status = (int)ErrorCode.InvalidTimePeriod;
                                    response.Message = "csm_editing_already_locked";
                                    response.Translated = false;
                                    return response;
                                }
                                if (TASettings.PresenceAnnouncesApproveCancellationOfApprovedRequests)
                                {
                                    // Only the status changes. ProcessedBy and attendance stay as
                                    // they are until ProcessPresenceAnnounce handles
                                    // CancelConfirmed or CancelRejected for this announce.
                                    presenceAnnounce.Status = AnnounceStatus.CancelRequested;
                                    PresenceAnnounceRepository.Update(presenceAnnounce);
                                }
                                else
                                {
                                    presenceAnnounce.Status = AnnounceStatus.Deleted;
                                    presenceAnnounce.ProcessedBy = userSession.User.Id;
                                    // The flag is raised together with the status change, so the
                                    // notification decision below treats this as a settled change
                                    // even if the pending-announcement setting is off.
                                    recomputed = true;
                                    PresenceAnnounceRepository.Update(presenceAnnounce);

                                    // Manual changes are always skipped here, so cancelling never
                                    // overwrites or deletes hand-made entries in the period.
                                    var recInfo = new RecomputeInputInfo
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

                                    // Recompute fills recInfo.DeletedDays, which is read right
                                    // after and handed to the trace message.
                                    TAUtils.Recompute(recInfo);
                                    deletedDays = recInfo.DeletedDays;
                                }
                                break;

                            // Cancelling a pending cancellation request puts the announce back to
                            // Approved without recomputing.
                            case AnnounceStatus.CancelRequested:
                                // A withdrawn cancellation request restores Approved and leaves
                                // ProcessedBy and attendance untouched, so no recompute is needed.
                                presenceAnnounce.Status = AnnounceStatus.Approved;
                                PresenceAnnounceRepository.Update(presenceAnnounce);
                                break;

                            default:
                                // Statuses not handled above, for example Deleted or Rejected,
                                // cannot be cancelled again and get the same answer as an unknown
                                // id.
                                response.Status = (int)ErrorCode.InvalidPresenceAnnounce;
                                response.Message = "Invalid presence announce ID";
                                return response;
                        }

                        // Invitations go to the acting user only when they are the announced user,
                        // calendar attachments are on, and either the period was recomputed or
                        // pending announcements are configured to produce invitations. Passing 0
                        // in place of the acting user's id is what lets that user into the
                        // recipient list; otherwise their own id is handed over.
                        var mustBeNotified = presenceAnnounce.UserId == userSession.User.Id && SettingsRepository.GetValue("mail_include_ics_calendar_attachement", true) && (recomputed || SettingsRepository.GetValue("mail_ics_notify_pending_announcements", false));
                        // The NOTIFY_PROCESSED right is used here, as in ProcessPresenceAnnounce,
                        // so a withdrawal reaches the same audience as an approval or rejection.
                        var overseers = UsersRepository.GetRecipients(ObjectTypeEnum.TA_PRESENCE_ANNOUNCES_NOTIFY_PROCESSED, user.DepartmentId, mustBeNotified ? 0 : userSession.User.Id, user.Id, presenceAnnounce.ThirdAddresseeId);

                        // isOriginalAnnounceEmail is false, so the mail gets a Processed by line
                        // naming the caller. No lunch list is passed on this path. SendEmail may
                        // also update the announce to raise IcsSequence, and that update runs
                        // inside this transaction.
                        response.SentEmail = SendEmail(presenceAnnounce, user, overseers, false);
                        // AbsenceConfirmationAction.None is passed. When days with work remain,
                        // the trace text therefore uses the skip-manual wording through the
                        // default branch of GetAbsenceConfirmationActionTranslation.
                        var traceMessage = GetTraceMessage(presenceAnnounce, AbsenceConfirmationAction.None, presenceAnnounce.DateFrom, presenceAnnounce.DateTo, deletedDays);
                        SaveTraceMessage(ServiceIds.TA_CANCEL_PRESENCE_ANNOUNCE, TraceAction.ADD, typeof(User), presenceAnnounce.UserId, traceMessage, ServiceTraceTypes.TA_TRACES,
                                         presenceAnnounce.DateFrom, presenceAnnounce.DateTo);

                        // The mail and the trace are produced before the commit. A failure in
                        // either one leaves the transaction uncommitted.
                        transaction.Commit();
                    }
                }
            }

            // Reached after a commit. Every early return above leaves through the using blocks
            // without committing.
            return response;
        }

        /// <summary>
        /// Files a new Pending announce for request.ForUserId, made by the caller. Checks run in a
        /// fixed order: licence, session, user exists, caller manages the user, a recipient or a
        /// valid third addressee exists, period limits, statistic kind, statistic window, then
        /// overlaps. The record is inserted, mailed and traced only after all of them pass.
        /// </summary>
        [HttpPost]
        public AddonPresenceAnnounceResponse PresenceAnnounce(AddonPresenceAnnounceRequest request)
        {
            var response = new AddonPresenceAnnounceResponse();

            using (LockManager.Locker.WriteLock())
            {
                if (!CodeksConfigManager.haveLicense((int)SepModuleIds.TIME_ATTENDANCE, (int)TAAddonIds.CODEKS_PRESENCE_ANNOUNCES))
                {
                    response.Status = (int)ErrorCode.InvalidLicense;
                    response.Message = "csm_you_do_not_have_license_for_this_product";
                    response.Translated = false;
                    return response;
                }

                if (CurrentSessionType != SessionTypes.TIME_ATTENDANCE)
                {
                    response.Status = (int)ErrorCode.InvalidSession;
                    response.Message = "Invalid session";
                    return response;
                }

                // Unlike GetThirdAddresseesPresence, a ForUserId of 0 is not mapped to the caller
                // here. It fails this lookup or the manager check below.
                var user = UsersRepository.GetUser(request.ForUserId);
                if (user == null)
                {
                    response.Status = (int)ErrorCode.UserNotFound;
                    response.Message = "User does not exist.";
                    return response;
                }

                var userSession = sessionData;
                // The target must be a time-attendance user that the caller manages for department
                // worktimes. This includes the caller, if the repository returns them.
                if (!UsersRepository.GetUsersForDepartmentManager(userSession.User.Id, true, ObjectTypeEnum.TA_DEPARTMENT_WORKTIMES).Any(u => u.IsTimeAttendance && u.Id == request.ForUserId))
                {
                    response.Status = (int)ErrorCode.NotDepartmentManager;
                    response.Message = "User is not department manager.";
                    return response;
                }

                // Without a third addressee, at least one configured recipient must exist, so the
                // announce always reaches someone.
                if (request.ThirdAddresseeId == 0 && !UsersRepository.GetRecipients(ObjectTypeEnum.TA_PRESENCE_ANNOUNCES_NOTIFY_ANNOUNCED, user.DepartmentId, userSession.User.Id, user.Id, request.ThirdAddresseeId).Any())
                {
                    response.Status = (int)ErrorCode.InvalidOperation;
                    response.Message = "csm_no_addressee_selected";
                    response.Translated = false;
                    return response;
                }

                // A chosen third addressee must hold the third-addressee right for the target
                // user's department.
                if (request.ThirdAddresseeId != 0 && !UsersRepository.GetUsersWithDepartmentRight(ObjectTypeEnum.TA_PRESENCE_ANNOUNCES_THIRD_ADDRESSEE, user.DepartmentId).Any(u => u.Id == request.ThirdAddresseeId))
                {
                    response.Status = (int)ErrorCode.InvalidThirdAddressee;
                    response.Message = "User is not third addressee.";
                    return response;
                }

                // Now is rounded to whole seconds and stored as DateRequested. Its date part is
                // the base for the advance and one-year limits below.
                var requestedTime = DateTimeUtils.RoundTimeToSeconds(DateTime.Now);
                var today = requestedTime.Date;
                // The period must start at least the configured days ahead, lie outside a locked
                // month, have DateFrom <= DateTo, and end less than a year from today.
                if (request.DateFrom < today.AddDays(TASettings.PresenceAnnouncesDaysInAdvance) ||
                    TAUtils.IsEditingLocked(user.Id, request.DateFrom) ||
                    request.DateFrom > request.DateTo || request.DateTo >= today.AddYears(1))
                {
                    // For example, with today being day 10 and 3 days in advance, a DateFrom on
                    // day 12 is refused and day 13 passes. A DateTo exactly one year after today
                    // is refused because that bound is exclusive.
                    response.Status = (int)ErrorCode.InvalidTimePeriod;
                    response.Message = "Period announced is invalid.";
                    return response;
                }

                // The statistic must exist and be flagged as a presence-announce statistic.
                // Absence statistics are not accepted here.
                var stat = StatisticsRepository.GetById(request.StatisticId);
                if (stat == null || !stat.IsPresenceAnnounce)
                {
                    response.Status = (int)ErrorCode.InvalidStatistic;
                    response.Message = "Statistic is invalid.";
                    return response;
                }

                // Filled under the user's lock and read after the lock is released, when
                // overlapping intervals are checked.
                UserAttendanceData userAttendanceData = null;
                // The user lock is held only while attendance data is read. The insert below runs
                // under the global write lock alone and without a transaction.
                using (user.Locker.ObjectWriteLock())
                {
                    // The attendance data for the requested range supplies WorkIntervals, which
                    // the overlap check below walks.
                    userAttendanceData = TAUtils.GetUserAttendanceData(user, request.DateFrom, request.DateTo);
                }

                List<string> canceledMeals = null;
                // Ordered lunches in the period only produce a warning status here. The announce
                // is still created, and the orders themselves are cancelled on approval.
                if (CodeksConfigManager.RemoveLunchOrdersOnAbsencePresence)
                {
                    // Only meal entries whose status is Ordered are listed. Other returned entries
                    // are ignored on this path.
                    var meals = LunchUserSelectedMealsRepository.GetOrderedMenues(user.Id, request.DateFrom, request.DateTo);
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
                            // A later failing check replaces this status and message, so the lunch
                            // warning reaches the client only when the announce is created.
                            response.Status = (int)ErrorCode.LunchOrderWillBeCanceled;
                            response.Message = "lunch_selected_period_contains_orders_that_will_be_canceled";
                            response.Translated = false;
                        }
                    }
                }

                // Start and end dates of a statistic at or before this constant count as unset.
                // Statistics without a configured window skip both window checks.
                DateTime statNowAllowed = new DateTime(2001, 1, 1);
                if (stat.StatisticStartDate > statNowAllowed && stat.StatisticEndDate > statNowAllowed)
                {
                    // Months and days are compared on their own, so the years of the statistic
                    // window and of the request play no part in this check.
                    if (!(stat.StatisticStartDate.Month < request.DateFrom.Month && request.DateFrom.Month < stat.StatisticEndDate.Month && stat.StatisticStartDate.Month < request.DateTo.Month) || request.DateTo.Month >= stat.StatisticEndDate.Month)
                    {
                        // Within a boundary month the day matters. For example, with a statistic
                        // window from the 10th of month 3 to the 20th of month 6, a request from
                        // the 5th to the 8th of month 3 is refused because the 5th comes before
                        // the 10th in the start month.
                        if ((stat.StatisticStartDate.Day > request.DateFrom.Day && stat.StatisticStartDate.Month == request.DateFrom.Month) || (stat.StatisticEndDate.Day < request.DateTo.Day && stat.StatisticEndDate.Month == request.DateTo.Month))
                        {
                            response.Status = (int)ErrorCode.InvalidTimePeriod;
                            response.Message = "csm_statistic_now_allowed_in_this_period";
                            response.Translated = false;
                            return response;
                        }
                        // Each end of the period must then fall in the statistic's months.
                        // DateFrom's month must lie from the start month to the end month, and
                        // DateTo's month from the start month to the end month.
                        if (!(stat.StatisticStartDate.Month <= request.DateFrom.Month && request.DateFrom.Month <= stat.StatisticEndDate.Month && stat.StatisticStartDate.Month <= request.DateTo.Month) || request.DateTo.Month > stat.StatisticEndDate.Month)
                        {
                            response.Status = (int)ErrorCode.InvalidTimePeriod;
                            response.Message = "csm_statistic_now_allowed_in_this_period";
                            response.Translated = false;
                            return response;
                        }
                    }
                }

                // All statistics are loaded once to build the id lists. Descriptions for the
                // report lines are still fetched one by one with GetById.
                var allStats = StatisticsRepository.GetAll();
                var absentStatIds = allStats.Where(stat => stat.isAbsent).Select(st => st.Id).ToList();
                var presenceAnnounceStatIds = allStats.Where(stat => stat.IsPresenceAnnounce).Select(st => st.Id).ToList();
                var overlapAbsent = false;
                var overlapPresenceAnnounce = false;
                var absentStats = new List<string>();
                var presenceAnnounceStats = new List<string>();
                // Any absence in the period blocks the announce. Absences are reported in
                // preference to overlapping presence announces.
                foreach (Worktime worktime in userAttendanceData.WorkIntervals)
                {
                    if (absentStatIds.Contains(worktime.StatId))
                    {
                        overlapAbsent = true;
                        // One line is added per interval, so a day holding several absence
                        // intervals is listed more than once.
                        absentStats.Add(worktime.startDay.ToShortDateString() + " - " + StatisticsRepository.GetById(worktime.StatId).Description);
                    }
                    else if (presenceAnnounceStatIds.Contains(worktime.StatId))
                    {
                        overlapPresenceAnnounce = true;
                        presenceAnnounceStats.Add(worktime.startDay.ToShortDateString() + " - " + StatisticsRepository.GetById(worktime.StatId).Description);
                    }
                }

                if (overlapAbsent)
                {
                    response.Status = (int)ErrorCode.PresenceAnnounceOverlap;
                    // The overlap report is translated into the announced user's language, not the
                    // caller's, and marked Translated so the client shows it as is.
                    response.Message = TranslationManager.Translate("csm_period_contains_absences", "The selected period already contains an absence statistics:", user.Language) + " " +
                                       Environment.NewLine + String.Join(Environment.NewLine, absentStats);
                    response.Translated = true;
                    return response;
                }
                if (overlapPresenceAnnounce)
                {
                    response.Status = (int)ErrorCode.PresenceAnnounceOverlap;
                    response.Message = TranslationManager.Translate("csm_period_contains_presences", "The selected period already contains presence statistics:", user.Language) + " " +
                                       Environment.NewLine + String.Join(Environment.NewLine, presenceAnnounceStats);
                    response.Translated = true;
                    return response;
                }

                // A new announce is always Pending, so the acting user is notified only when they
                // announce for themselves and both calendar settings allow it.
                var mustBeNotified = request.ForUserId == userSession.User.Id && SettingsRepository.GetValue("mail_include_ics_calendar_attachement",
                                                                                                                                                       true) && SettingsRepository.GetValue("mail_ics_notify_pending_announcements", false);
                // NOTIFY_ANNOUNCED selects who hears about a new announce. Processing and
                // withdrawal use NOTIFY_PROCESSED instead.
                var overseers = UsersRepository.GetRecipients(ObjectTypeEnum.TA_PRESENCE_ANNOUNCES_NOTIFY_ANNOUNCED, user.DepartmentId,
                                                              mustBeNotified ? 0 : userSession.User.Id, request.ForUserId, request.ThirdAddresseeId);

                // The stored Recipients text holds the recipients' addresses without the caller,
                // with duplicates removed, sorted and joined with a comma and a space. For
                // example, two distinct addresses of 10 characters each give 22 characters. A new
                // IcsGuid and sequence 0 make the first calendar mail a PUBLISH.
                var presenceAnnounce = new PresenceAnnounce()
                {
                    UserId = request.ForUserId,
                    ThirdAddresseeId = request.ThirdAddresseeId,
                    DateFrom = request.DateFrom,
                    DateTo = request.DateTo,
                    StatisticId = request.StatisticId,
                    AnnounceComment = request.Comment,
                    Status = AnnounceStatus.Pending,
                    RequestedBy = userSession.User.Id,
                    DateRequested = requestedTime,
                    Recipients = string.Join(", ", overseers.Where(u => u.Id != userSession.User.Id).Select(u => u.Email).Distinct().OrderBy(m => m)).Truncate(254),
                    IcsGuid = Guid.NewGuid().ToString(),
                    IcsSequence = 0,
                };
                // The insert runs without a transaction, so the record is stored before the mail
                // and the trace are produced.
                PresenceAnnounceRepository.Insert(presenceAnnounce);

                // A lunch warning status set above survives a successful insert and is returned
                // alongside the new announce.
                response.SentEmail = SendEmail(presenceAnnounce, user, overseers, true);
                // The client gets the same recipient text that was stored on the announce.
                response.Recipient = presenceAnnounce.Recipients;

                // No days were recomputed, so null is passed and the trace lists no remaining work
                // days.
                var traceMessage = GetTraceMessage(presenceAnnounce, AbsenceConfirmationAction.None, presenceAnnounce.DateFrom, presenceAnnounce.DateTo, null);
                SaveTraceMessage(ServiceIds.TA_ADD_PRESENCE_ANNOUNCE, TraceAction.ADD, typeof(User), presenceAnnounce.UserId, traceMessage, ServiceTraceTypes.TA_TRACES,
                                 presenceAnnounce.DateFrom, presenceAnnounce.DateTo);
            }

            return response;
        }

        /// <summary>
        /// Gathers what the announce form needs for the caller: their own announces, the
        /// time-attendance users they may announce for, the presence statistics, their user id, and
        /// the earliest allowed start in days.
        /// </summary>
        [HttpPost]
        public AddonPresenceAnnounceResponse PresenceAnnounceStatus(AddonPresenceAnnounceRequest request)
        {
            var response = new AddonPresenceAnnounceResponse();

            // Listing takes only an upgradable read lock, so it can run alongside other readers.
            using (LockManager.Locker.UpgradableReadLock())
            {
                if (!CodeksConfigManager.haveLicense((int)SepModuleIds.TIME_ATTENDANCE, (int)TAAddonIds.CODEKS_PRESENCE_ANNOUNCES))
                {
                    response.Status = (int)ErrorCode.InvalidLicense;
                    response.Message = "csm_you_do_not_have_license_for_this_product";
                    response.Translated = false;
                    return response;
                }

                if (CurrentSessionType != SessionTypes.TIME_ATTENDANCE)
                {
                    response.Status = (int)ErrorCode.InvalidSession;
                    response.Message = "Invalid session";
                    return response;
                }

                var userSession = sessionData;
                // The repository receives the whole User object, not just the id as the pending
                // list does.
                response.PresenceAnnounces = PresenceAnnounceRepository.GetUsersPresenceAnnounces(userSession.User);
                // This uses the same manager query and IsTimeAttendance filter as the permission
                // check in PresenceAnnounce, so the list matches the users that endpoint accepts.
                var overseers = UsersRepository.GetUsersForDepartmentManager(userSession.User.Id, true, ObjectTypeEnum.TA_DEPARTMENT_WORKTIMES).Where(u => u.IsTimeAttendance).ToList();
                foreach (var user in overseers)
                {
                    response.PresenceUsers.Add(new MinimalUser(user.Id, user.Firstname, user.Lastname));
                }

                response.Statistics = StatisticsRepository.GetAll().Where(s => s.IsPresenceAnnounce).ToList();
                response.UserId = userSession.User.Id;
                // Pushes the earliest allowed start past the editing-locked month when the lock
                // ends later than the usual advance window. For example, with 3 days in advance
                // and the lock end plus one day falling 10 days after today+3, the result is 3 +
                // 10 = 13. When the lock ends earlier, Math.Max yields 0 and the result stays 3.
                // The cast drops any fractional day.
                response.DaysInAdvance = TASettings.PresenceAnnouncesDaysInAdvance + (int)Math.Max((TASettings.EditingLockMonth.AddDays(1) - DateTime.Today.AddDays(TASettings.PresenceAnnouncesDaysInAdvance)).TotalDays, 0);

                // Only the view is traced, against the caller's id, with no message text.
                SaveTraceMessage(ServiceIds.TA_GET_PRESENCE_ANNOUNCE_STATUS, TraceAction.VIEW, typeof(User), userSession.User.Id);
            }

            return response;
        }

        /// <summary>
        /// Lists the announces the caller may process, narrowed by the filter fields of the
        /// request, together with the presence statistics so the client can show statistic names.
        /// </summary>
        [HttpPost]
        public AddonPresenceAnnounceResponse GetPendingPresenceAnnounces(AddonPresenceAnnounceRequest request)
        {
            using (LockManager.Locker.UpgradableReadLock())
            {
                var response = new AddonPresenceAnnounceResponse();

                if (!CodeksConfigManager.haveLicense((int)SepModuleIds.TIME_ATTENDANCE, (int)TAAddonIds.CODEKS_PRESENCE_ANNOUNCES))
                {
                    response.Status = (int)ErrorCode.InvalidLicense;
                    response.Message = "csm_you_do_not_have_license_for_this_product";
                    response.Translated = false;
                    return response;
                }

                if (CurrentSessionType != SessionTypes.TIME_ATTENDANCE)
                {
                    response.Status = (int)ErrorCode.InvalidSession;
                    response.Message = "Invalid session";
                    return response;
                }

                var userSession = sessionData;
                response.PresenceAnnounces = PresenceAnnounceRepository.GetPendingUsersPresenceAnnounces(userSession.User.Id, request.FilterId, request.FilterUser, request.FilterDateRequested,
                                                                                                         request.FilterDateRequested, request.FilterDateFrom, request.FilterDateTo, request.FilterType, request.FilterComment, request.FilterNotes,
                                                                                                         request.FilterPUser, request.FilterRecipients, request.FilterActions);
                response.Statistics = StatisticsRepository.GetAll().Where(s => s.IsPresenceAnnounce).ToList();

                // A listing is traced as a VIEW against the caller's own id, as in
                // PresenceAnnounceStatus.
                SaveTraceMessage(ServiceIds.TA_GET_PRESENCE_ANNOUNCES, TraceAction.VIEW, typeof(User), userSession.User.Id);

                return response;
            }
        }

        /// <summary>
        /// Lists the users who hold the third-addressee right in the target user's department,
        /// leaving out the target user. These are the ThirdAddresseeId values that PresenceAnnounce
        /// accepts, since it checks the same right for the same department.
        /// </summary>
        [HttpPost]
        public AddonPresenceAnnounceResponse GetThirdAddresseesPresence(AddonPresenceAnnounceRequest request)
        {
            using (LockManager.Locker.UpgradableReadLock())
            {
                var response = new AddonPresenceAnnounceResponse();

                if (!CodeksConfigManager.haveLicense((int)SepModuleIds.TIME_ATTENDANCE, (int)TAAddonIds.CODEKS_PRESENCE_ANNOUNCES))
                {
                    response.Status = (int)ErrorCode.InvalidLicense;
                    response.Message = "csm_you_do_not_have_license_for_this_product";
                    response.Translated = false;
                    return response;
                }

                if (CurrentSessionType != SessionTypes.TIME_ATTENDANCE)
                {
                    response.Status = (int)ErrorCode.InvalidSession;
                    response.Message = "Invalid session";
                    return response;
                }

                var userSession = sessionData;

                // A ForUserId of 0 or less means the caller. The user is not null-checked.
                var userId = request.ForUserId > 0 ? request.ForUserId : userSession.User.Id;
                var user = UsersRepository.GetUser(userId);

                var usersInPresenceAnnounceDepartment_s3 = UsersRepository.GetUsersWithDepartmentRight(ObjectTypeEnum.TA_PRESENCE_ANNOUNCES_THIRD_ADDRESSEE, user.DepartmentId)
                                                                   .Where(u => u.Id != user.Id).ToList();

                foreach (var u in usersInPresenceAnnounceDepartment_s3)
                {
                    response.PresenceAnnounceAddressees.Add(new MinimalUser(u.Id, u.Firstname, u.Lastname));
                }

                // The trace is stored against the resolved user id, so a request with no ForUserId
                // is recorded against the caller.
                SaveTraceMessage(ServiceIds.TA_GET_PRESENCE_ANNOUNCE_THIRD_ADDRESSEES, TraceAction.VIEW, typeof(User), userId);

                return response;
            }
        }

        /// <summary>
        /// Applies a decision to an announce: approve or reject a pending one, or confirm or reject
        /// a cancellation request. Approval and confirmed cancellation recompute the period under
        /// the announced user's lock and a transaction, and every accepted decision is mailed and
        /// traced before the commit.
        /// </summary>
        [HttpPost]
        public AddonPresenceAnnounceResponse ProcessPresenceAnnounce(AddonPresenceAnnounceRequest request)
        {
            var response = new AddonPresenceAnnounceResponse();

            using (LockManager.Locker.WriteLock())
            {
                if (!CodeksConfigManager.haveLicense((int)SepModuleIds.TIME_ATTENDANCE, (int)TAAddonIds.CODEKS_PRESENCE_ANNOUNCES))
                {
                    response.Status = (int)ErrorCode.InvalidLicense;
                    response.Message = "csm_you_do_not_have_license_for_this_product";
                    response.Translated = false;
                    return response;
                }

                if (CurrentSessionType != SessionTypes.TIME_ATTENDANCE)
                {
                    response.Status = (int)ErrorCode.InvalidSession;
                    response.Message = "Invalid session";
                    return response;
                }

                var userSession = sessionData;
                var presenceAnnounce = PresenceAnnounceRepository.Select(request.PresenceAnnounceId);
                if (presenceAnnounce == null)
                {
                    response.Status = (int)ErrorCode.InvalidPresenceAnnounce;
                    response.Message = "Invalid presence announce ID";
                    return response;
                }

                var user = UsersRepository.GetUser(presenceAnnounce.UserId);
                if (user == null)
                {
                    response.Status = (int)ErrorCode.UserNotFound;
                    response.Message = "User does not exist.";
                    return response;
                }

                // No processing is allowed once the month of DateFrom is locked.
                if (TAUtils.IsEditingLocked(presenceAnnounce.UserId, presenceAnnounce.DateFrom))
                {
                    response.Status = (int)ErrorCode.InvalidTimePeriod;
                    response.Message = "csm_editing_already_locked";
                    response.Translated = false;
                    return response;
                }

                // Approve and reject apply only to pending announces. Confirm and reject-cancel
                // apply only to announces whose cancellation was requested.
                switch (request.Action)
                {
                    case AnnounceStatus.Approved:
                    case AnnounceStatus.Rejected:
                        if (presenceAnnounce.Status != AnnounceStatus.Pending)
                        {
                            response.Status = (int)ErrorCode.InvalidProcessingAction;
                            response.Message = "Invalid processing action";
                            return response;
                        }
                        break;
                    case AnnounceStatus.CancelConfirmed:
                    case AnnounceStatus.CancelRejected:
                        if (presenceAnnounce.Status != AnnounceStatus.CancelRequested)
                        {
                            response.Status = (int)ErrorCode.InvalidProcessingAction;
                            response.Message = "Invalid processing action";
                            return response;
                        }
                        break;
                    default:
                        response.Status = (int)ErrorCode.InvalidProcessingAction;
                        response.Message = "Invalid processing action";
                        return response;
                }

                // The announced user may process their own announce only with ProcessOwnPresence.
                // Others must be the third addressee or responsible for the announced user.
                if (userSession.User.Id == presenceAnnounce.UserId && !userSession.User.ProcessOwnPresence || userSession.User.Id != presenceAnnounce.UserId &&
                                                                                                              userSession.User.Id != presenceAnnounce.ThirdAddresseeId && !UsersRepository.GetUsersForDepartmentManager(userSession.User.Id, false,
                                                                                                              ObjectTypeEnum.TA_PRESENCE_ANNOUNCES_RESPONSIBLE).Any(u => u.Id == presenceAnnounce.UserId))
                {
                    response.Status = (int)ErrorCode.NotDepartmentManager;
                    response.Message = "User is not department manager.";
                    return response;
                }

                // Filled only when lunch entries exist, then handed to SendEmail, which adds a
                // lunch line to the mail when any are listed.
                List<string> canceledMeals = null;
                using (user.Locker.ObjectWriteLock())
                {
                    using (FentevoTransaction transaction = DBManager.dbHelper.BeginTransaction())
                    {
                        // One navigator over the announced period is shared by the manual-change
                        // check and the recompute, so both see the same loaded worktimes.
                        var waws = new TAWorktimesNavigator(presenceAnnounce.UserId, presenceAnnounce.DateFrom, presenceAnnounce.DateTo, true, true);

                        // All lunch entries in the period are reset for the user, while only those
                        // with status Ordered are listed as cancelled. This happens inside the
                        // transaction, before any early return below.
                        if (CodeksConfigManager.haveLicense((int)SepModuleIds.LUNCH, (int)LunchAddonIds.LUNCH_STANDARD_MODULE))
                        {
                            var meals = LunchUserSelectedMealsRepository.GetOrderedMenues(user.Id, presenceAnnounce.DateFrom, presenceAnnounce.DateTo);
                            if (meals != null && meals.Count > 0)
                            {
                                canceledMeals = new List<string>();
                                //set places and intervals
                                List<Place> places = new List<Place>();
                                List<Interval> intervals = new List<Interval>();
                                // Each distinct place and interval is loaded once and then matched
                                // to every meal by id, so meals sharing a place cost a single
                                // lookup.
                                foreach (int placeId in meals.Select(lp => lp.PlaceId).Distinct())
                                {
                                    places.Add(PlacesRepository.GetPlace(placeId));
                                }

                                foreach (int intervalId in meals.Select(mfp => mfp.IntervalId).Distinct())
                                {
                                    intervals.Add(TimetablesRepository.GetInterval(intervalId));
                                }
                                foreach (LunchUserSelectedMeal meal in meals)
                                {
                                    if (meal.Status == LunchUserSelectedMeal.LunchStatus.Ordered)
                                    {
                                        canceledMeals.Add(meal.Date.ToShortDateString());
                                    }

                                    Place place = places.FirstOrDefault(lp => lp.Id == meal.PlaceId);
                                    Interval interval = intervals.FirstOrDefault(li => li.Id == meal.IntervalId);

                                    // The change is applied per meal for this user only, using
                                    // that meal's date, place and interval.
                                    LunchChangesRepository.ChangeUserLunch(meal.Date, place, interval, 0, new List<int>() { user.Id }, 0, 0);
                                }

                                if (canceledMeals.Count > 0)
                                {
                                    // Unlike PresenceAnnounce, no message is set with this status.
                                    // A later manual-changes return replaces it, while a
                                    // successful run returns it with the mail result.
                                    response.Status = (int)ErrorCode.LunchOrderWillBeCanceled;
                                }
                            }
                        }

                        // A globally configured confirmation action takes precedence over the one
                        // sent in the request.
                        AbsenceConfirmationAction action = TASettings.PresenceAnnouncesConfirmationAction;
                        if (action == AbsenceConfirmationAction.None)
                            action = request.Confirm.Action;

                        var skipManual = false;
                        var overwriteManual = false;
                        var deleteManual = false;
                        switch (action)
                        {
                            // For example, with the setting at None and a request asking for
                            // Overwrite, action becomes Overwrite and only overwriteManual is set.
                            case AbsenceConfirmationAction.None:
                                // With no action chosen and manual changes present, the caller
                                // must confirm. This returns before the commit, so the transaction
                                // is not committed. Without manual changes it falls through to
                                // Skip.
                                if (waws.CheckManualChanges(presenceAnnounce.DateFrom, presenceAnnounce.DateTo))
                                {
                                    response.Status = (int)ErrorCode.ManualChanges;
                                    response.ConfirmationNeeded = true;
                                    return response;
                                }
                                else
                                {
                                    // Jumping to Skip sets skipManual, so a period without manual
                                    // changes is recomputed as if Skip had been chosen.
                                    goto case AbsenceConfirmationAction.Skip;
                                }

                            case AbsenceConfirmationAction.Skip:
                                skipManual = true;
                                break;

                            case AbsenceConfirmationAction.Overwrite:
                                overwriteManual = true;
                                break;

                            case AbsenceConfirmationAction.Reset:
                                deleteManual = true;
                                break;

                            // Recompute and any unknown value throw. They are not accepted as a
                            // confirmation action here.
                            case AbsenceConfirmationAction.Recompute:
                            default:
                                // The exception leaves through the using blocks before the commit,
                                // so none of the lunch changes above are committed.
                                throw new ArgumentOutOfRangeException("Action", request.Confirm.Action, "Presence confirmation action not supported!");
                        }
                        // Unlike DateRequested, the processing time is stored without rounding to
                        // seconds.
                        var dateProcessed = DateTime.Now;
                        presenceAnnounce.DateProcesed = dateProcessed;
                        presenceAnnounce.ProcessedBy = userSession.User.Id;
                        // Status takes the requested action directly, so CancelConfirmed and
                        // CancelRejected are stored as statuses.
                        presenceAnnounce.Status = request.Action;
                        presenceAnnounce.Notes = request.Notes;
                        // The decision is saved before the recompute and the mail, inside the same
                        // transaction.
                        PresenceAnnounceRepository.Update(presenceAnnounce);

                        // Stays null for rejections, so their trace lists no remaining days.
                        HashSet<DateTime> deletedDays = null;
                        // Only approval and confirmed cancellation change attendance. Rejections
                        // just record the decision.
                        switch (request.Action)
                        {
                            case AnnounceStatus.Approved:
                            case AnnounceStatus.CancelConfirmed:
                                // optimisation
                                waws.LoadPresenceAnnounces();

                                // The manual-change flags come from the action chosen above, so
                                // exactly one of them is set when the recompute runs.
                                var recInfo = new RecomputeInputInfo
                                {
                                    CallerSessionData = sessionData,
                                    UserId = presenceAnnounce.UserId,
                                    TraceMasterId = 0,
                                    SkipManual = skipManual,
                                    OverwriteManual = overwriteManual,
                                    DeleteManual = deleteManual,
                                    CheckMonthLocking = true,
                                    StartDay = presenceAnnounce.DateFrom,
                                    EndDay = presenceAnnounce.DateTo,
                                    WorktimesNavigator = waws
                                };

                                // Recompute fills recInfo.DeletedDays, which the trace message
                                // reads to list the days still holding work.
                                TAUtils.Recompute(recInfo);
                                deletedDays = recInfo.DeletedDays;
                                break;
                        }
                        // Approved or confirmed cancellations notify the acting user when they are
                        // the announced user and attachments are on. Other outcomes notify them
                        // only if pending invitations are enabled.
                        var mustBeNotified = presenceAnnounce.UserId == userSession.User.Id && SettingsRepository.GetValue("mail_include_ics_calendar_attachement", true) && (presenceAnnounce.Status == AnnounceStatus.Approved || presenceAnnounce.Status == AnnounceStatus.CancelConfirmed || SettingsRepository.GetValue("mail_ics_notify_pending_announcements", false));
                        var overseers = UsersRepository.GetRecipients(ObjectTypeEnum.TA_PRESENCE_ANNOUNCES_NOTIFY_PROCESSED, user.DepartmentId, mustBeNotified ? 0 : userSession.User.Id, user.Id, presenceAnnounce.ThirdAddresseeId);

                        // Unlike a withdrawal, the list of cancelled lunch dates is passed, so the
                        // mail can tell recipients about the cancelled orders.
                        response.SentEmail = SendEmail(presenceAnnounce, user, overseers, false, canceledMeals);
                        // The action actually applied, whether from settings or from the request,
                        // is recorded in the trace wording.
                        var traceMessage = GetTraceMessage(presenceAnnounce, action, presenceAnnounce.DateFrom, presenceAnnounce.DateTo, deletedDays);
                        SaveTraceMessage(ServiceIds.TA_PROCESS_PRESENCE_ANNOUNCE, TraceAction.ADD, typeof(User), presenceAnnounce.UserId, traceMessage, ServiceTraceTypes.TA_TRACES,
                                         presenceAnnounce.DateFrom, presenceAnnounce.DateTo);

                        // As in CancelPresenceAnnounce, the mail and the trace come before the
                        // commit, and an exception from either leaves the transaction uncommitted.
                        transaction.Commit();
                    }
                }
            }

            return response;
        }

        /// <summary>
        /// Sends one mail per group of recipients and, where the status and settings allow, a
        /// calendar attachment. Every return in the method gives true, so a mail failure shows up
        /// only as an exception from MailManager.Send.
        /// </summary>
        private bool SendEmail(PresenceAnnounce presenceAnnounce, User user, List<User> recipients, bool isOriginalAnnounceEmail = false, List<string> canceledMeals = null)
        {
            // With approval or rejection mails switched off, this reports success without sending,
            // and the calendar sequence is not advanced.
            if (!SettingsRepository.GetValue("mail_send_on_approval_or_rejection", true))
                return true;

            // An empty recipient list is logged and counted as a success, so callers still report
            // the mail as sent.
            if (recipients.Count == 0)
            {
                log.LogMessage(Message.TA_PRESENCE_ANNOUNCE_NO_EMAIL_RECIPIENTS, "No email recipients for " + user + ".", "Id = " + presenceAnnounce.Id, "SendEmail");
                return true;
            }

            string presenceAbsenceName;
            // A statistic id of 0 is shown as leave. An id that no longer resolves falls back to
            // the number itself.
            if (presenceAnnounce.StatisticId == 0)
            {
                // The leave label is translated into the configured default language, not the
                // language of each recipient group.
                presenceAbsenceName = TranslationManager.Translate("mm_leave", default(string), CodeksConfigManager.codeksDefaultLanguage);
            }
            else
            {
                presenceAbsenceName = StatisticsRepository.GetById(presenceAnnounce.StatisticId)?.ToString() ?? presenceAnnounce.StatisticId.ToString();
            }

            // When set, the mails carry a plain instruction in place of a link, and the calendar
            // URL stays empty.
            bool doNotSendLinks = SettingsRepository.GetValue("mail_do_not_send_links", false);
            // IcsSequence is compared with null, so it is a nullable number. A missing guid or
            // sequence turns the attachment off whatever the settings say.
            var attachIcsCalendar = SettingsRepository.GetValue("mail_include_ics_calendar_attachement", true) && !string.IsNullOrEmpty(presenceAnnounce.IcsGuid) && presenceAnnounce.IcsSequence != null;

            // Unless pending announcements are configured to produce invitations, only some
            // transitions attach a calendar. Deleted or Rejected attach only if an earlier
            // invitation exists (sequence above 0). Approved attaches only while the sequence is 0
            // or 1. CancelConfirmed always attaches. Every other status never attaches.
            if (attachIcsCalendar && !SettingsRepository.GetValue("mail_ics_notify_pending_announcements", false))
            {
                switch (presenceAnnounce.Status)
                {
                    case AnnounceStatus.Deleted:
                    case AnnounceStatus.Rejected:
                        // For example, a Rejected announce with sequence 0 never had an invitation
                        // sent, so no cancellation is attached. With sequence 1 a CANCEL is
                        // attached.
                        if (presenceAnnounce.IcsSequence == 0)
                            attachIcsCalendar = false;
                        break;
                    case AnnounceStatus.Approved:
                        // An Approved announce with sequence 0 or 1 attaches an invitation. With
                        // sequence 2 or more one has already gone out and none is attached.
                        if (presenceAnnounce.IcsSequence > 1)
                            attachIcsCalendar = false;
                        break;
                    case AnnounceStatus.CancelConfirmed:
                        break;
                    default:
                        attachIcsCalendar = false;
                        break;
                }
            }

            // Recipients are grouped by whether they are the announced user and by language. Each
            // group gets one mail in its own language, and the announced user receives a different
            // link than the overseers.
            foreach (var grp in recipients.GroupBy(u => Tuple.Create(u.Id == user.Id, u.Language)))
            {
                // A recipient with no language set falls back to the configured default language.
                var messageLanguage = CodeksConfigManager.codeksDefaultLanguage;
                if (!string.IsNullOrEmpty(grp.Key.Item2))
                {
                    messageLanguage = grp.Key.Item2;
                }

                var title = TranslationManager.Translate("am_menu_announce_presence", "Announce presence", messageLanguage) + " (" + user.LastAndFirstName + ")";
                var icsSubject = attachIcsCalendar ? user.LastAndFirstName + " - " + TranslationManager.Translate("am_menu_announce_presence", "Announce presence", messageLanguage) : string.Empty;
                var url = string.Empty;
                var text = TranslationManager.Translate("mm_user", "user", messageLanguage) + " " + user.LastAndFirstName + " " + TranslationManager.Translate("csm_has_announced_presence", "has announced presence", messageLanguage);

                // Both builders start from the same opening sentence, and the capacities are only
                // starting sizes.
                var messageBuilder = new StringBuilder(text, 768);
                var icsMessageBuilder = attachIcsCalendar ? new StringBuilder(text, 512) : null;
                // The HTML body breaks lines with <br>. The calendar text uses a literal
                // backslash-n, which is the escaped line break expected inside calendar text
                // values.
                var stringWriter = new StringWriter(messageBuilder) { NewLine = "<br>" };
                var icsStringWriter = attachIcsCalendar ? new StringWriter(icsMessageBuilder) { NewLine = "\\n" } : null;

                // The writer adds its own NewLine after the argument, so the body gets a full stop
                // followed by two <br> tags. The calendar text gets a full stop followed by two
                // escaped line breaks.
                stringWriter.WriteLine(".<br>");
                icsStringWriter?.WriteLine(".\\n");

                // The request time uses the .NET "g" format, which follows the current thread
                // culture, not messageLanguage.
                text = TranslationManager.Translate("am_permit_date_requested", "Date requested", messageLanguage) + ": " + presenceAnnounce.DateRequested.ToString("g");
                stringWriter.WriteLine(text);
                icsStringWriter?.WriteLine(text);

                text = TranslationManager.Translate("am_stat_presence_date_period", "Presence period", messageLanguage) + ": " + presenceAnnounce.DateFrom.ToLongDateString() + " - " + presenceAnnounce.DateTo.ToLongDateString();
                stringWriter.WriteLine(text);
                icsStringWriter?.WriteLine(text);

                text = TranslationManager.Translate("am_presence_reason", "Type of presence", messageLanguage) + ": " + presenceAbsenceName;
                stringWriter.WriteLine(text);
                icsStringWriter?.WriteLine(text);

                if (!string.IsNullOrWhiteSpace(presenceAnnounce.AnnounceComment))
                {
                    text = TranslationManager.Translate("am_permit_comment", "Comment", messageLanguage) + ": ";
                    // User-entered text is HTML-encoded for the mail body only. The calendar text
                    // gets it raw.
                    stringWriter.WriteLine(text + WebUtility.HtmlEncode(presenceAnnounce.AnnounceComment));
                    icsStringWriter?.WriteLine(text + presenceAnnounce.AnnounceComment);
                }

                // The requester is loaded on every pass but is only used when someone else filed
                // the announce.
                var raiser = UsersRepository.GetUser(presenceAnnounce.RequestedBy);
                if (presenceAnnounce.RequestedBy == user.Id)
                {
                    text = TranslationManager.Translate("am_announced_by", "Announced by", messageLanguage) + ": " + user.LastAndFirstName;
                    stringWriter.WriteLine(text);
                    icsStringWriter?.WriteLine(text);
                }
                else
                {
                    text = TranslationManager.Translate("am_announced_by", "Announced by", messageLanguage) + ": " + raiser.LastAndFirstName;
                    stringWriter.WriteLine(text);
                    icsStringWriter?.WriteLine(text);
                    text = TranslationManager.Translate("am_announced_for", "Announced for", messageLanguage) + ": " + user.LastAndFirstName;
                    stringWriter.WriteLine(text);
                    icsStringWriter?.WriteLine(text);
                }

                stringWriter.WriteLine();
                icsStringWriter?.WriteLine();

                // The status key is built from the enum name in lower case. For example, Approved
                // gives am_stat_approved, and a missing translation shows "?".
                text = TranslationManager.Translate("am_stat_status", "Status", messageLanguage) + ": " + TranslationManager.Translate("am_stat_" + presenceAnnounce.Status.DeclaredName().ToLower(), "?", messageLanguage);
                stringWriter.WriteLine(text);
                icsStringWriter?.WriteLine(text);

                if (!isOriginalAnnounceEmail)
                {
                    // sessionData is the caller, so the person who withdraws or processes the
                    // announce is named here.
                    text = TranslationManager.Translate("am_processed_by", "Processed by", messageLanguage) + ": " + sessionData.LastAndFirstName;
                    stringWriter.WriteLine(text);
                    icsStringWriter?.WriteLine(text);
                }

                if (!string.IsNullOrWhiteSpace(presenceAnnounce.Notes))
                {
                    text = TranslationManager.Translate("am_permit_notes", "Notes", messageLanguage) + ": ";
                    stringWriter.WriteLine(text + WebUtility.HtmlEncode(presenceAnnounce.Notes));
                    icsStringWriter?.WriteLine(text + presenceAnnounce.Notes);
                }

                stringWriter.WriteLine();
                icsStringWriter?.WriteLine();

                if (canceledMeals?.Count > 0)
                {
                    text = TranslationManager.Translate("lunch_selected_period_contains_orders_that_will_be_canceled",
                                                        "Selected period contains lunch orders that will be canceled", messageLanguage);
                    stringWriter.WriteLine(text);
                    icsStringWriter?.WriteLine(text);
                }
                
                if (doNotSendLinks)
                {
                    text = TranslationManager.Translate("csm_edit_presence_permission", "Edit presence permission in Codeks application.", messageLanguage);
                    stringWriter.WriteLine(text);
                    icsStringWriter?.WriteLine(text);
                }
                else if (grp.Key.Item1)
                {
                    // The announced user's group gets a link to their own announce list. Every
                    // other group gets the pending list with this announce's id.
                    url = TASettings.ServerURL + "/addons/presenceannounces/showpresenceannounces.html";
                    stringWriter.WriteLine("<a href=\"" + url + "\">" + TranslationManager.Translate("am_menu_announce_presence", "Announce presence", messageLanguage) + "</a>");
                    icsStringWriter?.WriteLine(TranslationManager.Translate("am_menu_announce_presence", "Announce presence", messageLanguage) + ": " + url);
                }
                else
                {
                    url = TASettings.ServerURL + "/addons/presenceannounces/showpendingpresenceannounces.html?id=" + presenceAnnounce.Id;
                    stringWriter.WriteLine("<a href=\"" + url + "\">" + TranslationManager.Translate("am_menu_announce_presence", "Announce presence", messageLanguage) + "</a>");
                    icsStringWriter?.WriteLine(TranslationManager.Translate("am_menu_announce_presence", "Announce presence", messageLanguage) + ": " + url);
                }

                // The calendar HTML description is taken before the automated-message footer is
                // added, so the footer appears only in the mail body.
                var icsDescription = attachIcsCalendar ? messageBuilder.ToString() : string.Empty;

                stringWriter.WriteLine();
                // The footer is written without a trailing line break and appears only in the mail
                // body.
                stringWriter.Write(TranslationManager.Translate("csm_this_is_an_automated_message", "This is an automated message, please do not reply to it.", messageLanguage));

                log.LogMessage(Message.TA_ADD_PRESENCE_ANNOUNCE_EMAIL_SEND, "Sending email for " + user + ".", "Id = " + presenceAnnounce.Id, "SendEmail");

                // The same calendar attachment content goes to every recipient in this group.
                if (attachIcsCalendar)
                {
                    var resource = CreateIcsAttachment(presenceAnnounce, icsSubject, url, icsMessageBuilder.ToString(), icsDescription);
                    var attachments = new List<MailResource>() { resource };

                    MailManager.Send(null, grp.Select(u => u.Email), title, messageBuilder.ToString(), true, attachments, null, null);
                }
                else
                {
                    MailManager.Send(null, grp.Select(u => u.Email), title, messageBuilder.ToString(), true);
                }
            }

            // The sequence rises once per call, not once per recipient group, so every group in
            // this call receives the same SEQUENCE value. It is written back so the next update
            // for this announce supersedes the one just sent.
            if (attachIcsCalendar)
            {
                presenceAnnounce.IcsSequence += 1;
                PresenceAnnounceRepository.Update(presenceAnnounce);
            }

            return true;
        }

        /// <summary>
        /// Builds the trace text in the default language: translated status, statistic name, then
        /// the from and to dates. When a recompute deleted only part of the period, it adds the
        /// confirmation action and the days still holding work.
        /// </summary>
        private static string GetTraceMessage(PresenceAnnounce presenceAnnounce, AbsenceConfirmationAction confirmationAction, DateTime dateFrom, DateTime dateTo, HashSet<DateTime> deletedDays)
        {
            string presenceAbsenceName;
            if (presenceAnnounce.StatisticId == 0)
            {
                presenceAbsenceName = TranslationManager.Translate("mm_leave", default(string), CodeksConfigManager.codeksDefaultLanguage);
            }
            else
            {
                // As in SendEmail, a statistic id that no longer resolves is shown as the number
                // itself.
                presenceAbsenceName = StatisticsRepository.GetById(presenceAnnounce.StatisticId)?.ToString() ?? presenceAnnounce.StatisticId.ToString();
            }

            // The dates shown come from the announce, while dateFrom and dateTo drive the day list
            // below. Every caller passes the announce's own dates for both.
            var message = String.Join(" ", TranslationManager.Translate("am_stat_" + presenceAnnounce.Status.DeclaredName().ToLower(), CodeksConfigManager.codeksDefaultLanguage),
                                      presenceAbsenceName, TranslationManager.Translate("mm_from", CodeksConfigManager.codeksDefaultLanguage).ToLower(),
                                      presenceAnnounce.DateFrom.ToString(CodeksConfigManager.defaultDateTimeFormats.ShortDatePattern),
                                      TranslationManager.Translate("mm_to", CodeksConfigManager.codeksDefaultLanguage).ToLower(),
                                      presenceAnnounce.DateTo.ToString(CodeksConfigManager.defaultDateTimeFormats.ShortDatePattern));

            // A null deletedDays makes the lifted comparison false, so nothing is appended.
            // Otherwise the days still holding work are listed. For example, a period from the 1st
            // to the 5th with 3 deleted days gives 3 < 5, so the remaining 2 days are appended. If
            // every day was deleted, the count equals 5 and nothing is added.
            if (deletedDays?.Count < (dateTo.Date - dateFrom.Date).Days + 1)
            {
                var workDays = new List<DateTime>();
                // The loop runs over whole days from dateFrom to dateTo inclusive, so a period of
                // five days is checked five times.
                for (DateTime d = dateFrom.Date; d <= dateTo.Date; d = d.AddDays(1))
                    if (!deletedDays.Contains(d))
                        workDays.Add(d);

                // The wording depends on the action passed in. The cancellation paths pass None,
                // which gets the skip-manual wording.
                message += ", " + GetAbsenceConfirmationActionTranslation(confirmationAction);
                message += ": " + string.Join(", ", workDays.Select(d => d.ToString(CodeksConfigManager.defaultDateTimeFormats.ShortDatePattern)));
            }

            return message;
        }

        /// <summary>
        /// Maps a confirmation action to its translated wording in the default language for the
        /// trace text.
        /// </summary>
        private static string GetAbsenceConfirmationActionTranslation(AbsenceConfirmationAction confirmationAction)
        {
            switch (confirmationAction)
            {
                // Recompute shares the skip-manual wording, and the default falls through to it.
                case AbsenceConfirmationAction.Recompute:
                case AbsenceConfirmationAction.Skip:
                    return TranslationManager.Translate("am_stat_skip_manual_changes", CodeksConfigManager.codeksDefaultLanguage);
                case AbsenceConfirmationAction.Overwrite:
                    return TranslationManager.Translate("am_stat_overwrite_manual_changes", CodeksConfigManager.codeksDefaultLanguage);
                case AbsenceConfirmationAction.Reset:
                    return TranslationManager.Translate("am_stat_reset_manual_changes", CodeksConfigManager.codeksDefaultLanguage);
                default:
                    goto case AbsenceConfirmationAction.Recompute;
            }
        }

        /// <summary>
        /// Builds the calendar attachment for one mail. The announce's status decides the calendar
        /// METHOD and STATUS, and the stored guid and sequence let calendar clients match each
        /// update to the same entry.
        /// </summary>
        private static MailResource CreateIcsAttachment(PresenceAnnounce presenceAnnounce, string summary, string url, string description, string htmlDescription)
        {
            // Organizer name and address come from the mail settings and are empty when not
            // configured.
            var organizer = SettingsRepository.GetValue("mail_name", string.Empty);
            var organizerEmail = SettingsRepository.GetValue("mail_sender", string.Empty);
            var method = string.Empty;
            var status = string.Empty;
            bool useRequestAsMethod;

            // The first invitation (sequence 0) is always sent as PUBLISH. Only later changes may
            // use REQUEST, and only when the setting allows it.
            if (presenceAnnounce.IcsSequence > 0)
            {
                useRequestAsMethod = SettingsRepository.GetValue("mail_ics_use_method_request_for_changes", false);
            }
            else
            {
                useRequestAsMethod = false;
            }

            // Statuses that end the period (Deleted, Rejected, CancelConfirmed) cancel the
            // calendar entry. Pending states are tentative and settled ones are confirmed. Any
            // other status leaves the method and status empty.
            switch (presenceAnnounce.Status)
            {
                case AnnounceStatus.Deleted:
                case AnnounceStatus.Rejected:
                case AnnounceStatus.CancelConfirmed:
                    method = "CANCEL";
                    status = "CANCELLED";
                    break;
                case AnnounceStatus.Pending:
                case AnnounceStatus.CancelRequested:
                    method = useRequestAsMethod ? "REQUEST" : "PUBLISH";
                    status = "TENTATIVE";
                    break;
                case AnnounceStatus.Approved:
                case AnnounceStatus.CancelRejected:
                    method = useRequestAsMethod ? "REQUEST" : "PUBLISH";
                    status = "CONFIRMED";
                    break;
            }

            // The sequence written here is the value before SendEmail raises it, so the first
            // invitation carries 0 and the next one 1.
            var icsContent = IcsUtils.CreateIcsContent(method, presenceAnnounce.IcsGuid, presenceAnnounce.IcsSequence, status, presenceAnnounce.DateFrom, presenceAnnounce.DateTo, organizer, organizerEmail, summary, url, description, htmlDescription);

            var contentType = new ContentType("text", "calendar")
            {
                Charset = Encoding.UTF8.WebName
            };
            // The MIME method parameter must match the METHOD written inside the calendar content,
            // so both come from the same variable.
            contentType.Parameters.Add("method", method);
            // The attachment is named calendar.ics and carries the UTF-8 text/calendar content
            // type built above.
            return new MailResource("calendar.ics", null, contentType, icsContent, false, false);
        }
    }
}
