/*
 * XML envelope for Reader records: a Readers root with one reader element per item. The list is
 * initialised empty.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Fentevo.Application.Exports
{
    [XmlRoot("Readers")]
    public class ReadersWrapper
    {
        public ReadersWrapper()
        {
            listReader = new List<Fentevo.Domain.Reader>();
        }

        [XmlElement("reader")]
        public List<Fentevo.Domain.Reader> listReader { get; set; }
    }
}
