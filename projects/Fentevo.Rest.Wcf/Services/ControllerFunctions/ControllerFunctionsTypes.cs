/*
 * Defines the XML request and response of the controller-functions service. The request carries a
 * single AddSetCounter attribute, and the response lists controller functions as item elements.
 */
using Fentevo.Application.Repositories;
using Fentevo.Domain;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Logger;
using Fentevo.Rest.Shared.Responses;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace Fentevo.Rest.Services.ControllerFunctions
{

    [XmlRoot]
    public class ControllerFunctionsServiceRequest
    {
        public ControllerFunctionsServiceRequest()
        {

        }
        [XmlAttribute]
        public bool AddSetCounter { get; set; }
    }

    [XmlRoot]
    public class ControllerFunctionsServiceResponse : ServiceResponseBase, IServiceResponse
    {
        public ControllerFunctionsServiceResponse()
        {
            this.Status = 0;
            this.Message = "Success";
            // items starts as an empty list, so functions can be added to a new response without a
            // null check.
            this.items = new List<ControllerFunction>();
        }

        [XmlElement("item")]
        public List<ControllerFunction> items { get; set; }
    }
}
