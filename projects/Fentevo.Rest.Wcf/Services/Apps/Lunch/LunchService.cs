/*
 * Records served meals, lists menus, intervals, schedules and settings per location, places or
 * toggles a user's meal order, manages a user's lunch guests and their meals, and builds the user
 * lists lunch clients load. Most methods find the acting user in the session: an id from the
 * request for Manual sessions, the session user for Pin sessions. They read and write through
 * static repositories and return a response whose Status and Message report rejected input. Calls
 * that touch shared lunch data run under the inherited Locker's read, upgradable read or write
 * lock. OrderMenu ends by calling GetOrderedMenuIds, so both return the same response shape, and
 * rights checks use ACL for Manual sessions and userACL for Pin sessions.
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
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Translations;
using Fentevo.FentevoLib.Utils;
using PelmeRia;
using PelmeRia.Controllers;
using System;
using System.Collections.Generic;
using System.Linq;
using Fentevo.Rest.Shared.Responses;
using Fentevo.Rest.Services.Timetables;
using static Fentevo.Application.Managers.LockManager;

namespace Fentevo.Rest.Services.Apps.Lunch
{
    /// <summary>
    /// Each public method wraps one service operation and writes IN/OUT entries to the class logger
    /// around its work. It holds no per-call state of its own, apart from the logger. Session data,
    /// locks, ACL objects and RemoteIP come from ServiceBase.
    /// </summary>
    public class LunchService : ServiceBase, ILunchService
    {
        /// <summary>
        /// Logger bound to this class type in the constructor and used by every logged operation
        /// for IN/OUT, warning and error entries.
        /// </summary>
        private IMessageLog log;
        public LunchService()
        {
            log = GetLogger(typeof(LunchService));
        }

		/// <summary>
		/// Upserts one meal record per entry of request.ServedLunches, marks it Served and stamps
		/// TimeServed and PlaceId. It may also queue a hardware entry event for the user.
		/// Everything runs under the write lock, so no concurrent order or read sees a half-updated
		/// batch. The caller learns which entries were handled from SavedIds, which receives the
		/// entry's CacheId both after a normal pass and after a failed lookup. This lets the caller
		/// drop those entries from its cache either way.
		/// </summary>
		public LunchMenuServedResponse SaveServedLunch(LunchMenuServedRequest request)
        {
            log.LogMessage(Message.MessageIn, "IN", "", "SaveServedLunch", null, 10);
			LunchMenuServedResponse resp = new LunchMenuServedResponse();
			using (Locker.WriteLock())
			{
				// Settings are loaded once before the loop with argument 0. Each entry then finds
				// its own place's setting by a key that contains the place id, so the loop makes
				// no settings query per entry.
				List<Setting> allSettings = LunchLocationRepository.GetLunchLocationSettings(0);
				foreach (LunchMenuServedData served in request.ServedLunches)
				{
					// An interval id of 0 is replaced by the system's undefined-lunch interval.
					// The lookup and any new record then use that id rather than 0.
					if (served.IntervalId == 0) served.IntervalId = TASettings.IntervalSysLunchUndefined.Id;
					LunchUserSelectedMeal lunchMenu;
					try
					{
						// Entries with VisitorId 0 belong to an employee and are looked up by user
						// id. Any other VisitorId is treated as a guest lunch and looked up by
						// visitor id instead. Both lookups match on the served date (time
						// stripped), the interval and the place.
						if (served.VisitorId == 0)
							lunchMenu = LunchUserSelectedMealsRepository.Get(served.UserId, served.TimeServed.Date, served.IntervalId, served.PlaceId);
						else
							lunchMenu = LunchUserSelectedMealsRepository.GetGuestLunch(served.VisitorId, served.TimeServed.Date, served.IntervalId, served.PlaceId);
					}
					catch
					{
						// Any exception from either lookup lands here and is logged as a duplicate
						// match. The entry is then reported as saved without any record being
						// changed, so the client will not resend it.
						string msg = $"2 or more lunches found for userId:{served.UserId}" +
									 $", interval:{served.IntervalId}" +
									 $", date:{served.TimeServed.Date.ToShortDateString()}";
						log.LogMessage(Message.MessageWarning, msg, "");

						resp.SavedIds.Add(served.CacheId);
						continue;
					}

					// No existing order for this day, interval and place, so a new record is built
					// from the served data. Guest entries also get VisitorId and the visitor user
					// type. ChangeType is set to Admin because the record comes from the serving
					// side rather than from the user's own order.
					if (lunchMenu == null)
					{
						lunchMenu = new LunchUserSelectedMeal();
						lunchMenu.UserId = served.UserId;
						if (served.VisitorId != 0)
						{
							lunchMenu.VisitorId = served.VisitorId;
							lunchMenu.UserType = LunchUserSelectedMeal.LunchUserType.VisitorUser;
						}
						lunchMenu.Date = served.TimeServed.Date;
						lunchMenu.IntervalId = served.IntervalId;
						lunchMenu.ChangeType = LunchUserSelectedMeal.LunchUserChangeType.Admin;
					}

					lunchMenu.TimeServed = served.TimeServed;
					lunchMenu.PlaceId = served.PlaceId;

					// Picks the actual menu. Take MenuId 0 with no actual menu yet: the ordered
					// menu becomes the actual one, so ordered 12 gives actual 12. A positive
					// MenuId, for example 15, overwrites the actual menu with 15. Any other case
					// keeps the current actual menu. All three branches set the status to Served.
					if (served.MenuId == 0 && lunchMenu.ActualMenuId == 0)
					{
						lunchMenu.ActualMenuId = lunchMenu.OrderedMenuId;
						lunchMenu.Status = LunchUserSelectedMeal.LunchStatus.Served;
					}
					else if (served.MenuId > 0)
					{
						lunchMenu.ActualMenuId = served.MenuId;
						lunchMenu.Status = LunchUserSelectedMeal.LunchStatus.Served;
					}
					else
						lunchMenu.Status = LunchUserSelectedMeal.LunchStatus.Served; 

                    // A record whose IntervalId is still 0 is not saved. Its CacheId is still
                    // added to SavedIds at the end of the pass.
                    if (lunchMenu.IntervalId != 0)
                    {
                        LunchUserSelectedMealsRepository.Save(lunchMenu);

                        log.LogMessage(Message.MessageInformation, "Saved lunch", "", "SaveServedLunch", null, 5);
                        SaveTraceMessage(ServiceIds.LunchService, TraceAction.Edit, typeof(User), lunchMenu.UserId, $"Saved lunch with Id's ({lunchMenu.OrderedMenuId}, {lunchMenu.ActualMenuId}) for day {lunchMenu.Date.ToShortDateString()}");
                    }

                    // Hardware events are only raised for employee entries (UserId above 0) served
                    // at a known place (PlaceId above 0).
                    if (served.UserId > 0 && served.PlaceId > 0)
                    {
                        //get setting for the place from which lunch has been served
                        string keyName = $"LunchPlace{ served.PlaceId.ToString()}-{ LunchPlaceSetting.SettingKey.SendHardwareEvent.ToString()}";
                        Setting setting = allSettings.FirstOrDefault(s => s.Key == keyName);
                        // The setting's value is read as a place id. A missing setting, a
                        // non-numeric value or a value of 0 or below raises no event. Note that
                        // the event is booked on this configured place, not on the served PlaceId.
                        if(int.TryParse(setting?.Value, out int soId) && soId > 0)
                        {
                            User u = UsersRepository.GetUser(served.UserId);
                            Place p = PlacesRepository.GetPlace(soId);
                            // The time zone is resolved for the configured place. The UTC offset
                            // and DST delta below are taken for the served moment, so an entry
                            // served just after a DST change gets the offset valid at that moment.
                            TimeZoneInfo tz = TimeZonesRepository.GetTimeZoneInfo(p);

                            // If the user, the place or its time zone cannot be resolved, the
                            // event is silently skipped and the lunch stays saved.
                            if(u != null && p != null && tz != null)
                            {
                                //Create a HardwareEvent and add to the HardwareManager
                                HardwareEvent ev = new HardwareEvent()
                                {
                                    IPAddress = RemoteIP,
                                    RequireConfirmation = false,
                                    Confirmed = false,
                                    ConfirmedByAdminId = 0,

                                    UserId = served.UserId,
                                    Username = u.LastAndFirstName,

                                    UserToken = served.Card,
                                    UserTokenProtected = served.Card,
                                    UserTokenType = UserIDType.ProximityCard,

                                    PlaceId = p.Id,
                                    PlaceName = p.GetFullName(),

                                    HasTZOffset = true,
                                    UTCOffset = PelmeRia.FentevoEvent.GetUTCOffset(tz, served.TimeServed),
                                    DSTDelta = PelmeRia.FentevoEvent.GetDSTDelta(tz, served.TimeServed),

                                    EventId = EventNumbers.Entry, // an entry at the lunch location
                                    EventTime = DateTimeUtils.RoundTimeToSeconds(served.TimeServed),
                                    EventSource = EventSource.WegaFeedback                                 
                                };
                                // The event is handed to the HardwareManager singleton inside the
                                // write lock. The card from the served entry serves as both the
                                // token and the protected token, typed as a proximity card, and
                                // the event time is rounded to whole seconds.
                                HardwareManager.Instance.AddHardwareEvent(ev);
                            }                           
                        }
                    }
                     
                    resp.SavedIds.Add(served.CacheId);
				}
			}
			log.LogMessage(Message.MessageOut, "OUT", "", "SaveServedLunch", null, 10);
			return resp;
		}

		/// <summary>
		/// Returns the menus of a place between DateFrom and DateTo under the read lock. The query
		/// depends on the session type. Manual sessions pass the administrator's id, or 0 if no
		/// admin is attached, with true as the final argument. Pin sessions pass id 0 with false.
		/// For any other session type Menus is left as the response constructor set it.
		/// </summary>
		public LunchGetMenuesResponse GetMenues(LunchGetMenuesRequest request)
		{
            log.LogMessage(Message.MessageIn, "IN", "", "GetMenues", null, 10);
			LunchGetMenuesResponse resp = new LunchGetMenuesResponse();
			using (Locker.ReadLock())
			{
				if (sessionData.SessionType == SessionTypes.Manual)
                {
                    Administrator admin = sessionData.Admin;
                    int adminId = 0;
                    if (admin != null) { adminId = admin.Id; }
					resp.Menus = LunchMenuRepository.GetLunchMenus(adminId, request.PlaceId, request.DateFrom, request.DateTo, true);
                }
				else if (sessionData.SessionType == SessionTypes.Pin)
					resp.Menus = LunchMenuRepository.GetLunchMenus(0, request.PlaceId, request.DateFrom, request.DateTo, false);
			}
			log.LogMessage(Message.MessageOut, "OUT", "", "GetMenues", null, 10);
			return resp;
		}

		/// <summary>
		/// Lists the menu ids a user or guest has for each day in a range, together with each
		/// menu's group, date, schedule, interval and status. The user is taken from the request
		/// for Manual sessions and from the session user for Pin sessions; any other case uses 0.
		/// OrderMenu also calls this method to build its reply after a change.
		/// </summary>
		public LunchGetOrderedMenuIdsResponse GetOrderedMenuIds(LunchGetMenuesRequest request)
		{
            log.LogMessage(Message.MessageIn, "IN", "", "GetOrderedMenuIds", null, 10);
			LunchGetOrderedMenuIdsResponse resp = new LunchGetOrderedMenuIdsResponse();
            int userId = 0;

            if (sessionData.SessionType == SessionTypes.Manual)
            {
                userId = request.UserId;
            }
            else if (sessionData.SessionType == SessionTypes.Pin)
            {
                if (sessionData.User != null)
                {
                    userId = sessionData.User.Id;
                }
            }

			using (Locker.ReadLock())
			{
                List<LunchUserSelectedMeal> orderedMenues;
                // A non-zero VisitorId switches to the guest's orders, and the resolved userId is
                // then ignored.
                if (request.VisitorId == 0)
                    orderedMenues = LunchUserSelectedMealsRepository.GetOrderedMenues(userId, request.DateFrom, request.DateTo);
                else
                    orderedMenues = LunchGuestsRepository.GetGuestOrderedMenues(request.VisitorId, request.DateFrom, request.DateTo);
                // Ordered and actual menu ids above 0 are merged and made distinct, so all
                // referenced menus are fetched in one GetMenusByIds call. Example: orders (5, 0)
                // and (5, 7) give ids [5, 5, 7], then [5, 7].
                List<int> orderedMenuIds = orderedMenues
                    .Where(om => om.OrderedMenuId > 0)
					.Select(om => om.OrderedMenuId)
					.ToList();
				List<int> actualMenuIds = orderedMenues
					.Where(om => om.ActualMenuId > 0)
					.Select(om => om.ActualMenuId)
					.ToList();
				List<int> menuIds = orderedMenuIds.Concat(actualMenuIds).ToList();

				// remove duplicates
				menuIds = menuIds.Distinct().ToList();
									 
				List<LunchMenu> menus = new List<LunchMenu>();
				// With no referenced ids the repository is not queried, and the lookups below find
				// nothing, so every group id stays 0.
				if (menuIds.Count > 0)
					menus = LunchMenuRepository.GetMenusByIds(menuIds);
				
				foreach (LunchUserSelectedMeal orderedMenu in orderedMenues)
				{
					// Meals that are NotServed or Recurring report the ordered menu. Served meals
					// report the actual menu. Meals with any other status are left out of the
					// response. Example: ordered 5, actual 7, status Served produces an entry for
					// menu 7 with menu 7's group. A Recurring record whose OrderedMenuId was
					// cleared to 0 reports menu 0 with group 0.
					if (orderedMenu.Status == LunchUserSelectedMeal.LunchStatus.NotServed ||
						orderedMenu.Status == LunchUserSelectedMeal.LunchStatus.Recurring)
					{
						int menuGroupId = 0;
						if (orderedMenu.OrderedMenuId > 0)
						{
							LunchMenu orderedLunchMenu = menus.FirstOrDefault(omo => omo.Id == orderedMenu.OrderedMenuId);
							if (orderedLunchMenu != null)
							{
								menuGroupId = orderedLunchMenu.MenuGroupId;
							}
						}
						resp.OrderedMenuIds.Add(new LunchGetOrderedMenuIdData(orderedMenu.OrderedMenuId, menuGroupId, orderedMenu.Date, orderedMenu.ScheduleId, orderedMenu.IntervalId, (int)orderedMenu.Status));
					}
					else if (orderedMenu.Status == LunchUserSelectedMeal.LunchStatus.Served)
					{
						int menuGroupId = 0;
						if (orderedMenu.ActualMenuId > 0)
						{
							LunchMenu actualLunchMenu = menus.FirstOrDefault(omo => omo.Id == orderedMenu.ActualMenuId);
							if (actualLunchMenu != null)
							{
								menuGroupId = actualLunchMenu.MenuGroupId;
							}
						}
						resp.OrderedMenuIds.Add(new LunchGetOrderedMenuIdData(orderedMenu.ActualMenuId, menuGroupId, orderedMenu.Date, orderedMenu.ScheduleId, orderedMenu.IntervalId, (int)orderedMenu.Status));
					}
				}							 
			}
			log.LogMessage(Message.MessageOut, "OUT", "", "GetOrderedMenuIds", null, 10);
			return resp;
		}

		/// <summary>
		/// Returns the intervals configured for one lunch location, read under the read lock.
		/// </summary>
		public IntervalsListLunchServiceResponse GetPlaceIntervals(LunchGetLocationIntervalsRequest request)
		{
			log.LogMessage(Message.MessageIn, "IN", "", "GetPlaceIntervals", null, 10);
			IntervalsListLunchServiceResponse resp = new IntervalsListLunchServiceResponse();
			using (Locker.ReadLock())
			{
				resp.Intervals = LunchLocationRepository.GetIntervalsForLocation(request.PlaceId);
			}
			log.LogMessage(Message.MessageOut, "OUT", "", "GetPlaceIntervals", null, 10);
			return resp;
		}

		/// <summary>
		/// Places, replaces or toggles one user's order for a menu on a date. The interval comes
		/// from the chosen menu. The checks run in this order: a menu is present, the user is
		/// valid, the one-meal-per-day limit, an absence or presence statistic, the location's
		/// ordering lock, and an already served meal. Each failure returns early with its own
		/// Status. On success the record is saved under both the global write lock and the user's
		/// object lock, and the day is re-read through GetOrderedMenuIds.
		/// </summary>
		public LunchGetOrderedMenuIdsResponse OrderMenu(LunchMenuOrderRequest request)
		{
			log.LogMessage(Message.MessageIn, "IN", "", "OrderMenu", null, 10);
			LunchGetOrderedMenuIdsResponse resp = new LunchGetOrderedMenuIdsResponse();
			LunchUserSelectedMeal lunchMenu = null;
			int orderForIntervalId = 0;

            LunchMenu orderMenu = null;
			// A MenuId of 0 or below is rejected with Status 1. An unknown positive MenuId is not
			// rejected: the order then goes ahead with interval 0.
			if (request.MenuId > 0)
			{
				orderMenu = LunchMenuRepository.GetLunchMenu(request.MenuId);
				if (orderMenu != null)
				{
					orderForIntervalId = orderMenu.IntervalId;
				}
			}
			else
			{
				resp.Status = 1;
				resp.Message = "Neveljavno naročilo, manjka meni";
				return resp;
			}

			// handle one meal per day limit
            bool limitOneMealPerDay = false;
            // The one-meal-per-day limit is on only when the place has a setting whose key
            // contains "LimitOneMeal" with the exact value "true". "True" or "1" leave it off, and
            // PlaceId 0 never enables it.
            if(request.PlaceId != 0)
            {
                List<Setting> lunchLocationSettings = LunchLocationRepository.GetLunchLocationSettings(request.PlaceId);
                Setting limitOneSetting = lunchLocationSettings.FirstOrDefault(lls => lls.Key.Contains("LimitOneMeal"));
                if(limitOneSetting != null)
                {
                    limitOneMealPerDay = limitOneSetting.Value == "true";
                }
            }

			int userId = 0;
            string language = string.Empty;

            // Manual sessions order for request.UserId, which must be above 0 and known to the
            // repository, and use the session language. Pin sessions order for the session user
            // and that user's language. Either failure returns Status 1.
            if (sessionData.SessionType == SessionTypes.Manual)
            {
                if (request.UserId > 0 && UsersRepository.GetUserIfSet(request.UserId) != null)
                {
                    userId = request.UserId;
                    language = sessionData.Language;
                }
                else
                {
                    resp.Status = 1;
                    resp.Message = "Neveljavno naročilo, neznan ali neveljaven uporabnik.";
                    return resp;
                }
            }
            else if (sessionData.SessionType == SessionTypes.Pin)
            {
                if (sessionData.User.Id <= 0)
                {
                    resp.Status = 1;
                    resp.Message = "Neveljavno naročilo, neznan ali neveljaven uporabnik.";
                    return resp;
                }
                userId = sessionData.User.Id;
                language = sessionData.User.Language;
            }

            User user = UsersRepository.GetUser(userId);
			using (Locker.WriteLock())
			{
                using (user.Locker.ObjectWriteLock())
                {
                    // check if user is working, disable ordering for absence and presence days
                    if (user.IsTimeAttendance && CodeksConfigManager.RemoveLunchOrdersOnAbsencePresence)
                    {
                        TAWorktimesNavigator worktimesNavigator = new TAWorktimesNavigator(user.Id, request.Date);
                        if (worktimesNavigator != null)
                        {
                            Worktime stW = worktimesNavigator.GetWorktimes(new[] { WorktimesRecordType.Statistic })?.FirstOrDefault();
                            if (stW != null)
                            {
                                Statistic statistic = StatisticsRepository.GetById(stW.StatId);
                                if (statistic != null)
                                {
                                    if (statistic.isAbsent)
                                    {
                                        resp.Status = -6;
                                        resp.Message = TranslationManager.Translate("lunch_can_not_order_on_absence_day", "Can not order lunch on day with absence statistic", language) + ": " + Environment.NewLine + "[" + statistic.Name + "] " + statistic.Description;
                                        resp.Translated = true;
                                        return resp;
                                    }
                                    else if (statistic.IsPresenceAnnounce)
                                    {
                                        resp.Status = -6;
                                        resp.Message = TranslationManager.Translate("lunch_can_not_order_on_day_with_presence", "Can not order lunch on day with presence statistic", language) + ": " + Environment.NewLine + "[" + statistic.Name + "] " + statistic.Description;
                                        resp.Translated = true;
                                        return resp;
                                    }
                                }
                            }
                        }
                    }

                    // The ordering limit for this place and interval is a moment. An order for a
                    // day before its date is refused. If the limit carries a time of day, the
                    // current clock time is added to the menu date before comparing. Example:
                    // limit day D at 10:00, order for D placed at 09:30 gives D 09:30, which is
                    // allowed, while at 10:15 it is refused. A limit at midnight adds no time, so
                    // orders for its own day are refused as well, as long as request.Date has no
                    // time part. DateTime.MinValue means there is no limit.
                    DateTime lunchLocationLockedDate = LunchLocationRepository.GetLunchOrderingLimit(request.PlaceId, orderForIntervalId);
                    if (lunchLocationLockedDate > DateTime.MinValue)
                    {
                        DateTime ordered = DateTime.Now;
                        DateTime menuDate = request.Date;
                        if (lunchLocationLockedDate.TimeOfDay != new TimeSpan(0, 0, 0))
                        {
                            menuDate = menuDate.Add(new TimeSpan(ordered.Hour, ordered.Minute, ordered.Second));
                        }
                        if (menuDate.Date < lunchLocationLockedDate.Date ||
                            (menuDate.Date == lunchLocationLockedDate.Date && menuDate.TimeOfDay >= lunchLocationLockedDate.TimeOfDay))	// if user is trying to order meal in period where ordering is locked, return error
                        {
                            resp.Status = -7;
                            resp.Message = "Cannot order meal in locked period";
                            resp.Translated = true;
                            return resp;
                        }
                    }

                    // Find already ordered meals
                    lunchMenu = LunchUserSelectedMealsRepository.Get(userId, request.Date, orderForIntervalId, request.PlaceId);

					// With the daily limit on, any meal the user already holds at this place on
					// this date in a different interval blocks the order with Status 4. Message
					// then holds an untranslated key, since Translated is false. A meal in the
					// same interval does not block, so the user can still change or toggle it.
					if (limitOneMealPerDay)
					{
						// Limit the user to only one lunch per day on this location
						List<LunchUserSelectedMeal> orderedMealsInterval =
							LunchUserSelectedMealsRepository.GetLunchesOnLocationForDay(request.PlaceId, user.Id, request.Date);
						List<LunchUserSelectedMeal> alreadyOrderedOtherLunch = 
							orderedMealsInterval.Where(mod => mod.IntervalId != orderForIntervalId).ToList();
						if (alreadyOrderedOtherLunch.Count > 0)
						{
							resp.Status = 4;
							resp.Message = "lunch_daily_meal_already_ordered";
							resp.Translated = false;
							return resp;
						}
					}

                    // A new record takes the date, user and place from the request. An existing
                    // record whose actual menu is already set was served, so it cannot be changed
                    // and Status 2 is returned.
                    if (lunchMenu == null)
                    {
                        lunchMenu = new LunchUserSelectedMeal();
                        lunchMenu.Date = request.Date;
                        lunchMenu.UserId = userId;
                        lunchMenu.PlaceId = request.PlaceId;
                    }
                    else
                    {
                        if (lunchMenu.ActualMenuId > 0)
                        {
                            resp.Status = 2;
                            resp.Message = "Malica je bila za ta interval že naročena in tudi postrežena.";
                            return resp;
                        }
                    }
                    lunchMenu.IntervalId = orderForIntervalId;
                    lunchMenu.Status = LunchUserSelectedMeal.LunchStatus.NotServed;

                    // Ordering the menu that is already ordered works as a toggle. Example:
                    // ordered 12 and the request asks for 12, so OrderedMenuId becomes 0 and the
                    // status Recurring. A request for 14 instead stores 14 with status NotServed.
                    // ScheduleId is overwritten with the request's value, and ChangeType marks the
                    // change as made by the user.
                    if (lunchMenu.OrderedMenuId == request.MenuId)
                    {
                        lunchMenu.OrderedMenuId = 0;
                        lunchMenu.Status = LunchUserSelectedMeal.LunchStatus.Recurring;
                    }
                    else
                    {
                        lunchMenu.OrderedMenuId = request.MenuId;
                    }
                    lunchMenu.ScheduleId = request.ScheduleId;
                    lunchMenu.ChangeType = LunchUserSelectedMeal.LunchUserChangeType.User;

                    LunchUserSelectedMealsRepository.Save(lunchMenu);
                }
            }

            //refresh calendar
            LunchGetMenuesRequest orderMenuesRequest = new LunchGetMenuesRequest();
            orderMenuesRequest.DateFrom = request.Date;
            orderMenuesRequest.DateTo = request.Date;
            orderMenuesRequest.UserId = userId;
            orderMenuesRequest.PlaceId = request.PlaceId;
            // The response is replaced by a fresh read of this user's orders for the requested
            // day. On success the caller therefore gets the updated calendar rather than a status
            // from this method.
            resp = this.GetOrderedMenuIds(orderMenuesRequest);

			log.LogMessage(Message.MessageOut, "OUT", "", "OrderMenu", null, 10);
			return resp;
		}

		/// <summary>
		/// Returns the place's schedules in ascending Minutes order. The sort runs after the read
		/// lock is released, on the list the repository returned.
		/// </summary>
		public LunchGetSchedulesResponse GetSchedulesForLocation(LunchGetSchedulesRequest request)
        {
			log.LogMessage(Message.MessageIn, "IN", "", "GetSchedulesForLocation", null, 10);
			LunchGetSchedulesResponse resp = new LunchGetSchedulesResponse();
			using (Locker.ReadLock())
			{
				resp.Schedules = LunchSchedulesRepository.GetSchedulesForLocation(request.PlaceId);
			}

            resp.Schedules = resp.Schedules.OrderBy(s => s.Minutes).ToList();
			log.LogMessage(Message.MessageOut, "OUT", "", "GetSchedulesForLocation", null, 10);
			return resp;
		}

		/// <summary>
		/// Returns the settings stored for one lunch location. No lock is taken.
		/// </summary>
		public LunchLocationSettingsResponse GetLunchLocationSettings(LunchLocationSettingsRequest request)
		{
			log.LogMessage(Message.MessageIn, "IN", "", "GetLunchLocationSettings", null, 10);
			LunchLocationSettingsResponse resp = new LunchLocationSettingsResponse();
			resp.Settings = LunchLocationRepository.GetLunchLocationSettings(request.PlaceId);
			log.LogMessage(Message.MessageOut, "OUT", "", "GetLunchLocationSettings", null, 10);
			return resp;
		}

		/// <summary>
		/// Returns every menu type, together with only those menu groups whose PlaceId matches the
		/// request. Menu types are not filtered by place.
		/// </summary>
		public LunchLocationSettingsResponse GetLunchLocationMenuTypes(LunchLocationSettingsRequest request)
		{
			log.LogMessage(Message.MessageIn, "IN", "", "GetLunchLocationMenuTypes", null, 10);
			LunchLocationSettingsResponse resp = new LunchLocationSettingsResponse();
			resp.MenuTypes = LunchLocationRepository.GetAllMenuTypes();
			resp.MenuGrouping = LunchLocationRepository.GetAllMenuGroups().Where(mg => mg.PlaceId == request.PlaceId).ToList();
			log.LogMessage(Message.MessageOut, "OUT", "", "GetLunchLocationMenuTypes", null, 10);
			return resp;
		}

		/// <summary>
		/// Returns the place, interval and schedule of the user's most recent order, so a client
		/// can preselect them. Only Pin sessions resolve a user, and other sessions query with user
		/// id 0. If no order is found, the three fields keep their defaults.
		/// </summary>
		public LunchGetUserLastOrderResponse GetUserLastOrder(LunchGetUserLastOrderRequest request)
		{
			log.LogMessage(Message.MessageIn, "IN", "", "GetUserLastOrder", null, 10);
			LunchGetUserLastOrderResponse resp = new LunchGetUserLastOrderResponse();
			int userId = 0;
			if (sessionData.SessionType == SessionTypes.Pin)
			{
				userId = sessionData.User.Id;
			}
			LunchUserSelectedMeal lunchMeal = LunchUserSelectedMealsRepository.GetUserLastOrder(userId);
			if (lunchMeal != null)
			{
				resp.PlaceId = lunchMeal.PlaceId;
				resp.IntervalId = lunchMeal.IntervalId;
				resp.ScheduleId = lunchMeal.ScheduleId;
			}
			log.LogMessage(Message.MessageOut, "OUT", "", "GetUserLastOrder", null, 10);
			return resp;
		}

		/// <summary>
		/// Returns the session user's guest meals and guests for GuestDate. As elsewhere in the
		/// guest methods, only Pin sessions resolve a user, and other sessions use id 0.
		/// </summary>
		public LunchGuestsResponse GetLunchGuests(LunchGuestsRequest request)
		{
			log.LogMessage(Message.MessageIn, "IN", "", "GetLunchGuests", null, 10);
			LunchGuestsResponse resp = new LunchGuestsResponse();
			int userId = 0;
			if (sessionData.SessionType == SessionTypes.Pin)
			{
				userId = sessionData.User.Id;
			}
			resp.meals = LunchGuestsRepository.GetGuestMeals(userId, request.GuestDate);
			resp.guests = LunchGuestsRepository.GetUserGuests(userId, request.GuestDate);
			log.LogMessage(Message.MessageOut, "OUT", "", "GetLunchGuests", null, 10);
			return resp;
		}

		/// <summary>
		/// Returns every guest meal for one place and date. The guest list comes from a call that
		/// takes no place or date.
		/// </summary>
		public LunchGuestsResponse GetLunchGuestsForLocation(LunchGuestsRequest request)
		{
			log.LogMessage(Message.MessageIn, "IN", "", "GetLunchGuestsForLocation", null, 10);
			LunchGuestsResponse resp = new LunchGuestsResponse();
			resp.meals = LunchGuestsRepository.GetGuestMealsForLocation(request.GuestDate, request.PlaceId);
			resp.guests = LunchGuestsRepository.GetUserGuestsForLocation();
			log.LogMessage(Message.MessageOut, "OUT", "", "GetLunchGuestsForLocation", null, 10);
			return resp;
		}

		/// <summary>
		/// Adds a meal for a guest on GuestDate and returns the refreshed guest meals and guests. A
		/// GuestId of 0 creates a new visitor, which needs a first or last name and a chosen menu;
		/// these checks return Status 2 or 3. Any other GuestId loads that existing visitor, and no
		/// menu check is made for it. Either way a new meal record is added rather than an existing
		/// one updated.
		/// </summary>
		public LunchGuestsResponse AddLunchGuest(LunchGuestsRequest request)
		{
			log.LogMessage(Message.MessageIn, "IN", "", "AddLunchGuest", null, 10);
			LunchGuestsResponse resp = new LunchGuestsResponse();
			int userId = 0;
			if (sessionData.SessionType == SessionTypes.Pin)
			{
				userId = sessionData.User.Id;
			}

			Domain.Visitor guest;
			if (request.GuestId == 0)
			{
				if (string.IsNullOrEmpty(request.Firstname) && string.IsNullOrEmpty(request.Lastname))
				{
					resp.Status = 2;
					resp.Message = "Not enought visitor information. Firstname or Lastname must be entered";
					return resp;
				}
				if (request.MenuId == 0)
				{
					resp.Status = 3;
					resp.Message = "Visitor lunch not selected !";
					return resp;
				}

				guest = new Domain.Visitor();
				guest.Firstname = request.Firstname;
				guest.Lastname = request.Lastname;
				guest.Company = request.Company;
				guest.IsLunchGuestVisitor = true;
				guest.IsFrontDeskVisitor = request.IsFrontDeskVisitor;
				// The creating user's id is stored in visitoid. UpdateLunchGuest and
				// RemoveLunchGuest compare it with the session user to decide ownership.
				guest.visitoid = userId;

				LunchGuestsRepository.AddLunchGuest(guest);
			}
			else
			{
				guest = LunchGuestsRepository.GetVisitorById(request.GuestId);
			}

			// The guest meal is booked under both the host's UserId and the guest's VisitorId,
			// with the visitor user type, so both host and guest lookups can find it. It starts as
			// NotServed with the requested menu as its ordered menu.
			Domain.Lunch.LunchUserSelectedMeal guestMeal = new Domain.Lunch.LunchUserSelectedMeal();
			guestMeal.Date = request.GuestDate;
            guestMeal.PlaceId = request.PlaceId;
			guestMeal.IntervalId = request.IntervalId;
			guestMeal.ScheduleId = request.ScheduleId;
			guestMeal.OrderedMenuId = request.MenuId;
			guestMeal.UserId = userId;
			guestMeal.VisitorId = guest.Id;
			guestMeal.UserType = LunchUserSelectedMeal.LunchUserType.VisitorUser;
			guestMeal.Status = LunchUserSelectedMeal.LunchStatus.NotServed;

			LunchGuestsRepository.AddLunchGuestMeals(guestMeal);

			resp.meals = LunchGuestsRepository.GetGuestMeals(userId, request.GuestDate);
			resp.guests = LunchGuestsRepository.GetUserGuests(userId, request.GuestDate);
			log.LogMessage(Message.MessageOut, "OUT", "", "AddLunchGuest", null, 10);
			return resp;
		}

		/// <summary>
		/// Renames a guest the session user owns and moves that guest's meal for GuestDate to the
		/// requested place, interval, schedule and menu. It rejects GuestId 0 with Status 1, an
		/// unknown visitor with 4, and a guest created by another user with 5. Outside Pin sessions
		/// the user id is 0, so only visitors stored with visitoid 0 pass the ownership check. This
		/// method writes no log entries.
		/// </summary>
		public LunchGuestsResponse UpdateLunchGuest(LunchGuestsRequest request)
		{
			LunchGuestsResponse resp = new LunchGuestsResponse();
			if (request.GuestId == 0)
			{
				resp.Status = 1;
				resp.Message = "Invalid Visitor Id not present";
				return resp;
			}
			int userId = 0;
			if (sessionData.SessionType == SessionTypes.Pin)
			{
				userId = sessionData.User.Id;
			}
			Domain.Visitor guest = LunchGuestsRepository.GetVisitorById(request.GuestId);
			if (guest == null)
			{
				resp.Status = 4;
				resp.Message = "Visitor not found in database";
				return resp;
			}
			if (guest.visitoid != userId)
			{
				resp.Status = 5;
				resp.Message = "Selected visitor doesn't belong to current user";
				return resp;
			}

			guest.Firstname = request.Firstname;
			guest.Lastname = request.Lastname;
			guest.Company = request.Company;
			LunchGuestsRepository.UpdateLunchGuest(guest);

			// A guest with no meal on GuestDate keeps the new name, but no meal is created for it.
			Domain.Lunch.LunchUserSelectedMeal guestMeal = LunchGuestsRepository.GetVisitorMealForDay(guest.Id, request.GuestDate);
			if (guestMeal != null)
			{
				guestMeal.PlaceId = request.PlaceId;
				guestMeal.IntervalId = request.IntervalId;
				guestMeal.ScheduleId = request.ScheduleId;
				guestMeal.OrderedMenuId = request.MenuId;

				LunchGuestsRepository.UpdateGuestMeal(guestMeal);
			}

			resp.meals = LunchGuestsRepository.GetGuestMeals(userId, request.GuestDate);
			resp.guests = LunchGuestsRepository.GetUserGuests(userId, request.GuestDate);
			return resp;
		}

		/// <summary>
		/// Deletes a guest the session user owns, together with that guest's meal for GuestDate,
		/// then returns the refreshed lists. It uses the same status codes as UpdateLunchGuest,
		/// except that a missing guest id returns Status 1 with a fixed message.
		/// </summary>
		public LunchGuestsResponse RemoveLunchGuest(LunchGuestsRequest request)
		{
			log.LogMessage(Message.MessageIn, "IN", "", "RemoveLunchGuest", null, 10);
			LunchGuestsResponse resp = new LunchGuestsResponse();
			int userId = 0;
			if (sessionData.SessionType == SessionTypes.Pin)
			{
				userId = sessionData.User.Id;
			}

			int guestId = request.GuestId;
			if (guestId == 0)
			{
				resp.Status = 1;
				resp.Message = "Gost ni izbran !";
				return resp;
			}

			Domain.Visitor guest = LunchGuestsRepository.GetVisitorById(guestId);
			if (guest == null)
			{
				resp.Status = 4;
				resp.Message = "Visitor not found in database";
				return resp;
			}
			if (guest.visitoid != userId)
			{
				resp.Status = 5;
				resp.Message = "Selected visitor doesn't belong to current user";
				return resp;
			}
			// The visitor is deleted before its meal for the day is looked up by the saved
			// guestId.
			LunchGuestsRepository.DeleteLunchGuest(guest);

			Domain.Lunch.LunchUserSelectedMeal guestMeal = LunchGuestsRepository.GetVisitorMealForDay(guestId, request.GuestDate);
			LunchGuestsRepository.DeleteGuestMeal(guestMeal);

			resp.meals = LunchGuestsRepository.GetGuestMeals(userId, request.GuestDate);
			resp.guests = LunchGuestsRepository.GetUserGuests(userId, request.GuestDate);
			log.LogMessage(Message.MessageOut, "OUT", "", "RemoveLunchGuest", null, 10);
			return resp;
		}

		/// <summary>
		/// Returns the dates shown for a lunch location from startDate on, as "yyyy-MM-dd" strings.
		/// Dates that are holidays are listed again in HolidayDates. An unknown place returns
		/// Status 4 and a place that is not a lunch location returns -1, and both are logged as
		/// errors.
		/// </summary>
		public LunchDaysResponse GetLunchDates(LunchDaysRequest request)
		{
            log.LogMessage(Message.MessageIn, "IN", "", "GetLunchDates", null, 10);
			LunchDaysResponse resp = new LunchDaysResponse();
			Place p = PlacesRepository.GetPlace(request.PlaceId);
			if (p == null)
			{
				resp.Status = 4;
				resp.Message = "Unknown place";
				log.LogMessage(Message.MessageError, $"Requested place doesn't exist: {request.PlaceId}", "", "GetLunchDates", null, -1);
				return resp;
			}
			else if (!p.isLunchLocation)
			{
				resp.Status = -1;
				resp.Message = "Not lunch location";
				log.LogMessage(Message.MessageError, $"Requested place is not lunch location: [{request.PlaceId}] {p.GetFullName()}", "", "GetLunchDates", null, -1);
				return resp;
			}

			List<DateTime> dates = LunchMenuRepository.ShownLunchDates(request.startDate, request.PlaceId);
			int regionId = 0;
			// Holidays are looked up per region only when regions are enabled. Otherwise region 0
			// is used for every date.
			if (CodeksConfigManager.EnableRegions && request.PlaceId > 0)
			{
				Place place = PlacesRepository.GetPlace(request.PlaceId);
				regionId = place.RegionId;
			}
			foreach (var date in dates)
			{
				if (HolidayRepository.IsHoliday(date, regionId))
				{
					resp.HolidayDates.Add(date.ToString("yyyy-MM-dd"));
				}
			}
			// StringDates holds every date, holidays included, in repository order. HolidayDates
			// is a subset of it, so a client can mark those days.
			foreach (var date in dates)
            {
                resp.StringDates.Add(date.ToString("yyyy-MM-dd"));
            }
			log.LogMessage(Message.MessageOut, "OUT", "", "GetLunchDates", null, 10);
			return resp;
		}

        /// <summary>
        /// Summarises the lunches for one place, interval and date per ordered menu. Each distinct
        /// OrderedMenuId, including 0, gets one status entry.
        /// </summary>
        public LunchMealsStatusResponse GetLunchMealOverview(LunchMealsStatusRequest request)
        {
            log.LogMessage(Message.MessageIn, "IN", "", "GetLunchMealOverview", null, 10);
            LunchMealsStatusResponse resp = new LunchMealsStatusResponse();
            List<LunchUserSelectedMeal> allLunches = LunchUserSelectedMealsRepository.GetOrderedLunchesForPlace(request.PlaceId, request.IntervalId, request.Date);
            List<LunchMealStatus> mealStatuses = new List<LunchMealStatus>();
			List<int> meals = allLunches.Select(m => m.OrderedMenuId).Distinct().ToList();
            foreach (int orderedMeal in meals)
            {
                LunchMealStatus status = new LunchMealStatus();
                status.MealId = orderedMeal;
				// maxOrdered counts the lunches that ordered this menu. usedCount counts the
				// lunches whose actual menu is this one, whatever was ordered. Example: four
				// lunches ordered menu 5, and one lunch that ordered 6 was served menu 5. Then
				// maxOrdered is 4, usedCount is 1 and the difference is 3. A menu that was only
				// served and never ordered gets no entry.
				List<LunchUserSelectedMeal> allOrderedMeals = allLunches.Where(am => am.OrderedMenuId == orderedMeal).ToList();
                int maxOrdered = 0;
                if (allOrderedMeals != null) maxOrdered = allOrderedMeals.Count;
				allOrderedMeals = allLunches.Where(am => am.ActualMenuId == orderedMeal).ToList();
				int usedCount = 0;
				if (allOrderedMeals != null) usedCount = allOrderedMeals.Count();
				int availableCount = maxOrdered - usedCount;
                status.OrderedMeals = maxOrdered;
                status.UsedMeals = availableCount;
                mealStatuses.Add(status);
            }
            resp.MealStatuses = mealStatuses;
            log.LogMessage(Message.MessageOut, "OUT", "", "GetLunchMealOverview", null, 10);
            return resp;
        }

        /// <summary>
        /// Builds the lunch user list for clients under an upgradable read lock. Without the
        /// Transfer View right the list is cut to the session's allowed departments. Visitor-card
        /// users get their card and name from the front desk's active visitors, and employees are
        /// expanded through GetMinimalUserListFromUser. Employees come first in the result and
        /// visitor-card users follow.
        /// </summary>
        public LunchUsersResponse GetLunchUsers()
        {
            LunchUsersResponse resp = new LunchUsersResponse();
            log.LogMessage(Message.MessageIn, "IN", "", "GetLunchUsers", null, 10);
			using (Locker.UpgradableReadLock())
			{
				try
				{
					List<User> users = LunchUsersRepository.GetLunchUsers();

					bool hasRight = ACL.HasRight(ObjectTypeEnum.Transfer, AdminRight.ActionsEnum.View);
					List<int> allowedDepartments = sessionData.GetAllowedDepartmentIds();
					if (!hasRight)
					{
						users = users.Where(u => allowedDepartments.Contains(u.DepartmentId)).ToList();
					}

					// The card and name changes below are made on the objects returned by Clone,
					// not on the list the repository returned.
					var users2 = new List<User>();
					foreach (User u in users)
					{
						users2.Add(u.Clone());
					}
					List<MinimalUser> MinVisitors = new List<MinimalUser>();
					List<ActiveVisitor> Visitors = AddonFrontDeskRepository.GetActiveVisitors();
					if (Visitors != null && Visitors.Count > 0)
					{
						// For each active entry of type Visitor, the user with the same id takes
						// the card of the first active entry for that visitor.
						List<ActiveVisitor> VisitorList = Visitors.Where(v => v.VisitorType == ActiveVisitorType.Visitor).ToList();
						if (VisitorList.Count > 0)
						{
							List<int> VisitorIds = VisitorList.Select(v => v.VisitorId).ToList();
							foreach (int User in VisitorIds)
							{
								List<ActiveVisitor> VisitorActiveEvents = VisitorList.Where(v => v.VisitorId == User).ToList();
								User User1 = users2.FirstOrDefault(au => au.Id == User);
								if (VisitorActiveEvents.Count > 0 && User1 != null)
								{
									User1.Card = VisitorActiveEvents.FirstOrDefault().Card;
								}
							}
						}
					}
					// Users holding a visitor card are matched by card to active visit-process
					// visitors that have a card. If a match is found, the user takes its name and
					// the visitor's id, when that id is above 0. Users without a match are still
					// listed with their own name.
					List<User> VisitorUsers = users2.Where(cu => cu.CardType == UserCardType.VisitorCard).ToList();
					if (VisitorUsers.Count > 0)
					{
						List<ActiveVisitor> AllVisitProcessVisitors = Visitors.Where(v => v.VisitorType == ActiveVisitorType.VisitProcessVisitor && !string.IsNullOrEmpty(v.Card)).ToList();
						foreach (var visitUser in VisitorUsers)
						{
							ActiveVisitor av = AllVisitProcessVisitors.FirstOrDefault(tv => tv.Card.Equals(visitUser.Card));
							if (av != null)
							{
								visitUser.Firstname = av.Firstname;
								visitUser.Lastname = av.Lastname;
							}
							MinimalUser visitMinUser = LunchUsersRepository.GetMinimalUser(visitUser);
							if (av != null && av.VisitorId > 0) { visitMinUser.VisitorId = av.VisitorId; }
							MinVisitors.Add(visitMinUser);
						}
					}
					// Each employee may add several entries, since the repository builds a list
					// from one user.
					foreach (var employee in users2.Where(cu => cu.CardType != UserCardType.VisitorCard))
					{
						resp.Users.AddRange(LunchUsersRepository.GetMinimalUserListFromUser(employee));
					}
					resp.Users.AddRange(MinVisitors);
				}
				catch (CodeksACLException e)
				{
					log.LogMessage(Message.MessageInformation, "Error while checking rights for users", "", "GetLunchUsers", e, 10);
				}
			}

			log.LogMessage(Message.MessageOut, "OUT", "", "GetLunchUsers", null, 10);
			return resp;
		}

		/// <summary>
		/// Works like GetLunchUsers but only for users whose LastChange is later than
		/// request.startDate, so a client can fetch changes incrementally. It runs without taking a
		/// lock.
		/// </summary>
		public LunchUsersResponse GetLunchUserChanges(LunchDaysRequest request)
		{
			LunchUsersResponse resp = new LunchUsersResponse();
			log.LogMessage(Message.MessageIn, "IN", "", "GetLunchUserChanges", null, 10);
			try
			{
				List<User> users = LunchUsersRepository.GetLunchUsers();
				users = users.Where(au => au.LastChange > request.startDate).ToList();

				bool hasRight = ACL.HasRight(ObjectTypeEnum.Transfer, AdminRight.ActionsEnum.View);
				List<int> allowedDepartments = sessionData.GetAllowedDepartmentIds();
				if (!hasRight)
				{
					users = users.Where(u => allowedDepartments.Contains(u.DepartmentId)).ToList();
				}

				var users2 = new List<User>();
				foreach (User u in users)
				{
					users2.Add(u.Clone());
				}
				List<MinimalUser> MinVisitors = new List<MinimalUser>();
				List<ActiveVisitor> Visitors = AddonFrontDeskRepository.GetActiveVisitors();
				if (Visitors != null && Visitors.Count > 0)
				{
					List<ActiveVisitor> VisitorList = Visitors.Where(v => v.VisitorType == ActiveVisitorType.Visitor).ToList();
					if (VisitorList.Count > 0)
					{
						List<int> VisitorIds = VisitorList.Select(v => v.VisitorId).ToList();
						foreach (int User in VisitorIds)
						{
							List<ActiveVisitor> VisitorActiveEvents = VisitorList.Where(v => v.VisitorId == User).ToList();
							User User1 = users2.FirstOrDefault(au => au.Id == User);
							if (VisitorActiveEvents.Count > 0 && User1 != null)
							{
								User1.Card = VisitorActiveEvents.FirstOrDefault().Card;
							}
						}
					}
				}
				List<User> VisitorUsers = users2.Where(cu => cu.CardType == UserCardType.VisitorCard).ToList();
				if (VisitorUsers.Count > 0)
				{
					List<ActiveVisitor> AllVisitProcessVisitors = Visitors.Where(v => v.VisitorType == ActiveVisitorType.VisitProcessVisitor && !string.IsNullOrEmpty(v.Card)).ToList();
					foreach (var visitUser in VisitorUsers)
					{
						ActiveVisitor av = AllVisitProcessVisitors.FirstOrDefault(tv => tv.Card.Equals(visitUser.Card));
						if (av != null)
						{
							visitUser.Firstname = av.Firstname;
							visitUser.Lastname = av.Lastname;
						}
						MinimalUser visitMinUser = LunchUsersRepository.GetMinimalUser(visitUser);
						if (av != null && av.VisitorId > 0) { visitMinUser.VisitorId = av.VisitorId; }
						MinVisitors.Add(visitMinUser);
					}
				}
				foreach (var employee in users2.Where(cu => cu.CardType != UserCardType.VisitorCard))
				{
					resp.Users.AddRange(LunchUsersRepository.GetMinimalUserListFromUser(employee));
				}
				resp.Users.AddRange(MinVisitors);
			}
			catch (CodeksACLException e)
			{
				log.LogMessage(Message.MessageInformation, "Error while checking rights for users", "", "GetLunchUserChanges", e, 10);
			}

			log.LogMessage(Message.MessageOut, "OUT", "", "GetLunchUserChanges", null, 10);
			return resp;
		}

		/// <summary>
		/// Lists lunch users by the Lunch View right instead of the Transfer right. The right is
		/// taken from ACL for Manual sessions and from userACL for Pin sessions. Without the right,
		/// users are limited to the allowed departments, and for other session types the empty
		/// department list yields no users. No visitor card or name handling is done here.
		/// </summary>
		public LunchUsersResponse GetLunchUsersByRight()
		{
			LunchUsersResponse resp = new LunchUsersResponse();
			log.LogMessage(Message.MessageIn, "IN", "", "GetLunchUsersByRight", null, 10);
			using (Locker.UpgradableReadLock())
			{
				try
				{
					List<User> users = LunchUsersRepository.GetLunchUsers();

					bool hasRight = false;
					List<int> allowedDepartments = new List<int>();
					if (CurrentSessionType == SessionTypes.Manual)
					{
						hasRight = ACL.HasRight(ObjectTypeEnum.Lunch, AdminRight.ActionsEnum.View);
						allowedDepartments = ACL.GetObjectFilterFromRights<Department>(ObjectTypeEnum.Lunch, AdminRight.ActionsEnum.View);
					}
					else if (CurrentSessionType == SessionTypes.Pin)
					{
						hasRight = userACL.HasRight(ObjectTypeEnum.Lunch, AdminRight.ActionsEnum.View);
						allowedDepartments = userACL.GetObjectFilterFromRights<Department>(ObjectTypeEnum.Lunch, AdminRight.ActionsEnum.View);
					}
					if (!hasRight)
					{
						users = users.Where(u => allowedDepartments.Contains(u.DepartmentId)).ToList();
					}

					foreach (User employee in users)
					{
						resp.Users.AddRange(LunchUsersRepository.GetMinimalUserListFromUser(employee));
					}
				}
				catch (CodeksACLException e)
				{
					log.LogMessage(Message.MessageInformation, "Error while checking rights for users", "", "GetLunchUsers", e, 10);
				}
			}

			log.LogMessage(Message.MessageOut, "OUT", "", "GetLunchUsersByRight", null, 10);
			return resp;
		}

		/// <summary>
		/// Applies one menu change to a set of users for a place, over one interval or all of the
		/// place's intervals. It refuses with Status -5 when the caller lacks LunchOnBehalf Edit
		/// for any of the users. A successful call returns a response with no meal data.
		/// </summary>
		public LunchGetOrderedMenuIdsResponse ChangeSelectedMeals(LunchMenuOrderRequest request)
		{
			LunchGetOrderedMenuIdsResponse resp = new LunchGetOrderedMenuIdsResponse();
			log.LogMessage(Message.MessageIn, "IN", "", "ChangeSelectedMeals", null, 10);
			using (Locker.UpgradableReadLock())
			{
				if (!HasRightForAllUsers(request.UserIds, ObjectTypeEnum.LunchOnBehalf, AdminRight.ActionsEnum.Edit))
				{
					resp.Status = -5;
					resp.Message = "User doesn't have edit right for one or more users";
					return resp;
				}

				Place place = PlacesRepository.GetPlace(request.PlaceId);
				List<Interval> intervals = new List<Interval>();
				// With ChangeAllIntervals all of the location's intervals are used, and otherwise
				// the single requested interval. If neither applies, or IntervalId is 0 or below,
				// the list stays empty and nothing is changed.
				if (request.ChangeAllIntervals)
				{
					List<Interval> lIntervals = LunchLocationRepository.GetIntervalsForLocation(request.PlaceId);
					if (lIntervals != null)
					{
						intervals.AddRange(lIntervals);
					}
				}
				else if (request.IntervalId > 0)
				{
					intervals.Add(TimetablesRepository.GetInterval(request.IntervalId));
				}

				foreach (Interval interval in intervals)
				{
					// A single-day change for one interval goes to ChangeUserLunch with the chosen
					// MenuId. Every other case goes to ChangeUserLunchForPeriod with the operation
					// type, menu type and position. Example: the same date on both ends with
					// ChangeAllIntervals set takes the period path for each interval.
					if (request.DateFrom.Date == request.DateTo.Date && !request.ChangeAllIntervals)	// if one day change selected, call just ChangeUserLunch()
					{
						LunchChangesRepository.ChangeUserLunch(request.DateFrom, place, interval, 0, request.UserIds, request.MenuId, (int)request.ChangeType);
					}
					else
					{
						LunchChangesRepository.ChangeUserLunchForPeriod(request.DateFrom, request.DateTo, place, interval, 0, request.UserIds, request.OperationType, (int)request.ChangeType, request.LunchMenuTypeId, request.LunchMenuPosition);
					}
				}
			}
			log.LogMessage(Message.MessageOut, "OUT", "", "ChangeSelectedMeals", null, 10);
			return resp;
		}

		/// <summary>
		/// Returns a user's default meals together with the lunch locations, their intervals,
		/// schedules, menu groups and menu types, so a client can edit the defaults. If the user
		/// cannot be resolved, Status -1 is returned with a four-part message the client
		/// translates.
		/// </summary>
		public LunchUserDefaultMealsResponse GetDefaultMealsForUser(LunchUserDefaultMealsRequest request)
		{
			LunchUserDefaultMealsResponse resp = new LunchUserDefaultMealsResponse();
			log.LogMessage(Message.MessageIn, "IN", "", "GetDefaultMealsForUser", null, 10);
			int userId = 0;
			if (sessionData.SessionType == SessionTypes.Manual)
			{
				userId = request.UserId;
			}
			else if (sessionData.SessionType == SessionTypes.Pin)
			{
				if (sessionData.User != null)
				{
					userId = sessionData.User.Id;
				}
			}

			User user = UsersRepository.GetUser(userId);

			if (user == null)
			{
				resp.Status = -1;
				if (resp.ClientMessage == null) resp.ClientMessage = new List<MessageToTranslate>();
				resp.AddMessagePart(new MessageToTranslate("mm_user", false));
				resp.AddMessagePart(new MessageToTranslate("id = " + userId.ToString(), true));
				resp.AddMessagePart(new MessageToTranslate("csm_does_not_exist", false));
				resp.AddMessagePart(new MessageToTranslate("\n", true));
				return resp;
			}

            List<Place> lunchLocations = LunchLocationRepository.GetAllLunchLocations();
            List<int> placeIds = lunchLocations.Select(p => p.Id).ToList();
            List<int> intervalIds = new List<int>();
            Dictionary<int, List<int>> locationIntervals = LunchLocationRepository.GetAllLocationIntervals();

            // Gathers the distinct interval ids of all lunch locations. Example: {1: [10, 11], 2:
            // [11, 12], 9: [13]} with lunch locations 1 and 2 gives [10, 11, 12]. Place 9 is
            // skipped because it is not a lunch location.
            foreach (KeyValuePair<int, List<int>> kvp in locationIntervals)
            {
                if (placeIds.Contains(kvp.Key))
                {
                    foreach (int interval in kvp.Value)
                    {
                        if (!intervalIds.Contains(interval))
                        {
                            intervalIds.Add(interval);
                        }
                    }
                }
            }

            List<Interval> intervals = TimetablesRepository.GetAllIntervals().Where(inter => intervalIds.Contains(inter.Id)).ToList();
            resp.Place = lunchLocations;
            resp.Interval = intervals;
			resp.LunchUserDefaultMeal = LunchUserDefaultMealRepository.GetDefaultMealsForUser(user.Id);

			List<LunchSchedule> allSchedules = LunchSchedulesRepository.GetAllSchedules();
			if (allSchedules != null && allSchedules.Count > 0)
			{
				// A schedule or menu group is kept only when both its place and its interval are
				// in the collected sets. Menu types are returned unfiltered when any exist.
				resp.Schedule = allSchedules.Where(schedule => intervalIds.Contains(schedule.IntervalId) && placeIds.Contains(schedule.PlaceId)).ToList();
			}

			List<LunchMenuGroup> groups = LunchLocationRepository.GetAllMenuGroups();
			if (groups != null && groups.Count > 0)
            {
				resp.MenuGroup = groups.Where(mg => placeIds.Contains(mg.PlaceId) && intervalIds.Contains(mg.IntervalId)).ToList();
			}
            List<LunchMenuType> menuTypes = LunchLocationRepository.GetAllMenuTypes();
            if (menuTypes != null && menuTypes.Count > 0)
            {
                resp.MenuType = menuTypes;
            }

            log.LogMessage(Message.MessageOut, "OUT", "", "GetDefaultMealsForUser", null, 10);
			return resp;
		}

		/// <summary>
		/// Replaces the user's default meals with request.DefaultMeals and writes a trace entry. It
		/// returns the defaults as stored afterwards, so the client sees what the repository
		/// actually kept. The user is resolved and an unknown user reported as in
		/// GetDefaultMealsForUser.
		/// </summary>
		public LunchUserDefaultMealsResponse SaveUserDefaultMeals(LunchUserDefaultMealsRequest request)
		{
			LunchUserDefaultMealsResponse resp = new LunchUserDefaultMealsResponse();
            int userId = 0;
            if (sessionData.SessionType == SessionTypes.Manual)
			{
				userId = request.UserId;
			}
            else if (sessionData.SessionType == SessionTypes.Pin)
            {
				if (sessionData.User != null)
				{
					userId = sessionData.User.Id;
				}
			}

			User user = UsersRepository.GetUser(userId);
            if (user == null)
			{
                resp.Status = -1;
                if (resp.ClientMessage == null) resp.ClientMessage = new List<MessageToTranslate>();
                resp.AddMessagePart(new MessageToTranslate("mm_user", false));
                resp.AddMessagePart(new MessageToTranslate("id = " + userId.ToString(), true));
                resp.AddMessagePart(new MessageToTranslate("csm_does_not_exist", false));
                resp.AddMessagePart(new MessageToTranslate("\n", true));
                return resp;
            }

            LunchUserDefaultMealRepository.UpdateLunchUserDefaultMeals(user.Id, request.DefaultMeals);
			SaveTraceMessage(ServiceIds.LunchDefaultMeals, TraceAction.Edit, typeof(User), user.Id);
            resp.LunchUserDefaultMeal = LunchUserDefaultMealRepository.GetDefaultMealsForUser(user.Id);
            return resp;
		}

		/// <summary>
		/// Returns, for a list of users, the places, intervals and schedules they can use, plus
		/// their orders and the ordered menus between DateFrom and DateTo. An empty or null list
		/// returns Status -1.
		/// </summary>
		public LunchUserSelectedMealsResponse GetLunchUsersSelectedMeals(LunchUserSelectedMealsRequest request)
		{
			LunchUserSelectedMealsResponse resp = new LunchUserSelectedMealsResponse();

			if (request.UserIds == null || request.UserIds.Count == 0)
			{
				resp.Status = -1;
				resp.Message = "No users selected";
				return resp;
			}

			bool hasRight = false;
			List<int> allowedDepartments = new List<int>();
			if (CurrentSessionType == SessionTypes.Manual)
			{
				hasRight = ACL.HasRight(ObjectTypeEnum.Lunch, AdminRight.ActionsEnum.View);
				allowedDepartments = ACL.GetObjectFilterFromRights<Department>(ObjectTypeEnum.Lunch, AdminRight.ActionsEnum.View);
			}
			else if (CurrentSessionType == SessionTypes.Pin)
			{
				hasRight = userACL.HasRight(ObjectTypeEnum.Lunch, AdminRight.ActionsEnum.View);
				allowedDepartments = userACL.GetObjectFilterFromRights<Department>(ObjectTypeEnum.Lunch, AdminRight.ActionsEnum.View);
			}
			List<User> users = UsersRepository.GetUsers(request.UserIds);
            List<MinimalUser> minimalUsers = new List<MinimalUser>();
			// Without the Lunch View right, every user outside the allowed departments is named in
			// one Status -2 message, and nothing else is returned. Example: three users with one
			// outside gives Status -2 listing that one name. If all are allowed, the call goes on
			// with all three.
			if (!hasRight)
			{
				bool noAccess = true;
				foreach (User user in users)
				{
					if (!allowedDepartments.Contains(user.DepartmentId))
					{
						if (noAccess)
						{
							noAccess = false;
							resp.Status = -2;
							resp.ClientMessage = new List<MessageToTranslate>();
							resp.AddMessagePart(new MessageToTranslate("User does not have right for the following users:", true));
						}
						resp.AddMessagePart(new MessageToTranslate(user.LastAndFirstName, true));
						continue;
					}
					minimalUsers.Add(LunchUsersRepository.GetMinimalUser(user));
				}

				if (!noAccess)
				{
					return resp;
				}
			}
			else
			{
				foreach (User user in users)
				{
					minimalUsers.Add(LunchUsersRepository.GetMinimalUser(user));
				}
			}

			List<Place> places = new List<Place>();
			List<Interval> intervals = new List<Interval>();
			List<LunchSchedule> schedules = new List<LunchSchedule>();
			List<LunchUserSelectedMeal> meals = new List<LunchUserSelectedMeal>();
			List<LunchMenu> menus = new List<LunchMenu>();
			// Locations, intervals and schedules are collected with List.Contains, so shared
			// entries appear once. Meals are appended per user, and a user id the repository does
			// not know still adds its orders.
			foreach (int userId in request.UserIds)
			{
				List<Place> userLocations = LunchLocationRepository.GetUserLunchLocations(userId);
				foreach (Place location in userLocations)
				{
					if (places.Contains(location))
						continue;
					places.Add(location);
					List<Interval> locationIntervals = LunchLocationRepository.GetIntervalsForLocation(location.Id);
					foreach (Interval interval in locationIntervals)
					{
						if (!intervals.Contains(interval))
						{
							intervals.Add(interval);
						}
					}
					List<LunchSchedule> locationSchedules = LunchSchedulesRepository.GetSchedulesForLocation(location.Id);
					foreach (LunchSchedule schedule in locationSchedules)
					{
						if (!schedules.Contains(schedule))
						{
							schedules.Add(schedule);
						}
					}
				}
				meals.AddRange(LunchUserSelectedMealsRepository.GetOrderedMenues(userId, request.DateFrom, request.DateTo));
			}
			// Menus are fetched only for OrderedMenuId values, not for ActualMenuId values.
			List<int> menuIds = meals.Select(m => m.OrderedMenuId).ToList();
			menus = LunchMenuRepository.GetMenusByIds(menuIds);

			resp.Places = places;
			resp.Intervals = intervals;
			resp.Schedules = schedules;
			resp.Users = minimalUsers;
			resp.Meals = meals;
			resp.Menus = menus;

			return resp;
        }

		/// <summary>
		/// Returns all meals stored for one visitor. VisitorId 0 is rejected with Status -1.
		/// </summary>
		public LunchUserSelectedMealsResponse GetVisitorSelectedMeals(LunchUserSelectedMealsRequest request)
		{
			LunchUserSelectedMealsResponse resp = new LunchUserSelectedMealsResponse();

			if (request.VisitorId == 0)
			{
				resp.Status = -1;
				resp.Message = "No visitor selected";
				return resp;
			}

			resp.Meals = LunchUserSelectedMealsRepository.GetForVisitor(request.VisitorId);

			return resp;
		}

        /// <summary>
        /// Returns true when the caller may act on every listed user with the given right and
        /// action. An empty list passes, and so does holding the right outright. Otherwise each id
        /// that matches a lunch user must be in one of the allowed departments. Ids that match no
        /// lunch user are not checked. Example: ids [4, 9], with user 4 in an allowed department
        /// and user 9 not, returns false.
        /// </summary>
        private bool HasRightForAllUsers(List<int> userIds, ObjectTypeEnum right, AdminRight.ActionsEnum action)
        {
            if (userIds.Count == 0)
                return true;

            bool hasRight = false;
            List<int> allowedDepartments = new List<int>();
            // For session types other than Manual and Pin the right is false and the allowed
            // departments are empty, so any matching lunch user makes the check fail.
            if (CurrentSessionType == SessionTypes.Manual)
            {
                hasRight = ACL.HasRight(right, action);
                allowedDepartments = ACL.GetObjectFilterFromRights<Department>(right, action);
            }
            else if (CurrentSessionType == SessionTypes.Pin)
            {
                hasRight = userACL.HasRight(right, action);
                allowedDepartments = userACL.GetObjectFilterFromRights<Department>(right, action);
            }
            if (hasRight)
            {
                return true;
            }

            List<User> users = LunchUsersRepository.GetLunchUsers();
            List<User> changeUsers = users.Where(au => userIds.Contains(au.Id)).ToList();
            foreach (User user in changeUsers)
            {
                if (!allowedDepartments.Contains(user.DepartmentId))
                {
                    return false;
                }
            }
            return true;
        }
    }
}
