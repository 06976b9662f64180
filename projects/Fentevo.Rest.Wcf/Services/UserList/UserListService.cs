/*
 * Serves user lists to the current session and lets administrators create, update, delete and
 * change the members of them. Each public operation holds LockManager.Locker: the read lock for
 * listing and the write lock for changes. All but deletion return an empty response unless one of
 * two hardware licenses is present. Changes rest on canModifyUserList: a superhero administrator
 * may change any list, another administrator only lists whose stored Owner is their Id, and a
 * session without an administrator none. getUserListId takes the list id from the embedded
 * UserList when there is one, else from request.Id.
 */
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.Domain;
using Fentevo.Rest.Shared.Responses;
using System.Collections.Generic;
using System.Linq;
using Fentevo.Rest.Services;
using System.Xml.Serialization;
using Fentevo.DomainMapper;

namespace Fentevo.Rest.Services.UserList
{
    public class UserListService : ServiceBase, IUserListService
    {
        public UserListServiceResponse GetUserList(UserListServiceRequest request)
        {
            // Listing only reads, so it takes the read lock rather than the write lock the
            // changing methods hold.
            using (LockManager.Locker.ReadLock())
            {
                UserListServiceResponse response = new UserListServiceResponse();

                // Without either license the response is returned with no lists.
                if (CodeksConfigManager.haveLicense(CodeksLicense.HardwareDoor, 0)
                    || CodeksConfigManager.haveLicense(CodeksLicense.HardwareReaders, 0))
                {
                    List<Fentevo.Domain.UserList> list = null;

                    Administrator admin = sessionData.Admin;

                    if (admin != null)
                    {
                        // A superhero gets GetAllLists(true); other administrators get only lists
                        // they own, with request.Addusers passed through.
                        if (admin.SuperHero)
                        {
                            list = UserListsRepository.GetAllLists(true);
                        }
                        else
                        {
                            list = UserListsRepository.GetByOwner(admin.Id, request.Addusers);
                        }
                    }
                    else
                    {
                        User user = sessionData.User;

                        if (user != null)
                        {
                            // A session with a user but no administrator sees only Informative
                            // lists, filtered in memory from GetAllLists(false).
                            list = UserListsRepository.GetAllLists(false).Where(l => l.ListType == UserListType.Informative).ToList();
                        }
                    }

                    // A null or empty result leaves UserListList unassigned rather than set to an
                    // empty list.
                    if (list != null
                        && list.Count > 0)
                        response.UserListList = list;
                }

                return response;
            }
        }

        public UserListServiceResponse UpdateAddUserList(UserListServiceRequest request)
        {
            UserListServiceResponse response = new UserListServiceResponse();

            using (LockManager.Locker.WriteLock())
            {
                if (CodeksConfigManager.haveLicense(CodeksLicense.HardwareDoor, 0)
                          || CodeksConfigManager.haveLicense(CodeksLicense.HardwareReaders, 0))
                {
                    if (request.UserList != null)
                    {
                        // The owner sent by the client is kept so a superhero's choice can be put
                        // back below.
                        int oldOwner = request.UserList.Owner;

                        // Only a superhero or the list's owner saves a list, as for its members; a new list is the administrator's own.
                        Fentevo.Domain.UserList oldUserList = UserListsRepository.Get(request.UserList.Id, false);
                        if (sessionData.Admin == null || (oldUserList != null && !canModifyUserList(oldUserList.Id)))
                            return response;
                        // For example, a stored list owned by 5 keeps Owner 5 whatever the request
                        // says, and a list with no stored match gets the calling administrator's
                        // Id.
                        request.UserList.Owner = oldUserList != null ? oldUserList.Owner : sessionData.Admin.Id;

                        Session session = sessionData;
                        if (session.SessionType == Fentevo.FentevoLib.Definitions.SessionTypes.Administrator)
                        {
                            // A superhero's request keeps the owner it sent, so it can set or
                            // reassign ownership.
                            if (session.Admin.SuperHero)
                            {
                                request.UserList.Owner = oldOwner;
                            }
                        }

                        UserListsRepository.Save(request.UserList);

                        int id = request.UserList.Id;

                        // A non-empty ChangedUsersIds replaces the whole membership: all members
                        // are removed, then each listed id is added. Null or empty leaves the
                        // members as they are.
                        if (request.ChangedUsersIds != null
                            && request.ChangedUsersIds.Count > 0)
                        {
                            UserListsRepository.RemoveAllUsers(id);

                            foreach (int userId in request.ChangedUsersIds)
                            {
                                UserListsRepository.AddMember(id, userId);
                            }
                        }

                        // The response echoes the request's list object after Save rather than
                        // reloading it.
                        response.UserListList = new List<Fentevo.Domain.UserList>();
                        response.UserListList.Add(request.UserList);
                    }
                }

            }

           return response;
        }

        public UserListServiceResponse DeleteUserList(UserListServiceRequest request)
        {
            using (LockManager.Locker.WriteLock())
            {
                UserListServiceResponse response = new UserListServiceResponse();

                // Deletion has no license check; the same id from getUserListId is used for both
                // the permission check and the delete.
                if (canModifyUserList(getUserListId(request)))
                    UserListsRepository.Delete(getUserListId(request));

                return response;
            }
        }

        public UserListServiceResponse AddUsersToUserList(UserListServiceRequest request)
        {
            UserListServiceResponse response = new UserListServiceResponse();

            using (LockManager.Locker.WriteLock())
            {
                if (CodeksConfigManager.haveLicense(CodeksLicense.HardwareDoor, 0)
                          || CodeksConfigManager.haveLicense(CodeksLicense.HardwareReaders, 0))
                {
                    int id = getUserListId(request);
                    if (!canModifyUserList(id))
                        return response;

                    // Ids are added one at a time; the response then reloads the list so it
                    // reflects the stored state.
                    foreach (int userId in request.ChangedUsersIds)
                    {
                        UserListsRepository.AddMember(id, userId);
                    }

                    response.UserListList = new List<Fentevo.Domain.UserList>();
                    response.UserListList.Add(UserListsRepository.Get(id, false));
                }

                return response;
            }
        }

        public UserListServiceResponse RemoveUsersFromUserList(UserListServiceRequest request)
        {
            using (LockManager.Locker.WriteLock())
            {
                UserListServiceResponse response = new UserListServiceResponse();

                if (CodeksConfigManager.haveLicense(CodeksLicense.HardwareDoor, 0)
                          || CodeksConfigManager.haveLicense(CodeksLicense.HardwareReaders, 0))
                {
                    int id = getUserListId(request);

                    if (request.UserList != null)
                        id = request.UserList.Id;
                    else
                    {
                        id = request.Id;
                    }

                    // Members are removed only when permitted, and the response carries no list
                    // either way.
                    if (canModifyUserList(id))
                        UserListsRepository.RemoveMembers(id, request.ChangedUsersIds);
                }

                return response;
            }
        }

        /// <summary>
        /// Example: for an administrator with Id 7 who is not a superhero, a list owned by 7 gives
        /// true, while a list owned by 3, or an id with no stored list, gives false.
        /// </summary>
        private bool canModifyUserList(int userListId)
        {
            Administrator admin = sessionData.Admin;
            if (admin == null)
                return false;
            if (admin.SuperHero)
                return true;
            Fentevo.Domain.UserList list = UserListsRepository.Get(userListId, false);
            return list != null && list.Owner == admin.Id;
        }

        private int getUserListId(UserListServiceRequest request)
        {
            int id = 0;

            // For example, a request whose UserList has Id 4 and whose Id is 9 yields 4; without a
            // UserList it yields 9.
            if (request.UserList != null)
                id = request.UserList.Id;
            else
            {
                id = request.Id;
            }

            return id;
        }
    }
}
