/*
 * XML envelope for View records: a Views root with one view element per item. The list starts
 * empty.
 */
using Fentevo.Domain;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Fentevo.Application.Exports
{
    [XmlRoot("Views")]
    public class ViewsWrapper
    {
        public ViewsWrapper()
        {
            listViews = new List<View>();
        }

        [XmlElement("view")]
        public List<View> listViews { get; set; }
    }
}
