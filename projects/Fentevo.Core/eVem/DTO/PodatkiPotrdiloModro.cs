using System;
using System.Xml.Serialization;

namespace Fentevo.eVem.DTO
{
    /// <summary>
    /// Payload of a sick-leave certificate without the extra attachment; each member maps to the
    /// XML element of the same name, so renaming a property changes what is read from the file.
    /// </summary>
    public class PodatkiPotrdiloModro
    {
        //Id vsebine v posamezni poslani datoteki, atribut Id ne ponavlja vrednosti v eni poslani datoteki
        [XmlAttribute("id")]
        public string id { get; set; }
        //Stevilka Potrdila O Zadrzanosti Od Dela
        [XmlElement]
        public long StevilkaPotrdilaOZadrzanostiOdDela { get; set; }
        //Zavarovana Oseba
        [XmlElement]
        public ZavarovanaOseba ZavarovanaOseba { get; set; }
        //Povezana Oseba
        [XmlElement]
        public PovezanaOsebaZadrzanost PovezanaOseba { get; set; }
        //Prvi Dan Zadrzanosti
        [XmlElement]
        public PrviDanZadrzanosti PrviDanZadrzanosti { get; set; }
        //Zadnji Dan Zadrzanosti
        [XmlElement]
        public ZadnjiDanZadrzanosti ZadnjiDanZadrzanosti { get; set; }
        //Zavezanec
        [XmlElement]
        public Zavezanec Zavezanec { get; set; }
        //Cas Zadrzanosti Od Dela
        [XmlElement]
        public CasZadrzanostiOdDela CasZadrzanostiOdDela { get; set; }
        //Razlog Za Zadrzanost
        [XmlElement]
        public RazlogZadrzanostiPotrdilo RazlogZadrzanosti { get; set; }
        //Datum Izdaje Potrdila
        [XmlElement]
        public DateTime DatumIzdajePotrdila { get; set; }
        //Kraj Izdaje Potrdila
        [XmlElement]
        public string KrajIzdajePotrdila { get; set; }
        //Podpisnik
        [XmlElement]
        public string Podpisnik { get; set; }
    }
}
