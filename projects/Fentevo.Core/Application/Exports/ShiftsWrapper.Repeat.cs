/*
 * XML envelope for Shift records: a Shifts root with one shifts element per item. The list starts
 * empty.
 */
using Fentevo.Domain.TA;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Fentevo.Application.Exports
{
    [XmlRoot("Shifts")]
    public class ShiftsWrapper
    {
        public ShiftsWrapper()
        {
            listShifts = new List<Shift>();
        }

        [XmlElement("shifts")]
        public List<Shift> listShifts { get; set; }
    }
}
