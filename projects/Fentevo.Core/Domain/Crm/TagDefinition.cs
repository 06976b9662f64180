/*
 * A named tag with a colour in ColorHex, on a FentevoObject base, tagged both for the DomainMapper
 * and as data members.
 */
using System.Runtime.Serialization;
using Fentevo.DomainMapper;

namespace Fentevo.Domain.Crm {
    [DataContract, DBTable()]
   public class TagDefinition : FentevoObject {

       [DataMember, Property()]
       public string Name { get; set; }

       [DataMember, Property()]
       public string ColorHex { get; set; }
    }
}
