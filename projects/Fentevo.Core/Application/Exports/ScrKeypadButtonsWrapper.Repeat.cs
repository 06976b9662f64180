/*
 * XML envelope for ScrKeypadButton records: a ScrKeypadButtons root with one ScrKeypadButton child
 * per item and no inner list element. The list starts empty.
 */
using Fentevo.Domain;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Fentevo.Application.Exports
{
    [XmlRoot("ScrKeypadButtons")]
    public class ScrKeypadButtonsWrapper
    {
        public ScrKeypadButtonsWrapper()
        {
            listScrKeypadButtons = new List<ScrKeypadButton>();
        }

        [XmlElement("ScrKeypadButton")]
        public List<ScrKeypadButton> listScrKeypadButtons { get; set; }
    }
}
