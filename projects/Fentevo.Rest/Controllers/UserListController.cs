/*
 * Serves HTTP POST endpoints that read, save, delete and change the membership of user lists held
 * by UserListsRepository, on behalf of the administrator or user in the session. Reads run under
 * LockManager's read lock and every change runs under its write lock, so a permission check and
 * the repository change after it happen inside one lock. Four of the five endpoints first check
 * license 4 or 5 and otherwise return an empty response. Permission goes through
 * canModifyUserList, and the target list id comes from getUserListId.
 */
using System.Collections.Generic;
using System.Linq;
using Fentevo.Rest.Services.UserList;
using Fentevo.Rest;
using Microsoft.AspNetCore.Mvc;
using Fentevo.Application.Managers;
using Microsoft.AspNetCore.Http;
using Fentevo.Application.Repositories;
using Fentevo.Domain;
using Fentevo.FentevoLib.Definitions;

namespace Fentevo.Rest.Controllers
{
    [ApiController]
    public class UserListController : FentevoWebApiControllerBase
    {
        public UserListController(IHttpContextAccessor httpContextAccessor) : base(typeof(UserListController), httpContextAccessor) { }

        /// <summary>
        /// Superhero administrators get every list, other administrators only the lists they own
        /// (narrowed by request.Addusers), and a user-only session gets lists of type Users. With
        /// no session identity or no lists, UserListList stays unset, so "no rights" and "no lists"
        /// look the same to the caller.
        /// </summary>
        [HttpPost]
        [Route("/access/userlist/get")]
        public UserListServiceResponse GetUserList(UserListServiceRequest request)
        {
            using (LockManager.Locker.ReadLock())
            {
                UserListServiceResponse response = new UserListServiceResponse();
                if (!CodeksConfigManager.haveLicense(4) && !CodeksConfigManager.haveLicense(5))
                    return response;
                List<UserList> list = null;
                Administrator administrator = sessionData.Admin;
                if (administrator != null)
                {
                    if (administrator.SuperHero)
                        list = UserListsRepository.GetAllLists(true);
                    else
                        list = UserListsRepository.GetByOwner(administrator.Id, request.Addusers);
                }
                else
                {
                    User user = sessionData.User;
                    if (user != null)
                        list = UserListsRepository.GetAllLists(false).Where(l => l.ListType == Domain.UserListType.Users).ToList();
                }
                if (list != null && list.Count > 0)
                    response.UserListList = list;

                return response;
            }
        }

        /// <summary>
        /// Creates or updates request.UserList and can replace its whole membership in the same
        /// write lock.
        /// </summary>
        [HttpPost]
        [Route("/access/userlist/updateadd")]
        public UserListServiceResponse UpdateAddUserList(UserListServiceRequest request)
        {
            UserListServiceResponse response = new UserListServiceResponse();
            using (LockManager.Locker.WriteLock())
            {
                if (CodeksConfigManager.haveLicense(4) || CodeksConfigManager.haveLicense(5))
                {
                    if (request.UserList != null)
                    {
                        // Captured before Owner is overwritten below, so the superhero branch can
                        // restore the owner the caller sent.
                        int originalOwner = request.UserList.Owner;

                        // Only a superhero or the list's owner saves a list, as for its members; a new list is the
                        // administrator's own. Preserve the server-side owner unless the caller authorises ownership transfer.
                        UserList existing = UserListsRepository.Get(request.UserList.Id, false);
                        // Non-administrator sessions are refused. An id the repository doesn't
                        // find is treated as a new list owned by the calling administrator. For
                        // example, admin 7 sending an unknown id with Owner 3 gets Owner 7, and
                        // gets Owner 3 back only if admin 7 is a superhero.
                        if (sessionData.Admin == null || (existing != null && !canModifyUserList(existing.Id)))
                            return response;
                        request.UserList.Owner = existing != null ? existing.Owner : sessionData.Admin.Id;

                        // SuperHero can change owner
                        Session session = sessionData;
                        if (session.SessionType == SessionTypes.Administrator && session.Admin.SuperHero)
                        {
                            request.UserList.Owner = originalOwner;
                        }
                        // The id is read only after Save, so membership goes to whatever id the
                        // saved object then carries.
                        UserListsRepository.Save(request.UserList);
                        int userListId = request.UserList.Id;
                        // A null or empty ChangedUsersIds leaves the current members untouched
                        // rather than clearing them.
                        if (request.ChangedUsersIds != null && request.ChangedUsersIds.Count > 0)
                        {
                            // Clearing before adding makes ChangedUsersIds the complete new
                            // membership, not a delta.
                            UserListsRepository.RemoveAllUsers(userListId);
                            foreach (int userId in request.ChangedUsersIds)
                            {
                                UserListsRepository.AddMember(userListId, userId);
                            }
                        }
                        // Echoes the request object, with the owner as it was saved.
                        response.UserListList = new List<UserList>();
                        response.UserListList.Add(request.UserList);
                    }
                }
            }
            return response;
        }

        /// <summary>
        /// The response is empty whether or not the delete ran, so the caller can't tell if it was
        /// allowed.
        /// </summary>
        [HttpPost]
        [Route("/access/userlist/deleteuserlist")]
        public UserListServiceResponse DeleteUserList(UserListServiceRequest request)
        {
            using (LockManager.Locker.WriteLock())
            {
                UserListServiceResponse response = new UserListServiceResponse();
                if (canModifyUserList(getUserListId(request)))
                    UserListsRepository.Delete(getUserListId(request));
                return response;
            }
        }

        /// <summary>
        /// Adds to the existing members without clearing them, unlike UpdateAddUserList.
        /// </summary>
        [HttpPost]
        [Route("/access/userlist/adduserstouserlist")]
        public UserListServiceResponse AddUsersToUserList(UserListServiceRequest request)
        {
            UserListServiceResponse response = new UserListServiceResponse();
            using (LockManager.Locker.WriteLock())
            {
                if (CodeksConfigManager.haveLicense(4) || CodeksConfigManager.haveLicense(5))
                {
                    int userListId = getUserListId(request);
                    if (!canModifyUserList(userListId))
                        return response;
                    foreach (int userId in request.ChangedUsersIds)
                    {
                        UserListsRepository.AddMember(userListId, userId);
                    }
                    response.UserListList = new List<UserList>();
                    // Re-reads the list from the repository so the response reflects its stored
                    // state.
                    response.UserListList.Add(UserListsRepository.Get(userListId, false));
                }
            }
            return response;
        }

        /// <summary>
        /// Removes only the ids in ChangedUsersIds, and only when the caller may modify the list.
        /// </summary>
        [HttpPost]
        [Route("/access/userlist/removeusersfromuserlist")]
        public UserListServiceResponse RemoveUsersFromUserList(UserListServiceRequest request)
        {
            using (LockManager.Locker.WriteLock())
            {
                UserListServiceResponse response = new UserListServiceResponse();
                if (CodeksConfigManager.haveLicense(4) || CodeksConfigManager.haveLicense(5))
                {
                    int userListId = getUserListId(request);
                    if (request.UserList != null)
                        userListId = request.UserList.Id;
                    else
                        userListId = request.Id;
                    if (canModifyUserList(userListId))
                        UserListsRepository.RemoveMembers(userListId, request.ChangedUsersIds);
                }
                return response;
            }
        }

        /// <summary>
        /// Only administrators pass. Superheroes pass for any id, even one with no list behind it.
        /// Others must own an existing list: admin 7 passes for a list with Owner 7 and fails for
        /// Owner 3 or a missing list.
        /// </summary>
        private bool canModifyUserList(int userListId)
        {
            Administrator administrator = sessionData.Admin;
            if (administrator == null)
                return false;
            if (administrator.SuperHero)
                return true;
            UserList list = UserListsRepository.Get(userListId, false);
            return list != null && list.Owner == administrator.Id;
        }

        /// <summary>
        /// When an embedded UserList is present, its Id wins over request.Id, even when that Id is
        /// zero.
        /// </summary>
        private int getUserListId(UserListServiceRequest request)
        {
            int userListId = 0;
            if (request.UserList != null)
                userListId = request.UserList.Id;
            else
                userListId = request.Id;
            return userListId;
        }
    }
}
