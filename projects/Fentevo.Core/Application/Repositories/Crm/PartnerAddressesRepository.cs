/*
 * Reads and saves CRM partner addresses through the generic FentevoObjectCollection, adding no
 * filtering or checks of its own: it lists all addresses, gets one by id, or saves one and passes
 * the collection's int result back unchanged.
 */
using System.Collections.Generic;
using Fentevo.Domain.Crm;
using Fentevo.DomainMapper;

namespace Fentevo.Application.Repositories.Crm
{
    /// <summary>
    /// The addresses of CRM partners.
    /// </summary>
    public class PartnerAddressesRepository
    {
        public static List<PartnerAddress> GetAll()
        {
            return FentevoObjectCollection<PartnerAddress>.GetAll();
        }

        public static PartnerAddress Get(int id)
        {
            return FentevoObjectCollection<PartnerAddress>.GetIfSet(id);
        }

        public static int Save(PartnerAddress partnerAddress)
        {
            return FentevoObjectCollection<PartnerAddress>.Save(partnerAddress);
        }
    }
}
