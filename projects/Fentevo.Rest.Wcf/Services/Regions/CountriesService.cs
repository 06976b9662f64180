/*
 * Admin service for countries: each public call holds a lock from LockManager.Locker for its whole
 * body, runs CheckAdminRights for the admin-rights and regions-enabled tests, then reads or
 * changes CountriesRepository. Reads take the upgradable read lock, while create, update and
 * delete take the write lock. A failed check returns a fresh response carrying only a negative
 * status and a message. A successful call records a trace entry and returns the full country list
 * through GetAll. Deleting a country is refused while any of its regions is the default region or
 * is referenced by places or access revisions.
 */
using System.Collections.Generic;
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.Domain;
using Fentevo.FentevoLib.Definitions;

namespace Fentevo.Rest.Services.Regions
{
    class CountriesService : ServiceBase, ICountriesService
    {
        public CountriesResponse GetAllCountries()
        {
            using (LockManager.Locker.UpgradableReadLock())
            {
                CountriesResponse response = CheckAdminRights(AdminRight.ActionsEnum.VIEW);
                // Any non-zero Status from CheckAdminRights is an error response and is returned
                // as is, before tracing or any repository access.
                if (response.Status != 0) return response;

                SaveTraceMessage(ServiceIds.Countries_GetAll, TraceAction.TRACE_DATA_READ, typeof(Country));

                return GetAll(response);
            }
        }
        public CountriesResponse CreateCountry(CountriesRequest request)
        {
            using (LockManager.Locker.WriteLock())
            {
                CountriesResponse response = CheckAdminRights(AdminRight.ActionsEnum.CREATE);
                if (response.Status != 0) return response;

                Country country = new Country();
                country.Name = request.Name;
                // CountryId in the response is whatever Save returns; the country list is then
                // reloaded so the caller sees the new entry.
                response.CountryId = CountriesRepository.Save(country);

                SaveTraceMessage(ServiceIds.Countries_Create, TraceAction.TRACE_DATA_CREATE, typeof(Country), country.Id);

                return GetAll(response);
            }
        }
        public CountriesResponse UpdateCountry(CountriesRequest request)
        {
            using (LockManager.Locker.WriteLock())
            {
                CountriesResponse response = CheckAdminRights(AdminRight.ActionsEnum.MODIFY);
                if (response.Status != 0) return response;

                Country country = CountriesRepository.Get(request.Id);
                // An unknown id ends the call with StatusMissingCountry and no list, before any
                // change is made.
                if (country == null) return MissingCountry(request.Id);
                country.Name = request.Name;
                response.CountryId = CountriesRepository.Save(country);

                SaveTraceMessage(ServiceIds.Countries_Update, TraceAction.TRACE_DATA_MODIFY, typeof(Country), country.Id);

                return GetAll(response);
            }
        }
        public CountriesResponse DeleteCountry(CountriesRequest request)
        {
            using (LockManager.Locker.WriteLock())
            {
                CountriesResponse response = CheckAdminRights(AdminRight.ActionsEnum.DELETE);
                if (response.Status != 0) return response;

                Country country = CountriesRepository.Get(request.Id);
                if (country == null) return MissingCountry(request.Id);
                // Each region of the country is checked in turn, and the first one in use stops
                // the delete with StatusRegionInUse, so nothing is removed; a country with no
                // regions goes straight to Delete.
                List<Region> countryRegions = RegionsRepository.GetByCountryId(country.Id);
                foreach (Region r in countryRegions)
                {
                    // The configured default region counts as in use even when no place or
                    // revision points to it.
                    if (r.Id == CodeksConfigManager.DefaultRegionId) return RegionInUse();
                    List<Place> regionPlaces = PlacesRepository.GetPlaceByRegionId(r.Id);
                    if (regionPlaces.Count > 0) return RegionInUse();
                    List<AccessRevision> regionAccessControlRevisions = AccessRevisionsRepository.GetByRegionId(r.Id);
                    if (regionAccessControlRevisions.Count > 0) return RegionInUse();
                }
                response.CountryId = CountriesRepository.Delete(country);

                SaveTraceMessage(ServiceIds.Countries_Delete, TraceAction.TRACE_DATA_DELETE, typeof(Country), country.Id);

                return GetAll(response);
            }
        }

        /// <summary>
        /// For VIEW the list holds three menu rights, COUNTRIES, COMPANY and TIMEZONES; CREATE,
        /// MODIFY and DELETE send only COUNTRIES. The rights test runs before the EnableRegions
        /// test, so a user lacking rights gets StatusInsufficientRights even when regions are off.
        /// </summary>
        private CountriesResponse CheckAdminRights(AdminRight.ActionsEnum action)
        {
            List<AdminRight> requests = new List<AdminRight>();
            requests.Add(new AdminRight(AdminRight.ObjectTypeEnum.MENU, action, AdminRight.MenuActions.COUNTRIES.ToString()));
            if (action == AdminRight.ActionsEnum.VIEW)
            {
                requests.Add(new AdminRight(AdminRight.ObjectTypeEnum.MENU, action, AdminRight.MenuActions.COMPANY.ToString()));
                requests.Add(new AdminRight(AdminRight.ObjectTypeEnum.MENU, action, AdminRight.MenuActions.TIMEZONES.ToString()));
            }
            if (!checkAdminAnyRights(requests))
            {
                // The message always names COUNTRIES, even for a VIEW request whose list held
                // three rights.
                return InsufficientRights(AdminRight.ObjectTypeEnum.MENU, action, AdminRight.MenuActions.COUNTRIES.ToString());
            }
            if (!CodeksConfigManager.EnableRegions)
            {
                return DisabledRegions();
            }
            // Success is a new empty response that the calling method fills in.
            return new CountriesResponse();
        }
        /// <summary>
        /// Fills Countries on the given response and returns the same instance, so a CountryId set
        /// earlier is kept.
        /// </summary>
        private CountriesResponse GetAll(CountriesResponse response)
        {
            response.Countries = CountriesRepository.GetAll();
            return response;
        }
        private CountriesResponse InsufficientRights(AdminRight.ObjectTypeEnum type, AdminRight.ActionsEnum action, string id)
        {
            CountriesResponse response = new CountriesResponse();
            response.Status = CountriesResponse.StatusInsufficientRights;
            response.Message = "User does not have required right " + action.ToString() + " on object " + type.ToString() + " [" + id + "]";
            response.Translated = true;
            return response;
        }
        private CountriesResponse DisabledRegions()
        {
            return new CountriesResponse { Status = CountriesResponse.StatusDisabledRegions, Message = "Regions are disabled!", Translated = true };
        }
        private CountriesResponse MissingCountry(int countryId)
        {
            return new CountriesResponse { Status = CountriesResponse.StatusMissingCountry, Message = "Country id " + countryId.ToString() + " does not exist!", Translated = true };
        }
        /// <summary>
        /// Unlike the other error builders, Message here is a key-style string and Translated is
        /// false.
        /// </summary>
        private CountriesResponse RegionInUse()
        {
            return new CountriesResponse() { Status = CountriesResponse.StatusRegionInUse, Message = "ac_cannot_delete_a_region_in_use", Translated = false };
        }
    }
}
