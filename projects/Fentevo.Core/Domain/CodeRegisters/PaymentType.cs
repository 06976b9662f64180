/*
 * A payment method register row that adds a PaymentKind and two delay settings to ExternalId and
 * Description, all tagged as DomainMapper properties.
 */
using Fentevo.DomainMapper;
namespace Fentevo.Domain.CodeRegisters
{
    //Způsoby platby
    [Fentevo.DomainMapper.DBTable()]
    public class PaymentType : Fentevo.DomainMapper.FentevoObject
    {
        [Fentevo.DomainMapper.Property()]
        public int ExternalId { get; set; }

        [Fentevo.DomainMapper.Property()]
        public string Description { get; set; }

        [Fentevo.DomainMapper.Property()]
        public PaymentKinds PaymentKind { get; set; }

        /// <summary>
        /// Members take the default values 0, 1 and 2 in declared order, so reordering or inserting
        /// members changes the number behind each name.
        /// </summary>
        public enum PaymentKinds { Transfer, Check, Cash }

        [Fentevo.DomainMapper.Property()]
        public int PaymentDelay { get; set; }

        [Fentevo.DomainMapper.Property()]
        public bool PaymentDelayFromPartner { get; set; }
    }
}
