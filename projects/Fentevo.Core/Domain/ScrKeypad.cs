/*
 * A keypad screen layout that serializes to XML as a keypad element holding repeated button
 * elements, image and sound file arrays and system GUIDs, and is also mapped to a table by its
 * name and display resolution. Clone produces a reusable copy: buttons are deep-copied through
 * their own Clone, while file lists and GUIDs start empty and the system flag starts false.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.ComponentModel.DataAnnotations.Schema;
using System.ComponentModel.DataAnnotations;
using System.Xml.Serialization;
using Fentevo.DomainMapper;
using Fentevo.FentevoLib.Definitions;
using PelmeRia;      
using Fentevo.Domain.Shared;

namespace Fentevo.Domain
{
    [XmlRoot("keypad")]
    [DBTable]
    public class ScrKeypad : FentevoObject
    {
		
		[XmlElement("button")]
		public List<ScrKeypadButton> Buttons;

        [XmlArray]
        [XmlArrayItem("KeypadImage")]
        public List<FileContainer> KeypadImages = new List<FileContainer>();

        [XmlArray]
        [XmlArrayItem("KeypadSound")]
        public List<FileContainer> KeypadSounds = new List<FileContainer>();

        [XmlAttribute("keypadname")]
        [Property]
        public string KeypadName { get; set; }

        [XmlAttribute("displayres")]
        [Property]
        public ScreenResoluton DisplayRes { get; set; }

        [XmlAttribute]
        public bool IsSystem = false;

        [XmlArray]
        [XmlArrayItem("SystemGUID")]
        public List<string> SystemGUIDs = new List<string>();

        public ScrKeypad Clone()
        {
            // MemberwiseClone copies field values, so every list field would still point at the
            // source's list until it is reassigned below.
            ScrKeypad s = (ScrKeypad)MemberwiseClone();
            s.Buttons = Buttons.Select(b => b.Clone()).ToList();
            // images and  sounds will not be cloned
            s.KeypadImages = new List<FileContainer>();
            s.KeypadSounds = new List<FileContainer>();
            // A copy is never a system keypad, even when the source is one.
            s.IsSystem = false;
            // clear SystemGUIDs
            s.SystemGUIDs = new List<string>();
            return s;
        }
    }
}
