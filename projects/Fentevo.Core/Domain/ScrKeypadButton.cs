/*
 * One button of a keypad screen, carrying geometry, colours, font sizes, text, image and sound
 * names, connection details and level numbers, each mapped to a stored column and, mostly, to a
 * lowercase XML attribute. Its actions are held in a list written as repeated action elements.
 * Clone gives an independent copy: scalar values are copied directly and each action is cloned in
 * turn, which ScrKeypad.Clone relies on when it copies a whole keypad.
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
    /// <summary>
    /// This root name only applies when a button is serialized on its own; inside a keypad the
    /// element is named button by ScrKeypad's XmlElement.
    /// </summary>
    [XmlRoot("ScrKeypadButton")]
    [DBTable]
    public class ScrKeypadButton : FentevoObject
    {
		
		/// <summary>
		/// Has no initializer, so it stays null until it is set or read from XML; with XmlElement
		/// and no wrapper, each action appears as its own action element directly inside the
		/// button.
		/// </summary>
		[XmlElement("action")]
		public List<ScrKeypadButtonAction> Actions;

        [XmlAttribute("parent")]
        [Property]
        public int Parent { get; set;}

        [XmlAttribute("fgcolor")]
        [Property]
        public int FGColor { get; set;}

        [XmlAttribute("txtcolor")]
        [Property]
        public int TXTColor { get; set;}

        [XmlAttribute("brdcolor")]
        [Property]
        public int BrdColor { get; set;}

        /// <summary>
        /// ButtonType numbers: 4 is a button that stands for a keypad key (its KeyCode).
        /// </summary>
        public enum Types
        {
            Keypad = 4,
        }

        /// <summary>
        /// Kept as an int rather than Types, so numbers the enum does not name are stored and
        /// serialized unchanged; compare it against (int)Types.Keypad.
        /// </summary>
        [XmlAttribute("buttontype")]
        [Property]
        public int ButtonType { get; set;}

        [XmlAttribute("orientation")]
        [Property]
        public int Orientation { get; set;}

        [XmlAttribute("posx")]
        [Property]
        public int PosX { get; set;}

        [XmlAttribute("posy")]
        [Property]
        public int PosY { get; set;}

        [XmlAttribute("lenx")]
        [Property]
        public int LenX { get; set;}

        [XmlAttribute("leny")]
        [Property]
        public int LenY { get; set;}

        [XmlAttribute("textnum")]
        [Property]
        public int TextNum { get; set;}

        [XmlAttribute("charcode")]
        [Property]
        public int CharCode { get; set;}

        [XmlAttribute("keycode")]
        [Property]
        public int KeyCode { get; set;}

        [XmlAttribute("txtoffsetx")]
        [Property]
        public int TxtOffsetX { get; set;}

        [XmlAttribute("txtoffsety")]
        [Property]
        public int TxtOffsetY { get; set;}

        [XmlAttribute("btnfunction")]
        [Property]
        public int BtnFunction { get; set;}

        [XmlAttribute("fontpixelsx")]
        [Property]
        public int FontPixelsX { get; set;}

        [XmlAttribute("fontpixelsy")]
        [Property]
        public int FontPixelsY { get; set;}

        [XmlAttribute("fontthikness")]
        [Property]
        public int FontThikness { get; set;}

        [XmlAttribute("charspacing")]
        [Property]
        public int CharSpacing { get; set;}

        [XmlAttribute("newkeypadlevel")]
        [Property]
        public int NewKeypadLevel { get; set;}

        [XmlAttribute("keypadlevel")]
        [Property]
        public int KeypadLevel { get; set;}

        [XmlAttribute("eventnumber")]
        [Property]
        public int EventNumber { get; set;}

        [XmlAttribute("charspacingx")]
        [Property]
        public int CharSpacingX { get; set;}

        [XmlAttribute("charspacingy")]
        [Property]
        public int CharSpacingY { get; set;}

        [XmlAttribute("connectiontype")]
        [Property]
        public int ConnectionType { get; set;}

        [XmlAttribute("connectionnumber")]
        [Property]
        public int ConnectionNumber { get; set;}

        [XmlAttribute("portnumber")]
        [Property]
        public int PortNumber { get; set;}

        [XmlAttribute("ipaddress")]
        [Property]
        public string IPAddress { get; set;}

        /// <summary>
        /// The only string written as a child element rather than an attribute, so the button text
        /// is element content in the XML.
        /// </summary>
        [XmlElement("buttontext")]
        [Property]
        public string ButtonText { get; set;}

        [XmlAttribute("imagename")]
        [Property]
        public string ImageName { get; set;}

        [XmlAttribute("soundname")]
        [Property]
        public string SoundName { get; set;}

        /// <summary>
        /// The XML name is "dimagename" and the stored name is given by column as "DImageName",
        /// while the C# name is ImageAName; renaming any one of them breaks the matching on that
        /// side.
        /// </summary>
        [XmlAttribute("dimagename")]
        [Property(column: "DImageName")]
        public string ImageAName { get; set;}

        [XmlAttribute("position")]
        [Property]
        public int Position { get; set;}

        /// <summary>
        /// XmlSerializer writes bool attributes such as border, transparent and Hide as true or
        /// false.
        /// </summary>
        [XmlAttribute("border")]
        [Property]
        public bool Border { get; set;}

        [XmlAttribute("highlightcolor")]
        [Property]
        public int HighlightColor { get; set;}

        [XmlAttribute("statuscolor")]
        [Property]
        public int StatusColor { get; set;}

        [XmlAttribute("passivecolor")]
        [Property]
        public int PassiveColor { get; set;}

        [XmlAttribute("filenumber")]
        [Property]
        public int FileNumber { get; set;}

        [XmlAttribute("lowerlimit")]
        [Property]
        public int LowerLimit { get; set;}

        [XmlAttribute("upperlimit")]
        [Property]
        public int UpperLimit { get; set;}

        [XmlAttribute("transparent")]
        [Property]
        public bool Transparent { get; set;}

        /// <summary>
        /// From here on the attributes give no name, so XmlSerializer uses the C# names MacroId,
        /// Hide, OutputNumber, ImageBName and ImageCName as attribute names; renaming them changes
        /// the XML.
        /// </summary>
        [XmlAttribute]
        [Property]
        public int MacroId { get; set; }

        [XmlAttribute]
        [Property]
        public bool Hide { get; set; }

        [XmlAttribute]
        [Property]
        public int OutputNumber { get; set; }

        [XmlAttribute]
        [Property]
        public string ImageBName { get; set; }

        [XmlAttribute]
        [Property]
        public string ImageCName { get; set; }

        /// <summary>
        /// MemberwiseClone copies every value and string reference; Actions is then replaced, so
        /// the copy and the source share neither the list nor its action objects.
        /// </summary>
        public ScrKeypadButton Clone()
        {
            ScrKeypadButton b = (ScrKeypadButton)MemberwiseClone();
            b.Actions = Actions.Select(a => a.Clone()).ToList();
            return b;
        }
    }
}
