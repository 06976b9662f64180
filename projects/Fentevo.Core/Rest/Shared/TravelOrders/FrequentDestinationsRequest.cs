/*
 * Input for one frequent destination: an address, a title, a company, a country code, and a
 * purpose given both as an optional id and as text.
 */
namespace Fentevo.Rest.Shared.TravelOrders
{
    public class FrequentDestinationsRequest
    {
        public int Id { set; get; }
        public string Address { set; get; }
        public string DestinationTitle { set; get; }
        public int? TravelPurposeId { set; get; }
        public string Purpose { set; get; }
        public int CompanyId { set; get; }
        public string CountryCode { set; get; }
    }
}
