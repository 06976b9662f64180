/*
 * Ties an AbstractAddress to a Partner through a nullable PartnerId, stored in the
 * PartnerAddresses table.
 */
using Fentevo.DomainMapper;

namespace Fentevo.Domain.Crm
{
	[DBTable(Table = "PartnerAddresses")]
	public class PartnerAddress : AbstractAddress
	{
        [Property(ForeignKey = typeof(Partner))]
        public int? PartnerId { get; set; }
    }
}
