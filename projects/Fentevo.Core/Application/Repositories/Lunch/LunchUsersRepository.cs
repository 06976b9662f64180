/*
 * Builds the user lists that lunch handling works with. GetLunchUsers narrows all stored users to
 * those whose card type is WorkingTime or Access. GetMinimalUserListFromUser expands one user into
 * one MinimalUser per usable card. It reuses GetMinimalUser for the entry built from the user's
 * own card.
 */
using Fentevo.Domain;
using Fentevo.DomainMapper;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Fentevo.Application.Repositories.Lunch
{
    public class CountByDateResult
    {
        public DateTime Date { get; set; }
        public int Counter { get; set; }
    }




    public class LunchUsersRepository
    {
        public static List<User> GetLunchUsers()
        {
            List<User> results = new List<User>();

            var list = FentevoObjectCollection<User>.GetAll();
            // A null or empty collection leaves results as the empty list, so callers never
            // receive null.
            if (list != null && list.Count > 0)
            {
                // Define allowed card types
                var allowedTypes = new List<UserCardType>
                {
                    UserCardType.WorkingTime, // 0
                    UserCardType.Access       // 1
                };

                // Filter only employees with allowed card types
                results = list
                    .Where(au => allowedTypes.Contains(au.CardType))
                    .ToList();
            }

            return results;
        }




        /// <summary>
        /// Example: a user with one keypad card and two other active cards gets three entries, the
        /// user's own card plus the two other cards.
        /// </summary>
        public static List<MinimalUser> GetMinimalUserListFromUser(User u)
        {
            List<MinimalUser> results = new List<MinimalUser>();
            MinimalUser minimalUser;

            minimalUser = GetMinimalUser(u);
            results.Add(minimalUser);

            List<UserCard> alturnativeCards = UserCardsRepository.GetActiveByUserId(u.Id);
            foreach (var c in alturnativeCards)
            {
                if (c.UseKeypad == false)
                {
                    if (c.MobileCard == false)
                    {
                        // Entries for extra cards copy PaysForLunch but are given no department
                        // name here, unlike the first entry.
                        minimalUser = new MinimalUser(u.Id, u.Firstname, u.Lastname, c.Card);
                        minimalUser.PaysForLunch = u.PaysForLunch;
                        results.Add(minimalUser);
                    }
                }
            }
            return results;
        }

        public static MinimalUser GetMinimalUser(User u)
        {
            var departmentName = string.Empty;
            // A zero or negative id, or a department that cannot be found, leaves the name empty.
            if (u.DepartmentId > 0)
            {
                Department department = DepartmentsRepository.Get(u.DepartmentId);
                if (department != null)
                {
                    departmentName = department.FullName;
                }
            }

            MinimalUser minimalUser = new MinimalUser(u.Id, u.Firstname, u.Lastname, u.Card)
            {
                DepartmentName = departmentName, PaysForLunch = u.PaysForLunch
            };
            return minimalUser;
        }
    }
}
