/*
 * Request with a single AddSetCounter flag, sent as an XML attribute of the root element.
 */
using System.Xml.Serialization;

namespace Fentevo.Rest.Services.ControllerFunctions
{
    [XmlRoot]
    public class ControllerFunctionsServiceRequest
    {
        public ControllerFunctionsServiceRequest()
        {	}

        [XmlAttribute]
        public bool AddSetCounter { get; set; }
    }
}
