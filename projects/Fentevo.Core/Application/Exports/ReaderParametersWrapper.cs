/*
 * XML envelope for ReaderParameter records: a ReaderParameters root with one param element per
 * entry directly beneath it. The list starts empty.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Fentevo.Application.Exports
{
    [XmlRoot("ReaderParameters")]
    public class ReaderParametersWrapper
    {
        public ReaderParametersWrapper()
        {
            listReaderParameters = new List<Fentevo.Domain.ReaderParameter>();
        }

        [XmlElement("param")]
        public List<Fentevo.Domain.ReaderParameter> listReaderParameters { get; set; }
    }
}
