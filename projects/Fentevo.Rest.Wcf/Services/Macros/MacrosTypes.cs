/*
 * Request and response shapes for macro calls, serialized with XmlSerializer. A macros_request
 * names a macro and a controller through attributes and can carry one Macro as its item element.
 * The response adds an id and a list of macros to the shared response fields.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Web;
using System.Xml.Serialization;
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.Domain;
using Fentevo.FentevoLib.Definitions;
using Fentevo.Rest.Shared.Responses;

namespace Fentevo.Rest.Services.Macros
{

    [XmlRoot("macros_request")]
    public class MacrosServiceRequest
    {
        public MacrosServiceRequest() { }

        [XmlAttribute("id")]
        public Int32 MacroId { get; set; }
        [XmlAttribute("controllerid")]
        public Int32 ControllerId { get; set; }
        [XmlElement("item")]
        public Macro MacroItem { get; set; }
    }

    [XmlRoot]
    public class MacrosServiceResponse : ServiceResponseBase, IServiceResponse
    {
        /// <summary>
        /// Status codes specific to macro responses. The constructor sets Status to 0 and Message
        /// to "Success" until a call overwrites them.
        /// </summary>
        public const int IsSystemMacro = 1;
        public const int InsufficientRights = -1;

        public MacrosServiceResponse()
        {
            Status = 0;
            Message = "Success";
        }

        [XmlElement("id")]
        public Int32 Id { get; set; }
        [XmlElement("item")]
        public List<Macro> Macros { get; set; }
    }
}
