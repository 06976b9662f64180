/*
 * Serves user reads for a WCF REST endpoint that runs in ASP.NET compatibility mode, scoped by the
 * caller's session. WEB sessions must hold at least one read right from a listed set, while a TA
 * session is narrowed to its own record. Get returns one user or a filtered list, optionally with
 * cards, access groups, rights, finger templates and the initial drive route; MinimalUsersGet
 * returns only ids and names; PagedUsersGet returns one DataTables-style page of MinimalUser
 * records. PagedUsersGetCustomizable rewrites the column parameters from stored layout settings,
 * calls PagedUsersGet, and flattens each user into a row of strings. Get, MinimalUsersGet and
 * PagedUsersGet each run under LockManager's upgradable read lock and a DBManager connection,
 * write a trace entry with their own service id, and turn a CodeksACLException into an empty
 * result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

using Fentevo.Rest.Shared.Requests;
using Fentevo.Rest.Shared.Responses;
using Fentevo.Domain;
using System.ServiceModel.Activation;
using Fentevo.FentevoLib.Definitions;
using Fentevo.DAL;
using Fentevo.FentevoLib.Utils;
using Fentevo.Application;
using Fentevo.Application.Managers;
using Fentevo.FentevoLib.Logger;
using Fentevo.Application.Repositories;
using Fentevo.Application.Repositories.TA;

namespace Fentevo.Rest.Services.Users
{
    [AspNetCompatibilityRequirements(RequirementsMode = AspNetCompatibilityRequirementsMode.Required)]
    public partial class UsersService : ServiceBase, IUsersService
    {
        /// <summary>
        /// Set once in the constructor and used by the public read methods for their enter, exit
        /// and error messages.
        /// </summary>
        private IMessageLog log;

        public UsersService()
        {
            log = GetLogger(typeof(UsersService));
        }

        /// <summary>
        /// Builds the result as one user, for a TA session or a positive request.User.Id, or as a
        /// department-filtered list, and then optionally copies each user with extra data attached.
        /// On an ACL failure, or with no departments and no own id, Users is an empty list. When
        /// the rights check fails the response is left as InsufficientUserRights fills it, and an
        /// unknown user id returns before Users is assigned.
        /// </summary>
        public UsersServiceResponse Get(UsersServiceRequest request)
        {
            // The early returns below leave the method without the matching OUT message, so the
            // log can show an IN with no OUT for denied or unknown requests.
            log.LogMessage(Message.TRACE_METHOD_ENTER, "IN", "", MethodBase.GetCurrentMethod().Name);

            // Both using blocks dispose the lock and the connection on every return path,
            // including the early returns inside the try.
            using (LockManager.Locker.UpgradableReadLock())
            {
                using (DBManager.dbHelper.GetConnection())
                {
                    var response = new UsersServiceResponse();

                    try
                    {
                        // 0 means no self-restriction. A TA session sets this to its own user id,
                        // which then replaces any requested id and lets that user read itself even
                        // outside the allowed departments.
                        int aw_did = 0;

                        // Only WEB sessions are rights-checked here. A session that is neither WEB
                        // nor TA skips both branches and keeps aw_did at 0, so it sees exactly
                        // what its allowed departments give.
                        if (sessionData.SessionType == SessionTypes.WEB)
                        {
                            // Holding any one of these eight read rights is enough to pass
                            // checkAdminAnyRights.
                            var ARs = new List<AdminRight>();
                            ARs.Add(new AdminRight(AdminRight.ObjectTypeEnum.EU, AdminRight.ActionsEnum.RD, AdminRight.MenuActions.TIME_AND_ATTENDANCE.ToString()));
                            ARs.Add(new AdminRight(AdminRight.ObjectTypeEnum.EU, AdminRight.ActionsEnum.RD, AdminRight.MenuActions.USER_ASSIGNMENTS.ToString()));
                            ARs.Add(new AdminRight(AdminRight.ObjectTypeEnum.EU, AdminRight.ActionsEnum.RD, AdminRight.MenuActions.USERS.ToString()));
                            ARs.Add(new AdminRight(AdminRight.ObjectTypeEnum.EU, AdminRight.ActionsEnum.RD, AdminRight.MenuActions.ACCESS_GROUPS.ToString()));
                            ARs.Add(new AdminRight(AdminRight.ObjectTypeEnum.EU, AdminRight.ActionsEnum.RD, AdminRight.MenuActions.CONTROLLER.ToString()));
                            ARs.Add(new AdminRight(AdminRight.ObjectTypeEnum.EU, AdminRight.ActionsEnum.RD, AdminRight.MenuActions.FLOORPLAN.ToString()));
                            ARs.Add(new AdminRight(AdminRight.ObjectTypeEnum.EU, AdminRight.ActionsEnum.RD, AdminRight.MenuActions.ALARMS_AND_INPUTS.ToString()));
                            ARs.Add(new AdminRight(AdminRight.ObjectTypeEnum.EU, AdminRight.ActionsEnum.RD, AdminRight.MenuActions.KM_CONFIGURATION.ToString()));

                            if (!checkAdminAnyRights(ARs))
                            {
                                // The denial names TIME_AND_ATTENDANCE as the right concerned,
                                // although all eight listed rights were missing.
                                InsufficientUserRights(ref response, AdminRight.ObjectTypeEnum.EU, AdminRight.ActionsEnum.RD, AdminRight.MenuActions.TIME_AND_ATTENDANCE.ToString());
                                return response;
                            }
                        }
                        else if (sessionData.SessionType == SessionTypes.TA)
                        {
                            aw_did = sessionData.User.Id;
                        }

                        // Every read below is filtered against these ids in memory after the
                        // repository has returned its rows.
                        List<int> allowedDepartments = sessionData.GetAllowedDepartmentIds();

                        // With no allowed departments a WEB admin gets an empty list. A TA session
                        // still continues because aw_did holds its own id, and reads only its own
                        // user below.
                        if (allowedDepartments.Count == 0 && aw_did == 0)
                        {
                            log.LogMessage(Message.EXCEPTION_ACCESS_DARA, "User has no rights on departments", "", MethodBase.GetCurrentMethod().Name);
                            response.Users = new List<User>();
                            return response;
                        }

                        List<User> users = new List<User>();
                        string description = "";
                        int objectId;
                        bool driveRoutes = false;
                        // request.User?.Id > 0 is false when request.User is null, because a
                        // lifted comparison with null yields false, so a request without a user
                        // falls to the list branch. For a TA session the first operand already
                        // holds, and aw_did wins over any requested id.
                        if (aw_did > 0 || request.User?.Id > 0)
                        {
                            // The lookup itself ignores departments; the visibility test is
                            // applied to the returned object just below.
                            User user = UsersRepository.GetUser(aw_did > 0 ? aw_did : request.User.Id);
                            if (user == null)
                            {
                                // No trace message is written for an unknown id, because this
                                // return comes before SaveTraceMessage.
                                response.Status = Status.RESOURCE_DOES_NOT_EXISTS;
                                response.Message = "UnknownUser";
                                return response;
                            }
                            // A found user outside the allowed departments is dropped rather than
                            // refused. The response then carries an empty Users list and no error
                            // status, and the read is still traced with that user's id.
                            if (user.Id == aw_did || allowedDepartments.Contains(user.DepartmentId))
                            {
                                users.Add(user);
                            }
                            description = "Read user";
                            objectId = user.Id;

                            // vygenerovat cestovni prikazy, pokud je modul dostupny
                            driveRoutes = request.getDriveRoutes && CodeksConfigManager.haveLicense((int)ProductCodes.TRI, (int)ModuleCodes.DRIVE_ROUTES);
                        }
                        else
                        {
                            // Offset and Limit go to the repository, so the department filter runs
                            // on an already paged result. For example, a page of 20 that holds 5
                            // users from other departments comes back with 15. The full-list
                            // branch ignores Offset and Limit.
                            if (request.onlyTAUsers)
                            {
                                users = UsersRepository.GetTAUsers(request.Offset, request.Limit).FindAll(user => allowedDepartments.Contains(user.DepartmentId));
                                description = "Read TA users";
                                objectId = 0;
                            }
                            else
                            {
                                users = UsersRepository.GetAllUsers().FindAll(user => allowedDepartments.Contains(user.DepartmentId));
                                description = "Read users";
                                objectId = 0;
                            }
                        }

                        // datum pro ET
                        DateTime dtModule = DateTime.Now;

                        // Copies are made only when at least one extra is requested; otherwise the
                        // filtered list itself becomes response.Users. dtModule is taken once, so
                        // every user's access groups and drive route are evaluated for the same
                        // instant.
                        if (request.getUserCards || request.getAccessGroups || request.getUserRights || request.getFingerTemplates || driveRoutes)
                        {
                            response.Users = new List<User>();

                            foreach (var user in users)
                            {
                                // Extras are assigned to the result of user.Clone(), not to the
                                // object the repository returned, while the lookups use the source
                                // user's Id and Card.
                                User userDST = user.Clone();

                                if (request.getUserCards)
                                    userDST.UserCard = UserCardsRepository.GetByUserId(user.Id);
                                if (request.getAccessGroups)
                                    userDST.AccessGroupsList = AccessGroupsRepository.GetAccessCollectionsByUserId(user.Id, user.Card, dtModule);
                                if (request.getUserRights)
                                    userDST.Rights = UsersRepository.GetRightsByUserId(user.Id);
                                if (request.getFingerTemplates)
                                    userDST.FingerTemplate = FingerTemplatesRepository.GetByUserId(user.Id);

                                // TA Vychozi cestovni prikaz
                                if (driveRoutes)
                                {
                                    // vrati vychozi cestovni prikaz
                                    DriveRouteSet set = DriveRoutesRepository.GetDriveRouteValidOnDay(user.Id, dtModule, DriveRouteTypes.Initial);

                                    // With no initial route valid at dtModule, DriveRoute and
                                    // DriveRouteData are left as Clone produced them.
                                    if (set != null)
                                    {
                                        List<DriveRouteData> data = DriveRoutesRepository.GetDriveRouteDataForRoute(set.Id);
                                        userDST.DriveRoute = set;
                                        userDST.DriveRouteData = data;
                                    }
                                }

                                response.Users.Add(userDST);
                            }
                        }
                        else
                        {
                            response.Users = users;
                        }

                        // The offsets +1, +2 and +3 tell Get, MinimalUsersGet and PagedUsersGet
                        // apart in the trace. objectId is the single user's id, or 0 for list
                        // reads; C# requires it to be assigned on every path before this call.
                        SaveTraceMessage(ServiceIds.SERVICE_ADD_IDS + 1, TraceAction.READ, typeof(User), objectId, description);
                    }
                    catch (CodeksACLException)
                    {
                        // An ACL failure anywhere in the try discards any partial list in favour
                        // of an empty one, and skips the trace message.
                        response.Users = new List<User>();
                    }

                    log.LogMessage(Message.TRACE_METHOD_EXIT, "OUT", "", MethodBase.GetCurrentMethod().Name);

                    return response;
                }
            }
        }

        /// <summary>
        /// Returns only the id, first name and last name of each user the session may see. Unlike
        /// Get, it takes the users straight from sessionData.GetAllowedUsers, checks rights before
        /// opening a connection, and has no TA branch, so only WEB sessions meet a rights check.
        /// </summary>
        public UsersServiceMinimalGetResponse MinimalUsersGet(UsersServiceRequest request)
        {
            log.LogMessage(Message.TRACE_METHOD_ENTER, "IN", "", MethodBase.GetCurrentMethod().Name);

            UsersServiceMinimalGetResponse response = new UsersServiceMinimalGetResponse();

            using (LockManager.Locker.UpgradableReadLock())
            {
                try
                {
                    if (sessionData.SessionType == SessionTypes.WEB)
                    {
                        // This list differs from Get's: it adds EMPLOYEE_AVAILABILITY and
                        // ATTENDANCE_CONTROL and drops USERS, ACCESS_GROUPS, CONTROLLER, FLOORPLAN
                        // and ALARMS_AND_INPUTS. An admin can therefore pass here and be denied in
                        // Get, or the reverse.
                        var ARs = new List<AdminRight>();
                        ARs.Add(new AdminRight(AdminRight.ObjectTypeEnum.EU, AdminRight.ActionsEnum.RD, AdminRight.MenuActions.TIME_AND_ATTENDANCE.ToString()));
                        ARs.Add(new AdminRight(AdminRight.ObjectTypeEnum.EU, AdminRight.ActionsEnum.RD, AdminRight.MenuActions.USER_ASSIGNMENTS.ToString()));
                        ARs.Add(new AdminRight(AdminRight.ObjectTypeEnum.EU, AdminRight.ActionsEnum.RD, AdminRight.MenuActions.EMPLOYEE_AVAILABILITY.ToString()));
                        ARs.Add(new AdminRight(AdminRight.ObjectTypeEnum.EU, AdminRight.ActionsEnum.RD, AdminRight.MenuActions.ATTENDANCE_CONTROL.ToString()));
                        ARs.Add(new AdminRight(AdminRight.ObjectTypeEnum.EU, AdminRight.ActionsEnum.RD, AdminRight.MenuActions.KM_CONFIGURATION.ToString()));

                        if (!checkAdminAnyRights(ARs))
                        {
                            InsufficientUserRights(ref response, AdminRight.ObjectTypeEnum.EU, AdminRight.ActionsEnum.RD, AdminRight.MenuActions.TIME_AND_ATTENDANCE.ToString());
                            return response;
                        }
                    }

                    using (DBManager.dbHelper.GetConnection())
                    {
                        // Commit runs only after the trace message is saved. An ACL exception
                        // leaves this block without calling Commit.
                        using (FentevoTransaction transaction = DBManager.dbHelper.BeginTransaction())
                        {
                            List<User> users = sessionData.GetAllowedUsers();

                            // The narrowing is done on the session's list by IsTimeAttendance, not
                            // by a separate query.
                            if (request.onlyTAUsers)
                                users = users.FindAll(u => u.IsTimeAttendance);

                            // The list keeps the order in which GetAllowedUsers returned the
                            // users.
                            response.MinimalUsers = users.Select(u => new MinimalUser(u.Id, u.Firstname, u.Lastname)).ToList();

                            SaveTraceMessage(ServiceIds.SERVICE_ADD_IDS + 2, TraceAction.READ, typeof(User), 0, "Read users");
                            transaction.Commit();
                        }
                    }
                }
                catch (CodeksACLException)
                {
                    response.MinimalUsers = new List<MinimalUser>();
                }
            }

            log.LogMessage(Message.TRACE_METHOD_EXIT, "OUT", "", MethodBase.GetCurrentMethod().Name);
            return response;
        }

        /// <summary>
        /// Serves one DataTables server-side page. iDisplayStart, iDisplayLength, iSortingCols,
        /// sSearch and bRegex go straight to UsersRepository.PagedGetUsers, together with the
        /// dictionary decoded from parameters. sEcho is copied back first, so denied and empty
        /// responses still echo it.
        /// </summary>
        public UsersServiceJsonPagedResponse PagedUsersGet(int iDisplayStart, int iDisplayLength, int iColumns,
                                                            string sSearch, bool bRegex, int sEcho, int iSortingCols, bool bSearchable_0, string parameters)
        {
            log.LogMessage(Message.TRACE_METHOD_ENTER, "IN", "", MethodBase.GetCurrentMethod().Name);

            UsersServiceJsonPagedResponse response = new UsersServiceJsonPagedResponse();
            response.sEcho = sEcho;
            using (LockManager.Locker.UpgradableReadLock())
            {
                using (DBManager.dbHelper.GetConnection())
                {
                    using (FentevoTransaction transaction = DBManager.dbHelper.BeginTransaction())
                    {
                        try
                        {
                            // A TA session gets its own id only with ViewOwnTimeAndAttendance or
                            // EditOwnTA. Without either, it is limited to its allowed departments,
                            // like any other non-WEB session.
                            int aw_did = 0;

                            if (sessionData.SessionType == SessionTypes.WEB)
                            {
                                // Unlike Get, this list includes REPORT and leaves out CONTROLLER,
                                // FLOORPLAN and ALARMS_AND_INPUTS.
                                var ARs = new List<AdminRight>();
                                ARs.Add(new AdminRight(AdminRight.ObjectTypeEnum.EU, AdminRight.ActionsEnum.RD, AdminRight.MenuActions.TIME_AND_ATTENDANCE.ToString()));
                                ARs.Add(new AdminRight(AdminRight.ObjectTypeEnum.EU, AdminRight.ActionsEnum.RD, AdminRight.MenuActions.USER_ASSIGNMENTS.ToString()));
                                ARs.Add(new AdminRight(AdminRight.ObjectTypeEnum.EU, AdminRight.ActionsEnum.RD, AdminRight.MenuActions.USERS.ToString()));
                                ARs.Add(new AdminRight(AdminRight.ObjectTypeEnum.EU, AdminRight.ActionsEnum.RD, AdminRight.MenuActions.ACCESS_GROUPS.ToString()));
                                ARs.Add(new AdminRight(AdminRight.ObjectTypeEnum.EU, AdminRight.ActionsEnum.RD, AdminRight.MenuActions.REPORT.ToString()));
                                ARs.Add(new AdminRight(AdminRight.ObjectTypeEnum.EU, AdminRight.ActionsEnum.RD, AdminRight.MenuActions.KM_CONFIGURATION.ToString()));

                                if (!checkAdminAnyRights(ARs))
                                {
                                    InsufficientUserRights(ref response, AdminRight.ObjectTypeEnum.EU, AdminRight.ActionsEnum.RD, AdminRight.MenuActions.TIME_AND_ATTENDANCE.ToString());
                                    return response;
                                }
                            }
                            else
                            {
                                if (sessionData.SessionType == SessionTypes.TA && (sessionData.User.ViewOwnTimeAndAttendance || sessionData.User.EditOwnTA))
                                {
                                    aw_did = sessionData.User.Id;
                                }
                            }

                            List<int> allowedDepartments = sessionData.GetAllowedDepartmentIds();

                            // Counts every user in the allowed departments plus the caller's own
                            // record by loading all users into memory. It runs before the empty
                            // check, so an early return still reports the total.
                            response.iTotalRecords = UsersRepository.GetAllUsers().FindAll(user => allowedDepartments.Contains(user.DepartmentId) || user.Id == aw_did).Count;

                            // This return leaves aaData unset and skips Commit.
                            // PagedUsersGetCustomizable tests aaData for null to handle this case.
                            if (allowedDepartments.Count == 0 && aw_did == 0)
                            {
                                return response;
                            }

                            List<User> users = new List<User>();

                            // Customizable callers pack mDataProp_n, iSortCol_0 and requestType
                            // into this string, and the whole dictionary is handed to the
                            // repository.
                            Dictionary<string, string> queryParams = JUtils.SplitStringParameter(parameters);
                            MinimalUser[] order = default(MinimalUser[]);
                            int dummy = 0;

                            // order receives the rows of the page. dummy starts at 0 and, passed
                            // by ref, receives the filtered row count that becomes
                            // iTotalDisplayRecords.
                            UsersRepository.PagedGetUsers(iDisplayStart, iDisplayLength, iSortingCols, sSearch, bRegex, queryParams, allowedDepartments, aw_did, out order, ref dummy);

                            response.iTotalDisplayRecords = dummy;
                            response.aaData = order;

                            // Unlike the other two reads, this trace carries no object id and no
                            // description.
                            SaveTraceMessage(ServiceIds.SERVICE_ADD_IDS + 3, TraceAction.READ, typeof(User));
                            transaction.Commit();
                        }
                        catch (CodeksACLException)
                        {
                            // On an ACL failure aaData becomes an empty array rather than null, so
                            // callers render an empty page. Totals already set are kept, and
                            // Commit is skipped.
                            response.aaData = new List<MinimalUser>().ToArray();
                        }
                    }
                }
            }

            log.LogMessage(Message.TRACE_METHOD_EXIT, "OUT", "", MethodBase.GetCurrentMethod().Name);

            return response;
        }

        /// <summary>
        /// Wraps PagedUsersGet for a table whose columns come from settings. It reads the visible
        /// and hover column codes for the requestType and rewrites mDataProp_n and iSortCol_0 so
        /// that paging uses the configured columns. It then turns each MinimalUser into a string
        /// row: the id, DT_RowClass, one cell per column code and, for Groups, two extra cells.
        /// </summary>
        public DatatablesJsonResponse PagedUsersGetCustomizable(int iDisplayStart, int iDisplayLength, int iColumns, string sSearch, bool bRegex, int sEcho, int iSortingCols, bool bSearchable_0, string parameters)
        {
            log.LogMessage(Message.TRACE_METHOD_ENTER, "IN", "", MethodBase.GetCurrentMethod().Name);

            DatatablesJsonResponse response = new DatatablesJsonResponse();
            response.aaData = new List<List<String>>();

            Dictionary<string, string> queryParams = JUtils.SplitStringParameter(parameters);

            string[] columns;
            string[] hovers;

           


            // Settings are read under a plain read lock. That lock is released before
            // PagedUsersGet takes its own upgradable lock, so the two are never held together.
            using (LockManager.Locker.ReadLock())
            {

                // Each setting is a comma-separated list of the column codes in the switches
                // below, with empty entries dropped. The second argument to GetValue is the
                // default; "1,2,6,3" stands for LASTNAME, FIRSTNAME, DOCH NUMBER and USER
                // DEPARTMENT.
                columns = SettingsRepository.GetValue("InterfaceTAUsersDataTable", "1,2,6,3").Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries).ToArray();
                hovers = SettingsRepository.GetValue("InterfaceTAUsersDataHover", "2,1,6,5,4,3").Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries).ToArray();
                // Without requestType, or with a value other than Groups, Reports or Users, the TA
                // layout read above stays in force.
                if (queryParams.ContainsKey("requestType"))
                {
                    if (queryParams["requestType"] == "Groups")
                    {
                        columns = SettingsRepository.GetValue("InterfaceGroupsUsersDataTable", "1,2,3").Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries).ToArray();
                        hovers = SettingsRepository.GetValue("InterfaceGroupsUsersDataHover", "2,1,6,5,4,3").Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries).ToArray();
                    }
                    else if (queryParams["requestType"] == "Reports")
                    {
                        columns = SettingsRepository.GetValue("InterfaceReportsUsersDataTable", "1,2,4,3").Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries).ToArray();
                        hovers = SettingsRepository.GetValue("InterfacReportsUsersDataHover", "2,1,6,5,4,3").Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries).ToArray();
                    }
                    else if (queryParams["requestType"] == "Users")
                    {
                        columns = SettingsRepository.GetValue("InterfaceUsersUsersDataTable", "1,2,6,5,4,3").Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries).ToArray();
                        hovers = SettingsRepository.GetValue("InterfaceUsersUsersDataHover", "2,1,6,5,4,3").Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries).ToArray();
                    }
                }

            }


            var i = 0;

            // Removes the client's mDataProp_0, mDataProp_1 and so on up to the first missing
            // index, so that the mappings written below replace them. A gap, such as no
            // mDataProp_1, leaves the keys after it in place.
            while (queryParams.ContainsKey("mDataProp_" + i.ToString()))
            {
                queryParams.Remove("mDataProp_" + i.ToString());
                i++;
            }

            // Example: a client sort column of 3 becomes 1, the second configured column. A
            // non-numeric value makes int.Parse throw a FormatException here.
            if (queryParams.ContainsKey("iSortCol_0"))
            {
                var sCol0 = queryParams["iSortCol_0"];
                queryParams["iSortCol_0"] = (int.Parse(sCol0) - 2).ToString(); //posunuti o zmenseni o tahaci sloupce
            }

            // Writes mDataProp_i for each visible column position i. With the default "1,2,6,3"
            // this gives mDataProp_0="0", mDataProp_1="1", mDataProp_2="2" and mDataProp_3="4".
            // Codes 8 and 9 map to "0", as LASTNAME does, and an unknown code writes no key for
            // its position.
            for (i = 0; i < columns.Length; i++)
            {
                int curValue;
                // A bad entry is only logged. curValue is then 0, which no case in this switch
                // matches, so that position gets no mapping.
                if (!int.TryParse(columns[i], out curValue))
                    log.LogMessage(Message.EXCEPTION_INCORRENT_FORMAT, "InterfaceUsersDataTable saved in database is in incorrect format", "InterfaceUsersDataTable value: " + columns[i]);

                switch (curValue)
                {
                    case 1: //LASTNAME
                        queryParams["mDataProp_" + i.ToString()] = "0";
                        break;
                    case 2: //FIRSTNAME
                        queryParams["mDataProp_" + i.ToString()] = "1";
                        break;
                    case 3: //USER DEPARTMENT
                        queryParams["mDataProp_" + i.ToString()] = "4";
                        break;
                    case 4: //USER GROUP
                        queryParams["mDataProp_" + i.ToString()] = "7";
                        break;
                    case 5: //IDENTIFICATION NUMBER
                        queryParams["mDataProp_" + i.ToString()] = "3";
                        break;
                    case 6: //DOCH NUMBER
                        queryParams["mDataProp_" + i.ToString()] = "2";
                        break;
                    case 7: //USER EMAIL
                        queryParams["mDataProp_" + i.ToString()] = "8";
                        break;
                    case 8: //HIDDEN GROUP ID
                        queryParams["mDataProp_" + i.ToString()] = "0";
                        break;
                    case 9: //HIDDEN GROUP NAME
                        queryParams["mDataProp_" + i.ToString()] = "0";
                        break;
                    case 10: //USERNAME
                        queryParams["mDataProp_" + i.ToString()] = "11";
                        break;
                    case 11: //USER CALENDAR
                        queryParams["mDataProp_" + i.ToString()] = "12";
                        break;
                    case 12: //USER EXTERNALID
                        queryParams["mDataProp_" + i.ToString()] = "13";
                        break;
                    case 13: //USER EXPORT ID
                        queryParams["mDataProp_" + i.ToString()] = "14";
                        break;
                    case 14: //USER CUSTOM FIELD 1
                        queryParams["mDataProp_" + i.ToString()] = "15";
                        break;
                    case 15: //USER CUSTOM FIELD 2
                        queryParams["mDataProp_" + i.ToString()] = "16";
                        break;
                    case 16: //USER CUSTOM FIELD 3
                        queryParams["mDataProp_" + i.ToString()] = "17";
                        break;
                }
            }

            // The rewritten dictionary replaces the parameters string the client sent, so
            // PagedUsersGet sees only the new mapping.
            parameters = JUtils.ConcatStringParameters(queryParams);

            // The rights check, the lock, the connection and the transaction all happen inside
            // this call; this method itself reads only settings.
            UsersServiceJsonPagedResponse pagedUsers = PagedUsersGet(iDisplayStart, iDisplayLength, iColumns, sSearch, bRegex, sEcho, iSortingCols, bSearchable_0, parameters);


            response.sEcho = pagedUsers.sEcho;
            response.iTotalDisplayRecords = pagedUsers.iTotalDisplayRecords;
            response.iTotalRecords = pagedUsers.iTotalRecords;

            // Hover codes that are not already visible are appended after the visible ones, with
            // duplicates removed. Example: columns 1,2,6,3 and hovers 2,1,6,5,4,3 give
            // 1,2,6,3,5,4. This happens after the mDataProp mapping, so hover columns appear in
            // the rows but play no part in sorting or search.
            columns = columns.Concat(hovers.Distinct().Where(x => !columns.Contains(x))).ToArray();

            // Null aaData arises when PagedUsersGet returned before paging, for example with no
            // allowed departments. The response then has sEcho and totals but keeps the empty row
            // list created at the start, and the exit message is not logged.
            if (pagedUsers.aaData == null)
            {
                return response;
            }

            foreach (MinimalUser i2 in pagedUsers.aaData)
            {
                List<String> row = new List<string>();

                // Every row starts with these two fixed cells, which matches the shift of 2
                // applied to iSortCol_0 above.
                row.Add(i2.Id.ToString());
                row.Add(i2.DT_RowClass);

                // One cell is added per entry of the extended columns, in the same order, so every
                // row has columns.Length plus two cells before any Groups extras.
                for (int j = 0; j < columns.Length; j++)
                {
                    int curValue;
                    if (!int.TryParse(columns[j], out curValue))
                        log.LogMessage(Message.EXCEPTION_INCORRENT_FORMAT, "InterfaceUsersDataTable saved in database is in incorrect format", "InterfaceUsersDataTable value: " + columns[j]);

                    switch (curValue)
                    {
                        case 2: //FIRSTNAME
                            row.Add(i2.Firstname);
                            break;
                        case 1: //LASTNAME
                            row.Add(i2.Lastname);
                            break;
                        case 3: //USER DEPARTMENT
                            row.Add(i2.DepartmentName);
                            break;
                        case 4: //USER GROUP
                            // Names are joined with ", " here but with "," in the Groups cells at
                            // the end. Example: ["A","B"] becomes "A, B" here and "A,B" there.
                            var groupList = "";
                            for (int k = 0; k < i2.GroupNames.Count; k++)
                            {
                                if (k != 0)
                                {
                                    groupList += ", ";
                                }
                                groupList += i2.GroupNames[k];
                            }
                            row.Add(groupList);
                            break;
                        case 5: //IDENTIFICATION NUMBER
                            row.Add(i2.Card);
                            break;
                        case 6: //DOCH NUMBER
                            row.Add(i2.PersonalId);
                            break;
                        case 7: //USER EMAIL
                            row.Add(i2.Email);
                            break;
                        case 8: //HIDDEN GROUP ID
                            // Columns 8 and 9 stay empty in the visible part; their values travel
                            // in the two cells added for Groups requests.
                            row.Add("");
                            break;
                        case 9: //HIDDEN GROUP NAME
                            row.Add("");
                            break;
                        case 10: //USERNAME
                            row.Add(i2.Username);
                            break;
                        case 11: //USER CALENDAR
                            row.Add(i2.Calendar);
                            break;
                        case 12: //USER EXTERNALID
                            row.Add(i2.ExternalID);
                            break;
                        case 13: //USER EXPORT ID
                            row.Add(i2.ExportID);
                            break;
                        case 14: //USER CUSTOM FIELD 1
                            row.Add(i2.CustomField1);
                            break;
                        case 15: //USER CUSTOM FIELD 2
                            row.Add(i2.CustomField2);
                            break;
                        case 16: //USER CUSTOM FIELD 3
                            row.Add(i2.CustomField3);
                            break;
                        // Unknown codes, including a non-numeric entry parsed to 0, are logged and
                        // filled with an empty cell, so row width stays the same across rows.
                        default:
                            log.LogMessage(Message.EXCEPTION_INCORRENT_FORMAT, "UserDataColumn saved in database does not exist", "UserDataColumns value: " + columns[j]);
                            row.Add("");
                            break;
                    }
                }

                // Groups requests get two trailing cells, the comma-joined group ids and names,
                // after all configured columns.
                if (queryParams.ContainsKey("requestType") && queryParams["requestType"] == "Groups")
                {
                    row.Add(string.Join(",", i2.GroupIds));
                    row.Add(string.Join(",", i2.GroupNames));
                }

                response.aaData.Add(row);
            }

            log.LogMessage(Message.TRACE_METHOD_EXIT, "OUT", "", MethodBase.GetCurrentMethod().Name);

            return response;
        }

        /// <summary>
        /// Asks ACL whether the session may perform action on department did, passing the id as
        /// text.
        /// </summary>
        private bool HasDepartmentRight(int did, AdminRight.ActionsEnum action)
        {
            return ACL.HasRight(AdminRight.ObjectTypeEnum.DE, action, did.ToString());
        }

        /// <summary>
        /// Every call throws before any lock, connection or repository is touched.
        /// </summary>
        public UsersServiceResponse Move(UsersServiceRequest request)
        {
            throw new Exception("depreceated function");
        }
    }
}
