/*
 * Serves user lookups over HTTP POST for web-console sessions and self-service sessions. Each read
 * endpoint follows the same path. For web sessions it first checks a list of admin read rights. It
 * then narrows the result to the departments the session may see, or to the session's own user,
 * and queries the repositories while holding a LockManager lock. Finally it records a trace entry,
 * and a CodeksACLException anywhere in the work becomes an empty result. PagedUsersGetCustomizable
 * wraps InternalPagedUsersGet: before the call it rewrites the DataTables column parameters from
 * stored settings, and afterwards it turns the returned MinimalUser array into rows of strings
 * whose column order comes from those same settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Fentevo.Rest.Services;
using Fentevo.Rest.Shared.Requests;
using Fentevo.Rest.Services.Users;
using Fentevo.Rest.Extensions;
using Microsoft.Extensions.Logging;
using Fentevo.Rest.Shared.Responses;
using Fentevo.Application.Repositories;
using Fentevo.Application.Repositories.TA;
using Fentevo.DAL;
using Fentevo.Domain;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Utils;
using Fentevo.Application.Managers;
using Fentevo.DomainMapper;

namespace Fentevo.Rest.Controllers
{
    [ApiController]
    public partial class UserController : FentevoWebApiControllerBase
    {
        private readonly ILogger<UserController> _logger;

        /// <summary>
        /// Hands its own type and the context accessor to FentevoWebApiControllerBase; the injected
        /// ILogger is only stored in _logger, while the methods below write through log.
        /// </summary>
        public UserController(ILogger<UserController> logger, IHttpContextAccessor httpContextAccessor) : base(typeof(UserController), httpContextAccessor)
        {
            _logger = logger;
        }

        /// <summary>
        /// Gets user/users. Can get:
        ///   - specific user
        ///   - all users
        ///   - work-attendance users
        ///   - specific amount of users
        /// Get methods may include other data as following:
        ///   - list of user cards
        ///   - list of accesscollections per user
        ///   - list of rights per user
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("access/users/get")]
        public UsersServiceResponse Get(UsersServiceRequest request)
        {
            // The IN entry pairs with the OUT entry written just before the final return; the
            // early returns for missing rights, no departments or an unknown user leave the method
            // without writing OUT.
            log.LogMessage(Fentevo.FentevoLib.Logger.Message.ENTERING, "IN", "", "Get");
            // The lock comes from a using block, so it is released on every exit, including the
            // early returns and the path through the catch below.
            using (LockManager.Locker.UpgradableReadLock())
            {
                UsersServiceResponse response = new UsersServiceResponse();

                try
                {
                    // Zero means "no fixed user". It becomes the session's own id only for
                    // SELF_SERVICE sessions, and the later branches use it both to pick the
                    // single-user path and to bypass the department filter.
                    var userId = 0;
                    if (this.sessionData.SessionType == SessionTypes.WEB)
                    {
                        // These eight READ rights on O_USER are handed together to
                        // checkAdminAnyRights. Sessions that are neither WEB nor SELF_SERVICE skip
                        // this block entirely and keep userId at 0.
                        List<AdminRight> rights = new List<AdminRight>();
                        rights.Add(new AdminRight(AdminRight.ObjectTypeEnum.O_USER, AdminRight.ActionsEnum.A_READ, AdminRight.MenuActions.A_MENU_ACCESS_USER_READ.ToString()));
                        rights.Add(new AdminRight(AdminRight.ObjectTypeEnum.O_USER, AdminRight.ActionsEnum.A_READ, AdminRight.MenuActions.A_MENU_USER_ADMIN_EDIT_READ.ToString()));
                        rights.Add(new AdminRight(AdminRight.ObjectTypeEnum.O_USER, AdminRight.ActionsEnum.A_READ, AdminRight.MenuActions.A_MENU_TIME_ATTENDANCE_READ.ToString()));
                        rights.Add(new AdminRight(AdminRight.ObjectTypeEnum.O_USER, AdminRight.ActionsEnum.A_READ, AdminRight.MenuActions.A_MENU_CONFIG_MANAGEMENT_READ.ToString()));
                        rights.Add(new AdminRight(AdminRight.ObjectTypeEnum.O_USER, AdminRight.ActionsEnum.A_READ, AdminRight.MenuActions.A_MENU_ACCESS_ZONE_READ.ToString()));
                        rights.Add(new AdminRight(AdminRight.ObjectTypeEnum.O_USER, AdminRight.ActionsEnum.A_READ, AdminRight.MenuActions.A_MENU_DOOR_READ.ToString()));
                        rights.Add(new AdminRight(AdminRight.ObjectTypeEnum.O_USER, AdminRight.ActionsEnum.A_READ, AdminRight.MenuActions.A_MENU_READER_READ.ToString()));
                        rights.Add(new AdminRight(AdminRight.ObjectTypeEnum.O_USER, AdminRight.ActionsEnum.A_READ, AdminRight.MenuActions.A_MENU_REPORT_EXPORT_READ.ToString()));
                        if (!this.checkAdminAnyRights(rights))
                        {
                            // The failure response always names A_MENU_ACCESS_USER_READ, whichever
                            // of the listed rights the caller lacks.
                            InsufficientUserRights(ref response, AdminRight.ObjectTypeEnum.O_USER, AdminRight.ActionsEnum.A_READ, AdminRight.MenuActions.A_MENU_ACCESS_USER_READ.ToString());
                            return response;
                        }
                    }
                    else if (this.sessionData.SessionType == SessionTypes.SELF_SERVICE)
                    {
                        // only get own user
                        userId = this.sessionData.User.Id;
                    }

                    // Department ids come from the session and drive every later filter. In the
                    // list branches, a user is returned only if its DepartmentId is in this list.
                    List<int> allowedDepartments = this.sessionData.GetAllowedDepartmentIds();
                    // Both conditions must hold to stop here. A self-service session with no
                    // departments still continues, because userId is non-zero and the single-user
                    // branch does not need departments for its own record. Example: departments []
                    // and userId 12 continues; departments [] and userId 0 returns an empty list.
                    if (allowedDepartments.Count == 0 && userId == 0)
                    {
                        log.LogMessage(Fentevo.FentevoLib.Logger.Message.UNAUTHORIZED_ACCESS, "User has no rights on departments", "", "Get");
                        response.Users = new List<User>();
                        return response;
                    }

                    // The three trace and drive-route variables are left unassigned here, and each
                    // branch below assigns all three before they are read after the if/else.
                    List<User> userList = new List<User>();
                    string traceMessage;
                    int traceObjId;
                    bool getDriveRouteData;
                    // The null-conditional makes a missing User compare as null > 0, which is
                    // false. A request with no user, or with id 0, therefore falls through to the
                    // list branches, unless the session is self-service.
                    if (userId > 0 || request.User?.Id > 0)
                    {
                        // Get one specified user
                        var user = UsersRepository.GetUser(userId > 0 ? userId : request.User.Id);
                        // A missing user ends the request with UnknownUser before any trace
                        // message is saved.
                        if (user == null)
                        {
                            response.Status = ResponseStatus.UnknownUser;
                            response.Message = "UnknownUser";
                            return response;
                        }

                        // Own record passes regardless of department. Any other user outside the
                        // allowed departments is dropped without changing Status, so the caller
                        // gets an empty list, and the trace below still records the requested
                        // user's id.
                        if (user.Id == userId || allowedDepartments.Contains(user.DepartmentId))
                            userList.Add(user);

                        traceMessage = "Read user";
                        traceObjId = user.Id;
                        // Drive routes are loaded only in the single-user branch, only when the
                        // request asks for them, and only when CodeksConfigManager.haveLicense(7,
                        // 14) returns true.
                        getDriveRouteData = request.getDriveRoutes && CodeksConfigManager.haveLicense(7, 14);
                    }
                    else
                    {
                        // The TA branch uses request.Offset and request.Limit, but the department
                        // FindAll runs after the repository has applied them. A page can therefore
                        // hold fewer than Limit users even when more exist in later pages.
                        if (request.onlyTAUsers)
                        {
                            // Get workattendance users, including disabled/expired
                            userList = UsersRepository.GetTAUsers(request.Offset, request.Limit).FindAll(user => allowedDepartments.Contains(user.DepartmentId));
                            // List reads trace with object id 0, since no single user is
                            // concerned.
                            traceMessage = "Read TA users";
                            traceObjId = 0;
                            getDriveRouteData = false; // drive routes are only for users (not for TA users)
                        }
                        else
                        {
                            // Get all users, including disabled/expired
                            userList = UsersRepository.GetAllUsers().FindAll(user => allowedDepartments.Contains(user.DepartmentId));
                            // Unlike the TA branch, GetAllUsers takes no paging arguments, so
                            // Offset and Limit are ignored when onlyTAUsers is false.
                            traceMessage = "Read users";
                            traceObjId = 0;
                            getDriveRouteData = false;
                        }
                    }

                    // Taken once so that every user in the loop is checked against the same
                    // instant for access collections and for the drive route valid on that day.
                    DateTime now = DateTime.Now;
                    // When nothing extra is requested, the filtered list is returned as it came
                    // from the repository. Otherwise each user is passed through Clone() and the
                    // extras are set on that result.
                    if ((request.getUserCards || request.getAccessGroups || request.getUserRights || request.getFingerTemplates) || getDriveRouteData)
                    {
                        response.Users = new List<User>();
                        foreach (User user in userList)
                        {
                            // Cards, access groups, rights, finger templates and drive routes are
                            // attached to the value returned by Clone(), not to the instance held
                            // in userList.
                            User u = user.Clone();
                            if (request.getUserCards)
                                u.UserCard = UserCardsRepository.GetByUserId(user.Id);
                            // Access collections are looked up by user id together with the user's
                            // card and the shared timestamp now.
                            if (request.getAccessGroups)
                                u.AccessGroupsList = AccessGroupsRepository.GetAccessCollectionsByUserId(user.Id, user.Card, now);
                            if (request.getUserRights)
                                u.Rights = UsersRepository.GetRightsByUserId(user.Id);
                            if (request.getFingerTemplates)
                                u.FingerTemplate = FingerTemplatesRepository.GetByUserId(user.Id);

                            // Only a route of type DRT_USER that is valid on the current day is
                            // used, and its data rows are fetched by that route's id. When no
                            // route is valid, DriveRoute and DriveRouteData are not assigned.
                            if (getDriveRouteData)
                            {
                                DriveRouteSet dr = DriveRoutesRepository.GetDriveRouteValidOnDay(user.Id, now, DriveRouteTypes.DRT_USER);
                                if (dr != null)
                                {
                                    List<DriveRouteData> drs = DriveRoutesRepository.GetDriveRouteDataForRoute(dr.Id);
                                    u.DriveRoute = dr;
                                    u.DriveRouteData = drs;
                                }
                            }

                            response.Users.Add(u);
                        }
                    }
                    else
                    {
                        // No copy is made here, so response.Users is the same list the branches
                        // above built.
                        response.Users = userList;
                    }

                    // The trace uses the message and object id chosen by whichever branch ran; the
                    // single-user branch passes the user's id, and the list branches pass 0.
                    SaveTraceMessage(FentevoLib.Definitions.ServiceIds.CONSOLE_USER_GET, FentevoLib.Definitions.TraceAction.TA_READ, typeof(User), traceObjId, traceMessage);
                }
                catch (CodeksACLException)
                {
                    // The catch replaces Users with an empty list, even if some users were already
                    // added, and leaves Status and Message as they were.
                    response.Users = new List<User>();
                }

                log.LogMessage(Fentevo.FentevoLib.Logger.Message.ENTERING, "OUT", "", "Get");
                return response;
            }
        }

        [HttpPost]
        [Route("access/users/minimalget")]
        public UsersServiceMinimalGetResponse MinimalUsersGet(UsersServiceRequest request)
        {
            log.LogMessage(Fentevo.FentevoLib.Logger.Message.ENTERING, "IN", "", "MinimalUsersGet");
            // The response is created outside the lock, so the early return for missing rights
            // still hands back this instance.
            UsersServiceMinimalGetResponse response = new UsersServiceMinimalGetResponse();
            using (LockManager.Locker.UpgradableReadLock())
            {
                try
                {
                    // This endpoint checks a different set of five READ rights from Get. It has no
                    // self-service branch, so every non-WEB session skips the check and is limited
                    // only by what GetAllowedUsers returns.
                    if (this.sessionData.SessionType == SessionTypes.WEB)
                    {
                        List<AdminRight> rights = new List<AdminRight>();
                        rights.Add(new AdminRight(AdminRight.ObjectTypeEnum.O_USER, AdminRight.ActionsEnum.A_READ, AdminRight.MenuActions.A_MENU_ACCESS_USER_READ.ToString()));
                        rights.Add(new AdminRight(AdminRight.ObjectTypeEnum.O_USER, AdminRight.ActionsEnum.A_READ, AdminRight.MenuActions.A_MENU_USER_ADMIN_EDIT_READ.ToString()));
                        rights.Add(new AdminRight(AdminRight.ObjectTypeEnum.O_USER, AdminRight.ActionsEnum.A_READ, AdminRight.MenuActions.A_MENU_LOCAL_STREAM_ADMIN_READ.ToString()));
                        rights.Add(new AdminRight(AdminRight.ObjectTypeEnum.O_USER, AdminRight.ActionsEnum.A_READ, AdminRight.MenuActions.A_MENU_USER_TABLE_MANAGEMENT_READ.ToString()));
                        rights.Add(new AdminRight(AdminRight.ObjectTypeEnum.O_USER, AdminRight.ActionsEnum.A_READ, AdminRight.MenuActions.A_MENU_REPORT_EXPORT_READ.ToString()));
                        if (!this.checkAdminAnyRights(rights))
                        {
                            InsufficientUserRights(ref response, AdminRight.ObjectTypeEnum.O_USER, AdminRight.ActionsEnum.A_READ, AdminRight.MenuActions.A_MENU_ACCESS_USER_READ.ToString());
                            return response;
                        }
                    }

                    // Commit runs only when the whole block succeeds. A CodeksACLException thrown
                    // inside skips it, and the transaction is disposed uncommitted on the way to
                    // the catch.
                    using (FentevoTransaction transaction = Fentevo.DAL.DBManager.dbHelper.BeginTransaction())
                    {
                        // The user set comes from the session rather than from a department filter
                        // here. onlyTAUsers narrows it by IsTimeAttendance, and Offset and Limit
                        // are not used at all.
                        List<User> users = sessionData.GetAllowedUsers();
                        if (request.onlyTAUsers)
                            users = users.FindAll(u => u.IsTimeAttendance);

                        // Only id, first name and last name are copied into each MinimalUser.
                        response.MinimalUsers = users.Select(u => new MinimalUser(u.Id, u.Firstname, u.Lastname)).ToList();

                        SaveTraceMessage(FentevoLib.Definitions.ServiceIds.CONSOLE_USER_MINIMAL_GET, FentevoLib.Definitions.TraceAction.TA_READ, typeof(User), 0, "Read users");

                        transaction.Commit();
                    }
                }
                catch (CodeksACLException)
                {
                    // On an ACL failure the caller gets an empty list and no trace entry.
                    response.MinimalUsers = new List<MinimalUser>();
                }
            }

            log.LogMessage(Fentevo.FentevoLib.Logger.Message.ENTERING, "OUT", "", "MinimalUsersGet");
            return response;
        }

        [HttpPost]
        [Route("json/PagedUsersGet")]
        public Microsoft.AspNetCore.Mvc.JsonResult PagedUsersGet([FromBody] Fentevo.FentevoLib.Definitions.DataTablesRequest request)
        {
            log.LogMessage(Fentevo.FentevoLib.Logger.Message.ENTERING, "IN", "", "PagedUsersGet");
            // All the work is done by InternalPagedUsersGet; this wrapper only adds the IN and OUT
            // log entries and wraps the result with JsonResultWrapped(true, true).
            UsersServiceJsonPagedResponse response = InternalPagedUsersGet(request);
            log.LogMessage(Fentevo.FentevoLib.Logger.Message.ENTERING, "OUT", "", "PagedUsersGet");
            return response.JsonResultWrapped(true, true);
        }

        /// <summary>
        /// Shared by PagedUsersGet and PagedUsersGetCustomizable. It reads DataTables paging,
        /// sorting and search fields from the request, plus a packed parameters string, and fills a
        /// UsersServiceJsonPagedResponse. Its aaData is assigned only on the success path and in
        /// the catch.
        /// </summary>
        private UsersServiceJsonPagedResponse InternalPagedUsersGet(Fentevo.FentevoLib.Definitions.DataTablesRequest request)
        {
            log.LogMessage(Fentevo.FentevoLib.Logger.Message.ENTERING, "IN", "", "PagedUsersGet");

            int start = request.iDisplayStart;
            int length = request.iDisplayLength;
            int iColumns = request.iColumns;
            string sSearch = request.sSearch;
            bool bRegex = request.bRegex;
            int sEcho = request.sEcho;
            int iSortingCols = request.iSortingCols;
            bool bSearchable_0 = request.bSearchable_0;
            string parameters = request.parameters;

            UsersServiceJsonPagedResponse response = new UsersServiceJsonPagedResponse();
            // sEcho is copied back first so that every exit, including the rights failure, returns
            // the value the DataTables client sent with the request.
            response.sEcho = sEcho;
            // The lock is taken before the transaction, and both are released by their using
            // blocks in reverse order on each return.
            using (LockManager.Locker.UpgradableReadLock())
            {
                using (FentevoTransaction transaction = Fentevo.DAL.DBManager.dbHelper.BeginTransaction())
                {
                    try
                    {
                        // Zero means no own-user restriction, as in Get. The session's own id is
                        // used only for self-service sessions that may view or edit their own time
                        // and attendance; other self-service sessions fall back to the department
                        // list alone.
                        int userId = 0;
                        if (this.sessionData.SessionType == SessionTypes.WEB)
                        {
                            List<AdminRight> rights = new List<AdminRight>();
                            rights.Add(new AdminRight(AdminRight.ObjectTypeEnum.O_USER, AdminRight.ActionsEnum.A_READ, AdminRight.MenuActions.A_MENU_ACCESS_USER_READ.ToString()));
                            rights.Add(new AdminRight(AdminRight.ObjectTypeEnum.O_USER, AdminRight.ActionsEnum.A_READ, AdminRight.MenuActions.A_MENU_ACCESS_GROUP_USERS_ADD.ToString()));
                            rights.Add(new AdminRight(AdminRight.ObjectTypeEnum.O_USER, AdminRight.ActionsEnum.A_READ, AdminRight.MenuActions.A_MENU_USER_ADMIN_EDIT_READ.ToString()));
                            rights.Add(new AdminRight(AdminRight.ObjectTypeEnum.O_USER, AdminRight.ActionsEnum.A_READ, AdminRight.MenuActions.A_MENU_LOCAL_STREAM_ADMIN_READ.ToString()));
                            rights.Add(new AdminRight(AdminRight.ObjectTypeEnum.O_USER, AdminRight.ActionsEnum.A_READ, AdminRight.MenuActions.A_MENU_TIME_ATTENDANCE_READ.ToString()));
                            rights.Add(new AdminRight(AdminRight.ObjectTypeEnum.O_USER, AdminRight.ActionsEnum.A_READ, AdminRight.MenuActions.A_MENU_REPORT_EXPORT_READ.ToString()));
                            if (!this.checkAdminAnyRights(rights))
                            {
                                InsufficientUserRights(ref response, AdminRight.ObjectTypeEnum.O_USER, AdminRight.ActionsEnum.A_READ, AdminRight.MenuActions.A_MENU_ACCESS_USER_READ.ToString());
                                return response;
                            }
                        }
                        else if ((this.sessionData.SessionType == SessionTypes.SELF_SERVICE) && (this.sessionData.User.ViewOwnTimeAndAttendance || this.sessionData.User.EditOwnTA))
                        {
                            userId = this.sessionData.User.Id;
                        }

                        // The packed parameters string is split into key/value pairs.
                        // PagedUsersGetCustomizable depends on this, because it rewrites the same
                        // keys before calling in.
                        Dictionary<string, string> dataParams = JUtils.SplitStringParameter(parameters);

                        string restrictionUserRight = null;
                        // An optional userRightToFilterBy entry switches which departments are
                        // allowed. When it is present and non-empty, departments are taken from
                        // the session for that object type with action A_CREATE instead of the
                        // session's default list.
                        if (dataParams.ContainsKey("userRightToFilterBy"))
                        {
                            restrictionUserRight = dataParams["userRightToFilterBy"];
                        }
                        List<int> allowedDepartmentIds;
                        if (!String.IsNullOrEmpty(restrictionUserRight))
                        {
                            AdminRight.ObjectTypeEnum restrictionUserRightObjecttype;
                            bool rightParsed = Enum.TryParse(restrictionUserRight, out restrictionUserRightObjecttype);
                            allowedDepartmentIds = this.sessionData.GetAllowedDepartmentIds(restrictionUserRightObjecttype, AdminRight.ActionsEnum.A_CREATE);
                        }
                        else
                        {
                            allowedDepartmentIds = this.sessionData.GetAllowedDepartmentIds();
                        }

                        // The total is set before the department check, so even the empty early
                        // return below reports it to the client.
                        response.iTotalRecords = Fentevo.DomainMapper.FentevoObjectCollection<User>.Count();

                        // With no departments and no own-user id, the method returns without
                        // querying, without saving a trace and without committing. aaData and
                        // iTotalDisplayRecords are left unassigned.
                        if ((allowedDepartmentIds.Count == 0) && (userId == 0))
                        {
                            return response;
                        }

                        int totalDisplayRecords = 0;

                        Fentevo.Domain.MinimalUser[] aaData = null;

                        // The repository receives the DataTables paging, sorting and search values
                        // together with the allowed departments and the own-user id. It writes the
                        // page into aaData and the filtered count into totalDisplayRecords.
                        UsersRepository.PagedGetUsers(start, length, iSortingCols, sSearch, bRegex, dataParams,
                            allowedDepartmentIds, userId,
                            out aaData, ref totalDisplayRecords, false);
                        response.iTotalDisplayRecords = totalDisplayRecords;

                        response.aaData = aaData;
                        // The trace for paged reads carries object id 0 and no message text.
                        SaveTraceMessage(FentevoLib.Definitions.ServiceIds.CONSOLE_USER_PAGED_GET, FentevoLib.Definitions.TraceAction.TA_READ, typeof(User), 0, null);

                        // Commit is reached only after the response is fully filled.
                        transaction.Commit();
                    }
                    catch (CodeksACLException)
                    {
                        // An ACL failure gives an empty array, not null, and leaves the counts
                        // already set unchanged.
                        response.aaData = new List<Fentevo.Domain.MinimalUser>().ToArray();
                    }
                }
            }
            log.LogMessage(Fentevo.FentevoLib.Logger.Message.ENTERING, "OUT", "", "PagedUsersGet");

            return response;
        }


        /// <summary>
        /// Gets users and returns data in old format (for data tables)
        /// </summary>
        [HttpPost]
        [Route("json/PagedUsersGetCustomizable")]
        public DatatablesJsonResponse PagedUsersGetCustomizable([FromBody] Fentevo.FentevoLib.Definitions.DataTablesRequest request)
        {
            log.LogMessage(Fentevo.FentevoLib.Logger.Message.ENTERING, "IN", "", "PagedUsersGetCustomizable");
            // aaData starts as an empty list, so the response still carries a row list when no
            // users come back.
            DatatablesJsonResponse response = new DatatablesJsonResponse();
            response.aaData = new List<List<String>>();

            // The same parameters string InternalPagedUsersGet will parse is split here so that
            // its column keys can be rewritten first.
            Dictionary<string, string> dataParams = JUtils.SplitStringParameter(request.parameters);

            string[] dataTableColumns;
            string[] dataTableHoverColumns;

            // A plain read lock covers only the settings reads; InternalPagedUsersGet takes its
            // own lock afterwards.
            using (LockManager.Locker.ReadLock())
            {
                // get datatable columns
                dataTableColumns = Fentevo.Application.Repositories.SettingsRepository.GetValue("InterfaceTAUsersDataTable", "1,2,6,3").Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries).ToArray();
                dataTableHoverColumns = Fentevo.Application.Repositories.SettingsRepository.GetValue("InterfaceTAUsersDataHover", "2,1,6,5,4,3").Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries).ToArray();

                // requestType picks which pair of settings is used. Any other value, or no
                // requestType at all, keeps the TA defaults read above.
                if (dataParams.ContainsKey("requestType"))
                {
                    // table config was set on client side
                    if (dataParams["requestType"] == "Groups")
                    {
                        dataTableColumns = Fentevo.Application.Repositories.SettingsRepository.GetValue("InterfaceGroupsUsersDataTable", "1,2,3").Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries).ToArray();
                        dataTableHoverColumns = Fentevo.Application.Repositories.SettingsRepository.GetValue("InterfaceGroupsUsersDataHover", "2,1,6,5,4,3").Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries).ToArray();
                    }
                    else if (dataParams["requestType"] == "Reports")
                    {
                        dataTableColumns = Fentevo.Application.Repositories.SettingsRepository.GetValue("InterfaceReportsUsersDataTable", "1,2,4,3").Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries).ToArray();
                        dataTableHoverColumns = Fentevo.Application.Repositories.SettingsRepository.GetValue("InterfacReportsUsersDataHover", "2,1,6,5,4,3").Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries).ToArray();
                    }
                    else if (dataParams["requestType"] == "Users")
                    {
                        dataTableColumns = Fentevo.Application.Repositories.SettingsRepository.GetValue("InterfaceUsersUsersDataTable", "1,2,6,5,4,3").Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries).ToArray();
                        dataTableHoverColumns = Fentevo.Application.Repositories.SettingsRepository.GetValue("InterfaceUsersUsersDataHover", "2,1,6,5,4,3").Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries).ToArray();
                    }
                }
            }

            // Client-supplied column keys mDataProp_0, mDataProp_1 and so on are removed up to the
            // first missing index. The server then writes its own keys from the stored column
            // list.
            int index = 0;
            while (dataParams.ContainsKey("mDataProp_" + index))
            {
                dataParams.Remove("mDataProp_" + index);
                index++;
            }
            string mySortColumStr;
            // The client counts the id and row-class columns that lead every row, so the sort
            // index is shifted down by two. Example: "4" becomes "2". A non-numeric value makes
            // Int32.Parse throw, and nothing here catches it.
            if (dataParams.ContainsKey("iSortCol_0"))
            {
                mySortColumStr = dataParams["iSortCol_0"];
                dataParams["iSortCol_0"] = (Int32.Parse(mySortColumStr) - 2).ToString();
            }

            // id and rowClass are the first two columns every time
            index = 0;
            // For each configured column position i, mDataProp_i is set to the numeric
            // MinimalUser.ResultOrder value to sort by. A code with no case leaves that key
            // absent.
            while (index < dataTableColumns.Length)
            {
                int userDataField;
                // A failed parse is logged, and userDataField then holds 0; the switch still runs
                // on that value.
                if (!Int32.TryParse(dataTableColumns[index], out userDataField))
                    log.LogMessage(Fentevo.FentevoLib.Logger.Message.RESOURCE_OBTAINING_ERROR, "InterfaceUsersDataTable saved in database is in incorrect format", "InterfaceUsersDataTable value: " + dataTableColumns[index]);
                switch (userDataField)
                {
                    case (int)UserDataFields.UDF_LASTNAME:
                        dataParams["mDataProp_" + index] = ((int)MinimalUser.ResultOrder.RO_LASTNAME).ToString();
                        break;
                    case (int)UserDataFields.UDF_FIRSTNAME:
                        dataParams["mDataProp_" + index] = ((int)MinimalUser.ResultOrder.RO_FIRSTNAME).ToString();
                        break;
                    case (int)UserDataFields.UDF_DEPARTMENT:
                        dataParams["mDataProp_" + index] = ((int)MinimalUser.ResultOrder.RO_DEPARTMENTNAME).ToString();
                        break;
                    case (int)UserDataFields.UDF_DEPARTMENTGROUP:
                        dataParams["mDataProp_" + index] = ((int)MinimalUser.ResultOrder.RO_GROUPNAME).ToString();
                        break;
                    case (int)UserDataFields.UDF_CARD:
                        dataParams["mDataProp_" + index] = ((int)MinimalUser.ResultOrder.RO_CARD).ToString();
                        break;
                    case (int)UserDataFields.UDF_REGISTRATIONNUMBER:
                        dataParams["mDataProp_" + index] = ((int)MinimalUser.ResultOrder.RO_PERSONALID).ToString();
                        break;
                    case (int)UserDataFields.UDF_EMAIL:
                        dataParams["mDataProp_" + index] = ((int)MinimalUser.ResultOrder.RO_EMAIL).ToString();
                        break;
                    // Time attendance and planned leave have no sort field of their own and sort
                    // by last name; their cells are filled with empty strings further down.
                    case (int)UserDataFields.UDF_TIMEATTENDANCE:
                        dataParams["mDataProp_" + index] = ((int)MinimalUser.ResultOrder.RO_LASTNAME).ToString();
                        break;
                    case (int)UserDataFields.UDF_PLANNEDLEAVE:
                        dataParams["mDataProp_" + index] = ((int)MinimalUser.ResultOrder.RO_LASTNAME).ToString();
                        break;
                    case (int)UserDataFields.UDF_USERNAME:
                        dataParams["mDataProp_" + index] = ((int)MinimalUser.ResultOrder.RO_USERNAME).ToString();
                        break;
                    case (int)UserDataFields.UDF_CALENDAR:
                        dataParams["mDataProp_" + index] = ((int)MinimalUser.ResultOrder.RO_CALENDAR).ToString();
                        break;
                    case (int)UserDataFields.UDF_EXTERNALID:
                        dataParams["mDataProp_" + index] = ((int)MinimalUser.ResultOrder.RO_EXTERNALID).ToString();
                        break;
                    case (int)UserDataFields.UDF_EXPORTID:
                        dataParams["mDataProp_" + index] = ((int)MinimalUser.ResultOrder.RO_EXPORTID).ToString();
                        break;
                    case (int)UserDataFields.UDF_CUSTUM1:
                        dataParams["mDataProp_" + index] = ((int)MinimalUser.ResultOrder.RO_CUSTOMFIELD1).ToString();
                        break;
                    case (int)UserDataFields.UDF_CUSTUM2:
                        dataParams["mDataProp_" + index] = ((int)MinimalUser.ResultOrder.RO_CUSTOMFIELD2).ToString();
                        break;
                    case (int)UserDataFields.UDF_CUSTUM3:
                        dataParams["mDataProp_" + index] = ((int)MinimalUser.ResultOrder.RO_CUSTOMFIELD3).ToString();
                        break;
                    case (int)UserDataFields.UDF_CUSTUM4:
                        dataParams["mDataProp_" + index] = ((int)MinimalUser.ResultOrder.RO_VEHICLEREGISTRATIONPLATE).ToString();
                        break;
                    default:
                        break;
                }
                index += 1;
            }

            // The rewritten pairs are packed back into request.parameters, because
            // InternalPagedUsersGet reads only that string.
            request.parameters = JUtils.ConcatStringParameters(dataParams);
            UsersServiceJsonPagedResponse mainGetResponse = this.InternalPagedUsersGet(request);

            // sEcho is widened to long to fit DatatablesJsonResponse; the counts are copied as
            // they are.
            response.sEcho = (long)mainGetResponse.sEcho;
            response.iTotalDisplayRecords = mainGetResponse.iTotalDisplayRecords;
            response.iTotalRecords = mainGetResponse.iTotalRecords;
            // Hover columns not already shown are appended once each, in hover order, after the
            // sort mapping above was built. Example: table "1,2,6,3" and hover "2,1,6,5,4,3" give
            // "1,2,6,3,5,4".
            dataTableColumns = dataTableColumns.Concat(dataTableHoverColumns.Distinct().Where(x => !dataTableColumns.Contains(x))).ToArray();

            // A null aaData returns the empty row list with the counts already copied, and no OUT
            // log entry is written.
            if (mainGetResponse.aaData == null)
            {
                return response;
            }
            else
            {

                // Each row starts with the user id and DT_RowClass, then has one cell per entry in
                // the merged column list, in that order.
                foreach (MinimalUser singleUser in mainGetResponse.aaData)
                {
                    List<String> dataRow = new List<String>();
                    dataRow.Add(singleUser.Id.ToString());
                    dataRow.Add(singleUser.DT_RowClass);

                    for (index = 0; index < dataTableColumns.Length; index++)
                    {
                        int userDataField;
                        if (!Int32.TryParse(dataTableColumns[index], out userDataField))
                            log.LogMessage(Fentevo.FentevoLib.Logger.Message.RESOURCE_OBTAINING_ERROR, "InterfaceUsersDataTable saved in database is in incorrect format", "InterfaceUsersDataTable value: " + dataTableColumns[index]);
                        switch (userDataField)
                        {
                            case (int)UserDataFields.UDF_FIRSTNAME:
                                dataRow.Add(singleUser.Firstname);
                                break;
                            case (int)UserDataFields.UDF_LASTNAME:
                                dataRow.Add(singleUser.Lastname);
                                break;
                            case (int)UserDataFields.UDF_DEPARTMENT:
                                dataRow.Add(singleUser.DepartmentName);
                                break;
                            case (int)UserDataFields.UDF_DEPARTMENTGROUP:
                                // Group names are joined with ", ". An empty GroupNames list gives
                                // an empty cell.
                                string str = "";
                                for (int i = 0; i < singleUser.GroupNames.Count; i++)
                                {
                                    if (i != 0)
                                    {
                                        str += ", ";
                                    }
                                    str += singleUser.GroupNames[i];
                                };
                                dataRow.Add(str);
                                break;
                            case (int)UserDataFields.UDF_CARD:
                                dataRow.Add(singleUser.Card);
                                break;
                            case (int)UserDataFields.UDF_REGISTRATIONNUMBER:
                                dataRow.Add(singleUser.PersonalId);
                                break;
                            case (int)UserDataFields.UDF_EMAIL:
                                dataRow.Add(singleUser.Email);
                                break;
                            case (int)UserDataFields.UDF_TIMEATTENDANCE:
                                dataRow.Add("");
                                break;
                            case (int)UserDataFields.UDF_PLANNEDLEAVE:
                                dataRow.Add("");
                                break;
                            case (int)UserDataFields.UDF_USERNAME:
                                dataRow.Add(singleUser.Username);
                                break;
                            case (int)UserDataFields.UDF_CALENDAR:
                                dataRow.Add(singleUser.Calendar);
                                break;
                            case (int)UserDataFields.UDF_EXTERNALID:
                                dataRow.Add(singleUser.ExternalID);
                                break;
                            case (int)UserDataFields.UDF_EXPORTID:
                                dataRow.Add(singleUser.ExportID);
                                break;
                            case (int)UserDataFields.UDF_CUSTUM1:
                                dataRow.Add(singleUser.CustomField1);
                                break;
                            case (int)UserDataFields.UDF_CUSTUM2:
                                dataRow.Add(singleUser.CustomField2);
                                break;
                            case (int)UserDataFields.UDF_CUSTUM3:
                                dataRow.Add(singleUser.CustomField3);
                                break;
                            case (int)UserDataFields.UDF_CUSTUM4:
                                dataRow.Add(singleUser.VehicleRegistrationPlate);
                                break;
                            // Unknown codes are logged and still get an empty cell, so every row
                            // keeps one cell per configured column and stays aligned with the
                            // client's headers.
                            default:
                                log.LogMessage(Fentevo.FentevoLib.Logger.Message.RESOURCE_OBTAINING_ERROR, "UserDataColumn saved in database does not exist", "UserDataColumns value: " + dataTableColumns[index]);
                                dataRow.Add("");
                                break;
                        }
                    }

                    // For Groups requests, two extra cells follow the configured columns: group
                    // ids and group names, each joined with a bare comma.
                    if (dataParams.ContainsKey("requestType") && (dataParams["requestType"] == "Groups"))
                    {
                        // Add extra return values (added as extra columns)
                        dataRow.Add(String.Join(",", singleUser.GroupIds));
                        dataRow.Add(String.Join(",", singleUser.GroupNames.ToArray()));
                    }

                    response.aaData.Add(dataRow);
                }

                // OUT is logged only on this path, not on the null-aaData return above.
                log.LogMessage(Fentevo.FentevoLib.Logger.Message.ENTERING, "OUT", "", "PagedUsersGetCustomizable");
                return response;
            }
        }

        /// <summary>
        /// Checks if user has the right to action target department
        /// </summary>
        private bool HasDepartmentRight(int did, AdminRight.ActionsEnum action)
        {
            // The department id is converted to a string and checked with ACL.HasRight as an
            // O_DEPARTMENT object for the given action.
            return ACL.HasRight(AdminRight.ObjectTypeEnum.O_DEPARTMENT, action, did.ToString());
        }

        /// <summary>Move a user to another department</summary>
        [HttpPost]
        [Route("access/users/move")]
        public UsersServiceResponse Move(UsersServiceRequest request)
        {
            // Every call to this endpoint throws.
            throw new Exception("depreceated function");
        }
    }
}
