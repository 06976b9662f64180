using System.Collections.Generic;
using Fentevo.Domain.Crm;
using Fentevo.DomainMapper;

namespace Fentevo.Application.Repositories.Crm
{
    /// <summary>
    /// Manages the collection of partner addresses (the CRM partner addresses service).
    /// </summary>
    public class PartnerAddressesRepository
    {
        public static int Save(PartnerAddress partnerAddress)
        {
            return FentevoObjectCollection<PartnerAddress>.Save(partnerAddress);
        }

        public static PartnerAddress Get(int id)
        {
            return FentevoObjectCollection<PartnerAddress>.GetIfSet(id);
        }

        public static List<PartnerAddress> GetAll()
        {
            return FentevoObjectCollection<PartnerAddress>.GetAll();
        }
    }
}
