/*
 * XML-mapped date range; DatumOd and DatumDo stay DateTime.MinValue when their elements are
 * absent.
 */
using System;
using System.Xml.Serialization;

namespace Fentevo.eVem.DTO
{
    [XmlRoot]
    public class ZadrzanostZaPolniDelovniCas
    {
        [XmlElement]
        public DateTime DatumOd { get; set; }
        [XmlElement]
        public DateTime DatumDo { get; set; }
    }
}
