/*
 * Forwards every PartnerContactType operation to the generic
 * FentevoObjectCollection<PartnerContactType> through static methods. The class holds no state,
 * and Save passes back the int the collection returns.
 */
using Fentevo.Domain.CodeRegisters;
using Fentevo.DomainMapper;
using System.Collections.Generic;

namespace Fentevo.Application.Repositories.CodeRegisters
{
    public class PartnerContactTypesRepository
    {
        public static int Save(PartnerContactType partnerType)
        {
            return FentevoObjectCollection<PartnerContactType>.Save(partnerType);
        }

        public static PartnerContactType Get(int id)
        {
            return FentevoObjectCollection<PartnerContactType>.GetIfSet(id);
        }

        public static void Delete(int id)
        {
            // Delete works on an object rather than an id, so the id is first resolved through
            // Get, which uses GetIfSet.
            FentevoObjectCollection<PartnerContactType>.Delete(Get(id));
        }

        public static List<PartnerContactType> GetAll()
        {
            return FentevoObjectCollection<PartnerContactType>.GetAll();
        }
    }
}
