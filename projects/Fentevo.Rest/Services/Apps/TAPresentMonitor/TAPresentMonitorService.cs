/*
 * Reports the time-and-attendance presence of users: whether each is present, in house or on
 * remote work, and the statistic of their current interval. Both endpoints hold the global read
 * lock, give back a response without data when the presence-monitor licence is missing, and then
 * narrow access by session type: no session gets nothing, an administrator needs read right on the
 * presence menu, and a user session sees only its own row. GetTAPresentList builds an unpaged list
 * from per-user status records. PagedGetTAPresentList serves a DataTables grid from a paged
 * repository query, sorts that page in memory and adds counters over every allowed user, reading
 * sort settings through GetValue and TryGetValue.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.Application.Repositories.TA;
using Fentevo.Application.TA;
using Fentevo.Application.TA.DataTypes;
using Fentevo.Domain;
using Fentevo.Domain.TA;
using Fentevo.DomainMapper;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Utils;
using Fentevo.Rest.Controllers;
using Fentevo.Rest.Extensions;
using Fentevo.Rest.Shared.Responses;

namespace Fentevo.Rest.Services.Apps.TAPresentMonitor
{
    /// <summary>
    /// Each endpoint carries its own absolute route, so the controller has no route prefix;
    /// responses can be XML or JSON.
    /// </summary>
    [ApiController]
    [Produces("application/xml", "application/json")]
    public class TAPresentMonitorService : FentevoWebApiControllerBase
    {
        public TAPresentMonitorService(IHttpContextAccessor httpContextAccessor) : base(typeof(TAPresentMonitorService), httpContextAccessor) { }

        /// <summary>
        /// On a missing licence, no session or a failed admin right check, PresentStatuses stays
        /// unset and no status code is set, so the caller gets an empty response rather than an
        /// error.
        /// </summary>
        [HttpPost]
        [Route("apps/tapresentmonitor/gettapresentlist")]
        public TAPresentMonitorResponse GetTAPresentList(TAPresentMonitorRequest request)
        {
            var result = new TAPresentMonitorResponse();
            using (LockManager.Locker.ReadLock())
            {
                if (CodeksConfigManager.haveLicense((int)CodeksExtensionsHwd.ExtensionTypes.TAPresentMonitor, (int)Licences.Version))
                {
                    // Zero means no user filter. Session types other than None, Administrator and
                    // User skip both branches below and so keep zero, seeing all TA users.
                    int userId = 0;

                    if (CurrentSessionType == SessionTypes.None)
                        return result;

                    if (CurrentSessionType == SessionTypes.Administrator)
                    {
                        var rights = new List<AdminRight>();
                        rights.Add(new AdminRight(AdminRight.ObjectTypeEnum.Menu, AdminRight.ActionsEnum.Read, AdminRight.MenuActions.Menu_Presence.ToString()));
                        if (!checkAdminAnyRights(rights))
                            return result;
                    }
                    else if (CurrentSessionType == SessionTypes.User)
                    {
                        userId = sessionData.User.Id;
                    }

                    result.PresentStatuses = new List<TAPresentMonitorItem>();

                    var users = UsersRepository.GetTAUsers();
                    // The filter runs after all TA users are loaded; if the session user is not
                    // among them, the list ends up empty.
                    if (userId != 0)
                        users = users.Where(u => u.Id == userId).ToList();

                    // Taken once, so every user in the loop is resolved against the same day even
                    // if the loop runs past midnight.
                    DateTime currentDay = DateTime.Today;

                    foreach (var usr in users)
                    {
                        // A user without a status record keeps an empty statistic name and icon
                        // and default flags.
                        var userstatus = TAUserStatusRepository.GetForUserIfExists(usr.Id, false);

                        var item = new TAPresentMonitorItem();
                        item.UserId = usr.Id;
                        item.Firstname = usr.Firstname;
                        item.Lastname = usr.Lastname;
                        item.DepartmentName = DepartmentsRepository.GetName(usr.DepartmentId);
                        item.DayStatisticName = string.Empty;
                        item.DayStatisticIconUrl = string.Empty;

                        if (userstatus != null)
                        {
                            item.IsInHouse = userstatus.IsInHouse;
                            item.IsPresent = userstatus.IsPresent;
                            item.LastIntervalTime = userstatus.InTime;

                            // The statistic comes from the interval stored in the status; when
                            // that id finds nothing, the last interval of today from the worktime
                            // navigator is used instead.
                            Statistic stat = StatisticsRepository.GetById(userstatus.Interval.StatisticId);
                            if (stat == null)
                            {
                                // The navigator is built under this user's own write lock, nested
                                // inside the global read lock.
                                using (usr.Locker.ObjectWriteLock())
                                {
                                    TAWorktimesNavigator tawn = new TAWorktimesNavigator(usr.Id, currentDay);
                                    Worktime wt = tawn.GetLastDayInterval(currentDay);
                                    stat = StatisticsRepository.GetById(wt.StatId);
                                }
                            }
                            if (stat != null)
                            {
                                item.DayStatisticName = stat.Description;
                                // The icon URL is the configured folder with the icon file name
                                // appended as is.
                                item.DayStatisticIconUrl = CodeksConfigManager.StatIconsFolder + stat.IconName;
                                item.IsRemoteWork = stat.IsPresenceAnnounce;
                            }
                        }

                        result.PresentStatuses.Add(item);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Unlike GetTAPresentList, a missing session or right is reported with status -1, while a
        /// missing licence still returns the response with default values.
        /// </summary>
        [HttpPost]
        [Route("json/PagedGetTAPresentList")]
        public JsonResult PagedGetTAPresentList(DataTablesRequest request)
        {
            MinimalUser[] users = null;

            int iDisplayStart = request.iDisplayStart;
            int iDisplayLength = request.iDisplayLength;
            string sSearch = request.sSearch;
            bool bRegex = request.bRegex;
            int sEcho = request.sEcho;
            int iSortingCols = request.iSortingCols;
            string parameters = request.parameters;

            var result = new TAPresentMonitorJsonPagedResponse();

            using (LockManager.Locker.ReadLock())
            {
                if (CodeksConfigManager.haveLicense((int)CodeksExtensionsHwd.ExtensionTypes.TAPresentMonitor, (int)Licences.Version))
                {
                    int userId = 0;

                    if (CurrentSessionType == SessionTypes.None)
                    {
                        result.Status = -1;
                        result.Message = "Invalid session";
                        return result.JsonResultWrapped(true, true);
                    }

                    if (CurrentSessionType == SessionTypes.Administrator)
                    {
                        var rights = new List<AdminRight>();
                        rights.Add(new AdminRight(AdminRight.ObjectTypeEnum.Menu, AdminRight.ActionsEnum.Read, AdminRight.MenuActions.Menu_Presence.ToString()));
                        if (!checkAdminAnyRights(rights))
                        {
                            InsufficientTAPresenceRights(ref result, AdminRight.ObjectTypeEnum.Menu, AdminRight.ActionsEnum.Read, AdminRight.MenuActions.Menu_Presence.ToString());
                            return result.JsonResultWrapped(true, true);
                        }
                    }
                    else if (CurrentSessionType == SessionTypes.User)
                    {
                        userId = sessionData.User.Id;
                    }

                    // Sorting and column settings arrive inside the parameters string, which is
                    // split into a key/value dictionary here.
                    var pagingParams = JUtils.SplitStringParameter(parameters);

                    pagingParams.Add("onlytausers", "true");

                    // Set with the indexer, so these values replace whatever the client sent for
                    // the same keys.
                    pagingParams["mDataProp_0"] = "0";
                    pagingParams["mDataProp_1"] = "1";
                    pagingParams["mDataProp_7"] = "4";

                    // A missing key yields null, and then the sort switch below matches no case
                    // and keeps repository order.
                    var orderParam = GetValue<string>(pagingParams, "iSortCol_0");
                    var directionParam = GetValue<string>(pagingParams, "sSortDir_0");

                    // The same department list restricts both the paged query and the counters
                    // computed after sorting.
                    List<int> allowedDepartments = sessionData.GetAllowedDepartmentIds(AdminRight.ObjectTypeEnum.Administrator, AdminRight.ActionsEnum.Read);
                    int iTotalDisplayRecords = 0;
                    // Fills users with the requested window and sets iTotalDisplayRecords to the
                    // number of rows matching the search and filters.
                    UsersRepository.PagedGetUsers(iDisplayStart, iDisplayLength, iSortingCols, sSearch, bRegex, pagingParams, allowedDepartments, userId, out users, ref iTotalDisplayRecords, true);

                    List<TAPresentMonitorItem> tapresentmonitorlist = new List<TAPresentMonitorItem>();

                    foreach (MinimalUser usr in users)
                    {
                        int uid = Convert.ToInt32(usr.Id);
                        Statistic stat = StatisticsRepository.GetById(usr.TAStatusStatisticId);
                        TAPresentMonitorItem item = new TAPresentMonitorItem()
                        {
                            UserId = uid,
                            Firstname = usr.Firstname,
                            Lastname = usr.Lastname,
                            DepartmentName = usr.DepartmentName,
                            IsInHouse = usr.IsInHouse,
                            IsPresent = usr.IsPresent,
                            LastIntervalTime = usr.InTime
                        };
                        if (stat != null)
                        {
                            // A statistic without a description becomes an empty name rather than
                            // null.
                            item.DayStatisticName = stat.Description ?? string.Empty;
                            item.DayStatisticIconUrl = CodeksConfigManager.StatIconsFolder + stat.IconName;
                            item.IsRemoteWork = stat.IsPresenceAnnounce;
                        }
                        tapresentmonitorlist.Add(item);
                    }

                    // Sorting happens after paging, so only the users of this page are reordered.
                    // Columns 2 to 6 map to interval time, statistic name, present, in house and
                    // remote work; any other column or direction keeps repository order. For
                    // example iSortCol_0 "3" with sSortDir_0 "desc" orders the page by statistic
                    // name, descending.
                    switch (directionParam)
                    {
                        case "asc":
                            switch (orderParam)
                            {
                                case "2":
                                    tapresentmonitorlist = [.. tapresentmonitorlist.OrderBy(us => us.LastIntervalTime)];
                                    break;
                                case "3":
                                    tapresentmonitorlist = [.. tapresentmonitorlist.OrderBy(us => us.DayStatisticName)];
                                    break;
                                case "4":
                                    tapresentmonitorlist = [.. tapresentmonitorlist.OrderBy(us => us.IsPresent)];
                                    break;
                                case "5":
                                    tapresentmonitorlist = [.. tapresentmonitorlist.OrderBy(us => us.IsInHouse)];
                                    break;
                                case "6":
                                    tapresentmonitorlist = [.. tapresentmonitorlist.OrderBy(us => us.IsRemoteWork)];
                                    break;
                            }
                            break;
                        case "desc":
                            switch (orderParam)
                            {
                                case "2":
                                    tapresentmonitorlist = [.. tapresentmonitorlist.OrderByDescending(us => us.LastIntervalTime)];
                                    break;
                                case "3":
                                    tapresentmonitorlist = [.. tapresentmonitorlist.OrderByDescending(us => us.DayStatisticName)];
                                    break;
                                case "4":
                                    tapresentmonitorlist = [.. tapresentmonitorlist.OrderByDescending(us => us.IsPresent)];
                                    break;
                                case "5":
                                    tapresentmonitorlist = [.. tapresentmonitorlist.OrderByDescending(us => us.IsInHouse)];
                                    break;
                                case "6":
                                    tapresentmonitorlist = [.. tapresentmonitorlist.OrderByDescending(us => us.IsRemoteWork)];
                                    break;
                            }
                            break;
                    }

                    int iTotalRecords = 0;
                    int iPresent = 0;
                    int iInHouse = 0;

                    // Counters cover every time-attendance user in the allowed departments,
                    // ignoring search, paging and the user filter. For example three such users,
                    // one without a status record, one present and in house, one present but not
                    // in house, give total 3, present 2, in house 1.
                    foreach (var solukser in FentevoObjectCollection<User>.GetAll().Where(u => u.IsTimeAttendance && allowedDepartments.Contains(u.DepartmentId)))
                    {
                        var ans = TAUserStatusRepository.GetForUserIfExists(solukser.Id, false);
                        iTotalRecords += 1;
                        if (ans != null)
                        {
                            iPresent += ans.IsPresent ? 1 : 0;
                            iInHouse += ans.IsInHouse ? 1 : 0;
                        }
                    }

                    result.iTotalRecords = iTotalRecords;
                    result.iTotalDisplayRecords = iTotalDisplayRecords;
                    // The request's echo value is returned unchanged so the grid can match this
                    // response to its request.
                    result.sEcho = sEcho;
                    result.iPresent = iPresent;
                    result.iInHouse = iInHouse;
                    result.aaData = tapresentmonitorlist.ToArray();
                }
            }

            return result.JsonResultWrapped(true, true);
        }

        /// <summary>
        /// Returns default(T) when the key is missing; a value the converter cannot parse throws
        /// instead.
        /// </summary>
        private T GetValue<T>(Dictionary<string, string> pagingParams, string key)
        {
            T result;
            TryGetValue<T>(pagingParams, key, out result);

            return result;
        }

        /// <summary>
        /// Converts the stored text with the type's TypeDescriptor converter. For example key
        /// "iSortCol_0" holding "3" with T string gives "3" and true; a missing key gives
        /// default(T) and false.
        /// </summary>
        private bool TryGetValue<T>(Dictionary<string, string> pagingParams, string key, out T result)
        {
            string resultString;

            if (pagingParams.TryGetValue(key, out resultString))
            {
                var converter = System.ComponentModel.TypeDescriptor.GetConverter(typeof(T));
                if (converter != null)
                {
                    result = (T)converter.ConvertFromString(resultString);
                    return true;
                }
            }

            result = default(T);
            return false;
        }

        /// <summary>
        /// Uses status -1, the same code as an invalid session, so only the message tells them
        /// apart. The enum names are written out, giving for the presence check "User does not have
        /// required right Read on object Menu [Menu_Presence]".
        /// </summary>
        private void InsufficientTAPresenceRights(ref TAPresentMonitorJsonPagedResponse r, AdminRight.ObjectTypeEnum type, AdminRight.ActionsEnum action, string id)
        {
            r.Status = -1;
            string s = "User does not have required right " + action.ToString() + " on object " + type.ToString() + " [" + id + "]";
            r.Message = s;
            r.Translated = true;
        }
    }
}
