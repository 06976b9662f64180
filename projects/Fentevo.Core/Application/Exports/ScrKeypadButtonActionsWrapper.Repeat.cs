/*
 * XML envelope for ScrKeypadButtonAction records: a ScrKeypadButtonActions root with one
 * ScrKeypadButtonAction child per item and no inner list element. The list starts empty.
 */
using Fentevo.Domain;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Fentevo.Application.Exports
{
    [XmlRoot("ScrKeypadButtonActions")]
    public class ScrKeypadButtonActionsWrapper
    {
        public ScrKeypadButtonActionsWrapper()
        {
            listScrKeypadButtonActions = new List<ScrKeypadButtonAction>();
        }

        [XmlElement("ScrKeypadButtonAction")]
        public List<ScrKeypadButtonAction> listScrKeypadButtonActions { get; set; }
    }
}
