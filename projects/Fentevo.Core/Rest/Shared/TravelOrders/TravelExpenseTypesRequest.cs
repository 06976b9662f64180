/*
 * Carries the id and the name of one travel expense type; its constructor does nothing.
 */
namespace Fentevo.Rest.Shared.TravelOrders
{
    public class TravelExpenseTypesRequest
    {
        public TravelExpenseTypesRequest()
        {
        }

        public int Id { get; set; }
        public string Name { get; set; }
    }

}
