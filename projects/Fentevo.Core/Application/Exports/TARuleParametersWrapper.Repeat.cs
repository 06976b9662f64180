/*
 * XML envelope for TARuleParameter records: a TARuleParameters root with one param element per
 * entry directly beneath it. The list starts empty.
 */
using Fentevo.Domain;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Fentevo.Application.Exports
{
    [XmlRoot("TARuleParameters")]
    public class TARuleParametersWrapper
    {
        public TARuleParametersWrapper()
        {
            listTARuleParameters = new List<TARuleParameter>();
        }

        [XmlElement("param")]
        public List<TARuleParameter> listTARuleParameters { get; set; }
    }
}
