/*
 * Thin static wrapper over FentevoObjectCollection<TravelPurpose> for listing, reading, adding,
 * renaming and deleting travel purposes by id. Lookups for unknown ids give null.
 */
using Fentevo.Domain;
using Fentevo.DomainMapper;

namespace Fentevo.Application.Repositories
{
    public class TravelPurposeRepository
    {
        public static List<TravelPurpose> GetAll()
        {
            var h = FentevoObjectCollection<TravelPurpose>.GetAll();
            return h;
        }

        public static TravelPurpose Get(int id)
        {
            var u = FentevoObjectCollection<TravelPurpose>.GetIfSet(id);
            return u;
        }

        /// <summary>
        /// Creates a purpose with only a name and returns the id that Save assigns.
        /// </summary>
        public static int Add(string name)
        {
            TravelPurpose h = new TravelPurpose
            {
                Name = name,
            };

            var id = 0;

            id = FentevoObjectCollection<TravelPurpose>.Save(h);

            return id;
        }

        /// <summary>
        /// Saves the given purpose as it is and returns the id from Save.
        /// </summary>
        public static int UpdateSave(TravelPurpose h)
        {
            int id = 0;
            id = FentevoObjectCollection<TravelPurpose>.Save(h);

            return id;
        }

        /// <summary>
        /// An unknown id is ignored and nothing is deleted.
        /// </summary>
        public static void Delete(int TravelPurposeId)
        {
            var u = FentevoObjectCollection<TravelPurpose>.GetIfSet(TravelPurposeId);
            if (u != null)
            {
                FentevoObjectCollection<TravelPurpose>.Delete(u);
            }
        }

        /// <summary>
        /// Changes only Name and saves. An unknown id is silently ignored.
        /// </summary>
        public static void Update(int id, string name)
        {
            var u = FentevoObjectCollection<TravelPurpose>.GetIfSet(id);
            if (u != null)
            {
                u.Name = name;
                FentevoObjectCollection<TravelPurpose>.Save(u);
            }          
        }
    }
}
