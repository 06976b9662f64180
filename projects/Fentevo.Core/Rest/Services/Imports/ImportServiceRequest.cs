namespace Fentevo.Rest.Services.Imports
{
    using System.Collections.Generic;

    using Fentevo.FentevoLib.Definitions;

    using System.Xml.Serialization;


    /// <summary>
    /// Message describes API request for time and attendance import
    /// </summary>
    [XmlRoot(ElementName = "imports_request")]
    public class ImportServiceRequest
    {
        /// <summary>
        /// Gets or sets ImportType
        /// </summary>
        [XmlAttribute(AttributeName = "importtype")]
        public ImportType ImportType { get; set; }

        /// <summary>
        /// Gets or sets ImportFormat
        /// </summary>
        [XmlAttribute(AttributeName = "importformat")]
        public ImportFormat ImportFormat { get; set; }

        /// <summary>
        /// Gets or sets ImportFiles
        /// </summary>
        [XmlElement(ElementName = "importfile", DataType = "string")]
        public List<string> ImportFiles { get; set; }
    }
}
