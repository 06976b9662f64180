/*
 * Serves the timetable and interval operations: it lists, creates, copies, updates, hides and
 * deletes timetables and intervals, and manages keypad buttons, LCD line contents and daily sum
 * settings. Most operations hold the shared LockManager.Locker for their whole run, an upgradable
 * read lock for reads and a write lock for changes. They then check one admin right on the
 * Intervals menu action, validate through the private check helpers, call the repositories and
 * record a trace message. Failures come back as a negative Status with a Message, not as
 * exceptions, and ACL exceptions on reads become empty lists. Writes that affect devices build a
 * TimetablesControllerMarker before the repository call and mark controllers after it, and licence
 * checks decide which timetable types and fields are stored.
 */
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.Application.Repositories.TA;
using Fentevo.Application.Services.ChangedControllerMarkers;
using Fentevo.DAL;
using Fentevo.Domain;
using Fentevo.Domain.TA;
using Fentevo.DomainMapper;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Translations;
using Fentevo.FentevoLib.Utils;
using IntervalTypesCollection = Fentevo.Application.Repositories.IntervalTypesCollection;
using IntervalModifierCollection = Fentevo.Application.Repositories.IntervalModifierCollection;
using Fentevo.Rest.Shared.Responses;
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;

namespace Fentevo.Rest.Services.Timetables
{
  /// <summary>
  /// Status 0 on a response means success: a freshly built response counts as success, and
  /// CreateInterval and UpdateInterval rely on this when they test the result of
  /// CheckIntervalRequest. Any negative value carries a Message, which is either English text or a
  /// translation key with Translated false. The same numeric status can mean different things in
  /// different operations, so callers must read it together with the operation that produced it.
  /// </summary>
  public class TimetablesService : ServiceBase, ITimetablesService
  {
    /// <summary>
    /// Returns every timetable the repository yields, with no admin right check. The trace is saved
    /// only after the read succeeds, so a denied read leaves no trace entry.
    /// </summary>
    public TimetablesServiceResponse Timetables()
    {
      using (RWLSExtension.UpgradableReadLock(LockManager.Locker))
      {
        TimetablesServiceResponse response = new TimetablesServiceResponse();


        try
        {
          response.Timetables = TimetablesRepository.All();
          SaveTraceMessage(ServiceIds.Timetables_Timetables, TraceAction.READ, typeof(Timetable));
        }
        catch (CodeksACLException)
        {
          // An ACL denial is turned into an empty list and Status is left at its default, so the
          // caller gets an empty result, not an error code.
          response.Timetables = new List<Timetable>();
        }
        return response;
      }
    }

    /// <summary>
    /// Returns the timetable with request.Id as the single element of a list, after checking the
    /// VIEW right on the Intervals menu action. If no timetable has that id, the status is -3.
    /// </summary>
    public TimetablesServiceResponse GetTimetable(TimetablesServiceRequest request)
    {
      using (RWLSExtension.UpgradableReadLock(LockManager.Locker))
      {
        TimetablesServiceResponse response = new TimetablesServiceResponse();

        try
        {
          // Check admin rights
          List<AdminRight> adminRights = new List<AdminRight>();
          adminRights.Add(new AdminRight(AdminRight.ObjectTypeEnum.System, AdminRight.ActionsEnum.VIEW, AdminRight.MenuActions.Intervals.ToString()));
          if (!checkAdminAnyRights(adminRights))
          {
            InsufficientTimetablesRights(ref response, AdminRight.ObjectTypeEnum.System, AdminRight.ActionsEnum.VIEW, AdminRight.MenuActions.Intervals.ToString());
            return response;
          }
          // The list is created before the lookup, so the not-found response carries an empty list
          // rather than a null one.
          response.Timetables = new List<Timetable>();
          Timetable t = TimetablesRepository.Get(request.Id);
          if (t == null)
          {
            response.Status = -3;
            response.Message = "Timetable with Id =" + request.Id.ToString() + " doesn't exist.";
            return response;
          }
          response.Timetables.Add(t);
          SaveTraceMessage(ServiceIds.Timetables_Get, TraceAction.READ, typeof(Timetable), request.Id, "Got timetable with id: " + request.Id.ToString());
        }
        catch (CodeksACLException)
        {
          response.Timetables = new List<Timetable>();
        }
        return response;
      }
    }

    /// <summary>
    /// Creates a timetable from the request fields, then creates and attaches each nested interval
    /// request through CreateInterval. Validation by checkCreateTimetableRequest runs before
    /// anything is built, and the type switch can still stop the operation with -19 before the
    /// repository is touched.
    /// </summary>
    public TimetablesServiceResponse CreateTimetable(TimetablesServiceRequest request)
    {
      using (RWLSExtension.WriteLock(LockManager.Locker))
      {
        TimetablesServiceResponse response = new TimetablesServiceResponse();

        // Check admin rights
        List<AdminRight> adminRights = new List<AdminRight>();
        adminRights.Add(new AdminRight(AdminRight.ObjectTypeEnum.System, AdminRight.ActionsEnum.ADD, AdminRight.MenuActions.Intervals.ToString()));
        if (!checkAdminAnyRights(adminRights))
        {
          InsufficientTimetablesRights(ref response, AdminRight.ObjectTypeEnum.System, AdminRight.ActionsEnum.ADD, AdminRight.MenuActions.Intervals.ToString());
          return response;
        }
        // When the check fails, it has already filled Status and Message in the response passed by
        // ref, so the response is returned without further changes.
        if (checkCreateTimetableRequest(request, ref response))
        {
          // The entity starts with Type None and all special flags false. A requested type that
          // the licences do not allow therefore produces a plain untyped timetable instead of an
          // error.
          Timetable timetable = new Timetable();
          timetable.WorkMonday = request.WoMo;
          timetable.WorkTuesday = request.WoTu;
          timetable.WorkWensday = request.WoWe;
          timetable.WorkThursday = request.WoTh;
          timetable.WorkFriday = request.WoFr;
          timetable.WorkSaturday = request.WoSa;
          timetable.WorkSunday = request.WoSu;
          timetable.WorkHoliday = request.WoHo;
          timetable.AverageWorkObligation = request.AverageWorkObligation;
          timetable.CoutLeaveByHours = request.CoutLeaveByHours;
          timetable.Type = Timetable.TimetableType.None;
          timetable.ShiftPlanning = false;
          timetable.isLunchTimetable = false;
          timetable.isReservationTimetable = false;
          // Each type case stores the requested type and its matching flag only when its licence
          // check passes. For example, Type Lunch without the lunch licence leaves Type None and
          // isLunchTimetable false, and the timetable is still created.
          switch (request.Type)
          {
            case Timetable.TimetableType.Access:					  // Timetable Access selected
              timetable.Type = request.Type;
              break;
            case Timetable.TimetableType.TA:						  // Timetable TA selected 
              if (CodeksConfigManager.haveLicense(6, 0) ||
                  CodeksConfigManager.haveLicense(5, 0))	// LicensableProduct.TA(6, "TA") OR LicensableProduct.FP(5, "FP")
              {
                timetable.Type = request.Type;
              }
              break;
            case Timetable.TimetableType.ShiftPlanning:				  // Timetable Shift Planning selected
              if (CodeksConfigManager.haveLicense(7, 6))	// LicensableProduct.ShiftPlanning(7, "SP", 6, "Shared licence TA & FP")
              {
                timetable.ShiftPlanning = true;
                timetable.Type = request.Type;
              }
              break;
            case Timetable.TimetableType.Lunch:						// Timetable Lunch selected
              if (CodeksConfigManager.haveLicense(8, 5))		// LicensableProduct.Lunch(8, "LU", 5, "FP AP")
              {
                timetable.isLunchTimetable = true;
                timetable.Type = request.Type;
              }
              break;
            case Timetable.TimetableType.Reservation:				  // Timetable Reservation selected
              if (CodeksConfigManager.haveLicense(7, 10))		// LicensableProduct.TableReservation(7, "RES", 10, "TA + SP + RES")
              {
                timetable.isReservationTimetable = true;
                timetable.Type = request.Type;
                timetable.AccessWhenNotReserved = request.AccessWhenNotReserved;
              }
              break;
            // The default branch also catches TimetableType.None. A request that picks no type
            // gets -19 before anything is stored.
            default:
              response.Status = -19;
              response.Message = "Timetable must have selected type";
              return response;
          }

          // The first branch fixes the four display text flags and ignores every FP-only request
          // field. The else-if branch copies them from the request. If neither licence is present,
          // the entity keeps the defaults of a new Timetable.
          if (CodeksConfigManager.haveLicense(6, 0) ||
                     CodeksConfigManager.haveLicense(4, 0)) // LicensableProduct.TA(6, "TA") OR LicensableProduct.Website(4, "Web")
          {
            //texts not allowed on these devices
            timetable.ShowSaldoText = true;
            timetable.ShowSumText = true;
            timetable.ShowEventText = true;
            timetable.ShowHourFundText = false;
          }
          else if (CodeksConfigManager.haveLicense(5, 0))   // LicensableProduct.FP(5, "FP")
          {
            //if FP device is in the DB (material NOT defined)
            timetable.CalendarId = request.CalendarId;
            timetable.ShowSaldoText = request.ShowSaldoText;
            timetable.ShowSumText = request.ShowSumText;
            timetable.ShowEventText = request.ShowEventText;
            timetable.ShowHourFundText = request.ShowHourFundText;
            timetable.isMultiDay = request.isMultiDay;
            timetable.NoWOStatId = request.NoWOStatId;
            timetable.Wo0IgnoreHd = request.Wo0IgnoreHd;
            timetable.LunchCountMode = request.LunchCountMode;
            timetable.DriveCountMode = request.DriveCountMode;
            timetable.LcdLinesContentId = request.LcdLinesContentId;
            timetable.Code = request.Code;
            // A null colour in the request keeps the entity's default colour instead of clearing
            // it.
            if (request.RgbColor != null)
              timetable.RgbColor = request.RgbColor;
            // The comparative timetable id comes from request.TimetableId.
            // checkCreateTimetableRequest has already confirmed that it exists and is not a
            // shift-planning timetable.
            timetable.ComparativeTimetableId = request.TimetableId;
          }
          Timetable t = TimetablesRepository.Create(request.Name, request.Memo, timetable);
          // Each nested request is pointed at the new timetable through ParentId before
          // CreateInterval runs its own rights check, validation and locking. A failing interval
          // neither stops the loop nor removes the timetable. Later failures overwrite earlier
          // ones, so if the first and third intervals fail with -2 and -8, the response carries
          // -8.
          foreach (TimetablesServiceRequest interval in request.Intervals)
          {
            interval.ParentId = t.Id;
            TimetablesServiceResponse intervalResponse = CreateInterval(interval);
            if (intervalResponse.Status != 0)
            {
              response.Status = intervalResponse.Status;
              response.Message = intervalResponse.Message;
              response.Translated = intervalResponse.Translated;
              response.ClientMessage = intervalResponse.ClientMessage;
            }
          }
          // The new id is returned even when some intervals failed, so the caller can still open
          // the timetable that was created.
          response.Id = t.Id;
          SaveTraceMessage(ServiceIds.Timetables_CreateTimetable, TraceAction.ADD, typeof(Timetable), response.Id, "Created Timetable with id: " + response.Id.ToString());
        }
        return response;
      }
    }

    /// <summary>
    /// Duplicates an existing timetable under request.Name and request.Memo. It copies the stored
    /// fields and links the same intervals to the copy. Under licence (5, 0), it also clones the
    /// source's daily sum assignments.
    /// </summary>
    public TimetablesServiceResponse CopyTimetable(TimetablesServiceRequest request)
    {
      using (RWLSExtension.WriteLock(LockManager.Locker))
      {
        TimetablesServiceResponse response = new TimetablesServiceResponse();

        // Check admin rights
        List<AdminRight> adminRights = new List<AdminRight>();
        adminRights.Add(new AdminRight(AdminRight.ObjectTypeEnum.System, AdminRight.ActionsEnum.ADD, AdminRight.MenuActions.Intervals.ToString()));
        if (!checkAdminAnyRights(adminRights))
        {
          InsufficientTimetablesRights(ref response, AdminRight.ObjectTypeEnum.System, AdminRight.ActionsEnum.ADD, AdminRight.MenuActions.Intervals.ToString());
          return response;
        }
        Timetable timetable = TimetablesRepository.Get(request.Id);
        if (timetable == null)
        {
          response.Status = -3;
          response.Message = "Timetable with Id =" + request.Id.ToString() + " doesn't exist.";
          return response;
        }

        // Forcing request.Type to the source type makes checkCreateTimetableRequest see no type
        // change for request.Id, which here is the source id. Only the source's intervals and the
        // name are validated.
        request.Type = timetable.Type;

        if (checkCreateTimetableRequest(request, ref response))
        {
          // The type is copied directly, not through the licence-gated switch used by
          // CreateTimetable, so the copy keeps whatever type the source has.
          Timetable newTimetable = new Timetable();
          newTimetable.WorkMonday = timetable.WorkMonday;
          newTimetable.WorkTuesday = timetable.WorkTuesday;
          newTimetable.WorkWensday = timetable.WorkWensday;
          newTimetable.WorkThursday = timetable.WorkThursday;
          newTimetable.WorkFriday = timetable.WorkFriday;
          newTimetable.WorkSaturday = timetable.WorkSaturday;
          newTimetable.WorkSunday = timetable.WorkSunday;
          newTimetable.WorkHoliday = timetable.WorkHoliday;
          newTimetable.AverageWorkObligation = timetable.AverageWorkObligation;
          newTimetable.CoutLeaveByHours = timetable.CoutLeaveByHours;
          newTimetable.Type = timetable.Type;

          // The same licence branching as creation applies to the display fields, but the values
          // come from the source timetable instead of the request.
          if (CodeksConfigManager.haveLicense(6, 0) ||
                     CodeksConfigManager.haveLicense(4, 0)) // LicensableProduct.TA(6, "TA") OR LicensableProduct.Website(4, "Web")
          {
            //texts not available on these devices
            newTimetable.ShowSaldoText = true;
            newTimetable.ShowSumText = true;
            newTimetable.ShowEventText = true;
            newTimetable.ShowHourFundText = false;
          }
          else if (CodeksConfigManager.haveLicense(5, 0))   // LicensableProduct.FP(5, "FP")
          {
            //if FP device is in the DB (material NOT defined)
            newTimetable.CalendarId = timetable.CalendarId;
            newTimetable.ShowSaldoText = timetable.ShowSaldoText;
            newTimetable.ShowSumText = timetable.ShowSumText;
            newTimetable.ShowEventText = timetable.ShowEventText;
            newTimetable.isMultiDay = timetable.isMultiDay;
            newTimetable.NoWOStatId = timetable.NoWOStatId;
            newTimetable.Wo0IgnoreHd = timetable.Wo0IgnoreHd;
            newTimetable.LunchCountMode = timetable.LunchCountMode;
            newTimetable.DriveCountMode = timetable.DriveCountMode;
            newTimetable.ShowHourFundText = timetable.ShowHourFundText;
            newTimetable.LcdLinesContentId = timetable.LcdLinesContentId;
            newTimetable.Code = timetable.Code;
            if (timetable.RgbColor != null)
              newTimetable.RgbColor = timetable.RgbColor;
            newTimetable.ComparativeTimetableId = timetable.ComparativeTimetableId;
          }
          // The special flags are copied only when their licences are present. Without a licence,
          // the new entity's defaults stay in place even if the source had the flag set.
          if (CodeksConfigManager.haveLicense(7, 6))
          {
            newTimetable.ShiftPlanning = timetable.ShiftPlanning;
          }
          if (CodeksConfigManager.haveLicense(8, 5))
          {
            newTimetable.isLunchTimetable = timetable.isLunchTimetable;
          }
          if (CodeksConfigManager.haveLicense(7, 10))
          {
            newTimetable.isReservationTimetable = timetable.isReservationTimetable;
            newTimetable.AccessWhenNotReserved = timetable.AccessWhenNotReserved;
          }

          Timetable t = TimetablesRepository.Create(request.Name, request.Memo, newTimetable);
          // The intervals are linked, not cloned. The copy refers to the same interval ids with
          // position argument 0, so a later edit to one of these intervals shows up in both
          // timetables.
          foreach (Interval interval in timetable.Intervals)
          {
            TimetablesRepository.AddIntervalToTimetable(t.Id, interval.Id, 0);
          }
          response.Id = t.Id;

          // Each daily sum assignment of the source is cloned and retargeted to the new timetable
          // id before it is saved. The source's own assignments are left unchanged.
          if (CodeksConfigManager.haveLicense(5, 0))
          {
            List<TimetableTADailySumSetting> settings = TADailySumRepository.GetTimetableSettingsByTimetableId(timetable.Id);
            foreach (TimetableTADailySumSetting setting in settings)
            {
              TimetableTADailySumSetting newSetting = setting.Clone();
              newSetting.TimetableId = t.Id;
              TADailySumRepository.SaveTimetableSetting(newSetting);
            }
          }
          SaveTraceMessage(ServiceIds.Timetables_CreateTimetable, TraceAction.ADD, typeof(Timetable), response.Id, "Created Timetable with id: " + response.Id.ToString() + " by copying timetable with id: " + request.Id.ToString());
        }
        return response;
      }
    }

    /// <summary>
    /// Deletes a timetable after the DELETE right check and checkDeleteTimetableRequest. The delete
    /// runs only if no live group, user, place or shift uses the timetable.
    /// </summary>
    public TimetablesServiceResponse DeleteTimetable(TimetablesServiceRequest request)
    {
      using (RWLSExtension.WriteLock(LockManager.Locker))
      {
        TimetablesServiceResponse response = new TimetablesServiceResponse();

        // Check admin rights
        List<AdminRight> adminRights = new List<AdminRight>();
        adminRights.Add(new AdminRight(AdminRight.ObjectTypeEnum.System, AdminRight.ActionsEnum.DELETE, AdminRight.MenuActions.Intervals.ToString()));
        if (!checkAdminAnyRights(adminRights))
        {
          InsufficientTimetablesRights(ref response, AdminRight.ObjectTypeEnum.System, AdminRight.ActionsEnum.DELETE, AdminRight.MenuActions.Intervals.ToString());
          return response;
        }
        if (!checkDeleteTimetableRequest(request, ref response))
        {
          return response;
        }
        TimetablesRepository.Delete(request.Id);
        SaveTraceMessage(ServiceIds.Timetables_DeleteTimetable, TraceAction.DELETE, typeof(Timetable), request.Id, "Deleted timetable with id: " + request.Id.ToString());
        return response;
      }
    }

    /// <summary>
    /// Replaces the stored values of timetable request.Id with an entity built from the request. It
    /// uses the same type switch and licence rules as CreateTimetable. Because request.Id is
    /// nonzero, the shared check also guards type changes and sets response.Id.
    /// </summary>
    public TimetablesServiceResponse UpdateTimetable(TimetablesServiceRequest request)
    {
      using (RWLSExtension.WriteLock(LockManager.Locker))
      {
        TimetablesServiceResponse response = new TimetablesServiceResponse();

        // Check admin rights
        List<AdminRight> adminRights = new List<AdminRight>();
        adminRights.Add(new AdminRight(AdminRight.ObjectTypeEnum.System, AdminRight.ActionsEnum.EDIT, AdminRight.MenuActions.Intervals.ToString()));
        if (!checkAdminAnyRights(adminRights))
        {
          InsufficientTimetablesRights(ref response, AdminRight.ObjectTypeEnum.System, AdminRight.ActionsEnum.EDIT, AdminRight.MenuActions.Intervals.ToString());
          return response;
        }
        if (checkCreateTimetableRequest(request, ref response))
        {
          Timetable timetable = new Timetable();
          timetable.WorkMonday = request.WoMo;
          timetable.WorkTuesday = request.WoTu;
          timetable.WorkWensday = request.WoWe;
          timetable.WorkThursday = request.WoTh;
          timetable.WorkFriday = request.WoFr;
          timetable.WorkSaturday = request.WoSa;
          timetable.WorkSunday = request.WoSu;
          timetable.WorkHoliday = request.WoHo;
          timetable.AverageWorkObligation = request.AverageWorkObligation;
          timetable.CoutLeaveByHours = request.CoutLeaveByHours;
          timetable.Type = Timetable.TimetableType.None;
          timetable.ShiftPlanning = false;
          timetable.isLunchTimetable = false;
          timetable.isReservationTimetable = false;
          switch (request.Type)
          {
            case Timetable.TimetableType.Access:					  // Timetable Access selected
              timetable.Type = request.Type;
              break;
            case Timetable.TimetableType.TA:						  // Timetable TA selected
              if (CodeksConfigManager.haveLicense(6, 0) ||
                  CodeksConfigManager.haveLicense(5, 0))	// LicensableProduct.TA(6, "TA") OR LicensableProduct.FP(5, "FP")
              {
                timetable.Type = request.Type;
              }
              break;
            case Timetable.TimetableType.ShiftPlanning:				  // Timetable Shift Planning selected
              if (CodeksConfigManager.haveLicense(7, 6))	// LicensableProduct.ShiftPlanning(7, "SP", 6, "Shared licence TA & FP")
              {
                timetable.ShiftPlanning = true;
                timetable.Type = request.Type;
              }
              break;
            case Timetable.TimetableType.Lunch:						// Timetable Lunch selected
              if (CodeksConfigManager.haveLicense(8, 5))		// LicensableProduct.Lunch(8, "LU", 5, "FP AP")
              {
                timetable.isLunchTimetable = true;
                timetable.Type = request.Type;
              }
              break;
            case Timetable.TimetableType.Reservation:				  // Timetable Reservation selected
              if (CodeksConfigManager.haveLicense(7, 10))		// LicensableProduct.TableReservation(7, "RES", 10, "TA + SP + RES")
              {
                timetable.isReservationTimetable = true;
                timetable.Type = request.Type;
                timetable.AccessWhenNotReserved = request.AccessWhenNotReserved;
              }
              break;
            default:
              response.Status = -19;
              response.Message = "Timetable must have selected type";
              return response;
          }

          if (CodeksConfigManager.haveLicense(6, 0) ||
                     CodeksConfigManager.haveLicense(4, 0)) // LicensableProduct.TA(6, "TA") OR LicensableProduct.Website(4, "Web")
          {
            //texts not allowed on these devices
            timetable.ShowSaldoText = true;
            timetable.ShowSumText = true;
            timetable.ShowEventText = true;
            timetable.ShowHourFundText = false;
          }
          else if (CodeksConfigManager.haveLicense(5, 0))   // LicensableProduct.FP(5, "FP")
          {
            //if FP device is in the DB (material NOT defined)
            timetable.CalendarId = request.CalendarId;
            timetable.ShowSaldoText = request.ShowSaldoText;
            timetable.ShowSumText = request.ShowSumText;
            timetable.ShowEventText = request.ShowEventText;
            timetable.ShowHourFundText = request.ShowHourFundText;
            timetable.isMultiDay = request.isMultiDay;
            timetable.NoWOStatId = request.NoWOStatId;
            timetable.Wo0IgnoreHd = request.Wo0IgnoreHd;
            timetable.LunchCountMode = request.LunchCountMode;
            timetable.DriveCountMode = request.DriveCountMode;
            timetable.LcdLinesContentId = request.LcdLinesContentId;
            timetable.Code = request.Code;
            if (request.RgbColor != null)
              timetable.RgbColor = request.RgbColor;
            timetable.ComparativeTimetableId = request.TimetableId;
          }
          // The entity passed here is built only from the request and is not merged with the
          // stored timetable. Fields that this method does not set arrive with the defaults of a
          // new Timetable.
          TimetablesRepository.Update(request.Id, request.Name, request.Memo, timetable);
          SaveTraceMessage(ServiceIds.Timetables_Update, TraceAction.WRITE, typeof(Timetable), request.Id, "Updated timetable with id: " + request.Id.ToString());
        }
        return response;
      }
    }

    /// <summary>
    /// Runs the shared validation for create, copy and update in a fixed order: comparative
    /// timetable, type-change guards, compatibility of linked intervals, then name uniqueness. It
    /// returns false at the first failure, with Status and Message written into the response passed
    /// by ref. Only when every check passes does it return true.
    /// </summary>
    private bool checkCreateTimetableRequest(TimetablesServiceRequest request, ref TimetablesServiceResponse response)
    {
      // A TimetableId of 0 means there is no comparative timetable, so the whole check is skipped.
      if (request.TimetableId != 0)
      {
        Timetable comparativeTimetable = TimetablesRepository.Get(request.TimetableId);
        if (comparativeTimetable == null)
        {
          response.Status = -3;
          response.Message = "Timetable with Id = " + request.TimetableId.ToString() + " doesn't exist.";
          return false;
        }
        // A shift-planning timetable cannot be the comparative timetable here. Shift-planning
        // timetables are referenced only by TIMETABLE_COMPARISON intervals, which
        // CheckIntervalRequest requires to point at that type.
        if (comparativeTimetable.Type == Timetable.TimetableType.ShiftPlanning)
        {
          response.Status = -18;
          response.Message = "Timetable " + comparativeTimetable + " is of invalid type " + comparativeTimetable.Type + ".";
          return false;
        }
      }
      // This block applies only when the request targets an existing timetable, which happens for
      // update and copy.
      if (request.Id != 0)
      {
        Timetable timetable = TimetablesRepository.Get(request.Id);
        if (timetable == null)
        {
          response.Status = -3;
          response.Message = "Timetable with Id = " + request.Id.ToString() + " doesn't exist.";
          return false;
        }
        if (timetable.Type != request.Type)
        {
          // Leaving the shift-planning type is refused with -24 while any interval points at this
          // timetable through TimetableId. For example, if interval "Compare" has TimetableId 7,
          // timetable 7 cannot change from ShiftPlanning to TA.
          if (timetable.Type == Timetable.TimetableType.ShiftPlanning)
          {
            List<Interval> intervals = TimetablesRepository.GetAllIntervals().FindAll(i => i.TimetableId == request.Id);
            if (intervals.Count > 0)
            {
              response.Status = -24;
              response.Message = "Timetable " + timetable + " is being used by one or more intervals:" + "\n- " + string.Join("\n- ", intervals);
              return false;
            }
          }
          if (request.Type == Timetable.TimetableType.ShiftPlanning)
          {
            List<Timetable> timetables = TimetablesRepository.All().FindAll(t => t.ComparativeTimetableId == request.Id);
            if (timetables.Count > 0)
            {
              response.Status = -23;
              response.Message = "Timetable " + timetable + " is being used by one or more timetables:" + "\n- " + string.Join("\n- ", timetables);
              return false;
            }
          }
        }
      }
      // ok stays true unless the interval loop or the name check sets it to false, and its final
      // value is what the method returns.
      bool ok = true;

      // Only Access, Lunch and Reservation types, or an untyped timetable flagged as lunch or
      // reservation, restrict the kinds of linked intervals. TA and ShiftPlanning timetables skip
      // this loop.
      if ((request.Type == Timetable.TimetableType.Access || request.Type == Timetable.TimetableType.Lunch || request.Type == Timetable.TimetableType.Reservation) ||
           (request.Type == Timetable.TimetableType.None && (request.isLunchTimetable || request.isReservationTimetable)))
      {
        // The ids come from the stored timetable-interval links for request.Id, and each interval
        // is then loaded on its own for its type.
        foreach (int intervalId in TimetablesRepository.GetIntervalsForTimetable(request.Id).Select(ti => ti.IntervalId))  // kontrolna DB koja ne filtrira po "sessionData.Admin.HasAccesToObject(..)"
        {
          Interval i = TimetablesRepository.GetInterval(intervalId);
          // ok is reassigned for every interval, and the first incompatible interval ends the
          // check. Access allows only ACCESS_INTERV, Reservation allows WORK_INTERVAL or
          // ACCESS_INTERV, and Lunch allows only WORK_INTERVAL.
          switch (request.Type)
          {
            case Timetable.TimetableType.Access:
              ok = (i.Type == IntervalTypes.ACCESS_INTERV);
              break;
            case Timetable.TimetableType.Reservation:
              ok = (i.Type == IntervalTypes.WORK_INTERVAL || i.Type == IntervalTypes.ACCESS_INTERV);
              break;
            // For an untyped request, the flags set request.Type to Lunch or Reservation. The
            // caller's request object is changed, and the new type is what placeholder %s4 shows.
            // Note that an untyped reservation request is then held to the WORK_INTERVAL-only rule
            // of this case.
            case Timetable.TimetableType.None:
            case Timetable.TimetableType.Lunch:
              if (request.isLunchTimetable)
              {
                request.Type = Timetable.TimetableType.Lunch;
              }
              else if (request.isReservationTimetable)
              {
                request.Type = Timetable.TimetableType.Reservation;
              }
              ok = (i.Type == IntervalTypes.WORK_INTERVAL);
              break;
          }
          // The failure message is translated from a keyword. The placeholders %s1 to %s4 are
          // filled with plain string replacement, using the interval name, the interval type, the
          // stored timetable type and the requested timetable type, each translated into the
          // admin's language.
          if (!ok)
          {
            response.Status = -18;
            Timetable.TimetableType type;
            // The stored type is read again here so that %s3 shows the type the timetable has now,
            // not the requested one.
            using (RWLSExtension.ReadLock(LockManager.Locker)) // needs explicit locking
            {
              type = TimetablesRepository.Get(request.Id).Type;
            }
            string message = TranslationManager.Translate("takit_timetable_contains_interval_cannot_change",
                                                           "This timetable contains interval %s1 of type %s2, so its type cannot be changed from %s3 to %s4",
                                                           sessionData.Admin.Language);
            message = message.Replace("%s1", i.Name);
            message = message.Replace("%s2", TranslationManager.Translate(IntervalTypesCollection.Instance.GetType(i.Type).translateKeyword, i.Type.ToString(), sessionData.Admin.Language));
            message = message.Replace("%s3", TranslationManager.Translate(Timetable.TimetableTypeKeyword(type), type.ToString(), sessionData.Admin.Language));
            message = message.Replace("%s4", TranslationManager.Translate(Timetable.TimetableTypeKeyword(request.Type), request.Type.ToString(), sessionData.Admin.Language));
            response.Message = message;
            response.Translated = true;
            return ok;
          }
        }
      }

      List<Timetable> allowedTimetables = new List<Timetable>();
      using (RWLSExtension.ReadLock(LockManager.Locker)) // needs explicit locking
      {
        allowedTimetables = TimetablesRepository.All();
      }


      // Check if timetable already exist.
      foreach (Timetable t in allowedTimetables)
      {
        // Names are compared with ordinal string equality, and the timetable being edited is
        // excluded by id. "Day" clashes with an existing "Day" under another id, while "day" does
        // not.
        if (t.Name == request.Name && request.Id != t.Id)
        {
          ok = false;
          response.Status = -5;
          response.Message = "Timetable " + t.Name + " already exist!";
          response.ClientMessage = new List<MessageToTranslate>();
          response.AddMessagePart(new MessageToTranslate("takit_timetable", false));
          response.AddMessagePart(new MessageToTranslate(t.Name, true, 2));
          response.AddMessagePart(new MessageToTranslate("csm_already_exist", false));
          break;
        }
      }
      // For update, this echoes the target id back in the response. Create and copy set
      // response.Id later from the newly created timetable.
      if (request.Id > 0)
        response.Id = request.Id;

      return ok;
    }

    /// <summary>
    /// Decides whether a timetable can be deleted or hidden. Three usage checks run in order: live
    /// groups or users with access entries, places that use it, and shifts. The first check that
    /// finds a use fills the response and returns false.
    /// </summary>
    private bool checkDeleteTimetableRequest(TimetablesServiceRequest request, ref TimetablesServiceResponse response)
    {
      // HashSets merge the ids found in access revisions and in access entries, so a group present
      // in both is listed only once.
      HashSet<int> groupIds = new HashSet<int>();
      HashSet<int> userIds = new HashSet<int>();

      List<AccessRevision> revisions = AccessRevisionsRepository.GetByTimetableId(request.Id);
      foreach (AccessRevision revision in revisions)
      {
        groupIds.Add(revision.GroupId);
        userIds.Add(revision.UserId);
      }
      List<Domain.Access> accesses = AccessGroupsRepository.GetAccessesByTimetableId(request.Id);
      foreach (Domain.Access access in accesses)
      {
        groupIds.Add(access.AccessGroup);
        userIds.Add(access.UserId);
      }
      // An id of 0 marks an entry without a group or without a user, so 0 is dropped. For example,
      // revision (group 0, user 12) plus access (group 4, user 0) leaves groups {4} and users
      // {12}.
      groupIds.Remove(0);
      userIds.Remove(0);
      if (groupIds.Count > 0 || userIds.Count > 0)
      {
        List<AccessesCollection> groups = new List<AccessesCollection>();
        foreach (int id in groupIds)
        {
          AccessesCollection group = AccessGroupsRepository.GetAccessCollection(id);
          // Missing or deleted groups and users are ignored. A timetable referenced only by
          // deleted ones can still be removed.
          if (group != null && !group.Deleted)
          {
            groups.Add(group);
          }
        }
        List<User> users = new List<User>();
        foreach (int id in userIds)
        {
          User user = UsersRepository.GetUser(id);
          if (user != null && !user.Deleted)
          {
            users.Add(user);
          }
        }
        if (groups.Count > 0 || users.Count > 0)
        {
          response.Status = -12;
          response.Message = "This timetable is being used by a group or user:";
          foreach (AccessesCollection group in groups)
          {
            response.Message += Environment.NewLine + "- " + group.Name;
          }
          foreach (User user in users)
          {
            response.Message += Environment.NewLine + "- " + user.LastAndFirstName;
          }
          return false;
        }
      }

      // Any place returned for this timetable blocks removal with -13. The message lists the place
      // names, one per line.
      List<Domain.Place> placesWithTimetable = PlacesRepository.GetPlaceByTimeTableId(request.Id);
      if (placesWithTimetable.Count > 0)
      {
        response.Status = -13;
        response.Message = "This timetable is being used as AutoOpen:";
        foreach (Domain.Place place in placesWithTimetable)
        {
          response.Message += Environment.NewLine + "- " + place.Name;
        }
        return false;
      }

      // Shift ids are de-duplicated first, so a shift with several schedule rows appears once.
      // Shift ids that no longer resolve are not listed and do not block removal.
      List<ShiftSchedule> shiftSchedules = ShiftsRepository.GetShiftScheduleByTimetableId(request.Id);
      if (shiftSchedules.Count > 0)
      {
        List<Shift> shifts = new List<Shift>();
        foreach (int shiftId in shiftSchedules.Select(s => s.ShiftId).Distinct())
        {
          Shift shift = ShiftsRepository.GetShift(shiftId);
          if (shift != null)
          {
            shifts.Add(shift);
          }
        }
        if (shifts.Count > 0)
        {
          response.Status = -14;
          response.Message = "This timetable is being used by one or more shifts:";
          foreach (Shift shift in shifts)
          {
            response.Message += Environment.NewLine + "- " + shift.Name;
          }
          return false;
        }
      }

      return true;
    }

    /// <summary>
    /// Asks the repository to rearrange the interval order of timetable request.Id, after checking
    /// the ADD right on the Intervals menu action.
    /// </summary>
    public TimetablesServiceResponse SortTimetableIntervals(TimetablesServiceRequest request)
    {
      using (RWLSExtension.WriteLock(LockManager.Locker))
      {
        TimetablesServiceResponse response = new TimetablesServiceResponse();

        // Check admin rights
        List<AdminRight> adminRights = new List<AdminRight>();
        adminRights.Add(new AdminRight(AdminRight.ObjectTypeEnum.System, AdminRight.ActionsEnum.ADD, AdminRight.MenuActions.Intervals.ToString()));
        if (!checkAdminAnyRights(adminRights))
        {
          InsufficientTimetablesRights(ref response, AdminRight.ObjectTypeEnum.System, AdminRight.ActionsEnum.ADD, AdminRight.MenuActions.Intervals.ToString());
          return response;
        }
        if (request.Id <= 0)
        {
          response.Status = -15;
          response.Message = "Timetable was not found";
        }
        TimetablesRepository.RearangeTimetableIntervals(request.Id);
        return response;
      }
    }

    /// <summary>
    /// Hides a timetable instead of deleting it. It applies the same usage checks as deletion,
    /// writes the timetable back with its stored name, memo and values, and then asks the
    /// repository to hide its interval links.
    /// </summary>
    public TimetablesServiceResponse HideTimetable(TimetablesServiceRequest request)
    {
      using (RWLSExtension.WriteLock(LockManager.Locker))
      {
        TimetablesServiceResponse response = new TimetablesServiceResponse();

        // Check admin rights
        List<AdminRight> adminRights = new List<AdminRight>();
        adminRights.Add(new AdminRight(AdminRight.ObjectTypeEnum.System, AdminRight.ActionsEnum.DELETE, AdminRight.MenuActions.Intervals.ToString()));
        if (!checkAdminAnyRights(adminRights))
        {
          InsufficientTimetablesRights(ref response, AdminRight.ObjectTypeEnum.System, AdminRight.ActionsEnum.DELETE, AdminRight.MenuActions.Intervals.ToString());
          return response;
        }

        // In DeleteTimtetable we delete also all the references
        // in access groups.
        // Here we check if someone is using it first, and if not
        // we just hide it from the DB.
        if (!checkDeleteTimetableRequest(request, ref response))
        {
          return response;
        }
        Timetable timetable = TimetablesRepository.Get(request.Id);

        if (timetable == null)
        {
          response.Status = -15;
          response.Message = "No timetable found";
          return response;
        }

        TimetablesRepository.Update(request.Id, timetable.Name, timetable.Memo, timetable);
        // The repository returns the interval links it reports back. Each link whose interval and
        // timetable both still exist adds a line to the message. If any line is added, the result
        // is -16; otherwise the hide counts as successful.
        List<TimetableInterval> intervalReferences = TimetablesRepository.HideTimetableIntervals(request.Id);
        string message = "";
        foreach (TimetableInterval timetableInterval in intervalReferences)
        {
          Interval interval = TimetablesRepository.GetInterval(timetableInterval.IntervalId);
          if (interval == null)
          {
            continue;
          }
          Timetable referencedTimetable = TimetablesRepository.Get(timetableInterval.TimetableId);
          if (referencedTimetable == null)
          {
            continue;
          }
          message += "The interval " + interval.Name + " is used by timetable " + referencedTimetable.Name + " and cannot be hidden " + Environment.NewLine;
        }
        if (string.IsNullOrEmpty(message))
        {
          return response;
        }
        response.Status = -16;
        response.Message = message;
        return response;
      }
    }

    /// <summary>
    /// Validates an interval request in a fixed order: name, type id, requirements of that type,
    /// then the start and stop modifiers. It returns a fresh response with Status 0 when everything
    /// passes. Several failures put a translation key in Message with Translated false instead of
    /// English text.
    /// </summary>
    private TimetablesServiceResponse CheckIntervalRequest(TimetablesServiceRequest request)
    {
      TimetablesServiceResponse response = new TimetablesServiceResponse();
      if (String.IsNullOrEmpty(request.Name))
      {
        response.Status = -2;
        response.Message = "csm_interval_name_is_required";
        response.Translated = false;
        return response;
      }

      // Any integer can be cast to the enum, so Enum.IsDefined is what rejects ids with no
      // matching member. For example, IntervalTypeId 999 fails here with -19.
      IntervalTypes newType = (IntervalTypes)request.IntervalTypeId;
      if (!Enum.IsDefined(typeof(IntervalTypes), newType))
      {
        response.Status = -19;
        response.Message = "Invalid interval type id = " + request.IntervalTypeId + ".";
        return response;
      }

      switch (newType)
      {
        case IntervalTypes.WORK_INTERVAL:
        case IntervalTypes.ACCESS_INTERV_MINUTE_COUNTED:
        case IntervalTypes.WORK_INTERVAL_MARKED_HOUR_COUNTED:
        case IntervalTypes.WORK_INTERVAL_MARKED_MINUTE_COUNTED:
          // These four working and counted types need an existing statistic. If
          // request.StatisticId resolves to nothing, the result is -8.
          Statistic statistic = StatisticsRepository.GetById(request.StatisticId);
          if (statistic == null)
          {
            response.Status = -8;
            response.Message = "csm_interval_statistic_is_required";
            response.Translated = false;
            return response;
          }
          break;
        case IntervalTypes.KEYPAD_INTERVAL:
          if (request.Button == 0)
          {
            response.Status = -10;
            response.Message = "csm_interval_button_is_required";
            response.Translated = false;
            return response;
          }
          break;
        case IntervalTypes.TIMETABLE_COMPARISON:				// Timetable comparison needs allowed TimetableId (with SP type)
          // A TimetableId of 0 skips the check, so a comparison interval may be saved without a
          // target timetable.
          if (request.TimetableId != 0)
          {
            Timetable timetable = TimetablesRepository.Get(request.TimetableId);
            if (timetable == null)
            {
              response.Status = -3;
              response.Message = "Timetable with Id =" + request.TimetableId.ToString() + " doesn't exist.";
              return response;
            }
            if (timetable.Type != Timetable.TimetableType.ShiftPlanning)
            {
              response.Status = -18;
              response.Message = "Timetable " + timetable + " is of invalid type " + timetable.Type + ".";
              return response;
            }
          }
          break;
        case IntervalTypes.CONDT:
        case IntervalTypes.COND_STAT:
        case IntervalTypes.BLOCK_COND_STATISTIC:
          // The condition statistic is optional: 0 skips the check, but a nonzero id must resolve
          // to a statistic or the result is -25.
          if (request.StatisticIdCondition != 0)
          {
            Statistic statisticCondition = StatisticsRepository.GetById(request.StatisticIdCondition);
            if (statisticCondition == null)
            {
              response.Status = -25;
              response.Message = "Condition statistic with Id =" + request.StatisticIdCondition.ToString() + " doesn't exist.";
              return response;
            }
          }
          break;
      }

      // A start time of 0 counts as missing. With EXACT_AT or EXACT_AFTER, StartAt 0 is rejected
      // with -21, while other modifiers accept it.
      switch (request.StartAtModifier)
      {
        case StartAtModifierType.EXACT_AT:
        case StartAtModifierType.EXACT_AFTER:
          if (request.StartAt == 0)
          {
            response.Status = -21;
            response.Message = "csm_start_at_time_is_required";
            response.Translated = false;
            return response;
          }
          break;
      }

      // The stop side follows the same rule: StopAt 0 together with EXACT_AT or EXACT_BEFORE gives
      // -22.
      switch (request.StopAtModifier)
      {
        case StopAtModifierType.EXACT_AT:
        case StopAtModifierType.EXACT_BEFORE:
          if (request.StopAt == 0)
          {
            response.Status = -22;
            response.Message = "csm_stop_at_time_is_required";
            response.Translated = false;
            return response;
          }
          break;
      }
      return response;
    }

    /// <summary>
    /// Creates an interval from the request and, when ParentId is positive, attaches it to that
    /// timetable. It is also the per-interval step of CreateTimetable, which sets ParentId before
    /// each call.
    /// </summary>
    public TimetablesServiceResponse CreateInterval(TimetablesServiceRequest request)
    {
      using (RWLSExtension.WriteLock(LockManager.Locker))
      {
        TimetablesServiceResponse response = new TimetablesServiceResponse();

        // Check admin rights
        List<AdminRight> adminRights = new List<AdminRight>();
        adminRights.Add(new AdminRight(AdminRight.ObjectTypeEnum.System, AdminRight.ActionsEnum.ADD, AdminRight.MenuActions.Intervals.ToString()));
        if (!checkAdminAnyRights(adminRights))
        {
          InsufficientTimetablesRights(ref response, AdminRight.ObjectTypeEnum.System, AdminRight.ActionsEnum.ADD, AdminRight.MenuActions.Intervals.ToString());
          return response;
        }
        // The response built above is replaced by the validator's own response, so a validation
        // failure returns exactly what CheckIntervalRequest produced.
        response = CheckIntervalRequest(request);
        if (response.Status != 0)
        {
          return response;
        }
        // A ParentId of 0 creates an interval that belongs to no timetable. A positive one must
        // name an existing timetable (-3 otherwise).
        if (request.ParentId > 0)
        {
          Timetable timetable = TimetablesRepository.Get(request.ParentId);
          if (timetable == null)
          {
            response.Status = -3;
            response.Message = "Timetable with Id =" + request.ParentId.ToString() + " doesn't exist.";
            return response;
          }
          // A request whose Id matches an interval already linked to the parent timetable is
          // refused with -7. The message is built from translation keys and names.
          foreach (Interval timetableInterval in timetable.Intervals)
          {
            if (timetableInterval.Id == request.Id)
            {
              response.Status = -7;
              response.ClientMessage = new List<MessageToTranslate>();
              response.AddMessagePart(new MessageToTranslate("csm_interval", false));
              response.AddMessagePart(new MessageToTranslate(timetableInterval.Name, true));
              response.AddMessagePart(new MessageToTranslate("csm_is_in_timetables", false));
              response.AddMessagePart(new MessageToTranslate(timetable.Name, false));
              return response;
            }
          }
        }

        // All fields are copied as given. Unlike UpdateInterval, StartAt and StopAt are not reset
        // to 0 when the modifiers are ALWAYS.
        Interval interval = new Interval();
        interval.Id = request.Id;
        interval.Name = request.Name;
        interval.Button = request.Button;
        interval.Memo = request.Memo;
        interval.StartMin = request.StartMin;
        interval.StopMin = request.StopMin;
        interval.Monday = request.ValidMon;
        interval.Tuesday = request.ValidTue;
        interval.Wednesday = request.ValidWed;
        interval.Thursday = request.ValidThu;
        interval.Friday = request.ValidFri;
        interval.Saturday = request.ValidSat;
        interval.Sunday = request.ValidSun;
        interval.Holiday = request.ValidHol;
        interval.HolidayExclusive = request.ValidHolEx;
        interval.Restday = request.ValidRes;
        interval.RestdayExclusive = request.ValidResEx;
        interval.Plusday = request.ValidPlu;
        interval.SplitTime = request.SplitTime;
        interval.StrictMode = request.StrictMode;
        interval.DayOffset = request.DayOffset;
        interval.IsTA = request.IsTA;
        interval.Color = request.Color;
        interval.Action = request.Action;
        interval.MacroId = request.MacroId;
        interval.Permit = request.Permit;
        interval.SeasonStartDate = request.SeasonStartDate;
        interval.SeasonEndDate = request.SeasonEndDate;
        if (request.RgbColor != null)
        {
          interval.RgbColor = request.RgbColor;
        }
        interval.IntervalTypeId = request.IntervalTypeId;
        interval.StatisticIdCondition = request.StatisticIdCondition;
        interval.StatisticId = request.StatisticId;
        interval.TimetableId = request.TimetableId;
        interval.StartAtModifier = request.StartAtModifier;
        interval.StopAtModifier = request.StopAtModifier;
        interval.MaxDurationModifier = request.MaxDurationModifier;
        interval.StartAt = request.StartAt;
        interval.StopAt = request.StopAt;
        interval.MaxDuration = request.MaxDuration;
        interval.MaxCount = request.MaxCount;
        interval.LatenessInterval = request.LatenessInterval;
        interval.AlwaysLate = request.AlwaysLate;
        interval.RepeatLate = request.RepeatLate;
        interval.WoPercent = request.WoPercent;
        interval.AutoFrom = request.AutoFrom;
        interval.AutoTo = request.AutoTo;
        interval.AddEntry = request.AddEntry;
        interval.AddExit = request.AddExit;
        interval.AddEntryInterval = request.AddEntryInterval;
        interval.AddExitInterval = request.AddExitInterval;
        interval.AddEntryTime = request.AddEntryTime;
        interval.AddExitTime = request.AddExitTime;
        interval.AutoFromModifier = request.AutoFromModifier;
        interval.AutoToModifier = request.AutoToModifier;
        interval.MinDaySumCondition = request.MinDaySumCondition;
        interval.MaxDaySumCondition = request.MaxDaySumCondition;
        interval.AllowLatenessCount = request.AllowLatenessCount;
        interval.CloseOpenInterval = request.CloseOpenInterval;
        interval.AddEntryInsteadOfOverwrite = request.AddEntryInsteadOfOverwrite;
        // The repository both stores the interval and links it under request.ParentId, and returns
        // the new interval id.
        int intervalId = TimetablesRepository.CreateInterval(request.ParentId, interval, false);
        response.Id = intervalId;
        SaveTraceMessage(ServiceIds.Timetables_CreateInterval, TraceAction.ADD, typeof(Interval), intervalId, "Created interval with id: " + intervalId.ToString());
        return response;
      }
    }

    /// <summary>
    /// Links an existing interval (request.Id) to an existing timetable (request.ParentId), with -3
    /// or -9 when either is missing. The link is made only after the interval's type passes the
    /// timetable's type rules.
    /// </summary>
    public TimetablesServiceResponse AddIntervalToTimetable(TimetablesServiceRequest request)
    {
      using (RWLSExtension.WriteLock(LockManager.Locker))
      {
        TimetablesServiceResponse response = new TimetablesServiceResponse();

        // Check admin rights
        List<AdminRight> adminRights = new List<AdminRight>();
        adminRights.Add(new AdminRight(AdminRight.ObjectTypeEnum.System, AdminRight.ActionsEnum.EDIT, AdminRight.MenuActions.Intervals.ToString()));
        if (!checkAdminAnyRights(adminRights))
        {
          InsufficientTimetablesRights(ref response, AdminRight.ObjectTypeEnum.System, AdminRight.ActionsEnum.EDIT, AdminRight.MenuActions.Intervals.ToString());
          return response;
        }
        Timetable timetable = TimetablesRepository.Get(request.ParentId);
        if (timetable == null)
        {
          response.Status = -3;
          response.Message = "Timetable with Id =" + request.ParentId.ToString() + " doesn't exist.";
          return response;
        }
        Interval interval = TimetablesRepository.GetInterval(request.Id);
        if (interval == null)
        {
          response.Status = -9;
          response.Message = "Interval with Id =" + request.Id.ToString() + " doesn't exist.";
          return response;
        }

        // An untyped timetable gets an effective type from its flags on the loaded object, with
        // precedence lunch, then reservation, then Access when it is not time attendance. A
        // time-attendance timetable stays None and accepts any interval.
        if (timetable.Type == Timetable.TimetableType.None) // works only for new Timetables with undefined type
        {
          if (timetable.isLunchTimetable)
          {
            timetable.Type = Timetable.TimetableType.Lunch;
          }
          else if (timetable.isReservationTimetable)
          {
            timetable.Type = Timetable.TimetableType.Reservation;
          }
          else if (!timetable.IsTimeAttendance)
          {
            timetable.Type = Timetable.TimetableType.Access;
          }
        }

        // Access timetables take only ACCESS_INTERV, lunch timetables only WORK_INTERVAL, and
        // reservation timetables ACCESS_INTERV or WORK_INTERVAL. For example, adding a
        // WORK_INTERVAL to an Access timetable returns -19.
        if (timetable.Type == Timetable.TimetableType.Access)
        {
          if (interval.Type != IntervalTypes.ACCESS_INTERV)
          {
            response.Status = -19;
            response.Message = "Only access intervals can be added to Only access timetable";
            return response;
          }
        }
        else if (timetable.Type == Timetable.TimetableType.Lunch || timetable.isLunchTimetable)
        {
          if (interval.Type != IntervalTypes.WORK_INTERVAL)
          {
            response.Status = -19;
            response.Message = "Only general purpose intervals can be added to Timetable for Codeks Lunch";
            return response;
          }
        }
        else if (timetable.Type == Timetable.TimetableType.Reservation || timetable.isReservationTimetable)
        {
          if (interval.Type != IntervalTypes.ACCESS_INTERV && interval.Type != IntervalTypes.WORK_INTERVAL)
          {
            response.Status = -19;
            response.Message = "Only access and general purpose intervals can be added to Timetable for Codeks Reservations";
            return response;
          }
        }

        SaveTraceMessage(ServiceIds.Timetables_AddInterval, TraceAction.WRITE, typeof(Timetable), request.ParentId, "Added interval with id: " + request.Id.ToString() + " to timetable with id: " + request.ParentId.ToString());
        // The marker is built from the timetable id and today's date before the link is stored,
        // and marks the affected controllers only after the link exists. Keep that order when
        // moving these calls.
        TimetablesControllerMarker controllerMarker = new TimetablesControllerMarker(request.ParentId, DateTime.Today);

        TimetablesRepository.AddIntervalToTimetable(request.ParentId, request.Id, 0);
        controllerMarker?.MarkAffectedControllers();
        return response;
      }
    }

    /// <summary>
    /// Unlinks interval request.Id from timetable request.ParentId and marks that timetable's
    /// controllers. Both objects are looked up through the object collection, and only the
    /// timetable's existence is checked.
    /// </summary>
    public TimetablesServiceResponse RemoveInterval(TimetablesServiceRequest request)
    {
      using (RWLSExtension.WriteLock(LockManager.Locker))
      {
        TimetablesServiceResponse response = new TimetablesServiceResponse();

        // Check admin rights
        List<AdminRight> adminRights = new List<AdminRight>();
        adminRights.Add(new AdminRight(AdminRight.ObjectTypeEnum.System, AdminRight.ActionsEnum.EDIT, AdminRight.MenuActions.Intervals.ToString()));
        if (!checkAdminAnyRights(adminRights))
        {
          InsufficientTimetablesRights(ref response, AdminRight.ObjectTypeEnum.System, AdminRight.ActionsEnum.EDIT, AdminRight.MenuActions.Intervals.ToString());
          return response;
        }
        Interval interval = FentevoObjectCollection<Interval>.Get(request.Id);
        Timetable timetable = FentevoObjectCollection<Timetable>.Get(request.ParentId);
        if (timetable == null)
        {
          response.Status = -3;
          response.Message = "Timetable with Id =" + request.ParentId.ToString() + " doesn't exist.";
          return response;
        }

        TimetablesControllerMarker controllerMarker = new TimetablesControllerMarker(request.ParentId, DateTime.Today);

        TimetablesRepository.RemoveInterval(request.ParentId, interval);
        // An Id of 0 in the response signals that the removal went ahead.
        response.Id = 0;
        controllerMarker?.MarkAffectedControllers();
        SaveTraceMessage(ServiceIds.Timetables_RemoveInterval, TraceAction.WRITE, typeof(Timetable), request.ParentId, "Removed interval with id: " + request.Id.ToString() + " from timetable with id: " + request.ParentId.ToString());
        return response;
      }
    }

    /// <summary>
    /// Deletes an interval that is not a system interval, using a two-step confirmation. While the
    /// interval is still in timetables and ConfirmDelete is false, the result is -6 with a message
    /// listing those timetables. A repeat call with ConfirmDelete true performs the delete.
    /// </summary>
    public TimetablesServiceResponse DeleteInterval(TimetablesServiceRequest request)
    {
      using (RWLSExtension.WriteLock(LockManager.Locker))
      {
        TimetablesServiceResponse response = new TimetablesServiceResponse();

        // Check admin rights
        List<AdminRight> adminRights = new List<AdminRight>();
        adminRights.Add(new AdminRight(AdminRight.ObjectTypeEnum.System, AdminRight.ActionsEnum.DELETE, AdminRight.MenuActions.Intervals.ToString()));
        if (!checkAdminAnyRights(adminRights))
        {
          InsufficientTimetablesRights(ref response, AdminRight.ObjectTypeEnum.System, AdminRight.ActionsEnum.DELETE, AdminRight.MenuActions.Intervals.ToString());
          return response;
        }
        Interval interval = FentevoObjectCollection<Interval>.Get(request.Id);
        response.Id = request.Id;
        // System intervals are refused with -1, whether or not they are used.
        if (!interval.system)
        {
          List<Timetable> timetables = TimetablesRepository.GetTimetablesWithInterval(request.Id);
          // An interval in no timetable is deleted on the first call even without ConfirmDelete.
          // The prompt appears only when at least one timetable uses it.
          if (timetables.Count > 0 && !request.ConfirmDelete)
          {
            response.Status = -6;
            response.ClientMessage = new List<MessageToTranslate>();
            response.AddMessagePart(new MessageToTranslate("csm_interval", false));
            response.AddMessagePart(new MessageToTranslate(interval.Name, true));
            response.AddMessagePart(new MessageToTranslate("csm_is_in_timetables", false));
            response.AddMessagePart(new MessageToTranslate("\n", true));
            foreach (Timetable timetable in timetables)
            {
              response.AddMessagePart(new MessageToTranslate(timetable.Name, true));
              response.AddMessagePart(new MessageToTranslate("\n", true));
            }
            response.AddMessagePart(new MessageToTranslate("\n", true));
            response.AddMessagePart(new MessageToTranslate("csm_do_you_want_to_delete_this_interval_anyway", false));
          }
          else
          {
            // Controllers are marked for each distinct timetable that contained the interval, and
            // the marker is built before the delete removes the links.
            TimetablesControllerMarker controllerMarker = new TimetablesControllerMarker(timetables.Select(t => t.Id).Distinct().ToList(), DateTime.Today);

            TimetablesRepository.DeleteInterval(interval);
            controllerMarker?.MarkAffectedControllers();
            // Id 0 tells the caller that the delete happened. After a -6 prompt, Id still holds
            // the interval id for the confirming call.
            response.Id = 0;
          }
        }
        else
        {
          response.Status = -1;
          response.Message = "Can't delete system interval.";
        }
        SaveTraceMessage(ServiceIds.Timetables_DeleteInterval, TraceAction.WRITE, typeof(Interval), request.Id, "Deleted interval with id: " + request.Id.ToString());
        return response;
      }
    }

    /// <summary>
    /// Overwrites an existing interval with the request values after CheckIntervalRequest. While
    /// the interval is an access or work interval, it first blocks type changes that would break
    /// the timetables it belongs to. It then refuses system intervals, saves, and marks the
    /// controllers of every containing timetable.
    /// </summary>
    public TimetablesServiceResponse UpdateInterval(TimetablesServiceRequest request)
    {
      using (RWLSExtension.WriteLock(LockManager.Locker))
      {
        TimetablesServiceResponse response = new TimetablesServiceResponse();

        // Check admin rights
        List<AdminRight> adminRights = new List<AdminRight>();
        adminRights.Add(new AdminRight(AdminRight.ObjectTypeEnum.System, AdminRight.ActionsEnum.EDIT, AdminRight.MenuActions.Intervals.ToString()));
        if (!checkAdminAnyRights(adminRights))
        {
          InsufficientTimetablesRights(ref response, AdminRight.ObjectTypeEnum.System, AdminRight.ActionsEnum.EDIT, AdminRight.MenuActions.Intervals.ToString());
          return response;
        }
        response = CheckIntervalRequest(request);
        if (response.Status != 0)
        {
          return response;
        }
        Interval interval = TimetablesRepository.GetInterval(request.Id);
        List<Timetable> timetables = TimetablesRepository.GetTimetablesWithInterval(interval.Id);
        // The compatibility check runs only when the stored type is ACCESS_INTERV or
        // WORK_INTERVAL. Intervals of other types may change type freely.
        if (interval.Type == IntervalTypes.ACCESS_INTERV || interval.Type == IntervalTypes.WORK_INTERVAL)
        {
          foreach (Timetable timetable in timetables)
          {
            bool ok = true;
            // Access timetables, and untyped ones with no lunch, reservation, shift-planning or
            // time-attendance role, accept only ACCESS_INTERV. An untyped one is labelled Access
            // only so that the error message names a type.
            if (timetable.Type == Timetable.TimetableType.Access || (timetable.Type == Timetable.TimetableType.None &&
                !timetable.ShiftPlanning && !timetable.isLunchTimetable && !timetable.isReservationTimetable && !timetable.IsTimeAttendance))
            {
              if (request.IntervalTypeId != (int)IntervalTypes.ACCESS_INTERV)
              {
                if (timetable.Type == Timetable.TimetableType.None)
                {
                  timetable.Type = Timetable.TimetableType.Access;
                }
                ok = false;
              }
            }
            else if (timetable.Type == Timetable.TimetableType.Lunch || timetable.Type == Timetable.TimetableType.Reservation || (timetable.Type == Timetable.TimetableType.None && (timetable.isLunchTimetable || timetable.isReservationTimetable)))
            {
              // Lunch and reservation timetables here accept only WORK_INTERVAL. For example,
              // changing a work interval in a reservation timetable to ACCESS_INTERV returns -19.
              // The flags fill in the type name for untyped timetables.
              if (request.IntervalTypeId != (int)IntervalTypes.WORK_INTERVAL)
              {
                if (timetable.isLunchTimetable)
                {
                  timetable.Type = Timetable.TimetableType.Lunch;
                }
                if (timetable.isReservationTimetable)
                {
                  timetable.Type = Timetable.TimetableType.Reservation;
                }
                ok = false;
              }
            }
            // The first conflicting timetable ends the update. The translated message names that
            // timetable, its type, the interval's current type and the requested type.
            if (!ok)
            {
              response.Status = -19;
              string message = TranslationManager.Translate("takit_interval_included_in_timetable_cannot_be_changed",
                                                            "This interval is included in a timetable %s1 of type %s2, so the type of interval cannot be changed from %s3 to %s4",
                                                            sessionData.Admin.Language);
              message = message.Replace("%s1", timetable.Name);
              message = message.Replace("%s2", TranslationManager.Translate(Timetable.TimetableTypeKeyword(timetable.Type), timetable.Type.ToString(), sessionData.Admin.Language));
              message = message.Replace("%s3", TranslationManager.Translate(IntervalTypesCollection.Instance.GetType(interval.Type).translateKeyword, interval.Type.ToString(), sessionData.Admin.Language));
              message = message.Replace("%s4", TranslationManager.Translate(IntervalTypesCollection.Instance.GetType((IntervalTypes)request.IntervalTypeId).translateKeyword, request.Type.ToString(), sessionData.Admin.Language));
              response.Message = message;
              return response;
            }
          }
        }
        // The system check comes after the compatibility loop, so a system interval that also
        // conflicts with a timetable reports -19, not -1.
        if (interval.system)
        {
          response.Status = -1;
          response.Message = "Editing of system intervals is not allowed";
          return response;
        }
        interval.Id = request.Id;
        interval.Name = request.Name;
        interval.Button = request.Button;
        interval.Memo = request.Memo;
        interval.StartMin = request.StartMin;
        interval.StopMin = request.StopMin;
        interval.Monday = request.ValidMon;
        interval.Tuesday = request.ValidTue;
        interval.Wednesday = request.ValidWed;
        interval.Thursday = request.ValidThu;
        interval.Friday = request.ValidFri;
        interval.Saturday = request.ValidSat;
        interval.Sunday = request.ValidSun;
        interval.Holiday = request.ValidHol;
        interval.HolidayExclusive = request.ValidHolEx;
        interval.Restday = request.ValidRes;
        interval.RestdayExclusive = request.ValidResEx;
        interval.Plusday = request.ValidPlu;
        interval.SplitTime = request.SplitTime;
        interval.StrictMode = request.StrictMode;
        interval.DayOffset = request.DayOffset;
        interval.IsTA = request.IsTA;
        interval.Color = request.Color;
        interval.Action = request.Action;
        interval.MacroId = request.MacroId;
        interval.Permit = request.Permit;
        interval.SeasonStartDate = request.SeasonStartDate;
        interval.SeasonEndDate = request.SeasonEndDate;
        if (request.RgbColor != null)
        {
          interval.RgbColor = request.RgbColor;
        }
        interval.IntervalTypeId = request.IntervalTypeId;
        interval.StatisticIdCondition = request.StatisticIdCondition;
        interval.StatisticId = request.StatisticId;
        interval.TimetableId = request.TimetableId;
        interval.StartAtModifier = request.StartAtModifier;
        interval.StopAtModifier = request.StopAtModifier;
        interval.MaxDurationModifier = request.MaxDurationModifier;
        // The ALWAYS modifiers discard any supplied time. StartAtModifier ALWAYS with StartAt 480
        // stores 0, while EXACT_AT keeps 480.
        interval.StartAt = request.StartAtModifier == StartAtModifierType.ALWAYS ? 0 : request.StartAt;
        interval.StopAt = request.StopAtModifier == StopAtModifierType.ALWAYS ? 0 : request.StopAt;
        interval.MaxDuration = request.MaxDuration;
        interval.MaxCount = request.MaxCount;
        interval.LatenessInterval = request.LatenessInterval;
        interval.AlwaysLate = request.AlwaysLate;
        interval.RepeatLate = request.RepeatLate;
        interval.WoPercent = request.WoPercent;
        interval.AutoFrom = request.AutoFrom;
        interval.AutoTo = request.AutoTo;
        interval.AddEntry = request.AddEntry;
        interval.AddExit = request.AddExit;
        interval.AddEntryInterval = request.AddEntryInterval;
        interval.AddExitInterval = request.AddExitInterval;
        interval.AddEntryTime = request.AddEntryTime;
        interval.AddExitTime = request.AddExitTime;
        interval.AutoFromModifier = request.AutoFromModifier;
        interval.AutoToModifier = request.AutoToModifier;
        interval.MinDaySumCondition = request.MinDaySumCondition;
        interval.MaxDaySumCondition = request.MaxDaySumCondition;
        interval.AllowLatenessCount = request.AllowLatenessCount;
        interval.CloseOpenInterval = request.CloseOpenInterval;
        interval.AddEntryInsteadOfOverwrite = request.AddEntryInsteadOfOverwrite;
        Timetable t = new Timetable();
        // Controllers of every distinct timetable that holds the interval are marked once the
        // update is stored.
        TimetablesControllerMarker controllerMarker = new TimetablesControllerMarker(timetables.Select(item => item.Id).Distinct().ToList(), DateTime.Today);

        TimetablesRepository.UpdateInterval(request.ParentId, interval);
        response.Id = 0;
        SaveTraceMessage(ServiceIds.Timetables_UpdateInterval, TraceAction.WRITE, typeof(Interval), request.Id, "Updated interval with id: " + request.Id.ToString());
        controllerMarker?.MarkAffectedControllers();
        return response;
      }
    }

    /// <summary>
    /// Refuses with -17 while any timetable link to the interval exists, and otherwise saves the
    /// interval through the object collection. No admin right is checked. The status stays -17 even
    /// when every referenced timetable is missing and the message is left empty.
    /// </summary>
    public TimetablesServiceResponse ToggleHideInterval(TimetablesServiceRequest request)
    {
      using (RWLSExtension.WriteLock(LockManager.Locker))
      {
        TimetablesServiceResponse response = new TimetablesServiceResponse();
        Interval interval = TimetablesRepository.GetInterval(request.Id);

        if (interval == null)
        {
          response.Status = -9;
          response.Message = "Interval not found";
          return response;
        }

        string message = "";

        List<TimetableInterval> intervalReferences = TimetablesRepository.GetTimetableIntervalsByIntervalId(request.Id);
        if (intervalReferences.Any())
        {
          foreach (TimetableInterval timetableInterval in intervalReferences)
          {
            Timetable referencedTimetable = TimetablesRepository.Get(timetableInterval.TimetableId);
            if (referencedTimetable == null)
            {
              continue;
            }
            message += "The interval " + interval.Name + " is used in timetable " + referencedTimetable.Name + " and cannot be hidden " + Environment.NewLine;
          }
          response.Status = -17;
          response.Message = message;
          return response;
        }

        FentevoObjectCollection<Interval>.Save(interval);
        return response;
      }
    }


    /// <summary>
    /// Returns the fixed collections of interval types and modifiers, without a lock or a rights
    /// check.
    /// </summary>
    public IntervalTypesServiceResponse GetIntervalTypes(TimetablesServiceRequest request)
    {
      IntervalTypesServiceResponse result = new IntervalTypesServiceResponse();
      result.IntervalTypes = IntervalTypesCollection.Instance.GetAll();
      result.Modifier = IntervalModifierCollection.Instance.GetAll();
      SaveTraceMessage(ServiceIds.Timetables_GetTimetableIntervalTypes, TraceAction.READ, typeof(Interval), 0, "Got interval types");
      return result;
    }

    /// <summary>
    /// Collects the distinct interval texts from the timetables that the repository returns for
    /// user request.Id and date request.SeasonStartDate. Only intervals whose type number is 3 or
    /// below are included.
    /// </summary>
    public IntervalTypesServiceResponse GetIntervalTextsForUser(TimetablesServiceRequest request)
    {
      IntervalTypesServiceResponse result = new IntervalTypesServiceResponse();
      result.IntervalTypes = new List<IntervalType>();
      List<Timetable> timetables = TimetablesRepository.GetTimetablesForUser(request.Id, request.SeasonStartDate);
      List<Interval> intervals = new List<Interval>();
      foreach (Timetable timetable in timetables)
      {
        foreach (Interval interval in timetable.Intervals)
        {
          if ((int)interval.Type > 3) // not in [presence, other presence, working, other working]
            continue;
          // Texts are de-duplicated by exact match, and the first interval with a given text wins.
          // Two intervals both named "Work" yield one entry, which carries the first interval's
          // type.
          if (intervals.Where(i => i.Text == interval.Text).Count() != 0)
            continue;
          intervals.Add(interval);
        }
      }
      // Each entry reuses IntervalType as a carrier: id holds the interval's type number and name
      // holds the interval's text.
      foreach (Interval interval in intervals)
      {
        IntervalType intervalType = new IntervalType();
        intervalType.id = (int)interval.Type;
        intervalType.name = interval.Text;
        result.IntervalTypes.Add(intervalType);
      }
      SaveTraceMessage(ServiceIds.Timetables_GetTimetableIntervalTextsForUsers, TraceAction.READ, typeof(Interval), 0, "Got interval texts for user with id: " + request.Id.ToString());
      return result;
    }

    /// <summary>
    /// Returns every interval the repository yields. An ACL denial becomes an empty list with the
    /// status left untouched.
    /// </summary>
    public IntervalsListServiceResponse GetAllIntervals()
    {
      using (RWLSExtension.UpgradableReadLock(LockManager.Locker))
      {
        IntervalsListServiceResponse response = new IntervalsListServiceResponse();

        try
        {
          List<Interval> intervals = TimetablesRepository.GetAllIntervals();
          response.Intervals = intervals;
          SaveTraceMessage(ServiceIds.Timetables_GetAllIntervals, TraceAction.READ, typeof(Interval), 0, "Got all intervals");
        }
        catch (CodeksACLException)
        {
          response.Intervals = new List<Interval>();
        }
        return response;
      }
    }

    /// <summary>
    /// Copies interval request.Id under the name request.Name and links the copy to timetable
    /// request.ParentId. If the source is missing, the result is -9.
    /// </summary>
    public TimetablesServiceResponse CopyInterval(TimetablesServiceRequest request)
    {
      using (RWLSExtension.WriteLock(LockManager.Locker))
      {
        TimetablesServiceResponse response = new TimetablesServiceResponse();

        // Check admin rights
        List<AdminRight> adminRights = new List<AdminRight>();
        adminRights.Add(new AdminRight(AdminRight.ObjectTypeEnum.System, AdminRight.ActionsEnum.ADD, AdminRight.MenuActions.Intervals.ToString()));
        if (!checkAdminAnyRights(adminRights))
        {
          InsufficientTimetablesRights(ref response, AdminRight.ObjectTypeEnum.System, AdminRight.ActionsEnum.ADD, AdminRight.MenuActions.Intervals.ToString());
          return response;
        }
        Interval interval = TimetablesRepository.GetInterval(request.Id);
        if (interval != null)
        {
          Interval newInterval = interval.Clone();
          newInterval.Name = request.Name;
          // Resetting Id to 0 on the clone makes the repository store a new interval instead of
          // writing over the source.
          newInterval.Id = 0;
          response.Id = TimetablesRepository.CreateInterval(request.ParentId, newInterval, false);
          SaveTraceMessage(ServiceIds.Timetables_CopyInterval, TraceAction.ADD, typeof(Interval), response.Id, "Created interval with id: " + response.Id + " ,by copying interval with id: " + request.Id.ToString());
        }
        else
        {
          response.Status = -9;
          response.Message = "Interval not found";
        }
        return response;
      }
    }

    /// <summary>
    /// Stores the interval order for each timetable in the request, after checking the EDIT right.
    /// If the right is missing, an empty object is returned instead of the request, and nothing is
    /// changed.
    /// </summary>
    public IntervalPositionRequestAndResponse SetIntervalsPositions(IntervalPositionRequestAndResponse request)
    {
      using (RWLSExtension.WriteLock(LockManager.Locker))
      {
        // Check admin rights
        List<AdminRight> adminRights = new List<AdminRight>();
        adminRights.Add(new AdminRight(AdminRight.ObjectTypeEnum.System, AdminRight.ActionsEnum.EDIT, AdminRight.MenuActions.Intervals.ToString()));
        if (!checkAdminAnyRights(adminRights))
        {
          return new IntervalPositionRequestAndResponse();
        }
        foreach (IntervalsInTimetable iit in request.IntervalsInTimetables)
        {
          List<TimetableInterval> timetableIntervals = TimetablesRepository.GetIntervalsForTimetable(iit.TimetableId);
          // A complete list is written in one call. A partial list changes positions one by one.
          // For example, if a timetable has 3 links and the request sends 3, all are set together;
          // if it sends 1, only that link is moved.
          if (timetableIntervals.Count == iit.TimetableIntervals.Count)
          {
            TimetablesRepository.SetIntervalPositionInTimetable(iit.TimetableIntervals);
          }
          else
          {
            foreach (TimetableInterval ti in iit.TimetableIntervals)
            {
              TimetablesRepository.ChangeIntervalPositionInTimetable(ti);
            }
          }
          SaveTraceMessage(ServiceIds.Timetables_ChangeIntervalPositionInTimetable, TraceAction.WRITE, typeof(Interval), 0, "Got interval positions");
        }
        return request;
      }
    }

    /// <summary>
    /// Returns the stored interval links of each requested timetable, in request order.
    /// IntervalsInTimetables is left unset when the request named no timetables.
    /// </summary>
    public IntervalPositionRequestAndResponse GetIntervalsPositions(IntervalPositionRequestAndResponse request)
    {
      using (RWLSExtension.UpgradableReadLock(LockManager.Locker))
      {
        IntervalPositionRequestAndResponse response = new IntervalPositionRequestAndResponse();
        List<IntervalsInTimetable> iits = new List<IntervalsInTimetable>();
        IntervalsInTimetable iit;
        foreach (IntervalsInTimetable i in request.IntervalsInTimetables)
        {
          iit = new IntervalsInTimetable();
          iit.TimetableId = i.TimetableId;
          iit.TimetableIntervals = TimetablesRepository.GetIntervalsForTimetable(i.TimetableId);
          iits.Add(iit);
        }
        if (iits.Count > 0)
          response.IntervalsInTimetables = iits;
        SaveTraceMessage(ServiceIds.Timetables_ChangeIntervalPositionInTimetable, TraceAction.READ, typeof(Interval), 0, "Got interval positions");
        return response;
      }
    }

    /// <summary>
    /// Returns all keypad buttons sorted by KeyCode. An ACL denial gives an empty list.
    /// </summary>
    public KeypadButtonResponse GetKeypadButtons(KeypadButtonRequest request)
    {
      using (RWLSExtension.UpgradableReadLock(LockManager.Locker))
      {
        KeypadButtonResponse response = new KeypadButtonResponse();

        try
        {
          List<KeypadButton> buttons = TimetablesRepository.GetKeypadButtons().OrderBy(b => b.KeyCode).ToList();
          response.KeypadButtons = buttons;
          SaveTraceMessage(ServiceIds.Timetables_GetKeypadButtons, TraceAction.READ, typeof(KeypadButton), 0, "Got keypad buttons");
        }
        catch (CodeksACLException)
        {
          response.KeypadButtons = new List<KeypadButton>();
        }
        return response;
      }
    }

    /// <summary>
    /// Returns the translated keypad buttons that the session user can press now. This applies only
    /// to a time-attendance user; other sessions get a response with KeypadButtons left unset.
    /// </summary>
    public KeypadButtonResponse GetKeypadButtonsForUser(KeypadButtonRequest request)
    {
      using (RWLSExtension.UpgradableReadLock(LockManager.Locker))
      {
        KeypadButtonResponse response = new KeypadButtonResponse();
        try
        {
          if (sessionData != null && sessionData.User != null)
          {
            if (sessionData.User.IsTimeAttendance)
            {
              DateTime currentTime = DateTime.Now;
              HashSet<int> keyCodes = new HashSet<int>();
              foreach (Timetable timetable in TimetablesRepository.GetTimetablesForUser(sessionData.User.Id, currentTime))
              {
                // Permit intervals and intervals without a button are skipped, and the HashSet
                // removes repeats. Buttons 3, 3 and 7, plus a permit interval on 9, give key codes
                // {3, 7}.
                foreach (Interval interval in timetable.Intervals.Where(i => !i.Permit && i.Button > 0))
                  keyCodes.Add(interval.Button);
              }
              // The current region of the user selects which translated button texts are read, in
              // the user's language. The list is then filtered to the collected key codes.
              int regionId = RegionsRepository.GetCurrentByUserId(sessionData.User.Id, currentTime);
              response.KeypadButtons = TimetablesRepository.GetTranslatedKeypadButtons(sessionData.User.Language, regionId).FindAll(b => keyCodes.Contains(b.KeyCode));
              SaveTraceMessage(ServiceIds.Timetables_GetKeypadButtonsForUser, TraceAction.READ, typeof(KeypadButton), 0, "Got keypad buttons for user with id: " + sessionData.User.Id.ToString());
            }
          }
        }
        catch (CodeksACLException)
        {
          response.KeypadButtons = new List<KeypadButton>();
        }
        return response;
      }
    }

    /// <summary>
    /// Adds or updates a keypad button. The key code must lie in 1 to 128 and must not belong to
    /// another button. When regions are enabled, the per-region texts are replaced afterwards.
    /// </summary>
    public KeypadButtonResponse SaveKeypadButton(KeypadButtonRequest request)
    {
      using (RWLSExtension.WriteLock(LockManager.Locker))
      {
        KeypadButtonResponse response = new KeypadButtonResponse();
        try
        {
          List<AdminRight> adminRights = new List<AdminRight>();
          adminRights.Add(new AdminRight(AdminRight.ObjectTypeEnum.System, AdminRight.ActionsEnum.EDIT, AdminRight.MenuActions.Intervals.ToString()));
          if (!checkAdminAnyRights(adminRights))
          {
            InsufficientTimetablesRights(ref response, AdminRight.ObjectTypeEnum.System, AdminRight.ActionsEnum.EDIT, AdminRight.MenuActions.Intervals.ToString());
            return response;
          }
          // Key code 0 or 129 is refused with -2. Both ends of 1 to 128 are allowed.
          if (request.KeyCode > 0 && request.KeyCode <= 128)
          {
            KeypadButton button = TimetablesRepository.GetKeypadButtonByKeyCode(request.KeyCode);
            // A key code may be reused only by the button that already owns it. Request Id 7 with
            // a code held by button 7 updates it; request Id 0 with a taken code gets -3.
            if (button == null || (button.Id == request.Id && request.Id > 0))
            {
              int newButtonId = 0;
              // Id 0 adds a new button and any other id updates that button. A repository result
              // of 0 is reported as -1 in both cases.
              if (request.Id == 0)
              {
                newButtonId = TimetablesRepository.AddKeypadButton(request.KeyCode, request.ButtonText);
                if (newButtonId == 0)
                {
                  response.Status = -1;
                  response.Message = "Keypad button not found.";
                  response.ClientMessage = new List<MessageToTranslate>();
                  response.AddMessagePart(new MessageToTranslate("csm_keypad_button_not_found", false));
                  return response;
                }
                request.Id = newButtonId;
                SaveTraceMessage(ServiceIds.Timetables_UpdateKeypadButton, TraceAction.ADD, typeof(KeypadButton), request.Id, "Updated keypad button with id: " + request.Id.ToString());
              }
              else
              {
                newButtonId = TimetablesRepository.UpdateKeypadButton(request.Id, request.KeyCode, request.ButtonText);
                if (newButtonId == 0)
                {
                  response.Status = -1;
                  response.Message = "Keypad button not found.";
                  response.ClientMessage = new List<MessageToTranslate>();
                  response.AddMessagePart(new MessageToTranslate("csm_keypad_button_not_found", false));
                  return response;
                }
                SaveTraceMessage(ServiceIds.Timetables_UpdateKeypadButton, TraceAction.WRITE, typeof(KeypadButton), request.Id, "Updated keypad button with id: " + request.Id.ToString());
              }

              // With regions enabled, each submitted text is pointed at the button id from the add
              // or update, and the whole text set for request.Id is then replaced.
              if (CodeksConfigManager.EnableRegions)
              {
                foreach (KeypadButtonText text in request.KeypadButtonTexts)
                {
                  text.KeypadButtonId = newButtonId;
                }
                TimetablesRepository.UpdateKeypadButtonTexts(request.Id, request.KeypadButtonTexts);
              }
            }
            else
            {
              response.Status = -3;
              response.Message = "Key code already taken.";
              response.ClientMessage = new List<MessageToTranslate>();
              response.AddMessagePart(new MessageToTranslate("csm_key_code_already_taken", false));
            }
          }
          else
          {
            response.Status = -2;
            response.Message = "Key code not in range [1..128].";
            response.ClientMessage = new List<MessageToTranslate>();
            response.AddMessagePart(new MessageToTranslate("csm_key_code_not_in_range", false));
          }
        }
        catch (CodeksACLException)
        {
          response.KeypadButtons = new List<KeypadButton>();
        }
        return response;
      }
    }

    /// <summary>
    /// Deletes keypad button request.Id unless its key code is still used. Intervals that press it
    /// give -4, and custom keypads whose buttons of type 4 carry it give -5. A missing button gives
    /// -1.
    /// </summary>
    public KeypadButtonResponse DeleteKeypadButton(KeypadButtonRequest request)
    {
      using (RWLSExtension.WriteLock(LockManager.Locker))
      {
        KeypadButtonResponse response = new KeypadButtonResponse();

        try
        {
          List<AdminRight> adminRights = new List<AdminRight>();
          adminRights.Add(new AdminRight(AdminRight.ObjectTypeEnum.System, AdminRight.ActionsEnum.DELETE, AdminRight.MenuActions.Intervals.ToString()));
          if (!checkAdminAnyRights(adminRights))
          {
            InsufficientTimetablesRights(ref response, AdminRight.ObjectTypeEnum.System, AdminRight.ActionsEnum.DELETE, AdminRight.MenuActions.Intervals.ToString());
            return response;
          }
          KeypadButton button = TimetablesRepository.GetKeypadButton(request.Id);
          if (button != null)
          {
            List<Interval> intervals = TimetablesRepository.GetAllIntervals().Where(i => i.Button == button.KeyCode).ToList();
            if (intervals.Count > 0)
            {
              response.Status = -4;
              response.Message = "Keypad button is used by intervals: ";
              response.ClientMessage = new List<MessageToTranslate>();
              response.AddMessagePart(new MessageToTranslate("csm_keypad_button_is_used_by_intervals", false));
              response.AddMessagePart(new MessageToTranslate(string.Join(", ", intervals.Select(i => i.Name)), false));
            }
            else
            {
              List<ScrKeypad> keypads = ScreenKeypadsRepository.GetAll().Where(k => k.Buttons.Any(b => b.ButtonType == 4 && b.KeyCode == button.KeyCode)).ToList();
              if (keypads.Count > 0)
              {
                response.Status = -5;
                response.Message = "Keypad button is used by custom keypads: ";
                response.ClientMessage = new List<MessageToTranslate>();
                response.AddMessagePart(new MessageToTranslate("csm_keypad_button_is_used_by_custom_keypads", false));
                response.AddMessagePart(new MessageToTranslate(string.Join(", ", keypads.Select(k => k.KeypadName)), false));
              }
              else
              {
                // The button's texts are deleted before the button itself, so no text is left
                // pointing at a removed button.
                List<KeypadButtonText> buttonTexts = TimetablesRepository.GetKeypadButtonTextsForButton(request.Id);
                if (buttonTexts != null && buttonTexts.Count > 0)
                {
                  foreach (KeypadButtonText buttonText in buttonTexts)
                  {
                    TimetablesRepository.DeleteKeypadButtonText(buttonText.Id);
                  }
                }

                TimetablesRepository.DeleteKeypadButton(request.Id);
                SaveTraceMessage(ServiceIds.Timetables_DeleteKeypadButton, TraceAction.DELETE, typeof(KeypadButton), request.Id, "Deleted keypad button with id: " + request.Id.ToString());
              }
            }
          }
          else
          {
            response.Status = -1;
            response.Message = "Keypad button not found.";
            response.ClientMessage = new List<MessageToTranslate>();
            response.AddMessagePart(new MessageToTranslate("csm_keypad_button_not_found", false));
          }
        }
        catch (CodeksACLException)
        {
          response.KeypadButtons = new List<KeypadButton>();
        }
        return response;
      }
    }


    /// <summary>
    /// Returns all keypad button texts, or an empty list on an ACL denial.
    /// </summary>
    public KeypadButtonResponse GetKeypadButtonTexts(KeypadButtonRequest request)
    {
      using (RWLSExtension.UpgradableReadLock(LockManager.Locker))
      {
        KeypadButtonResponse response = new KeypadButtonResponse();

        try
        {
          response.KeypadButtonTexts = TimetablesRepository.GetKeypadButtonTexts();
          SaveTraceMessage(ServiceIds.Timetables_GetKeypadButtonTexts, TraceAction.READ, typeof(KeypadButtonText), 0, "Got keypad button texts");
        }
        catch (CodeksACLException)
        {
          response.KeypadButtonTexts = new List<KeypadButtonText>();
        }
        return response;
      }
    }

    /// <summary>
    /// Lists the LCD line content values and interval values, each paired with its declared name as
    /// the key. The licence and admin session check runs first, then the VIEW right check.
    /// </summary>
    public LcdLinesContentResponse GetLcdLineContentOptionsData()
    {
      using (RWLSExtension.UpgradableReadLock(LockManager.Locker))
      {
        LcdLinesContentResponse response = new LcdLinesContentResponse();
        if (!HasLicenseAndSession(response))
          return response;

        List<AdminRight> adminRights = new List<AdminRight>();
        adminRights.Add(new AdminRight(AdminRight.ObjectTypeEnum.System, AdminRight.ActionsEnum.VIEW, AdminRight.MenuActions.Intervals.ToString()));
        if (!checkAdminAnyRights(adminRights))
        {
          InsufficientTimetablesRights(ref response, AdminRight.ObjectTypeEnum.System, AdminRight.ActionsEnum.VIEW, AdminRight.MenuActions.Intervals.ToString());
          return response;
        }

        response.LcdLineContentIntervals = new List<KeyValuePair<string, LcdLineContentInterval>>();
        foreach (LcdLineContentInterval interval in SettingsRepository.GetLcdLineContentIntervalValues())
        {
          KeyValuePair<string, LcdLineContentInterval> item = new KeyValuePair<string, LcdLineContentInterval>(interval.DeclaredName(), interval);
          response.LcdLineContentIntervals.Add(item);
        }

        response.LcdLineContentOptions = new List<KeyValuePair<string, LcdLineContent>>();
        foreach (LcdLineContent option in SettingsRepository.GetLcdLineContentValues())
        {
          KeyValuePair<string, LcdLineContent> item = new KeyValuePair<string, LcdLineContent>(option.DeclaredName(), option);
          response.LcdLineContentOptions.Add(item);
        }

        SaveTraceMessage(ServiceIds.Timetables_GetLcdLineContentOptions, TraceAction.READ, typeof(LcdLineContent), 0);

        return response;
      }
    }

    /// <summary>
    /// Returns the stored LCD line contents, after the same licence, session and VIEW right checks.
    /// </summary>
    public LcdLinesContentResponse GetLcdLinesContents()
    {
      using (RWLSExtension.UpgradableReadLock(LockManager.Locker))
      {
        LcdLinesContentResponse response = new LcdLinesContentResponse();
        if (!HasLicenseAndSession(response))
          return response;

        List<AdminRight> adminRights = new List<AdminRight>();
        adminRights.Add(new AdminRight(AdminRight.ObjectTypeEnum.System, AdminRight.ActionsEnum.VIEW, AdminRight.MenuActions.Intervals.ToString()));
        if (!checkAdminAnyRights(adminRights))
        {
          InsufficientTimetablesRights(ref response, AdminRight.ObjectTypeEnum.System, AdminRight.ActionsEnum.VIEW, AdminRight.MenuActions.Intervals.ToString());
          return response;
        }

        response.LcdLinesContent = TimetablesRepository.GetLcdLinesContents();

        SaveTraceMessage(ServiceIds.Timetables_GetLcdLinesContent, TraceAction.READ, typeof(LcdLinesContent), 0);

        return response;
      }
    }

    /// <summary>
    /// Saves an LCD line content inside a database transaction. Every early return leaves the using
    /// blocks without calling Commit, and only a run that completes commits.
    /// </summary>
    public LcdLinesContentResponse SaveLcdLinesContent(LcdLinesContentRequest request)
    {
      using (RWLSExtension.WriteLock(LockManager.Locker))
      using (DBManager.dbHelper.GetConnection())
      using (FentevoTransaction transaction = DBManager.dbHelper.BeginTransaction())
      {
        LcdLinesContentResponse response = new LcdLinesContentResponse();
        if (!HasLicenseAndSession(response))
          return response;

        TraceAction traceAction;
        Domain.AdminRight.ActionsEnum rightsAction;
        // The right required depends on the id: 0 means creation and needs ADD, and any other id
        // needs EDIT. The trace action follows the same choice.
        if (request.LcdLinesContent.Id == 0)
        {
          traceAction = TraceAction.ADD;
          rightsAction = Domain.AdminRight.ActionsEnum.ADD;
        }
        else
        {
          traceAction = TraceAction.WRITE;
          rightsAction = Domain.AdminRight.ActionsEnum.EDIT;
        }
        List<AdminRight> adminRights = new List<AdminRight>();
        adminRights.Add(new AdminRight(AdminRight.ObjectTypeEnum.System, rightsAction, AdminRight.MenuActions.Intervals.ToString()));
        if (!checkAdminAnyRights(adminRights))
        {
          InsufficientTimetablesRights(ref response, AdminRight.ObjectTypeEnum.System, rightsAction, AdminRight.MenuActions.Intervals.ToString());
          return response;
        }

        int newId = TimetablesRepository.SaveLcdLinesContent(request.LcdLinesContent);

        // The response carries only the id the repository returned, not the saved content.
        response.LcdLinesContent = new List<LcdLinesContent>() { new LcdLinesContent() { Id = newId } };

        SaveTraceMessage(ServiceIds.Timetables_SaveLcdLinesContent, traceAction, typeof(LcdLinesContent), 0);

        transaction.Commit();
        return response;
      }
    }

    /// <summary>
    /// Deletes an LCD line content unless timetables use it. In that case the result is -4, with a
    /// message of translation keys followed by one timetable name per line.
    /// </summary>
    public LcdLinesContentResponse DeleteLcdLinesContent(LcdLinesContentRequest request)
    {
      using (RWLSExtension.WriteLock(LockManager.Locker))
      using (DBManager.dbHelper.GetConnection())
      using (FentevoTransaction transaction = DBManager.dbHelper.BeginTransaction())
      {
        LcdLinesContentResponse response = new LcdLinesContentResponse();
        if (!HasLicenseAndSession(response))
          return response;

        List<AdminRight> adminRights = new List<AdminRight>();
        adminRights.Add(new AdminRight(AdminRight.ObjectTypeEnum.System, AdminRight.ActionsEnum.DELETE, AdminRight.MenuActions.Intervals.ToString()));
        if (!checkAdminAnyRights(adminRights))
        {
          InsufficientTimetablesRights(ref response, AdminRight.ObjectTypeEnum.System, AdminRight.ActionsEnum.DELETE, AdminRight.MenuActions.Intervals.ToString());
          return response;
        }

        List<Timetable> usedOnTimetables = TimetablesRepository.GetTimetablesWithLcdLinesContent(request.LcdLinesContent.Id);
        if (usedOnTimetables.Count > 0)
        {
          response.Status = -4;
          response.ClientMessage = new List<MessageToTranslate>();
          response.AddMessagePart(new MessageToTranslate("ta_display_cannot_be_deleted_used_on", false));
          foreach (Timetable t in usedOnTimetables)
          {
            response.AddMessagePart(new MessageToTranslate(Environment.NewLine, true));
            response.AddMessagePart(new MessageToTranslate(t.Name, true));
          }
          return response;
        }

        TimetablesRepository.DeleteLcdLinesContent(request.LcdLinesContent.Id);

        SaveTraceMessage(ServiceIds.Timetables_DeleteLcdLinesContent, TraceAction.DELETE, typeof(LcdLinesContent), 0);

        transaction.Commit();
        return response;
      }
    }

    /// <summary>
    /// Returns both the daily sum settings and their timetable assignments in one response.
    /// </summary>
    public TADailySumSettingsResponse GetTADailySumSettings()
    {
      using (RWLSExtension.UpgradableReadLock(LockManager.Locker))
      {
        TADailySumSettingsResponse response = new TADailySumSettingsResponse();
        if (!HasLicenseAndSession(response))
          return response;

        List<AdminRight> adminRights = new List<AdminRight>();
        adminRights.Add(new AdminRight(AdminRight.ObjectTypeEnum.System, AdminRight.ActionsEnum.VIEW, AdminRight.MenuActions.Intervals.ToString()));
        if (!checkAdminAnyRights(adminRights))
        {
          InsufficientTimetablesRights(ref response, AdminRight.ObjectTypeEnum.System, AdminRight.ActionsEnum.VIEW, AdminRight.MenuActions.Intervals.ToString());
          return response;
        }

        response.TADailySumSettings = TADailySumRepository.GetSettings();
        response.TimetableTADailySumSettings = TADailySumRepository.GetTimetableSettings();
        SaveTraceMessage(ServiceIds.Timetables_GetTADailySumSettings, TraceAction.READ, typeof(TADailySumSetting), 0);

        return response;
      }
    }

    /// <summary>
    /// Saves a daily sum setting inside a transaction. The null check comes before the rights check
    /// because the required right (ADD for Id 0, EDIT otherwise) is read from the setting. Then
    /// come, in order, existence for a nonzero Id (-7), a defined SumType (-5) and an existing
    /// statistic when StatisticId is not 0 (-10).
    /// </summary>
    public TADailySumSettingsResponse SaveTADailySumSetting(TADailySumSettingsRequest request)
    {
      using (RWLSExtension.WriteLock(LockManager.Locker))
      using (DBManager.dbHelper.GetConnection())
      using (FentevoTransaction transaction = DBManager.dbHelper.BeginTransaction())
      {
        TADailySumSettingsResponse response = new TADailySumSettingsResponse();
        if (!HasLicenseAndSession(response))
          return response;

        if (request.TADailySumSetting == null)
        {
          response.Status = -7;
          response.Message = "Missing TADailySumSetting";
          return response;
        }
        TraceAction traceAction;
        Domain.AdminRight.ActionsEnum rightsAction;
        if (request.TADailySumSetting.Id == 0)
        {
          traceAction = TraceAction.ADD;
          rightsAction = Domain.AdminRight.ActionsEnum.ADD;
        }
        else
        {
          traceAction = TraceAction.WRITE;
          rightsAction = Domain.AdminRight.ActionsEnum.EDIT;
        }
        List<AdminRight> adminRights = new List<AdminRight>();
        adminRights.Add(new AdminRight(AdminRight.ObjectTypeEnum.System, rightsAction, AdminRight.MenuActions.Intervals.ToString()));
        if (!checkAdminAnyRights(adminRights))
        {
          InsufficientTimetablesRights(ref response, AdminRight.ObjectTypeEnum.System, rightsAction, AdminRight.MenuActions.Intervals.ToString());
          return response;
        }
        if (request.TADailySumSetting.Id != 0)
        {
          TADailySumSetting setting = TADailySumRepository.GetSetting(request.TADailySumSetting.Id);
          if (setting == null)
          {
            response.Status = -7;
            response.Message = "Missing Id=" + request.TADailySumSetting.Id.ToString();
            return response;
          }
        }
        if (!Enum.IsDefined(typeof(TADailySumType), request.TADailySumSetting.SumType))
        {
          response.Status = -5;
          response.Message = "Undefined SumType=" + request.TADailySumSetting.SumType.ToString();
          return response;
        }
        if (request.TADailySumSetting.StatisticId != 0)
        {
          Statistic statistic = StatisticsRepository.GetById(request.TADailySumSetting.StatisticId ?? 0);
          if (statistic == null)
          {
            response.Status = -10;
            response.Message = "Missing StatisticId=" + request.TADailySumSetting.StatisticId.ToString();
            return response;
          }
        }

        // The response echoes the request's setting object after the save, not a value reread from
        // the repository.
        TADailySumRepository.SaveSetting(request.TADailySumSetting);
        response.TADailySumSettings = new List<TADailySumSetting>() { request.TADailySumSetting };

        SaveTraceMessage(ServiceIds.Timetables_SaveTADailySumSetting, traceAction, typeof(TADailySumSetting), request.TADailySumSetting.Id);

        transaction.Commit();
        return response;
      }
    }

    /// <summary>
    /// Deletes a daily sum setting unless a timetable has it assigned. In that case the result is
    /// -4, listing the names of the timetables that still exist. After that, the setting itself
    /// must exist (-7).
    /// </summary>
    public TADailySumSettingsResponse DeleteTADailySumSetting(TADailySumSettingsRequest request)
    {
      using (RWLSExtension.WriteLock(LockManager.Locker))
      using (DBManager.dbHelper.GetConnection())
      using (FentevoTransaction transaction = DBManager.dbHelper.BeginTransaction())
      {
        TADailySumSettingsResponse response = new TADailySumSettingsResponse();
        if (!HasLicenseAndSession(response))
          return response;

        List<AdminRight> adminRights = new List<AdminRight>();
        adminRights.Add(new AdminRight(AdminRight.ObjectTypeEnum.System, AdminRight.ActionsEnum.DELETE, AdminRight.MenuActions.Intervals.ToString()));
        if (!checkAdminAnyRights(adminRights))
        {
          InsufficientTimetablesRights(ref response, AdminRight.ObjectTypeEnum.System, AdminRight.ActionsEnum.DELETE, AdminRight.MenuActions.Intervals.ToString());
          return response;
        }
        if (request.TADailySumSetting == null)
        {
          response.Status = -7;
          response.Message = "Missing TADailySumSetting";
          return response;
        }
        List<TimetableTADailySumSetting> timetableSettings = TADailySumRepository.GetTimetableSettingsBySettingId(request.TADailySumSetting.Id);
        if (timetableSettings.Count != 0)
        {
          response.Status = -4;
          response.ClientMessage = new List<MessageToTranslate>();
          response.AddMessagePart(new MessageToTranslate("ta_sum_setting_cannot_be_deleted_used_on", false));
          foreach (TimetableTADailySumSetting assignment in timetableSettings)
          {
            Timetable timetable = TimetablesRepository.Get(assignment.TimetableId);
            if (timetable == null)
              continue;
            response.AddMessagePart(new MessageToTranslate(Environment.NewLine, true));
            response.AddMessagePart(new MessageToTranslate(timetable.Name, true));
          }
          return response;
        }
        TADailySumSetting setting = TADailySumRepository.GetSetting(request.TADailySumSetting.Id);
        if (setting == null)
        {
          response.Status = -7;
          response.Message = "Missing Id=" + request.TADailySumSetting.Id.ToString();
          return response;
        }
        TADailySumRepository.DeleteSetting(request.TADailySumSetting);
        response.TADailySumSettings = new List<TADailySumSetting>() { request.TADailySumSetting };

        SaveTraceMessage(ServiceIds.Timetables_DeleteTADailySumSetting, TraceAction.DELETE, typeof(TADailySumSetting), request.TADailySumSetting.Id);

        transaction.Commit();
        return response;
      }
    }

    /// <summary>
    /// Assigns a daily sum setting to a timetable inside a transaction. The timetable must exist
    /// (-6) and be of type TA (-9), and the setting must exist (-7).
    /// </summary>
    public TADailySumSettingsResponse SaveTimetableTADailySumSetting(TADailySumSettingsRequest request)
    {
      using (RWLSExtension.WriteLock(LockManager.Locker))
      using (DBManager.dbHelper.GetConnection())
      using (FentevoTransaction transaction = DBManager.dbHelper.BeginTransaction())
      {
        TADailySumSettingsResponse response = new TADailySumSettingsResponse();
        if (!HasLicenseAndSession(response))
          return response;

        if (request.TimetableTADailySumSetting == null)
        {
          response.Status = -8;
          response.Message = "Missing TimetableTADailySumSetting";
          return response;
        }
        TraceAction traceAction;
        Domain.AdminRight.ActionsEnum rightsAction;
        if (request.TimetableTADailySumSetting.Id == 0)
        {
          traceAction = TraceAction.ADD;
          rightsAction = Domain.AdminRight.ActionsEnum.ADD;
        }
        else
        {
          traceAction = TraceAction.WRITE;
          rightsAction = Domain.AdminRight.ActionsEnum.EDIT;
        }
        List<AdminRight> adminRights = new List<AdminRight>();
        adminRights.Add(new AdminRight(AdminRight.ObjectTypeEnum.System, rightsAction, AdminRight.MenuActions.Intervals.ToString()));
        if (!checkAdminAnyRights(adminRights))
        {
          InsufficientTimetablesRights(ref response, AdminRight.ObjectTypeEnum.System, rightsAction, AdminRight.MenuActions.Intervals.ToString());
          return response;
        }
        if (request.TimetableTADailySumSetting.Id != 0)
        {
          TimetableTADailySumSetting assignment = TADailySumRepository.GetTimetableSetting(request.TimetableTADailySumSetting.Id);
          if (assignment == null)
          {
            response.Status = -8;
            response.Message = "Missing Id=" + request.TimetableTADailySumSetting.Id.ToString();
            return response;
          }
        }
        else
        {
          // A new assignment for a pair of TimetableId and TADailySumSettingId that already exists
          // is not stored again. The existing assignment is returned with Status 0, and no commit
          // takes place.
          TimetableTADailySumSetting existing = TADailySumRepository.GetTimetableSettingsByTimetableId(request.TimetableTADailySumSetting.TimetableId)
                                                                    .Find(ts => ts.TADailySumSettingId == request.TimetableTADailySumSetting.TADailySumSettingId);
          if (existing != null)  // this combination (TimetableId + TADailySumSettingId) already exist in DB
          {
            response.TimetableTADailySumSettings = new List<TimetableTADailySumSetting>() { existing };
            return response;
          }
        }
        Timetable timetable = TimetablesRepository.Get(request.TimetableTADailySumSetting.TimetableId);
        if (timetable == null)
        {
          response.Status = -6;
          response.Message = "Missing TimetableId=" + request.TimetableTADailySumSetting.TimetableId.ToString();
          return response;
        }
        if (timetable.Type != Timetable.TimetableType.TA)
        {
          response.Status = -9;
          response.Message = "Invalid Timetable.Type=" + timetable.Type.ToString();
          return response;
        }
        TADailySumSetting sumSetting = TADailySumRepository.GetSetting(request.TimetableTADailySumSetting.TADailySumSettingId);
        if (sumSetting == null)
        {
          response.Status = -7;
          response.Message = "Missing TADailySumSettingId=" + request.TimetableTADailySumSetting.TADailySumSettingId.ToString();
          return response;
        }

        // The response holds whatever list the repository returns from the save.
        response.TimetableTADailySumSettings = TADailySumRepository.SaveTimetableSetting(request.TimetableTADailySumSetting);
        SaveTraceMessage(ServiceIds.Timetables_SaveTimetableTADailySumSetting, traceAction, typeof(Timetable), request.TimetableTADailySumSetting.TimetableId);

        transaction.Commit();
        return response;
      }
    }

    /// <summary>
    /// Removes one timetable assignment of a daily sum setting after the DELETE right check. The
    /// assignment must already exist (-8), and the response echoes the request's assignment.
    /// </summary>
    public TADailySumSettingsResponse DeleteTimetableTADailySumSetting(TADailySumSettingsRequest request)
    {
      using (RWLSExtension.WriteLock(LockManager.Locker))
      using (DBManager.dbHelper.GetConnection())
      using (FentevoTransaction transaction = DBManager.dbHelper.BeginTransaction())
      {
        TADailySumSettingsResponse response = new TADailySumSettingsResponse();
        if (!HasLicenseAndSession(response))
          return response;

        List<AdminRight> adminRights = new List<AdminRight>();
        adminRights.Add(new AdminRight(AdminRight.ObjectTypeEnum.System, AdminRight.ActionsEnum.DELETE, AdminRight.MenuActions.Intervals.ToString()));
        if (!checkAdminAnyRights(adminRights))
        {
          InsufficientTimetablesRights(ref response, AdminRight.ObjectTypeEnum.System, AdminRight.ActionsEnum.DELETE, AdminRight.MenuActions.Intervals.ToString());
          return response;
        }
        if (request.TimetableTADailySumSetting == null)
        {
          response.Status = -8;
          response.Message = "Missing TimetableTADailySumSetting";
          return response;
        }
        TimetableTADailySumSetting assignment = TADailySumRepository.GetTimetableSetting(request.TimetableTADailySumSetting.Id);
        if (assignment == null)
        {
          response.Status = -8;
          response.Message = "Missing Id=" + request.TimetableTADailySumSetting.Id.ToString();
          return response;
        }
        TADailySumRepository.DeleteTimetableSetting(request.TimetableTADailySumSetting);
        response.TimetableTADailySumSettings = new List<TimetableTADailySumSetting>() { request.TimetableTADailySumSetting };

        SaveTraceMessage(ServiceIds.Timetables_DeleteTimetableTADailySumSetting, TraceAction.DELETE, typeof(Timetable), request.TimetableTADailySumSetting.TimetableId);

        transaction.Commit();
        return response;
      }
    }
    /// <summary>
    /// Each overload writes the same English text but a status chosen for its response type: -20
    /// here, -6 for keypad responses, and -3 for LCD and daily sum responses. Translated is set to
    /// true, so the text is shown as it stands.
    /// </summary>
    public void InsufficientTimetablesRights(ref TimetablesServiceResponse r, AdminRight.ObjectTypeEnum type, AdminRight.ActionsEnum action, string id)
    {
      r.Status = -20;
      String message = "User does not have required right " + action.ToString() +
              " on object " + type.ToString() + " [" + id + "]";

      r.Message = message;
      r.Translated = true;
    }

    public void InsufficientTimetablesRights(ref KeypadButtonResponse r, AdminRight.ObjectTypeEnum type, AdminRight.ActionsEnum action, string id)
    {
      r.Status = -6;
      String message = "User does not have required right " + action.ToString() +
              " on object " + type.ToString() + " [" + id + "]";

      r.Message = message;
      r.Translated = true;
    }

    public void InsufficientTimetablesRights(ref LcdLinesContentResponse r, AdminRight.ObjectTypeEnum type, AdminRight.ActionsEnum action, string id)
    {
      r.Status = -3;
      String message = "User does not have required right " + action.ToString() +
              " on object " + type.ToString() + " [" + id + "]";

      r.Message = message;
      r.Translated = true;
    }

    public void InsufficientTimetablesRights(ref TADailySumSettingsResponse r, AdminRight.ObjectTypeEnum type, AdminRight.ActionsEnum action, string id)
    {
      r.Status = -3;
      String message = "User does not have required right " + action.ToString() +
              " on object " + type.ToString() + " [" + id + "]";

      r.Message = message;
      r.Translated = true;
    }

    /// <summary>
    /// Checks the licence (5, 0) first (-1, with a translation key as the message) and then
    /// requires an admin session (-2). Both overloads apply the same two checks to their own
    /// response type.
    /// </summary>
    public bool HasLicenseAndSession(LcdLinesContentResponse response)
    {
      if (!CodeksConfigManager.haveLicense(5, 0))
      {
        response.Status = -1;
        response.Message = "csm_you_do_not_have_license_for_this_product";
        response.Translated = false;
        return false;
      }

      if (sessionData == null || sessionData.SessionType != SessionTypes.ADMIN)
      {
        response.Status = -2;
        response.Message = "Invalid session";
        return false;
      }

      return true;
    }

    public bool HasLicenseAndSession(TADailySumSettingsResponse response)
    {
      if (!CodeksConfigManager.haveLicense(5, 0))
      {
        response.Status = -1;
        response.Message = "csm_you_do_not_have_license_for_this_product";
        response.Translated = false;
        return false;
      }

      if (sessionData == null || sessionData.SessionType != SessionTypes.ADMIN)
      {
        response.Status = -2;
        response.Message = "Invalid session";
        return false;
      }

      return true;
    }
  }
}
