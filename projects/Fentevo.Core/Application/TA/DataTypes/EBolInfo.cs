/*
 * Holds a user document's id, start and end dates, and its document and processing statuses as XML
 * attributes on one element. It has no constructor logic, so callers set every property
 * themselves.
 */
using Fentevo.Domain;
using Fentevo.FentevoLib.Definitions;
using System;
using System.Xml.Serialization;

namespace Fentevo.Application.TA.DataTypes
{
    public class EBolInfo
    {
        [XmlAttribute]
        public int UserDocumentId { get; set; }

        [XmlAttribute]
        public DateTime DateStart { get; set; }

        [XmlAttribute]
        public DateTime DateEnd { get; set; }

        [XmlAttribute]
        public UserDocumentStatus Status { get; set; }

        [XmlAttribute]
        public UserDocumentProcessingStatus ProcessingStatus { get; set; }
    }
}
