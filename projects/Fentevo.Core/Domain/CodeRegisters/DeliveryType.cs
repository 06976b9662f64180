/*
 * A code register row holding a Code and a Description, both tagged as DomainMapper properties, on
 * a FentevoObject base.
 */
using Fentevo.DomainMapper;
namespace Fentevo.Domain.CodeRegisters
{
    //Způsob doručení
    [Fentevo.DomainMapper.DBTable()]
    public class DeliveryType : Fentevo.DomainMapper.FentevoObject
    {
        [Fentevo.DomainMapper.Property()]
        public string Code { get; set; }

        [Fentevo.DomainMapper.Property()]
        public string Description { get; set; }
    }
}
