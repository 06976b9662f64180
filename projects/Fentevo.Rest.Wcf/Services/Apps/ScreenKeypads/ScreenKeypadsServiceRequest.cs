namespace Fentevo.Rest.Services.Apps.ScreenKeypads
{
    using System.Collections.Generic;
    using System.Xml.Serialization;
    using PelmeRia;
    using Fentevo.Domain;
    using Fentevo.FentevoLib.Definitions;

    /// <summary> Web service request class for screenkeypad </summary>
    [XmlRoot("screen_keypads_request")]
    public class ScreenKeypadsServiceRequest
    {
        /// <summary> Id of the screenkeypad </summary>
        [XmlAttribute("id")]
        public int Id { get; set; }

        /// <summary> Name/Description of the screenkeypad </summary>
        [XmlAttribute("name")]
        public string Name { get; set; }

        /// <summary> Resolution of the screenkeypad </summary>
        [XmlAttribute("displayres")]
        public ScreenResoluton DisplayRes { get; set; }
        
        /// <summary> List of buttons on the screenkeypad </summary>
        [XmlElement("button")] 
        public List<ScrKeypadButton> Buttons { get; set; }

        /// <summary> List of keypad images to be attached on save </summary>
        [XmlArray] 
        public List<FileContainer> KeypadImages = new List<FileContainer>();

        /// <summary> List of keypad sounds to be attached on save </summary>
        [XmlArray] 
        public List<FileContainer> KeypadSounds = new List<FileContainer>();
    }
}
