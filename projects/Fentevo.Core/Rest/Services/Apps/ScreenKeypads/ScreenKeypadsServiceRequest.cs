/*
 * XML request body describing a screen keypad. The id, name and display resolution are attributes,
 * the buttons are repeated button elements, and there are also lists of image and sound files.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using Fentevo.Domain;
using Fentevo.FentevoLib.Definitions;
using PelmeRia;


namespace Fentevo.Rest.Services.Apps.ScreenKeypads
{
    [XmlRoot("screen_keypads_request")]
    public class ScreenKeypadsServiceRequest
  {
    public ScreenKeypadsServiceRequest() {}

    [XmlAttribute("id")]
    public int Id { get; set; }

    [XmlAttribute("name")]
    public string Name { get; set; }

    [XmlAttribute("displayres")]
    public ScreenResoluton DisplayRes { get; set; }

    [XmlElement("button")]
    public List<ScrKeypadButton> Buttons { get; set; }

    /// <summary>
    /// XmlArray wraps each file list in one element named after the field; both lists start empty,
    /// so callers can add files without a null check.
    /// </summary>
    [XmlArray()]
    public List<Fentevo.FentevoLib.Definitions.FileContainer> KeypadImages = new List<Fentevo.FentevoLib.Definitions.FileContainer>();

    [XmlArray()]
    public List<Fentevo.FentevoLib.Definitions.FileContainer> KeypadSounds = new List<Fentevo.FentevoLib.Definitions.FileContainer>();
  }
}
