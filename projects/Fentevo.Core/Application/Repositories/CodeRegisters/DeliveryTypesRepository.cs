/*
 * Gives static save, lookup, delete and list access to DeliveryType records by forwarding each
 * call to FentevoObjectCollection<DeliveryType>, which holds all the state.
 */
using Fentevo.Domain.CodeRegisters;
using Fentevo.DomainMapper;
using System.Collections.Generic;

namespace Fentevo.Application.Repositories.CodeRegisters
{
    public class DeliveryTypesRepository
    {
        public static int Save(DeliveryType partnerType)
        {
            return FentevoObjectCollection<DeliveryType>.Save(partnerType);
        }

        public static DeliveryType Get(int id)
        {
            return FentevoObjectCollection<DeliveryType>.GetIfSet(id);

        }

        public static void Delete(int id)
        {
            // Resolves the id through Get first, so the collection deletes whatever GetIfSet
            // returned for that id.
            FentevoObjectCollection<DeliveryType>.Delete(Get(id));
        }

        public static List<DeliveryType> GetAll()
        {
            return FentevoObjectCollection<DeliveryType>.GetAll();
        }
    }
}
