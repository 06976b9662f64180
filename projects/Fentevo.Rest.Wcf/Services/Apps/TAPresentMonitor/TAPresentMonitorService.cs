/*
 * Builds the time-attendance presence monitor: for each time-attendance user, whether they are
 * present, in the house or working remotely, plus the statistic describing their day state and its
 * icon URL. Both endpoints run under a read lock and a license check, then gate by session type.
 * No session yields nothing, an admin needs View on the Panel object for
 * MenuActions.MonitorPrisustva, and a user session is narrowed to that user's own row.
 * GetTAPresentList returns the whole list, resolving statistics from stored status with a
 * fallback, while PagedGetTAPresentList fetches one page through UsersRepository.PagedGetUsers,
 * sorts that page and adds headcounts. Query values come from the parameters string through
 * GetValue and TryGetValue.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Web;
using System.Drawing.Imaging;
using System.Security;
using System.Security.Cryptography;
using Fentevo.Application.Repositories;
using Fentevo.Application.Managers;
using Fentevo.Domain.TA;
using Fentevo.FentevoLib.Utils;
using Fentevo.Application;
using Fentevo.Application.TA.DataTypes;
using Fentevo.Application.TA;
using Fentevo.DAL;
using Fentevo.Domain;
using Fentevo.Models;
using Fentevo.DomainMapper;
using Fentevo.Application.Repositories.TA;

using Fentevo.Rest.Services.Apps.TAPresentMonitor;
using Fentevo.Rest.Services;

using static Fentevo.Application.Managers.RWLSExtension;
using static Fentevo.Domain.AdminRight;

namespace Fentevo.Rest.Services.Apps.TAPresentMonitor
{
    public class TAPresentMonitorService : ServiceBase, ITAPresentMonitorService
    {
        #region Constructor
        public TAPresentMonitorService()
        {
        }
        #endregion

        #region Methods
        /// <summary>
        /// A failed license or rights check returns the response with no PresentStatuses assigned
        /// and no error status.
        /// </summary>
        public TAPresentMonitorResponse GetTAPresentList(TAPresentMonitorRequest request)
        {
            TAPresentMonitorResponse response = new TAPresentMonitorResponse();

            using (LockManager.Locker.ReadLock())
            {
                if (CodeksConfigManager.haveLicense(8, 4))
                {
                    int sessionUserId = 0;

                    if (CurrentSessionType == FentevoLib.Definitions.SessionTypes.None)
                    {
                        return response;
                    }
                    else if (CurrentSessionType == FentevoLib.Definitions.SessionTypes.Admin)
                    {
                        List<AdminRight> rights = new List<AdminRight>();
                        rights.Add(new AdminRight(AdminRight.ObjectTypeEnum.Panel, AdminRight.ActionsEnum.View, MenuActions.MonitorPrisustva.ToString()));
                        if (!checkAdminAnyRights(rights))
                        {
                            return response;
                        }
                    }
                    else if (CurrentSessionType == FentevoLib.Definitions.SessionTypes.User)
                    {
                        // A user session keeps sessionUserId nonzero, which later filters the user
                        // list; admin sessions leave it 0 and see every time-attendance user.
                        sessionUserId = sessionData.User.Id;
                    }

                    response.PresentStatuses = new List<TAPresentMonitorItem>();

                    List<User> taUsers = UsersRepository.GetTAUsers(0, 0);
                    if (sessionUserId != 0)
                    {
                        // With session user 42 the list shrinks to user 42, or to nothing if that
                        // user is not among the time-attendance users.
                        taUsers = taUsers.Where(u => u.Id == sessionUserId).ToList();
                    }
                    List<TAPresentMonitorItem> presentMonitorList = new List<TAPresentMonitorItem>();

                    DateTime today = DateTime.Today;

                    foreach (var un in taUsers)
                    {
                        TAUserStatus us = TAUserStatusRepository.GetForUserIfExists(un.Id, false);


                        TAPresentMonitorItem userItem = new TAPresentMonitorItem();

                        userItem.UserId = un.Id;
                        userItem.Firstname = un.Firstname;
                        userItem.Lastname = un.Lastname;
                        userItem.DepartmentName = DepartmentsRepository.GetName(un.DepartmentId);
                        // Defaults of empty strings keep users with no status or no resolvable
                        // statistic in the list with a blank name and icon.
                        userItem.DayStatisticName = String.Empty;
                        userItem.DayStatisticIconUrl = String.Empty;

                        if (us != null)
                        {
                            userItem.IsInHouse = us.IsInHouse;
                            userItem.IsPresent = us.IsPresent;
                            userItem.LastIntervalTime = us.InTime;

                            // The statistic comes from the status's current interval; if none is
                            // found, a TAWorktimesNavigator built under the user's object write
                            // lock finds today's last interval and its StatId is tried instead.
                            Fentevo.Domain.Statistic stat = StatisticsRepository.GetById(us.Interval.StatisticId);

                            if (stat == null)
                            {
                                using (un.Locker.ObjectWriteLock())
                                {
                                    TAWorktimesNavigator viewNavigator = new TAWorktimesNavigator(un.Id, today);
                                    Worktime dayStateInterval = viewNavigator.GetLastDayInterval(today);

                                    stat = StatisticsRepository.GetById(dayStateInterval.StatId);
                                }
                            }

                            if (stat != null)
                            {
                                userItem.DayStatisticName = stat.Description;
                                // The icon URL is the folder and icon name joined directly, with
                                // no separator added: "icons/" and "work.png" give
                                // "icons/work.png".
                                userItem.DayStatisticIconUrl = CodeksConfigManager.StatIconsFolder + stat.IconName;
                                userItem.IsRemoteWork = stat.IsPresenceAnnounce;
                            }
                        }

                        response.PresentStatuses.Add(userItem);
                    }
                }
            }

            return response;
        }

        /// <summary>
        /// The arguments follow the iDisplayStart/iDisplayLength/sEcho paging style, and sEcho is
        /// handed back unchanged so the caller can match replies to requests.
        /// </summary>
        public TAPresentMonitorJsonPagedResponse PagedGetTAPresentList(int iDisplayStart, int iDisplayLength, int iColumns, string sSearch,
            bool bRegex, int sEcho, int iSortingCols, bool bSearchable_0,
            string parameters)
        {

            MinimalUser[] users = null;
            TAPresentMonitorJsonPagedResponse response = new TAPresentMonitorJsonPagedResponse();

            using (LockManager.Locker.ReadLock())
            {
                if (CodeksConfigManager.haveLicense(8, 4))
                {
                    int userId = 0;

                    if (CurrentSessionType == FentevoLib.Definitions.SessionTypes.None)
                    {
                        // A missing session is reported as Status -1 with "Invalid session",
                        // unlike the unpaged method, which returns silently.
                        response.Status = -1;
                        response.Message = "Invalid session";
                        return response;
                    }
                    else if (CurrentSessionType == FentevoLib.Definitions.SessionTypes.Admin)
                    {
                        List<AdminRight> rights = new List<AdminRight>();
                        rights.Add(new AdminRight(AdminRight.ObjectTypeEnum.Panel, AdminRight.ActionsEnum.View, MenuActions.MonitorPrisustva.ToString()));
                        if (!checkAdminAnyRights(rights))
                        {
                            InsufficientTAPresenceRights(ref response, AdminRight.ObjectTypeEnum.Panel, AdminRight.ActionsEnum.View, MenuActions.MonitorPrisustva.ToString());
                            return response;
                        }
                    }
                    else if (CurrentSessionType == FentevoLib.Definitions.SessionTypes.User)
                    {
                        userId = sessionData.User.Id;
                    }

                    // The parameters string is split into a dictionary, onlytausers is added, and
                    // mDataProp_0, _1 and _7 are overwritten with fixed values before the
                    // dictionary goes to the repository.
                    Dictionary<string, string> pagingParams = JUtils.SplitStringParameter(parameters);
                    pagingParams.Add("onlytausers", "true");

                    pagingParams["mDataProp_0"] = "0";
                    pagingParams["mDataProp_1"] = "1";
                    pagingParams["mDataProp_7"] = "4";

                    // A missing key gives null here, which matches no case in the sort switch
                    // below, so the repository order is kept.
                    string sortColumn = GetValue<string>(pagingParams, "iSortCol_0");
                    string sortDirection = GetValue<string>(pagingParams, "sSortDir_0");

                    // The allowed departments limit both the paged query and the headcounts
                    // further down.
                    List<int> allowedDepartments = sessionData.GetAllowedDepartmentIds(ObjectTypeEnum.TimeAttendance, ActionsEnum.View);

                    int total = 0;

                    // PagedGetUsers fills users with the page and total with the count of matching
                    // users, which becomes iTotalDisplayRecords.
                    UsersRepository.PagedGetUsers(iDisplayStart, iDisplayLength, iSortingCols, sSearch, bRegex,
                                   pagingParams, allowedDepartments, userId, out users, ref total, true);

                    List<TAPresentMonitorItem> presentMonitorList = new List<TAPresentMonitorItem>();

                    foreach (MinimalUser user in users)
                    {
                        int usId = Convert.ToInt32(user.Id);
                        // Unlike GetTAPresentList there is no navigator fallback; a missing
                        // statistic leaves the name and icon URL unset.
                        Fentevo.Domain.Statistic stat = StatisticsRepository.GetById(user.TAStatusStatisticId);

                        TAPresentMonitorItem userItem = new TAPresentMonitorItem
                        {
                            UserId = usId,
                            Firstname = user.Firstname,
                            Lastname = user.Lastname,
                            DepartmentName = user.DepartmentName,
                            IsInHouse = user.IsInHouse,
                            IsPresent = user.IsPresent,
                            LastIntervalTime = user.InTime
                        };

                        if (stat != null)
                        {
                            // A null description becomes an empty string so sorting and display
                            // get a value.
                            userItem.DayStatisticName = stat.Description ?? String.Empty;
                            userItem.DayStatisticIconUrl = CodeksConfigManager.StatIconsFolder + stat.IconName;
                            userItem.IsRemoteWork = stat.IsPresenceAnnounce;
                        }

                        presentMonitorList.Add(userItem);
                    }

                    // Sorting reorders only the page already fetched; columns 2 to 6 map to item
                    // fields, and any other column keeps the repository order. Direction "desc"
                    // with column "4" puts present users first within the page.
                    switch (sortDirection)
                    {
                        case "asc":
                            switch (sortColumn)
                            {
                                case "2": presentMonitorList = presentMonitorList.OrderBy(us => us.LastIntervalTime).ToList(); break;
                                case "3": presentMonitorList = presentMonitorList.OrderBy(us => us.DayStatisticName).ToList(); break;
                                case "4": presentMonitorList = presentMonitorList.OrderBy(us => us.IsPresent).ToList(); break;
                                case "5": presentMonitorList = presentMonitorList.OrderBy(us => us.IsInHouse).ToList(); break;
                                case "6": presentMonitorList = presentMonitorList.OrderBy(us => us.IsRemoteWork).ToList(); break;
                            }
                            break;
                        case "desc":
                            switch (sortColumn)
                            {
                                case "2": presentMonitorList = presentMonitorList.OrderByDescending(us => us.LastIntervalTime).ToList(); break;
                                case "3": presentMonitorList = presentMonitorList.OrderByDescending(us => us.DayStatisticName).ToList(); break;
                                case "4": presentMonitorList = presentMonitorList.OrderByDescending(us => us.IsPresent).ToList(); break;
                                case "5": presentMonitorList = presentMonitorList.OrderByDescending(us => us.IsInHouse).ToList(); break;
                                case "6": presentMonitorList = presentMonitorList.OrderByDescending(us => us.IsRemoteWork).ToList(); break;
                            }
                            break;
                    }

                    int userCnt = 0;
                    int presentCnt = 0;
                    int inHouseCnt = 0;

                    // The headcounts cover every time-attendance user in the allowed departments,
                    // regardless of search or paging; a user with no status counts toward the
                    // total but not toward present or in-house. Ten users with six present give
                    // iTotalRecords 10 and iPresent 6.
                    foreach (User us in FentevoObjectCollection<User>.GetAll().Where(u => u.IsTimeAttendance && allowedDepartments.Contains(u.DepartmentId)))
                    {
                        TAUserStatus usSt = TAUserStatusRepository.GetForUserIfExists(us.Id, false);
                        userCnt++;
                        if (usSt != null)
                        {
                            presentCnt += usSt.IsPresent ? 1 : 0;
                            inHouseCnt += usSt.IsInHouse ? 1 : 0;
                        }
                    }

                    response.iTotalRecords = userCnt;
                    // iTotalRecords is the overall headcount, while iTotalDisplayRecords is the
                    // repository's count after filtering.
                    response.iTotalDisplayRecords = total;
                    response.sEcho = sEcho;
                    response.iPresent = presentCnt;
                    response.iInHouse = inHouseCnt;
                    response.aaData = presentMonitorList.ToArray();
                }
            }

            return response;
        }


        /// <summary>
        /// Returns default(T), null for string, when the key is absent.
        /// </summary>
        private T GetValue<T>(Dictionary<string, string> pagingParams, string key)
        {
            T value;
            this.TryGetValue(pagingParams, key, out value);
            return value;
        }

        /// <summary>
        /// Converts the text with the TypeDescriptor converter for T; for string the text comes
        /// back unchanged, while for a type such as int, unparseable text like "abc" makes
        /// ConvertFromString throw.
        /// </summary>
        private bool TryGetValue<T>(Dictionary<string, string> pagingParams, string key, out T result)
        {
            string valueString;
            if (pagingParams.TryGetValue(key, out valueString))
            {
                var converter = TypeDescriptor.GetConverter(typeof(T));
                if (converter != null)
                {
                    result = (T)converter.ConvertFromString(valueString);
                    return true;
                }
            }
            result = default(T);
            return false;
        }

        /// <summary>
        /// Uses the same Status -1 as an invalid session, with a ready English message, so
        /// Translated is true.
        /// </summary>
        public void InsufficientTAPresenceRights(ref TAPresentMonitorJsonPagedResponse r, AdminRight.ObjectTypeEnum type, ActionsEnum action, string id)
        {
            r.Status = -1;
            String message = "User does not have required right " + action.ToString() + " on object " + type.ToString() + " [" + id + "]";
            r.Message = message;
            r.Translated = true;
        }

        #endregion
    }
}
