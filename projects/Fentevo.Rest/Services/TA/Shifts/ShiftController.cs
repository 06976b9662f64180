/*
 * Exposes POST endpoints under "json/[action]" for shifts, their per-day schedules, the users
 * placed on those schedules, and queued notification sending. Each action builds a ShiftsResponse
 * and first passes a license, admin-session and right check. Most actions use
 * CheckLicenseAndSession with the right they need; GetShifts does the check inline. Reads then run
 * under an upgradable read lock. Changes run under a write lock with a database transaction nested
 * inside it. Referenced records are validated, repositories do the work, a trace message is
 * written, and Commit comes last, so every failure returns before committing with a negative
 * Status. SendNotifications only collects the allowed users and queues a background task.
 */
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.Application.Services;
using Fentevo.DAL;
using Fentevo.Domain;
using Fentevo.Domain.TA;
using Fentevo.FentevoLib;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Translations;
using Fentevo.Rest.Controllers;
using Fentevo.Rest.Extensions;
using Fentevo.Rest.Shared.Requests;
using Fentevo.Rest.Shared.Responses;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;

namespace Fentevo.Rest.Services.TA.Shifts;

/// <summary>
/// Controller for <see cref="Shift">Shift</see> type class <br/>
/// Notice that all class methods are postback only to be more secure
/// </summary>
[ApiController]
[Route("json/[action]")]
public class ShiftController : FentevoWebApiControllerBase {
  /// <summary>Class constructor</summary>
  public ShiftController(IHttpContextAccessor httpContextAccessor) : base(typeof(ShiftController), httpContextAccessor) { }

  // Shifts
  #region [GetShifts]

  /// <summary>
  /// Method returns shift list<br />
  /// Result array Shifts
  /// </summary>
  [HttpPost]
  public JsonResult GetShifts() {
    // The check order is license, admin session, then rights, and the first failure ends the
    // request.
    ShiftsResponse response = new ShiftsResponse();
    #region [check license and session state]
    //license
    if (!CodeksConfigManager.haveLicense(7, 6)) {
      // Status -1 for a missing license matches the code used by CheckLicenseAndSession, so
      // clients see the same codes from every action.
      response.SetMessageInvalidLicense(-1);
      return response.JsonResultWrapped(true);
    }
    //session
    if (!IsAdminSession()) {
      // A non-admin session is reported through the same invalid-license setter, distinguished
      // only by status -2.
      response.SetMessageInvalidLicense(-2);
      return response.JsonResultWrapped(true);
    }
    //right
    if (!HasRight(AdminRight.ObjectTypeEnum.TimeAttendance, AdminRight.ActionsEnum.Read, AdminRight.MenuActions.TAShiftSchedule.ToString()) && !HasRight(AdminRight.ObjectTypeEnum.TimeAttendance, AdminRight.ActionsEnum.Read, AdminRight.MenuActions.TATimetableSettings.ToString())) {
      // Read access passes with either the TAShiftSchedule or the TATimetableSettings read right,
      // while CheckLicenseAndSession accepts only TAShiftSchedule. The error names only
      // TAShiftSchedule even though either right would have sufficed.
      response.SetMessageInsufficientRights(-11, AdminRight.ObjectTypeEnum.TimeAttendance.ToString(), AdminRight.ActionsEnum.Read.ToString(), AdminRight.MenuActions.TAShiftSchedule.ToString());
      return response.JsonResultWrapped(true);
    }
    #endregion
    // Listing shifts only reads, so an upgradable read lock is taken rather than the write lock
    // the saving actions use.
    using (LockManager.Locker.UpgradableReadLock()) {
      response.Shifts = ShiftsRepository.GetShifts();
      // Object id 0 is traced because the read covers the whole list rather than one shift.
      SaveTraceMessage(ServiceIds.GetShifts, TraceAction.Read, typeof(Shift), 0);
    }
    return response.JsonResultWrapped();
  }

  #endregion
  #region [SaveShift]

  /// <summary>
  /// Method saves shift
  /// </summary>
  /// <param name="request"><see cref="ShiftsRequest.Shift">Shift</see> type parameter</param>
  [HttpPost]
  public JsonResult SaveShift(ShiftsRequest request) {
    // Id 0 marks a new shift and needs the Create right and a Create trace. Any other Id needs
    // Update, for example Id 15 checks the Update right.
    Shift shift = request.Shift;
    ShiftsResponse response = new ShiftsResponse();
    AdminRight.ActionsEnum action = AdminRight.ActionsEnum.Create;
    TraceAction traceAction = TraceAction.Create;
    if (shift.Id != 0) {
      action = AdminRight.ActionsEnum.Update;
      traceAction = TraceAction.Update;
    }
    // On failure CheckLicenseAndSession has already filled the response with status and message,
    // so only the wrap is left.
    if (!CheckLicenseAndSession(ref response, action))
      return response.JsonResultWrapped(true);
    // The lock is taken before the transaction and released after it, so no other writer runs
    // between validation and commit.
    using (LockManager.Locker.WriteLock()) {
      using (FentevoTransaction t = DBManager.dbHelper.BeginTransaction()) {
        //check if shift exists
        if (shift.Id != 0) {
          // An update must target an existing row. Otherwise status -4 is returned and nothing is
          // saved.
          if (!ShiftsRepository.ShiftExistsById(shift.Id)) {
            response.Status = -4;
            response.Message = "Unknown shift";
            return response.JsonResultWrapped(true);
          }
        }
        // only shifts of type Shift can be set for individual users
        if (shift.ForUserId > 0) {
          if (shift.ShiftType != ShiftTypes.Shift) {
            response.Status = -12;
            response.Message = "Only shifts of type Shift can be set for individual users";
            return response.JsonResultWrapped(true);
          }
        }
        // save
        ShiftsRepository.SaveShift(shift);
        // The trace reads shift.Id after the repository call, so it records whatever Id the shift
        // holds after saving.
        SaveTraceMessage(ServiceIds.SaveShift, traceAction, typeof(Shift), shift.Id);
        // Commit follows both the save and the trace. Every early return above leaves the
        // transaction uncommitted.
        t.Commit();
        // The saved shift object is echoed back as the single entry of Shifts.
        response.Shifts.Add(shift);
      }
    }
    return response.JsonResultWrapped();
  }

  #endregion
  #region [DeleteShift]

  /// <summary>
  /// Method deletes shift
  /// </summary>
  /// <param name="request">Request request</param>
  [HttpPost]
  public JsonResult DeleteShift(ShiftsRequest request) {
    // Only the id is taken from the request. The shift is loaded below both to validate it and to
    // return the stored copy.
    int shiftId = request.ShiftId;
    ShiftsResponse response = new ShiftsResponse();
    if (!CheckLicenseAndSession(ref response, AdminRight.ActionsEnum.Delete))
      return response.JsonResultWrapped(true);
    using (LockManager.Locker.WriteLock()) {
      using (FentevoTransaction t = DBManager.dbHelper.BeginTransaction()) {
        // get shift
        Shift? shift = ShiftsRepository.GetShift(shiftId);
        // A missing shift uses the same -4 code as SaveShift.
        if (shift is null) {
          response.Status = -4;
          response.Message = "Unknown shift";
          return response.JsonResultWrapped(true);
        }
        // delete
        ShiftsRepository.DeleteShift(shift);
        SaveTraceMessage(ServiceIds.DeleteShift, TraceAction.Delete, typeof(Shift), shift.Id);
        t.Commit();
        // The deleted shift is returned so the client can identify which entry went away.
        response.Shifts.Add(shift);
      }
    }
    return response.JsonResultWrapped();
  }

  #endregion

  // Shift Schedules
  #region [GetShiftSchedules]

  /// <summary>
  /// Method returns shift schedules
  /// </summary>
  /// <param name="request">Request request</param>
  [HttpPost]
  public JsonResult GetShiftSchedules(ShiftsRequest request) {
    // Schedules are requested for one shift over the inclusive day window given by DateFrom and
    // DateTo.
    int shiftId = request.ShiftId;
    DateTime dateFrom = request.DateFrom;
    DateTime dateTo = request.DateTo;
    ShiftsResponse response = new ShiftsResponse();
    if (!CheckLicenseAndSession(ref response, AdminRight.ActionsEnum.Read))
      return response.JsonResultWrapped(true);
    using (LockManager.Locker.UpgradableReadLock()) {
      // get shift
      Shift? shift = ShiftsRepository.GetShift(shiftId);
      // The shift is checked before the date range, so an unknown shift with a bad range reports
      // -4, not -3.
      if (shift is null) {
        response.Status = -4;
        response.Message = "Unknown shift";
        return response.JsonResultWrapped(true);
      }
      // check date range
      int dayDiff = (dateTo - dateFrom).Days;
      // The range must be 0 to 31 days. For example, the 1st to the same day is 0 and accepted, a
      // month of 31 days ending on the next month's 1st is 31 and accepted, one day more is 32 and
      // rejected, and a DateTo before DateFrom is negative and rejected.
      if (dayDiff < 0 || dayDiff > 31) {
        response.Status = -3;
        response.Message = "Invalid date range";
        return response.JsonResultWrapped(true);
      }
      // get shift schedules
      response.ShiftSchedules = ShiftsRepository.GetShiftSchedules(shiftId, dateFrom, dateTo);
      // User counts come from a separate query over the same shift and window, so the client gets
      // schedules and their headcounts together.
      response.ShiftScheduleUserCounts = ShiftsRepository.GetShiftSchedulesUserCounts(shiftId, dateFrom, dateTo);
      SaveTraceMessage(ServiceIds.GetShiftSchedules, TraceAction.Read, typeof(Shift), shiftId);
    }
    return response.JsonResultWrapped(false, false);
  }

  #endregion
  #region [SaveShiftSchedule/SaveShiftSchedules]

  /// <summary>
  /// Method saves shift schedule <br />
  /// Result array ShiftSchedules
  /// </summary>
  /// <param name="request"><see cref="ShiftsRequest.ShiftSchedule">ShiftSchedule</see> type parameter</param>
  [HttpPost]
  public JsonResult SaveShiftSchedule(ShiftsRequest request) {
    // A single schedule is validated and saved by InternalSaveShiftSchedule inside this action's
    // lock and transaction.
    ShiftSchedule shiftSchedule = request.ShiftSchedule;
    ShiftsResponse response = new ShiftsResponse();
    if (!CheckLicenseAndSession(ref response, AdminRight.ActionsEnum.Update))
      return response.JsonResultWrapped(true);
    using (LockManager.Locker.WriteLock()) {
      using (FentevoTransaction t = DBManager.dbHelper.BeginTransaction()) {
        //check if shift schedule exists
        if (!InternalSaveShiftSchedule(response, shiftSchedule, out Timetable? timetable))
          return response.JsonResultWrapped(true);
        // get saved shift schedules
        response.ShiftSchedules = ShiftsRepository.GetShiftSchedules(shiftSchedule.ShiftId, shiftSchedule.ScheduleDay, shiftSchedule.ScheduleDay);
        // save trace
        string serviceTrace = TranslationManager.Translate("takit_day", null, sessionData.Language) + " " + shiftSchedule.ScheduleDay.ToString("d");
        if (timetable is not null)
          serviceTrace += ", " + timetable.ToString();
        // The schedule day is passed as an extra trace argument alongside the text.
        SaveTraceMessage(ServiceIds.SaveShiftSchedule, TraceAction.Update, typeof(Shift), shiftSchedule.ShiftId, serviceTrace, ServiceTraceTypes.Ok, shiftSchedule.ScheduleDay);
        t.Commit();
      }
    }
    return response.JsonResultWrapped();
  }

  /// <summary>
  /// Method saves shift schedules <br />
  /// Result array ShiftSchedules
  /// </summary>
  /// <param name="request"><see cref="ShiftsRequest.ShiftSchedules">ShiftSchedules</see> type parameter</param>
  [HttpPost]
  public JsonResult SaveShiftSchedules(ShiftsRequest request) {
    // All schedules in the batch share one transaction, so a failure on any item rolls back the
    // ones saved before it.
    List<ShiftSchedule> shiftSchedules = request.ShiftSchedules;
    ShiftsResponse response = new ShiftsResponse();
    if (!CheckLicenseAndSession(ref response, AdminRight.ActionsEnum.Update))
      return response.JsonResultWrapped(true);
    using (LockManager.Locker.WriteLock()) {
      using (FentevoTransaction t = DBManager.dbHelper.BeginTransaction()) {
        //save new shift schedules
        foreach (ShiftSchedule shiftSchedule in shiftSchedules) {
          // An existing schedule for the same shift and day lends its Id. An incoming item with Id
          // 0 for an occupied day then takes the update path instead of failing with -13. For
          // example, Id 0 with stored Id 77 becomes Id 77.
          ShiftSchedule? shiftScheduleToUpdate = ShiftsRepository.GetShiftSchedules(shiftSchedule.ShiftId, shiftSchedule.ScheduleDay, shiftSchedule.ScheduleDay, false).FirstOrDefault();
          if (shiftScheduleToUpdate is not null)
            shiftSchedule.Id = shiftScheduleToUpdate.Id;
          // The first failing item stops the loop. Rollback discards the whole batch, and the
          // response carries that item's status.
          if (!InternalSaveShiftSchedule(response, shiftSchedule, out Timetable? timetable)) {
            t.Rollback();
            return response.JsonResultWrapped(true);
          }
          // save trace
          string serviceTrace = TranslationManager.Translate("takit_day", null, sessionData.Language) + " " + shiftSchedule.ScheduleDay.ToString("d");
          if (timetable is not null)
            serviceTrace += ", " + timetable.ToString();
          // One trace entry is written per saved schedule, each with its own day.
          SaveTraceMessage(ServiceIds.SaveShiftSchedules, TraceAction.Update, typeof(Shift), shiftSchedule.ShiftId, serviceTrace, ServiceTraceTypes.Ok, shiftSchedule.ScheduleDay);
        }
        // Commit runs only after every item has saved.
        t.Commit();
      }
    }
    return response.JsonResultWrapped();
  }

  /// <summary>
  /// Shared validation and save for one schedule, used by both save actions. It returns false with
  /// Status and a ClientMessage set, and leaves timetable non-null only when a nonzero TimetableId
  /// was found. On success it appends the schedule to response.ShiftSchedules, and the caller
  /// commits.
  /// </summary>
  private bool InternalSaveShiftSchedule(ShiftsResponse response, ShiftSchedule shiftSchedule, out Timetable? timetable) {
    timetable = null;
    // ClientMessage is created on first use so the error branches can add to it. Errors here
    // travel as translatable client messages rather than through Message.
    if (response.ClientMessage is null)
      response.ClientMessage = [];
    // try to find saved shift schedule
    if (shiftSchedule.Id == 0) {
      List<ShiftSchedule> shiftSchedules = ShiftsRepository.GetShiftSchedules(shiftSchedule.ShiftId, shiftSchedule.ScheduleDay, shiftSchedule.ScheduleDay, false);
      if (shiftSchedules.Count > 0) {
        response.ClientMessage.Add(new MessageToTranslate("Shift schedule for selected date already exists!", true));
        response.Status = -13;
        return false;
      }
    }
    else {
      if (!ShiftsRepository.ShiftScheduleExistsById(shiftSchedule.Id)) {
        response.ClientMessage.Add(new MessageToTranslate("Unknown shift schedule", true));
        response.Status = -5;
        return false;
      }
    }
    // get shift
    Shift? shift = ShiftsRepository.GetShift(shiftSchedule.ShiftId);
    if (shift is null) {
      response.ClientMessage.Add(new MessageToTranslate("Unknown shift", true));
      response.Status = -4;
      return false;
    }
    // get timetable if needed
    if (shiftSchedule.TimetableId != 0) {
      timetable = TimetablesRepository.Get(shiftSchedule.TimetableId);
      if (timetable is null) {
        response.ClientMessage.Add(new MessageToTranslate("Unknown timetable", true));
        response.Status = -7;
        return false;
      }
    }
    //save
    ShiftsRepository.SaveShiftSchedule(shiftSchedule);
    response.ShiftSchedules.Add(shiftSchedule);
    return true;
  }

  #endregion
  #region [CopyShiftSchedule]

  /// <summary>
  /// Method copies shift schedule to selected date range <br />
  /// </summary>
  /// <param name="request"><see cref="ShiftsRequest">ShiftsRequest</see> type parameter</param>
  [HttpPost]
  public JsonResult CopyShiftSchedule(ShiftsRequest request) {
    // The source schedule is identified by id, and DateFrom and DateTo give the target range
    // passed to the repository copy.
    int shiftScheduleId = request.ShiftScheduleId;
    DateTime dateFrom = request.DateFrom;
    DateTime dateTo = request.DateTo;
    ShiftsResponse response = new ShiftsResponse();
    if (!CheckLicenseAndSession(ref response, AdminRight.ActionsEnum.Update))
      return response.JsonResultWrapped(true);
    using (LockManager.Locker.WriteLock()) {
      using (FentevoTransaction t = DBManager.dbHelper.BeginTransaction()) {
        // get shift schedule
        ShiftSchedule? shiftSchedule = ShiftsRepository.GetShiftSchedule(shiftScheduleId);
        // Only the source schedule's existence is validated before the copy.
        if (shiftSchedule is null) {
          response.Status = -5;
          response.Message = "Unknown shift schedule";
          return response.JsonResultWrapped(true);
        }
        //save
        ShiftsRepository.CopyShiftSchedule(shiftSchedule.Id, dateFrom, dateTo);
        // return new shift schedules
        response.ShiftSchedules = ShiftsRepository.GetShiftSchedules(shiftSchedule.ShiftId, dateFrom, dateTo);
        response.ShiftScheduleUserCounts = ShiftsRepository.GetShiftSchedulesUserCounts(shiftSchedule.ShiftId, dateFrom, dateTo);
        // save trace
        string serviceTrace = TranslationManager.Translate("takit_day", null, sessionData.Language) + " " + shiftSchedule.ScheduleDay.ToString("d");
        SaveTraceMessage(ServiceIds.CopyShiftSchedule, TraceAction.Update, typeof(Shift), shiftSchedule.ShiftId, serviceTrace, ServiceTraceTypes.Ok, dateFrom, dateTo);
        t.Commit();
      }
    }
    return response.JsonResultWrapped();
  }

  #endregion
  #region [ClearShiftSchedule]

  /// <summary>
  /// Method clears shift schedule (removes all users and timetable) <br />
  /// </summary>
  /// <param name="request"><see cref="ShiftsRequest">ShiftsRequest</see> type parameter</param>
  [HttpPost]
  public JsonResult ClearShiftSchedule(ShiftsRequest request) {
    // Clearing keeps the schedule row but resets its timetable and work obligation and removes its
    // users.
    int shiftScheduleId = request.ShiftScheduleId;
    ShiftsResponse response = new ShiftsResponse();
    if (!CheckLicenseAndSession(ref response, AdminRight.ActionsEnum.Update))
      return response.JsonResultWrapped(true);
    using (LockManager.Locker.WriteLock()) {
      using (FentevoTransaction t = DBManager.dbHelper.BeginTransaction()) {
        // get shift schedule
        ShiftSchedule? shiftSchedule = ShiftsRepository.GetShiftSchedule(shiftScheduleId);
        if (shiftSchedule is null) {
          response.Status = -5;
          response.Message = "Unknown shift schedule";
          return response.JsonResultWrapped(true);
        }
        //clear timetable
        shiftSchedule.TimetableId = 0;
        shiftSchedule.WorkObligation = 0;
        // The reset schedule is saved first, and then its user assignments are removed in the same
        // transaction.
        ShiftsRepository.SaveShiftSchedule(shiftSchedule);
        // remove all users
        ShiftsRepository.RemoveAllUsersFromShiftSchedule(shiftScheduleId);
        // return new shift schedule
        response.ShiftSchedules.Add(shiftSchedule);
        // The count entry is built directly, because all users were just removed. It is a zero
        // count plus the day in the sortable "s" pattern (yyyy-MM-ddTHH:mm:ss).
        response.ShiftScheduleUserCounts.Add(new object[] { 0, shiftSchedule.ScheduleDay.ToString("s") });
        // save trace
        string serviceTrace = TranslationManager.Translate("takit_day", null, sessionData.Language) + " " + shiftSchedule.ScheduleDay.ToString("d");
        SaveTraceMessage(ServiceIds.ClearShiftSchedule, TraceAction.Update, typeof(Shift), shiftSchedule.ShiftId, serviceTrace, ServiceTraceTypes.Ok, shiftSchedule.ScheduleDay);
        t.Commit();
      }
    }
    return response.JsonResultWrapped();
  }

  #endregion

  // Shift Schedule Users
  #region [GetShiftScheduleUsers]

  /// <summary>
  /// Method returns shift schedule users
  /// </summary>
  /// <param name="request">Request request</param>
  [HttpPost]
  public JsonResult GetShiftScheduleUsers(ShiftsRequest request) {
    // Users are listed for one schedule, which is loaded first so the trace can name its day and
    // shift.
    int shiftScheduleId = request.ShiftScheduleId;
    ShiftsResponse response = new ShiftsResponse();
    if (!CheckLicenseAndSession(ref response, AdminRight.ActionsEnum.Read))
      return response.JsonResultWrapped(true);
    using (LockManager.Locker.UpgradableReadLock()) {
      ShiftSchedule? shiftSchedule = ShiftsRepository.GetShiftSchedule(shiftScheduleId);
      if (shiftSchedule is null) {
        response.Status = -5;
        response.Message = "Unknown shift schedule";
        return response.JsonResultWrapped(true);
      }
      // This list reads by the schedule id, which was checked to exist just above.
      response.ShiftScheduleUsers = ShiftsRepository.GetShiftScheduleUsers(shiftScheduleId);
      // save trace
      string serviceTrace = TranslationManager.Translate("takit_day", null, sessionData.Language) + " " + shiftSchedule.ScheduleDay.ToString("d");
      SaveTraceMessage(ServiceIds.GetShiftScheduleUsers, TraceAction.Read, typeof(Shift), shiftSchedule.ShiftId, serviceTrace, ServiceTraceTypes.Ok, shiftSchedule.ScheduleDay);
    }
    return response.JsonResultWrapped();
  }

  #endregion
  #region [AddUserToShiftSchedule/RemoveUserFromShiftSchedule]

  /// <summary>
  /// Method adds user to shift schedule
  /// </summary>
  /// <param name="request"><see cref="ShiftsRequest.ShiftScheduleUser">ShiftScheduleUser</see> type parameter</param>
  [HttpPost]
  public JsonResult AddUserToShiftSchedule(ShiftsRequest request) {
    // The checks run in a fixed order, each a distinct status: an existing record for a nonzero Id
    // (-6), then the schedule (-5), the user (-9), and finally the interval (-8).
    ShiftScheduleUser shiftScheduleUser = request.ShiftScheduleUser;
    ShiftsResponse response = new ShiftsResponse();
    if (!CheckLicenseAndSession(ref response, AdminRight.ActionsEnum.Update))
      return response.JsonResultWrapped(true);
    using (LockManager.Locker.WriteLock()) {
      using (FentevoTransaction t = DBManager.dbHelper.BeginTransaction()) {
        //check if shift schedule user exists
        if (shiftScheduleUser.Id != 0) {
          ShiftScheduleUser? shiftScheduleUserSaved = ShiftsRepository.GetShiftScheduleUser(shiftScheduleUser.Id);
          if (shiftScheduleUserSaved is null) {
            response.Status = -6;
            response.Message = "Unknown shift schedule user";
            return response.JsonResultWrapped(true);
          }
        }
        //check if shift schedule exists
        ShiftSchedule? shiftSchedule = ShiftsRepository.GetShiftSchedule(shiftScheduleUser.ShiftScheduleId);
        if (shiftSchedule is null) {
          response.Status = -5;
          response.Message = "Unknown shift schedule";
          return response.JsonResultWrapped(true);
        }
        //check if user exists
        User? user = UsersRepository.GetUser(shiftScheduleUser.UserId);
        if (user is null) {
          response.Status = -9;
          response.Message = "Unknown user";
          return response.JsonResultWrapped(true);
        }
        //check if interval exists
        if (shiftScheduleUser.IntervalId != 0) {
          Interval? interval = TimetablesRepository.GetInterval(shiftScheduleUser.IntervalId);
          if (interval is null) {
            response.Status = -8;
            response.Message = "Unknown interval";
            return response.JsonResultWrapped(true);
          }
        }
        //add user
        ShiftsRepository.AddUserToShiftSchedule(shiftScheduleUser);
        // return new shift schedule users
        response.ShiftScheduleUsers.Add(shiftScheduleUser);
        // Counts are refreshed for just the schedule's shift and day, the only one the addition
        // changes.
        response.ShiftScheduleUserCounts = ShiftsRepository.GetShiftSchedulesUserCounts(shiftSchedule.ShiftId, shiftSchedule.ScheduleDay, shiftSchedule.ScheduleDay);
        // save trace
        string serviceTrace = TranslationManager.Translate("takit_day", null, sessionData.Language) + " " + shiftSchedule.ScheduleDay.ToString("d") + ", " + TranslationManager.Translate("mm_user", null, sessionData.Language) + " [" + shiftScheduleUser.UserId.ToString() + "]";
        SaveTraceMessage(ServiceIds.AddUserToShiftSchedule, TraceAction.Update, typeof(Shift), shiftSchedule.ShiftId, serviceTrace, ServiceTraceTypes.Ok, shiftSchedule.ScheduleDay);
        t.Commit();
      }
    }
    return response.JsonResultWrapped();
  }

  /// <summary>
  /// Method adds user list to shift schedule
  /// </summary>
  /// <param name="request"><see cref="ShiftsRequest.ShiftScheduleUsers">ShiftScheduleUsers</see> type parameter</param>
  [HttpPost]
  public JsonResult AddUserListToShiftSchedule(ShiftsRequest request) {
    // A whole user list is added at once. It is identified by UserListId and applied to the
    // schedule given by ShiftScheduleId.
    int shiftScheduleId = request.ShiftScheduleId;
    int userListId = request.UserListId;
    ShiftsResponse response = new ShiftsResponse();
    if (!CheckLicenseAndSession(ref response, AdminRight.ActionsEnum.Update))
      return response.JsonResultWrapped(true);
    using (LockManager.Locker.WriteLock()) {
      using (FentevoTransaction t = DBManager.dbHelper.BeginTransaction()) {
        //check if shift schedule exists
        ShiftSchedule? shiftSchedule = ShiftsRepository.GetShiftSchedule(shiftScheduleId);
        if (shiftSchedule is null) {
          response.Status = -5;
          response.Message = "Unknown shift schedule";
          return response.JsonResultWrapped(true);
        }
        //check if user list exists
        Domain.UserList? userList = UserListsRepository.Get(userListId,false);
        if (userList is null) {
          response.Status = -10;
          response.Message = "Unknown user list";
          return response.JsonResultWrapped(true);
        }
        //add user list
        ShiftsRepository.AddUserListToShiftSchedule(shiftScheduleId, userListId);
        // return new shift schedule users
        response.ShiftScheduleUsers = ShiftsRepository.GetShiftScheduleUsers(shiftScheduleId);
        response.ShiftScheduleUserCounts = ShiftsRepository.GetShiftSchedulesUserCounts(shiftSchedule.ShiftId, shiftSchedule.ScheduleDay, shiftSchedule.ScheduleDay);
        // save trace
        string serviceTrace = TranslationManager.Translate("takit_day", null, sessionData.Language) + " " + shiftSchedule.ScheduleDay.ToString("d") + ", " + userList;
        SaveTraceMessage(ServiceIds.AddUserListToShiftSchedule, TraceAction.Update, typeof(Shift), shiftSchedule.ShiftId, serviceTrace, ServiceTraceTypes.Ok, shiftSchedule.ScheduleDay);
        t.Commit();
      }
    }
    return response.JsonResultWrapped();
  }

  /// <summary>
  /// Method removes user from shift schedule
  /// </summary>
  /// <param name="request">Request request</param>
  [HttpPost]
  public JsonResult RemoveUserFromShiftSchedule(ShiftsRequest request) {
    // The assignment is loaded first because its ShiftScheduleId leads to the schedule needed for
    // counts and the trace.
    int shiftScheduleUserId = request.ShiftScheduleUserId;
    ShiftsResponse response = new ShiftsResponse();
    if (!CheckLicenseAndSession(ref response, AdminRight.ActionsEnum.Update))
      return response.JsonResultWrapped(true);
    using (LockManager.Locker.WriteLock()) {
      using (FentevoTransaction t = DBManager.dbHelper.BeginTransaction()) {
        //check if shift schedule user exists
        ShiftScheduleUser? shiftScheduleUser = ShiftsRepository.GetShiftScheduleUser(shiftScheduleUserId);
        if (shiftScheduleUser is null) {
          response.Status = -6;
          response.Message = "Unknown shift schedule user";
          return response.JsonResultWrapped(true);
        }
        //check if shift schedule exists
        ShiftSchedule? shiftSchedule = ShiftsRepository.GetShiftSchedule(shiftScheduleUser.ShiftScheduleId);
        if (shiftSchedule is null) {
          response.Status = -5;
          response.Message = "Unknown shift schedule";
          return response.JsonResultWrapped(true);
        }
        //remove user
        ShiftsRepository.RemoveUserFromShiftSchedule(shiftScheduleUser);
        // return new shift schedule users
        response.ShiftScheduleUsers.Add(shiftScheduleUser);
        response.ShiftScheduleUserCounts = ShiftsRepository.GetShiftSchedulesUserCounts(shiftSchedule.ShiftId, shiftSchedule.ScheduleDay, shiftSchedule.ScheduleDay);
        // save trace
        string serviceTrace = TranslationManager.Translate("takit_day", null, sessionData.Language) + " " + shiftSchedule.ScheduleDay.ToString("d") + ", " + TranslationManager.Translate("mm_user", null, sessionData.Language) + " [" + shiftScheduleUser.UserId.ToString() + "]";
        // Removal is traced as Delete, while adding a user is traced as Update.
        SaveTraceMessage(ServiceIds.RemoveUserFromShiftSchedule, TraceAction.Delete, typeof(Shift), shiftSchedule.ShiftId, serviceTrace, ServiceTraceTypes.Ok, shiftSchedule.ScheduleDay);
        t.Commit();
      }
    }
    return response.JsonResultWrapped();
  }

  #endregion

  // send notifications
  #region [SendNotifications]

  /// <summary>
  /// Method creates and starts background task for sending shift notifications <br />
  /// </summary>
  /// <param name="request"><see cref="ShiftsRequest">ShiftsRequest</see> type parameter</param>
  [HttpPost]
  public JsonResult SendNotifications(ShiftsRequest request) {
    DateTime dateFrom = request.DateFrom;
    DateTime dateTo = request.DateTo;
    ShiftsResponse response = new ShiftsResponse();
    // Sending notifications needs the Permit right rather than Read or Update.
    if (!CheckLicenseAndSession(ref response, AdminRight.ActionsEnum.Permit))
      return response.JsonResultWrapped(true);
    // Only the order of the dates is checked, with equal dates allowed. Unlike GetShiftSchedules,
    // no maximum span is enforced.
    if (dateFrom > dateTo) {
      response.Status = -3;
      response.Message = "Invalid date range";
      return response.JsonResultWrapped(true);
    }
    // The trace text joins, with spaces, the translated period word, the lowercased "from" word,
    // the short DateFrom, the lowercased "to" word and the short DateTo.
    string serviceData = string.Join(" ", [
      TranslationManager.Translate("ta_period", null, sessionData.Language),
        TranslationManager.Translate("mm_from", null, sessionData.Language).ToLower(),
        dateFrom.ToString("d"),
        TranslationManager.Translate("mm_to", null, sessionData.Language).ToLower(),
        dateTo.ToString("d")
    ]);
    List<User> allowedUsers;
    // get all allowed users
    using (LockManager.Locker.UpgradableReadLock()) {
      // Allowed users are read from the session under the read lock. The task works from this
      // captured list, not from later session state.
      allowedUsers = sessionData.GetAllowedUsers();
      SaveTraceMessage(ServiceIds.SendShiftNotifications, TraceAction.Action, typeof(Shift), 0, serviceData, ServiceTraceTypes.Ok, dateFrom, dateTo);
    }
    // add task
    ShiftServices.SendNotificationsState state = new ShiftServices.SendNotificationsState(allowedUsers, dateFrom, dateTo);
    // The task is tagged with the session owner. The action returns once the task is queued,
    // before any notification is sent.
    BackgroundTask task = new BackgroundTask(ShiftServices.SendNotifications, state, "Sending planned shift work notifications", this.sessionData.Owner);
    BackgroundTaskManager.AddTask(task);
    return response.JsonResultWrapped();
  }

  #endregion

  #region [CheckLicenseAndSession]

  /// <summary>
  /// Shared gate for most actions. It checks license, admin session and then the given action right
  /// on the TAShiftSchedule menu, and returns the value of whichever response setter ran. The
  /// caller's response therefore ends up with either an error or a success message.
  /// </summary>
  private bool CheckLicenseAndSession(ref ShiftsResponse response, AdminRight.ActionsEnum action) {
    //license
    if (!CodeksConfigManager.haveLicense(7, 6))
      return response.SetMessageInvalidLicense(-1);
    //session
    if (!IsAdminSession())
      return response.SetMessageInvalidLicense(-2);
    //right
    if (!HasRight(AdminRight.ObjectTypeEnum.TimeAttendance, action, AdminRight.MenuActions.TAShiftSchedule.ToString()))
      return response.SetMessageInsufficientRights(-11, AdminRight.ObjectTypeEnum.TimeAttendance.ToString(), action.ToString(), AdminRight.MenuActions.TAShiftSchedule.ToString());
    // On success the response is marked successful before any data is added, so the later steps
    // only override Status and Message on errors.
    return response.SetMessageSuccess();
  }

  #endregion
}
