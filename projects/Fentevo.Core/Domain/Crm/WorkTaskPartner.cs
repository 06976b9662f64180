/*
 * A link row pairing a work task with a partner by id. Unlike the other link rows, its ids carry a
 * bare Property tag with no BelongsTo target.
 */
using System.Runtime.Serialization;
using Fentevo.DomainMapper;

namespace Fentevo.Domain.Crm
{
    [DataContract, DBTable()]
    public class WorkTaskPartner
    {
        [PrimaryKey, DataMember]
        public int Id { get; set; }

        [DataMember]
        [Fentevo.DomainMapper.PropertyAttribute()]
        public int WorkTaskId { get; set; }

        [DataMember]
        [Fentevo.DomainMapper.PropertyAttribute()]
        public int PartnerId { get; set; }
    }
}
