/*
 * Serves access-group administration: it reads groups and their accesses, creates, copies, hides,
 * deletes and renames groups, and rewrites the access list of a group revision or a user revision.
 * Each service operation first requires a login session and then checks menu rights through
 * checkAdminAnyRights. Refusals are reported by filling Status and Message on an
 * AccessServiceResponse. Reads hold the upgradable read lock of LockManager.Locker, while writes
 * hold its write lock and open a connection and a transaction, which they commit only at the end
 * of the successful path. When accesses change, a GroupsControllerMarker or UsersControllerMarker
 * is built before the write and told to mark controllers after it. Create, copy, delete and update
 * also refresh the front-desk settings.
 */
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.Application.Repositories.TA;
using Fentevo.Application.Services;
using Fentevo.Application.Services.ChangedControllerMarkers;
using Fentevo.DAL;
using Fentevo.Domain;
using Fentevo.DomainMapper;
using PelmeRia;
using System;
using System.Collections.Generic;
using System.Linq;
using Fentevo.Rest.Shared.Responses;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Definitions;

namespace Fentevo.Rest.Services.Access
{
    /// <summary>
    /// The session type, sessionData, checkAdminAnyRights, SaveTraceMessage and GetLogger used
    /// below are not declared in this class; locking and database access go through
    /// LockManager.Locker and DBManager.dbHelper.
    /// </summary>
    class AccessService : ServiceBase, IAccessService
    {
        /// <summary>
        /// Logger obtained once in the constructor; only the two access-list update methods write
        /// to it.
        /// </summary>
        private IMessageLog log;

        public AccessService()
        {
            log = GetLogger();
        }

        /// <summary>
        /// Returns all access groups, plus mobile keypads when licensed. Any one of four menu read
        /// rights (access, places, users, access group) is enough.
        /// </summary>
        public AccessServiceResponse ReadAccessGroups()
        {
            var response = new AccessServiceResponse();
            // Only login sessions may proceed. Any other session type gets InvalidSession with the
            // untranslated text am_fd_invalid_session, and no lock is taken. The same guard opens
            // the other service methods.
            if (CurrentSessionType != SessionType.ST_LOGIN)
            {
                response.Status = (int)Shared.Definitions.AccessServiceResponseStatus.InvalidSession;
                response.Message = "am_fd_invalid_session";
                response.Translated = false;
                return response;
            }

            // Reads take the upgradable read lock of the same locker that the write methods take
            // with WriteLock.
            using (LockManager.Locker.UpgradableReadLock())
            {
                var rightsToCheck = new List<AdminRight>()
                {
                    new AdminRight(AdminRight.ObjectTypeEnum.OTE_MENU,AdminRight.ActionsEnum.AE_READ,AdminRight.MenuActions.MI_ACCESS.ToString()),
                    new AdminRight(AdminRight.ObjectTypeEnum.OTE_MENU,AdminRight.ActionsEnum.AE_READ,AdminRight.MenuActions.MI_PLACES.ToString()),
                    new AdminRight(AdminRight.ObjectTypeEnum.OTE_MENU,AdminRight.ActionsEnum.AE_READ,AdminRight.MenuActions.MI_USERS.ToString()),
                    new AdminRight(AdminRight.ObjectTypeEnum.OTE_MENU,AdminRight.ActionsEnum.AE_READ,AdminRight.MenuActions.MI_ACS2_ACCESSGROUP.ToString())
                };

                // With none of the four rights the call does not fail: Status keeps its default
                // and the group list is empty. The other methods report InsufficientAccessRights
                // in this case instead.
                if (!checkAdminAnyRights(rightsToCheck))
                {
                    response.AccessGroups = new List<AccessesCollection>();
                    return response;
                }

                var accessGroups = AccessGroupsRepository.Read(true);
                // The trace uses object id 0 because it covers every group rather than one.
                SaveTraceMessage(ServiceIds.Access_ReadAccessGroups, TraceAction.TA_READ, typeof(AccessesCollection), 0, "Got all access groups");
                response.AccessGroups = accessGroups;

                // Keypads are attached only under this licence check; without it Keypads keeps its
                // default value.
                if (CodeksConfigManager.haveLicense(8, 2))
                {
                    // Only keypads whose DisplayRes is the mobile resolution are offered, mapped
                    // to id and name pairs. A null collection leaves Keypads unset rather than
                    // empty.
                    var keypads = FentevoObjectCollection<ScrKeypad>.GetByPropertyIfSet("DisplayRes", ScreenResoluton.Mobile);
                    if (keypads != null)
                        response.Keypads = keypads.Select(k => new AccessKeypad(k.Id, k.KeypadName)).ToList();

                    SaveTraceMessage(ServiceIds.Access_ReadAccessGroups, TraceAction.TA_READ, typeof(AccessesCollection));
                }
            }

            return response;
        }

        /// <summary>
        /// Returns the accesses in effect at the current time, gated by the access-menu read right.
        /// </summary>
        public AccessServiceResponse ReadAccesses()
        {
            var response = new AccessServiceResponse();
            if (CurrentSessionType != SessionType.ST_LOGIN)
            {
                response.Status = (int)Shared.Definitions.AccessServiceResponseStatus.InvalidSession;
                response.Message = "am_fd_invalid_session";
                response.Translated = false;
                return response;
            }

            using (LockManager.Locker.UpgradableReadLock())
            {
                // The try covers both the rights check and the query. A CodeksACLException from
                // anywhere inside becomes an empty access list with default status, not an error
                // response.
                try
                {
                    var rightsToCheck = new List<AdminRight>()
                    {
                        new AdminRight(AdminRight.ObjectTypeEnum.OTE_MENU,AdminRight.ActionsEnum.AE_READ,AdminRight.MenuActions.MI_ACCESS.ToString())
                    };
                    if (!checkAdminAnyRights(rightsToCheck))
                    {
                        // InsufficientAccessRights fills Status and an English message, and the
                        // method returns before any query.
                        InsufficientAccessRights(ref response, AdminRight.ObjectTypeEnum.OTE_MENU, AdminRight.ActionsEnum.AE_READ, AdminRight.MenuActions.MI_ACCESS.ToString());
                        return response;
                    }

                    var accesses = AccessGroupsRepository.GetAccesses(DateTime.Now, null, false);
                    SaveTraceMessage(ServiceIds.Access_ReadAccesses, TraceAction.TA_READ, typeof(Fentevo.Domain.Access), 0, "Got all accesses");
                    response.Accesses = accesses;
                }
                catch (CodeksACLException)
                {
                    response.Accesses = new List<Fentevo.Domain.Access>();
                }
            }

            return response;
        }

        /// <summary>
        /// Creates a group from the request's name, type, keypad and timetable, and returns its new
        /// id in response.Id.
        /// </summary>
        public AccessServiceResponse CreateAccessGroup(AccessServiceRequest request)
        {
            var response = new AccessServiceResponse();
            if (CurrentSessionType != SessionType.ST_LOGIN)
            {
                response.Status = (int)Shared.Definitions.AccessServiceResponseStatus.InvalidSession;
                response.Message = "am_fd_invalid_session";
                response.Translated = false;
                return response;
            }

            // Order is lock, then connection, then transaction; the using blocks release them in
            // reverse. The early returns below leave before tran.Commit, so nothing from this
            // block is committed on those paths.
            using (LockManager.Locker.WriteLock())
            using (DBManager.dbHelper.GetConnection())
            using (var tran = DBManager.dbHelper.BeginTransaction())
            {
                var rightsToCheck = new List<AdminRight>()
                {
                    new AdminRight(AdminRight.ObjectTypeEnum.OTE_MENU,AdminRight.ActionsEnum.AE_CREATE, AdminRight.MenuActions.MI_ACCESS.ToString())
                };
                if (!checkAdminAnyRights(rightsToCheck))
                {
                    InsufficientAccessRights(ref response, AdminRight.ObjectTypeEnum.OTE_MENU, AdminRight.ActionsEnum.AE_CREATE, AdminRight.MenuActions.MI_ACCESS.ToString());
                    return response;
                }

                // With isUpdate false, the duplicate-name check applies as well as the blank-name
                // check. request.Name must not be null, because the check trims it.
                if (!checkUserAccessGroup(ref response, request.Name, false))
                    return response;

                var accessGroup = AccessGroupsRepository.Add(request.Name, request.AccessCollectionType, request.KeypadId, request.TimetableId);
                response.Id = accessGroup.Id;
                // Front-desk settings are refreshed after the group is added and before the
                // commit.
                CodeksConfigManager.UpdateFrontDeskSettings();
                SaveTraceMessage(ServiceIds.Access_CreateAccessGroup, TraceAction.TA_CREATE, typeof(AccessesCollection), response.Id, "Created access group with id: " + response.Id.ToString());
                tran.Commit();
            }

            return response;
        }

        /// <summary>
        /// Copies a group: it creates a new group under a free copied name with the source's type,
        /// keypad and timetable, then copies each access the source has in effect now onto the new
        /// group's latest revision.
        /// </summary>
        public AccessServiceResponse CopyAccessGroup(AccessServiceRequest request)
        {
            var response = new AccessServiceResponse();
            if (CurrentSessionType != SessionType.ST_LOGIN)
            {
                response.Status = (int)Shared.Definitions.AccessServiceResponseStatus.InvalidSession;
                response.Message = "am_fd_invalid_session";
                response.Translated = false;
                return response;
            }

            using (LockManager.Locker.WriteLock())
            using (DBManager.dbHelper.GetConnection())
            using (var tran = DBManager.dbHelper.BeginTransaction())
            {
                var rightsToCheck = new List<AdminRight>()
                {
                    new AdminRight(AdminRight.ObjectTypeEnum.OTE_MENU,AdminRight.ActionsEnum.AE_CREATE, AdminRight.MenuActions.MI_ACCESS.ToString())
                };
                if (!checkAdminAnyRights(rightsToCheck))
                {
                    InsufficientAccessRights(ref response, AdminRight.ObjectTypeEnum.OTE_MENU, AdminRight.ActionsEnum.AE_CREATE, AdminRight.MenuActions.MI_ACCESS.ToString());
                    return response;
                }

                // An unknown source id gives InvalidGroup with a plain English message; Translated
                // is not set on this path.
                var accessGroup = AccessGroupsRepository.Get(request.Id);
                if (accessGroup == null)
                {
                    response.Status = (int)Shared.Definitions.AccessServiceResponseStatus.InvalidGroup;
                    response.Message = "Invalid access group";
                    return response;
                }

                var session = sessionData;
                // The first candidate name is the source name followed by the translation of
                // takit_copied in the session's language, in parentheses.
                string groupName = accessGroup.Name + " (" + Fentevo.FentevoLib.Translations.TranslationManager.Translate("takit_copied", "Copied", session.Language) + ")";
                int counter = 1;
                // A throwaway response collects the name-check failures, so the statuses set while
                // probing names never reach the caller's response.
                var res = new AccessServiceResponse();
                // Probes names until one is free, adding counter after the translated text. With
                // source Lobby and a translation of Copied, the probes are Lobby (Copied), then
                // Lobby (Copied1), then Lobby (Copied2), and the first free name wins. Each
                // candidate contains parentheses, so the blank-name branch cannot fire here.
                while (!checkUserAccessGroup(ref res, groupName, false))
                {
                    groupName = accessGroup.Name + " (" + Fentevo.FentevoLib.Translations.TranslationManager.Translate("takit_copied", "Copied", session.Language) + counter.ToString() + ")";
                    counter++;
                }
                // The new group takes type, keypad and timetable from the source; the request
                // supplies only the source id.
                var newAccessGroup = AccessGroupsRepository.Add(groupName, accessGroup.Type, accessGroup.KeypadId, accessGroup.TimetableId);

                response.Id = newAccessGroup.Id;
                DateTime now = DateTime.Now;
                // The new group's last revision as of now is fetched right after Add, and every
                // copied access is attached to it. revision.Id is read only inside the loop, so a
                // source with no current accesses never reads it.
                AccessRevision revision = AccessRevisionsRepository.GetLastByGroupId(newAccessGroup.Id, now);
                CodeksConfigManager.UpdateFrontDeskSettings();
                // Source accesses are read at the same instant now that was used for the revision
                // lookup.
                List<Fentevo.Domain.Access> accesses = AccessGroupsRepository.GetAccessesForGroup(accessGroup.Id, now, null);
                foreach (var access in accesses)
                {
                    // Each access is rebuilt from the listed fields only. The group and revision
                    // fields point at the new group, while place, timetable, actions, macros and
                    // the flags are carried over.
                    Fentevo.Domain.Access newAccess = new Fentevo.Domain.Access();
                    newAccess.AccessGroup = newAccessGroup.Id;
                    newAccess.Place = access.Place;
                    newAccess.Timetable = access.Timetable;
                    newAccess.Action = access.Action;
                    newAccess.Macro = access.Macro;
                    newAccess.EnableAlternativeAction = access.EnableAlternativeAction;
                    newAccess.AlternativeAction = access.AlternativeAction;
                    newAccess.AlternativeMacro = access.AlternativeMacro;
                    newAccess.DisableAccess = access.DisableAccess;
                    newAccess.DynamicAccess = access.DynamicAccess;
                    newAccess.ClearDynamicAccess = access.ClearDynamicAccess;
                    newAccess.AccessRevisionId = revision.Id;
                    AccessGroupsRepository.AddAccess(newAccess);
                }

                SaveTraceMessage(ServiceIds.Access_CopyAccessGroup, TraceAction.TA_CREATE, typeof(AccessesCollection), response.Id, "Created access collection with id: " + response.Id.ToString() + ", by copying access collecton with id: " + request.Id.ToString());

                tran.Commit();
            }

            return response;
        }

        /// <summary>
        /// Runs the checks a group must pass before hiding, then saves the collection inside the
        /// transaction. The first failing check sets the status and returns, in this order: unknown
        /// group, front-desk type, users assigned as of now, user cards, then the default import
        /// group.
        /// </summary>
        public AccessServiceResponse ToggleAccessGroupHide(AccessServiceRequest request)
        {
            var response = new AccessServiceResponse();
            if (CurrentSessionType != SessionType.ST_LOGIN)
            {
                response.Status = (int)Shared.Definitions.AccessServiceResponseStatus.InvalidSession;
                response.Message = "am_fd_invalid_session";
                response.Translated = false;
                return response;
            }

            using (LockManager.Locker.WriteLock())
            using (DBManager.dbHelper.GetConnection())
            using (var tran = DBManager.dbHelper.BeginTransaction())
            {
                var rightsToCheck = new List<AdminRight>()
                {
                    new AdminRight(AdminRight.ObjectTypeEnum.OTE_MENU,AdminRight.ActionsEnum.AE_UPDATE, AdminRight.MenuActions.MI_ACCESS.ToString())
                };
                if (!checkAdminAnyRights(rightsToCheck))
                {
                    InsufficientAccessRights(ref response, AdminRight.ObjectTypeEnum.OTE_MENU, AdminRight.ActionsEnum.AE_UPDATE, AdminRight.MenuActions.MI_ACCESS.ToString());
                    return response;
                }

                // Unlike the copy path, the group is loaded with GetAccessCollection; a null
                // result is reported as InvalidGroup.
                var accessGroup = AccessGroupsRepository.GetAccessCollection(request.Id);
                if (accessGroup == null)
                {
                    response.Status = (int)Shared.Definitions.AccessServiceResponseStatus.InvalidGroup;
                    response.Message = "Invalid access group";
                    return response;
                }

                if (accessGroup.Type == AccessCollectionType.ACTYPE_FRONTDESK)
                {
                    response.Status = (int)Shared.Definitions.AccessServiceResponseStatus.FrontDeskGroupCannotBeHidden;
                    response.Message = "This is a FrontDest access group cannot be hidden";
                    return response;
                }

                // Users are counted as of the current time; a group with at least one user is
                // refused with AccessGroupHasUsers, and the message names the group.
                var usersInGroup = UsersRepository.GetUsersForGroup(accessGroup.Id, DateTime.Now);
                if (usersInGroup.Count > 0)
                {
                    response.Status = (int)Shared.Definitions.AccessServiceResponseStatus.AccessGroupHasUsers;
                    response.Message = "The access group " + accessGroup.Name + " contains 1 or more users";
                    return response;
                }

                var userCardsInGroup = UserCardsRepository.GetByAccessCollectionId(accessGroup.Id);
                if(userCardsInGroup.Count > 0)
                {
                    response.Status = (int)Shared.Definitions.AccessServiceResponseStatus.AccessGroupHasUserCards;
                    response.Message = "The access group " + accessGroup.Name + " contains 1 or more user cards";
                    return response;
                }

                // A group set as ImportUsersDefaultGroup in settings is refused with
                // AccessGroupDefaultForImport.
                if (SettingsRepository.ImportUsersDefaultGroup == accessGroup.Id)
                {
                    response.Status = (int)Shared.Definitions.AccessServiceResponseStatus.AccessGroupDefaultForImport;
                    response.Message = "The access gruop" + accessGroup.Name + " is the default group for automatic import/export";
                    return response;
                }

                // The save is reached only after every refusal check has passed, and it is
                // committed together with the trace entry.
                FentevoObjectCollection<AccessesCollection>.Save(accessGroup);

                SaveTraceMessage(ServiceIds.Access_ToggleAccessGroupHide, 
                    TraceAction.TA_UPDATE, 
                    typeof(AccessesCollection), 
                    response.Id, 
                    "Copied from: " + accessGroup.Name);

                tran.Commit();
            }

            return response;
        }

        /// <summary>
        /// Deletes a group by request.Id. The id is not looked up first, so an unknown id is
        /// handled by AccessGroupsRepository.Delete.
        /// </summary>
        public AccessServiceResponse DeleteAccessGroup(AccessServiceRequest request)
        {
            var response = new AccessServiceResponse();
            if (CurrentSessionType != SessionType.ST_LOGIN)
            {
                response.Status = (int)Shared.Definitions.AccessServiceResponseStatus.InvalidSession;
                response.Message = "am_fd_invalid_session";
                response.Translated = false;
                return response;
            }

            // The rights check runs under the write lock, but before any connection or transaction
            // is opened in this method.
            using (LockManager.Locker.WriteLock())
            {
                var rightsToCheck = new List<AdminRight>()
                {
                    new AdminRight(AdminRight.ObjectTypeEnum.OTE_MENU,AdminRight.ActionsEnum.AE_DELETE, AdminRight.MenuActions.MI_ACCESS.ToString())
                };
                if (!checkAdminAnyRights(rightsToCheck))
                {
                    InsufficientAccessRights(ref response, AdminRight.ObjectTypeEnum.OTE_MENU, AdminRight.ActionsEnum.AE_DELETE, AdminRight.MenuActions.MI_ACCESS.ToString());
                    return response;
                }

                using (DBManager.dbHelper.GetConnection())
                using (var tran = DBManager.dbHelper.BeginTransaction())
                {
                    // The marker is built from the group id and today's date before Delete runs.
                    // It is asked to mark controllers only after the delete and the front-desk
                    // refresh, so keep that order when moving these lines.
                    var marker = new GroupsControllerMarker(request.Id, DateTime.Today);
                    AccessGroupsRepository.Delete(request.Id);
                    CodeksConfigManager.UpdateFrontDeskSettings();
                    marker.MarkAffectedControllers();
                    SaveTraceMessage(ServiceIds.Access_DeleteAccessGroup, TraceAction.TA_DELETE, typeof(AccessesCollection), request.Id, "Deleted access group with id: " + request.Id.ToString());
                    tran.Commit();
                }
            }

            return response;
        }

        /// <summary>
        /// Updates an existing group from the request's name, type, keypad, timetable, region and
        /// revision id.
        /// </summary>
        public AccessServiceResponse UpdateAccessGroup(AccessServiceRequest request)
        {
            var response = new AccessServiceResponse();
            if (CurrentSessionType != SessionType.ST_LOGIN)
            {
                response.Status = (int)Shared.Definitions.AccessServiceResponseStatus.InvalidSession;
                response.Message = "am_fd_invalid_session";
                response.Translated = false;
                return response;
            }

            using (LockManager.Locker.WriteLock())
            {
                var rightsToCheck = new List<AdminRight>()
                {
                    new AdminRight(AdminRight.ObjectTypeEnum.OTE_MENU,AdminRight.ActionsEnum.AE_UPDATE, AdminRight.MenuActions.MI_ACCESS.ToString())
                };
                if (!checkAdminAnyRights(rightsToCheck))
                {
                    InsufficientAccessRights(ref response, AdminRight.ObjectTypeEnum.OTE_MENU, AdminRight.ActionsEnum.AE_UPDATE, AdminRight.MenuActions.MI_ACCESS.ToString());
                    return response;
                }

                // With isUpdate true, the duplicate-name check is skipped, so the name may match
                // another group's name; only a blank name is refused.
                if (!checkUserAccessGroup(ref response, request.Name, true))
                    return response;

                using (DBManager.dbHelper.GetConnection())
                using (var tran = DBManager.dbHelper.BeginTransaction())
                {
                    // No controller marker is built here, unlike the delete and access-list paths.
                    var accessCollection = AccessGroupsRepository.Update(request.Id, request.Name, request.AccessCollectionType, request.KeypadId, request.TimetableId, request.RegionId, request.AccessRevisionId);
                    CodeksConfigManager.UpdateFrontDeskSettings();
                    SaveTraceMessage(ServiceIds.Access_UpdateAccessGroup, TraceAction.TA_UPDATE, typeof(AccessesCollection), request.Id, "Updated access group with id: " + request.Id.ToString());
                    tran.Commit();
                }
            }

            return response;
        }

        /// <summary>
        /// Replaces the access list of one group revision. The request's lists are flattened into
        /// one; every access must name the requested group and revision, and the revision must
        /// belong to that group. Non-zero timetable, calendar and region ids must exist. The
        /// revision's settings are saved first, then the accesses.
        /// </summary>
        public AccessServiceResponse UpdateAccessList(AccessListServiceRequest request)
        {
            // Logged before the session check, so rejected calls are logged too.
            log.LogMessage(Message.ACCESS, "IN", "", "UpdateAccessList", null, 10);
            var response = new AccessServiceResponse();
            if (CurrentSessionType != SessionType.ST_LOGIN)
            {
                response.Status = (int)Shared.Definitions.AccessServiceResponseStatus.InvalidSession;
                response.Message = "am_fd_invalid_session";
                response.Translated = false;
                return response;
            }

            using (LockManager.Locker.WriteLock())
            using (DBManager.dbHelper.GetConnection())
            using (var tran = DBManager.dbHelper.BeginTransaction())
            {

                var rightsToCheck = new List<AdminRight>()
                {
                    new AdminRight(AdminRight.ObjectTypeEnum.OTE_MENU,AdminRight.ActionsEnum.AE_UPDATE, AdminRight.MenuActions.MI_ACCESS.ToString())
                };
                if (!checkAdminAnyRights(rightsToCheck))
                {
                    InsufficientAccessRights(ref response, AdminRight.ObjectTypeEnum.OTE_MENU, AdminRight.ActionsEnum.AE_UPDATE, AdminRight.MenuActions.MI_ACCESS.ToString());
                    return response;
                }

                // Only the first access of each list is checked for a negative Action, and an
                // empty Accesses list throws on the index. This check runs before any lookup, so a
                // bad action is reported ahead of group or revision errors.
                foreach (var access in request.AccessServiceRequestList)
                {
                    if (access.Accesses[0].Action < 0)
                    {
                        response.Status = (int)Shared.Definitions.AccessServiceResponseStatus.InvalidRequest;
                        response.Message = "Invalid access action ";
                        return response;
                    }
                }

                // Ids of the places the admin may read, computed over all places and handed to
                // UpdateAccesses below.
                var availablePlacesIds = ACL.FilterList(AdminRight.ObjectTypeEnum.OTE_PLACE, AdminRight.ActionsEnum.AE_READ, PlacesRepository.All()).Select(p => p.Id).Distinct().ToList();

                // The lists are flattened so the group and revision checks below see every access
                // at once.
                var accesses = request.AccessServiceRequestList.SelectMany(l => l.Accesses).ToList();
                var accessCollection = AccessGroupsRepository.Get(request.AccessCollectionId);
                // InvalidGroup is returned both for an unknown group and when any access names
                // another group. For example, request group 5 with one access carrying AccessGroup
                // 6 fails the whole call.
                if (accessCollection == null || accesses.Any(a => a.AccessGroup != request.AccessCollectionId))
                {
                    response.Status = (int)Shared.Definitions.AccessServiceResponseStatus.InvalidGroup;
                    response.Message = "Invalid access group";
                    return response;
                }

                var accessRevision = AccessRevisionsRepository.Get(request.AccessRevisionId);
                // The revision must exist, belong to the requested group, and match every access's
                // AccessRevisionId; any mismatch refuses the whole call.
                if (accessRevision == null || accessRevision.GroupId != request.AccessCollectionId || accesses.Any(a => a.AccessRevisionId != request.AccessRevisionId))
                {
                    response.Status = (int)Shared.Definitions.AccessServiceResponseStatus.InvalidAccessRevision;
                    response.Message = "Invalid access revision";
                    return response;
                }
                // The timetable is written only for revisions with a positive GroupId. Id 0 skips
                // the lookup and is stored as 0; a non-zero id must resolve.
                if (accessRevision.GroupId > 0)
                {
                    if (request.TimetableId != 0)
                    {
                        var timetable = TimetablesRepository.Get(request.TimetableId);
                        if (timetable == null)
                        {
                            response.Status = (int)Shared.Definitions.AccessServiceResponseStatus.InvalidAccessRevisionTimetable;
                            response.Message = "Invalid access revision timetable";
                            return response;
                        }
                    }
                    accessRevision.TimetableId = request.TimetableId;
                }
                // The calendar is written only for revisions with a positive UserId, again with 0
                // skipping the lookup.
                if (accessRevision.UserId > 0)
                {
                    if (request.CalendarId != 0)
                    {
                        var calendar = WOCalendarRepository.Get(request.CalendarId);
                        if (calendar == null)
                        {
                            response.Status = (int)Shared.Definitions.AccessServiceResponseStatus.InvalidAccessRevisionCalendar;
                            response.Message = "Invalid access revision calendar";
                            return response;
                        }
                    }
                    accessRevision.CalendarId = request.CalendarId;
                }
                // Region is always written: 0 without a lookup, any other id only if it resolves.
                // ShiftId is written as given, without a lookup.
                if (request.RegionId != 0)
                {
                    var region = RegionsRepository.Get(request.RegionId);
                    if (region == null)
                    {
                        response.Status = (int)Shared.Definitions.AccessServiceResponseStatus.InvalidAccessRevisionRegion;
                        response.Message = "Invalid access revision region";
                        return response;
                    }
                }
                accessRevision.RegionId = request.RegionId;
                accessRevision.ShiftId = request.ShiftId;
                AccessRevisionsRepository.Save(accessRevision);
                // IsCurrent is asked after the save. Only a current revision gets a marker, built
                // before UpdateAccesses and used after it, so a non-current revision marks no
                // controllers.
                bool isCurrentAccessRevision = AccessRevisionsRepository.IsCurrent(accessRevision);
                GroupsControllerMarker marker = null;
                if (isCurrentAccessRevision)
                    marker = new GroupsControllerMarker(request.AccessCollectionId, accessRevision.RevisionDate);
                AccessGroupsRepository.UpdateAccesses(request.AccessRevisionId, accesses, availablePlacesIds);
                marker?.MarkAffectedControllers();
                SaveTraceMessage(ServiceIds.Access_UpdateAccessList, TraceAction.TA_UPDATE, typeof(AccessesCollection), accessCollection.Id, "Updated access list");
                // Group id and name are logged only on the successful path, just before the
                // commit.
                log.LogMessage(Message.ACCESS, "Updated access list [" + accessCollection.Id + "] " + accessCollection.Name, "", "UpdateAccessList", null, 8);
                tran.Commit();
            }

            return response;
        }

        /// <summary>
        /// Replaces a revision's access list with looser filtering than UpdateAccessList. Accesses
        /// on places the admin cannot read are dropped silently instead of refused, no group match
        /// is required, and a chosen shift must be an overall shift or belong to the revision's
        /// user.
        /// </summary>
        public AccessServiceResponse UpdateUserAccessList(AccessServiceRequest request)
        {
            var response = new AccessServiceResponse();
            if (CurrentSessionType != SessionType.ST_LOGIN)
            {
                response.Status = (int)Shared.Definitions.AccessServiceResponseStatus.InvalidSession;
                response.Message = "am_fd_invalid_session";
                response.Translated = false;
                return response;
            }

            // The rights check and place filtering run before the write lock is taken.
            var rightsToCheck = new List<AdminRight>()
            {
                new AdminRight(AdminRight.ObjectTypeEnum.OTE_MENU,AdminRight.ActionsEnum.AE_UPDATE, AdminRight.MenuActions.MI_ACCESS.ToString())
            };
            if (!checkAdminAnyRights(rightsToCheck))
            {
                InsufficientAccessRights(ref response, AdminRight.ObjectTypeEnum.OTE_MENU, AdminRight.ActionsEnum.AE_UPDATE, AdminRight.MenuActions.MI_ACCESS.ToString());
                return response;
            }

            // A HashSet, because it is probed once for each submitted access and each deleted
            // access.
            var availablePlacesIds = new HashSet<int>(ACL.FilterList(AdminRight.ObjectTypeEnum.OTE_PLACE, AdminRight.ActionsEnum.AE_READ, PlacesRepository.All()).Select(p => p.Id).Distinct());

            var filteredList = new List<Fentevo.Domain.Access>();
            var affectedPlacesIds = new List<int>();
            // Submitted accesses on unreadable places are skipped; readable ones are kept and
            // their places recorded. For example, accesses on places 3 and 7, with only 3
            // readable, keep the place-3 access and record 3.
            foreach (var access in request.Accesses)
            {
                if (!availablePlacesIds.Contains(access.Place))
                    continue;
                filteredList.Add(access);
                affectedPlacesIds.Add(access.Place);
            }
            // Each deleted id only adds the stored access's place to affectedPlacesIds; unknown
            // ids and unreadable places are skipped. Continuing the example, a deleted access on
            // readable place 5 makes the list 3, 5. Duplicates are not removed.
            foreach (int idDeleted in request.DeletedAccessesIds)
            {
                var access = AccessGroupsRepository.GetAccess(idDeleted);
                if (access == null)
                    continue;
                if (!availablePlacesIds.Contains(access.Place))
                    continue;
                affectedPlacesIds.Add(access.Place);
            }

            using (LockManager.Locker.WriteLock())
            using (DBManager.dbHelper.GetConnection())
            using (var tran = DBManager.dbHelper.BeginTransaction())
            {   
                var accessRevision = AccessRevisionsRepository.Get(request.AccessRevisionId);
                // Only the kept accesses are compared with the revision id, so dropped accesses
                // never cause a refusal here.
                if (accessRevision == null || filteredList.Any(a => a.AccessRevisionId != request.AccessRevisionId))
                {
                    response.Status = (int)Shared.Definitions.AccessServiceResponseStatus.InvalidAccessRevision;
                    response.Message = "Invalid access revision";
                    return response;
                }

                if (accessRevision.GroupId > 0)
                {
                    if (request.TimetableId != 0)
                    {
                        var timetable = TimetablesRepository.Get(request.TimetableId);
                        if (timetable == null)
                        {
                            response.Status = (int)Shared.Definitions.AccessServiceResponseStatus.InvalidAccessRevisionTimetable;
                            response.Message = "Invalid access revision timetable";
                            return response;
                        }
                    }
                    accessRevision.TimetableId = request.TimetableId;
                }
                if(accessRevision.UserId > 0)
                {
                    if (request.CalendarId != 0)
                    {
                        var calendar = WOCalendarRepository.Get(request.CalendarId);
                        if (calendar == null)
                        {
                            response.Status = (int)Shared.Definitions.AccessServiceResponseStatus.InvalidAccessRevisionCalendar;
                            response.Message = "Invalid access revision calendar";
                            return response;
                        }
                    }
                    accessRevision.CalendarId = request.CalendarId;
                }
                if (request.RegionId != 0)
                {
                    var region = RegionsRepository.Get(request.RegionId);
                    if (region == null)
                    {
                        response.Status = (int)Shared.Definitions.AccessServiceResponseStatus.InvalidAccessRevisionRegion;
                        response.Message = "Invalid access revision region";
                        return response;
                    }
                }
                // A non-zero shift must exist and must be either an overall shift or a user shift
                // whose ForUserId equals the revision's non-zero UserId. For example, a user shift
                // for user 12 passes on a revision of user 12 and fails on a revision with UserId
                // 0.
                if (request.ShiftId != 0)
                {
                    var shift = ShiftsRepository.GetShift(request.ShiftId);
                    if(shift == null)
                    {
                        response.Status = (int)Shared.Definitions.AccessServiceResponseStatus.InvalidAccessRevisionShift;
                        response.Message = "Invalid access revision shift";
                        return response;
                    }

                    bool checkOverallShift = shift.ShiftType == Fentevo.Domain.TA.ShiftTypes.Overall;
                    bool checkUserShift = shift.ShiftType == Fentevo.Domain.TA.ShiftTypes.User && accessRevision.UserId != 0 && shift.ForUserId == accessRevision.UserId;
                    if(!checkOverallShift && !checkUserShift)
                    {
                        response.Status = (int)Shared.Definitions.AccessServiceResponseStatus.InvalidAccessRevisionShift;
                        response.Message = "Invalid access revision shift";
                        return response;
                    }
                }
                accessRevision.RegionId = request.RegionId;
                accessRevision.ShiftId = request.ShiftId;
                AccessRevisionsRepository.Save(accessRevision);
                bool isCurrentAccessRevision = AccessRevisionsRepository.IsCurrent(accessRevision);
                // The users marker is keyed by the revision's user, is built only for the current
                // revision, and marks controllers after UpdateAccesses.
                UsersControllerMarker marker = null;
                if (isCurrentAccessRevision)
                    marker = new UsersControllerMarker(accessRevision.UserId, accessRevision.RevisionDate);
                // affectedPlacesIds is passed instead of all readable places, so places of deleted
                // accesses are included even though those accesses are not in filteredList.
                AccessGroupsRepository.UpdateAccesses(request.AccessRevisionId, filteredList, affectedPlacesIds);
                marker?.MarkAffectedControllers();
                SaveTraceMessage(ServiceIds.Access_UpdateUserAccessList, TraceAction.TA_UPDATE, typeof(Fentevo.Domain.User), accessRevision.UserId, "Updated user access list");
                log.LogMessage(Message.ACCESS, "Updated user access list", "", "UpdateUserAccessList", null, 8);
                tran.Commit();
            }

            return response;
        }

        /// <summary>
        /// Validates a group name for create or update; it returns false and fills r on failure.
        /// The name is trimmed first, so a null name throws. The duplicate lookup runs on every
        /// call, but a match only counts when isUpdate is false and the trimmed name is not empty.
        /// </summary>
        private bool checkUserAccessGroup(ref AccessServiceResponse r, string name, bool isUpdate)
        {
            bool success = true;
            name = name.Trim();
            bool exists = AccessGroupsRepository.FindAccessCollectionByName(name) != null;
            // The non-short-circuit & evaluates both sides but gives the same result as && here.
            if (!isUpdate & exists && name != string.Empty)
            {
                // The unqualified AccessServiceResponseStatus resolves to the enum nested at the
                // end of this class, not to the Shared.Definitions one, so these codes come from
                // that nested enum.
                r.Status = (int)AccessServiceResponseStatus.GroupAlreadyExists;
                // The duplicate message is sent in three parts: the name sits between the keys
                // mm_group and csm_already_exist, and only the name is passed true.
                r.ClientMessage = new List<MessageToTranslate>();
                r.AddMessagePart(new MessageToTranslate("mm_group", false, 0));
                r.AddMessagePart(new MessageToTranslate(name, true, 0));
                r.AddMessagePart(new MessageToTranslate("csm_already_exist", false, 0));
                success = false;
            }

            // After trimming, a name is either empty or not blank, so at most one of the two
            // branches fires.
            if (string.IsNullOrWhiteSpace(name))
            {
                r.Status = (int)AccessServiceResponseStatus.InvalidGroupName;
                r.Translated = false;
                r.Message = "csm_invalid_name";
                success = false;
            }

            return success;
        }

        /// <summary>
        /// Shared helper for refused rights: it sets Status to InsufficientAccessRights and builds
        /// an English message from the enum names. For example, AE_UPDATE, OTE_MENU and MI_ACCESS
        /// give "User does not have required right AE_UPDATE on object OTE_MENU [MI_ACCESS]".
        /// </summary>
        public void InsufficientAccessRights(ref AccessServiceResponse r, AdminRight.ObjectTypeEnum type, AdminRight.ActionsEnum action, string id)
        {
            r.Status = (int)Shared.Definitions.AccessServiceResponseStatus.InsufficientAccessRights;
            var msg = "User does not have required right " + action.ToString() + " on object " + type.ToString() + " [" + id + "]";
            r.Message = msg;
            r.Translated = true;
        }

        /// <summary>
        /// Nested status codes, reached only through the unqualified name in checkUserAccessGroup;
        /// the other methods qualify Shared.Definitions.AccessServiceResponseStatus.
        /// </summary>
        public enum AccessServiceResponseStatus : int
        {
            InvalidGroupName = 1,
            GroupAlreadyExists = 2,
        }
    }
}
