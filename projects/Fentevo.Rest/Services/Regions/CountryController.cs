/*
 * Exposes POST endpoints under "Regions/[action]" to list, create, update and delete countries.
 * Each action takes a lock from LockManager.Locker, an upgradable read lock for the listing and a
 * write lock for changes, and then runs CheckAdminRights. That check returns an error response
 * when the caller lacks the menu right or regions are disabled in configuration; the caller goes
 * on only when the returned Status equals StatusSuccess. Changing actions save or delete through
 * CountriesRepository, write a trace message and finish through GetAll, so a successful call
 * returns the full country list together with the affected id. Failures use distinct negative
 * status codes built by small factory methods.
 */
using Fentevo.Rest.Controllers;
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.Domain;
using static Fentevo.Domain.AdminRight;
using Fentevo.FentevoLib.Definitions;
using Fentevo.Rest.Shared.Responses;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;

namespace Fentevo.Rest.Services.Regions;

/// <inheritdoc />
[ApiController]
[Route("Regions/[action]")]
public class CountryController : FentevoWebApiControllerBase
{
    #region c-tor

    /// <inheritdoc />
    public CountryController(IHttpContextAccessor httpContextAccessor) : base(typeof(CountryController), httpContextAccessor)
    { }

    #endregion

    /// <summary>
    /// Retrieves all countries.
    /// </summary>
    [HttpPost]
    public CountriesResponse GetAllCountries()
    {
        // The upgradable read lock covers both the rights check and the repository read, so
        // writers holding WriteLock cannot change countries partway through.
        using (LockManager.Locker.UpgradableReadLock())
        {
            // A failed check returns straight away, with no trace and no country list.
            CountriesResponse response = CheckAdminRights(ActionsEnum.Read);
            if(response.Status != CountriesResponse.StatusSuccess)
                return response;

            SaveTraceMessage(ServiceIds.CountryGetAll, TraceAction.GetRecord, typeof(Country));

            return GetAll(response);
        }
    }

    [HttpPost]
    public CountriesResponse CreateCountry(CountriesRequest request)
    {
        // The write lock spans the save and the reload in GetAll, so the returned list already
        // contains the new country.
        using (LockManager.Locker.WriteLock())
        {
            CountriesResponse response = CheckAdminRights(ActionsEnum.Create);
            if (response.Status != CountriesResponse.StatusSuccess)
                return response;

            // No Id is set here; the response takes Save's return value, while the trace reads
            // country.Id after Save.
            var country = new Country();
            country.Name = request.Name;
            country.Code = request.Code;

            response.CountryId = CountriesRepository.Save(country);

            SaveTraceMessage(ServiceIds.CountrySave, TraceAction.Inserted, typeof(Country), country.Id);

            return GetAll(response);
        }
    }

    [HttpPost]
    public CountriesResponse UpdateCountry(CountriesRequest request)
    {
        using (LockManager.Locker.WriteLock())
        {
            CountriesResponse response = CheckAdminRights(ActionsEnum.Update);
            if (response.Status != CountriesResponse.StatusSuccess)
                return response;

            // An unknown id returns status -6 before any field is changed.
            var country = CountriesRepository.Get(request.Id);
            if (country == null)
                return MissingCountry(request.Id);

            country.Name = request.Name;
            country.Code = request.Code;

            response.CountryId = CountriesRepository.Save(country);

            SaveTraceMessage(ServiceIds.CountryUpdate, TraceAction.Updated, typeof(Country), country.Id);


            return GetAll(response);
        }
    }

    [HttpPost]
    public CountriesResponse DeleteCountry(CountriesRequest request)
    {
        using (LockManager.Locker.WriteLock())
        {
            CountriesResponse response = CheckAdminRights(ActionsEnum.Delete);
            if (response.Status != CountriesResponse.StatusSuccess)
                return response;

            var country = CountriesRepository.Get(request.Id);
            if (country == null)
                return MissingCountry(request.Id);

            //Can't delete if there is a region within the country
            var regions = RegionsRepository.GetByCountryId(country.Id);
            // The delete is refused with status -4 when any region of this country is the
            // configured default region, has places, or has access revisions. The first such
            // region ends the loop, and a country with no regions goes straight to deletion.
            foreach (var region in regions)
            {
                if (region.Id == CodeksConfigManager.DefaultRegionId)
                    return RegionInUse();

                var places = PlacesRepository.GetPlaceByRegionId(region.Id);
                if (places.Count > 0)
                    return RegionInUse();

                var accessRevision = AccessRevisionsRepository.GetByRegionId(region.Id);
                if (accessRevision.Count > 0)
                    return RegionInUse();
            }


            // CountryId holds whatever Delete returns, and the list then reloaded no longer
            // contains this country.
            response.CountryId = CountriesRepository.Delete(country);

            SaveTraceMessage(ServiceIds.CountryDelete, TraceAction.Deleted, typeof(Country), country.Id);

            return GetAll(response);
        }
    }

    /// <summary>
    /// For Read, the Track and ProjectAdjustments menu rights are added to the list passed to
    /// checkAdminAnyRights, while other actions pass only the Countries right. Rights are checked
    /// before the regions flag, so a caller without rights gets -2 even when regions are disabled.
    /// </summary>
    private CountriesResponse CheckAdminRights(ActionsEnum action)
    {
        var rights = new List<AdminRight>();
        rights.Add(new AdminRight(ObjectTypeEnum.Menu, action, MenuActions.Countries.ToString()));
        if(action == ActionsEnum.Read)
        {
            rights.Add(new AdminRight(ObjectTypeEnum.Menu, action, MenuActions.Track.ToString()));
            rights.Add(new AdminRight(ObjectTypeEnum.Menu, action, MenuActions.ProjectAdjustments.ToString()));
        }
        if (!checkAdminAnyRights(rights))
        {
            // The message always names the Countries menu, even for a Read that was also checked
            // against the other two rights.
            return InsufficientRights(ObjectTypeEnum.Menu, action, MenuActions.Countries.ToString());
        }

        if (!CodeksConfigManager.EnableRegions)
            return DisabledRegions();

        return new CountriesResponse();
    }

    /// <summary>
    /// Fills Countries on the response it receives, keeping that response's Status and CountryId.
    /// </summary>
    private CountriesResponse GetAll(CountriesResponse response)
    {
        response.Countries = CountriesRepository.GetAll();

        return response;
    }

    private CountriesResponse InsufficientRights(ObjectTypeEnum type, ActionsEnum action, string id) => new CountriesResponse()
    {
        Status = -2,
        Message = "User does not have required right " + action.ToString() + " on object " + type.ToString() + " [" + id + "]",
        Translated = true
    };

    private CountriesResponse DisabledRegions() => new CountriesResponse()
    {
        Status = -3,
        Message = "Regions are disabled!",
        Translated = true
    };

    private CountriesResponse MissingCountry(int countryId) => new CountriesResponse 
    {
        Status = -6, 
        Message = "Country id " + countryId + " does not exist!", 
        Translated = true 
    }; 

    /// <summary>
    /// Unlike the other factories, this one leaves the message with Translated set to false.
    /// </summary>
    private CountriesResponse RegionInUse() => new CountriesResponse() 
    { 
        Status = -4, 
        Message = "ac_cannot_delete_a_region_in_use", 
        Translated = false 
    }; 
}
