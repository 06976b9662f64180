using Fentevo.FentevoLib.Definitions;
using Fentevo.Rest.Shared.Responses;
using System.Collections.Generic;
using Fentevo.Rest.Services.TA.TAJustifications;
using System.Xml.Serialization;
using Fentevo.Domain;

namespace Fentevo.Rest.Services.TA.TAKit
{
    /// <summary>
    /// Response for calls to Fentevo TAKit service
    /// </summary>
    [XmlRoot("ta_takit_response")]
    public class TAKitServiceResponse : ServiceResponseBase, IServiceResponse
    {
        /// <summary>
        /// The user does not have rights for the selected operation
        /// </summary>
        public const int InsufficientRights = -1;

        /// <summary>
        /// Each setting is written as a repeated &lt;setting&gt; element with no wrapping list
        /// element.
        /// </summary>
        [XmlElement("setting")]
        public List<Setting> Settings;
        
        [XmlElement("admin")]
        public Administrator Admin;

        /// <summary>
        /// Starts as success, so a response whose status is never changed reports 0 and "Success".
        /// </summary>
        public TAKitServiceResponse() : base ()
        {
            this.Status = 0;
            this.Message = "Success";
        }
    }
}
