/*
 * Offers static save, get, delete and list calls for PartnerType, each passed straight to
 * FentevoObjectCollection<PartnerType>, so lookups and deletes see exactly what that collection
 * holds.
 */
using Fentevo.Domain.CodeRegisters;
using Fentevo.DomainMapper;
using System.Collections.Generic;

namespace Fentevo.Application.Repositories.CodeRegisters
{
    public class PartnerTypesRepository
    {
        private static object Locker = new object();
        public static int Save(PartnerType partnerType)
        {
            return FentevoObjectCollection<PartnerType>.Save(partnerType);
        }

        public static PartnerType Get(int id)
        {
            return FentevoObjectCollection<PartnerType>.GetIfSet(id);
        }

        public static void Delete(int id)
        {
            // Deletes the instance that Get, and so GetIfSet, returns for this id; the
            // collection's Delete takes an object, not an id.
            FentevoObjectCollection<PartnerType>.Delete(Get(id));
        }

        public static List<PartnerType> GetAll()
        {
            return FentevoObjectCollection<PartnerType>.GetAll();
        }
    }
}
