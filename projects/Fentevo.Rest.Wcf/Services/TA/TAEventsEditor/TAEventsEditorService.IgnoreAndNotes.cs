/*
 * Handles time-attendance edit requests: it cancels a worktime's statistic confirmation, saves or
 * deletes worktime user notes, and sets or clears the IgnoreInTA flag on hardware events,
 * automatic statistics, leave announces, permits, presence announces and imported commands. Each
 * public method starts with an empty response and calls checkLicenseAndSession and checkRights. On
 * failure these helpers fill Status and Message and return false, and the method returns that
 * response. Writes run under the global LockManager write lock and, for most methods, the affected
 * user's object lock. They use one connection and transaction, write a trace message and commit
 * last. An early return inside the using blocks leaves the transaction uncommitted.
 */
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.Application.Repositories.TA;
using Fentevo.Application.TA;
using Fentevo.DAL;
using Fentevo.Domain;
using static Fentevo.Domain.AdminRight;
using Fentevo.Domain.TA;
using Fentevo.DomainMapper;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Translations;
using Fentevo.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using HardwareEvent = Fentevo.Domain.HardwareEvent;
using PermitsRepository = Fentevo.Application.Repositories.TA.PermitsRepository;

namespace Fentevo.Rest.Services.TA.TAEventsEditor
{
	internal partial class TAEventsEditorService : ServiceBase, ITAEventsEditor
	{
		/// <summary>
		/// Resets the statistic confirmation of one worktime to Default and clears the worktime's
		/// hasConfirmedStatistic flag. Both writes sit in the same transaction, so they are
		/// committed together or not at all.
		/// </summary>
		public TAEventsEditorResponse CancelStatisticConfirmation(TAEventsEditorRequest request)
		{
			var response = new TAEventsEditorResponse();
			if (!checkLicenseAndSession(ref response))
				return response;

			// Only the first id in request.WorktimeId is used, here and in both later lookups.
			var worktime = WorktimesRepository.GetWorktime(request.WorktimeId.FirstOrDefault());
			if (worktime == null)
			{
				response.Status = -1;
				response.Message = "Worktime not found";
				return response;
			}
			// The worktime is known to be non-null at this point, so rights are checked against
			// its start day and its owner.
			if (!checkRights(ref response, ActionsEnum.Edit, (worktime != null ? worktime.startDay : request.DateFrom), worktime.UserId))
				return response;

            // The user is loaded before locking because its Locker is needed. Locks are taken in
            // this order: global lock, then user object lock, then connection and transaction.
            var user = UsersRepository.GetUser(worktime.UserId);
			using (LockManager.Locker.WriteLock())
			using (user.Locker.ObjectWriteLock())
			using (DBManager.dbHelper.GetConnection())
            using (var transaction = DBManager.dbHelper.BeginTransaction())
            {
                // If no confirmation data exists, the method returns with Status -1 and nothing is
                // committed.
                var data = StatisticConfirmationDataRepository.GetByWorktimeId(request.WorktimeId.FirstOrDefault());
                if (data == null)
                {
                    response.Status = -1;
                    response.Message = "Statistic confirmation data not found";
                    return response;
                }

                // The saved confirmation record is returned to the caller in
                // response.ConfirmationData.
                data.Status = StatisticConfirmationStatus.Default;
                response.ConfirmationData = StatisticConfirmationDataRepository.Save(data);

                // The navigator is opened for the worktime's owner and start day. The record it
                // returns is updated so the worktime itself no longer reports a confirmed
                // statistic.
                var navigator = new TAWorktimesNavigator(user.Id, worktime.startDay);
                var saveRecord = navigator.GetById(request.WorktimeId.FirstOrDefault());
                saveRecord.hasConfirmedStatistic = false;
                navigator.Save(saveRecord);

	            transaction.Commit();
            }

			return response;
		}

        /// <summary>
        /// Finds the shift planned for the user on the worktime's start date by taking the first
        /// planned schedule. It never returns null: if there are no schedules, or the shift lookup
        /// gives null, it returns a new Shift with an empty Name.
        /// </summary>
        private Shift getShift(int userId, Worktime worktime)
        {
            Shift shift = null;
            DateTime date = worktime.startDay.Date;
            List<ShiftSchedule> shiftSchedules = ShiftsRepository.GetUsersPlannedShiftSchedules(userId, date);
            if (shiftSchedules.Count > 0)
            {
                int shiftId = shiftSchedules.First().ShiftId;
                shift = ShiftsRepository.GetShift(shiftId);
            }
            if (shift == null)
            {
                shift = new Shift();
                shift.Name = "";
            }

            return shift;
        }

        /// <summary>
        /// Creates or updates a worktime user note for request.ForUserId. The rights check and the
        /// editor fields written on the note depend on whether the caller is the note's user, an
        /// admin, or another user.
        /// </summary>
        public TAEventsEditorResponse SaveWorktimeUserNote(TAEventsEditorRequest request)
        {
            var response = new TAEventsEditorResponse();
            if (!checkLicenseAndSession(ref response))
                return response;

            // Status -32 means the note payload is missing. This check runs before any rights
            // check.
            if (request.WorktimeUserNote == null)
            {
                response.Status = -32;
                response.Message = "User note data missing from request.";
                return response;
            }

            // For PKWiU notes, rights are checked for January 1 of the following year. For
            // example, a DateFrom in year Y is checked as the first day of Y+1.
            DateTime day = request.DateFrom;
            if (request.WorktimeUserNote.UserNoteType == UserDocumentTitle.PKWiU)
                day = new DateTime(day.Year + 1, 1, 1);

            // Callers editing their own notes need the New right, and checkRights skips the
            // month-locking test for New. Callers editing someone else's notes need Edit. If the
            // chosen check fails, the response already carries its error and nothing is saved.
            if ((IsSessionUser(request.ForUserId) && checkRights(ref response, ActionsEnum.New, day, request.ForUserId)) ||
                (!IsSessionUser(request.ForUserId) && checkRights(ref response, ActionsEnum.Edit, day, request.ForUserId)))
            {
                using (LockManager.Locker.WriteLock())
                {
                    using (DBManager.dbHelper.GetConnection())
                    using (var transaction = DBManager.dbHelper.BeginTransaction())
                    {
                        // The note is looked up by the id sent in the request. An existing note
                        // owned by a different user is refused with -8 before anything is written.
                        var forUser = WorktimeUserNoteRepository.Get(request.WorktimeUserNote.Id);
                        if (forUser != null && forUser.UserId != request.ForUserId)
                        {
                            response.Status = -8; // Access denied
                            response.Message = "Access denied";
                            return response;
                        }
                        // Creates a new note. Owner and startDay are always taken from ForUserId
                        // and DateFrom, not from the payload.
                        if (forUser == null)
                        {
                            request.WorktimeUserNote.UserId = request.ForUserId;
                            request.WorktimeUserNote.startDay = request.DateFrom;
                            // A note written by an admin is stored as already reviewed, with no
                            // review pending, and with the admin as its editor.
                            if (IsAdminSession())
                            {
                                request.WorktimeUserNote.AdminId = sessionData.Admin.Id;
                                request.WorktimeUserNote.NeedsAdminReview = false;
                                request.WorktimeUserNote.IsAdminReviewed = true;
                                request.WorktimeUserNote.UserAdminId = 0;
                            }
                            else
                            {
                                request.WorktimeUserNote.AdminId = 0;
                                // For a user session, UserAdminId records the session user only
                                // when that user writes someone else's note. It is 0 for their own
                                // note.
                                if (request.ForUserId != sessionData.User.Id)
                                    request.WorktimeUserNote.UserAdminId = sessionData.User.Id;
                                else
                                    request.WorktimeUserNote.UserAdminId = 0;
                            }

                            request.WorktimeUserNote.LastChanged = DateTime.Now;
                            WorktimeUserNoteRepository.Save(request.WorktimeUserNote);
                        }
                        else
                        {
                            // Updates an existing note. The editor fields are overwritten with the
                            // current session, and only NeedsAdminReview, IsAdminReviewed and Note
                            // are copied from the request. The stored owner and startDay are kept.
                            if (IsAdminSession())
                            {
                                forUser.AdminId = sessionData.Admin.Id;
                                forUser.UserAdminId = 0;
                            }
                            else
                            {
                                forUser.AdminId = 0;
                                forUser.UserAdminId = sessionData.User.Id;
                            }
                            forUser.NeedsAdminReview = request.WorktimeUserNote.NeedsAdminReview;
                            forUser.IsAdminReviewed = request.WorktimeUserNote.IsAdminReviewed;
                            forUser.Note = request.WorktimeUserNote.Note;
                            forUser.LastChanged = DateTime.Now;

                            WorktimeUserNoteRepository.Save(forUser);
                        }

                        // The trace is written inside the transaction, before the commit, so the
                        // trace and the note change are committed together.
                        this.SaveTraceMessage(
                            ServiceIds.SaveWorktimeUserNote,
                            TraceAction.Edit,
                            typeof(User),
                            request.ForUserId,
                            "Save worktime user note",
                            ServiceTraceTypes.MainServiceCall,
                            request.DateFrom);

                        transaction.Commit();
                        Log("SaveWorktimeUserNote " + request.DateFrom.ToString(), "", "");
                    }
                }
            }

            return response;
        }

        /// <summary>
        /// Deletes a worktime user note. Unlike the save path, the Delete rights check runs before
        /// the payload check, and month locking applies here.
        /// </summary>
        public TAEventsEditorResponse DeleteWorktimeUserNote(TAEventsEditorRequest request)
        {
            var response = new TAEventsEditorResponse();
            if (!checkLicenseAndSession(ref response))
                return response;

            if (!checkRights(ref response, ActionsEnum.Delete, request.DateFrom, request.ForUserId))
                return response;

            if (request.WorktimeUserNote == null)
            {
                response.Status = -32;
                response.Message = "User note data missing from request.";
                return response;
            }

            using (LockManager.Locker.WriteLock())
            {
                using (DBManager.dbHelper.GetConnection())
                using (var transaction = DBManager.dbHelper.BeginTransaction())
                {
                    // An unknown note id is not an error: nothing is deleted, but the trace
                    // message is still written and the transaction is committed.
                    var worktimeUserNote = WorktimeUserNoteRepository.Get(request.WorktimeUserNote.Id);
                    if (worktimeUserNote != null && worktimeUserNote.UserId != request.ForUserId)
                    {
                        response.Status = -8; // Access denied
                        response.Message = "Access denied";
                        return response;
                    }
                    if (worktimeUserNote != null)
                        WorktimeUserNoteRepository.Delete(worktimeUserNote);

                    this.SaveTraceMessage(
                        ServiceIds.DeleteWorktimeUserNote,
                        TraceAction.Delete,
                        typeof(User),
                        request.ForUserId,
                        "Delete worktime user note",
                        ServiceTraceTypes.MainServiceCall,
                        request.DateFrom);

                    transaction.Commit();
                    Log("SaveWorktimeUserNote " + request.DateFrom.ToString(), "", "");
                }
            }
            return response;
        }

        /// <summary>
        /// Sets the IgnoreInTA flag of one hardware event to request.IgnoreInTA. The global write
        /// lock is taken before the lookup, so the lookup, the checks and the update all happen
        /// under it.
        /// </summary>
        public TAEventsEditorResponse IgnoreHardwareEvent(TAEventsEditorIgnoreRequest request)
		{
			using (LockManager.Locker.WriteLock())
			{
				var response = new TAEventsEditorResponse(null, 0);

				HardwareEvent hwe = HardwareEventsRepository.Select(request.Id);
				// An unknown id returns -15 before any license or session check runs.
				if (hwe == null)
				{
					response.Status = -15;
					response.Message = "Unknown HardwareEvent: " + request.Id.ToString();
					return response;
				}
				// The && stops at the first failed check. Rights are checked against the event's
				// owner and the date of its event time.
				if (checkLicenseAndSession(ref response) && checkRights(ref response, ActionsEnum.Edit, hwe.EventTime.Date, hwe.UserId))
				{
                    var user = UsersRepository.GetUser(hwe.UserId);
					using (user.Locker.ObjectWriteLock())
					using (DBManager.dbHelper.GetConnection())
                    using (var transaction = DBManager.dbHelper.BeginTransaction())
                    {
						Log("TAEventsEditorService.UpdateHardwareEvent: UserId=" + hwe.UserId.ToString() + ", Id=" + request.Id.ToString() + ", EventTime=" + hwe.EventTime.ToString(), "", "");
						hwe.IgnoreInTA = request.IgnoreInTA;
						HardwareEventsRepository.Update(hwe);
						// This trace text is built from two translated phrases in the default
						// language plus the event time. The other ignore methods pass the
						// untranslated key instead.
						string notes = TranslationManager.Translate((hwe.IgnoreInTA ? "takit_ignore" : "takit_do_not_ignore"), CodeksConfigManager.codeksDefaultLanguage)
							 + " " + TranslationManager.Translate("mm_event", CodeksConfigManager.codeksDefaultLanguage) + " " + hwe.EventTime.ToString();

                        this.SaveTraceMessage(
                            ServiceIds.SaveTAHardwareEvent,
                            TraceAction.Edit,
                            typeof(User),
                            hwe.UserId,
                            notes,
                            ServiceTraceTypes.MainServiceCall,
                            hwe.EventTime);

                        transaction.Commit();
                    }
				}
				return response;
			}
		}

        /// <summary>
        /// Sets the IgnoreInTA flag on one automatic statistic. An unknown id returns -34. Rights
        /// are checked on the statistic's fromDate day, and the trace records the fromDate to
        /// toDate range.
        /// </summary>
        public TAEventsEditorResponse IgnoreAutomaticStatistic(TAEventsEditorIgnoreRequest request)
        {
            using (LockManager.Locker.WriteLock())
            {
                var response = new TAEventsEditorResponse(null, 0);

                AutomaticStatistic astat = AutomaticStatisticsRepository.Select(request.Id);
                if (astat == null)
                {
					response.Status = -34;
					response.Message = "Unknown AutomaticStatistic: " + request.Id.ToString();
					return response;
                }
                // The license and session checks come after the lookup, so an unknown id is
                // reported even without a valid session.
                if (checkLicenseAndSession(ref response) && checkRights(ref response, ActionsEnum.Edit, astat.fromDate.Date, astat.UserId))
                {
                    var user = UsersRepository.GetUser(astat.UserId);
                    using (user.Locker.ObjectWriteLock())
                    using (DBManager.dbHelper.GetConnection())
                    using (var tr = DBManager.dbHelper.BeginTransaction())
                    {
                        Log("TAEventsEditorService.UpdateAutomaticStatistic: UserId=" + astat.UserId.ToString() + ", Id=" + request.Id.ToString() + ", fromDate=" + astat.fromDate.ToString() + ", toDate=" + astat.toDate.ToString(), "", "");
                        astat.IgnoreInTA = request.IgnoreInTA;
                        AutomaticStatisticsRepository.Update(astat);
                        this.SaveTraceMessage(
                            ServiceIds.UpdateAutomaticStatistic,
                            TraceAction.Edit,
                            typeof(User),
                            astat.UserId,
                            (astat.IgnoreInTA ? "takit_ignore" : "takit_do_not_ignore"),
                            ServiceTraceTypes.MainServiceCall,
                            astat.fromDate,
                            astat.toDate);
                        tr.Commit();
                    }
                }
                return response;
            }
        }

		/// <summary>
		/// Sets the IgnoreInTA flag on one leave announce. An unknown id returns -35. This method
		/// has an extra license check with arguments 7 and 2 before the common checks.
		/// </summary>
		public TAEventsEditorResponse IgnoreLeaveAnnounce(TAEventsEditorIgnoreRequest request)
		{
			using (LockManager.Locker.WriteLock())
			{
				var response = new TAEventsEditorResponse(null, 0);

				LeaveAnnounce lann = LeaveAnnouncesRepository.Select(request.Id);
				if (lann == null)
				{
					response.Status = -35;
					response.Message = "Unknown LeaveAnnounce: " + request.Id.ToString();
					return response;
				}

				// This specific license is checked before checkLicenseAndSession, so a missing one
				// reports -7 even if the session is invalid.
				if (!CodeksConfigManager.haveLicense(7, 2))
				{
					response.Status = -7; // Invalid license
					response.Message = "Invalid license";
					return response;
				}

				if (checkLicenseAndSession(ref response) && checkRights(ref response, ActionsEnum.Edit, lann.DateFrom.Date, lann.UserId))
				{
                    var user = UsersRepository.GetUser(lann.UserId);
                    using (user.Locker.ObjectWriteLock())
					using (DBManager.dbHelper.GetConnection())
                    using (var tr = DBManager.dbHelper.BeginTransaction())
                    {
						Log("TAEventsEditorService.UpdateLeaveAnnounce: UserId=" + lann.UserId.ToString() + ", Id=" + lann.Id.ToString() + ", DateFrom=" + lann.DateFrom.ToString() + ", DateTo=" + lann.DateTo.ToString(), "", "");
						lann.IgnoreInTA = request.IgnoreInTA;
						LeaveAnnouncesRepository.Update(lann);
                        this.SaveTraceMessage(
                            ServiceIds.UpdateLeaveAnnounce,
                            TraceAction.Edit,
                            typeof(User),
                            lann.UserId,
                            (lann.IgnoreInTA ? "takit_ignore" : "takit_do_not_ignore"),
                            ServiceTraceTypes.MainServiceCall,
                            lann.DateFrom,
                            lann.DateTo);
                        tr.Commit();
                    }
				}
				return response;
			}
		}

		/// <summary>
		/// Sets the IgnoreInTA flag on one permit. An unknown id returns -36. The extra license
		/// check here uses arguments 7 and 3. Rights and the trace use the permit's fromTime and
		/// toTime.
		/// </summary>
		public TAEventsEditorResponse IgnorePermit(TAEventsEditorIgnoreRequest request)
		{
			using (LockManager.Locker.WriteLock())
			{
				var response = new TAEventsEditorResponse(null, 0);

				Permit perm = PermitsRepository.Select(request.Id);
				if (perm == null)
				{
					response.Status = -36;
					response.Message = "Unknown Permit: " + request.Id.ToString();
					return response;
				}

				if (!CodeksConfigManager.haveLicense(7, 3))
				{
					response.Status = -7; // Invalid license
					response.Message = "Invalid license";
					return response;
				}

				if (checkLicenseAndSession(ref response) && checkRights(ref response, ActionsEnum.Edit, perm.fromTime.Date, perm.UserId))
				{
                    var user = UsersRepository.GetUser(perm.UserId);
					using (user.Locker.ObjectWriteLock())
					using (DBManager.dbHelper.GetConnection())
                    using (var tr = DBManager.dbHelper.BeginTransaction())
                    {
						Log("TAEventsEditorService.UpdatePermit: UserId=" + perm.UserId.ToString() + ", Id=" + perm.Id.ToString() + ", fromTime=" + perm.fromTime.ToString() + ", toTime=" + perm.toTime.ToString(), "", "");
						perm.IgnoreInTA = request.IgnoreInTA;
						PermitsRepository.Update(perm);
						this.SaveTraceMessage(
							ServiceIds.UpdatePermit,
							TraceAction.Edit,
							typeof(User),
							perm.UserId,
							(perm.IgnoreInTA ? "takit_ignore" : "takit_do_not_ignore"),
							ServiceTraceTypes.MainServiceCall,
							perm.fromTime,
							perm.toTime);
						tr.Commit();
                    }
				}
				return response;
			}
		}

		/// <summary>
		/// Sets the IgnoreInTA flag on one presence announce. An unknown id returns -43. It uses
		/// the same extra license arguments as leave announces, and rights are checked on DateFrom.
		/// </summary>
		public TAEventsEditorResponse IgnorePresenceAnnounce(TAEventsEditorIgnoreRequest request)
		{
			using (LockManager.Locker.WriteLock())
			{
				var response = new TAEventsEditorResponse(null, 0);

				PresenceAnnounce prann = PresenceAnnounceRepository.Select(request.Id);
				if (prann == null)
				{
					response.Status = -43;
					response.Message = "Unknown PresenceAnnounce: " + request.Id.ToString();
					return response;
				}

				if (!CodeksConfigManager.haveLicense(7, 2))
				{
					response.Status = -7; // Invalid license
					response.Message = "Invalid license";
					return response;
				}

				if (checkLicenseAndSession(ref response) && checkRights(ref response, ActionsEnum.Edit, prann.DateFrom.Date, prann.UserId))
				{
                    var user = UsersRepository.GetUser(prann.UserId);
					using (user.Locker.ObjectWriteLock())
					using (DBManager.dbHelper.GetConnection())
                    using (var tr = DBManager.dbHelper.BeginTransaction())
                    {
						Log("TAEventsEditorService.UpdateLeaveAnnounce: UserId=" + prann.UserId.ToString() + ", Id=" + prann.Id.ToString() + ", DateFrom=" + prann.DateFrom.ToString() + ", DateTo=" + prann.DateTo.ToString(), "", "");
						prann.IgnoreInTA = request.IgnoreInTA;
						PresenceAnnounceRepository.Update(prann);
						this.SaveTraceMessage(
							ServiceIds.UpdatePresenceAnnounce,
							TraceAction.Edit,
							typeof(User),
							prann.UserId,
							(prann.IgnoreInTA ? "takit_ignore" : "takit_do_not_ignore"),
							ServiceTraceTypes.MainServiceCall,
							prann.DateFrom,
							prann.DateTo);
						tr.Commit();
                    }
				}
				return response;
			}
		}

		/// <summary>
		/// Sets the IgnoreInTA flag on one imported command. An unknown id returns -41. Owner and
		/// dates come from the command's parsed fields (ParsedUserId, ParsedDateFrom,
		/// ParsedDateTo).
		/// </summary>
		public TAEventsEditorResponse IgnoreCommand(TAEventsEditorIgnoreRequest request)
		{
			using (LockManager.Locker.WriteLock())
			{
				var response = new TAEventsEditorResponse(null, 0);

				Domain.TA.Command prec = ImportCommandsRepository.Get(request.Id);
				if (prec == null)
				{
					response.Status = -41;
					response.Message = "Unknown Command Rec: " + request.Id.ToString();
					return response;
				}

				if (checkLicenseAndSession(ref response) && checkRights(ref response, ActionsEnum.Edit, prec.ParsedDateFrom.Date, prec.ParsedUserId))
				{
                    var user = UsersRepository.GetUser(prec.ParsedUserId);
					using (user.Locker.ObjectWriteLock())
					using (DBManager.dbHelper.GetConnection())
                    using (var tr = DBManager.dbHelper.BeginTransaction())
                    {
						log.LogMessage(Message.DATA, "UserId=" + prec.ParsedUserId.ToString() + ", Rec=" + prec.Rec.ToString() + ", fromTime=" + prec.ParsedDateFrom.ToString() + ", toTime=" + prec.ParsedDateTo.ToString(), "", "IgnoreCommand");
                        prec.IgnoreInTA = request.IgnoreInTA;
						// The command repository is written with Save, while the other ignore
						// methods call Update on their repositories.
						ImportCommandsRepository.Save(prec);
						this.SaveTraceMessage(
							ServiceIds.UpdateImportCommand,
							TraceAction.Edit,
							typeof(User),
							prec.ParsedUserId,
							(prec.IgnoreInTA ? "takit_ignore" : "takit_do_not_ignore"),
							ServiceTraceTypes.MainServiceCall,
							prec.ParsedDateFrom,
							prec.ParsedDateTo);
						tr.Commit();
					} 
                }
				return response;
			}
		}

		/// <summary>
		/// Passes when at least one of the two licenses (5,0) or (6,0) is present and the current
		/// session is OK. The license is checked first, so an unlicensed call reports -7 even with
		/// a bad session. An invalid session reports -1.
		/// </summary>
		private bool checkLicenseAndSession(ref TAEventsEditorResponse response)
		{
			if (!CodeksConfigManager.haveLicense(5, 0) && !CodeksConfigManager.haveLicense(6, 0))
			{
				response.Status = -7; // Invalid license
				response.Message = "Invalid license";
				return false;
			} else if (SessionManager.CheckAnySessionStatus(GetSessionId()) != Fentevo.Application.Managers.SessionStatus.OK)
			{
				response.Status = -1; // Invalid session
				response.Message = "Invalid session";
				return false;
			}

			return true;
		}

		/// <summary>
		/// Wraps the single user id in a list, with the statistic-edit flag off.
		/// </summary>
		private bool checkRights(ref TAEventsEditorResponse response, ActionsEnum action, DateTime requestDate, int userId)
		{
			return checkRights(ref response, action, requestDate, new List<int> { userId }, false);
		}

		/// <summary>
		/// Wraps the single user id in a list and passes the statistic-edit flag through.
		/// </summary>
		private bool checkRights(ref TAEventsEditorResponse response, ActionsEnum action, DateTime requestDate, int userId, bool checkStatisticEdit)
		{
			return checkRights(ref response, action, requestDate, new List<int> { userId }, checkStatisticEdit);
		}

		/// <summary>
		/// Checks a list of users, with the statistic-edit flag off.
		/// </summary>
		private bool checkRights(ref TAEventsEditorResponse response, ActionsEnum action, DateTime requestDate, List<int> userIds)
		{
			return checkRights(ref response, action, requestDate, userIds, false);
		}

        /// <summary>
        /// Checks every user id in order and stops at the first failure, leaving that failure's
        /// status in the response. An empty list passes.
        /// </summary>
        private bool checkRights(ref TAEventsEditorResponse response, ActionsEnum action, DateTime requestDate, List<int> userIds, bool checkStatisticEdit)
        {
            foreach (int userId in userIds)
            {
                User user = UsersRepository.GetUser(userId);
                // An id with no user fails with -2, and the id is included in the message.
                if (user == null)
                {
                    response.Status = -2; // Invalid user
                    response.Message = "Unknown user. Id=" + userId.ToString();
                    return false;
                }

                // Month locking is tested only for actions other than New, and only when the
                // session has CheckMonthLocking set. It is checked for the given date.
                if (action != ActionsEnum.New && sessionData.CheckMonthLocking && TAUtils.IsEditingLocked(user.Id, requestDate))
                {
                    // Status -18 carries a translation key as its message, and Translated=false
                    // marks it as not yet translated.
                    response.Status = -18; // Editing locked
                    response.Message = "csm_editing_already_locked";
                    response.Translated = false;
                    return false;
                }

                // The -8 message is built in parts: translation keys together with the session's
                // name and the target user's name.
                if (!sessionData.HasTimeAttendanceRight(user, action, false, checkStatisticEdit))
                {
                    response.Status = -8; // Access denied
                    response.AddMessagePart(new Shared.Responses.MessageToTranslate("mm_user", false, 0));
                    response.AddMessagePart(new Shared.Responses.MessageToTranslate(sessionData.LastAndFirstName, true, 0));
                    response.AddMessagePart(new Shared.Responses.MessageToTranslate("csm_do_not_have_right_to_edit_events", false, 0));
                    response.AddMessagePart(new Shared.Responses.MessageToTranslate(user.LastAndFirstName, true, 0));
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Decides whether the session user may edit a statistic in their own weekly view. It
        /// returns false at the first condition that fails: the 7,11 license, own-user request, the
        /// user's EditOwnUserEditableStatistics flag, and month locking on startDate.
        /// </summary>
        private bool checkUserEditableStatistics(TAEventsEditorUpdateIntervalRequest request)
        {
            if (!CodeksConfigManager.haveLicense(7, 11))
                return false;
            if (!IsSessionUser(request.ForUserId))
                return false;
            if (!sessionData.User.EditOwnUserEditableStatistics)
                return false;
            if (sessionData.CheckMonthLocking && TAUtils.IsEditingLocked(request.ForUserId, request.startDate))
                return false;

            // check stat
            int statId = request.StatId;
            // When a worktime is given, a non-zero StatId must exist and be user-editable. The
            // worktime must belong to ForUserId and start exactly on startDate. After that, the
            // final check uses the worktime's own statistic.
            if (request.WorktimeId > 0)
            {
                if (request.StatId > 0)
                {
                    var stat = StatisticsRepository.GetById(request.StatId);
                    if (stat == null)
                        return false;
                    if (!stat.UserEditableInWeeklyView)
                        return false;
                }

                var wt = WorktimesRepository.GetWorktime(request.WorktimeId);
                if (wt == null)
                    return false;
                if (wt.UserId != request.ForUserId)
                    return false;
                if (wt.startDay != request.startDate)
                    return false;

                // For example, with WorktimeId 10 whose StatId is 3 and a request StatId of 5,
                // statistic 5 must be editable and statistic 3 is the one returned. With
                // WorktimeId 0, only request.StatId is checked.
                statId = wt.StatId;
            }

                var getStat = StatisticsRepository.GetById(statId);
            if (getStat == null)
                return false;

            // A missing statistic gives false. Otherwise the result is that statistic's
            // UserEditableInWeeklyView flag.
            return getStat.UserEditableInWeeklyView;
        }
        
        /// <summary>
        /// Builds a change record for the given user that covers only request.startDate. DateFrom
        /// and DateTo both equal startDate. Editor ids are 0 when the session has no admin or no
        /// user. The caller type is Admin only for ADMIN sessions and User otherwise.
        /// request.ChangeInfo must not be null.
        /// </summary>
        private TAChangeInfo FillBasicChangeInfo(TAEventsEditorUpdateIntervalRequest request, User user)
        {
            var changeInfo = new TAChangeInfo()
            {
                ChangeAction = request.ChangeInfo.ChangeAction,
                Notes = request.ChangeInfo.Notes,
                ActionTime = DateTime.Now,
                UserId = user.Id,
                DateFrom = request.startDate,
                DateTo = request.startDate,
                EditorAdmin = sessionData.Admin == null ? 0 : sessionData.Admin.Id,
                EditorUser = sessionData.User == null ? 0 : sessionData.User.Id,
                CallerType = sessionData.SessionType == SessionTypes.ADMIN ? ServiceCallerTypes.Admin : ServiceCallerTypes.User,
                RemoteAddress = RemoteIP
            };
            
            return changeInfo;
        }
    }
}
