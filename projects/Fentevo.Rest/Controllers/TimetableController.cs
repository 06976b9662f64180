/*
 * Serves timetable, interval, keypad button and LCD display-content administration as POST
 * endpoints. Each endpoint returns a response object whose Status callers treat as failure when it
 * is non-zero. Most write endpoints follow the same order: take the LockManager write lock, check
 * one Timetables admin right, run a validation helper (checkCreateTimetableRequest,
 * checkDeleteTimetableRequest or CheckIntervalRequest), then call the repositories and write a
 * trace message. Most reads take an upgradable read lock and turn a CodeksACLException into an
 * empty list. Interval changes that affect timetables build a TimetablesControllerMarker before
 * the repository call and run MarkAffectedControllers after it. CreateTimetable reuses
 * CreateInterval for each nested interval.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Mvc;
using Fentevo.Rest.Shared.Responses;
using Fentevo.Rest.Services.Timetables;
using Fentevo.FentevoLib.Definitions;
using Fentevo.Domain;
using Fentevo.DomainMapper;
using Fentevo.Domain.TA;
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.Application.Repositories.TA;
using Fentevo.Application.Services.ChangedControllerMarkers;
using Fentevo.FentevoLib.Translations;
using Fentevo.FentevoLib.Utils;
using Microsoft.AspNetCore.Http;
using Fentevo.DAL;
using System.Runtime.Serialization.Json;

namespace Fentevo.Rest.Controllers
{
    /// <summary>
    /// sessionData, checkAdminAnyRights and SaveTraceMessage are used unqualified and are not
    /// declared in this non-partial class, so they come from FentevoWebApiControllerBase. The base
    /// constructor receives this controller's type together with the HTTP context accessor.
    /// </summary>
    [ApiController]
    [Produces("application/xml", "application/json")]
    public class TimetableController : FentevoWebApiControllerBase
    {
        public TimetableController(IHttpContextAccessor httpContextAccessor) : base(typeof(TimetableController), httpContextAccessor) { }

        #region Timetables
        /// <summary>
        /// Returns every timetable and performs no admin-rights check of its own, unlike
        /// GetTimetable. If the repository throws CodeksACLException, the caller gets an empty list
        /// with Status left unchanged. The trace is written only when the read succeeds, because
        /// the exception skips the SaveTraceMessage call.
        /// </summary>
        [HttpPost, Route("/access/timetables/timetables")]
        public TimetablesServiceResponse Timetables()
        {
            using (LockManager.Locker.UpgradableReadLock())
            {
                TimetablesServiceResponse response = new TimetablesServiceResponse();

                try
                {
                    response.Timetables = TimetablesRepository.All();
                    SaveTraceMessage(ServiceIds.Timetables, TraceAction.Read, typeof(Timetable));
                }
                catch (CodeksACLException)
                {
                    // An ACL failure is not reported as an error status. The response carries a
                    // non-null empty list, so clients iterating Timetables need no null check.
                    response.Timetables = new List<Timetable>();
                }

                return response;
            }
        }

        /// <summary>
        /// Requires the Timetables Read right. A caller without it gets Status -20 from
        /// InsufficientTimetablesRights and no list. A known Id yields a one-element list, and an
        /// unknown Id yields Status -3 with an empty list.
        /// </summary>
        [HttpPost, Route("/access/timetables/gettimetable")]
        public TimetablesServiceResponse GetTimetable(TimetablesServiceRequest request)
        {
            using (LockManager.Locker.UpgradableReadLock())
            {
                TimetablesServiceResponse response = new TimetablesServiceResponse();

                try
                {
                    // The rights list has a single entry, so the check comes down to that one
                    // right. The same pattern, with a different action, guards every endpoint
                    // below that checks rights.
                    List<AdminRight> rights = new List<AdminRight>
                    {
                        new AdminRight(AdminRight.ObjectTypeEnum.Timetables, AdminRight.ActionsEnum.Read, AdminRight.MenuActions.Timetables.ToString())
                    };

                    if (!checkAdminAnyRights(rights))
                    {
                        InsufficientTimetablesRights(ref response, AdminRight.ObjectTypeEnum.Timetables, AdminRight.ActionsEnum.Read, AdminRight.MenuActions.Timetables.ToString());
                        return response;
                    }

                    // The list is created before the lookup, so the not-found response at -3 still
                    // carries an empty, non-null Timetables list.
                    response.Timetables = new List<Timetable>();
                    Timetable timetable = TimetablesRepository.Get(request.Id);
                    if (timetable == null)
                    {
                        response.Status = -3;
                        response.Message = "Timetable with Id =" + request.Id + " doesn't exist.";
                        return response;
                    }
                    response.Timetables.Add(timetable);
                    SaveTraceMessage(ServiceIds.GetTimetable, TraceAction.Read, typeof(Timetable), request.Id, "Got timetable with id: " + request.Id);
                }
                catch (CodeksACLException)
                {
                    response.Timetables = new List<Timetable>();
                }

                return response;
            }
        }

        /// <summary>
        /// Creates a timetable and then its nested intervals. The caller needs the Create right,
        /// the request must pass checkCreateTimetableRequest, and the new timetable's Id is
        /// returned in response.Id. When validation fails, the response already holds the failing
        /// Status and Message and nothing is stored.
        /// </summary>
        [HttpPost, Route("/access/timetables/createtimetable")]
        public TimetablesServiceResponse CreateTimetable(TimetablesServiceRequest request)
        {
            using (LockManager.Locker.WriteLock())
            {
                TimetablesServiceResponse response = new TimetablesServiceResponse();

                List<AdminRight> rights = new List<AdminRight>
                {
                    new AdminRight(AdminRight.ObjectTypeEnum.Timetables, AdminRight.ActionsEnum.Create, AdminRight.MenuActions.Timetables.ToString())
                };

                if (!checkAdminAnyRights(rights))
                {
                    InsufficientTimetablesRights(ref response, AdminRight.ObjectTypeEnum.Timetables, AdminRight.ActionsEnum.Create, AdminRight.MenuActions.Timetables.ToString());
                    return response;
                }

                // Validation also rejects a name used by another timetable and an unlicensed type.
                // For a positive request.Id it copies that Id into response.Id, so a create
                // request carries Id 0 to avoid being treated as an update.
                if (checkCreateTimetableRequest(request, ref response))
                {
                    // The day-work flags, average obligation, leave counting and access flag are
                    // copied under every license. The license branch below decides only the
                    // display flags and the extra time-attendance fields.
                    Timetable t = new Timetable(request.Type);
                    t.WorkMonday = request.WoMo;
                    t.WorkTuesday = request.WoTu;
                    t.WorkWensday = request.WoWe;
                    t.WorkThursday = request.WoTh;
                    t.WorkFriday = request.WoFr;
                    t.WorkSaturday = request.WoSa;
                    t.WorkSunday = request.WoSu;
                    t.WorkHoliday = request.WoHo;
                    t.AverageWorkObligation = request.AverageWorkObligation;
                    t.CoutLeaveByHours = request.CoutLeaveByHours;
                    t.AccessWhenNotReserved = request.AccessWhenNotReserved;
                    // License 6 or 4 forces the four display flags to fixed values and ignores the
                    // request. License 5 is consulted only when neither of those is held. A setup
                    // holding license 5 together with 4 or 6 therefore gets the fixed flags and
                    // none of the license-5 fields such as CalendarId, Code or
                    // RestBetweenConsecutiveWorkDays.
                    if (CodeksConfigManager.haveLicense(6) || CodeksConfigManager.haveLicense(4))
                    {
                        t.ShowSaldoText = true;
                        t.ShowSumText = true;
                        t.ShowEventText = true;
                        t.ShowHourFundText = false;

                    }
                    else if (CodeksConfigManager.haveLicense(5))
                    {
                        t.CalendarId = request.CalendarId;
                        t.ShowSaldoText = request.ShowSaldoText;
                        t.ShowSumText = request.ShowSumText;
                        t.ShowEventText = request.ShowEventText;
                        t.ShowHourFundText = request.ShowHourFundText;
                        t.isMultiDay = request.isMultiDay;
                        t.NoWOStatId = request.NoWOStatId;
                        t.Wo0IgnoreHd = request.Wo0IgnoreHd;
                        t.IgnoreWeekends = request.IgnoreWeekends;
                        t.LunchCountMode = request.LunchCountMode;
                        t.DriveCountMode = request.DriveCountMode;
                        t.LcdLinesContentId = request.LcdLinesContentId;
                        t.Code = request.Code;
                        // A null colour leaves whatever value the Timetable constructor set,
                        // instead of writing null over it.
                        if (request.RgbColor != null) t.RgbColor = request.RgbColor;
                        // The request's TimetableId is the comparative timetable reference.
                        // checkCreateTimetableRequest has already confirmed that any non-zero
                        // value names an existing timetable of a type other than ComparativeTable.
                        t.ComparativeTimetableId = request.TimetableId;
                        t.RestBetweenConsecutiveWorkDays = request.RestBetweenConsecutiveWorkDays;
                    }

                    // The timetable is persisted first because its generated Id is needed as
                    // ParentId for every nested interval.
                    Timetable tcr = TimetablesRepository.Create(request.Name, request.Memo, t);

                    // Each nested interval goes through the full CreateInterval endpoint,
                    // including its own rights check and CheckIntervalRequest. A failing interval
                    // neither stops the loop nor removes the timetable. The response keeps the
                    // Status and messages of the last interval that failed, while response.Id
                    // still names the new timetable. For example, if the second of three intervals
                    // fails, the first and third are still created.
                    foreach (var intReq in request.Intervals)
                    {
                        intReq.ParentId = tcr.Id;
                        TimetablesServiceResponse intervalResponse = CreateInterval(intReq);
                        if (intervalResponse.Status != 0)
                        {
                            response.Status = intervalResponse.Status;
                            response.Message = intervalResponse.Message;
                            response.Translated = intervalResponse.Translated;
                            response.ClientMessage = intervalResponse.ClientMessage;
                        }
                    }

                    response.Id = tcr.Id;

                    SaveTraceMessage(ServiceIds.CreateTimetable, TraceAction.Create, typeof(Timetable), response.Id, "Created Timetable with id: " + response.Id);
                }

                return response;
            }
        }

        /// <summary>
        /// Creates a new timetable from the one named by request.Id, using the name and memo from
        /// the request. The caller needs the Create right, and the copy goes through
        /// checkCreateTimetableRequest before anything is stored. With license 5 the source's TA
        /// daily-sum settings are duplicated as well.
        /// </summary>
        [HttpPost, Route("/access/timetables/copytimetable")]
        public TimetablesServiceResponse CopyTimetable(TimetablesServiceRequest request)
        {
            using (LockManager.Locker.WriteLock())
            {
                TimetablesServiceResponse response = new TimetablesServiceResponse();

                List<AdminRight> rights = new List<AdminRight>
                {
                    new AdminRight(AdminRight.ObjectTypeEnum.Timetables, AdminRight.ActionsEnum.Create, AdminRight.MenuActions.Timetables.ToString())
                };

                if (!checkAdminAnyRights(rights))
                {
                    InsufficientTimetablesRights(ref response, AdminRight.ObjectTypeEnum.Timetables, AdminRight.ActionsEnum.Create, AdminRight.MenuActions.Timetables.ToString());
                    return response;
                }

                // The source is loaded first, because its type and fields drive everything after.
                // A missing source ends the call with -3 before validation runs.
                Timetable currentTimetable = TimetablesRepository.Get(request.Id);
                if (currentTimetable == null)
                {
                    response.Status = -3;
                    response.Message = "Timetable with Id =" + request.ParentId + " doesn't exist.";
                    return response;
                }

                // request.Type is overwritten with the source's type, so the type-change branch in
                // checkCreateTimetableRequest sees equal types and is skipped. request.Id is still
                // the source Id, so the name comparison there skips the source timetable itself.
                request.Type = currentTimetable.Type;

                if (checkCreateTimetableRequest(request, ref response))
                {
                    // Fields come from the source timetable rather than the request. The same
                    // license branching as CreateTimetable applies: licenses 6 or 4 still force
                    // fixed display flags, even when the source had other values.
                    Timetable t = new Timetable(currentTimetable.Type);
                    t.WorkMonday = currentTimetable.WorkMonday;
                    t.WorkTuesday = currentTimetable.WorkTuesday;
                    t.WorkWensday = currentTimetable.WorkWensday;
                    t.WorkThursday = currentTimetable.WorkThursday;
                    t.WorkFriday = currentTimetable.WorkFriday;
                    t.WorkSaturday = currentTimetable.WorkSaturday;
                    t.WorkSunday = currentTimetable.WorkSunday;
                    t.WorkHoliday = currentTimetable.WorkHoliday;
                    t.AverageWorkObligation = currentTimetable.AverageWorkObligation;
                    t.CoutLeaveByHours = currentTimetable.CoutLeaveByHours;
                    t.AccessWhenNotReserved = currentTimetable.AccessWhenNotReserved;
                    if (CodeksConfigManager.haveLicense(6) || CodeksConfigManager.haveLicense(4))
                    {
                        t.ShowSaldoText = true;
                        t.ShowSumText = true;
                        t.ShowEventText = true;
                        t.ShowHourFundText = false;
                    }
                    else if (CodeksConfigManager.haveLicense(5))
                    {
                        t.CalendarId = currentTimetable.CalendarId;
                        t.ShowSaldoText = currentTimetable.ShowSaldoText;
                        t.ShowSumText = currentTimetable.ShowSumText;
                        t.ShowEventText = currentTimetable.ShowEventText;
                        t.isMultiDay = currentTimetable.isMultiDay;
                        t.NoWOStatId = currentTimetable.NoWOStatId;
                        t.Wo0IgnoreHd = currentTimetable.Wo0IgnoreHd;
                        t.IgnoreWeekends = currentTimetable.IgnoreWeekends;
                        t.LunchCountMode = currentTimetable.LunchCountMode;
                        t.DriveCountMode = currentTimetable.DriveCountMode;
                        t.ShowHourFundText = currentTimetable.ShowHourFundText;
                        t.LcdLinesContentId = currentTimetable.LcdLinesContentId;
                        t.Code = currentTimetable.Code;
                        if (currentTimetable.RgbColor != null) t.RgbColor = currentTimetable.RgbColor;
                        t.ComparativeTimetableId = currentTimetable.ComparativeTimetableId;
                        t.RestBetweenConsecutiveWorkDays = currentTimetable.RestBetweenConsecutiveWorkDays;
                    }

                    // Only Name and Memo come from the request. Everything else was taken from the
                    // source above.
                    Timetable tcr = TimetablesRepository.Create(request.Name, request.Memo, t);

                    // Intervals are linked, not duplicated. The copy points at the same Interval
                    // records through AddIntervalToTimetable, so editing one of those intervals
                    // later affects both timetables.
                    foreach (var interv in currentTimetable.Intervals)
                    {
                        TimetablesRepository.AddIntervalToTimetable(tcr.Id, interv.Id);
                    }

                    // This overwrites the source Id that checkCreateTimetableRequest put into
                    // response.Id, so the caller receives the new timetable's Id.
                    response.Id = tcr.Id;
                    // With license 5, each daily-sum setting of the source is cloned, given the
                    // new timetable's Id and saved. The new timetable therefore starts with the
                    // same report settings as the source.
                    if (CodeksConfigManager.haveLicense(5))
                    {
                        var cTAtimetable = TADailySumRepository.GetTimetableSettingsByTimetableId(currentTimetable.Id);
                        foreach (var setting in cTAtimetable)
                        {
                            TimetableTADailySumSetting newSetting = setting.Clone();
                            newSetting.TimetableId = tcr.Id;
                            TADailySumRepository.SaveTimetableSetting(newSetting);
                        }
                    }

                    SaveTraceMessage(ServiceIds.CreateTimetable, TraceAction.Create, typeof(Timetable), response.Id, "Created Timetable with id: " + response.Id + " by copying timetable with id: " + request.Id);
                }

                return response;
            }
        }

        /// <summary>
        /// Requires the Delete right. checkDeleteTimetableRequest blocks the deletion while a live
        /// group, user, place or shift still refers to the timetable, and only then is the
        /// repository delete and trace performed.
        /// </summary>
        [HttpPost, Route("/access/timetables/deletetimetable")]
        public TimetablesServiceResponse DeleteTimetable(TimetablesServiceRequest request)
        {
            using (LockManager.Locker.WriteLock())
            {
                TimetablesServiceResponse response = new TimetablesServiceResponse();

                List<AdminRight> rights = new List<AdminRight>
                {
                    new AdminRight(AdminRight.ObjectTypeEnum.Timetables, AdminRight.ActionsEnum.Delete, AdminRight.MenuActions.Timetables.ToString())
                };

                if (!checkAdminAnyRights(rights))
                {
                    InsufficientTimetablesRights(ref response, AdminRight.ObjectTypeEnum.Timetables, AdminRight.ActionsEnum.Delete, AdminRight.MenuActions.Timetables.ToString());
                    return response;
                }

                // The usage check fills Status and Message with the first kind of blocking
                // reference it finds: -12 for groups or users, -13 for places, -14 for shifts.
                if (!checkDeleteTimetableRequest(request, ref response))
                {
                    return response;
                }

                TimetablesRepository.Delete(request.Id);
                SaveTraceMessage(ServiceIds.DeleteTimetable, TraceAction.Delete, typeof(Timetable), request.Id, "Deleted timetable with id: " + request.Id);

                return response;
            }
        }

        /// <summary>
        /// Requires the Update right. The method rebuilds a Timetable object from the request and
        /// passes it to Update along with the request's Id, name and memo. Fields not assigned here
        /// keep the values from the Timetable constructor. When request.Id is non-zero, validation
        /// confirms the timetable exists and that any type change is allowed.
        /// </summary>
        [HttpPost, Route("/access/timetables/updatetimetable")]
        public TimetablesServiceResponse UpdateTimetable(TimetablesServiceRequest request)
        {
            using (LockManager.Locker.WriteLock())
            {
                TimetablesServiceResponse response = new TimetablesServiceResponse();

                List<AdminRight> rights = new List<AdminRight>
                {
                    new AdminRight(AdminRight.ObjectTypeEnum.Timetables, AdminRight.ActionsEnum.Update, AdminRight.MenuActions.Timetables.ToString())
                };

                if (!checkAdminAnyRights(rights))
                {
                    InsufficientTimetablesRights(ref response, AdminRight.ObjectTypeEnum.Timetables, AdminRight.ActionsEnum.Update, AdminRight.MenuActions.Timetables.ToString());
                    return response;
                }

                // The same validator as create is used. Because request.Id is non-zero for an
                // update, the type-change rules and the name check skip this timetable's own
                // record.
                if (checkCreateTimetableRequest(request, ref response))
                {
                    Timetable t = new Timetable(request.Type);
                    t.WorkMonday = request.WoMo;
                    t.WorkTuesday = request.WoTu;
                    t.WorkWensday = request.WoWe;
                    t.WorkThursday = request.WoTh;
                    t.WorkFriday = request.WoFr;
                    t.WorkSaturday = request.WoSa;
                    t.WorkSunday = request.WoSu;
                    t.WorkHoliday = request.WoHo;
                    t.AverageWorkObligation = request.AverageWorkObligation;
                    t.CoutLeaveByHours = request.CoutLeaveByHours;
                    t.AccessWhenNotReserved = request.AccessWhenNotReserved;
                    if (CodeksConfigManager.haveLicense(6) || CodeksConfigManager.haveLicense(4)) //when updating timetable set these properties always to default value
                    {
                        t.ShowSaldoText = true;
                        t.ShowSumText = true;
                        t.ShowEventText = true;
                        t.ShowHourFundText = false;
                    }
                    else if (CodeksConfigManager.haveLicense(5))
                    {
                        t.CalendarId = request.CalendarId;
                        t.ShowSaldoText = request.ShowSaldoText;
                        t.ShowSumText = request.ShowSumText;
                        t.ShowEventText = request.ShowEventText;
                        t.ShowHourFundText = request.ShowHourFundText;
                        t.isMultiDay = request.isMultiDay;
                        t.NoWOStatId = request.NoWOStatId;
                        t.Wo0IgnoreHd = request.Wo0IgnoreHd;
                        t.IgnoreWeekends = request.IgnoreWeekends;
                        t.LunchCountMode = request.LunchCountMode;
                        t.DriveCountMode = request.DriveCountMode;
                        t.LcdLinesContentId = request.LcdLinesContentId;
                        t.Code = request.Code;
                        if (request.RgbColor != null) t.RgbColor = request.RgbColor;
                        t.ComparativeTimetableId = request.TimetableId;
                        t.RestBetweenConsecutiveWorkDays = request.RestBetweenConsecutiveWorkDays;
                    }
                    // The whole rebuilt object is passed with the Id. Values the client did not
                    // send are written as the request's default values, not as the stored ones.
                    TimetablesRepository.Update(request.Id, request.Name, request.Memo, t);
                    SaveTraceMessage(ServiceIds.UpdateTimetable, TraceAction.Update, typeof(Timetable), request.Id, "Updated timetable with id: " + request.Id);
                }

                return response;
            }
        }

        /// <summary>
        /// Shared validation for create, copy and update. Checks run in a fixed order, and the
        /// first failure writes Status and Message into the response and returns false. The order
        /// is: type licensed (-19); comparative reference exists (-3) and is not a ComparativeTable
        /// (-18); existing timetable found (-3); type-change constraints (-24, -23, -18); unique
        /// name (-5). True means the caller may persist.
        /// </summary>
        private bool checkCreateTimetableRequest(TimetablesServiceRequest request, ref TimetablesServiceResponse response)
        {
            // An unlicensed or unset type fails here, before any lookup, so later checks can rely
            // on request.Type being usable.
            if (!TimetablesRepository.CheckTimetableTypeLicense(request.Type))
            {
                response.Status = -19;
                response.Message = "Timetable must have selected type";
                return false;
            }

            // A TimetableId of 0 means no comparative timetable is referenced, so the lookup and
            // type test are skipped.
            if (request.TimetableId != 0)
            {
                Timetable comparativeTimetable = TimetablesRepository.Get(request.TimetableId);
                if (comparativeTimetable == null)
                {
                    response.Status = -3;
                    response.Message = "Timetable with Id = " + request.TimetableId + " doesn't exist.";
                    return false;
                }

                // A reference whose target has type ComparativeTable is rejected with -18. The
                // message embeds the target's string form and its type.
                if (comparativeTimetable.Type == Timetable.TimetableType.ComparativeTable)
                {
                    response.Status = -18;
                    response.Message = "Timetable " + comparativeTimetable + " is of invalid type " + comparativeTimetable.Type + ".";
                    return false;
                }
            }

            // The existence and type-change rules apply only when request.Id is non-zero. A create
            // with Id 0 goes straight to the name check.
            if (request.Id != 0)
            {
                Timetable requestTimetable = TimetablesRepository.Get(request.Id);
                if (requestTimetable == null)
                {
                    response.Status = -3;
                    response.Message = "Timetable with Id = " + request.Id + " doesn't exist.";
                    return false;
                }

                // A type change is blocked when dependents would no longer fit. Four cases are
                // checked: intervals that point at this timetable while it leaves
                // ComparativeTable; timetables that reference it while it becomes
                // ComparativeTable; daily-sum settings when the new type is not time-attendance;
                // and member intervals the new type does not allow. Keeping the same type skips
                // all four.
                if (requestTimetable.Type != request.Type)
                {
                    if (requestTimetable.Type == Timetable.TimetableType.ComparativeTable)
                    {
                        // Intervals refer to a timetable through their TimetableId. Any such
                        // interval blocks changing this timetable away from ComparativeTable, and
                        // the message lists every referring interval on its own line.
                        List<Interval> intervals = TimetablesRepository.GetAllIntervals().FindAll(i => i.TimetableId == request.Id);
                        if (intervals.Count > 0)
                        {
                            response.Status = -24;
                            response.Message = "Timetable " + requestTimetable + " is being used by one or more intervals:\n- " + string.Join("\n- ", intervals);
                            return false;
                        }
                    }

                    if (request.Type == Timetable.TimetableType.ComparativeTable)
                    {
                        // This is the reverse case. Timetables whose ComparativeTimetableId is
                        // this one block turning it into a ComparativeTable, and all of them are
                        // listed in the -23 message.
                        List<Timetable> todaysComparativeTimetables = TimetablesRepository.All().FindAll(t => t.ComparativeTimetableId == request.Id);
                        if (todaysComparativeTimetables.Count > 0)
                        {
                            response.Status = -23;
                            response.Message = "Timetable " + requestTimetable + " is being used by one or more timetables:\n- " + string.Join("\n- ", todaysComparativeTimetables);
                            return false;
                        }
                    }

                    // A type that is not time-attendance cannot keep daily-sum report settings. A
                    // setting row blocks only if its TADailySumSetting still resolves, so rows
                    // whose setting is gone are ignored.
                    if (!Timetable.IsTimeAttendanceType(request.Type))
                    {
                        List<TimetableTADailySumSetting> reportSettings = TADailySumRepository.GetTimetableSettingsByTimetableId(request.Id);
                        foreach (var settings in reportSettings)
                        {
                            TADailySumSetting s = TADailySumRepository.GetSetting(settings.TADailySumSettingId);
                            if (s != null)
                            {
                                response.Status = -18;
                                // The translated template has placeholders %s1 to %s4, filled by
                                // plain string Replace calls: setting name, sum type, old
                                // timetable type and new timetable type. Translated is set to
                                // true, unlike the key-only messages elsewhere that leave it
                                // false.
                                string message = TranslationManager.Translate("takit_timetable_contains_interval_cannot_change", "This timetable contains interval %s1 of type %s2, so its type cannot be changed from %s3 to %s4", sessionData.Language);
                                message = message.Replace("%s1", TADailySumRepository.GetSettingName(s, sessionData.Language));
                                message = message.Replace("%s2", TADailySumRepository.GetSettingSumTypeName(s.SumType, sessionData.Language));
                                message = message.Replace("%s3", TranslationManager.Translate(Timetable.TimetableTypeKeyword(requestTimetable.Type), requestTimetable.Type.ToString(), sessionData.Language));
                                message = message.Replace("%s4", TranslationManager.Translate(Timetable.TimetableTypeKeyword(request.Type), request.Type.ToString(), sessionData.Language));
                                response.Message = message;
                                response.Translated = true;
                                return false;
                            }
                        }
                    }

                    // Each interval linked to the timetable must be allowed under the new type, as
                    // Timetable.CheckIntervalType decides. The first one that is not allowed ends
                    // validation with -18 and a message naming the interval and both timetable
                    // types.
                    var intervalsForTimetable = TimetablesRepository.GetIntervalsForTimetable(request.Id);
                    foreach (var i in intervalsForTimetable)
                    {
                        var interval = TimetablesRepository.GetInterval(i.IntervalId);
                        if (!Timetable.CheckIntervalType(request.Type, interval.Type))
                        {
                            response.Status = -18;
                            string message = TranslationManager.Translate("takit_timetable_contains_interval_cannot_change", "This timetable contains interval %s1 of type %s2, so its type cannot be changed from %s3 to %s4", sessionData.Language);
                            message = message.Replace("%s1", interval.Name);
                            message = message.Replace("%s2", TranslationManager.Translate(IntervalTypesCollection.Instance.GetType(interval.Type).translateKeyword, interval.Type.ToString(), sessionData.Language));
                            message = message.Replace("%s3", TranslationManager.Translate(Timetable.TimetableTypeKeyword(requestTimetable.Type), requestTimetable.Type.ToString(), sessionData.Language));
                            message = message.Replace("%s4", TranslationManager.Translate(Timetable.TimetableTypeKeyword(request.Type), request.Type.ToString(), sessionData.Language));
                            response.Message = message;
                            response.Translated = true;
                            return false;
                        }
                    }
                }
            }

            // The Id is set before the name check, so even a -5 failure for an existing timetable
            // carries its Id back to the caller.
            if (request.Id > 0)
            {
                response.Id = request.Id;
            }

            // The name must be unique among all other timetables. The string == comparison is
            // ordinal and case-sensitive, so "Day" and "day" count as different names. The Id test
            // lets an update keep its own current name.
            List<Timetable> tc = TimetablesRepository.All();
            foreach (var timetable in tc)
            {
                if (timetable.Name == request.Name && request.Id != timetable.Id)
                {
                    response.Status = -5;
                    response.Message = "Timetable " + timetable.Name + " already exist!";

                    // ClientMessage is built from parts: a translation key, the raw name flagged
                    // as already translated, then a second key. The client assembles these into a
                    // localized sentence, alongside the plain English Message.
                    response.ClientMessage = new List<MessageToTranslate>();
                    response.AddMessagePart(new MessageToTranslate("takit_timetable"));
                    response.AddMessagePart(new MessageToTranslate(timetable.Name, isTranslated: true));
                    response.AddMessagePart(new MessageToTranslate("csm_already_exist"));
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Decides whether a timetable may be deleted or hidden. It gathers group and user ids from
        /// both access revisions and current accesses naming the timetable, then looks for places
        /// and shift schedules. The first kind with live references sets Status and a Message
        /// listing the names and returns false. Missing or deleted groups, users and shifts do not
        /// block.
        /// </summary>
        private bool checkDeleteTimetableRequest(TimetablesServiceRequest request, ref TimetablesServiceResponse response)
        {
            // HashSets merge ids from the two sources, so a group named by three rows is looked up
            // and listed once.
            HashSet<int> accessGroups = new HashSet<int>();
            HashSet<int> users = new HashSet<int>();

            List<AccessRevision> accessRevisions = AccessRevisionsRepository.GetByTimetableId(request.Id);
            foreach (AccessRevision accessRevision in accessRevisions)
            {
                accessGroups.Add(accessRevision.GroupId);
                users.Add(accessRevision.UserId);
            }

            List<Access> accesses = AccessGroupsRepository.GetAccessesByTimetableId(request.Id);
            foreach (Access access in accesses)
            {
                accessGroups.Add(access.AccessGroup);
                users.Add(access.UserId);
            }

            // Zero ids are dropped so that rows without a group or without a user cause no lookup.
            // For example, an access with group 5 and user 0 adds only group 5.
            accessGroups.Remove(0);
            users.Remove(0);

            // This outer test only avoids lookups when no ids remain. The inner test below decides
            // whether anything actually blocks.
            if (accessGroups.Count > 0 || users.Count > 0)
            {
                var groups = new List<AccessesCollection>();
                foreach (int groupId in accessGroups)
                {
                    AccessesCollection currentGroup = AccessGroupsRepository.GetAccessCollection(groupId);
                    if (currentGroup != null && !currentGroup.Deleted)
                    {
                        groups.Add(currentGroup);
                    }
                }

                var usersList = new List<User>();
                foreach (int userId in users)
                {
                    User currentUser = UsersRepository.GetUser(userId);
                    if (currentUser != null && !currentUser.Deleted)
                    {
                        usersList.Add(currentUser);
                    }
                }

                // Only groups and users that still exist and are not flagged Deleted block the
                // deletion. If every referenced id resolves to a deleted record, the check
                // continues to places.
                if (groups.Count > 0 || usersList.Count > 0)
                {
                    response.Status = -12;
                    response.Message = "This timetable is being used by a group or user:";
                    foreach (var group in groups)
                    {
                        response.Message += Environment.NewLine + "- " + group.Name;
                    }
                    foreach (var user in usersList)
                    {
                        response.Message += Environment.NewLine + "- " + user.LastAndFirstName;
                    }
                    return false;
                }
            }
            // Any place returned for this timetable blocks removal with -13. No deleted-flag
            // filtering is applied to places, unlike groups and users.
            List<Place> places = PlacesRepository.GetPlaceByTimeTableId(request.Id);
            if (places.Count > 0)
            {
                response.Status = -13;
                response.Message = "This timetable is being used as AutoOpen:";
                foreach (var place in places)
                {
                    response.Message += Environment.NewLine + "- " + place.Name;
                }

                return false;
            }

            List<ShiftSchedule> days = ShiftsRepository.GetShiftScheduleByTimetableId(request.Id);
            if (days.Count > 0)
            {
                List<Shift> shifts = new List<Shift>();
                // Schedule rows are reduced to distinct shift ids, so each shift is fetched and
                // listed once. Rows whose shift no longer exists are not counted. For example, ten
                // rows for two shifts, one of them missing, list one shift.
                foreach (int shiftId in days.Select(s => s.ShiftId).Distinct())
                {
                    Shift currentShift = ShiftsRepository.GetShift(shiftId);
                    if (currentShift != null)
                    {
                        shifts.Add(currentShift);
                    }
                }

                if (shifts.Count > 0)
                {
                    response.Status = -14;
                    response.Message = "This timetable is being used by one or more shifts:";
                    foreach (var shift in shifts)
                    {
                        response.Message += Environment.NewLine + "- " + shift.Name;
                    }
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Requires the Create right, then asks the repository to rearrange the interval order of
        /// timetable request.Id.
        /// </summary>
        [HttpPost, Route("/access/timetables/sortintervals")]
        public TimetablesServiceResponse SortTimetableIntervals(TimetablesServiceRequest request)
        {
            using (LockManager.Locker.WriteLock())
            {
                TimetablesServiceResponse response = new TimetablesServiceResponse();

                List<AdminRight> rights = new List<AdminRight>
                {
                    new AdminRight(AdminRight.ObjectTypeEnum.Timetables, AdminRight.ActionsEnum.Create, AdminRight.MenuActions.Timetables.ToString())
                };

                if (!checkAdminAnyRights(rights))
                {
                    InsufficientTimetablesRights(ref response, AdminRight.ObjectTypeEnum.Timetables, AdminRight.ActionsEnum.Create, AdminRight.MenuActions.Timetables.ToString());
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
        /// Requires the Delete right and applies the same usage rules as DeleteTimetable, so a
        /// timetable in use is refused with the same codes. It then calls Update with the
        /// timetable's stored name, memo and object, and asks HideTimetableIntervals for this
        /// timetable's intervals. Each returned entry that still resolves adds a line to a -16
        /// message. With none, Status stays unchanged.
        /// </summary>
        [HttpPost, Route("/access/timetables/togglehidetimetable")]
        public TimetablesServiceResponse HideTimetable(TimetablesServiceRequest request)
        {
            using (LockManager.Locker.WriteLock())
            {
                TimetablesServiceResponse response = new TimetablesServiceResponse();

                List<AdminRight> rights = new List<AdminRight>
                {
                    new AdminRight(AdminRight.ObjectTypeEnum.Timetables, AdminRight.ActionsEnum.Delete, AdminRight.MenuActions.Timetables.ToString())
                };

                if (!checkAdminAnyRights(rights))
                {
                    InsufficientTimetablesRights(ref response, AdminRight.ObjectTypeEnum.Timetables, AdminRight.ActionsEnum.Delete, AdminRight.MenuActions.Timetables.ToString());
                    return response;
                }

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
                List<TimetableInterval> usedTimetableIntervals = TimetablesRepository.HideTimetableIntervals(request.Id);
                // Entries whose interval or timetable no longer resolves are skipped, so they add
                // no line. If every entry is skipped, the message stays empty and the call counts
                // as a success.
                string message = "";
                foreach (var item in usedTimetableIntervals)
                {
                    Interval interval = TimetablesRepository.GetInterval(item.IntervalId);
                    if (interval == null)
                        continue;
                    Timetable tableWithInterval = TimetablesRepository.Get(item.TimetableId);
                    if (tableWithInterval == null)
                    {
                        continue;
                    }

                    message += "The interval " + interval.Name + " is used by timetable " + tableWithInterval.Name + " and cannot be hidden " + Environment.NewLine;
                }

                if (String.IsNullOrEmpty(message))
                {
                    return response;
                }

                response.Status = -16;
                response.Message = message;
                return response;
            }
        }
        #endregion

        #region Intervals
        /// <summary>
        /// Validates an interval request for CreateInterval and UpdateInterval and always returns a
        /// fresh response, which callers treat as failed when Status is non-zero. Checks run in
        /// order: name present (-2), type id defined (-19), optional statistics group exists (-26),
        /// type-specific requirements, then start and stop times for region modifiers (-21, -22).
        /// The first failure returns.
        /// </summary>
        [HttpPost, Route("/access/timetables/getallintervals")]
        private TimetablesServiceResponse CheckIntervalRequest(TimetablesServiceRequest request)
        {
            TimetablesServiceResponse response = new TimetablesServiceResponse();
            if (String.IsNullOrEmpty(request.Name))
            {
                // Message carries a translation key with Translated false, unlike the plain
                // English messages used for the other checks.
                response.Status = -2;
                response.Message = "csm_interval_name_is_required";
                response.Translated = false;
                return response;
            }
            // Casting any int to an enum succeeds, so Enum.IsDefined is what rejects unknown ids.
            // For example, an IntervalTypeId that matches no IntervalTypes member returns -19
            // here.
            IntervalTypes checkedType = (IntervalTypes)request.IntervalTypeId;
            if (!Enum.IsDefined(typeof(IntervalTypes), checkedType))
            {
                response.Status = -19;
                response.Message = "Invalid interval type id = " + request.IntervalTypeId + ".";
                return response;
            }

            // A null StatisticsGroupId skips this check. Any value that is present must resolve to
            // an existing group.
            if (request.StatisticsGroupId.HasValue)
            {
                var statisticsGroup = StatisticsRepository.GetStatisticsGroup(request.StatisticsGroupId.Value);

                if (statisticsGroup == null)
                {
                    response.Status = -26;
                    response.Message = "Statistics group with Id =" + request.StatisticsGroupId + " doesn't exist.";
                    return response;
                }
            }

            // Regular, Overtime and ShiftSchedule intervals must reference an existing statistic,
            // and a missing one gives -8. Several other types reuse this case through goto.
            switch (checkedType)
            {
                case IntervalTypes.Regular:
                case IntervalTypes.Overtime:
                case IntervalTypes.ShiftSchedule:
                    Statistic s = StatisticsRepository.GetById(request.StatisticId);
                    if (s == null)
                    {
                        response.Status = -8;
                        response.Message = "csm_interval_statistic_is_required";
                        response.Translated = false;
                        return response;
                    }
                    break;
                case IntervalTypes.Leave:
                case IntervalTypes.Lateness:
                case IntervalTypes.Absent:
                case IntervalTypes.BreakOpening:
                    // For Leave, Lateness, Absent and BreakOpening the statistic is optional: 0 is
                    // accepted. A non-zero id jumps to the Regular case and must resolve. For
                    // example, StatisticId 0 passes, while StatisticId 42 with no such statistic
                    // fails with -8.
                    if (request.StatisticId != 0)
                    {
                        goto case IntervalTypes.Regular;
                    }
                    break;
                case IntervalTypes.Keypad:
                    // Keypad intervals need a button code other than 0. The code is not checked
                    // against existing keypad buttons here.
                    if (request.Button == 0)
                    {
                        response.Status = -10;
                        response.Message = "csm_interval_button_is_required";
                        response.Translated = false;
                        return response;
                    }
                    break;
                case IntervalTypes.ComparativeTable:
                    // A TimetableId of 0 means no comparative target. A non-zero id must name an
                    // existing timetable (-3) whose type is ComparativeTable (-18).
                    if (request.TimetableId == 0)
                    {
                        break;
                    }

                    Timetable comparativeTimetable = TimetablesRepository.Get(request.TimetableId);
                    if (comparativeTimetable == null)
                    {
                        response.Status = -3;
                        response.Message = "Timetable with Id =" + request.TimetableId + " doesn't exist.";
                        return response;
                    }

                    if (comparativeTimetable.Type != Timetable.TimetableType.ComparativeTable)
                    {
                        response.Status = -18;
                        response.Message = "Timetable " + comparativeTimetable + " is of invalid type " + comparativeTimetable.Type + ".";
                        return response;
                    }
                    break;
                case IntervalTypes.Condition_PartOfPresence:
                case IntervalTypes.Condition_Lateness:
                case IntervalTypes.Condition_Leave:
                    // The condition types accept 0 as no condition statistic. A non-zero
                    // StatisticIdCondition must exist, otherwise the result is -25.
                    if (request.StatisticIdCondition == 0)
                    {
                        break;
                    }

                    Statistic s2 = StatisticsRepository.GetById(request.StatisticIdCondition);
                    if (s2 == null)
                    {
                        response.Status = -25;
                        response.Message = "Condition statistic with Id =" + request.StatisticIdCondition + " doesn't exist.";
                        return response;
                    }
                    break;
                // These types need no extra data. Any IntervalTypes value not named in the switch
                // also passes without type-specific checks.
                case IntervalTypes.Generic:
                case IntervalTypes.Break:
                case IntervalTypes.OutTime:
                case IntervalTypes.Public_Holiday:
                case IntervalTypes.BreakOnWorkDay:
                    break;
            }

            // A start time measured from or to a region must be non-zero. Other modifiers skip
            // this check, and UpdateInterval later stores 0 when the modifier is None.
            switch (request.StartAtModifier)
            {
                case StartAtModifierType.FromRegion:
                case StartAtModifierType.ToRegion:
                    if (request.StartAt == 0)
                    {
                        response.Status = -21;
                        response.Message = "csm_start_at_time_is_required";
                        response.Translated = false;
                        return response;
                    }
                    break;
            }

            // The same rule applies to the stop side: FromRegion or ToRegion with StopAt 0 fails
            // with -22.
            switch (request.StopAtModifier)
            {
                case StopAtModifierType.FromRegion:
                case StopAtModifierType.ToRegion:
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
        /// Requires the Create right and runs CheckIntervalRequest. When ParentId is positive, it
        /// also checks that the timetable exists (-3) and does not already list an interval with
        /// request.Id (-7). It then copies the request into a new Interval and stores it under
        /// ParentId through the repository, returning the new id. Clients call it directly, and
        /// CreateTimetable calls it for nested intervals.
        /// </summary>
        [HttpPost, Route("/access/timetables/createinterval")]
        public TimetablesServiceResponse CreateInterval(TimetablesServiceRequest request)
        {
            using (LockManager.Locker.WriteLock())
            {
                TimetablesServiceResponse response = new TimetablesServiceResponse();

                List<AdminRight> rights = new List<AdminRight>
                {
                    new AdminRight(AdminRight.ObjectTypeEnum.Timetables, AdminRight.ActionsEnum.Create, AdminRight.MenuActions.Timetables.ToString())
                };

                if (!checkAdminAnyRights(rights))
                {
                    InsufficientTimetablesRights(ref response, AdminRight.ObjectTypeEnum.Timetables, AdminRight.ActionsEnum.Create, AdminRight.MenuActions.Timetables.ToString());
                    return response;
                }

                // The response object is replaced, so on success it is the fresh object returned
                // by the check. The earlier instance is discarded.
                response = CheckIntervalRequest(request);
                if (response.Status != 0)
                    return response;

                // A ParentId of 0 or less skips the timetable checks, and that ParentId is passed
                // unchanged to the repository's CreateInterval.
                if (request.ParentId > 0)
                {
                    Timetable checkTimetable = TimetablesRepository.Get(request.ParentId);
                    if (checkTimetable == null)
                    {
                        response.Status = -3;
                        response.Message = "Timetable with Id =" + request.ParentId + " doesn't exist.";
                        return response;
                    }

                    // Rejects the request when the timetable already lists an interval with the
                    // request's Id, so the same interval is not attached twice through this
                    // endpoint.
                    foreach (Interval interval in checkTimetable.Intervals)
                    {
                        if (interval.Id == request.Id)
                        {
                            response.Status = -7;
                            response.ClientMessage = new List<MessageToTranslate>();
                            response.AddMessagePart(new MessageToTranslate("csm_interval"));
                            response.AddMessagePart(new MessageToTranslate(interval.Name, isTranslated: true));
                            response.AddMessagePart(new MessageToTranslate("csm_is_in_timetables"));
                            response.AddMessagePart(new MessageToTranslate(checkTimetable.Name));
                            return response;
                        }
                    }
                }
                Interval i = new Interval();
                // Fields are copied one to one. Unlike UpdateInterval, StartAt and StopAt are
                // stored even when their modifier is None.
                i.Id = request.Id;
                i.Name = request.Name;
                i.Button = request.Button;
                i.Memo = request.Memo;
                i.StartMin = request.StartMin;
                i.StopMin = request.StopMin;
                i.Monday = request.ValidMon;
                i.Tuesday = request.ValidTue;
                i.Wednesday = request.ValidWed;
                i.Thursday = request.ValidThu;
                i.Friday = request.ValidFri;
                i.Saturday = request.ValidSat;
                i.Sunday = request.ValidSun;
                i.Holiday = request.ValidHol;
                i.HolidayExclusive = request.ValidHolEx;
                i.Restday = request.ValidRes;
                i.RestdayExclusive = request.ValidResEx;
                i.Plusday = request.ValidPlu;
                i.SplitTime = request.SplitTime;
                i.StrictMode = request.StrictMode;
                i.DayOffset = request.DayOffset;
                i.IsTA = request.IsTA;

                i.Color = request.Color;
                i.Action = request.Action;
                i.MacroId = request.MacroId;
                i.Permit = request.Permit;
                i.OvertimeAnnounce = request.OvertimeAnnounce;
                i.WorkSchedule = request.WorkSchedule;

                i.SeasonStartDate = request.SeasonStartDate;
                i.SeasonEndDate = request.SeasonEndDate;
                // A null colour keeps the Interval default instead of storing null.
                if (request.RgbColor != null)
                {
                    i.RgbColor = request.RgbColor;
                }
                i.IntervalTypeId = request.IntervalTypeId;
                i.StatisticsGroupId = request.StatisticsGroupId;
                i.StatisticIdCondition = request.StatisticIdCondition;
                i.StatisticId = request.StatisticId;
                i.TimetableId = request.TimetableId;
                i.StartAtModifier = request.StartAtModifier;
                i.StopAtModifier = request.StopAtModifier;
                i.MaxDurationModifier = request.MaxDurationModifier;
                i.StartAt = request.StartAt;
                i.StopAt = request.StopAt;
                i.MaxDuration = request.MaxDuration;
                i.MaxCount = request.MaxCount;
                i.LatenessInterval = request.LatenessInterval;
                i.AlwaysLate = request.AlwaysLate;
                i.RepeatLate = request.RepeatLate;
                i.WoPercent = request.WoPercent;
                i.WoPercentType = request.WoPercentType;
                i.WoPercentStartCondition = request.WoPercentStartCondition;
                i.WoPercentStopCondition = request.WoPercentStopCondition;
                i.EntryStartCondition = request.EntryStartCondition;
                i.EntryStopCondition = request.EntryStopCondition;
                i.ExitStartCondition = request.ExitStartCondition;
                i.ExitStopCondition = request.ExitStopCondition;
                i.AutoFrom = request.AutoFrom;
                i.AutoTo = request.AutoTo;
                i.AddEntry = request.AddEntry;
                i.AddExit = request.AddExit;
                i.AddEntryInterval = request.AddEntryInterval;
                i.AddExitInterval = request.AddExitInterval;
                i.AddEntryTime = request.AddEntryTime;
                i.AddExitTime = request.AddExitTime;
                i.AutoFromModifier = request.AutoFromModifier;
                i.AutoToModifier = request.AutoToModifier;
                i.MinDaySumCondition = request.MinDaySumCondition;
                i.MaxDaySumCondition = request.MaxDaySumCondition;
                i.AllowLatenessCount = request.AllowLatenessCount;
                i.CloseOpenInterval = request.CloseOpenInterval;
                i.AddEntryInsteadOfOverwrite = request.AddEntryInsteadOfOverwrite;


                // The id returned by the repository, not request.Id, is what the response and the
                // trace use.
                int intervalId = TimetablesRepository.CreateInterval(request.ParentId, i);
                response.Id = intervalId;

                SaveTraceMessage(ServiceIds.CreateInterval, TraceAction.Create, typeof(Interval), intervalId, "Created interval with id: " + intervalId);

                return response;
            }
        }

        /// <summary>
        /// Links an existing interval to an existing timetable and requires the Update right. It
        /// checks, in order, that the timetable exists (-3), that the interval exists (-9), and
        /// that the interval's type is allowed for this timetable's type (-19).
        /// </summary>
        [HttpPost, Route("/access/timetables/addintervaltotimetable")]
        public TimetablesServiceResponse AddIntervalToTimetable(TimetablesServiceRequest request)
        {
            using (LockManager.Locker.WriteLock())
            {
                TimetablesServiceResponse response = new TimetablesServiceResponse();

                List<AdminRight> rights = new List<AdminRight>
                {
                    new AdminRight(AdminRight.ObjectTypeEnum.Timetables, AdminRight.ActionsEnum.Update, AdminRight.MenuActions.Timetables.ToString())
                };

                if (!checkAdminAnyRights(rights))
                {
                    InsufficientTimetablesRights(ref response, AdminRight.ObjectTypeEnum.Timetables, AdminRight.ActionsEnum.Update, AdminRight.MenuActions.Timetables.ToString());
                    return response;
                }

                Timetable t = TimetablesRepository.Get(request.ParentId);
                if (t == null)
                {
                    response.Status = -3;
                    response.Message = "Timetable with Id =" + request.ParentId + " doesn't exist.";
                    return response;
                }

                Interval i = TimetablesRepository.GetInterval(request.Id);
                if (i == null)
                {
                    response.Status = -9;
                    response.Message = "Interval with Id =" + request.Id + " doesn't exist.";
                    return response;
                }

                if (!t.CheckIntervalType(i.Type))
                {
                    response.Status = -19;
                    response.Message = "Invalid interval type for selected timetable type.";
                    return response;
                }

                // The trace is written before the link is made, once all checks have passed.
                SaveTraceMessage(ServiceIds.AddIntervalToTimetable, TraceAction.Update, typeof(Timetable), request.ParentId, "Added interval with id: " + request.Id + " to timetable with id: " + request.ParentId);

                // The marker is created before the change, with the timetable id and today's date,
                // and MarkAffectedControllers is called after it. Every interval change in this
                // controller uses the same before-and-after order.
                TimetablesControllerMarker ctm = new TimetablesControllerMarker(request.ParentId, DateTime.Today);
                TimetablesRepository.AddIntervalToTimetable(request.ParentId, request.Id);
                ctm?.MarkAffectedControllers();
                return response;
            }
        }

        /// <summary>
        /// Unlinks interval request.Id from timetable request.ParentId and requires the Update
        /// right. Only the timetable's existence is checked (-3). The interval found through
        /// FentevoObjectCollection is passed to the repository's RemoveInterval.
        /// </summary>
        [HttpPost, Route("/access/timetables/removeintervalfromtimetable")]
        public TimetablesServiceResponse RemoveInterval(TimetablesServiceRequest request)
        {
            using (LockManager.Locker.WriteLock())
            {
                TimetablesServiceResponse response = new TimetablesServiceResponse();

                List<AdminRight> rights = new List<AdminRight>
                {
                    new AdminRight(AdminRight.ObjectTypeEnum.Timetables, AdminRight.ActionsEnum.Update, AdminRight.MenuActions.Timetables.ToString())
                };

                if (!checkAdminAnyRights(rights))
                {
                    InsufficientTimetablesRights(ref response, AdminRight.ObjectTypeEnum.Timetables, AdminRight.ActionsEnum.Update, AdminRight.MenuActions.Timetables.ToString());
                    return response;
                }

                // These lookups go through FentevoObjectCollection rather than
                // TimetablesRepository, unlike the other interval endpoints.
                Interval i = FentevoObjectCollection<Interval>.Get(request.Id);
                Timetable t = FentevoObjectCollection<Timetable>.Get(request.ParentId);
                if (t == null)
                {
                    response.Status = -3;
                    response.Message = "Timetable with Id =" + request.ParentId + " doesn't exist.";
                    return response;
                }

                // The marker is built for the parent timetable before the interval is removed and
                // is applied after. The trace comes last.
                TimetablesControllerMarker cm = new TimetablesControllerMarker(request.ParentId, DateTime.Today);
                TimetablesRepository.RemoveInterval(request.ParentId, i);
                response.Id = 0;
                cm?.MarkAffectedControllers();
                SaveTraceMessage(ServiceIds.ModifyInterval, TraceAction.Update, typeof(Timetable), request.ParentId, "Removed interval with id: " + request.Id + " from timetable with id: " + request.ParentId);

                return response;
            }
        }

        /// <summary>
        /// Deletes an interval and requires the Delete right. A system interval is refused with -1.
        /// A non-system interval that is still in timetables gets -6 and a confirmation prompt,
        /// unless request.ConfirmDelete is set. In that case the interval is deleted and every
        /// timetable that contained it is marked.
        /// </summary>
        [HttpPost, Route("/access/timetables/deleteinterval")]
        public TimetablesServiceResponse DeleteInterval(TimetablesServiceRequest request)
        {
            using (LockManager.Locker.WriteLock())
            {
                TimetablesServiceResponse response = new TimetablesServiceResponse();

                List<AdminRight> rights = new List<AdminRight>
                {
                    new AdminRight(AdminRight.ObjectTypeEnum.Timetables, AdminRight.ActionsEnum.Delete, AdminRight.MenuActions.Timetables.ToString())
                };

                if (!checkAdminAnyRights(rights))
                {
                    InsufficientTimetablesRights(ref response, AdminRight.ObjectTypeEnum.Timetables, AdminRight.ActionsEnum.Delete, AdminRight.MenuActions.Timetables.ToString());
                    return response;
                }

                Interval i = FentevoObjectCollection<Interval>.Get(request.Id);
                if (i == null)
                {
                    response.Status = -9;
                    response.Message = "Interval not found";
                    return response;
                }
                // The Id is echoed for the prompt and refusal cases. It is reset to 0 only after
                // an actual delete.
                response.Id = request.Id;
                if (!i.system)
                {
                    List<Timetable> timetablesWithInterval = TimetablesRepository.GetTimetablesWithInterval(request.Id);
                    // For example, an interval in two timetables with ConfirmDelete false gives -6
                    // listing both names. The same request with ConfirmDelete true deletes it. An
                    // interval in no timetable is deleted without a prompt.
                    if (timetablesWithInterval.Count > 0 && !request.ConfirmDelete)
                    {
                        response.Status = -6;
                        response.ClientMessage = new List<MessageToTranslate>();
                        response.AddMessagePart(new MessageToTranslate("csm_interval"));
                        response.AddMessagePart(new MessageToTranslate(i.Name, isTranslated: true));
                        response.AddMessagePart(new MessageToTranslate("csm_is_in_timetables"));
                        // The newlines are added as parts flagged as translated, so they pass
                        // through literally between the translated keys and the timetable names.
                        response.AddMessagePart(new MessageToTranslate("\n", isTranslated: true));
                        foreach (Timetable t in timetablesWithInterval)
                        {
                            response.AddMessagePart(new MessageToTranslate(t.Name, isTranslated: true));
                            response.AddMessagePart(new MessageToTranslate("\n", isTranslated: true));
                        }
                        response.AddMessagePart(new MessageToTranslate("\n", isTranslated: true));
                        response.AddMessagePart(new MessageToTranslate("csm_do_you_want_to_delete_this_interval_anyway"));
                    }
                    else
                    {
                        // The marker is built from the distinct ids of all containing timetables,
                        // captured before the delete. The list is empty when the interval is in no
                        // timetable.
                        TimetablesControllerMarker cm = new TimetablesControllerMarker(timetablesWithInterval.Select(t => t.Id).Distinct().ToList(), DateTime.Today);
                        TimetablesRepository.DeleteInterval(i);
                        cm?.MarkAffectedControllers();
                        response.Id = 0;
                    }
                }
                else
                {
                    response.Status = -1;
                    response.Message = "Can't delete system interval.";
                }
                SaveTraceMessage(ServiceIds.DeleteInterval, TraceAction.Update, typeof(Interval), request.Id, "Deleted interval with id: " + request.Id);
                return response;
            }
        }

        /// <summary>
        /// Rewrites an existing non-system interval from the request and requires the Update right.
        /// Checks run in order: CheckIntervalRequest; interval exists (-9); the new type is allowed
        /// by every timetable containing the interval (-19); interval is not a system interval
        /// (-1). The fields are then copied onto the loaded interval, which is saved, and the
        /// containing timetables are marked.
        /// </summary>
        [HttpPost, Route("/access/timetables/updateinterval")]
        public TimetablesServiceResponse UpdateInterval(TimetablesServiceRequest request)
        {
            using (LockManager.Locker.WriteLock())
            {
                TimetablesServiceResponse response = new TimetablesServiceResponse();

                List<AdminRight> rights = new List<AdminRight>
                {
                    new AdminRight(AdminRight.ObjectTypeEnum.Timetables, AdminRight.ActionsEnum.Update, AdminRight.MenuActions.Timetables.ToString())
                };

                if (!checkAdminAnyRights(rights))
                {
                    InsufficientTimetablesRights(ref response, AdminRight.ObjectTypeEnum.Timetables, AdminRight.ActionsEnum.Update, AdminRight.MenuActions.Timetables.ToString());
                    return response;
                }

                response = CheckIntervalRequest(request);
                if (response.Status != 0)
                    return response;

                Interval checkInterval = TimetablesRepository.GetInterval(request.Id);
                if (checkInterval == null)
                {
                    response.Status = -9;
                    response.Message = "Interval not found";
                    return response;
                }

                // Containing timetables are found by the interval's id. The same list later feeds
                // the controller marker.
                List<Timetable> timetablesWithInterval = TimetablesRepository.GetTimetablesWithInterval(checkInterval.Id);
                // Only the first incompatible timetable is reported, because the loop returns on
                // its first pass. The message names that timetable and its type, plus the old and
                // new interval types.
                foreach (Timetable t in timetablesWithInterval.Where(t => !t.CheckIntervalType((IntervalTypes)request.IntervalTypeId)))
                {
                    response.Status = -19;
                    string message = TranslationManager.Translate("takit_interval_included_in_timetable_cannot_be_changed", "This interval is included in a timetable %s1 of type %s2, so the type of interval cannot be changed from %s3 to %s4", sessionData.Language);
                    message = message.Replace("%s1", t.Name);
                    message = message.Replace("%s2", TranslationManager.Translate(Timetable.TimetableTypeKeyword(t.Type), t.Type.ToString(), sessionData.Language));
                    message = message.Replace("%s3", TranslationManager.Translate(IntervalTypesCollection.Instance.GetType(checkInterval.Type).translateKeyword, checkInterval.Type.ToString(), sessionData.Language));
                    message = message.Replace("%s4", TranslationManager.Translate(IntervalTypesCollection.Instance.GetType((IntervalTypes)request.IntervalTypeId).translateKeyword, request.Type.ToString(), sessionData.Language));
                    response.Message = message;
                    return response;
                }

                // The system check comes after the type check, so a system interval with a
                // disallowed type change reports -19 rather than -1.
                if (checkInterval.system)
                {
                    response.Status = -1;
                    response.Message = "Editing of system intervals is not allowed";
                    return response;
                }

                // Fields are written onto the loaded object rather than a new one. RgbColor keeps
                // its stored value when the request sends null.
                checkInterval.Id = request.Id;
                checkInterval.Name = request.Name;
                checkInterval.Button = request.Button;
                checkInterval.Memo = request.Memo;
                checkInterval.StartMin = request.StartMin;
                checkInterval.StopMin = request.StopMin;
                checkInterval.Monday = request.ValidMon;
                checkInterval.Tuesday = request.ValidTue;
                checkInterval.Wednesday = request.ValidWed;
                checkInterval.Thursday = request.ValidThu;
                checkInterval.Friday = request.ValidFri;
                checkInterval.Saturday = request.ValidSat;
                checkInterval.Sunday = request.ValidSun;
                checkInterval.Holiday = request.ValidHol;
                checkInterval.HolidayExclusive = request.ValidHolEx;
                checkInterval.Restday = request.ValidRes;
                checkInterval.RestdayExclusive = request.ValidResEx;
                checkInterval.Plusday = request.ValidPlu;
                checkInterval.SplitTime = request.SplitTime;
                checkInterval.StrictMode = request.StrictMode;
                checkInterval.DayOffset = request.DayOffset;
                checkInterval.IsTA = request.IsTA;
                checkInterval.Color = request.Color;
                checkInterval.Action = request.Action;
                checkInterval.MacroId = request.MacroId;
                checkInterval.Permit = request.Permit;
                checkInterval.OvertimeAnnounce = request.OvertimeAnnounce;
                checkInterval.WorkSchedule = request.WorkSchedule;
                checkInterval.SeasonStartDate = request.SeasonStartDate;
                checkInterval.SeasonEndDate = request.SeasonEndDate;
                if (request.RgbColor != null)
                {
                    checkInterval.RgbColor = request.RgbColor;
                }
                checkInterval.IntervalTypeId = request.IntervalTypeId;
                checkInterval.StatisticsGroupId = request.StatisticsGroupId;
                checkInterval.StatisticIdCondition = request.StatisticIdCondition;
                checkInterval.StatisticId = request.StatisticId;
                checkInterval.TimetableId = request.TimetableId;
                checkInterval.StartAtModifier = request.StartAtModifier;
                checkInterval.StopAtModifier = request.StopAtModifier;
                checkInterval.MaxDurationModifier = request.MaxDurationModifier;
                // A None modifier clears the stored time. For example, StartAtModifier None with
                // StartAt 480 stores 0, while FromRegion with 480 stores 480.
                checkInterval.StartAt = request.StartAtModifier == StartAtModifierType.None ? 0 : request.StartAt;
                checkInterval.StopAt = request.StopAtModifier == StopAtModifierType.None ? 0 : request.StopAt;
                checkInterval.MaxDuration = request.MaxDuration;
                checkInterval.MaxCount = request.MaxCount;
                checkInterval.LatenessInterval = request.LatenessInterval;
                checkInterval.AlwaysLate = request.AlwaysLate;
                checkInterval.RepeatLate = request.RepeatLate;
                checkInterval.WoPercent = request.WoPercent;
                checkInterval.WoPercentType = request.WoPercentType;
                checkInterval.WoPercentStartCondition = request.WoPercentStartCondition;
                checkInterval.WoPercentStopCondition = request.WoPercentStopCondition;
                checkInterval.EntryStartCondition = request.EntryStartCondition;
                checkInterval.EntryStopCondition = request.EntryStopCondition;
                checkInterval.ExitStartCondition = request.ExitStartCondition;
                checkInterval.ExitStopCondition = request.ExitStopCondition;
                checkInterval.AutoFrom = request.AutoFrom;
                checkInterval.AutoTo = request.AutoTo;
                checkInterval.AddEntry = request.AddEntry;
                checkInterval.AddExit = request.AddExit;
                checkInterval.AddEntryInterval = request.AddEntryInterval;
                checkInterval.AddExitInterval = request.AddExitInterval;
                checkInterval.AddEntryTime = request.AddEntryTime;
                checkInterval.AddExitTime = request.AddExitTime;
                checkInterval.AutoFromModifier = request.AutoFromModifier;
                checkInterval.AutoToModifier = request.AutoToModifier;
                checkInterval.MinDaySumCondition = request.MinDaySumCondition;
                checkInterval.MaxDaySumCondition = request.MaxDaySumCondition;
                checkInterval.AllowLatenessCount = request.AllowLatenessCount;
                checkInterval.CloseOpenInterval = request.CloseOpenInterval;
                checkInterval.AddEntryInsteadOfOverwrite = request.AddEntryInsteadOfOverwrite;

                // The marker covers every timetable that held the interval. It is built before the
                // save and applied after the trace.
                TimetablesControllerMarker cm = new TimetablesControllerMarker(timetablesWithInterval.Select(t => t.Id).Distinct().ToList(), DateTime.Today);
                // The update is passed request.ParentId, while the timetable list above came from
                // the interval's id.
                TimetablesRepository.UpdateInterval(request.ParentId, checkInterval);
                response.Id = 0;

                SaveTraceMessage(ServiceIds.UpdateInterval, TraceAction.Update, typeof(Interval), request.Id, "Updated interval with id: " + request.Id);
                cm?.MarkAffectedControllers();
                return response;
            }
        }

        /// <summary>
        /// Performs no admin-rights check. If any TimetableInterval row uses the interval, it
        /// returns -17 with one line per still-existing timetable. Otherwise the loaded interval is
        /// saved through FentevoObjectCollection.
        /// </summary>
        [HttpPost, Route("/access/timetables/togglehhideinterval")]
        public TimetablesServiceResponse ToggleHideInterval(TimetablesServiceRequest request)
        {
            using (LockManager.Locker.WriteLock())
            {
                TimetablesServiceResponse response = new TimetablesServiceResponse();

                Interval checkInterval = TimetablesRepository.GetInterval(request.Id);
                if (checkInterval == null)
                {
                    response.Status = -9;
                    response.Message = "Interval not found";
                    return response;
                }

                string message = "";
                List<TimetableInterval> usedByTimetables = TimetablesRepository.GetTimetableIntervalsByIntervalId(request.Id);
                // Rows whose timetable no longer resolves add no line, but any row at all still
                // makes the result -17.
                if (usedByTimetables.Any())
                {
                    foreach (var item in usedByTimetables)
                    {
                        Timetable usedInTimetable = TimetablesRepository.Get(item.TimetableId);
                        if (usedInTimetable == null)
                            continue;

                        message += "The interval " + checkInterval.Name + " is used in timetable " + usedInTimetable.Name + " and cannot be hidden " + Environment.NewLine;
                    }

                    response.Status = -17;
                    response.Message = message;
                }
                else
                {
                    FentevoObjectCollection<Interval>.Save(checkInterval);
                }
                return response;
            }
        }

        /// <summary>
        /// Returns the full catalogues of interval types and modifiers from their singleton
        /// collections. It takes no lock and checks no rights.
        /// </summary>
        [HttpPost, Route("/access/timetables/getintervaltypes")]
        public IntervalTypesServiceResponse GetIntervalTypes(TimetablesServiceRequest request)
        {
            IntervalTypesServiceResponse response = new IntervalTypesServiceResponse();
            response.IntervalTypes = IntervalTypesCollection.Instance.GetAll();
            response.Modifier = IntervalModifierCollection.Instance.GetAll();
            SaveTraceMessage(ServiceIds.GetIntervalTypes, TraceAction.Read, typeof(Interval), 0, "Got interval types");

            return response;
        }

        /// <summary>
        /// Gathers the intervals of every timetable that applies to user request.Id at
        /// request.SeasonStartDate. It keeps intervals whose type value is 3 or below and removes
        /// duplicates by Text, keeping the first seen. Each remaining interval becomes an
        /// IntervalType with its type as id and its text as name. For example, two intervals with
        /// text "Work" of types 1 and 2 give one entry with id 1 when type 1 is seen first.
        /// </summary>
        [HttpPost, Route("/access/timetables/getintervaltextsforuser")]
        public IntervalTypesServiceResponse GetIntervalTextsForUser(TimetablesServiceRequest request)
        {
            IntervalTypesServiceResponse response = new IntervalTypesServiceResponse();
            response.IntervalTypes = new List<IntervalType>();

            List<Timetable> timetablesForUser = TimetablesRepository.GetTimetablesForUser(request.Id, request.SeasonStartDate);
            List<Interval> intervalsForTimetables = new List<Interval>();
            foreach (var t in timetablesForUser)
            {
                foreach (var interval in t.Intervals)
                {
                    if ((int)interval.Type > 3)
                        continue;

                    // This is a linear search over the collected list, so the work grows with the
                    // square of the number of distinct texts.
                    if (intervalsForTimetables.Where(i => i.Text == interval.Text).Count() == 0)
                    {
                        intervalsForTimetables.Add(interval);
                    }
                }
            }

            foreach (var interval in intervalsForTimetables)
            {
                IntervalType res = new IntervalType();
                res.id = (int)interval.Type;
                res.name = interval.Text;
                response.IntervalTypes.Add(res);
            }

            SaveTraceMessage(ServiceIds.GetIntervalTexts, TraceAction.Read, typeof(Interval), 0, "Got interval texts for user with id: " + request.Id);
            return response;
        }

        /// <summary>
        /// Returns every interval and performs no rights check. A CodeksACLException gives an empty
        /// list instead of an error status.
        /// </summary>
        [HttpPost, Route("/access/timetables/getallintervals")]
        public IntervalsListServiceResponse GetAllIntervals()
        {
            using (LockManager.Locker.UpgradableReadLock())
            {
                IntervalsListServiceResponse response = new IntervalsListServiceResponse();

                try
                {
                    List<Interval> intervals = TimetablesRepository.GetAllIntervals();

                    response.Intervals = intervals;
                    SaveTraceMessage(ServiceIds.GetAllIntervals, TraceAction.Read, typeof(Interval), 0, "Got all intervals");
                }
                catch (CodeksACLException)
                {
                    response.Intervals = new List<Interval>();
                }

                return response;
            }
        }

        /// <summary>
        /// Clones interval request.Id, gives the copy request.Name and creates it under
        /// request.ParentId, then returns the new id. A missing source gives -9. The copied name is
        /// not validated and no controller marker is raised.
        /// </summary>
        [HttpPost, Route("/access/timetables/copyinterval")]
        public TimetablesServiceResponse CopyInterval(TimetablesServiceRequest request)
        {
            using (LockManager.Locker.WriteLock())
            {
                TimetablesServiceResponse response = new TimetablesServiceResponse();

                List<AdminRight> rights = new List<AdminRight>
                {
                    new AdminRight(AdminRight.ObjectTypeEnum.Timetables, AdminRight.ActionsEnum.Create, AdminRight.MenuActions.Timetables.ToString())
                };

                if (!checkAdminAnyRights(rights))
                {
                    InsufficientTimetablesRights(ref response, AdminRight.ObjectTypeEnum.Timetables, AdminRight.ActionsEnum.Create, AdminRight.MenuActions.Timetables.ToString());
                    return response;
                }

                Interval checkInterval = TimetablesRepository.GetInterval(request.Id);
                if (checkInterval != null)
                {
                    Interval i = checkInterval.Clone();
                    i.Name = request.Name;
                    // The clone would otherwise carry the source's Id, so the Id is zeroed before
                    // CreateInterval stores it.
                    i.Id = 0;
                    response.Id = TimetablesRepository.CreateInterval(request.ParentId, i);
                    SaveTraceMessage(ServiceIds.CopyInterval, TraceAction.Create, typeof(Interval), response.Id, "Created interval with id: " + response.Id + " ,by copying interval with id: " + request.Id);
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
        /// For each timetable in the request, the entries are compared with the timetable's stored
        /// interval rows. If the client sent as many entries as the timetable has rows, all
        /// positions are written in one SetIntervalPositionInTimetable call. Otherwise each entry
        /// is applied separately with ChangeIntervalPositionInTimetable. The request object is
        /// returned as the response.
        /// </summary>
        [HttpPost, Route("/access/timetables/setintervalsposition")]
        public IntervalPositionRequestAndResponse SetIntervalsPositions(IntervalPositionRequestAndResponse request)
        {
            using (LockManager.Locker.WriteLock())
            {
                List<AdminRight> rights = new List<AdminRight>
                {
                    new AdminRight(AdminRight.ObjectTypeEnum.Timetables, AdminRight.ActionsEnum.Update, AdminRight.MenuActions.Timetables.ToString())
                };

                // A caller without the Update right gets an empty response object with no Status
                // or message, unlike the other endpoints.
                if (!checkAdminAnyRights(rights))
                    return new IntervalPositionRequestAndResponse();

                foreach (var interval in request.IntervalsInTimetables)
                {
                    List<TimetableInterval> intervalsForTimetable = TimetablesRepository.GetIntervalsForTimetable(interval.TimetableId);

                    // For example, a timetable with 5 stored rows and 5 entries is written in
                    // bulk, while 2 entries for the same timetable are applied one by one.
                    if (intervalsForTimetable.Count == interval.TimetableIntervals.Count)
                    {
                        TimetablesRepository.SetIntervalPositionInTimetable(interval.TimetableIntervals);
                    }
                    else
                    {
                        foreach (TimetableInterval ti in interval.TimetableIntervals)
                        {
                            TimetablesRepository.ChangeIntervalPositionInTimetable(ti);
                        }
                    }

                    // A trace is written once per timetable processed, not once per call.
                    SaveTraceMessage(ServiceIds.GetIntervalPosition, TraceAction.Update, typeof(Interval), 0, "Got interval positions");
                }
                return request;
            }
        }

        /// <summary>
        /// Uses only the TimetableIds from the request and returns the stored interval rows for
        /// each one. When the request names no timetables, IntervalsInTimetables keeps its default
        /// value.
        /// </summary>
        [HttpPost, Route("/access/timetables/getintervalsposition")]
        public IntervalPositionRequestAndResponse GetIntervalsPositions(IntervalPositionRequestAndResponse request)
        {
            using (LockManager.Locker.UpgradableReadLock())
            {
                IntervalPositionRequestAndResponse response = new IntervalPositionRequestAndResponse();

                List<IntervalsInTimetable> intervalsTimetables = new List<IntervalsInTimetable>();
                IntervalsInTimetable ii;
                foreach (var interval in request.IntervalsInTimetables)
                {
                    ii = new IntervalsInTimetable();
                    ii.TimetableId = interval.TimetableId;
                    ii.TimetableIntervals = TimetablesRepository.GetIntervalsForTimetable(interval.TimetableId);
                    intervalsTimetables.Add(ii);
                }

                if (intervalsTimetables.Count > 0)
                    response.IntervalsInTimetables = intervalsTimetables;

                SaveTraceMessage(ServiceIds.GetIntervalPosition, TraceAction.Read, typeof(Interval), 0, "Got interval positions");
                return response;
            }
        }
        #endregion

        #region KeypadButtons

        /// <summary>
        /// Returns all keypad buttons ordered by KeyCode. It performs no rights check and returns
        /// an empty list on CodeksACLException.
        /// </summary>
        [HttpPost, Route("/access/timetables/getkeypadbuttons")]
        public KeypadButtonResponse GetKeypadButtons(KeypadButtonRequest request)
        {
            using (LockManager.Locker.UpgradableReadLock())
            {
                KeypadButtonResponse response = new KeypadButtonResponse();

                try
                {
                    response.KeypadButtons = TimetablesRepository.GetKeypadButtons().OrderBy(b => b.KeyCode).ToList();
                    SaveTraceMessage(ServiceIds.GetKeypadButtons, TraceAction.Read, typeof(KeypadButton), 0, "Got keypad buttons");
                }
                catch (CodeksACLException)
                {
                    response.KeypadButtons = new List<KeypadButton>();
                }

                return response;
            }
        }

        /// <summary>
        /// Works only for a session user flagged IsTimeAttendance; otherwise KeypadButtons keeps
        /// its default. It collects the button codes of intervals in the user's current timetables,
        /// skipping Permit and OvertimeAnnounce intervals and button 0. It then returns the buttons
        /// translated for the user's language and current region whose KeyCode is in that set.
        /// </summary>
        [HttpPost, Route("/access/timetables/getkeypadbuttonsforuser")]
        public KeypadButtonResponse GetKeypadButtonsForUser(KeypadButtonRequest request)
        {
            using (LockManager.Locker.UpgradableReadLock())
            {
                KeypadButtonResponse response = new KeypadButtonResponse();
                try
                {
                    if (sessionData != null && sessionData.User != null)
                    {
                        if (sessionData.User.IsTimeAttendance)
                        {
                            // One timestamp feeds both the timetable lookup and the region lookup,
                            // so both see the same moment.
                            DateTime requestTime = DateTime.Now;

                            // A HashSet is used so that a code used by several intervals appears
                            // once in the filter.
                            HashSet<int> keyCodes = new HashSet<int>();
                            foreach (var timetable in TimetablesRepository.GetTimetablesForUser(sessionData.User.Id, requestTime))
                            {
                                foreach (var interval in timetable.Intervals.Where(i => !i.Permit && !i.OvertimeAnnounce && i.Button > 0))
                                    keyCodes.Add(interval.Button);
                            }

                            int regionId = RegionsRepository.GetCurrentByUserId(sessionData.User.Id, requestTime);

                            // Buttons not referenced by any qualifying interval are filtered out.
                            // A user whose timetables assign no buttons gets an empty list.
                            response.KeypadButtons = TimetablesRepository.GetTranslatedKeypadButtons(sessionData.User.Language, regionId).FindAll(b => keyCodes.Contains(b.KeyCode));
                            SaveTraceMessage(ServiceIds.GetKeypadButtonsForUser, TraceAction.Read, typeof(KeypadButton), 0, "Got keypad buttons for user with id: " + sessionData.User.Id);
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
        /// Creates a keypad button (Id 0) or updates one, requiring the Update right in both cases.
        /// The KeyCode must be in 1..128 (-2) and must not belong to another button (-3). A zero
        /// result from the repository gives -1. With regions enabled, the per-region texts are then
        /// given the button id and saved.
        /// </summary>
        [HttpPost, Route("/access/timetables/savekeypadbutton")]
        public KeypadButtonResponse SaveKeypadButton(KeypadButtonRequest request)
        {
            using (LockManager.Locker.WriteLock())
            {
                KeypadButtonResponse response = new KeypadButtonResponse();
                try
                {
                    List<AdminRight> rights = new List<AdminRight>
                    {
                        new AdminRight(AdminRight.ObjectTypeEnum.Timetables, AdminRight.ActionsEnum.Update, AdminRight.MenuActions.Timetables.ToString())
                    };

                    if (!checkAdminAnyRights(rights))
                    {
                        InsufficientTimetablesRights(ref response, AdminRight.ObjectTypeEnum.Timetables, AdminRight.ActionsEnum.Update, AdminRight.MenuActions.Timetables.ToString());
                        return response;
                    }
                    // The range is inclusive: 0 and 129 are rejected, while 1 and 128 are
                    // accepted.
                    if (request.KeyCode <= 0 || request.KeyCode > 128)
                    {
                        response.Status = -2;
                        response.Message = "Key code not in range [1..128].";

                        response.ClientMessage = new List<MessageToTranslate>();
                        response.AddMessagePart(new MessageToTranslate("csm_key_code_not_in_range"));
                        return response;
                    }

                    KeypadButton button = TimetablesRepository.GetKeypadButtonByKeyCode(request.KeyCode);
                    // A button that already has this code passes only if it is the button being
                    // updated. For a create (Id 0) any holder blocks. For example, updating button
                    // 7 to its own code passes, but updating it to a code held by button 9 gives
                    // -3.
                    if (button != null && !(button.Id == request.Id && request.Id > 0))
                    {
                        response.Status = -3;
                        response.Message = "Key code already taken.";

                        response.ClientMessage = new List<MessageToTranslate>();
                        response.AddMessagePart(new MessageToTranslate("csm_key_code_already_taken"));
                        return response;
                    }

                    int keypadButtonId = 0;
                    if (request.Id == 0)
                    {
                        keypadButtonId = TimetablesRepository.AddKeypadButton(request.KeyCode, request.ButtonText);
                        // A zero id from AddKeypadButton is treated as failure, and nothing
                        // further is written.
                        if (keypadButtonId == 0)
                        {
                            response.Status = -1;
                            response.Message = "Keypad button not found.";

                            response.ClientMessage = new List<MessageToTranslate>();
                            response.AddMessagePart(new MessageToTranslate("csm_keypad_button_not_found"));
                            return response;
                        }

                        // request.Id now holds the new id, so the trace and the text update below
                        // refer to the created button.
                        request.Id = keypadButtonId;
                        SaveTraceMessage(ServiceIds.UpdateKeypadButton, TraceAction.Create, typeof(KeypadButton), request.Id, "Updated keypad button with id: " + request.Id);
                    }
                    else
                    {
                        keypadButtonId = TimetablesRepository.UpdateKeypadButton(request.Id, request.KeyCode, request.ButtonText);
                        if (keypadButtonId == 0)
                        {
                            response.Status = -1;
                            response.Message = "Keypad button not found.";

                            response.ClientMessage = new List<MessageToTranslate>();
                            response.AddMessagePart(new MessageToTranslate("csm_keypad_button_not_found"));
                            return response;
                        }

                        SaveTraceMessage(ServiceIds.UpdateKeypadButton, TraceAction.Update, typeof(KeypadButton), request.Id, "Updated keypad button with id: " + request.Id);
                    }

                    // Each text is stamped with keypadButtonId before the list is handed to
                    // UpdateKeypadButtonTexts. Without regions, the texts in the request are
                    // ignored.
                    if (CodeksConfigManager.EnableRegions)
                    {
                        foreach (KeypadButtonText kbt in request.KeypadButtonTexts)
                        {
                            kbt.KeypadButtonId = keypadButtonId;
                        }
                        TimetablesRepository.UpdateKeypadButtonTexts(request.Id, request.KeypadButtonTexts);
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
        /// Deletes a keypad button, requiring the Delete right. It is refused when any interval
        /// uses its KeyCode (-4) or when a screen keypad has a Keypad-type button with that code
        /// (-5). A missing button gives -1. Otherwise the button's texts are removed one by one,
        /// then the button itself.
        /// </summary>
        [HttpPost, Route("/access/timetables/deletekeypadbutton")]
        public KeypadButtonResponse DeleteKeypadButton(KeypadButtonRequest request)
        {
            using (LockManager.Locker.WriteLock())
            {
                KeypadButtonResponse response = new KeypadButtonResponse();
                try
                {
                    List<AdminRight> rights = new List<AdminRight>
                    {
                        new AdminRight(AdminRight.ObjectTypeEnum.Timetables, AdminRight.ActionsEnum.Delete, AdminRight.MenuActions.Timetables.ToString())
                    };

                    if (!checkAdminAnyRights(rights))
                    {
                        InsufficientTimetablesRights(ref response, AdminRight.ObjectTypeEnum.Timetables, AdminRight.ActionsEnum.Delete, AdminRight.MenuActions.Timetables.ToString());
                        return response;
                    }

                    KeypadButton button = TimetablesRepository.GetKeypadButton(request.Id);
                    if (button != null)
                    {
                        // Usage is matched by key code rather than by button id, because intervals
                        // store Button as a code.
                        List<Interval> intervals = TimetablesRepository.GetAllIntervals().Where(i => i.Button == button.KeyCode).ToList();
                        if (intervals.Count > 0)
                        {
                            response.Status = -4;
                            response.Message = "Keypad button is used by intervals: ";

                            response.ClientMessage = new List<MessageToTranslate>();
                            response.AddMessagePart(new MessageToTranslate("csm_keypad_button_is_used_by_intervals"));
                            response.AddMessagePart(new MessageToTranslate(string.Join(", ", intervals.Select(i => i.Name))));
                        }
                        else
                        {
                            // Only screen keypad buttons of the Keypad type count. Buttons of
                            // other types with the same code do not block the deletion.
                            List<ScrKeypad> keypads = ScreenKeypadsRepository.GetAll().Where(k => k.Buttons.Any(b => b.ButtonType == (int)ScrKeypadButton.Types.Keypad && b.KeyCode == button.KeyCode)).ToList();
                            if (keypads.Count > 0)
                            {
                                response.Status = -5;
                                response.Message = "Keypad button is used by custom keypads: ";

                                response.ClientMessage = new List<MessageToTranslate>();
                                response.AddMessagePart(new MessageToTranslate("csm_keypad_button_is_used_by_custom_keypads"));
                                response.AddMessagePart(new MessageToTranslate(string.Join(", ", keypads.Select(k => k.KeypadName))));
                            }
                            else
                            {
                                // Delete all existing keypad button text
                                List<KeypadButtonText> kbt = TimetablesRepository.GetKeypadButtonTextsForButton(request.Id);
                                // Texts are removed before the button they belong to. A null or
                                // empty list skips the loop.
                                if (kbt != null && kbt.Count > 0)
                                {
                                    foreach (KeypadButtonText kt in kbt)
                                    {
                                        TimetablesRepository.DeleteKeypadButtonText(kt.Id);
                                    }
                                }

                                TimetablesRepository.DeleteKeypadButton(request.Id);
                                SaveTraceMessage(ServiceIds.DeleteKeypadButton, TraceAction.Delete, typeof(KeypadButton), request.Id, "Deleted keypad button with id: " + request.Id);
                            }
                        }
                    }
                    else
                    {
                        response.Status = -1;
                        response.Message = "Keypad button not found.";

                        response.ClientMessage = new List<MessageToTranslate>();
                        response.AddMessagePart(new MessageToTranslate("csm_keypad_button_not_found"));
                    }
                }
                catch (CodeksACLException)
                {
                    response.KeypadButtons = new List<KeypadButton>();
                }

                return response;
            }
        }

        #endregion

        #region LCD Screen

        /// <summary>
        /// Returns every keypad button text for all buttons. It performs no rights check and
        /// returns an empty list on CodeksACLException.
        /// </summary>
        [HttpPost, Route("/access/timetables/getkeypadbuttontexts")]
        public KeypadButtonResponse GetKeypadButtonTexts(KeypadButtonRequest request)
        {
            using (LockManager.Locker.UpgradableReadLock())
            {
                KeypadButtonResponse response = new KeypadButtonResponse();

                try
                {
                    response.KeypadButtonTexts = TimetablesRepository.GetKeypadButtonTexts();
                    SaveTraceMessage(ServiceIds.GetKeypadButtonTexts, TraceAction.Read, typeof(KeypadButtonText), 0, "Got keypad button texts");
                }
                catch (CodeksACLException)
                {
                    response.KeypadButtonTexts = new List<KeypadButtonText>();
                }

                return response;
            }
        }

        /// <summary>
        /// Requires license 5 and an admin session, checked through HasLicenseAndSession, plus the
        /// Read right. It returns the interval options keyed by ToString and the content options
        /// keyed by DeclaredName, as key-value lists in repository order.
        /// </summary>
        [HttpPost, Route("/access/timetables/GetLcdLineContentOptionsData")]
        public LcdLinesContentResponse GetLcdLineContentOptionsData()
        {
            using (LockManager.Locker.UpgradableReadLock())
            {
                LcdLinesContentResponse response = new LcdLinesContentResponse();
                if (!HasLicenseAndSession(response))
                {
                    return response;
                }
                List<AdminRight> rights = new List<AdminRight>
                {
                    new AdminRight(AdminRight.ObjectTypeEnum.Timetables, AdminRight.ActionsEnum.Read, AdminRight.MenuActions.Timetables.ToString())
                };

                if (!checkAdminAnyRights(rights))
                {
                    InsufficientTimetablesRights(ref response, AdminRight.ObjectTypeEnum.Timetables, AdminRight.ActionsEnum.Read, AdminRight.MenuActions.Timetables.ToString());
                    return response;
                }
                response.LcdLineContentIntervals = new List<KeyValuePair<string, LcdLineContentInterval>>();
                foreach (var item in SettingsRepository.GetLcdLineContentIntervalValues())
                {
                    KeyValuePair<string, LcdLineContentInterval> keyValue = new KeyValuePair<string, LcdLineContentInterval>(item.ToString(), item);
                    response.LcdLineContentIntervals.Add(keyValue);
                }
                response.LcdLineContentOptions = new List<KeyValuePair<string, LcdLineContent>>();
                foreach (var item in SettingsRepository.GetLcdLineContentValues())
                {
                    KeyValuePair<string, LcdLineContent> keyValue = new KeyValuePair<string, LcdLineContent>(item.DeclaredName(), item);
                    response.LcdLineContentOptions.Add(keyValue);
                }


                SaveTraceMessage(ServiceIds.GetLcdLineContentData, TraceAction.Read, typeof(LcdLineContent));
                return response;
            }
        }

        /// <summary>
        /// Uses the same license, session and Read-right gate as GetLcdLineContentOptionsData, then
        /// returns every stored LcdLinesContent.
        /// </summary>
        [HttpPost, Route("/access/timetables/GetLcdLinesContents")]
        public LcdLinesContentResponse GetLcdLinesContents()
        {
            using (LockManager.Locker.UpgradableReadLock())
            {
                LcdLinesContentResponse response = new LcdLinesContentResponse();
                if (!HasLicenseAndSession(response))
                {
                    return response;
                }
                List<AdminRight> rights = new List<AdminRight>
                {
                    new AdminRight(AdminRight.ObjectTypeEnum.Timetables, AdminRight.ActionsEnum.Read, AdminRight.MenuActions.Timetables.ToString())
                };

                if (!checkAdminAnyRights(rights))
                {
                    InsufficientTimetablesRights(ref response, AdminRight.ObjectTypeEnum.Timetables, AdminRight.ActionsEnum.Read, AdminRight.MenuActions.Timetables.ToString());
                    return response;
                }
                response.LcdLinesContent = TimetablesRepository.GetLcdLinesContents();

                SaveTraceMessage(ServiceIds.GetLcdLinesContents, TraceAction.Read, typeof(LcdLinesContent));
                return response;
            }
        }

        /// <summary>
        /// Saves one LcdLinesContent. Id 0 means create, which needs the Create right and is traced
        /// as Create. Any other Id needs Update and is traced as Update. The work runs inside a
        /// database transaction that is committed only after both the save and the trace, so early
        /// returns leave it uncommitted.
        /// </summary>
        [HttpPost, Route("/access/timetables/SaveLcdLinesContent")]
        public LcdLinesContentResponse SaveLcdLinesContent(LcdLinesContentRequest request)
        {
            using (LockManager.Locker.WriteLock())
            {
                // The transaction is opened inside the write lock, so the lock is held until the
                // transaction is disposed.
                using (DAL.FentevoTransaction transaction = DAL.DBManager.dbHelper.BeginTransaction())
                {
                    LcdLinesContentResponse response = new LcdLinesContentResponse();
                    if (!HasLicenseAndSession(response))
                    {
                        return response;
                    }
                    TraceAction traceAction;
                    AdminRight.ActionsEnum adminRightAction;
                    // The required right depends on whether this is a create or an update, so a
                    // user with only the Update right cannot create new content.
                    if (request.LcdLinesContent.Id == 0)
                    {
                        traceAction = TraceAction.Create;
                        adminRightAction = AdminRight.ActionsEnum.Create;
                    }
                    else
                    {
                        traceAction = TraceAction.Update;
                        adminRightAction = AdminRight.ActionsEnum.Update;
                    }
                    List<AdminRight> rights = new List<AdminRight>
                    {
                        new AdminRight(AdminRight.ObjectTypeEnum.Timetables, adminRightAction, AdminRight.MenuActions.Timetables.ToString())
                    };

                    if (!checkAdminAnyRights(rights))
                    {
                        InsufficientTimetablesRights(ref response, AdminRight.ObjectTypeEnum.Timetables, adminRightAction, AdminRight.MenuActions.Timetables.ToString());
                        return response;
                    }

                    int id = TimetablesRepository.SaveLcdLinesContent(request.LcdLinesContent);
                    // The response carries a single LcdLinesContent holding only the saved id, not
                    // the saved data.
                    response.LcdLinesContent = new List<LcdLinesContent>() { new LcdLinesContent() { Id = id } };
                    SaveTraceMessage(ServiceIds.SaveLcdLineContent, traceAction, typeof(LcdLinesContent));
                    transaction.Commit();
                    return response;
                }
            }
        }

        /// <summary>
        /// Deletes an LcdLinesContent inside a transaction, behind the license, session and
        /// Delete-right gates. It is refused with -4 while any timetable references the content.
        /// The refusal message lists those timetable names on separate lines, using newline parts
        /// flagged as translated.
        /// </summary>
        [HttpPost, Route("/access/timetables/DeleteLcdLinesContent")]
        public LcdLinesContentResponse DeleteLcdLinesContent(LcdLinesContentRequest request)
        {
            using (LockManager.Locker.WriteLock())
            {
                using (DAL.FentevoTransaction transaction = DAL.DBManager.dbHelper.BeginTransaction())
                {
                    LcdLinesContentResponse response = new LcdLinesContentResponse();
                    if (!HasLicenseAndSession(response))
                    {
                        return response;
                    }
                    List<AdminRight> rights = new List<AdminRight>
                    {
                        new AdminRight(AdminRight.ObjectTypeEnum.Timetables, AdminRight.ActionsEnum.Delete, AdminRight.MenuActions.Timetables.ToString())
                    };
                    if (!checkAdminAnyRights(rights))
                    {
                        InsufficientTimetablesRights(ref response, AdminRight.ObjectTypeEnum.Timetables, AdminRight.ActionsEnum.Delete, AdminRight.MenuActions.Timetables.ToString());
                        return response;
                    }
                    List<Timetable> timetables = TimetablesRepository.GetTimetablesWithLcdLinesContent(request.LcdLinesContent.Id);
                    if (timetables.Count > 0)
                    {
                        response.Status = -4;
                        response.ClientMessage = new List<MessageToTranslate>();
                        response.AddMessagePart(new MessageToTranslate("ta_display_cannot_be_deleted_used_on"));
                        foreach (var timetable in timetables)
                        {
                            response.AddMessagePart(new MessageToTranslate(Environment.NewLine, isTranslated: true));
                            response.AddMessagePart(new MessageToTranslate(timetable.Name, isTranslated: true));
                        }
                        return response;
                    }

                    TimetablesRepository.DeleteLcdLinesContent(request.LcdLinesContent.Id);

                    SaveTraceMessage(ServiceIds.DeleteLcdLineContent, TraceAction.Delete, typeof(LcdLinesContent));
                    transaction.Commit();
                    return response;

                }
            }
        }

        #endregion

        /// <summary>
        /// Each response type has its own rights-failure code: -20 for timetable responses, -6 for
        /// keypad responses and -3 for LCD responses. All three build the same plain English
        /// message and set Translated to true.
        /// </summary>
        private void InsufficientTimetablesRights(ref TimetablesServiceResponse r, AdminRight.ObjectTypeEnum type, AdminRight.ActionsEnum action, string id)
        {
            r.Status = -20;
            var message = "User does not have required right " + action + " on object " + type + " [" + id + "]";
            r.Message = message;
            r.Translated = true;
        }

        /// <summary>
        /// The keypad response uses -6, which differs from the -3 meaning code-taken in
        /// SaveKeypadButton.
        /// </summary>
        private void InsufficientTimetablesRights(ref KeypadButtonResponse r, AdminRight.ObjectTypeEnum type, AdminRight.ActionsEnum action, string id)
        {
            r.Status = -6;
            var message = "User does not have required right " + action + " on object " + type + " [" + id + "]";
            r.Message = message;
            r.Translated = true;
        }

        /// <summary>
        /// For LCD responses -3 is used, while -1 and -2 are taken by HasLicenseAndSession.
        /// </summary>
        private void InsufficientTimetablesRights(ref LcdLinesContentResponse r, AdminRight.ObjectTypeEnum type, AdminRight.ActionsEnum action, string id)
        {
            r.Status = -3;
            var message = "User does not have required right " + action + " on object " + type + " [" + id + "]";
            r.Message = message;
            r.Translated = true;
        }

        /// <summary>
        /// The license is checked first (-1), with a key message for the client to translate. The
        /// session comes second and must exist and be of type Admin (-2). Only the LCD endpoints
        /// call this method.
        /// </summary>
        private bool HasLicenseAndSession(LcdLinesContentResponse response)
        {
            if (!CodeksConfigManager.haveLicense(5))
            {
                response.Status = -1;
                response.Message = "csm_you_do_not_have_license_for_this_product";
                response.Translated = false;
                return false;
            }
            if (this.sessionData == null || this.sessionData.SessionType != SessionTypes.Admin)
            {
                response.Status = -2;
                response.Message = "Invalid session";
                return false;
            }

            return true;
        }
    }
}
