/*
 * Manages travel expense types through the shared FentevoObjectCollection store, which serves both
 * reads and writes. New types start with just a name. UpdateSave writes back an object the caller
 * has. Update and Delete look the id up first and, when it is not found, return without saving or
 * removing anything.
 */
using Fentevo.Domain;
using Fentevo.DomainMapper;

namespace Fentevo.Application.Repositories
{
    public class TravelExpenseTypeRepository
    {
        public static List<TravelExpenseType> GetAll()
        {
            var getAll = FentevoObjectCollection<TravelExpenseType>.GetAll();
            return getAll;
        }
        public static TravelExpenseType Get(int id)
        {
            var get = FentevoObjectCollection<TravelExpenseType>.GetIfSet(id);
            return get;
        }
        /// <summary>
        /// The int from Save is passed back unchanged.
        /// </summary>
        public static int Add(string name)
        {
            var newObject = new TravelExpenseType();
            newObject.Name = name;
            var save = 0;
            save = FentevoObjectCollection<TravelExpenseType>.Save(newObject);
            return save;
        }
        public static int UpdateSave(TravelExpenseType h)
        {
            var save = 0;
            save = FentevoObjectCollection<TravelExpenseType>.Save(h);
            return save;
        }
        public static void Delete(int Id)
        {
            var getDeleted = FentevoObjectCollection<TravelExpenseType>.GetIfSet(Id);
            if (getDeleted != null)
            {
                FentevoObjectCollection<TravelExpenseType>.Delete(getDeleted);
            }
        }
        /// <summary>
        /// Only Name is overwritten before the object is saved again. A missing id makes the call a
        /// no-op that reports nothing.
        /// </summary>
        public static void Update(int id, string name)
        {
            var update = FentevoObjectCollection<TravelExpenseType>.GetIfSet(id);
            if (update != null)
            {
                update.Name = name;
                FentevoObjectCollection<TravelExpenseType>.Save(update);
            }
        }
    }
}
