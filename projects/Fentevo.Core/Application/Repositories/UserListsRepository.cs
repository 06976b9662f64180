using Fentevo.Domain;
using Fentevo.DomainMaps;
using Fentevo.FentevoLib.Logger;
using System.Collections.Generic;
using System.Linq;
using Fentevo.DomainMapper;

namespace Fentevo.Application.Repositories
{
    public class UserListsRepository
    {
        /// <summary>
        /// One logger instance is shared by every call, since all members are static.
        /// </summary>
        private static IMessageLog log = MessageLogFactory.GetMessageLogger();

        /// <summary>
        /// Save user list to database
        /// </summary>
        /// <param name="ul"></param>
        public static void Save(UserList ul)
        {
            // A null list is only logged; the caller gets no exception and no result telling it
            // nothing was saved.
            if (ul != null)
                DomainMapper.FentevoObjectCollection<UserList>.Save(ul);
            else
                log.LogMessage(Message.InvalidResult, "UserList to save is null");
        }

        /// <summary>
        /// Get all users list 
        /// </summary>
        /// <returns></returns>
        public static List<UserListMember> GetAll()
        {
            List<UserListMember> lst = DomainMapper.FentevoObjectCollection<UserListMember>.GetAll();
            return lst;
        }

        /// <summary>
        /// Get user list
        /// </summary>
        /// <param name="listId"></param>
        /// <returns></returns>
        public static UserList Get(int listId, bool addUsersId = false)
        {
            // ul can be null here, so UsersId is filled only when it was requested and the list
            // was found.
            UserList ul = DomainMapper.FentevoObjectCollection<UserList>.GetIfSet(listId);
            //aggiunge a ogni lista il set degli id degli utenti al suo interno
            if (addUsersId && ul != null)
                ul.UsersId = getUsersIdInUserList(ul.Id);
            return ul;
        }

        /// <summary>
        /// Get all users list
        /// </summary>
        /// <returns></returns>
        public static List<UserList> GetAllLists(bool addUsersId = false)
        {
            List<UserList> lst = new List<UserList>();
            // Deleted lists are left out, and the empty list created above is replaced by this
            // result.
            lst = DomainMapper.FentevoObjectCollection<UserList>.GetAll().Where( l => l.Deleted == false).ToList();
            if(addUsersId)
            {
                //aggiunge a ogni lista il set degli id degli utenti al suo interno
                foreach (UserList l in lst)
                {
                    l.UsersId = getUsersIdInUserList(l.Id);
                }
            }
            return lst;
        }

        /// <summary>
        /// Get all lists by owner
        /// </summary>
        /// <param name="ownerId"></param>
        /// <returns></returns>
        public static List<UserList> GetByOwner(int ownerId, bool addUsersId = false)
        {
            List<UserList> allLists = new List<UserList>();

            //recupera prima le liste creata dall'utente
            List<UserList> tmp = DomainMapper.FentevoObjectCollection<UserList>.GetByPropertyIfSet(nameof(UserList.Owner), ownerId);
            if (tmp != null && tmp.Count > 0)
                allLists.AddRange(tmp);

            // Every list of type AllUsers is added whatever its owner, on top of the lists the
            // user owns.
            tmp = DomainMapper.FentevoObjectCollection<UserList>.GetByPropertyIfSet(nameof(UserList.ListType), UserListType.AllUsers);

            if (tmp != null && tmp.Count > 0)
            {
                // Owned lists that are also AllUsers lists are removed before re-adding, so each
                // appears once. Example: owned 3 and 7, AllUsers 7 and 9 gives 3, 7, 9.
                foreach (UserList ul in tmp)
                {
                    //elimina l'id univoco tra le liste tutti gli utenti che hanno come owner l'utente che ha richiesto le liste
                    //l'id è unico in quanto c'è un solo record per utenza, msp sul GRID ci visualizzo diverse righe se personalizzo l'accesso
                    allLists.RemoveAll(x => x.Id == ul.Id);
                }
                allLists.AddRange(tmp);
            }

            if (addUsersId)
            {
                //aggiunge a ogni lista (utente) il set degli id degli utenti al suo interno
                foreach (UserList l in allLists)
                    l.UsersId = getUsersIdInUserList(l.Id);
            }

            // Callers get null, not an empty list, when nothing matches; otherwise the lists come
            // sorted by Id.
            if (allLists.Count == 0)
                allLists = null;
            else
                allLists = allLists.OrderBy( x => x.Id ).ToList();
            return allLists;
        }

        /// <summary>
        /// Update user list
        /// </summary>
        /// <param name="listId"></param>
        /// <param name="name"></param>
        /// <param name="description"></param>
        /// <param name="type"></param>
        /// <param name="owner"></param>
        /// <returns></returns>
        public static bool Update(int listId, string name, string description, UserListType type, int owner)
        {
            //load the user list
            UserList ul = Get(listId);
            // Update overwrites all four fields and returns false when no list has this id.
            if (ul != null)
            {
                //update
                ul.Name = name;
                ul.Description = description;
                ul.ListType = type;
                ul.Owner = owner;
                Save(ul);
                return true;
            }
            else
            {
                //error
                return false;
            }

        }

        /// <summary>
        /// Delete user list
        /// </summary>
        /// <param name="listId"></param>
        /// <returns></returns>
        public static bool Delete(int listId)
        {
            //load the user list
            UserList ul = Get(listId);
            if (ul != null)
            {


                // Member rows are deleted before the list row, then the cached member collection
                // is cleared so reads such as findOne don't return the removed rows.
                string whereCondition = "WHERE UserListId = " + listId;
                UserListMemberMap.DeleteAllWhere(whereCondition);


                //clear all collection to refresh next operations
                DomainMapper.FentevoObjectCollection<UserListMember>.ClearAll();

                //elimina la riga dalla tabella principale delle liste
                DomainMapper.FentevoObjectCollection<UserList>.Delete(ul, true);
                return true;
            }
            else
                return false;

        }


        /// <summary>
        /// Add member to the list
        /// </summary>
        /// <param name="listId"></param>
        /// <param name="userId"></param>
        /// <returns></returns>
        public static int AddMember(int listId, int userId)
        {
            //controlla se tale membro esiste nella lista
            UserListMember ulm = findOne(listId, userId);
            // An existing membership is kept as it is, so calling this twice adds no duplicate and
            // returns the same member's Id.
            if (ulm == null)
            {
                //aggiunge l'utente alla lista
                ulm = new UserListMember();
                ulm.Id = 0;
                ulm.UserListId = listId;
                ulm.UserId = userId;
                DomainMapper.FentevoObjectCollection<UserListMember>.Save(ulm);
            }
            return ulm.Id;
        }

        /// <summary>
        /// Remove user from the list
        /// </summary>
        /// <param name="listId"></param>
        /// <param name="userId"></param>
        /// <returns></returns>
        public static bool RemoveMember(int listId, int userId)
        {
            //controlla se tale membro esiste nella lista
            UserListMember ulm = findOne(listId, userId);
            if (ulm != null)
            {
                DomainMapper.FentevoObjectCollection<UserListMember>.Delete(ulm);
                return true;
            }
            else
                return false;
        }


        /// <summary>
        /// Remove list of users from the list
        /// </summary>
        /// <param name="listId"></param>
        /// <param name="userIds"></param>
        public static void RemoveMembers(int listId, List<int> userIds)
        {
            // Nothing happens for a non-positive listId or a null or empty userIds, which also
            // keeps the IN clause from being empty. Example: listId 4 and userIds [2, 5] give
            // "WHERE UserListId = 4 AND UserId IN (2, 5)".
            if (listId > 0 && userIds != null && userIds.Count > 0)
            {
                string whereCondition = "WHERE UserListId = " + listId + " AND UserId IN (" + string.Join(", ", userIds) + ")";
                UserListMemberMap.DeleteAllWhere(whereCondition);

                //clear all collection to refresh next operations
                DomainMapper.FentevoObjectCollection<UserListMember>.ClearAll();
            }
        }

        /// <summary>
        /// Remove all users from the list
        /// </summary>
        /// <param name="listId"></param>
        public static void RemoveAllUsers(int listId)
        {
            // Only member rows are removed; the list row itself stays.
            if (listId > 0)
            {
                string whereCondition = "WHERE UserListId = " + listId;
                UserListMemberMap.DeleteAllWhere(whereCondition);

                //clear all collection to refresh next operations
                DomainMapper.FentevoObjectCollection<UserListMember>.ClearAll();
            }
        }

        /// <summary>
        /// Query helper to find one
        /// </summary>
        /// <param name="listId"></param>
        /// <param name="userId"></param>
        /// <returns></returns>
        public static UserListMember findOne(int listId, int userId)
        {
            // Searches the whole member collection and returns the first match, or null when none.
            UserListMember ret = DomainMapper.FentevoObjectCollection<UserListMember>.GetAll().FirstOrDefault(m => m.UserListId == listId && m.UserId == userId);
            return ret;
        }

        /// <summary>
        /// Get all userId in the user list
        /// </summary>
        /// <param name="listId"></param>
        /// <returns></returns>
        private static List<int> getUsersIdInUserList(int listId)
        {
            // Gives an empty list, never null, when the list has no members.
            List<int> ret = DomainMapper.FentevoObjectCollection<UserListMember>.GetAll().Where( m => m.UserListId == listId ).Select( m => m.UserId ).ToList();
            return ret;
        }


    }
}
