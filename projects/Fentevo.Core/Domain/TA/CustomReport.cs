using Fentevo.DomainMapper;
using System.Xml.Serialization;

namespace Fentevo.Domain.TA
{
    /// <summary>
    /// Represents a custom report (DomainMapper object).
    /// </summary>
    [XmlRootAttribute("customreport")]
    [DBTable()]
    public class CustomReport : FentevoObject
    {
        /// <summary>
        /// Name of custom report.
        /// </summary>
        [XmlAttribute("name")]
        [Property()]
        public string Name { get; set; }

        /// <summary>
        /// Admin id of the report owner.
        /// </summary>
        [XmlAttribute("ownerid")]
        [Property()]
        public int OwnerId { get; set; }

        /// <summary>
        /// Admin name of the report owner.
        /// </summary>
        [XmlAttribute("ownername")]
        public string OwnerName
        {
            // Derived on each read from the administrator cache, not stored; the owner id is the
            // only persisted link.
            get
            {
                // An empty name is returned when the owner is not found.
                string ret = "";
                // GetIfSet is expected to return null when no administrator with this id is
                // present.
                Administrator a = FentevoObjectCollection<Administrator>.GetIfSet(OwnerId);
                // Built as "Lastname Name", e.g. "Smith John".
                if (a != null) ret = a.Lastname + " " + a.Name;
                return ret;
            }
            // The setter exists only so XmlSerializer will write the attribute; any incoming value
            // is discarded.
            set
            {
            }
        }

        /// <summary>
        /// Custom report's type.
        /// </summary>
        [XmlAttribute("customreporttype")]
        [Property()]
        public ReporGeneratorType ReportType { get; set; }

        /// <summary>
        /// Report definition.
        /// </summary>
        /// <remarks> It is a serialized report definition that is deserialized  by the web client. </remarks>
        [XmlElement("reportdefinition")]
        [Property(ColumnType = "StringClob")]
        public string ReportDefinition { get; set; }

        /// <summary>
        /// Report template file.
        /// </summary>
        [XmlIgnoreElement]
        [Property(ColumnType = "BinaryBlob")]
        public byte [] TemplateFile { get; set; }

        /// <summary>
        /// Report template file name.
        /// </summary>
        [XmlAttribute]
        [Property()]
        public string TemplateName { get; set; }
    }
}
