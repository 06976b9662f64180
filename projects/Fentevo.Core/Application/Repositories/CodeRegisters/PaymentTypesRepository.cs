/*
 * Wraps FentevoObjectCollection<PaymentType> in static save, lookup, delete and list methods, each
 * doing one direct call with no caching or checks of its own.
 */
using Fentevo.Domain.CodeRegisters;
using Fentevo.DomainMapper;
using System.Collections.Generic;

namespace Fentevo.Application.Repositories.CodeRegisters
{
    public class PaymentTypesRepository
    {
        public static int Save(PaymentType partnerType)
        {
            return FentevoObjectCollection<PaymentType>.Save(partnerType);
        }

        public static PaymentType Get(int id)
        {
            return FentevoObjectCollection<PaymentType>.GetIfSet(id);
        }

        public static void Delete(int id)
        {
            // The id is turned into an object through Get, which uses GetIfSet, before the
            // collection deletes it.
            FentevoObjectCollection<PaymentType>.Delete(Get(id));
        }

        public static List<PaymentType> GetAll()
        {
            return FentevoObjectCollection<PaymentType>.GetAll();
        }
    }
}
