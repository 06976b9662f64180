/*
 * Wraps TARuleParameter items, each written as a param element under a TARuleParameters root; the
 * constructor ensures a non-null list.
 */
using Fentevo.Domain;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Fentevo.Application.Exports
{
  [XmlRoot("TARuleParameters")]
  public class TARuleParametersWrapper
  {
    [XmlElement("param")]
    public List<TARuleParameter> listTARuleParameters { get; set; }

    public TARuleParametersWrapper()
    {
      listTARuleParameters = new List<TARuleParameter>();
    }
  }
}
