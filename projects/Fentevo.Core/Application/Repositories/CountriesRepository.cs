/*
 * Lists, fetches, saves and deletes countries through FentevoObjectCollection. Deleting a country
 * also deletes each region that RegionsRepository returns for that country's id.
 */
using System.Collections.Generic;
using Fentevo.Domain;
using Fentevo.DomainMapper;

namespace Fentevo.Application.Repositories
{
    public class CountriesRepository
    {
        public static List<Country> GetAll()
        {
            return FentevoObjectCollection<Country>.GetAll();
        }           

        public static Country Get(int id)
        {
            return FentevoObjectCollection<Country>.GetIfSet(id);
        }

        public static int Save(Country country)
        {
            return FentevoObjectCollection<Country>.Save(country);
        }

        public static int Delete(Country country)
        {
            // The country is deleted before its regions are looked up. country.Id is still read
            // afterwards for the region lookup and as the return value.
            FentevoObjectCollection<Country>.Delete(country);
            // connected regions need to be deleted as well
            List<Region> regions = RegionsRepository.GetByCountryId(country.Id);
            foreach (Region region in regions)
                RegionsRepository.Delete(region);
            return country.Id;
        }
    }
}
