/*
 * Plain holder for lunch counts by status and a total price; nothing here keeps the status counts
 * in step with TotalCount.
 */
namespace Fentevo.Application.Reports.Lunch
{
    public class LunchData
    {
        public int TotalCount { get; set; }
        public decimal TotalPrice { get; set; }
        public int Normal { get; set; }
        public int NotOrdered { get; set; }
        public int NotEaten { get; set; }
        public int Changed { get; set; }
        public int Canceled { get; set; }
    }
}
