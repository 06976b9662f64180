/*
 * Defines the XML request and response of the function-group service. A request targets a group by
 * the id attribute and may carry a funcgroup element and a description. A response starts as
 * success (Status 0, "Success") and returns an id, the groups as item elements, and the group
 * entries as separate funcgroupitem elements. InsufficientRights (-1) is the status it declares
 * for a refused call.
 */
using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.Xml;

using Fentevo.Application;
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.Domain;
using Fentevo.DomainMapper;
using Fentevo.Rest.Shared.Responses;
using Fentevo.FentevoLib.Definitions;




namespace Fentevo.Rest.Services.FuncGroups
{

    [XmlRoot("funcgroups_request")]
    public class FuncGroupsServiceRequest
    {     
        /// <summary>
        /// The group id is an attribute of the request root, while the group itself, when sent,
        /// travels as a child funcgroup element.
        /// </summary>
        [XmlAttribute("id")]
        public int FuncGroupId { get; set; }
        [XmlElement("funcgroup")]
        public FuncGroup FuncGroup { get; set; }
        /// <summary>
        /// Function execution description
        /// </summary>
        [XmlElement("description")]
        public String Description { get; set; }
    }
    /// <summary>
    /// Object representing the function group service result
    /// </summary>
    [XmlRoot]
    public class FuncGroupsServiceResponse : ServiceResponseBase, IServiceResponse
    {
        /// <summary>
        /// Status code for insufficient rights
        /// </summary>
        public const int InsufficientRights = -1;

        public FuncGroupsServiceResponse()
        {
            Status = 0;
            Message = "Success";
        }
        [XmlElement("id")]
        public Int32 Id { get; set; }

        [XmlElement("item")]
        public List<FuncGroup> FuncGroups { get; set; }

        /// <summary>
        /// Group items are serialised in their own repeated element beside the groups, not nested
        /// inside each group.
        /// </summary>
        [XmlElement("funcgroupitem")]
        public List<FuncGroupItem> FuncGroupItems { get; set; }

    }
}
