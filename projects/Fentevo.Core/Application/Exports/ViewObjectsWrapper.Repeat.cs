/*
 * XML envelope for ViewObject records: a ViewObjects root with one viewobject element per item
 * directly beneath it. The list starts empty.
 */
using Fentevo.Domain;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Fentevo.Application.Exports
{
    [XmlRoot("ViewObjects")]
    public class ViewObjectsWrapper
    {
        public ViewObjectsWrapper()
        {
            listViewObjects = new List<ViewObject>();
        }

        [XmlElement("viewobject")]
        public List<ViewObject> listViewObjects { get; set; }
    }
}
