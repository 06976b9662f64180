/*
 * A code register row for partner types with an integer ExternalId and a Description, tagged for
 * the DomainMapper on a FentevoObject base.
 */
using Fentevo.DomainMapper;
namespace Fentevo.Domain.CodeRegisters
{
    //Typ partnera
    [Fentevo.DomainMapper.DBTable()]
    public class PartnerType : Fentevo.DomainMapper.FentevoObject
    {
        [Fentevo.DomainMapper.Property()]
        public int ExternalId { get; set; }
        [Fentevo.DomainMapper.Property()]
        public string Description { get; set; }
    }
}
