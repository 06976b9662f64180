/*
 * Reads and writes per-user preference records through UserPreferenceMap, fetching one by user id
 * and key and inserting or updating it on save.
 */
using Fentevo.DAL;
using Fentevo.Domain;
using Fentevo.DomainMaps;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Fentevo.Application.Repositories
{
    public static class UserPreferencesRepository
    {
        public static UserPreference Get(int userId, string preferenceKey)
        {
            // The user id and key are bound as named parameters, not concatenated into the filter
            // text.
            string whereFilter = "WHERE UserId =:userId AND preferenceKey =:preferenceKey";
            var parameters = new List<DbMapParameter>
                    {
                        new DbMapParameter { Name = "userId", ParamType = DbType.Int32, Value = userId },
                        new DbMapParameter { Name = "preferenceKey", ParamType = DbType.String, Value = preferenceKey }
                    };
            // Only the first matching row is returned; null when none match.
            UserPreference up = UserPreferenceMap.SelectAllWhere(whereFilter, parameters).FirstOrDefault();
            return up;
        }

        public static void Save(UserPreference userPreference)
        {
            ArgumentNullException.ThrowIfNull(userPreference, nameof(userPreference));
            // Id zero marks an unsaved record; the insert's returned id is written back, so a
            // later Save updates instead.
            if (userPreference.Id == 0)
            {
                int newId = UserPreferenceMap.Insert(userPreference);
                userPreference.Id = newId;
            }
            else
            {
                UserPreferenceMap.Update(userPreference);
            }
        }

    }
}
