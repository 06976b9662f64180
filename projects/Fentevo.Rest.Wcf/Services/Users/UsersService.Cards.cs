/*
 * Manages user access assignment, department moves, user card records, custom field options and
 * card number reading. Most operations log an IN marker and check the calling admin's rights
 * through checkAdminAnyRights, checkAdminAllRights or hasAllRights. On a failed check they return
 * a rejection response before changing anything. Most then hold a LockManager lock and a database
 * connection while they use the repositories. Writes run in one transaction per user or per card,
 * are followed by a SaveTraceMessage audit entry and are committed one at a time. Validation
 * failures come back in the response Status and Message fields.
 */
namespace Fentevo.Rest.Services.Users
{
    using Fentevo.Application.Managers;
    using Fentevo.Application.Repositories;
    using Fentevo.DAL;
    using Fentevo.Domain;
    using Fentevo.DomainMapper;
    using Fentevo.FentevoLib.Definitions;
    using Fentevo.FentevoLib.Logger;
    using Fentevo.Models;
    using Fentevo.Rest.Shared;
    using Fentevo.Rest.Shared.Requests;
    using Fentevo.Rest.Shared.Responses;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using static Fentevo.Domain.AdminRight;

   
    public partial class UsersService : ServiceBase, IUsersService
    {
        #region ACCESS
         /// <summary>
         /// Copies the group membership and place accesses of the user in request.UserId onto every
         /// user in request.UserIds. When request.Confirm is set it only builds a translated
         /// confirmation prompt and returns Status -1 without writing anything. Otherwise it
         /// validates all targets first, then writes each one. Each write either adds a new access
         /// revision dated request.ForDate or edits the revision current now.
         /// </summary>
         public UsersServiceResponse UpdateUserAccessesAndGroup(UsersServiceRequest request)
        {
            log.LogMessage(Message.NO_ACCESS_GROUP_ERROR, "IN");

            // The global write lock is held for the whole call, from the rights check to the last
            // commit, so no other locked operation runs between the reads and the writes.
            using (LockManager.Locker.WriteLock())
            using ( DBManager.dbHelper.GetConnection())
            {
                UsersServiceResponse response = new UsersServiceResponse();

                var rights = new List<AdminRight>();
                rights.Add(new AdminRight(ObjectTypeEnum.ADD_USER_EDIT_USERS, ActionsEnum.READ_WRITE, AdminRight.MenuActions.ADD_USER_EDIT_USERS.ToString()));

                // The only right needed is READ_WRITE on the user editing menu; place-level limits
                // are applied later through defaultPlaceIds rather than checked here.
                if (!checkAdminAnyRights(rights))
                {
                    this.InsufficientUserRights(ref response, ObjectTypeEnum.ADD_USER_EDIT_USERS, ActionsEnum.READ_WRITE, AdminRight.MenuActions.ADD_USER_EDIT_USERS.ToString());
                    return response;
                }

                // datum povlačenja metapodataka
                DateTime forDate = DateTime.Now;

                // dohvata usera
                var user = UsersRepository.GetUserIfSet(request.UserId);

                // The template user comes from request.UserId, which is separate from the target
                // list request.UserIds handled further down.
                if (user == null)
                {
                    response.Status = (int)CommonServiceStatus.UnknownUser;
                    response.Message = "UnknownUser";
                    return response;
                }

                // grupe prava pristupa
                var groups = AccessGroupsRepository.GetAccessCollectionsByUserId(user.Id, user.Card, forDate);

                // SetGroup must be true for the operation to go ahead; a false value ends the call
                // with UnknownGroup before any revision is read.
                if (!request.SetGroup)
                {
                    response.Status = (int)CommonServiceStatus.UnknownGroup;
                    response.Message = "UnknownGroup";
                    return response;
                }            

                // postojeće revizije pravo pristupa
                var accessRevisionCurrent = AccessRevisionsRepository.GetLastByUserId(user.Id, forDate);
                // Distinct list of the places the current admin may READ_WRITE. It limits both which
                // accesses are read here and which are rewritten later.
                var defaultPlaceIds = ACL.FilterList(ObjectTypeEnum.PLACE, ActionsEnum.READ_WRITE, PlacesRepository.All()).Select(p => p.Id).Distinct().ToList();

                // These are the template user's accesses from its latest revision, kept only for
                // places in defaultPlaceIds; the same list is cloned for every target user below.
                var modifiedAccessesLog = AccessGroupsRepository.GetAccesses(accessRevisionCurrent.Id, defaultPlaceIds);

                // lista novih prava pristupa
                var groupIds = new List<int>();
                // This text is what the confirmation prompt shows in place of group names when the
                // template user belongs to no group.
                var groupsString = "mm_none";

                // dodano u grupu(e)
                if (groups.Count > 0)
                {
                    // groupIds is what UpdateGroups receives later, so an empty template group
                    // list leaves each target with no groups.
                    groupIds = groups.Select(g => g.Id).ToList();
                    groupsString = string.Join(", ", groups.Select (g => g.Name));                   
                }

                // radi se o pojedinačnom usera
                if (request.UserIds.Count == 1)
                {
                    // For a single target the prompt depends on that user's current groups. With
                    // none, it asks whether to add the user to groupsString. Otherwise it asks
                    // whether to transfer the user from the joined current group names to
                    // groupsString.
                    if (request.Confirm)
                    {
                        var userTemp = UsersRepository.GetUser(request.UserIds[0]);
                        var adminsRightsUser = AccessGroupsRepository.GetAccessCollectionsByUserId(userTemp.Id, userTemp.Card, forDate);
                        response.ClientMessage = new List<MessageToTranslate>();
                        response.Status = -1;
                        response.Message = "confirm";
                        if (adminsRightsUser.Count == 0)
                        {
                            response.AddMessagePart(new MessageToTranslate("csm_do_you_really_want_to_add_user"));
                            response.AddMessagePart(new MessageToTranslate(userTemp.LastAndFirstName, true, 0));
                            response.AddMessagePart(new MessageToTranslate("csm_in_group"));
                            response.AddMessagePart(new MessageToTranslate(groupsString));
                        }
                        else
                        {
                            response.AddMessagePart(new MessageToTranslate("csm_do_you_really_want_to_transfer_user"));
                            response.AddMessagePart(new MessageToTranslate(userTemp.LastAndFirstName, true, 0));
                            response.AddMessagePart(new MessageToTranslate("csm_from_group"));
                            response.AddMessagePart(new MessageToTranslate(string.Join(", ", adminsRightsUser.Select(g => g.Name))));
                            response.AddMessagePart(new MessageToTranslate("csm_to_group"));
                            response.AddMessagePart(new MessageToTranslate(groupsString));

                        }

                        return response;
                    }
                }
                else
                {
                    // With several targets no per-user lookup is done; the prompt uses a fixed
                    // placeholder name and always uses the add wording.
                    if (request.Confirm)
                    {
                        response.ClientMessage = new List<MessageToTranslate>();
                        response.Status = -1;
                        response.Message = "confirm";
                        response.AddMessagePart(new MessageToTranslate("csm_do_you_really_want_to_add_user"));
                        response.AddMessagePart(new MessageToTranslate("< All selected users >", true, 0));  
                        response.AddMessagePart(new MessageToTranslate("csm_in_group"));
                        response.AddMessagePart(new MessageToTranslate(groupsString));
                        return response;
                    }
                }

                // The success response carries an empty ClientMessage list, not null.
                response.ClientMessage = new List<MessageToTranslate>();  

                // sve korisnike dohvaćamo prije izvršavanja promjene, jer će ID grupe i revision_id biti promijenjeni ukoliko je
                // jedan od odabranih utecisnika već imao postojeće pristupe
                var users = new List<User>();       
                // Every target is loaded and checked before any write. An unknown id or a date
                // clash aborts the whole call with nothing changed, because revision and group ids
                // shift once the first user is updated.
                foreach (var userId in request.UserIds)
                {
                    var userTemp = UsersRepository.GetUserIfSet(userId);

                    if (userTemp == null)
                    {
                        response.Status = (int)CommonServiceStatus.UnknownUser;
                        response.Message = "UnknownUser";
                        return response;
                    }

                    if (request.CreateNewRevision)
                    {
                        // check to see if the user allready has a revision on the selected date
                        var existingRevisions = AccessRevisionsRepository.GetByUserId(userTemp.Id);
                        // Only the calendar day is compared. A ForDate of 10:30 therefore clashes
                        // with an existing revision dated 00:00 on the same day and returns Status
                        // -9 with an untranslated message naming the user.
                        if (existingRevisions.Any(rev => rev.RevisionDate.Date == request.ForDate.Date))
                        {
                            response.Status = -9;
                            response.Message = "Access revision for user: " + userTemp.LastAndFirstName + " on selected date already exists!";
                            response.Translated = true;
                            return response;
                        }
                    }

                    users.Add(userTemp);
                }

                // ukoliko je checkbox postavljen, kreira se nova revizija prava pristupa na zadani datum

                foreach (var user1 in users)
                {
                    // Each user gets its own object write lock and transaction. A user whose
                    // transaction commits stays changed even if a later user in the list fails.
                    using (var wl = user1.Locker.ObjectWriteLock())
                    using (var tr = DBManager.dbHelper.BeginTransaction())
                    {
                        // revizije
                        AccessRevision accessRevision;

                        // stare grupe pristupa (za dnevnik događaja - prije izmjene)
                        var oldGroups = new List<AccessesCollection>();

                        // With CreateNewRevision, the revision current now is copied field by
                        // field into a new revision dated request.ForDate and named
                        // request.RevisionName. The "before" groups for the log are then read from
                        // that old revision.
                        if (request.CreateNewRevision)
                        {
                            // revizije
                            AccessRevision accessRevisionOld = AccessRevisionsRepository.GetCurrentByUserId(user1.Id, forDate);

                            // grupe
                            oldGroups = AccessGroupsRepository.GetAccessCollectionsByRevisionId(accessRevisionOld.Id);

                            accessRevision = new AccessRevision
                            {
                                GroupId = accessRevisionOld.GroupId,
                                UserId = accessRevisionOld.UserId,
                                TimetableId = accessRevisionOld.TimetableId,
                                CalendarId = accessRevisionOld.CalendarId,
                                RegionId = accessRevisionOld.RegionId,
                                ShiftId = accessRevisionOld.ShiftId,
                                RevisionDate = request.ForDate,
                                RevisionMessage = request.RevisionName,
                            };

                            AccessRevisionsRepository.Save(accessRevision);
                        }
                        else
                        {
                            // Without CreateNewRevision the revision current now is edited in
                            // place. The "before" groups are the user's collections as of now.
                            accessRevision = AccessRevisionsRepository.GetCurrentByUserId(user1.Id, forDate);
                            oldGroups = AccessGroupsRepository.GetAccessCollectionsByUserId(user1.Id, user1.Card, forDate);
                        }

                        // spremi grupe
                        UsersRepository.UpdateGroups(user1, groupIds, accessRevision.RevisionDate);

                        // prava pristupa na lokacijama

                        var accesses = new List<Access>();

                        // Each template access is retargeted to this user and to the revision
                        // chosen above, with AccessGroup set to 0. UpdateAccesses then receives
                        // the same place filter that built the list.
                        foreach (var modifiedAccess in modifiedAccessesLog)
                        {
                            // Clone() is applied to each entry because modifiedAccessesLog is
                            // shared by all iterations; setting fields on the entries themselves
                            // would carry this user's ids into the next one.
                            var clone = modifiedAccess.Clone();

                            clone.AccessGroup = 0;
                            clone.UserId = user1.Id;
                            clone.AccessRevisionId = accessRevision.Id;

                            accesses.Add(clone);
                        }

                        // Only accesses on the places in defaultPlaceIds are passed, the places
                        // this admin may READ_WRITE, so this write is limited to those places.
                        AccessGroupsRepository.UpdateAccesses(accessRevision.Id, accesses, defaultPlaceIds);

                        // One audit entry records the access edit in general; the user-specific
                        // entry with the group change text follows after the new groups are read.
                        SaveTraceMessage(TraceAction.EDIT, typeof(Access));

                        // dnevnik
                        var newGroups = AccessGroupsRepository.GetAccessCollectionsByUserId(user1.Id, user1.Card, forDate);
                        // newGroups is read after UpdateGroups, inside the same transaction, so
                        // the message compares state before and after this user's change.
                        var message = GetGroupsChangeMessage(oldGroups, newGroups);
                        SaveTraceMessage(TraceAction.EDIT, typeof(User), user1.Id, message);

                        // Only reaching this commit keeps the user's changes; an exception earlier
                        // in the block disposes the transaction without it.
                        tr.Commit();
                    }
                }

                log.LogMessage(Message.NO_ACCESS_GROUP_ERROR, "OUT");
                return response;              
            }
        }

        #endregion

        /// <summary>
        /// Moves every user in request.UserIds to the department in request.User.DepartmentId. The
        /// rights check and the department lookup run under an upgradable read lock. The write lock
        /// is taken only for the updates.
        /// </summary>
        public UsersServiceResponse SetDepartment(UsersServiceRequest request)
        {
            log.LogMessage(Message.NO_ACCESS_GROUP_ERROR, "IN");

            var response = new UsersServiceResponse();
            // ACL provjera
            using (LockManager.Locker.UpgradableReadLock())
            using (DBManager.dbHelper.GetConnection())
            {
                // A null request.User gives department 0, which then has to pass both the rights
                // check and the department lookup.
                var newDepId = (request.User?.DepartmentId) ?? 0;

                // check all needed rights, prepare all adminRights
                var allNeededRights = new List<AdminRight>();

                allNeededRights.Add(new AdminRight(ObjectTypeEnum.ADD_USER_EDIT_USERS, ActionsEnum.READ_WRITE, AdminRight.MenuActions.ADD_USER_EDIT_USERS.ToString()));

                // The admin needs READ_WRITE on every source department and on the target. For
                // example, moving users from departments 3 and 5 to 7 requires rights on "3", "5"
                // and "7". An unknown user id contributes "0".
                foreach (var userId in request.UserIds)
                {
                    var oldDepId = UsersRepository.GetUser(userId)?.DepartmentId ?? 0;
                    allNeededRights.Add(new AdminRight(ObjectTypeEnum.DEPARTMENT, ActionsEnum.READ_WRITE, oldDepId.ToString()));
                }

                allNeededRights.Add(new AdminRight(ObjectTypeEnum.DEPARTMENT, ActionsEnum.READ_WRITE, newDepId.ToString()));

                // hasAllRights fills the response with the rejection itself, so the method only
                // returns it.
                if (!hasAllRights(allNeededRights, response))
                    return response;

                // The target department is checked after the rights check. A caller without rights
                // on a nonexistent id is therefore rejected for rights, not with
                // UnknownDepartment.
                var dep = DepartmentsRepository.Get(newDepId);
                if (dep == null)
                {
                    response.Status = (int)CommonServiceStatus.UnknownDepartment;
                    response.Message = "Unknown department";
                    return response;
                }

                using (LockManager.Locker.WriteLock())
                {
                    // Each user is moved in its own transaction. An id that no longer resolves is
                    // skipped without an error and without a commit.
                    foreach (var userId in request.UserIds)
                    {
                        using (var tr = DBManager.dbHelper.BeginTransaction())
                        {
                            var user = UsersRepository.GetUser(userId);
                            if (user != null)
                            {
                                // Both department names are read before DepartmentId is
                                // overwritten, so the audit text records the move, e.g. "Moved
                                // from Sales to Support".
                                var oldDepName = DepartmentsRepository.GetName(user.DepartmentId);
                                var newDepName = DepartmentsRepository.GetName(newDepId);
                                user.DepartmentId = newDepId;

                                UsersRepository.Update(user);
                                SaveTraceMessage(ServiceIds.DEPARTMENTS, TraceAction.EDIT, typeof(User), userId, $"Moved from {oldDepName} to {newDepName}");

                                tr.Commit();
                            }
                        }
                    }
                }
            }

            log.LogMessage(Message.NO_ACCESS_GROUP_ERROR, "OUT");
            return response;
        }

        /// <summary>
        /// Returns every user card record to an admin holding READ on the user editing menu, and
        /// logs a view audit entry.
        /// </summary>
        public UsersServiceResponse GetAllUserCards(UsersServiceRequest request)
        {
            log.LogMessage(Message.NO_ACCESS_GROUP_ERROR, "IN");
            
            // ACL provjera
            using (LockManager.Locker.WriteLock())
            using (DBManager.dbHelper.GetConnection())
            {
                UsersServiceResponse response = new UsersServiceResponse();

                var rights = new List<AdminRight>();
                rights.Add(new AdminRight(ObjectTypeEnum.ADD_USER_EDIT_USERS, ActionsEnum.READ, AdminRight.MenuActions.ADD_USER_EDIT_USERS.ToString()));

                // The check asks for READ, while the rejection built for a caller without it
                // reports ActionsEnum.NO_ACCESS.
                if (!checkAdminAnyRights(rights))
                {
                    this.InsufficientUserRights(ref response, ObjectTypeEnum.ADD_USER_EDIT_USERS, ActionsEnum.NO_ACCESS, AdminRight.MenuActions.ADD_USER_EDIT_USERS.ToString());
                    return response;
                }

                response.UserCards = UsersRepository.GetAllUserCards();

                SaveTraceMessage(ServiceIds.USERS, TraceAction.VIEW, typeof(UserCard));

                log.LogMessage(Message.NO_ACCESS_GROUP_ERROR, "OUT");
                return response;
            }
        }
        /// <summary>
        /// Stores each card in request.UserCard whose number is not yet present. A duplicate number
        /// is skipped without an error, so the response looks the same whether or not anything was
        /// added.
        /// </summary>
        public UsersServiceResponse AddUserCard(UsersServiceRequest request)
        {
            log.LogMessage(Message.NO_ACCESS_GROUP_ERROR, "IN");

            // ACL provjera
            using (LockManager.Locker.WriteLock())
            using (DBManager.dbHelper.GetConnection())
            {
                UsersServiceResponse response = new UsersServiceResponse();

                var rights = new List<AdminRight>();
                rights.Add(new AdminRight(ObjectTypeEnum.ADD_USER_EDIT_USERS, ActionsEnum.READ_WRITE, AdminRight.MenuActions.ADD_USER_EDIT_USERS.ToString()));

                if (!checkAdminAnyRights(rights))
                {
                    this.InsufficientUserRights(ref response, ObjectTypeEnum.ADD_USER_EDIT_USERS, ActionsEnum.READ_WRITE, AdminRight.MenuActions.ADD_USER_EDIT_USERS.ToString());
                    return response;
                }

                // A null or empty card list ends the call with NoUserCards before any transaction
                // starts.
                if(request.UserCard == null || request.UserCard.Count == 0)
                {
                    response.Status = (int)CommonServiceStatus.NoUserCards;
                    response.Message = "No user cards present";
                    return response;
                }

                foreach (var uc in request.UserCard)
                {
                    // The presence check and the insert share one transaction per card. A skipped
                    // card leaves its transaction uncommitted, and disposing it ends it.
                    using (var tr = DBManager.dbHelper.BeginTransaction())
                    {
                        if (!UsersRepository.IsUserCardAlreadyPresent(uc.Card))
                        {
                            int id = UsersRepository.AddUserCard(uc);
                            SaveTraceMessage(ServiceIds.USER_CARDS, TraceAction.ADD, typeof(UserCard), id);
                            tr.Commit();
                        }
                    }
                }

                log.LogMessage(Message.NO_ACCESS_GROUP_ERROR, "OUT");
                return response;
            }
        }
        /// <summary>
        /// Saves changes for each card in request.UserCard that has a positive Id. Cards with Id 0
        /// or below are skipped without an error.
        /// </summary>
        public UsersServiceResponse EditUserCard(UsersServiceRequest request)
        {
            log.LogMessage(Message.NO_ACCESS_GROUP_ERROR, "IN");

            // ACL provjera
            using (LockManager.Locker.WriteLock())
            using (DBManager.dbHelper.GetConnection())
            {
                UsersServiceResponse response = new UsersServiceResponse();

                var rights = new List<AdminRight>();
                rights.Add(new AdminRight(ObjectTypeEnum.ADD_USER_EDIT_USERS, ActionsEnum.READ_WRITE, AdminRight.MenuActions.ADD_USER_EDIT_USERS.ToString()));

                if (!checkAdminAnyRights(rights))
                {
                    this.InsufficientUserRights(ref response, ObjectTypeEnum.ADD_USER_EDIT_USERS, ActionsEnum.READ_WRITE, AdminRight.MenuActions.ADD_USER_EDIT_USERS.ToString());
                    return response;
                }

                if (request.UserCard == null || request.UserCard.Count == 0)
                {
                    response.Status = (int)CommonServiceStatus.NoUserCards;
                    response.Message = "No user cards present";
                    return response;
                }

                foreach (var uc in request.UserCard)
                {
                    using (var tr = DBManager.dbHelper.BeginTransaction())
                    {
                        if (uc.Id > 0)
                        {
                            UsersRepository.EditUserCard(uc);
                            SaveTraceMessage(ServiceIds.USER_CARDS, TraceAction.EDIT, typeof(UserCard), uc.Id);
                            tr.Commit();
                        }
                    }

                }

                log.LogMessage(Message.NO_ACCESS_GROUP_ERROR, "OUT");
                return response;
            }
        }
        /// <summary>
        /// Removes each card in request.UserCard that has a positive Id. It needs READ_WRITE_DELETE
        /// on the user editing menu, a higher level than the add and edit operations require.
        /// </summary>
        public UsersServiceResponse DeleteUserCard(UsersServiceRequest request)
        {
            log.LogMessage(Message.NO_ACCESS_GROUP_ERROR, "IN");

            // ACL provjera
            using (LockManager.Locker.WriteLock())
            using (DBManager.dbHelper.GetConnection())
            {
                UsersServiceResponse response = new UsersServiceResponse();

                var rights = new List<AdminRight>();
                rights.Add(new AdminRight(ObjectTypeEnum.ADD_USER_EDIT_USERS, ActionsEnum.READ_WRITE_DELETE, AdminRight.MenuActions.ADD_USER_EDIT_USERS.ToString()));

                if (!checkAdminAnyRights(rights))
                {
                    this.InsufficientUserRights(ref response, ObjectTypeEnum.ADD_USER_EDIT_USERS, ActionsEnum.READ_WRITE_DELETE, AdminRight.MenuActions.ADD_USER_EDIT_USERS.ToString());
                    return response;
                }

                foreach (var uc in request.UserCard)
                {
                    using (var tr = DBManager.dbHelper.BeginTransaction())
                    {
                        // A card without a positive Id is skipped and its transaction is not
                        // committed, so no audit entry is written for it.
                        if (uc.Id > 0)
                        {
                            UsersRepository.RemoveUserCard(uc);
                            SaveTraceMessage(ServiceIds.USER_CARDS, TraceAction.DELETE, typeof(UserCard), uc.Id);
                            tr.Commit();
                        }
                    }

                }

                log.LogMessage(Message.NO_ACCESS_GROUP_ERROR, "OUT");
                return response;
            }
        }

        /// <summary>
        /// Builds the three configurable user custom fields from settings. It holds only a read
        /// lock and runs no admin rights check; the user list comes from
        /// sessionData.GetAllowedUsers.
        /// </summary>
        public UsersServiceCustomFieldsResponse GetCustomFields()
        {
            log.LogMessage(Message.NO_ACCESS_GROUP_ERROR, "IN");

            UsersServiceCustomFieldsResponse response = new UsersServiceCustomFieldsResponse();

            // ACL provjera
            using (LockManager.Locker.ReadLock())
            {
                var users = sessionData.GetAllowedUsers();         
               
                response.UserCustomFields = new List<UserCustomField>();

                UserCustomField customField1 = new UserCustomField();
                // A setting that is missing falls back to false for IsSelectable and to an empty
                // name.
                customField1.IsSelectable = SettingsRepository.GetValue("isUserCustomField1Selectable", false);
                customField1.Name = SettingsRepository.GetValue("UserCustomField1", string.Empty);
                // Values are filled only for selectable fields: the distinct non-empty values
                // among the allowed users, sorted. For example, users with "B", "A", "B" and ""
                // give ["A", "B"]. A field that is not selectable gets an empty list, not null.
                customField1.Values = customField1.IsSelectable ? users.Where(u => !string.IsNullOrEmpty(u.CustomField1)).Select(u => u.CustomField1).Distinct().Select(f => f).OrderBy(f => f).ToList() : new List<string>();
                response.UserCustomFields.Add(customField1);

                UserCustomField customField2 = new UserCustomField();
                customField2.IsSelectable = SettingsRepository.GetValue("isUserCustomField2Selectable", false);
                customField2.Name = SettingsRepository.GetValue("UserCustomField2", string.Empty);
                customField2.Values = customField2.IsSelectable ? users.Where(u => !string.IsNullOrEmpty(u.CustomField2)).Select(u => u.CustomField2).Distinct().Select(f => f).OrderBy(f => f).ToList() : new List<string>();
                response.UserCustomFields.Add(customField2);

                UserCustomField customField3 = new UserCustomField();
                customField3.IsSelectable = SettingsRepository.GetValue("isUserCustomField3Selectable", false);
                customField3.Name = SettingsRepository.GetValue("UserCustomField3", string.Empty);
                customField3.Values = customField3.IsSelectable ? users.Where(u => !string.IsNullOrEmpty(u.CustomField3)).Select(u => u.CustomField3).Distinct().Select(f => f).OrderBy(f => f).ToList() : new List<string>() ;
                response.UserCustomFields.Add(customField3);
            }

            log.LogMessage(Message.NO_ACCESS_GROUP_ERROR, "OUT");
            return response;
        }

        /// <summary>
        /// Returns the card number from the latest hardware event at request.PlaceId. For places
        /// set for protocol card recovery it switches the place's controller into key change mode
        /// while reading and resets it afterwards. No LockManager lock is taken here.
        /// </summary>
        public async System.Threading.Tasks.Task<UsersServiceResponse> ReadCardNumber(UsersServiceRequest request)
        {
            log.LogMessage(Message.NO_ACCESS_GROUP_ERROR, "IN");

            var response = new UsersServiceResponse();

            var rights = new List<AdminRight>();
            rights.Add(new AdminRight(ObjectTypeEnum.ADD_USER_EDIT_USERS, ActionsEnum.READ_WRITE, AdminRight.MenuActions.ADD_USER_EDIT_USERS.ToString()));
            rights.Add(new AdminRight(ObjectTypeEnum.PLACE, ActionsEnum.READ, request.PlaceId.ToString()));

            // Unlike the other operations, both rights are required here: READ_WRITE on the user
            // editing menu and READ on the requested place.
            if (!checkAdminAllRights(rights))
            {
                this.InsufficientUserRights(ref response, ObjectTypeEnum.ADD_USER_EDIT_USERS, ActionsEnum.READ_WRITE, AdminRight.MenuActions.ADD_USER_EDIT_USERS.ToString());
                return response;
            }

            // controllerId stays 0 unless every link is found: the place has ProtocolCardRecovery,
            // its connected reader exists and the reader's parent controller exists. Only then is
            // key change mode switched on and later reset.
            int controllerId = 0;

            if (request.PlaceId > 0)
            {
                var place = PlacesRepository.GetPlace(request.PlaceId);
                if (place != null && place.ProtocolCardRecovery)
                {
                    var reader = HardwareRepository.GetReader(place.ConnectedReader);
                    if (reader != null)
                    {
                        var controller = HardwareRepository.GetController(reader.Parent);
                        if (controller != null)
                        {
                            controllerId = controller.Id;
                            await HardwareManager.Instance.SetProtocolCardKeyChange(controller.Id, true);
                        }
                    }
                }
            }

            int visObserverId = this.sessionData.AssignHardwareEventObserver(1000);

            // last event with the same place Id
            HardwareEvent he = this.sessionData.GetHardwareEvents(visObserverId, 1000, 100).LastOrDefault(e => e.PlaceId == request.PlaceId);

            if (he != null)
            {
                // SetPassCard chooses the plain UserToken; otherwise the UserTokenProtected value
                // is returned.
                if (request.SetPassCard)
                {
                    response.CardNumber = he.UserToken;
                }
                else
                {
                    response.CardNumber = he.UserTokenProtected;
                }
            }

            // The reset runs only for a controller that was switched into key change mode above,
            // so places without card recovery never contact the hardware manager.
            if (controllerId > 0)
            {
                await HardwareManager.Instance.ResetProtocolCardKeyChange(controllerId);
            }

            // The audit entry records a view of the place whether or not a card number was found.
            SaveTraceMessage(Fentevo.FentevoLib.Definitions.ServiceIds.PLACES, Fentevo.FentevoLib.Definitions.TraceAction.VIEW, typeof(Place), request.PlaceId);

            log.LogMessage(Message.NO_ACCESS_GROUP_ERROR, "OUT");
            return response;
        }

    }
}
