/*
 * Maps travel-order requests for frequent destinations onto Domain.FrequentDestination records in
 * the FentevoObjectCollection store. Add builds a new record from the request and returns the Save
 * result. Update loads the record by request.Id and copies the same six fields back. Delete and
 * Update do nothing when no record has that id.
 */
using Fentevo.DomainMapper;

using Fentevo.Rest.Shared.TravelOrders;

namespace Fentevo.Application.Repositories
{
    public class FrequentDestinationsRepository
    {
        public static List<Domain.FrequentDestination> GetAll()
        {
            return FentevoObjectCollection<Domain.FrequentDestination>.GetAll();
        }

        public static Domain.FrequentDestination Get(int id)
        {
            return FentevoObjectCollection<Domain.FrequentDestination>.GetIfSet(id);
        }        

        public static int Add(FrequentDestinationsRequest request)
        {
            // request.Id is not copied, so a new record is always built.
            Domain.FrequentDestination fd = new Domain.FrequentDestination
            {
                Address = request.Address,
                DestinationTitle = request.DestinationTitle,
                TravelPurposeId = request.TravelPurposeId,
                Purpose = request.Purpose,
                CompanyId = request.CompanyId,
                CountryCode = request.CountryCode
            };    
            
            int result = 0;
            result = FentevoObjectCollection<Domain.FrequentDestination>.Save(fd);
            return result;
        }           

        public static int UpdateSave(Domain.FrequentDestination fd)
        {
            int result = 0;
            // Saves the caller's object as given, with no lookup or field checks.
            result = FentevoObjectCollection<Domain.FrequentDestination>.Save(fd);
            return result;
        }

        public static void Delete(int id)
        {
            Domain.FrequentDestination fd = FentevoObjectCollection<Domain.FrequentDestination>.GetIfSet(id);
            
            if (fd != null)
            {
                FentevoObjectCollection<Domain.FrequentDestination>.Delete(fd);
            }
        }

        public static void Update(FrequentDestinationsRequest request)
        {
            // A missing id is silently ignored, and no result is returned either way.
            Domain.FrequentDestination fd = FentevoObjectCollection<Domain.FrequentDestination>.GetIfSet(request.Id);
            
            if (fd != null)
            {
                fd.Address = request.Address;
                fd.DestinationTitle = request.DestinationTitle;
                fd.TravelPurposeId = request.TravelPurposeId;
                fd.Purpose = request.Purpose;
                fd.CompanyId = request.CompanyId;
                fd.CountryCode = request.CountryCode;
                FentevoObjectCollection<Domain.FrequentDestination>.Save(fd);
            }
        }
    }
}
