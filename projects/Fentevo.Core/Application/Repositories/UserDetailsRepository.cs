using Fentevo.Domain.Shared;
using Fentevo.DomainMapper;
using System;
using System.Collections.Generic;
using System.Linq;


namespace Fentevo.Application.Repositories
{
    /// <summary>
    /// User IDs returned by the lookups are 0 when no live user matches.
    /// </summary>
    public class UserDetailsRepository
    {
        /// <summary>
        /// Gets user details for specified <paramref name="userId"/>. If no details have been found, returns null.
        /// </summary>
        public static UserDetail GetForUser(int userId)
        {
            UserDetail foundUserDetail = FentevoObjectCollection<UserDetail>.GetOneByPropertyIfSet("UserId", userId);
            return foundUserDetail;
        }
        /// <summary>
        /// Saves the details passed in <paramref name="newDetail"/>.
        /// The user from <paramref name="newDetail"/> will be searched and all the updated values will be saved.
        /// If the user doesn't have assigned details, they will be created.
        /// </summary>
        /// <param name="newDetail">Object containing updated user details.</param>
        /// <returns>Object containing updated user details.</returns>
        public static UserDetail Save(UserDetail newDetail)
        {
            UserDetail userDetails = GetForUser(newDetail.UserId);
            if (userDetails == null)
            {
                userDetails = newDetail;
                // The caller's object itself is stored and returned, with its Id cleared to 0 so
                // any Id it arrived with is not kept.
                userDetails.Id = 0;
            }
            else
            {
                // Existing details are updated in place, so the returned object is the stored one,
                // not newDetail.
                userDetails.Update(newDetail);
            }

            FentevoObjectCollection<UserDetail>.Save(userDetails);
            return userDetails;
        }

        public static void DeleteForUser(int userId)
        {
            UserDetail foundUserDetail = UserDetailsRepository.GetForUser(userId);
            // Deleting for a user without details does nothing.
            if(foundUserDetail != null)
                FentevoObjectCollection<UserDetail>.Delete(foundUserDetail);
        }

        /// <summary>
        /// Will search for the userdetails by parameter <paramref name="socialSecurityNumber"/> and return the <see cref="UserDetail.UserId"/> if found.
        /// </summary>
        public static int GetUserIdFromSocialSecurityNumber(string socialSecurityNumber)
        {
            IEnumerable<UserDetail> userDetails = FentevoObjectCollection<UserDetail>.GetAll().Where(ud => ud.SocialSecurityNumber == socialSecurityNumber);
            // Filtering is lazy. FirstOrDefault stops at the first match, so users are looked up
            // only until one live user is found.
            userDetails = userDetails.Where(userDetail =>
            {
                var userPr = UsersRepository.GetUser(userDetail.UserId);
                return userPr != null && !userPr.Deleted;
            });
            // Returns 0 when no detail matches or every matching user is missing or marked
            // deleted.
            int userId = userDetails.FirstOrDefault()?.UserId ?? 0;
            return userId;
        }
        /// <summary>
        /// Will search for the userdetails by parameter <paramref name="EMSONumber"/> and return the <see cref="UserDetail.UserId"/> if found.
        /// </summary>
        public static int GetUserIdByEmso(string EMSONumber)
        {
			IEnumerable<UserDetail> userDetails = FentevoObjectCollection<UserDetail>.GetAll().Where(ud => ud.EMSONumber == EMSONumber);
			userDetails = userDetails.Where(userDetail =>
			{
				var userPr = UsersRepository.GetUser(userDetail.UserId);
				return userPr != null && !userPr.Deleted;
			});
			int userId = userDetails.FirstOrDefault()?.UserId ?? 0;
			return userId;
		}

		/// <summary>
		/// Will search for the userdetails by parameter <paramref name="VATNumber"/> and return the <see cref="UserDetail.UserId"/> if found.
		/// </summary>
		public static int GetUserIdByVATNumber(string VATNumber)
        {
			IEnumerable<UserDetail> userDetails = FentevoObjectCollection<UserDetail>.GetAll().Where(ud => ud.VATNumber == VATNumber);
			userDetails = userDetails.Where(userDetail =>
			{
				var userPr = UsersRepository.GetUser(userDetail.UserId);
				return userPr != null && !userPr.Deleted;
			});
			int userId = userDetails.FirstOrDefault()?.UserId ?? 0;
			return userId;
		}



        /// <summary>
        /// EMSO takes precedence. ZZZS is checked only when EMSO is empty or matched no live user,
        /// so 0 means neither number found one.
        /// </summary>
        public static int GetUserByEmsoOrSocialSecurity(string EMSO, string ZZZS)
        {
            int userId = 0;
            if (!string.IsNullOrEmpty(EMSO))
            {
                userId = GetUserIdByEmso(EMSO);
            }
            if (userId == 0 && !string.IsNullOrEmpty(ZZZS))
            {
                userId = GetUserIdFromSocialSecurityNumber(ZZZS);
            }
            return userId;
        }
    }
}
