/*
 * Carries a keypad button request in XML: an id, a key code, a button text and a list of per-entry
 * button texts.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Fentevo.Rest.Services.Timetables
{
    using Domain;
    [XmlRoot("keypadbuttonrequest")]
    public class KeypadButtonRequest
    {
        [XmlElement("id")]
        public Int32 Id { get; set; }
        [XmlElement("keycode")]
        public Int32 KeyCode { get; set; }
        [XmlElement("buttontext")]
        public String ButtonText { get; set; }

        /// <summary>
        /// An unnamed XmlElement uses the property name, so each entry arrives as a repeated
        /// KeypadButtonTexts element with no wrapper.
        /// </summary>
        [XmlElement()]
        public List<KeypadButtonText> KeypadButtonTexts { get; set; }

    }
}
