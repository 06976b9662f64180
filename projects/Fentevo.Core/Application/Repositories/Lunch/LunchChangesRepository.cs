/*
 * Applies cook-made changes to users' lunch selections for one place and interval, where a change
 * is a cancel, an order or a receipt. Both public methods first work out the target users, either
 * straight from the given ids or through departments or user lists via GetUserIdsByIdentifier.
 * They then read the ordering limit for the place and interval. For each user they update the
 * matching selection records, or insert a new one, through LunchUserSelectedMealMap.
 * ChangeUserLunch handles a single date with a menu id supplied by the caller, while
 * ChangeUserLunchForPeriod walks every day of a range and picks each day's menu by a rule.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Fentevo.DomainMaps;
using Fentevo.Domain;
using Fentevo.FentevoLib;
using Fentevo.DomainMapper;

namespace Fentevo.Application.Repositories.Lunch
{
    /// <summary>
    /// Holds no state; every member is static and reads and writes through other repositories.
    /// </summary>
    public class LunchChangesRepository
    {
        /// <summary>
        /// Changes one date for many users: type 0 cancels, 1 orders the menu id chosenLunch, and 2
        /// records chosenLunch as received. With any other type value, existing records are still
        /// stamped ByCook and updated, but their menu and status fields are left unchanged.
        /// </summary>
        public static void ChangeUserLunch(DateTime date, Place p, Interval i, int identifier, List<int> identifierIDs, int chosenLunch = 0, int type = 0)
        {
            List<int> userIds = new List<int>();
            // A positive identifier other than 1 or 2 yields an empty user list, so nothing is
            // changed.
            if (identifier > 0)
            {
                userIds = GetUserIdsByIdentifier(identifier, identifierIDs);
            }
            else
            {
                // The caller's ids are used as given; unlike the department and list lookups, they
                // are not deduplicated here.
                userIds = identifierIDs;
            }

            DateTime limit = LunchLocationRepository.GetLunchOrderingLimit(p.Id, i.Id);

            foreach (int user in userIds)
            {
                // The query covers only the given date, and the result is then narrowed to this
                // place and interval; every record that matches is updated, not just the first.
                List<Domain.Lunch.LunchUserSelectedMeal> all = LunchUserSelectedMealsRepository.GetOrderedMenues(user, date, date)
                    .Where(lus => lus.PlaceId == p.Id
                    && lus.IntervalId == i.Id)
                    .ToList();
                if (all.Count > 0)
                {
                    foreach (Domain.Lunch.LunchUserSelectedMeal a in all)
                    {
                        switch (type)
                        {
                            case 0:
                                DateTime temp = a.Date;
                                // With a limit that has a time part, the record's date gets the
                                // current clock time added before the comparison. Example: the
                                // limit is day D at 10:00 and now is 11:30. A record for day D
                                // becomes D 11:30, which is at or past 10:00, so it gets NoChange,
                                // while a record for D+1 is canceled. With a midnight limit, a
                                // record on the limit's date also gets NoChange.
                                if (limit.TimeOfDay != new TimeSpan(0))
                                {
                                    DateTime now = DateTime.Now;
                                    temp = temp.Add(new TimeSpan(now.Hour, now.Minute, now.Second));
                                }
                                if ((temp.Date < limit.Date)
                                    || (temp.Date == limit.Date && temp.TimeOfDay >= limit.TimeOfDay))
                                {
                                    // NoChange keeps the ordered menu, but the record is still
                                    // saved below with ByCook.
                                    a.Status = Domain.Lunch.LunchUserSelectedMeal.LunchStatus.NoChange;
                                }
                                else
                                {
                                    // Canceling clears only the ordered menu; ActualMenuId keeps
                                    // its value.
                                    a.OrderedMenuId = 0;
                                    a.Status = Domain.Lunch.LunchUserSelectedMeal.LunchStatus.Canceled;
                                }
                                break;
                            case 1:
                                // Ordering and receiving overwrite the menu without any check
                                // against the limit.
                                a.OrderedMenuId = chosenLunch;
                                a.Status = Domain.Lunch.LunchUserSelectedMeal.LunchStatus.Ordered;
                                break;
                            case 2:
                                // OrderedMenuId is left as it was, so the received menu may differ
                                // from the ordered one.
                                a.ActualMenuId = chosenLunch;
                                a.Status = Domain.Lunch.LunchUserSelectedMeal.LunchStatus.Received;
                                break;
                        }
                        a.ChangeType = Domain.Lunch.LunchUserSelectedMeal.LunchUserChangeType.ByCook;
                        LunchUserSelectedMealMap.Update(a);
                    }
                }
                else
                {
                    // With no record for that day, a new one is built. Here a cancel ignores the
                    // ordering limit and always stores Canceled.
                    Domain.Lunch.LunchUserSelectedMeal a = new Domain.Lunch.LunchUserSelectedMeal();
                    a.UserId = user;
                    a.PlaceId = p.Id;
                    a.IntervalId = i.Id;
                    // The time part is stripped so that later date-based lookups match the record.
                    a.Date = date.Date;
                    a.ChangeType = Domain.Lunch.LunchUserSelectedMeal.LunchUserChangeType.ByCook;

                    switch (type)
                    {
                        case 0:
                            a.ActualMenuId = 0;
                            a.OrderedMenuId = 0;
                            a.Status = Domain.Lunch.LunchUserSelectedMeal.LunchStatus.Canceled;
                            break;
                        case 1:
                            a.ActualMenuId = 0;
                            a.OrderedMenuId = chosenLunch;
                            a.Status = Domain.Lunch.LunchUserSelectedMeal.LunchStatus.Ordered;
                            break;
                        case 2:
                            a.ActualMenuId = chosenLunch;
                            a.OrderedMenuId = 0;
                            a.Status = Domain.Lunch.LunchUserSelectedMeal.LunchStatus.Received;
                            break;
                    }
                    // For a type outside 0 to 2, the record is inserted without a Status set here.
                    LunchUserSelectedMealMap.Insert(a);
                }
            }
        }

        /// <summary>
        /// Here chosenLunch is a selection rule from 1 to 5, not a menu id. MenuTypeId and
        /// MenuPosition narrow the menus to one group and sequence position, but only when both are
        /// positive and type is above 0.
        /// </summary>
        public static void ChangeUserLunchForPeriod(DateTime dateFrom, DateTime dateTo, Place p, Interval i, int identifier, List<int> identifierIDs, int chosenLunch, int type, int MenuTypeId = 0, int MenuPosition = 0)
        {
            List<int> userIds = new List<int>();
            if (identifier > 0)
            {
                userIds = GetUserIdsByIdentifier(identifier, identifierIDs);
            }
            else
            {
                userIds = identifierIDs;
            }

            DateTime limit = LunchLocationRepository.GetLunchOrderingLimit(p.Id, i.Id);
            // The clock is read once, so every day and every user is checked against the same time
            // of day.
            DateTime now = DateTime.Now;

            List<Domain.Lunch.LunchMenu> availableMenus = LunchMenuRepository.GetLunchMenus(0, p.Id, dateFrom, dateTo, false);
            if (availableMenus.Count > 0)
            {
                // Only menus for this interval are kept; the place and the date range were already
                // applied by the query.
                availableMenus = availableMenus.Where(lm => lm.IntervalId == i.Id)
                    .ToList();
                if (availableMenus.Count > 0
                    && MenuTypeId > 0 && MenuPosition > 0 && type > 0)
                {
                    // Stays -1 when no group has the requested menu type, which empties the list.
                    // Ordering and receiving then skip every day of the range.
                    int MenuGroupId = -1;
                    List<Domain.Lunch.LunchMenuGroup> groups = LunchLocationRepository.GetMenuGroups(p.Id, i.Id);
                    if (groups != null)
                    {
                        Domain.Lunch.LunchMenuGroup a = groups.FirstOrDefault(mg => mg.MenuTypeId == MenuTypeId);
                        if (a != null)
                        {
                            MenuGroupId = a.Id;
                        }
                    }
                    availableMenus = availableMenus.Where(mfp => mfp.MenuGroupId == MenuGroupId
                    && mfp.MenuSequenceNumber == MenuPosition)
                        .ToList();
                }
            }

            // Reads all selections and filters them in memory, keeping only non-deleted rows of
            // user type User for these users, this place, this interval and the date range.
            List<Domain.Lunch.LunchUserSelectedMeal> existing = LunchUserSelectedMealsRepository.GetAll().Where(lus => userIds.Contains(lus.UserId) 
            && lus.PlaceId == p.Id 
            && lus.Date.Date >= dateFrom.Date && lus.Date.Date <= dateTo.Date 
            && lus.IntervalId == i.Id 
            && !lus.Deleted 
            && lus.UserType == Domain.Lunch.LunchUserSelectedMeal.LunchUserType.User)
                .ToList();

            // The bound compares dates only, so the time of day of either end does not matter.
            for(DateTime dt = dateFrom.Date; dt <= dateTo.Date; dt = dt.AddDays(1))
            {
                // If chosenLunch is outside 1 to 5, this stays 0, and types 1 and 2 then store
                // menu id 0.
                int chosenLunchId = 0;
                switch (type)
                {
                    case 1:
                    case 2:
                        List<Domain.Lunch.LunchMenu> dateMenus = availableMenus.Where(mfp => mfp.Date.Date == dt.Date)
                            .ToList();

                        // On a day with no menu, ordering and receiving skip that day for all
                        // users, so nothing is inserted or changed. Canceling never skips a day.
                        if(dateMenus.Count == 0)
                        {
                            continue;
                        }

                        switch (chosenLunch)
                        {
                            case 1: //The first menu available
                                // Picks the lowest menu Id of the day.
                                dateMenus = dateMenus.OrderBy(dm => dm.Id)
                                    .ToList();
                                chosenLunchId = dateMenus[0].Id;

                                break;
                            case 2: //The last menu available
                                dateMenus = dateMenus.OrderByDescending(dm => dm.Id)
                                    .ToList();
                                chosenLunchId = dateMenus[0].Id;
                                break;
                            case 3: //The cheapest menu available
                                // Ties on price go to the lowest Id. Example: menus with price 5
                                // and Id 12, price 5 and Id 9, and price 7 and Id 4 give Id 9.
                                dateMenus = dateMenus.OrderBy(dm => dm.Price).ThenBy(dm => dm.Id)
                                    .ToList();
                                chosenLunchId = dateMenus[0].Id;
                                break;
                            case 4: //The most expensive menu available
                                // With the same three menus, this gives Id 4, the only one at
                                // price 7.
                                dateMenus = dateMenus.OrderByDescending(dm => dm.Price).ThenBy(dm => dm.Id)
                                    .ToList();
                                chosenLunchId = dateMenus[0].Id;
                                break;
                            // This picks the menu with the lowest sequence number.
                            case 5: //Default - menu on the first position
                                dateMenus = dateMenus.OrderBy(dm => dm.MenuSequenceNumber).ThenBy(dm => dm.Id)
                                    .ToList();
                                chosenLunchId = dateMenus[0].Id;
                                break;
                        }
                        break;
                    default:
                        chosenLunchId = 0;
                        break;
                }
                // Records are matched to the day by date only, ignoring any stored time.
                List<Domain.Lunch.LunchUserSelectedMeal> existingForDate = existing.Where(mfp => mfp.Date.Date == dt.Date)
                    .ToList();
                foreach (int user in userIds)
                {
                    // Only the first record per user and day is changed; any further duplicates
                    // are left as they are.
                    Domain.Lunch.LunchUserSelectedMeal a = existingForDate.FirstOrDefault(mfd => mfd.UserId == user);
                    if (a == null)
                    {
                        a = new Domain.Lunch.LunchUserSelectedMeal()
                        {
                            UserId = user,
                            PlaceId = p.Id,
                            IntervalId = i.Id,
                            Date = dt.Date,
                            OrderedMenuId = 0,
                            ActualMenuId = 0,
                            ChangeType = Domain.Lunch.LunchUserSelectedMeal.LunchUserChangeType.ByCook
                        };
                        // As in ChangeUserLunch, a new record ignores the ordering limit when
                        // canceling.
                        if (type == 0)
                        {
                            a.Status = Domain.Lunch.LunchUserSelectedMeal.LunchStatus.Canceled;
                        }
                        else if (type == 1)
                        {
                            a.OrderedMenuId = chosenLunchId;
                            a.Status = Domain.Lunch.LunchUserSelectedMeal.LunchStatus.Ordered;
                        }
                        else if (type == 2)
                        {
                            a.ActualMenuId = chosenLunchId;
                            a.Status = Domain.Lunch.LunchUserSelectedMeal.LunchStatus.Received;
                        }
                        LunchUserSelectedMealMap.Insert(a);
                    }
                    else
                    {
                        switch (type)
                        {
                            case 0:
                                // Same limit rule as in ChangeUserLunch, but it uses the clock
                                // time taken once at the start.
                                DateTime temp = a.Date;
                                if (limit.TimeOfDay != new TimeSpan(0))
                                {
                                    temp = temp.Add(new TimeSpan(now.Hour, now.Minute, now.Second));
                                }
                                if ((temp.Date < limit.Date)
                                    || (temp.Date == limit.Date && temp.TimeOfDay >= limit.TimeOfDay))
                                {
                                    a.Status = Domain.Lunch.LunchUserSelectedMeal.LunchStatus.NoChange;
                                }
                                else
                                {
                                    a.OrderedMenuId = 0;
                                    a.Status = Domain.Lunch.LunchUserSelectedMeal.LunchStatus.Canceled;
                                }
                                break;
                            case 1:
                                // For an existing record, the chosen menu replaces the old one,
                                // and the other menu field is kept.
                                a.OrderedMenuId = chosenLunchId;
                                a.Status = Domain.Lunch.LunchUserSelectedMeal.LunchStatus.Ordered;
                                break;
                            case 2:
                                a.ActualMenuId = chosenLunchId;
                                a.Status = Domain.Lunch.LunchUserSelectedMeal.LunchStatus.Received;
                                break;
                        }
                        a.ChangeType = Domain.Lunch.LunchUserSelectedMeal.LunchUserChangeType.ByCook;
                        LunchUserSelectedMealMap.Update(a);
                    }
                }
            }
        }

        /// <summary>
        /// Maps identifier 1 to department ids and 2 to user list ids, returning their users
        /// without duplicates. Any other identifier gives an empty list.
        /// </summary>
        private static List<int> GetUserIdsByIdentifier(int identifier, List<int> identifierIDs)
        {
            List<int> userIds = new List<int>();
            switch (identifier)
            {
                case 1: //by Department IDs
                    userIds = identifierIDs.SelectMany(id => UsersRepository.GetUsersFromDepartment(id))
                        .Select(u => u.Id)
                        .Distinct()
                        .ToList();
                    break;
                case 2: //by UserLists IDs
                    foreach (int list in identifierIDs)
                    {
                        // Lists that are not found are skipped, not treated as errors.
                        UserList ul = UserListsRepository.Get(list, false);
                        if (ul != null)
                        {
                            foreach (int id in ul.UsersId)
                            {
                                userIds.Add(id);
                            }
                        }
                    }
                    userIds = userIds.Distinct().ToList();
                    break;
            }
            return userIds;
        }
    }
}
