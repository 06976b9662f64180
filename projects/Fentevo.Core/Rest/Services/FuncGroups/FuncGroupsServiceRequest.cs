namespace Fentevo.Rest.Services.FuncGroups
{
    using System;
    using System.Collections.Generic;

    using System.Xml.Serialization;

    using Fentevo.Domain;
    using Fentevo.Rest.Shared.Responses;

    /// <summary>
    /// Message describes API request for GetFuncGroups and SaveFuncGroup operations
    /// </summary>
    [XmlRoot(ElementName = "funcgroups_request")]
    public class FuncGroupsServiceRequest
    {
        /// <summary>
        /// Gets or sets FuncGroupId
        /// </summary>
        [XmlAttribute(AttributeName = "id")]
        public int FuncGroupId { get; set; }

        /// <summary>
        /// Gets or sets FuncGroup
        /// </summary>
        [XmlElement(ElementName = "funcgroup", Type = typeof(FuncGroup))]
        public FuncGroup FuncGroup { get; set; }

        /// <summary>
        /// Gets or sets Description
        /// </summary>
        [XmlElement(ElementName = "description", Type = typeof(string))]
        public string Description { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="FuncGroupsServiceRequest"/> class.
        /// </summary>
        public FuncGroupsServiceRequest()
        {
        }
    }

    /// <summary>
    /// Message describes API answer for GetFuncGroups and SaveFuncGroup operations
    /// </summary>
    [XmlRoot]
    public class FuncGroupsServiceResponse : ServiceResponseBase, IServiceResponse
    {
        /// <summary>
        /// Gets or sets InsufficientRights
        /// </summary>
        public const int InsufficientRights = -1;

        /// <summary>
        /// Initializes a new instance of the <see cref="FuncGroupsServiceResponse"/> class.
        /// </summary>
        public FuncGroupsServiceResponse()
        {
            // Defaults to success, so only failures such as InsufficientRights need setting by the
            // handler.
            Status = 0;
            // This text matches the other responses, and clients may rely on seeing "Success" when
            // Status is 0.
            Message = "Success";
        }

        #region Properties

        /// <summary>
        /// Gets or sets Id
        /// </summary>
        [XmlElement(ElementName = "id", Type = typeof(int))]
        public int Id { get; set; }

        /// <summary>
        /// Gets or sets FuncGroups
        /// </summary>
        [XmlElement(ElementName = "item", Type = typeof(FuncGroup))]
        public List<FuncGroup> FuncGroups { get; set; }

        /// <summary>
        /// Gets or sets FuncGroupItems
        /// </summary>
        [XmlElement(ElementName = "funcgroupitem", Type = typeof(FuncGroupItem))]
        public List<FuncGroupItem> FuncGroupItems { get; set; }

        #endregion
    }
}
