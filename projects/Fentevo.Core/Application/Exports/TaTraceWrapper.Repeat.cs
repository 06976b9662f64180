/*
 * XML envelope for TaTrace records: a TaTraces root with one flat TaTrace element per item. The
 * list starts empty rather than null.
 */
using Fentevo.Domain;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Fentevo.Application.Exports
{
    [XmlRoot("TaTraces")]
    public class TaTraceWrapper
    {
        public TaTraceWrapper()
        {
            listTaTraces = new List<TaTrace>();
        }

        [XmlElement("TaTrace")]
        public List<TaTrace> listTaTraces { get; set; }
    }
}
