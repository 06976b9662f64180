/*
 * Holds one fingerprint template of a user, stored through the domain mapper and written as XML.
 * Most fields become lowercase attributes of the "fingertemplate" element. Template and Validator
 * are large text columns marked to stay out of the XML. TemplateStr is the XML element and has no
 * [Property] mark.
 */
using Fentevo.DomainMapper;
using Fentevo.FentevoLib.Definitions;
using PelmeRia;
using System;
using System.Xml.Serialization;

namespace Fentevo.Domain
{
    [XmlRoot("fingertemplate")]
    [DBTable]
    public class FingerTemplate : FentevoObject
    {
        public FingerTemplate() { }

        [XmlAttribute("fingertemplatenumber")]
        [Property]
        public int FingerTemplateNumber { get; set; }

        [XmlAttribute("userid")]
        [Property]
        public int UserId { get; set; }

        [XmlAttribute("finger")]
        [Property]
        public FingerNames Finger { get; set; }

        /// <summary>
        /// Stored as a StringClob column because template text can be longer than an ordinary
        /// string column.
        /// </summary>
        [XmlIgnoreElement]
        [Property(ColumnType = "StringClob")]
        public string Template { get; set; }

        /// <summary>
        /// Has no [Property] mark, so it is carried only in the XML form.
        /// </summary>
        [XmlElement]
        public string TemplateStr { get; set; }
        
        [XmlIgnoreElement]
        [Property]
        public int TemplateSize { get; set; }

        [XmlAttribute("quality")]
        [Property]
        public int Quality { get; set; }

        [XmlAttribute("content")]
        [Property]
        public int Content { get; set; }

        [XmlAttribute("changed")]
        [Property]
        public bool Changed { get; set; }

        [XmlAttribute("validfrom")]
        [Property]
        public DateTime ValidFrom { get; set; }

        [XmlAttribute("validtill")]
        [Property]
        public DateTime ValidTill { get; set; }

        [XmlIgnoreElement]
        [Property(ColumnType = "StringClob")]
        public string Validator { get; set; }

        [XmlAttribute]
        [Property]
        public FingerTemplateType TemplateType { get; set; }
    }
}
