/*
 * Response for the TA kit settings call: the constructor sets status 0 and "Success", and Settings
 * and Admin are public fields serialized as repeated "setting" elements and one "admin" element.
 */
using System.Collections.Generic;
using Fentevo.Rest.Shared.Responses;

namespace Fentevo.Rest.Services.TA.TAKit
{
    using System.Xml.Serialization;
    using Fentevo.Domain;

    [XmlRootAttribute(ElementName = "ta_takit_response")]
    public class TAKitServiceResponse : ServiceResponseBase, IServiceResponse
    {
        public const int InsufficientRights = -1;

        public TAKitServiceResponse()
            : base()
        {
            Status = 0;
            Message = "Success";
        }

        [XmlElement("setting")]
        public List<Setting> Settings;
        [XmlElement("admin")]
        public Administrator Admin;
    }
}
