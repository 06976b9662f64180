namespace Fentevo.Rest.Services.Imports
{
    using System.Collections.Generic;
    using System.Xml.Serialization;

    using Fentevo.Application.Imports;

    /// <summary>
    /// Contains items used in the request of imports service.
    /// </summary>
    [XmlRoot("imports_request")]
    public class ImportServiceRequest
    {
        /// <summary>
        /// Gets/sets the import type of the request
        /// </summary>
        [XmlAttribute("importtype")]
        public DataImport.ImportType ImportType { get; set; }

        /// <summary>
        /// Gets/sets the import format of the request
        /// </summary>
        [XmlAttribute("importformat")]
        public DataImport.ImportFormat ImportFormat { get; set; }

        /// <summary>
        /// Gets/sets the import file(s) of the request
        /// </summary>
        [XmlElement("importfile")]
        public List<string> ImportFiles { get; set; }
    }
}
