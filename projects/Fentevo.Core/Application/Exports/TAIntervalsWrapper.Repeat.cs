/*
 * XML envelope for TAInterval records: a TAIntervals root with one item element per interval. The
 * list starts empty rather than null.
 */
using Fentevo.Domain;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Fentevo.Application.Exports
{
    [XmlRoot("TAIntervals")]
    public class TAIntervalsWrapper
    {
        public TAIntervalsWrapper()
        {
            listTAIntervals = new List<TAInterval>();
        }

        [XmlElement("item")]
        public List<TAInterval> listTAIntervals { get; set; }
    }
}
