/*
 * Defines the XML request and response of the conditions service. A request names a condition
 * through the id attribute and may carry one condition as its item element. A response returns an
 * id and the conditions as repeated item elements.
 */
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.DAL;
using Fentevo.Domain;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Logger;
using Fentevo.Rest.Shared.Responses;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Fentevo.Rest.Services.Conditions
{

    [XmlRoot("conditions_request")]
    public class ConditionsServiceRequest
    {
        [XmlAttribute("id")]
        public int ConditionId { get; set; }

        [XmlElement("item")]
        public Condition Condition { get; set; }
    }

    [XmlRoot]
    public class ConditionsServiceResponse : ServiceResponseBase, IServiceResponse
    {
        public const int InsufficientRights = -1;

        public ConditionsServiceResponse()
        {
            // Every new response starts as success, with Status 0 and Message "Success".
            // InsufficientRights (-1) is the status this type declares for a refused call.
            this.Status = 0;
            this.Message = "Success";
        }

        [XmlElement("id")]
        public int Id { get; set; }

        [XmlElement("item")]
        public List<Condition> Conditions { get; set; }
    }
}
