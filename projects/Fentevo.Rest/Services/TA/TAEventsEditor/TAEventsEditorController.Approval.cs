/*
 * Exposes HTTP POST endpoints for time-attendance approval: approving and unapproving a user's
 * worked time, reading and recording confirmation of confirmable statistics on single worktimes,
 * and saving worktime user notes. Every endpoint first calls checkLicenseAndSession, then checks
 * rights through the session type held in the base controller's sessionData. Writing endpoints
 * take the global LockManager write lock, then (where used) the target user's object write lock,
 * then open a database transaction that is committed only on the success path. getShift is shared
 * by GetConfirmationData and ConfirmStatistic to resolve the shift planned for a worktime's day.
 */
using Fentevo.Rest.Controllers;
using Fentevo.Rest.Shared;
using Fentevo.Rest.Shared.Responses;
using Fentevo.Application.Managers;
using Fentevo.DAL;
using Fentevo.Domain.TA;
using Microsoft.AspNetCore.Mvc;
using System.Collections.Generic;
using System;
using System.Linq;

namespace Fentevo.Rest.Services.TA.TAEventsEditor
{
  public partial class TAEventsEditorController : FentevoWebApiControllerBase
  {
    /// <summary>
    /// Approval target depends on the TASettings approval mode: monthly mode stamps the saldo of
    /// DateFrom's month, while period mode moves the saldo lock date forward to DateTo.
    /// </summary>
    [HttpPost]
    [Route("ta/taeventseditor/tauserstats/approveworktime")]
    public TAEventsEditorResponse ApproveWorktime(TAEventsEditorRequest request)
    {
      TAEventsEditorResponse response = new TAEventsEditorResponse ();

      // On failure checkLicenseAndSession has already filled the response, so it is returned as
      // is.
      if (!checkLicenseAndSession (ref response)) {
        return response;
      }

      // Loaded before the rights checks because they need the target's department, approval flag
      // and name.
      var userToBeApproved = Fentevo.Application.Repositories.UsersRepository.GetUser (request.ForUserId);

      // Admins need the TA edit right over the target user; users may approve their own time only
      // when the target's ApproveOwnTA is set, and need the TAUSERSTATS edit right for the
      // target's department to approve anyone else. Any other session type gets status -1.
      switch (CurrentSessionType) {
        case Fentevo.FentevoLib.Definitions.SessionTypes.SESSIONTYPE_ADMIN:
          if (!HasTimeAttendanceRight (userToBeApproved, Fentevo.Domain.AdminRight.ActionsEnum.ACTION_EDIT)) {
            // The client builds the denial sentence from these parts: translation keys interleaved
            // with the admin's and target's names, with status -8.
            response.ClientMessage = new List<MessageToTranslate> ();
            response.AddMessagePart (new MessageToTranslate ("csm_administrator"));
            response.AddMessagePart (new MessageToTranslate (sessionData.Admin.LastAndFirstname, true));
            response.AddMessagePart (new MessageToTranslate ("csm_do_not_have_right_to_edit_events"));
            response.AddMessagePart (new MessageToTranslate (userToBeApproved.LastAndFirstName, true));
            response.Status = -8;
            return response; // Nema pravo na promjenu podatka
          }
          break;

        case Fentevo.FentevoLib.Definitions.SessionTypes.SESSIONTYPE_USER:
          bool userEditsHimself = IsSessionUser (userToBeApproved.Id);
          // && binds tighter than ||, so this reads (editing self and own approval not allowed) or
          // (editing another and lacking the department edit right).
          if (userEditsHimself && !userToBeApproved.ApproveOwnTA ||
              !userEditsHimself && !HasRight (Fentevo.Domain.AdminRight.ObjectTypeEnum.TAUSERSTATS,
                    Fentevo.Domain.AdminRight.ActionsEnum.ACTION_EDIT, userToBeApproved.DepartmentId.ToString ())) {
            response.ClientMessage = new List<MessageToTranslate> ();
            response.AddMessagePart (new MessageToTranslate ("mm_user"));
            response.AddMessagePart (new MessageToTranslate (sessionData.User.LastAndFirstName, true));
            response.AddMessagePart (new MessageToTranslate ("csm_do_not_have_right_to_edit_events"));
            response.AddMessagePart (new MessageToTranslate (userToBeApproved.LastAndFirstName, true));
            response.Status = -8;
            return response; // Nema pravo na promjenu podatka
          }
          break;
        default:
          response.Message = "Invalid session";
          response.Status = -1;  // SessionType nije registrirani tip!
          return response;
      }

      // Global lock first, then the user's lock, then the transaction; the other write endpoints
      // here that take both locks use the same order.
      using (Fentevo.Application.Managers.LockManager.Locker.WriteLock()) {
        using (userToBeApproved.Locker.ObjectWriteLock()) {

          using (var transaction = DBManager.dbHelper.BeginTransaction()) {

            if (Fentevo.Application.Repositories.TA.TASettings.WorktimeApprovalType == Fentevo.FentevoLib.Definitions.PeriodModes.ByMonths) {
              // Only DateFrom's year and month pick the saldo here; DateTo appears only in the
              // trace text.
              var saldo = Fentevo.Application.Repositories.TA.UserSaldoRepository.GetUserSaldoForMonth (request.ForUserId,request.DateFrom.Year, request.DateFrom.Month);
              // Only the approver id matching the session type is written; the other id keeps
              // whatever the saldo already held.
              if (CurrentSessionType == FentevoLib.Definitions.SessionTypes.SESSIONTYPE_ADMIN) {
                saldo.ApprovedByAdminId = sessionData.Admin.Id;
              } else {
                saldo.ApprovedByUserId = sessionData.User.Id;
              }
              saldo.ApprovalDate = DateTime.Now;
              Fentevo.Application.Repositories.TA.UserSaldoRepository.Update (saldo);

            } else {
              // Po periodima
              var userSaldo = Fentevo.Application.Repositories.TA.UserSaldoRepository.GetUserSaldoForMonth (request.ForUserId, request.DateTo.Year, request.DateTo.Month);

              // A saldo whose ApprovalDate is on or after DateTo already covers the requested
              // range, so the request is rejected with status -37 and an untranslated message key,
              // before any lock date is written.
              if (userSaldo.ApprovalDate >= request.DateTo) {
                // Ako je već priorvana veća datum nema potrebe za ažuriranjem
                response.Status = -37;
                response.Message = "csm_editing_already_locked";
                response.Translated = false;
                return response;
              }

              // Zero marks the approver kind that does not apply; the session check above lets
              // only admin or user sessions reach here, so exactly one id becomes non-zero.
              int adminId = 0;
              int userId = 0;
              switch (CurrentSessionType) {
                case Fentevo.FentevoLib.Definitions.SessionTypes.SESSIONTYPE_ADMIN:
                  adminId = sessionData.Admin.Id;
                  break;

                case Fentevo.FentevoLib.Definitions.SessionTypes.SESSIONTYPE_USER:
                  userId = sessionData.User.Id;
                  break;
              }
              Fentevo.Application.Repositories.TA.UserSaldoRepository.SetUserSaldoLockDate (request.ForUserId, request.DateTo, userId, adminId);
            }

            // The trace is written inside the same transaction, so it is stored together with the
            // approval.
            SaveTraceMessage (Fentevo.FentevoLib.Definitions.ServiceIds.ServiceTaStats_ApprovedWorktimes,
            Fentevo.FentevoLib.Definitions.TraceAction.ACTION_CHANGE,
            typeof (Fentevo.Domain.User),
            request.ForUserId,
            "Approved worktimes to date: "+ request.DateTo.ToString ("dd.MM.yyyy"),
            Fentevo.FentevoLib.Definitions.ServiceTraceTypes.TraceTypeInformation,
            request.DateTo);

            // Only the success path reaches the commit; the early returns above leave the
            // transaction without it.
            transaction.Commit ();

          }
        }
      }
      response.Status = 0;
      return response;
    }

    /// <summary>
    /// Follows the ApproveWorktime flow, except that admins must be super admins instead of holding
    /// the TA edit right; user sessions face the same rules as for approval.
    /// </summary>
    [HttpPost]
    [Route("ta/taeventseditor/tauserstats/unapproveworktime")]
    public TAEventsEditorResponse UnApproveWorktime(TAEventsEditorRequest request)
    {
      TAEventsEditorResponse response = new TAEventsEditorResponse();

      if (!checkLicenseAndSession(ref response)){
        return response;
      }

      var userToBeApproved = Fentevo.Application.Repositories.UsersRepository.GetUser(request.ForUserId);

      switch (CurrentSessionType){
        case Fentevo.FentevoLib.Definitions.SessionTypes.SESSIONTYPE_ADMIN:
          if (!IsSuperAdmin()) {
            response.ClientMessage = new List<MessageToTranslate>();
            response.AddMessagePart(new MessageToTranslate("csm_administrator"));
            response.AddMessagePart(new MessageToTranslate(sessionData.Admin.LastAndFirstname, true));
            response.AddMessagePart(new MessageToTranslate("csm_do_not_have_right_to_edit_events"));
            response.AddMessagePart(new MessageToTranslate(userToBeApproved.LastAndFirstName, true));
            response.Status = -8;
            return response; // Nema pravo na promjenu podatka
          }
          break;

        case Fentevo.FentevoLib.Definitions.SessionTypes.SESSIONTYPE_USER:
          bool userEditsHimself = IsSessionUser(userToBeApproved.Id);
          if (userEditsHimself && !userToBeApproved.ApproveOwnTA ||
              !userEditsHimself && !HasRight(Fentevo.Domain.AdminRight.ObjectTypeEnum.TAUSERSTATS,
                    Fentevo.Domain.AdminRight.ActionsEnum.ACTION_EDIT, userToBeApproved.DepartmentId.ToString())){
            response.ClientMessage = new List<MessageToTranslate>();
            response.AddMessagePart(new MessageToTranslate("mm_user"));
            response.AddMessagePart(new MessageToTranslate(sessionData.User.LastAndFirstName, true));
            response.AddMessagePart(new MessageToTranslate("csm_do_not_have_right_to_edit_events"));
            response.AddMessagePart(new MessageToTranslate(userToBeApproved.LastAndFirstName, true));
            response.Status = -8;
            return response; // Nema pravo na promjenu podatka
          }
          break;
        default:
          response.Message = "Invalid session";
          response.Status = -1;  // SessionType nije registrirani tip!
          return response;
      }

      using (Fentevo.Application.Managers.LockManager.Locker.WriteLock()) {
        using (userToBeApproved.Locker.ObjectWriteLock()) {

          using (var transaction = DBManager.dbHelper.BeginTransaction()){

            // Only monthly mode changes a saldo; in period mode the trace is the only thing
            // written.
            if (Fentevo.Application.Repositories.TA.TASettings.WorktimeApprovalType == Fentevo.FentevoLib.Definitions.PeriodModes.ByMonths) {
              var saldo = Fentevo.Application.Repositories.TA.UserSaldoRepository.GetUserSaldoForMonth(request.ForUserId, request.DateFrom.Year, request.DateFrom.Month);
              saldo.ApprovedByAdminId = 0;
              saldo.ApprovedByUserId = 0;
              // DateTime.MinValue compares below any DateTo, so the period-mode check in
              // ApproveWorktime no longer sees this saldo as approved.
              saldo.ApprovalDate = DateTime.MinValue;
              Fentevo.Application.Repositories.TA.UserSaldoRepository.Update(saldo);

            }

            SaveTraceMessage(Fentevo.FentevoLib.Definitions.ServiceIds.ServiceTaStats_UnApprovedWorktimes,
            Fentevo.FentevoLib.Definitions.TraceAction.ACTION_CHANGE,
            typeof(Fentevo.Domain.User),
            request.ForUserId,
            "UnApproved worktimes to date: " + request.DateTo.ToString("dd.MM.yyyy"),
            Fentevo.FentevoLib.Definitions.ServiceTraceTypes.TraceTypeInformation,
            request.DateTo);
            
            transaction.Commit();
          }
        }
      }
      response.Status = 0;
      return response;
    }

    /// <summary>
    /// Returns the subset of the requested ids whose worktime exists and has hasConfirmedStatistic
    /// set, in request order; ids with no worktime are dropped without an error.
    /// </summary>
    [HttpPost]
    [Route ("ta/taeventseditor/tauserstats/getconfirmedworktimes")]
    public TAEventsEditorResponse GetWorktimesWithConfirmedStatistic (TAEventsEditorRequest request)
    {
      var response = new TAEventsEditorResponse ();

      if (!checkLicenseAndSession (ref response)) {
        return response;
      }

      // Rights are checked once for ForUserId and DateFrom, not per worktime.
      if (!checkRights (ref response, Fentevo.Domain.AdminRight.ActionsEnum.ACTION_VIEW,request.DateFrom, request.ForUserId)) {
        return response;
      }
      response.WorktimeId = new List<int> ();

      foreach (int id in request.WorktimeId) {
        var wt = Fentevo.Application.Repositories.TA.WorktimesRepository.GetWorktime (id);
        if (wt != null) {
          if (wt.hasConfirmedStatistic) {
            response.WorktimeId.Add (id);
          }
        }
      }
      response.Status = 0;
      response.Message = "Success";
      return response;
    }

    /// <summary>
    /// Read-only preview of the confirmation form, done under the global read lock; nothing is
    /// saved.
    /// </summary>
    [HttpPost]
    [Route ("ta/taeventseditor/tauserstats/getconfirmationdata")]
    public TAEventsEditorResponse GetConfirmationData (TAEventsEditorRequest request)
    {
      var response = new TAEventsEditorResponse ();

      if (!checkLicenseAndSession (ref response)) {
        return response;
      }
      using (Fentevo.Application.Managers.LockManager.Locker.ReadLock ()) {
        // Only the first id is used; an empty list gives FirstOrDefault's 0.
        Worktime worktime = Fentevo.Application.Repositories.TA.WorktimesRepository.GetWorktime (request.WorktimeId.FirstOrDefault ());
        // The ownership check ties the worktime to ForUserId, so the rights check below covers it.
        if (worktime == null || worktime.UserId != request.ForUserId) {
          response.Status = -1;
          response.Message = "Worktime does not exist";
          return response;
        }
        if (!checkRights (ref response, Fentevo.Domain.AdminRight.ActionsEnum.ACTION_VIEW, request.DateFrom, request.ForUserId)) {
          return response;
        }
        var statistic = Fentevo.Application.Repositories.StatisticsRepository.GetById (worktime.StatId);
        // Only worktimes whose statistic is confirmable have confirmation data.
        if (statistic == null || !statistic.isConfirmable) {
          response.Status = -1;
          response.Message = "Statistic doesn't need to be confirmed";
          return response;
        }

        var user = Fentevo.Application.Repositories.UsersRepository.GetUser (request.ForUserId);
        var shift = getShift (user.Id,worktime);

        response.ConfirmationData = Fentevo.Application.Repositories.TA.StatisticConfirmationDataRepository.GetByWorktimeId (worktime.Id);
        // A missing or cancelled confirmation is pre-filled from the worktime: its start day's
        // date, its sum time, an empty reason, zero travel cost and today as order date. A stored,
        // non-cancelled confirmation is returned as saved.
        if (response.ConfirmationData == null || response.ConfirmationData.Status == StatisticConfirmationStatus.Cancelled) {
          if (response.ConfirmationData == null) {
            response.ConfirmationData = new StatisticConfirmationData ();
            response.ConfirmationData.WorktimeId = worktime.Id;
          }
          response.ConfirmationData.DateOfStatistic = worktime.startDay.Date;
          response.ConfirmationData.SumTime = worktime.sumtime;
          response.ConfirmationData.Reason = "";
          response.ConfirmationData.TravelCost = 0;
          response.ConfirmationData.DateOfOrder = DateTime.Today;
        }

        // User and shift names are overwritten from current data even for stored confirmations.
        response.ConfirmationData.UserName = user.LastAndFirstName;
        response.ConfirmationData.ShiftName = shift.Name;

      }
      response.Status = 0;
      response.Message = "Success";
      return response;
    }

    /// <summary>
    /// Confirms the statistic on one worktime: ownership, rights and confirmability are checked, a
    /// confirmation record is created or a cancelled one reused, and the worktime is flagged as
    /// confirmed, all in one transaction.
    /// </summary>
    [HttpPost]
    [Route ("ta/taeventseditor/tauserstats/confirmstatistic")]
    public TAEventsEditorResponse ConfirmStatistic (TAEventsEditorRequest request)
    {
      var response = new TAEventsEditorResponse ();

      if (!checkLicenseAndSession (ref response)) {
        return response;
      }
      // The user is loaded from ForUserId because its object lock must be held before the worktime
      // is read.
      var user = Fentevo.Application.Repositories.UsersRepository.GetUser (request.ForUserId);

      using (Fentevo.Application.Managers.LockManager.Locker.WriteLock ()) {
        using (user.Locker.ObjectWriteLock ()) {
          using (var tr = DBManager.dbHelper.BeginTransaction ()) {

            Worktime worktime = Fentevo.Application.Repositories.TA.WorktimesRepository.GetWorktime (request.WorktimeId.FirstOrDefault ());
            if (worktime == null || worktime.UserId != user.Id) {
              response.Status = -1;
              response.Message = "Worktime does not exist";
              return response;
            }
            // The worktime is fetched again through a navigator built for the user and start day;
            // the flag is later saved through this same navigator and instance.
            var userFormat = new Fentevo.Application.TA.TAWorktimesNavigator (user.Id, worktime.startDay);
            worktime = userFormat.GetById (request.WorktimeId.FirstOrDefault ());
            if (worktime == null) {
              response.Status = -1;
              response.Message = "Worktime does not exist";
              return response;
            }
            // Edit rights are checked against the worktime's own start day rather than the request
            // dates.
            if (!checkRights (ref response, Fentevo.Domain.AdminRight.ActionsEnum.ACTION_EDIT, worktime.startDay, request.ForUserId)) {
              return response;
            }

            var statistic = Fentevo.Application.Repositories.StatisticsRepository.GetById (worktime.StatId);
            if (statistic == null || !statistic.isConfirmable) {
              response.Status = -1;
              response.Message = "Statistic doesn't need to be confirmed";
              return response;
            }
            var data = Fentevo.Application.Repositories.TA.StatisticConfirmationDataRepository.GetByWorktimeId (worktime.Id);
            // A cancelled record is reused and overwritten; any other existing status means the
            // statistic is already confirmed.
            if (data == null) {
              data = new StatisticConfirmationData ();
            } else if (data.Status != StatisticConfirmationStatus.Cancelled) {
              response.Status = -1;
              response.Message = "Statistic is already confirmed";
              return response;
            }
            var shift = getShift (user.Id,worktime);

            data.UserId = user.Id;
            data.StatisticId = statistic.Id;
            data.WorktimeId = worktime.Id;
            data.ShiftId = shift.Id;
            data.ShiftName = shift.Name;
            // Stores startDay including its time part, while GetConfirmationData shows
            // startDay.Date.
            data.DateOfStatistic = worktime.startDay;
            data.SumTime = worktime.sumtime;
            data.Reason = request.Reason;
            data.TravelCost = request.TravelCost;
            data.DateOfOrder = request.DateOfOrder;
            data.Status = StatisticConfirmationStatus.Confirmed;
            data.DateOfApproval = DateTime.Today;
            // ApprovedBy holds an admin id or a user id; ApproverType stores the session type so
            // the id can be read correctly. Any non-admin session is treated as a user.
            if (sessionData.SessionType == FentevoLib.Definitions.SessionTypes.SESSIONTYPE_ADMIN) {
              data.ApprovedBy = sessionData.Admin.Id;
            } else {
              data.ApprovedBy = sessionData.User.Id;
            }
            data.ApproverType = sessionData.SessionType;
            Fentevo.Application.Repositories.TA.StatisticConfirmationDataRepository.Save (data);
            response.ConfirmationData = data;

            // This flag is what GetWorktimesWithConfirmedStatistic reports.
            worktime.hasConfirmedStatistic = true;
            userFormat.Save (worktime);

            tr.Commit ();
          }
        }
      }
      response.Status = 0;
      response.Message = "Success";
      return response;
    }

    /// <summary>
    /// Changes only reason, travel cost and order date of an existing confirmation; status and
    /// approver stay as stored, and no status check is made.
    /// </summary>
    [HttpPost]
    [Route ("ta/taeventseditor/tauserstats/updateconfirmationdata")]
    public TAEventsEditorResponse UpdateConfirmationData(TAEventsEditorRequest request) {
      var response = new TAEventsEditorResponse ();

      if (!checkLicenseAndSession (ref response)) {
        return response;
      }
      using (Fentevo.Application.Managers.LockManager.Locker.WriteLock ()) {
        using (var tr = DBManager.dbHelper.BeginTransaction ()) {
          
          // Looked up by the first worktime id; UserId must match ForUserId so the rights check
          // below applies to this record.
          StatisticConfirmationData data = Fentevo.Application.Repositories.TA.StatisticConfirmationDataRepository.GetByWorktimeId (request.WorktimeId.FirstOrDefault ());
          if (data == null || data.UserId != request.ForUserId) {
            response.Status = -1;
            response.Message = "Statistic confirmation data not found";
            return response;
          }
          // Rights are checked against the stored DateOfStatistic.
          if (!checkRights (ref response, Fentevo.Domain.AdminRight.ActionsEnum.ACTION_EDIT, data.DateOfStatistic, request.ForUserId)) {
            return response;
          }
          data.Reason = request.Reason;
          data.TravelCost = request.TravelCost;
          data.DateOfOrder = request.DateOfOrder;
          Fentevo.Application.Repositories.TA.StatisticConfirmationDataRepository.Save (data);
          tr.Commit ();
        }
      }
      return response;
    }

    /// <summary>
    /// Marks a confirmation as cancelled and clears the worktime's flag in one transaction; the
    /// record is kept, so ConfirmStatistic and GetConfirmationData can reuse it.
    /// </summary>
    [HttpPost]
    [Route("ta/taeventseditor/tauserstats/cancelstatisticconfirmation")]
    public TAEventsEditorResponse CancelStatisticConfirmation(TAEventsEditorRequest request) {
      var response = new TAEventsEditorResponse();

      if (!checkLicenseAndSession(ref response)) {
        return response;
      }
      Worktime worktime = Fentevo.Application.Repositories.TA.WorktimesRepository.GetWorktime(request.WorktimeId.FirstOrDefault());
      if (worktime == null) {
        response.Status = -1;
        response.Message = "Worktime does not exist";
        return response;
      }
      // Rights and locks use the worktime's own owner, not ForUserId.
      if (!checkRights(ref response, Fentevo.Domain.AdminRight.ActionsEnum.ACTION_EDIT, worktime?.startDay ?? request.DateFrom, worktime.UserId)) {
        return response;
      }

      var user = Fentevo.Application.Repositories.UsersRepository.GetUser(worktime.UserId);
      using (Fentevo.Application.Managers.LockManager.Locker.WriteLock()) {
        using (user.Locker.ObjectWriteLock()) {
          using (var tr = DBManager.dbHelper.BeginTransaction()) {
            
            StatisticConfirmationData data = Fentevo.Application.Repositories.TA.StatisticConfirmationDataRepository.GetByWorktimeId(request.WorktimeId.FirstOrDefault());
            if (data == null) {
              response.Status = -1;
              response.Message = "Statistic confirmation data not found";
              return response;
            }
            data.Status = StatisticConfirmationStatus.Cancelled;
            // The response carries the record returned by Save.
            response.ConfirmationData = Fentevo.Application.Repositories.TA.StatisticConfirmationDataRepository.Save (data);

            // As in ConfirmStatistic, the worktime is reloaded through a navigator for the owner
            // and start day before its flag is changed.
            var userFormat = new Fentevo.Application.TA.TAWorktimesNavigator(user.Id, worktime.startDay);
            worktime = userFormat.GetById (request.WorktimeId.FirstOrDefault ());
            if (worktime == null) {
              response.Status = TAEventsEditorResponse.WorktimeNotFound;
              response.Message = "Worktime with id=" + request.WorktimeId?.FirstOrDefault().ToString() + " was not found";
              // The rollback also undoes the Cancelled status saved above.
              tr.Rollback ();
              return response;
            }
            worktime.hasConfirmedStatistic = false;
            userFormat.Save(worktime);
            tr.Commit();
          }
        }
      }
      return response;
    }

    // pronalaženje šihta usera za dan radnog vremena
    Fentevo.Domain.TA.Shift getShift(int userId, Fentevo.Domain.TA.Worktime worktime) {

      // Resolves the worktime's day to the shift of its first planned schedule. When nothing is
      // planned or the shift is not found, a new unsaved Shift with an empty name is returned, so
      // callers can read Name and Id without null checks.
      Fentevo.Domain.TA.Shift shift = null;

      DateTime date = worktime.startDay.Date;
      // user shift.
      List<Fentevo.Domain.TA.ShiftSchedule> shedule = Fentevo.Application.Repositories.ShiftsRepository.GetUsersPlannedShiftSchedules(userId, date);
      if (shedule.Count > 0) {
        // With several schedules on the day, only the first in repository order counts.
        var shiftId = shedule.First().ShiftId;
        shift = Fentevo.Application.Repositories.ShiftsRepository.GetShift(shiftId);
      }
      if (shift == null) {
        shift = new Shift();
        shift.Name = "";
      }
      return shift;
    }

    /// <summary>
    /// Creates or updates a note on a user's worktime. The rights needed depend on whether the
    /// session user is the note's owner.
    /// </summary>
    [HttpPost]
    [Route ("ta/taeventseditor/tauserstats/saveworktimeusernote")]
    public TAEventsEditorResponse SaveWorktimeUserNote (TAEventsEditorRequest request)
    {
      var response = new TAEventsEditorResponse ();

      if (!checkLicenseAndSession (ref response)) {
        return response;
      }
      // Without note data there is nothing to save, so the request is rejected before any rights
      // check.
      if (request.WorktimeUserNote == null) {
        response.Status = TAEventsEditorResponse.NoWorktimeUserNoteData;
        response.Message = "User note data missing from request.";
        return response;
      }

      DateTime rightsDate = request.DateFrom;
      // Yearly notes are checked against the first day of the following year; a DateFrom in year Y
      // gives January 1 of Y+1.
      if (request.WorktimeUserNote.UserNoteType == Fentevo.FentevoLib.Definitions.UserDocumentTitle.Yearly) {
        rightsDate = new DateTime (rightsDate.Year + 1, 1, 1);
      }

      // Owners writing their own note need only the view right; anyone else needs the edit right.
      // The two IsSessionUser tests exclude each other, so only one checkRights call runs, and on
      // failure the response holds its error and nothing is saved.
      if (IsSessionUser (request.ForUserId) && checkRights (ref response, Fentevo.Domain.AdminRight.ActionsEnum.ACTION_VIEW, rightsDate, request.ForUserId) ||
          !IsSessionUser (request.ForUserId) && checkRights (ref response, Fentevo.Domain.AdminRight.ActionsEnum.ACTION_EDIT, rightsDate, request.ForUserId)) {
        using (Fentevo.Application.Managers.LockManager.Locker.WriteLock ()) {
          using (var transaction = DBManager.dbHelper.BeginTransaction ()) {

            // The note's Id decides between update and creation; an unknown Id makes the request's
            // note a new record.
            var note = Fentevo.Application.Repositories.TA.WorktimeUserNoteRepository.Get (request.WorktimeUserNote.Id);
            if (note == null) {
              // A new note's owner and start day always come from ForUserId and DateFrom. Admin
              // notes are saved as reviewed and needing no review; user notes keep the review
              // flags sent, and record the acting user in UserAdminId only when written for
              // someone else.
              request.WorktimeUserNote.UserId = request.ForUserId;
              request.WorktimeUserNote.startDay = request.DateFrom;
              if (IsAdminSession ()) {
                request.WorktimeUserNote.AdminId = sessionData.Admin.Id;
                request.WorktimeUserNote.NeedsAdminReview = false;
                request.WorktimeUserNote.IsAdminReviewed = true;
                request.WorktimeUserNote.UserAdminId = 0;
              } else {
                request.WorktimeUserNote.AdminId = 0;
                if (request.ForUserId != sessionData.User.Id) {
                  request.WorktimeUserNote.UserAdminId = sessionData.User.Id;
                } else {
                  request.WorktimeUserNote.UserAdminId = 0;
                }
              }
              request.WorktimeUserNote.LastChanged = DateTime.Now;
              Fentevo.Application.Repositories.TA.WorktimeUserNoteRepository.Save (request.WorktimeUserNote);
            } else if (note.UserId == request.ForUserId) {
              if (IsAdminSession ()) {
                // On update the author fields always name the last editor; a user session sets
                // UserAdminId even on their own note, unlike on creation.
                note.AdminId = sessionData.Admin.Id;
                note.UserAdminId = 0;
              } else {
                note.AdminId = 0;
                note.UserAdminId = sessionData.User.Id;
              }
              note.NeedsAdminReview = request.WorktimeUserNote.NeedsAdminReview;
              note.IsAdminReviewed = request.WorktimeUserNote.IsAdminReviewed;
              note.Note = request.WorktimeUserNote.Note;
              note.LastChanged = DateTime.Now;
              Fentevo.Application.Repositories.TA.WorktimeUserNoteRepository.Save (note);
            }

            SaveTraceMessage (Fentevo.FentevoLib.Definitions.ServiceIds.ServiceTaStats_SavedWorktimeUserNote,
            Fentevo.FentevoLib.Definitions.TraceAction.ACTION_CHANGE,
            typeof (Fentevo.Domain.User),
            request.ForUserId,
            "Save worktime user note",
            Fentevo.FentevoLib.Definitions.ServiceTraceTypes.TraceTypeInformation,
            request.DateFrom);

            transaction.Commit ();
            // Logged after the commit, so it runs only once the save has gone through.
            Log ("SaveWorktimeUserNote " + request.DateFrom.ToString (), "", "");
          }
        }
      }
      return response;
    }
  }
}
