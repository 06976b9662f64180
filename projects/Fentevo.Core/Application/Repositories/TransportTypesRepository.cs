/*
 * Keeps transport types in the shared FentevoObjectCollection store: lookups read from it, and
 * every write goes through its Save or Delete. Add creates a type holding only a name, and
 * UpdateSave stores an object the caller already holds. Update and Delete first fetch by id and
 * quietly do nothing when the id is unknown.
 */
using Fentevo.Domain;
using Fentevo.DomainMapper;

namespace Fentevo.Application.Repositories
{
    public class TransportTypesRepository
    {
        public static List<TransportType> GetAll()
        {
            var getAll = FentevoObjectCollection<TransportType>.GetAll();
            return getAll;
        }
        public static TransportType Get(int id)
        {
            var get = FentevoObjectCollection<TransportType>.GetIfSet(id);
            return get;
        }
        public static int Add(string name)
        {
            var newObject = new TransportType();
            newObject.Name = name;
            var save = 0;
            save = FentevoObjectCollection<TransportType>.Save(newObject);
            return save;
        }
        public static int UpdateSave(TransportType h)
        {
            var save = 0;
            save = FentevoObjectCollection<TransportType>.Save(h);
            return save;
        }
        /// <summary>
        /// An unknown id leaves the store untouched, and nothing tells the caller whether a row was
        /// removed.
        /// </summary>
        public static void Delete(int TransportTypeId)
        {
            var getDeleted = FentevoObjectCollection<TransportType>.GetIfSet(TransportTypeId);
            if (getDeleted != null)
            {
                FentevoObjectCollection<TransportType>.Delete(getDeleted);
            }
        }
        /// <summary>
        /// Only Name changes; every other field is saved as it was loaded.
        /// </summary>
        public static void Update(int id, string name)
        {
            var update = FentevoObjectCollection<TransportType>.GetIfSet(id);
            if (update != null)
            {
                update.Name = name;
                FentevoObjectCollection<TransportType>.Save(update);
            }
        }
    }
}
