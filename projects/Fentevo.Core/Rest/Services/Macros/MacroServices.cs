namespace Fentevo.Rest.Services.Macros
{
    using System;
    using System.Collections.Generic;
    using System.Xml.Serialization;

    using Fentevo.Domain;
    using Fentevo.Rest.Shared.Responses;

    /// <summary>
    /// Message describes API request for GetMacros and SaveMacro
    /// </summary>
    [XmlRoot(ElementName = "macros_request")]
    public class MacrosServiceRequest
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MacrosServiceRequest"/> class.
        /// </summary>
        public MacrosServiceRequest()
        {
        }

        /// <summary>
        /// Gets or sets MacroId
        /// </summary>
        [XmlAttribute(AttributeName = "id")]
        public int MacroId { get; set; }

        /// <summary>
        /// Gets or sets ControllerId
        /// </summary>
        [XmlAttribute(AttributeName = "controllerid")]
        public int ControllerId { get; set; }

        /// <summary>
        /// Gets or sets MacroItem
        /// </summary>
        [XmlElement(ElementName = "item", Type = typeof(Macro))]
        public Macro MacroItem { get; set; }
    }

    /// <summary>
    /// Message describes API answer for GetMacros and SaveMacro
    /// </summary>
    [XmlRoot]
    public class MacrosServiceResponse : ServiceResponseBase, IServiceResponse
    {
        #region Additional status for this operation

        /// <summary>
        /// A positive code here sits alongside the negative InsufficientRights, so check for the
        /// exact constant rather than the sign.
        /// </summary>
        public const int IsSystemMacro = 1;

        public const int InsufficientRights = -1;

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="MacrosServiceResponse"/> class.
        /// </summary>
        public MacrosServiceResponse()
        {
            // Defaults to success; handlers overwrite Status and Message only when a rule such as
            // IsSystemMacro or a rights check fails.
            this.Status = 0;
            this.Message = "Success";
        }

        /// <summary>
        /// Gets or sets Id
        /// </summary>
        [XmlElement(ElementName = "id", Type = typeof(int))]
        public int Id { get; set; }

        /// <summary>
        /// Gets or sets Macros
        /// </summary>
        [XmlElement(ElementName = "item", Type = typeof(Macro))]
        public List<Macro> Macros { get; set; }
    }
}
