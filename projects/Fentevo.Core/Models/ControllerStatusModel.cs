/*
 * Maps one controller's identity attributes and its readers' statuses to and from XML.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Fentevo.Models
{
    [XmlRoot]
    public class ControllerStatusModel
    {
        /// <summary>
        /// Starts ReaderStatus as an empty list so readers can be added without a null check.
        /// </summary>
        public ControllerStatusModel()
        {
            ReaderStatus = new List<ReaderStatusModel>();
        }

        [XmlAttribute]
        public int ControllerId { get; set; }

        [XmlAttribute]
        public string ControllerName { get; set; }

        [XmlAttribute]
        public string ControllerPlace { get; set; }

        [XmlElement]
        public List<ReaderStatusModel> ReaderStatus { get; set; }
    }

}
