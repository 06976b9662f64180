/*
 * XML envelope for TAUserStatus records: a TAUserStatuses root with one tauserstatus element per
 * item and no inner list element. The list starts empty.
 */
using Fentevo.Domain.TA;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Fentevo.Application.Exports
{
    [XmlRoot("TAUserStatuses")]
    public class TAUserStatusesWrapper
    {
        public TAUserStatusesWrapper()
        {
            listTAUserStatuses = new List<TAUserStatus>();
        }

        [XmlElement("tauserstatus")]
        public List<TAUserStatus> listTAUserStatuses { get; set; }
    }
}
