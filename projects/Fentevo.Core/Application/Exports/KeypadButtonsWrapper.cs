/*
 * Wraps a list of keypad buttons so XML serialization writes a KeypadButtons root with one
 * KeypadButton element per item.
 */
using Fentevo.Domain;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Fentevo.Application.Exports
{
    [XmlRoot("KeypadButtons")]
    public class KeypadButtonsWrapper
    {
        public KeypadButtonsWrapper()
        {
            // Starts with an empty list rather than null, so items can be added straight away.
            listKeypadButtons = new List<KeypadButton>();
        }

        [XmlElement("KeypadButton")]
        public List<KeypadButton> listKeypadButtons { get; set; }
    }
}
