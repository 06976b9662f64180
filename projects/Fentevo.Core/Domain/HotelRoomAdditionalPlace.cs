/*
 * Join row that ties one hotel room to one additional place by their ids. Both ids are
 * mapper-tagged and written as XML attributes.
 */
using Fentevo.Domain;
using System.Xml.Serialization;
using Fentevo.DomainMapper;

namespace Fentevo.Domain
{
    [DBTable()]
    public class HotelRoomAdditionalPlace : FentevoObject
    {
        public HotelRoomAdditionalPlace()
        {
        }
        [Property()][XmlAttribute()] 
        public int HotelRoomId { get; set; }

        [Property()][XmlAttribute()] 
        public int AdditionalPlaceId { get; set; }
    }
}
