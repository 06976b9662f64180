/*
 * A code register row for contact types that pairs an integer ExternalId with a Description, each
 * tagged as a DomainMapper property.
 */
using Fentevo.DomainMapper;
namespace Fentevo.Domain.CodeRegisters
{
    //Typy kontaktů
    [Fentevo.DomainMapper.DBTable()]
    public class PartnerContactType : Fentevo.DomainMapper.FentevoObject
    {
        [Fentevo.DomainMapper.Property()]
        public int ExternalId { get; set; }

        [Fentevo.DomainMapper.Property()]
        public string Description { get; set; }
    }
}
