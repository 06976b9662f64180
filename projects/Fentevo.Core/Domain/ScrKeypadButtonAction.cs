/*
 * One action attached to a keypad button, serialized as an action element inside a button and
 * stored as its own row. Clone is a plain memberwise copy, which is enough because every member is
 * an int.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.ComponentModel.DataAnnotations;
using System.Xml.Serialization;
using Fentevo.DomainMapper;
using Fentevo.FentevoLib.Definitions;
using PelmeRia;      


namespace Fentevo.Domain
{
    [XmlRoot("ScrKeypadButtonAction")]
    [DBTable]
    public class ScrKeypadButtonAction : FentevoObject
    {
		
		[XmlAttribute("parent")]
        [Property]
        public int Parent { get; set;}

        [XmlAttribute("position")]
        [Property]
        public int Position { get; set;}

        [XmlAttribute("location")]
        [Property]
        public int Location { get; set;}

        [XmlAttribute("keycode")]
        [Property]
        public int KeyCode { get; set;}

        [XmlAttribute("btnfunction")]
        [Property]
        public int BtnFunction { get; set;}

        /// <summary>
        /// No name is given, so the XML attribute is called MacroId.
        /// </summary>
        [XmlAttribute]
        [Property]
        public int MacroId { get; set; }

        public ScrKeypadButtonAction Clone()
        {
            ScrKeypadButtonAction a = (ScrKeypadButtonAction)MemberwiseClone();
            return a;
        }
    }
}
