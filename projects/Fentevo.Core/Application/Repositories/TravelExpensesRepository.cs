/*
 * Reads the expense entries of travel orders through TravelOrderExpenseMap; nothing here writes.
 */
using System.Data;
using Fentevo.DAL;
using Fentevo.Domain;
using Fentevo.DomainMaps;

namespace Fentevo.Application.Repositories
{
    public static class TravelExpensesRepository
    {
        /// <summary>
        /// The order id is bound as a parameter rather than placed in the SQL text. Rows come back
        /// sorted by ExpenseDate in ascending order.
        /// </summary>
        public static List<TravelOrderExpense> GetTravelExpensesForTravelOrderId(int id)
        {
            var sql = "WHERE TravelOrderId =:id";
            var dbParameters = new List<DbMapParameter>(1)
            {
                new DbMapParameter { Name = "id", ParamType = DbType.Int32, Value = id }
            };
            sql += " ORDER BY ExpenseDate";

            var travelOrderExpenses = TravelOrderExpenseMap.SelectAllWhere(sql, dbParameters);
            return travelOrderExpenses;
        }
        /// <summary>
        /// Fetches one expense directly by its own id.
        /// </summary>
        public static TravelOrderExpense GetTravelExpenseForId(int id)
        {
            var travelOrderExpense = TravelOrderExpenseMap.Select(id);
            return travelOrderExpense;
        }
    }
}
