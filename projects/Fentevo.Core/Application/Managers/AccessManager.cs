using System;
using System.Collections.Generic;
using System.Linq;
using Fentevo.Domain;
using Fentevo.Application.Repositories;
using Fentevo.Application.TA;
using Fentevo.DomainMapper;

namespace Fentevo.Application.Managers
{
    /// <summary>
    /// Management of the accesses
    /// </summary>
    public class AccessManager
    {


        /// <summary>
        /// Access for user
        /// </summary>
        /// <param name="ac">Access  collection</param>
        /// <param name="placeId">Place record unique Id</param>
        /// <param name="d">Current date</param>
        /// <param name="isRestday">Rest day</param>
        /// <param name="dayEntry">Date of the entry</param>
        /// <param name="isRestdayEntry">Rest day of the entry</param>
        /// <returns></returns>
        public static List<Access> HasAccessToPlace(AccessesCollection ac, int placeId, DateTime d, bool isRestday, DateTime dayEntry, bool isRestdayEntry)
        {
            // Narrows the accesses for the place down to those whose timetable covers the given
            // day, taking the rest-day flags into account.
            List<Access> accessList = AccessGroupsRepository.HasAccessToPlace(ac, placeId);

            List<Access> tempAccessList = new List<Access>();

            // Loop through timetables
            foreach (Access a in accessList)
            {
                if (TimetablesRepository.IsInTimetable(FentevoObjectCollection<Timetable>.Get(a.Timetable), d, isRestday, dayEntry, isRestdayEntry)) {
                    tempAccessList.Add(a);
                }
            }
            return tempAccessList;
        }

        
        /// <summary>
        /// Access  for place
        /// </summary>
        /// <param name="userId">User record unique Id</param>
        /// <param name="date">Date of the inquiry. When we have no date, inquiry is made by current date</param>
        /// <param name="placeIds">Place Ids</param>
        /// <returns></returns>
        public static List<Access> GetAccessesForUser(int userId, DateTime? date, string card, params int[] placeIds)
        {
            // Turns the params array into a list. An empty array filters out every place, whereas
            // a null list applies no filter.
            return GetAccessesForUser(userId, date, card, placeIds.ToList());
        }

        /// <summary>
        /// Returns accesses for user from accessgroups and privacygroups
        /// </summary>
        /// <param name="userId">User unique Id</param>
        /// <param name="date">Date in which access should be checked in history access groups table. If groups is not seted for user in coresponding date or date is not  sent access from  groups record from user directly is used </param>
        /// <param name="placeIds">Place Ids to filter accesses for; if null, no filter</param>
        /// <returns></returns>
        public static List<Access> GetAccessesForUser(int userId, DateTime? date = null, string card = null, List<int> placeIds = null)
        {
            List<Access> ret = new List<Access>();
            User user = UsersRepository.GetUserIfSet(userId);
            if (user != null)
            {


                // The access entries attached directly to the user are read up front. Both the
                // group path and the card path use them.
                List<Access> accessInGroupOfUser = UsersRepository.GetAccessForUser(userId);

                AccessesCollection accessInGroupOfCard = null;

                if (card != null)
                {
                    //CODEKS-10088
                    UserCard uc = UserCardsRepository.GetFirstByCard(card);
                    // A card's own access group is used only when the card is found and the group
                    // id is positive. Otherwise the user's groups decide the result.
                    if (uc != null && uc.AccessGroupId > 0)
                    {
                        accessInGroupOfCard = AccessGroupsRepository.GetAccessCollection(uc.AccessGroupId);
                    }                    
                }


                if (accessInGroupOfCard == null)
                {

                    List<AccessesCollection> accessGroupsOfUser = user.AccessGroups;
                    bool loadFromHistory = true;
                    if (date.HasValue)
                    {
                        // When a date is given and history data comes back, the groups from that
                        // date replace the user's current groups. An empty history list grants no
                        // group access at all, not even the user's direct entries.
                        List<AccessesCollection> accessGroupsOfHistory = AccessGroupsRepository.GetGroupsFromHistory(userId, date.Value);

                        if (accessGroupsOfHistory != null)
                        {
                            accessGroupsOfUser = accessGroupsOfHistory;
                            loadFromHistory = accessGroupsOfHistory.Count > 0;
                        }
                    }

                    if (loadFromHistory)
                    {

                        // Find the first timetable in any access group of the user
                        AccessesCollection tAC = (accessGroupsOfUser).FirstOrDefault(g => g.TimetableId > 0);
                        if (tAC != null)
                        {
                            Access tA = new Access();
                            tA.TimetableId = tAC.TimetableId;
                            ret.Add(tA);
                        }


                        // Direct user entries are added ahead of the group entries, so they win
                        // when the same place appears in both, and group entries for places
                        // already present are skipped.
                        ret.AddRange(accessInGroupOfUser);

                        foreach (AccessesCollection ag in accessGroupsOfUser)
                        {
                            foreach (Access access in ag.Accesses)
                            {
                                if (!ret.Any(a => a.Place == access.Place))
                                {
                                    ret.Add(access);
                                }
                            }

                        }
                    }

                }
                else //We have access group for card
                {
                    #region new adapton
                    // With this setting on, the user's own accesses are kept next to the card
                    // group. Without it, only the card group grants access.
                    if (CodeksConfigManager.isAdditionalCardsUserPermissions)
                    {
                        ret.AddRange(accessInGroupOfUser);
                    }

                    foreach (Access access in accessInGroupOfCard.Accesses)
                    {
                        // A place the user has explicitly disabled is never granted through the
                        // card group.
                        if (!accessInGroupOfUser.Any(a => a.Place == access.Place && a.DisableAccess))
                        {
                            if (!ret.Any(a => a.Place == access.Place))
                                ret.Add(access);
                        }
                    }
                    #endregion
                }
            }

            // Disabled entries are dropped last of all, so a disabled direct entry still blocks
            // group entries for that place even though it does not appear in the result itself.
            var fret = ret.FindAll(a => !a.DisableAccess && 
                (placeIds == null || placeIds.Contains(a.PlaceId) ));

            return fret;
        }


        /// <summary>
        /// Returns accesses for access group
        /// </summary>
        /// <param name="groupId"> Group unique Id</param>
        /// <returns></returns>
        public static List<Access> GetAccessesForGroup(int groupId, List<int> placeIds = null)
        {
            List<Access> ret = new List<Access>();
            AccessesCollection accessInGroup = AccessGroupsRepository.Get(groupId);
            if (accessInGroup != null)
            {
                // Without a filter, the group's own Accesses list is returned as it is, not a
                // copy. The filter compares against Place, whereas GetAccessesForUser compares
                // against PlaceId.
                ret = accessInGroup.Accesses;
                if (placeIds != null)
                {
                    ret = ret.FindAll(a => placeIds.Contains(a.Place));
                }
            }
            return ret;
        }
       
    }
}
