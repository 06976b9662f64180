/*
 * Carries the id and the name of one transport type.
 */
namespace Fentevo.Rest.Shared.TravelOrders
{
    public class TransportTypesRequest
    {
        public int Id { set; get; }
        public string Name { set; get; }
    }
}
