/*
 * Serves the lunch app's HTTP POST endpoints: recording served meals, listing menus, schedules,
 * intervals and location settings, placing or toggling a user's order, managing guest visitors and
 * their meals, listing users who can order lunch, bulk meal changes and per-user default meals.
 * Each action reads the session type (Admin or User) to decide which user id it acts on and which
 * rights object it checks. SaveServedLunch and OrderMenu take the write lock of LockManager.Locker
 * around their changes, and several queries take a read or upgradable read lock on it. OrderMenu
 * builds its reply by calling GetOrderedMenuIds once its write lock is released. Most actions
 * write an IN and an OUT log message around their work.
 */
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.Application.Repositories.Lunch;
using Fentevo.Application.Repositories.TA;
using Fentevo.Application.TA;
using Fentevo.Domain;
using static Fentevo.Domain.AdminRight;
using Fentevo.Domain.Lunch;
using Fentevo.Domain.TA;
using Fentevo.DomainMapper;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Translations;
using Fentevo.FentevoLib.Utils;
using Fentevo.Rest.Controllers;
using Fentevo.Rest.Services.Timetables;
using Fentevo.Rest.Shared.Responses;
using PelmeRia;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Fentevo.Rest.Services.Apps.Lunch
{
    /// <summary>
    /// Controller with no fields of its own: every action works through repository calls and the
    /// session data, ACL objects, logger and trace helper it uses from its base class, so each
    /// request is handled independently.
    /// </summary>
    [ApiController]    
    public class LunchController : FentevoWebApiControllerBase
    {
        /// <summary>
        /// Passes the controller's own type and the HTTP context accessor to the base constructor,
        /// which the session and logging members used below rely on.
        /// </summary>
        public LunchController(IHttpContextAccessor httpContextAccessor) : base(typeof(LunchController), httpContextAccessor) { }

        [HttpPost]
        [Route("apps/lunch/saveservedlunch")]
        public LunchMenuServedResponse SaveServedLunch(LunchMenuServedRequest request)
        {
            // Marks entry into the batch save of served meals; the matching OUT message is written
            // only if the whole method runs through.
            log.LogMessage(Message.SERVICE_CALL_START, "IN", "", "SaveServedLunch");

            LunchMenuServedResponse response = new LunchMenuServedResponse();

            // The write lock is held across the whole batch, so all items are matched and saved
            // under one lock. Errors are caught per item inside the loop, so one failing item does
            // not stop the rest of the batch.
            using (LockManager.Locker.WriteLock())
            {
                // Settings are fetched once with place argument 0 and reused for every item's
                // event-place lookup below, instead of querying them once per served lunch.
                List<Domain.Setting> lunchSettings = Application.Repositories.Lunch.LunchLocationRepository.GetLunchLocationSettings(0);
                // Captured once, so every hardware event created by this call is constructed with
                // the same timestamp.
                DateTime now = DateTime.Now;
                foreach (LunchMenuServedData servedLunch in request.ServedLunches)
                {
                    // An interval id of 0 is replaced in the request item itself with
                    // TASettings.IntervalSysLunchUndefined.Id, so the lookup, the new record and
                    // the save below all use that interval instead of 0.
                    if (servedLunch.IntervalId == 0)
                    {
                        servedLunch.IntervalId = TASettings.IntervalSysLunchUndefined.Id;
                    }
                    LunchUserSelectedMeal orderedMenu;
                    try
                    {
                        // VisitorId 0 means an employee's meal, looked up by user id; any other
                        // value is a guest meal, looked up by visitor id. Both lookups use the
                        // served date with its time stripped, the interval and the place.
                        if (servedLunch.VisitorId == 0)
                        {
                            orderedMenu = LunchUserSelectedMealsRepository.Get(servedLunch.UserId, servedLunch.TimeServed.Date, servedLunch.IntervalId, servedLunch.PlaceId);
                        }
                        else
                        {
                            orderedMenu = LunchUserSelectedMealsRepository.GetGuestLunch(servedLunch.VisitorId, servedLunch.TimeServed.Date, servedLunch.IntervalId, servedLunch.PlaceId);
                        }
                    }
                    catch
                    {
                        // Any exception from the lookup is reported as a duplicate match. The
                        // item's CacheId is still added to SavedIds, so the client sees it as
                        // handled although no record was written for it.
                        string log = "2 or more lunches found for userId:" + servedLunch.UserId.ToString() + ", interval:" + servedLunch.IntervalId.ToString() + ", date:" + servedLunch.TimeServed.Date.ToShortDateString();
                        this.log.LogMessage(Message.SERVICE_ERROR, log, "");
                        response.SavedIds.Add(servedLunch.CacheId);
                        continue;
                    }

                    try
                    {
                        // No existing order means the meal was served without one, so a new record
                        // is built with ChangeType NewLunch; guest fields are filled only when a
                        // visitor id is present, otherwise the record keeps its default user type.
                        if (orderedMenu == null)
                        {
                            orderedMenu = new LunchUserSelectedMeal();
                            orderedMenu.UserId = servedLunch.UserId;
                            if (servedLunch.VisitorId != 0)
                            {
                                orderedMenu.VisitorId = servedLunch.VisitorId;
                                orderedMenu.UserType = LunchUserSelectedMeal.LunchUserType.Guest;
                            }

                            orderedMenu.Date = servedLunch.TimeServed.Date;
                            orderedMenu.IntervalId = servedLunch.IntervalId;
                            orderedMenu.ChangeType = LunchUserSelectedMeal.LunchUserChangeType.NewLunch;
                        }

                        // Served time and place always come from the request, overwriting whatever
                        // the existing order had.
                        orderedMenu.TimeServed = servedLunch.TimeServed;

                        orderedMenu.PlaceId = servedLunch.PlaceId;

                        // Menu choice, for example: request MenuId 0 and no actual menu yet gives
                        // ActualMenuId = ordered menu (say 12); request MenuId 7 gives 7 whatever
                        // was ordered; request MenuId 0 with an actual menu of 5 already stored
                        // keeps 5. All three branches mark the record Served.
                        if (servedLunch.MenuId == 0 && orderedMenu.ActualMenuId == 0)
                        {
                            orderedMenu.ActualMenuId = orderedMenu.OrderedMenuId;
                            orderedMenu.Status = LunchUserSelectedMeal.LunchStatus.Served;
                        }
                        else if (servedLunch.MenuId > 0)
                        {
                            orderedMenu.ActualMenuId = servedLunch.MenuId;
                            orderedMenu.Status = LunchUserSelectedMeal.LunchStatus.Served;
                        }
                        else
                        {
                            orderedMenu.Status = LunchUserSelectedMeal.LunchStatus.Served;
                        }

                        // The record is saved, logged and traced only when it carries a non-zero
                        // interval; the event step below and the CacheId report still run when it
                        // does not.
                        if (orderedMenu.IntervalId != 0)
                        {
                            LunchUserSelectedMealsRepository.Save(orderedMenu);
                            log.LogMessage(Message.SERVICE_CALL_START, "Saved lunch", "", "SaveServedLunch", null, 5);
                            // The trace text holds both the ordered and the actual menu ids, so a
                            // served meal that differs from the order can be seen in the trace.
                            SaveTraceMessage(ServiceIds.AppsLunchController_SaveServedLunch, TraceAction.Served, typeof(User), orderedMenu.UserId, "Saved lunch with Id's (" + orderedMenu.OrderedMenuId.ToString() + ", " + orderedMenu.ActualMenuId.ToString() + ") for day " + orderedMenu.Date.ToShortDateString());
                        }

                        // An attendance event is generated only for places with a matching
                        // setting. The key is built from the place id and the enum name, for
                        // example place 3 gives "LunchPlace3-GenerateTaEventPlaceId"; the
                        // setting's value is the id of the place the event is booked on.
                        if (servedLunch.PlaceId > 0)
                        {
                            string keyName = "LunchPlace" + servedLunch.PlaceId.ToString() + "-" + LunchPlaceSetting.SettingKey.GenerateTaEventPlaceId.ToString();
                            Setting genTaPlace = lunchSettings.FirstOrDefault(s => s.Key == keyName);
                            if (genTaPlace != null)
                            {
                                int placeId;
                                // A value that does not parse as an integer only writes a debug
                                // log entry; the meal stays saved and its CacheId is still
                                // reported.
                                if(int.TryParse(genTaPlace.Value, out placeId))
                                {
                                    Domain.Place realPlace = PlacesRepository.GetPlace(placeId);
                                    // If the configured target place is missing, no event is
                                    // created, but the served meal has already been saved above
                                    // and its CacheId is still reported.
                                    if(realPlace == null)
                                    {
                                        log.LogMessage(Message.SERVICE_ERROR, "Place for served lunch TA event doesn't exist: " + servedLunch.PlaceId.ToString() + ", event not generated", "", "SaveServedLunch", null, -1);
                                    }
                                    else
                                    {
                                        // The event is built as an unconfirmed entry that needs no
                                        // confirmation, carrying the request's card as its token,
                                        // the caller's remote IP address and the target place's
                                        // name and time zone data.
                                        HardwareEvent taEvent = new HardwareEvent(now);
                                        taEvent.IPAddress = RemoteIpAddress;
                                        taEvent.RequireConfirmation = false;
                                        taEvent.Confirmed = false;
                                        taEvent.ConfirmedByAdminId = 0;
                                        taEvent.UserId = servedLunch.UserId;
                                        // Username stays null when the user id is not found,
                                        // thanks to the null-conditional access; the event is
                                        // still sent.
                                        taEvent.Username = UsersRepository.GetUser(servedLunch.UserId)?.LastAndFirstName;
                                        taEvent.UserToken = servedLunch.Card;
                                        taEvent.UserTokenProtected = taEvent.UserToken;
                                        taEvent.UserTokenType = UserIDType.KEY;
                                        taEvent.PlaceId = placeId;
                                        TimeZoneInfo tzInfo = TimeZonesRepository.GetTimeZoneInfo(realPlace);
                                        taEvent.PlaceName = realPlace.GetFullName();
                                        taEvent.HasTZOffset = true;
                                        taEvent.UTCOffset = FentevoEvent.GetUTCOffset(tzInfo, taEvent.EventTime);
                                        taEvent.DSTDelta = FentevoEvent.GetDSTDelta(tzInfo, taEvent.EventTime);
                                        // The event is recorded as an Entry event with source
                                        // ES_LUNCH_SERVED.
                                        taEvent.EventId = (int)EventNumbers.Entry;
                                        // The event time is replaced by the served time rounded to
                                        // whole seconds, overwriting the time given to the
                                        // constructor.
                                        taEvent.EventTime = DateTimeUtils.RoundTimeToSeconds(servedLunch.TimeServed);
                                        taEvent.EventSource = EventSource.ES_LUNCH_SERVED;

                                        // The event is handed to the shared hardware manager
                                        // instance while the controller's write lock is still
                                        // held.
                                        HardwareManager.Instance.AddHardwareEvent(taEvent);
                                    }
                                }
                                else
                                    log.LogMessage(Message.SERVICE_ERROR_DEBUG, "Unable to parse generateTaEventPlaceId: " + genTaPlace.Key + " " + genTaPlace.Value, "", "SaveServedLunch", null, 0);
                            }
                        }

                        // The CacheId is reported only after the save and the event step both
                        // finish without an exception; an item that throws is logged by the catch
                        // below and left out of SavedIds.
                        response.SavedIds.Add(servedLunch.CacheId);
                    }
                    catch (Exception excp)
                    {
                        // Errors are logged with the exception and the loop moves on to the next
                        // served lunch.
                        log.LogMessage(Message.SERVICE_ERROR_DEBUG, "Unexpected error saving lunch", "", "SaveServedLunch", excp, 0);
                    }
                }
            }

            log.LogMessage(Message.SERVICE_CALL_START, "OUT", "", "SaveServedLunch");

            return response;
        }

        [HttpPost]
        [Route("apps/lunch/getmenues")]
        public LunchGetMenuesResponse GetMenues(LunchGetMenuesRequest request)
        {
            log.LogMessage(Message.SERVICE_CALL_START, "IN", "", "GetMenues");

            LunchGetMenuesResponse response = new LunchGetMenuesResponse();
            using (LockManager.Locker.ReadLock())
            {
                // Admins get the menus for their own admin id (0 when the session has no admin
                // object) with the last flag true; users get id 0 with the flag false. For any
                // other session type Menus keeps the value the response was constructed with.
                if (sessionData.SessionType == SessionTypes.Admin)
                {
                    var admin = sessionData.Admin;
                    int aid = 0;
                    if(admin != null)
                    {
                        aid = admin.Id;
                    }
                    response.Menus = LunchMenuRepository.GetLunchMenus(aid, request.PlaceId, request.DateFrom, request.DateTo, true);
                }
                else if (sessionData.SessionType == SessionTypes.User)
                {
                    response.Menus = LunchMenuRepository.GetLunchMenus(0, request.PlaceId, request.DateFrom, request.DateTo, false);
                }
            }

            log.LogMessage(Message.SERVICE_CALL_START, "OUT", "", "GetMenues");

            return response;
        }

        [HttpPost]
        [Route("apps/lunch/getorderedmenuids")]
        public LunchGetOrderedMenuIdsResponse GetOrderedMenuIds(LunchGetMenuesRequest request)
        {
            log.LogMessage(Message.SERVICE_CALL_START, "IN", "", "GetOrderedMenuIds");

            LunchGetOrderedMenuIdsResponse response = new LunchGetOrderedMenuIdsResponse();
            int userId = 0;
            // Admins may query any user through request.UserId, users only themselves; any other
            // session, or a user session without a user object, queries user id 0.
            if (sessionData.SessionType == SessionTypes.Admin)
            {
                userId = request.UserId;
            }
            else if (sessionData.SessionType == SessionTypes.User)
            {
                if(sessionData.User != null)
                {
                    userId = sessionData.User.Id;
                }
            }

            using (LockManager.Locker.ReadLock())
            {
                List<LunchUserSelectedMeal> userMeals;
                // VisitorId 0 reads the user's own orders; any other value reads that guest's
                // orders through the guest repository, and the user id is then not used.
                if (request.VisitorId == 0)
                {
                    userMeals = LunchUserSelectedMealsRepository.GetOrderedMenues(userId, request.DateFrom, request.DateTo);
                }
                else
                {
                    userMeals = LunchGuestsRepository.GetGuestOrderedMenues(request.VisitorId, request.DateFrom, request.DateTo);
                }

                // Ordered and actual menu ids are merged and de-duplicated so all menus are
                // fetched in one call, for example ordered {4, 5} and actual {5, 9} give {4, 5,
                // 9}. Ids of 0 are dropped, and the fetch is skipped when nothing is left.
                List<int> orderedIds = (from om in userMeals where om.OrderedMenuId > 0 select om.OrderedMenuId).ToList();
                List<int> actualIds = (from om in userMeals where om.ActualMenuId > 0 select om.ActualMenuId).ToList();
                List<int> allIds = orderedIds.Concat(actualIds).ToList();
                allIds = allIds.Distinct().ToList();

                List<LunchMenu> menus = new List<LunchMenu>();
                if (allIds.Count > 0)
                    menus = LunchMenuRepository.GetMenusByIds(allIds);

                foreach (LunchUserSelectedMeal orderedMenu in userMeals)
                {
                    // Ordered and cancelled records report the ordered menu id; served records
                    // report the actual menu id. Records with any other status are left out. The
                    // group id stays 0 when the menu id is 0 or the menu was not found.
                    if (orderedMenu.Status == LunchUserSelectedMeal.LunchStatus.Ordered || orderedMenu.Status == LunchUserSelectedMeal.LunchStatus.Cancelled)
                    {
                        int menuGroupId = 0;
                        if (orderedMenu.OrderedMenuId > 0)
                        {
                            LunchMenu menu = menus.FirstOrDefault(omo => omo.Id == orderedMenu.OrderedMenuId);
                            if (menu != null)
                            {
                                menuGroupId = menu.MenuGroupId;
                            }
                        }
                        response.OrderedMenuIds.Add(new LunchGetOrderedMenuIdData(orderedMenu.OrderedMenuId, menuGroupId, orderedMenu.Date, orderedMenu.ScheduleId, orderedMenu.IntervalId, (int)orderedMenu.Status));
                    }
                    else if (orderedMenu.Status == LunchUserSelectedMeal.LunchStatus.Served)
                    {
                        int menuGroupId = 0;
                        if (orderedMenu.ActualMenuId > 0)
                        {
                            LunchMenu menu = menus.FirstOrDefault(omo => omo.Id == orderedMenu.ActualMenuId);
                            if (menu != null)
                            {
                                menuGroupId = menu.MenuGroupId;
                            }
                        }
                        response.OrderedMenuIds.Add(new LunchGetOrderedMenuIdData(orderedMenu.ActualMenuId, menuGroupId, orderedMenu.Date, orderedMenu.ScheduleId, orderedMenu.IntervalId, (int)orderedMenu.Status));
                    }

                }
            }

            log.LogMessage(Message.SERVICE_CALL_START, "OUT", "", "GetOrderedMenuIds");

            return response;
        }

        [HttpPost]
        [Route("apps/lunch/getplaceintervals")]
        public IntervalsListLunchServiceResponse GetPlaceIntervals(LunchGetLocationIntervalsRequest request)
        {
            log.LogMessage(Message.SERVICE_CALL_START, "IN", "", "GetPlaceIntervals");

            IntervalsListLunchServiceResponse response = new IntervalsListLunchServiceResponse();
            using (LockManager.Locker.ReadLock())
            {
                // Returns the intervals configured for the requested place under a read lock.
                response.Intervals = LunchLocationRepository.GetIntervalsForLocation(request.PlaceId);
            }

            log.LogMessage(Message.SERVICE_CALL_START, "OUT", "", "GetPlaceIntervals");

            return response;
        }

        [HttpPost]
        [Route("apps/lunch/ordermenu")]
        public LunchGetOrderedMenuIdsResponse OrderMenu(LunchMenuOrderRequest request)
        {
            log.LogMessage(Message.SERVICE_CALL_START, "IN", "", "OrderMenu");

            LunchGetOrderedMenuIdsResponse response = new LunchGetOrderedMenuIdsResponse();
            LunchUserSelectedMeal orderedMenu = null;

            // The order's interval is taken from the menu itself; if the menu id is not found, the
            // interval stays 0 and the order goes on with it. A MenuId of 0 or less is rejected at
            // once with status 1.
            int orderForIntervalId = 0;
            if (request.MenuId > 0)
            {
                var menu = LunchMenuRepository.GetLunchMenu(request.MenuId);
                if(menu != null)
                {
                    orderForIntervalId = menu.IntervalId;
                }
            }
            else
            {
                response.Status = 1;
                response.Message = "Neveljavno naročilo, manjka meni";
                return response;
            }

            // Takes the first location setting whose key contains "LimitOneMeal"; the limit is on
            // only when its value is exactly the lower-case string "true". Place 0 skips the
            // lookup and leaves the limit off.
            bool limitOneMealPerDay = false;
            if (request.PlaceId != 0)
            {
                List<Setting> lunchSettings = LunchLocationRepository.GetLunchLocationSettings(request.PlaceId);
                Setting limitOneMeal = lunchSettings.FirstOrDefault(lls => lls.Key.Contains("LimitOneMeal"));
                if (limitOneMeal != null)
                {
                    limitOneMealPerDay = limitOneMeal.Value == "true";
                }
            }

            int userId = 0;
            string responseLang = string.Empty;
            // Admins must name a user that GetUserIfSet finds, and replies use the session
            // language. Users order for themselves in their own language. Other session types fall
            // through with user id 0.
            if (sessionData.SessionType == SessionTypes.Admin)
            {
                if(request.UserId <= 0 || UsersRepository.GetUserIfSet(request.UserId) == null)
                {
                    response.Status = 1;
                    response.Message = "Neveljavno naročilo, neznan ali neveljaven uporabnik.";
                    return response;
                }
                userId = request.UserId;
                responseLang = sessionData.Language;
            }
            else if (sessionData.SessionType == SessionTypes.User)
            {
                if(sessionData.User.Id <= 0)
                {
                    response.Status = 1;
                    response.Message = "Neveljavno naročilo, neznan ali neveljaven uporabnik.";
                    return response;
                }
                userId = sessionData.User.Id;
                responseLang = sessionData.User.Language;
            }

            // The user is loaded before any lock is taken; the locks are then taken in a fixed
            // order, the controller's write lock first and then the user's own object write lock.
            var user = UsersRepository.GetUser(userId);

            using (LockManager.Locker.WriteLock())
            {
                using (user.Locker.ObjectWriteLock())
                {
                    // Vmes poišči ali uporabnik na izbran dan ima audit odbnosti, ki prepreči naročanje malice
                    if (user.IsTimeAttendance && CodeksConfigManager.RemoveLunchOrdersOnAbsencePresence)
                    {
                        // Runs only for time-attendance users when
                        // RemoveLunchOrdersOnAbsencePresence is enabled. The first STATISTIC
                        // worktime of the requested day decides: an absence statistic or a
                        // presence-announce statistic rejects the order with status -6 and a
                        // translated message that includes the statistic's name and description.
                        TAWorktimesNavigator navigator = new TAWorktimesNavigator(user.Id, request.Date);
                        if (navigator != null)
                        {
                            var worktimes = navigator.GetWorktimes(new WorktimesRecordType[] { WorktimesRecordType.STATISTIC });
                            Worktime worktime = worktimes?.FirstOrDefault() ?? null;
                            if (worktime != null)
                            {
                                Statistic stat = StatisticsRepository.GetById(worktime.StatId);
                                if (stat != null)
                                {
                                    if (stat.isAbsent)
                                    {
                                        response.Status = -6;
                                        response.Message = TranslationManager.Translate("lunch_can_not_order_on_absence_day", "Can not order lunch on day with absence statistic", responseLang) + ": " + Environment.NewLine + "[" + stat.Name + "] " + stat.Description;
                                        response.Translated = true;
                                        return response;
                                    }
                                    else if (stat.IsPresenceAnnounce)
                                    {
                                        response.Status = -6;
                                        response.Message = TranslationManager.Translate("lunch_can_not_order_on_day_with_presence", "Can not order lunch on day with presence statistic", responseLang) + ": " + Environment.NewLine + "[" + stat.Name + "] " + stat.Description;
                                        response.Translated = true;
                                        return response;
                                    }
                                }
                            }
                        }
                    }


                    // A returned value of DateTime.MinValue means no ordering limit for this place
                    // and interval.
                    DateTime lockedLunchDay = LunchLocationRepository.GetLunchOrderingLimit(request.PlaceId, orderForIntervalId);
                    if (lockedLunchDay > DateTime.MinValue)
                    {
                        DateTime now = DateTime.Now;

                        DateTime orderForDateTime = request.Date;

                        if (lockedLunchDay.TimeOfDay != TimeSpan.Zero) //mogoče je ura zaklenjena, in ne dan -> primerjaj še s trenutno uro
                        {
                            // Example: the lock is day D at 10:00 and the current time is 11:30,
                            // so an order for D becomes D 11:30, which is at or after 10:00 and is
                            // rejected; at 09:00 it would pass. When the lock has no time part,
                            // nothing is added, so D at 00:00 is rejected as well.
                            orderForDateTime = orderForDateTime.Add(new TimeSpan(now.Hour, now.Minute, now.Second));
                        }

                        // Any day before the locked day is rejected, the locked day is rejected
                        // from its locked time on, and later days are accepted; a rejection
                        // returns status -7.
                        if (orderForDateTime.Date < lockedLunchDay.Date || (orderForDateTime.Date == lockedLunchDay.Date && orderForDateTime.TimeOfDay >= lockedLunchDay.TimeOfDay))
                        {
                            response.Status = -7;
                            response.Message = "Cannot order meal in locked period";
                            response.Translated = true;
                            return response;
                        }
                    }

                    // The existing order for this user, day, interval and place is fetched before
                    // the one-meal check, and is the record that is later changed or cancelled.
                    orderedMenu = LunchUserSelectedMealsRepository.Get(userId, request.Date, orderForIntervalId, request.PlaceId);


                    if (limitOneMealPerDay)
                    {
                        // Orders at this place on the same day but in another interval block the
                        // new order with status 4. The message is the translation key itself with
                        // Translated false, so the text is left for the client to translate.
                        List<LunchUserSelectedMeal> lunchMeals = LunchUserSelectedMealsRepository.GetLunchesOnLocationForDay(request.PlaceId, user.Id, request.Date);
                        List<LunchUserSelectedMeal> filteredMeals = lunchMeals.Where(mod => mod.IntervalId != orderForIntervalId).ToList(); // need to filter so you can change the same lunch
                        if (filteredMeals.Count > 0)
                        {
                            response.Status = 4;
                            response.Message = "lunch_daily_meal_already_ordered";
                            response.Translated = false;
                            return response;
                        }
                    }

                    // A new record gets date, user and place here; interval, status, menu,
                    // schedule and change type are set below for both new and existing records.
                    if (orderedMenu == null)
                    {
                        orderedMenu = new LunchUserSelectedMeal();
                        orderedMenu.Date = request.Date;
                        orderedMenu.UserId = userId;
                        orderedMenu.PlaceId = request.PlaceId;
                    }
                    else
                    {
                        // An existing record with an actual menu has already been served, so it is
                        // left unchanged and status 2 is returned.
                        if (orderedMenu.ActualMenuId > 0)
                        {
                            //ne moreš zamenjat menija
                            response.Status = 2;
                            response.Message = "Malica je bila za ta interval že naročena in tudi postrežena.";
                            return response;
                        }
                    }

                    orderedMenu.IntervalId = orderForIntervalId;
                    orderedMenu.Status = LunchUserSelectedMeal.LunchStatus.Ordered;
                    // Ordering the menu that is already ordered acts as a toggle: for example, a
                    // stored 12 with request 12 clears the menu and marks the record Cancelled,
                    // while a request of 15 stores 15 as Ordered.
                    if (orderedMenu.OrderedMenuId == request.MenuId)
                    {
                        orderedMenu.OrderedMenuId = 0;
                        orderedMenu.Status = LunchUserSelectedMeal.LunchStatus.Cancelled;
                    }
                    else
                    {
                        orderedMenu.OrderedMenuId = request.MenuId;
                    }
                    orderedMenu.ScheduleId = request.ScheduleId;
                    // Every save made here marks the change as Canteen and stores the request's
                    // schedule, replacing earlier values on the record.
                    orderedMenu.ChangeType = LunchUserSelectedMeal.LunchUserChangeType.Canteen;

                    LunchUserSelectedMealsRepository.Save(orderedMenu);
                }
            }

            // The reply is rebuilt by GetOrderedMenuIds for the same day, user and place once the
            // write lock has been released, since that method takes its own read lock. UserId must
            // be set here because admin sessions read it from the request, and the default
            // VisitorId of 0 selects the user's own orders.
            LunchGetMenuesRequest orderedMenuIds = new LunchGetMenuesRequest();
            orderedMenuIds.DateFrom = request.Date;
            orderedMenuIds.DateTo = request.Date;
            orderedMenuIds.UserId = userId;
            orderedMenuIds.PlaceId = request.PlaceId;

            // Replaces the response object, so the reply carries the refreshed orders and that
            // method's own status values.
            response = this.GetOrderedMenuIds(orderedMenuIds);

            log.LogMessage(Message.SERVICE_CALL_START, "OUT", "", "OrderMenu");

            return response;
        }

        [HttpPost]
        [Route("apps/lunch/getschedules")]
        public LunchGetSchedulesResponse GetSchedulesForLocation(LunchGetSchedulesRequest request)
        {
            log.LogMessage(Message.SERVICE_CALL_START, "IN", "", "GetSchedulesForLocation");

            LunchGetSchedulesResponse response = new LunchGetSchedulesResponse();

            using (LockManager.Locker.ReadLock())
            {
                // Only the repository read runs under the read lock; the list is then sorted in
                // ascending order of Minutes outside it.
                response.Schedules = LunchSchedulesRepository.GetSchedulesForLocation(request.PlaceId);
            }
            response.Schedules = response.Schedules.OrderBy(s => s.Minutes).ToList();

            log.LogMessage(Message.SERVICE_CALL_START, "OUT", "", "GetSchedulesForLocation");

            return response;
        }

        [HttpPost]
        [Route("apps/lunch/getlunchlocationssettings")]
        public LunchLocationSettingsResponse GetLunchLocationSettings(LunchLocationSettingsRequest request)
        {
            log.LogMessage(Message.SERVICE_CALL_START, "IN", "", "GetLunchLocationSettings");

            LunchLocationSettingsResponse response = new LunchLocationSettingsResponse();

            // Returns the settings of the requested place without taking a lock.
            response.Settings = LunchLocationRepository.GetLunchLocationSettings(request.PlaceId);

            log.LogMessage(Message.SERVICE_CALL_START, "OUT", "", "GetLunchLocationSettings");

            return response;
        }


        [HttpPost]
        [Route("apps/lunch/getlunchlocationmenutypes")]
        public LunchLocationSettingsResponse GetLunchLocationMenuTypes(LunchLocationSettingsRequest request)
        {
            log.LogMessage(Message.SERVICE_CALL_START, "IN", "", "GetLunchLocationMenuTypes");

            LunchLocationSettingsResponse response = new LunchLocationSettingsResponse();

            // Menu types are returned for all places, while menu groups are filtered to the
            // requested place.
            response.MenuTypes = LunchLocationRepository.GetAllMenuTypes();
            response.MenuGrouping = LunchLocationRepository.GetAllMenuGroups().Where(mg => mg.PlaceId == request.PlaceId).ToList();

            log.LogMessage(Message.SERVICE_CALL_START, "OUT", "", "GetLunchLocationMenuTypes");

            return response;
        }

        [HttpPost]
        [Route("apps/lunch/getuserlastorder")]

        public LunchGetUserLastOrderResponse GetUserLastOrder(LunchGetUserLastOrderRequest request)
        {
            log.LogMessage(Message.SERVICE_CALL_START, "IN", "", "GetUserLastOrder");

            LunchGetUserLastOrderResponse response = new LunchGetUserLastOrderResponse();

            // Only user sessions have an id here; any other session asks the repository for user
            // 0. When no order is found, the place, interval and schedule fields keep their
            // defaults.
            int userId = 0;
            if (sessionData.SessionType == SessionTypes.User)
            {
                userId = sessionData.User.Id;
            }

            LunchUserSelectedMeal orderedMenu = LunchUserSelectedMealsRepository.GetUserLastOrder(userId);

            if (orderedMenu != null)
            {
                response.PlaceId = orderedMenu.PlaceId;
                response.IntervalId = orderedMenu.IntervalId;
                response.ScheduleId = orderedMenu.ScheduleId;
            }

            log.LogMessage(Message.SERVICE_CALL_START, "OUT", "", "GetUserLastOrder");

            return response;
        }

        [HttpPost]
        [Route("apps/lunch/getguests")]
        public LunchGuestsResponse GetLunchGuests(LunchGuestsRequest request)
        {
            log.LogMessage(Message.SERVICE_CALL_START, "IN", "", "GetLunchGuests");


            LunchGuestsResponse response = new LunchGuestsResponse();
            // For user sessions the guests belong to the logged-in user; any other session reads
            // guests of owner id 0. Meals and guests are both read for the requested date.
            int visitoid = 0;
            if (sessionData.SessionType == SessionTypes.User)
            {
                visitoid = sessionData.User.Id;
            }

            response.meals = LunchGuestsRepository.GetGuestMeals(visitoid, request.GuestDate);
            response.guests = LunchGuestsRepository.GetUserGuests(visitoid, request.GuestDate);

            log.LogMessage(Message.SERVICE_CALL_START, "OUT", "", "GetLunchGuests");

            return response;
        }



        [HttpPost]
        [Route("apps/lunch/getguestsforlocation")]
        public LunchGuestsResponse GetLunchGuestsForLocation(LunchGuestsRequest request)
        {
            log.LogMessage(Message.SERVICE_CALL_START, "IN", "", "GetLunchGuestsForLocation");

            LunchGuestsResponse response = new LunchGuestsResponse();
            // Meals are filtered by date and place, while the guest list is fetched without any
            // filter from the request.
            response.meals = LunchGuestsRepository.GetGuestMealsForLocation(request.GuestDate, request.PlaceId);
            response.guests = LunchGuestsRepository.GetUserGuestsForLocation();

            log.LogMessage(Message.SERVICE_CALL_START, "OUT", "", "GetLunchGuestsForLocation");

            return response;
        }

        [HttpPost]
        [Route("apps/lunch/addlunchguest")]
        public LunchGuestsResponse AddLunchGuest(LunchGuestsRequest request)
        {
            log.LogMessage(Message.SERVICE_CALL_START, "IN", "", "AddLunchGuest");

            LunchGuestsResponse response = new LunchGuestsResponse();
            int visitoid = 0;

            if (sessionData.SessionType == SessionTypes.User)
            {
                visitoid = sessionData.User.Id;
            }

            Visitor visitor;
            // A new guest needs a first or last name (otherwise status 2) and a selected menu
            // (otherwise status 3) before it is stored with the current user as its owner. A
            // non-zero GuestId reuses that stored visitor instead.
            if (request.GuestId == 0)
            {
                if (string.IsNullOrEmpty(request.Firstname) && string.IsNullOrEmpty(request.Lastname))
                {
                    response.Status = 2;
                    response.Message = "Not enought visitor information. Firstname or Lastname must be entered";
                    return response;
                }

                if (request.MenuId == 0)
                {
                    response.Status = 3;
                    response.Message = "Visitor lunch not selected !";
                    return response;
                }

                visitor = new Visitor();
                visitor.Firstname = request.Firstname;
                visitor.Lastname = request.Lastname;
                visitor.Company = request.Company;
                visitor.IsLunchGuestVisitor = true;
                visitor.IsFrontDeskVisitor = request.IsFrontDeskVisitor;
                visitor.visitoid = visitoid;

                LunchGuestsRepository.AddLunchGuest(visitor);
            }
            else
            {
                visitor = LunchGuestsRepository.GetVisitorById(request.GuestId);
            }

            // The guest's meal is stored with the owner's id as UserId and the guest's id as
            // VisitorId, so it can later be found both through the owner and through the visitor.
            // The visitor's Id is read after AddLunchGuest has returned.
            LunchUserSelectedMeal meal = new LunchUserSelectedMeal();
            meal.Date = request.GuestDate;
            meal.PlaceId = request.PlaceId;
            meal.IntervalId = request.IntervalId;
            meal.ScheduleId = request.ScheduleId;
            meal.OrderedMenuId = request.MenuId;
            meal.UserId = visitoid;
            meal.VisitorId = visitor.Id;
            meal.UserType = LunchUserSelectedMeal.LunchUserType.Guest;
            meal.Status = LunchUserSelectedMeal.LunchStatus.Ordered;

            LunchGuestsRepository.AddLunchGuestMeals(meal);

            // The reply is the owner's refreshed meal and guest lists for the date, so the client
            // can redraw them without another call.
            response.meals = LunchGuestsRepository.GetGuestMeals(visitoid, request.GuestDate);
            response.guests = LunchGuestsRepository.GetUserGuests(visitoid, request.GuestDate);
            log.LogMessage(Message.SERVICE_CALL_START, "OUT", "", "AddLunchGuest");

            return response;
        }


        [HttpPost]
        [Route("apps/lunch/updatelunchguest")]
        public LunchGuestsResponse UpdateLunchGuest(LunchGuestsRequest request)
        {
            LunchGuestsResponse response = new LunchGuestsResponse();

            // Checks run in order: missing id (status 1), unknown visitor (status 4), visitor not
            // owned by the caller (status 5). Non-user sessions compare against owner id 0.
            if (request.GuestId == 0)
            {
                response.Status = 1;
                response.Message = "Invalid Visitor Id not present";
                return response;
            }

            int visitoid = 0;

            if (sessionData.SessionType == SessionTypes.User)
            {
                visitoid = sessionData.User.Id;
            }

            Visitor visitor = LunchGuestsRepository.GetVisitorById(request.GuestId);
            if (visitor == null)
            {
                response.Status = 4;
                response.Message = "Visitor not found in database";
                return response;
            }

            if(visitor.visitoid != visitoid)
            {
                //Imaš pravico samo za svoje goste
                response.Status = 5;
                response.Message = "Selected visitor doesn't belong to current user";
                return response;
            }

            // Names and company are overwritten from the request as they are, empty values
            // included.
            visitor.Firstname = request.Firstname;
            visitor.Lastname = request.Lastname;
            visitor.Company = request.Company;
            LunchGuestsRepository.UpdateLunchGuest(visitor);

            // Only an existing meal on that date is updated; if the guest has none, no meal is
            // created here.
            LunchUserSelectedMeal meal = LunchGuestsRepository.GetVisitorMealForDay(visitor.Id, request.GuestDate);
            if (meal != null)
            {
                meal.PlaceId = request.PlaceId;
                meal.IntervalId = request.IntervalId;
                meal.ScheduleId = request.ScheduleId;
                meal.OrderedMenuId = request.MenuId;
                
                LunchGuestsRepository.UpdateGuestMeal(meal);
            }

            response.meals = LunchGuestsRepository.GetGuestMeals(visitoid, request.GuestDate);
            response.guests = LunchGuestsRepository.GetUserGuests(visitoid, request.GuestDate);

            return response;
        }

        [HttpPost]
        [Route("apps/lunch/removelunchguest")]
        public LunchGuestsResponse RemoveLunchGuest(LunchGuestsRequest request)
        {
            log.LogMessage(Message.SERVICE_CALL_START, "IN", "", "RemoveLunchGuest");

            LunchGuestsResponse response = new LunchGuestsResponse();

            int visitoid = 0;

            if (sessionData.SessionType == SessionTypes.User)
            {
                visitoid = sessionData.User.Id;
            }

            int visitorid = request.GuestId;
            // A missing guest id returns status 1 with a fixed message before anything is read.
            if (visitorid == 0)
            {
                response.Status = 1;
                response.Message = "Gost ni izbran !";
                return response;
            }

            Visitor visitor = LunchGuestsRepository.GetVisitorById(visitorid);
            // The ownership check applies only when the visitor is found; the guest and then its
            // meal for the requested date are deleted after it.
            if (visitor != null && visitor.visitoid != visitoid)
            {
                //Imaš pravico samo za svoje goste
                response.Status = 5;
                response.Message = "Selected visitor doesn't belong to current user";
                return response;
            }
            LunchGuestsRepository.DeleteLunchGuest(visitor);

            LunchUserSelectedMeal meal = LunchGuestsRepository.GetVisitorMealForDay(visitorid, request.GuestDate);
            LunchGuestsRepository.DeleteGuestMeal(meal);

            response.meals = LunchGuestsRepository.GetGuestMeals(visitoid, request.GuestDate);
            response.guests = LunchGuestsRepository.GetUserGuests(visitoid, request.GuestDate);
            log.LogMessage(Message.SERVICE_CALL_START, "OUT", "", "RemoveLunchGuest");

            return response;
        }
        [HttpPost]
        [Route("apps/lunch/getlunchdates")]
        public LunchDaysResponse GetLunchDates(LunchDaysRequest request)
        {
            log.LogMessage(Message.SERVICE_CALL_START, "IN", "", "GetLunchDates");
            LunchDaysResponse response = new LunchDaysResponse();
            // An unknown place returns status 4 and a place that is not a lunch location returns
            // -1, each with an error log entry, before any dates are read.
            Domain.Place locationPlace = PlacesRepository.GetPlace(request.PlaceId);
            if(locationPlace == null)
            {
                response.Status = 4;
                response.Message = "Unknown place";
                
                log.LogMessage(Message.SERVICE_ERROR, "Requested place doesn't exist: " + request.PlaceId.ToString(), "", "GetLunchDates", null, -1);
                return response;
            }
            else
            {
                if(!locationPlace.isLunchLocation)
                {
                    response.Status = -1;
                    response.Message = "Not lunch location";

                    log.LogMessage(Message.SERVICE_ERROR, "Requested place is not lunch location: [" + request.PlaceId.ToString() + "] " + locationPlace.GetFullName(), "", "GetLunchDates", null, -1);
                    return response;
                }
            }
            List<DateTime> lunchDates = Application.Repositories.Lunch.LunchMenuRepository.ShownLunchDates(request.startDate, request.PlaceId);
            int regionId = 0;
            // The place's region is used for the holiday check only when regions are enabled and
            // the place id is positive; otherwise region 0 is passed.
            if (CodeksConfigManager.EnableRegions && request.PlaceId > 0)
            {
                Domain.Place place = PlacesRepository.GetPlace(request.PlaceId);
                regionId = place.RegionId;
            }
            // Holiday dates are a subset of the shown dates, and both lists use the yyyy-MM-dd
            // format, so the client can match them as plain strings.
            foreach (DateTime day in lunchDates)
            {
                if (Application.Repositories.HolidayRepository.IsHoliday(day, regionId))
                {
                    response.HolidayDates.Add(day.ToString("yyyy-MM-dd"));
                }
            }
            foreach (DateTime d in lunchDates)
            {
                response.StringDates.Add(d.ToString("yyyy-MM-dd"));
            }
            log.LogMessage(Message.SERVICE_CALL_START, "OUT", "", "GetLunchDates");
            return response;
        }

        [HttpPost]
        [Route("apps/lunch/getlunchmealoverview")]
        public LunchMealsStatusResponse GetLunchMealOverview(LunchMealsStatusRequest request)
        {
            log.LogMessage(Message.SERVICE_CALL_START, "IN", "", "GetLunchMealOverview");

            LunchMealsStatusResponse response = new LunchMealsStatusResponse();

            // One status entry is built per distinct ordered menu id among the day's orders for
            // this place and interval, so a menu that was only ever served as the actual menu gets
            // no entry of its own.
            List<LunchUserSelectedMeal> orderedMeals = LunchUserSelectedMealsRepository.GetOrderedLunchesForPlace(request.PlaceId, request.IntervalId, request.Date);

            List<LunchMealStatus> statuses = new List<LunchMealStatus>();

            List<int> menuIds = orderedMeals.Select(m => m.OrderedMenuId).Distinct().ToList();

            foreach (int menuId in menuIds)
            {
                LunchMealStatus status = new LunchMealStatus();
                status.MealId = menuId;

                List<LunchUserSelectedMeal> orderedMealsForMenu = orderedMeals.Where(_ => _.OrderedMenuId == menuId).ToList();
                int orderedCount = 0;
                if(orderedMealsForMenu != null)
                    orderedCount = orderedMealsForMenu.Count;

                List<LunchUserSelectedMeal> usedMealsForMenu = orderedMeals.Where(_ => _.ActualMenuId == menuId).ToList();
                int usedCount = 0;
                if(usedMealsForMenu != null)
                    usedCount = usedMealsForMenu.Count();


                // OrderedMeals is the number of orders for the menu, and UsedMeals holds that
                // number minus the orders whose actual menu is the same id. For example, 5 orders
                // of menu 3 with 2 served as menu 3 give OrderedMeals 5 and UsedMeals 3.
                int missingMeals = orderedCount - usedCount;

                status.OrderedMeals = orderedCount;
                status.UsedMeals = missingMeals;

                statuses.Add(status);
            }

            response.MealStatuses = statuses;

            log.LogMessage(Message.SERVICE_CALL_START, "OUT", "", "GetLunchMealOverview");

            return response;
        }

        [HttpPost]
        [Route("apps/lunch/getlunchusers")]
        public LunchUsersResponse GetLunchUsers()
        {
            LunchUsersResponse response = new LunchUsersResponse();

            log.LogMessage(Message.SERVICE_CALL_START, "IN", "", "GetLunchUsers");

            // Users who cannot edit users in general are limited to their allowed departments. The
            // card and name changes below are made on the objects returned by Clone, not on the
            // listed users themselves.
            using (LockManager.Locker.UpgradableReadLock())
            {
                try
                {

                    List<Domain.User> lunchUsers = LunchUsersRepository.GetLunchUsers();

                    bool hasAdminRights = ACL.HasRight(ObjectTypeEnum.User, ActionsEnum.Edit);
                    var allowedDepartments = sessionData.GetAllowedDepartmentIds();
                    if (!hasAdminRights)
                    {
                        lunchUsers = lunchUsers.Where(u => allowedDepartments.Contains(u.DepartmentId)).ToList();
                    }

                    List<Domain.User> finalList = new List<Domain.User>();

                    foreach (Domain.User user in lunchUsers)
                    {
                        finalList.Add(user.Clone());
                    }

                    List<Domain.MinimalUser> finalMinimalList = new List<Domain.MinimalUser>();

                    // For each active visitor of type DB, the matching lunch user takes the card
                    // of the first such record with that id; users with no match keep their own
                    // card.
                    List<Domain.ActiveVisitor> activeVisitors = AddonFrontDeskRepository.GetActiveVisitors();
                    if (activeVisitors != null && activeVisitors.Count > 0)
                    {
                        List<Domain.ActiveVisitor> dbActives = activeVisitors.Where(v => v.VisitorType == ActiveVisitorType.DB).ToList();
                        if (dbActives.Count > 0)
                        {
                            List<int> dbActiveIds = dbActives.Select(v => v.VisitorId).ToList();
                            foreach (int User in dbActiveIds)
                            {
                                List<ActiveVisitor> dbActiveUsers = dbActives.Where(v => v.VisitorId == User).ToList();
                                Domain.User currUser = finalList.FirstOrDefault(au => au.Id == User);
                                if (dbActiveUsers.Count > 0 && currUser != null)
                                {
                                    currUser.Card = dbActiveUsers.FirstOrDefault().Card;
                                }
                            }
                        }
                    }

                    // Card-type users are matched to active Visitor records with a non-empty card
                    // by equal card values; a match replaces the names and, if positive, sets
                    // VisitorId on the single minimal entry built for that user.
                    List<Domain.User> lunchUsersByCardType = finalList.Where(cu => cu.CardType == Domain.UserCardType.Card).ToList();
                    if (lunchUsersByCardType.Count > 0)
                    {
                        List<Domain.ActiveVisitor> virVisits = activeVisitors.Where(v => v.VisitorType == ActiveVisitorType.Visitor && !string.IsNullOrEmpty(v.Card)).ToList();
                        foreach (Domain.User visitUser in lunchUsersByCardType)
                        {
                            Domain.ActiveVisitor activeUser = virVisits.FirstOrDefault(tv => tv.Card.Equals(visitUser.Card));
                            if (activeUser != null)
                            {
                                visitUser.Firstname = activeUser.Firstname;
                                visitUser.Lastname = activeUser.Lastname;
                            }

                            Domain.MinimalUser orderUser = LunchUsersRepository.GetMinimalUser(visitUser);
                            if (activeUser != null && activeUser.VisitorId > 0)
                            {
                                orderUser.VisitorId = activeUser.VisitorId;
                            }

                            finalMinimalList.Add(orderUser);
                        }
                    }

                    // Non-card users are expanded through GetMinimalUserListFromUser and added
                    // first; the card-type entries are appended after them.
                    foreach (Domain.User user in finalList.Where(cu => cu.CardType != Domain.UserCardType.Card))
                    {
                        response.Users.AddRange(LunchUsersRepository.GetMinimalUserListFromUser(user));
                    }
                    response.Users.AddRange(finalMinimalList);
                }
                catch (CodeksACLException excp)
                {
                    // An ACL exception is logged and the response is returned with the Users
                    // collected up to that point.
                    log.LogMessage(Message.SERVICE_CALL_START, "Error while checking rights for users", "", "GetLunchUsers", excp);
                }
            }

            log.LogMessage(Message.SERVICE_CALL_START, "OUT", "", "GetLunchUsers");

            return response;
        }

        [HttpPost]
        [Route("apps/lunch/getlunchuserchanges")]
        public LunchUsersResponse GetLunchUserChanges(LunchDaysRequest request)
        {
            LunchUsersResponse response = new LunchUsersResponse();

            log.LogMessage(Message.SERVICE_CALL_START, "IN", "", "GetLunchUserChanges");

            try
            {

                List<Domain.User> lunchUsers = LunchUsersRepository.GetLunchUsers();
                // Same pipeline as GetLunchUsers, but only for users whose LastChange is after
                // request.startDate, and it runs without taking the lock.
                lunchUsers = lunchUsers.Where(au => au.LastChange > request.startDate).ToList();

                bool hasAdminRights = ACL.HasRight(ObjectTypeEnum.User, ActionsEnum.Edit);
                var allowedDepartments = sessionData.GetAllowedDepartmentIds();
                if (!hasAdminRights)
                {
                    lunchUsers = lunchUsers.Where(u => allowedDepartments.Contains(u.DepartmentId)).ToList();
                }

                List<Domain.User> finalList = new List<Domain.User>();

                foreach (Domain.User user in lunchUsers)
                {
                    finalList.Add(user.Clone());
                }

                List<Domain.MinimalUser> finalMinimalList = new List<Domain.MinimalUser>();

                List<Domain.ActiveVisitor> activeVisitors = AddonFrontDeskRepository.GetActiveVisitors();
                if (activeVisitors != null && activeVisitors.Count > 0)
                {
                    List<Domain.ActiveVisitor> dbActives = activeVisitors.Where(v => v.VisitorType == ActiveVisitorType.DB).ToList();
                    if (dbActives.Count > 0)
                    {
                        List<int> dbActiveIds = dbActives.Select(v => v.VisitorId).ToList();
                        foreach (int User in dbActiveIds)
                        {
                            List<ActiveVisitor> dbActiveUsers = dbActives.Where(v => v.VisitorId == User).ToList();
                            Domain.User currUser = finalList.FirstOrDefault(au => au.Id == User);
                            if (dbActiveUsers.Count > 0 && currUser != null)
                            {
                                currUser.Card = dbActiveUsers.FirstOrDefault().Card;
                            }
                        }
                    }
                }

                List<Domain.User> lunchUsersByCardType = finalList.Where(cu => cu.CardType == Domain.UserCardType.Card).ToList();
                if (lunchUsersByCardType.Count > 0)
                {
                    List<Domain.ActiveVisitor> virVisits = activeVisitors.Where(v => v.VisitorType == ActiveVisitorType.Visitor && !string.IsNullOrEmpty(v.Card)).ToList();
                    foreach (Domain.User visitUser in lunchUsersByCardType)
                    {
                        Domain.ActiveVisitor activeUser = virVisits.FirstOrDefault(tv => tv.Card.Equals(visitUser.Card));
                        if (activeUser != null)
                        {
                            visitUser.Firstname = activeUser.Firstname;
                            visitUser.Lastname = activeUser.Lastname;
                        }

                        Domain.MinimalUser orderUser = LunchUsersRepository.GetMinimalUser(visitUser);
                        if (activeUser != null && activeUser.VisitorId > 0)
                        {
                            orderUser.VisitorId = activeUser.VisitorId;
                        }

                        finalMinimalList.Add(orderUser);
                    }
                }

                foreach (Domain.User user in finalList.Where(cu => cu.CardType != Domain.UserCardType.Card))
                {
                    response.Users.AddRange(LunchUsersRepository.GetMinimalUserListFromUser(user));
                }
                response.Users.AddRange(finalMinimalList);
            }
            catch (CodeksACLException excp)
            {
                log.LogMessage(Message.SERVICE_CALL_START, "Error while checking rights for users", "", "GetLunchUserChanges", excp);
            }

            log.LogMessage(Message.SERVICE_CALL_START, "OUT", "", "GetLunchUserChanges");

            return response;
        }

        [HttpPost]
        [Route("Apps/Lunch/GetLunchUsersByRight")]
        public LunchUsersResponse GetLunchUsersByRight()
        {
            LunchUsersResponse response = new LunchUsersResponse();

            log.LogMessage(Message.SERVICE_CALL_START, "IN", "", "GetLunchUsersByRight");

            using (LockManager.Locker.UpgradableReadLock())
            {
                try
                {

                    List<Domain.User> lunchUsers = LunchUsersRepository.GetLunchUsers();

                    bool hasAdminRights = false;
                    List<int> allowedDepartments = new List<int>();

                    // Rights come from the admin ACL or the user ACL on LunchOrders Edit. Any
                    // other session type keeps no right and no departments, so its list ends up
                    // empty.
                    if (CurrentSessionType == SessionTypes.Admin)
                    {
                        hasAdminRights = ACL.HasRight(ObjectTypeEnum.LunchOrders, ActionsEnum.Edit);
                        allowedDepartments = ACL.GetObjectFilterFromRights<Domain.Department>(ObjectTypeEnum.LunchOrders, ActionsEnum.Edit);
                    }
                    else if(CurrentSessionType == SessionTypes.User)
                    {
                        hasAdminRights = userACL.HasRight(ObjectTypeEnum.LunchOrders, ActionsEnum.Edit);
                        allowedDepartments = userACL.GetObjectFilterFromRights<Domain.Department>(ObjectTypeEnum.LunchOrders, ActionsEnum.Edit);
                    }

                    
                    if (!hasAdminRights)
                    {
                        lunchUsers = lunchUsers.Where(u => allowedDepartments.Contains(u.DepartmentId)).ToList();
                    }

                    // Each allowed user may be expanded into several minimal entries by the
                    // repository; no card or visitor merging is done here.
                    foreach (Domain.User user in lunchUsers)
                    {
                        response.Users.AddRange(LunchUsersRepository.GetMinimalUserListFromUser(user));
                    }
                }
                catch (CodeksACLException excp)
                {
                    log.LogMessage(Message.SERVICE_CALL_START, "Error while checking rights for users", "", "GetLunchUsers", excp);
                }
            }

            log.LogMessage(Message.SERVICE_CALL_START, "OUT", "", "GetLunchUsersByRight");

            return response;
        }

        [HttpPost]
        [Route("Apps/Lunch/ChangeSelectedMeals")]
        public LunchGetOrderedMenuIdsResponse ChangeSelectedMeals(LunchMenuOrderRequest request)
        {
            LunchGetOrderedMenuIdsResponse response = new LunchGetOrderedMenuIdsResponse();
            log.LogMessage(Message.SERVICE_CALL_START, "IN", "", "ChangeSelectedMeals");

            using (LockManager.Locker.UpgradableReadLock())
            {
                // The caller must hold LunchChanges Edit for every listed user; otherwise status
                // -5 is returned, and leaving the using block releases the lock.
                if (!HasRightForAllUsers(request.UserIds, ObjectTypeEnum.LunchChanges, ActionsEnum.Edit))
                {
                    response.Status = -5;
                    response.Message = "User doesn't have edit right for one or more users";
                    return response;
                }

                Domain.Place place = PlacesRepository.GetPlace(request.PlaceId);
                List<Domain.Interval> intervals = new List<Domain.Interval>();

                // ChangeAllIntervals takes every interval of the place; otherwise only a positive
                // IntervalId is used. With neither, the list stays empty and nothing is changed,
                // although the response carries no error.
                if (request.ChangeAllIntervals)
                {
                    var routeIntarvals = LunchLocationRepository.GetIntervalsForLocation(request.PlaceId);
                    if(routeIntarvals != null)
                    {
                        intervals.AddRange(routeIntarvals);
                    }
                }
                else if (request.IntervalId > 0)
                {
                    intervals.Add(TimetablesRepository.GetInterval(request.IntervalId));
                }

                foreach (Domain.Interval interval in intervals)
                {
                    // A single day for a single interval applies the request's menu directly; any
                    // date range, or the all-intervals mode, goes through the period change with
                    // the operation type, menu type and menu position instead.
                    if (request.DateFrom.Date == request.DateTo.Date && !request.ChangeAllIntervals)
                    {
                        LunchChangesRepository.ChangeUserLunch(request.DateFrom, place, interval, 0, request.UserIds, request.MenuId, (int)request.ChangeType);
                    }
                    else
                    {
                        LunchChangesRepository.ChangeUserLunchForPeriod(request.DateFrom, request.DateTo, place, interval, 0, request.UserIds, request.OperationType, (int)request.ChangeType, request.LunchMenuTypeId, request.LunchMenuPosition);
                    }
                }
            }

            log.LogMessage(Message.SERVICE_CALL_START, "OUT", "", "ChangeSelectedMeals");

            return response;
        }

        [HttpPost]
        [Route("Apps/Lunch/GetDefaultMealsForUser")]
        public LunchUserDefaultMealsResponse GetDefaultMealsForUser(LunchUserDefaultMealsRequest request)
        {
            LunchUserDefaultMealsResponse response = new LunchUserDefaultMealsResponse();

            log.LogMessage(Message.SERVICE_CALL_START, "IN", "", "GetDefaultMealsForUser");
            int userId = 0;
            // Admins pick the user through the request, users get their own id; an unknown id
            // returns status -1 with a message made of the mm_user key, the literal id text, the
            // csm_does_not_exist key and a newline.
            if (sessionData.SessionType == SessionTypes.Admin)
            {
                userId = request.UserId;
            }
            else if (sessionData.SessionType == SessionTypes.User)
            {
                if(sessionData.User != null)
                {
                    userId = sessionData.User.Id;
                }
            }

            Domain.User user = UsersRepository.GetUser(userId);
            if(user == null)
            {
                response.Status = -1;
                if (response.ClientMessage == null) response.ClientMessage = new List<MessageToTranslate>();
                response.AddMessagePart(new MessageToTranslate("mm_user"));
                response.AddMessagePart(new MessageToTranslate("id = " + userId.ToString(), true));
                response.AddMessagePart(new MessageToTranslate("csm_does_not_exist"));
                response.AddMessagePart(new MessageToTranslate("\n", true));
                return response;
            }

            // The interval ids of all lunch locations are merged without duplicates, for example
            // place 1 with {2, 3} and place 4 with {3, 6} give {2, 3, 6}; only those intervals are
            // returned.
            List<Domain.Place> places = LunchLocationRepository.GetAllLunchLocations();
            List<int> placeIds = places.Select(p => p.Id).ToList();
            List<int> intervalIds = new List<int>();
            Dictionary<int, List<int>> placeIntervalsDict = LunchLocationRepository.GetAllLocationIntervals();
            foreach (var keyVal in placeIntervalsDict)
            {
                if (placeIds.Contains(keyVal.Key))
                {
                    foreach(int value in keyVal.Value)
                    {
                        if(!intervalIds.Contains(value))
                        {
                            intervalIds.Add(value);
                        }
                    }
                }
            }

            List<Domain.Interval> intervals = TimetablesRepository.GetAllIntervals().Where(inter => intervalIds.Contains(inter.Id)).ToList();

            response.Place = places;
            response.Interval = intervals;

            response.LunchUserDefaultMeal = LunchUserDefaultMealRepository.GetDefaultMealsForUser(user.Id);

            List<Domain.Lunch.LunchSchedule> schedules = LunchSchedulesRepository.GetAllSchedules();
            // Schedules and menu groups are limited to lunch locations and their intervals; when a
            // repository returns nothing, the matching response field is left as constructed.
            if (schedules != null && schedules.Count > 0)
            {
                response.Schedule = schedules.Where(schedule => intervalIds.Contains(schedule.IntervalId) && placeIds.Contains(schedule.PlaceId)).ToList();
            }
            var menuGroups = LunchLocationRepository.GetAllMenuGroups();
            if(menuGroups != null && menuGroups.Count > 0)
            {
                response.MenuGroup = menuGroups.Where(mg => placeIds.Contains(mg.PlaceId) && intervalIds.Contains(mg.IntervalId)).ToList();
            }

            List<Domain.Lunch.LunchMenuType> menuTypes = LunchLocationRepository.GetAllMenuTypes();
            if(menuTypes != null && menuTypes.Count > 0)
            {
                response.MenuType = menuTypes;
            }

            log.LogMessage(Message.SERVICE_CALL_START, "OUT", "", "GetDefaultMealsForUser");

            return response;
        }

        [HttpPost]
        [Route("Apps/Lunch/SaveUserDefaultMeals")]
        public LunchUserDefaultMealsResponse SaveUserDefaultMeals(LunchUserDefaultMealsRequest request)
        {
            LunchUserDefaultMealsResponse response = new LunchUserDefaultMealsResponse();
            int userId = 0;
            if (sessionData.SessionType == SessionTypes.Admin)
            {
                userId = request.UserId;
            }
            else if (sessionData.SessionType == SessionTypes.User)
            {
                if(sessionData.User != null)
                {
                    userId = sessionData.User.Id;
                }
            }

            Domain.User user = UsersRepository.GetUser(userId);
            if (user == null)
            {
                response.Status = -1;
                if (response.ClientMessage == null) response.ClientMessage = new List<MessageToTranslate>();
                response.AddMessagePart(new MessageToTranslate("mm_user"));
                response.AddMessagePart(new MessageToTranslate("id = " + userId.ToString(), true));
                response.AddMessagePart(new MessageToTranslate("csm_does_not_exist"));
                response.AddMessagePart(new MessageToTranslate("\n", true));
                return response;
            }

            // The user's defaults are replaced with the request's list, a content trace is
            // written, and the stored defaults are read back so the reply shows what was actually
            // saved.
            LunchUserDefaultMealRepository.UpdateLunchUserDefaultMeals(user.Id, request.DefaultMeals);

            SaveTraceMessage(ServiceIds.AppsLunchController_SaveUserDefaultMeals,
                TraceAction.ManageUserDefaultMeals,
                typeof(Domain.User),
                user.Id,
                string.Empty,
                ServiceTraceTypes.Content);

            response.LunchUserDefaultMeal = LunchUserDefaultMealRepository.GetDefaultMealsForUser(user.Id);

            return response;
        }

        [HttpPost]
        [Route("Apps/Lunch/GetLunchUsersSelectedMeals")]
        public LunchUserSelectedMealsResponse GetLunchUsersSelectedMeals(LunchUserSelectedMealsRequest request)
        {
            LunchUserSelectedMealsResponse response = new LunchUserSelectedMealsResponse();
            // A null or empty user list returns status -1 before any rights are checked.
            if (request.UserIds == null || request.UserIds.Count == 0)
            {
                response.Status = -1;
                response.Message = "No users selected";
                return response;
            }
            else
            {
                bool hasAdminRights = false;
                List<int> allowedDepartments = new List<int>();



                // Rights on LunchOrders Edit come from the admin or user ACL; other session types
                // keep no right and an empty department list.
                if (CurrentSessionType == SessionTypes.Admin)
                {
                    hasAdminRights = ACL.HasRight(ObjectTypeEnum.LunchOrders, ActionsEnum.Edit);
                    allowedDepartments = ACL.GetObjectFilterFromRights<Domain.Department>(ObjectTypeEnum.LunchOrders, ActionsEnum.Edit);
                }
                else if(CurrentSessionType == SessionTypes.User)
                {
                    hasAdminRights = userACL.HasRight(ObjectTypeEnum.LunchOrders, ActionsEnum.Edit);
                    allowedDepartments = userACL.GetObjectFilterFromRights<Domain.Department>(ObjectTypeEnum.LunchOrders, ActionsEnum.Edit);
                }


                List<Domain.User> users = UsersRepository.GetUsers(request.UserIds);
                List<Domain.MinimalUser> filteredUsers = new List<Domain.MinimalUser>();

                // Without full rights, each user outside the allowed departments is named after a
                // single header part, and the method then returns status -2 with no data. Users
                // that are allowed are converted to minimal entries meanwhile.
                if (!hasAdminRights)
                {
                    bool allAllowed = true;
                    foreach(Domain.User user in users)
                    {
                        if(!allowedDepartments.Contains(user.DepartmentId))
                        {
                            if(allAllowed)
                            {
                                allAllowed = false;
                                response.Status = -2;
                                response.ClientMessage = new List<MessageToTranslate>();
                                response.AddMessagePart(new MessageToTranslate("User does not have right for the following users:", true));
                            }
                            response.AddMessagePart(new MessageToTranslate(user.LastAndFirstName, true));
                        }
                        else
                        {
                            filteredUsers.Add(LunchUsersRepository.GetMinimalUser(user));
                        }
                    }

                    if(!allAllowed)
                    {
                        return response;
                    }
                }
                else
                {
                    foreach(Domain.User user in users)
                    {
                        filteredUsers.Add(LunchUsersRepository.GetMinimalUser(user));
                    }
                }

                List<Domain.Place> places = new List<Domain.Place>();
                List<Domain.Interval> intervals = new List<Domain.Interval>();
                List<Domain.Lunch.LunchSchedule> schedules = new List<Domain.Lunch.LunchSchedule>();
                List<Domain.Lunch.LunchUserSelectedMeal> meals = new List<Domain.Lunch.LunchUserSelectedMeal>();
                List<Domain.Lunch.LunchMenu> menus = new List<Domain.Lunch.LunchMenu>();
                
                // Locations are gathered for every requested user id. A place already in the list,
                // as found by List.Contains, is skipped, so its intervals and schedules are read
                // only once; meals are still added for every user.
                foreach (int userId in request.UserIds)
                {
                    List<Domain.Place> workPlaces = LunchLocationRepository.GetUserLunchLocations(userId);

                    foreach (Domain.Place place in workPlaces)
                    {
                        if (places.Contains(place))
                        {
                            continue;
                        }

                        places.Add(place);
                        List<Domain.Interval> workIntervals = LunchLocationRepository.GetIntervalsForLocation(place.Id);
                        foreach (Domain.Interval interval in workIntervals)
                        {
                            if (!intervals.Contains(interval))
                            {
                                intervals.Add(interval);
                            }
                        }

                        List<Domain.Lunch.LunchSchedule> workSchedules = LunchSchedulesRepository.GetSchedulesForLocation(place.Id);
                        foreach (Domain.Lunch.LunchSchedule schedule in workSchedules)
                        {
                            if (!schedules.Contains(schedule))
                            {
                                schedules.Add(schedule);
                            }
                        }
                    }

                    meals.AddRange(LunchUserSelectedMealsRepository.GetOrderedMenues(userId, request.DateFrom, request.DateTo));
                }

                // Only ordered menu ids are used for the menu fetch, passed without removing
                // duplicates or zeros, so menus that appear only as actual menus are not included.
                List<int> ids = meals.Select(m => m.OrderedMenuId).ToList();
                menus = LunchMenuRepository.GetMenusByIds(ids);

                response.Places = places;
                response.Intervals = intervals;
                response.Schedules = schedules;
                response.Users = filteredUsers;
                response.Meals = meals;
                response.Menus = menus;
            }
            return response;
        }

        [HttpPost]
        [Route("Apps/Lunch/GetVisitorSelectedMeals")]
        public LunchUserSelectedMealsResponse GetVisitorSelectedMeals(LunchUserSelectedMealsRequest request)
        {
            LunchUserSelectedMealsResponse response = new LunchUserSelectedMealsResponse();
            // A visitor id of 0 returns status -1; otherwise all of that visitor's meals are
            // returned with no date filter.
            if (request.VisitorId == 0)
            {
                response.Status = -1;
                response.Message = "No visitor selected";
                return response;
            }

            response.Meals = LunchUserSelectedMealsRepository.GetForVisitor(request.VisitorId);

            return response;
        }

        /// <summary>
        /// An empty id list counts as allowed, and a caller with the full right is allowed.
        /// Otherwise each requested id found among the lunch users must be in an allowed
        /// department; ids that are not lunch users are not checked. Session types other than Admin
        /// and User have no right and no departments.
        /// </summary>
        private bool HasRightForAllUsers(List<int> userIds, ObjectTypeEnum right, ActionsEnum action)
        {
            if(userIds.Count == 0) return true;

            bool hasAdminRights = false;
            List<int> allowedDepartments = new List<int>();
            if (CurrentSessionType == SessionTypes.Admin)
            {
                hasAdminRights = ACL.HasRight(right, action);
                allowedDepartments = ACL.GetObjectFilterFromRights<Domain.Department>(right, action);
            }
            else if (CurrentSessionType == SessionTypes.User)
            {
                hasAdminRights = userACL.HasRight(right, action);
                allowedDepartments = userACL.GetObjectFilterFromRights<Domain.Department>(right, action);
            }

            if (hasAdminRights)
                return true;

            List<Domain.User> users = LunchUsersRepository.GetLunchUsers();
            List<Domain.User> filteredUsers = users.Where(au => userIds.Contains(au.Id)).ToList();
            foreach (Domain.User user in filteredUsers)
            {
                if (!allowedDepartments.Contains(user.DepartmentId))
                    return false;
            }
            return true;
        }

    }
}
