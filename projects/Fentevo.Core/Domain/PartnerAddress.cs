/*
 * Address row tied to a partner by PartnerId, stored in the PartnerAddresses table.
 */
using Fentevo.DomainMapper;

namespace Fentevo.Domain
{
    [DBTable (Table = "PartnerAddresses")]
    public class PartnerAddress : AbstractAddress
    {
        [Property (BelongsTo = "Fentevo.Domain.Partner")]
        public int PartnerId { get; set; }
    }
}
