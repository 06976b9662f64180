/*
 * Holds six XML-mapped string parts and combines them into two computed values, Ime and Priimek,
 * which are marked XmlIgnore because they only have getters.
 */
using System.Xml.Serialization;

namespace Fentevo.eVem.DTO
{
    [XmlRoot]
    public class ImeZdravnika
    {
        [XmlElement]
        public string Ime1 { get; set; }
        [XmlElement]
        public string Ime2 { get; set; }
        [XmlElement]
        public string ImeVezaj { get; set; }
        [XmlElement]
        public string Priimek1 { get; set; }
        [XmlElement]
        public string Priimek2 { get; set; }
        [XmlElement]
        public string PriimekVezaj { get; set; }
        [XmlIgnore]
        public string Ime
        {
            get
            {
                // An empty second part returns the first part unchanged, which may be null;
                // otherwise the parts are joined with ImeVezaj, or with a space when it is empty,
                // e.g. "A","B","-" gives "A-B".
                if (string.IsNullOrEmpty(Ime2))
                    return Ime1;
                else if (string.IsNullOrEmpty(Ime1))
                    return Ime2;
                else if (string.IsNullOrEmpty(ImeVezaj))
                    return Ime1 + " " + Ime2;
                else
                    return Ime1 + ImeVezaj + Ime2;
            }
        }
        [XmlIgnore]
        public string Priimek
        {
            get
            {
                // Same rule as Ime, e.g. Priimek1 "X", Priimek2 "Y" and an empty PriimekVezaj give
                // "X Y".
                if (string.IsNullOrEmpty(Priimek2))
                    return Priimek1;
                else if (string.IsNullOrEmpty(Priimek1))
                    return Priimek2;
                else if (string.IsNullOrEmpty(PriimekVezaj))
                    return Priimek1 + " " + Priimek2;
                else
                    return Priimek1 + PriimekVezaj + Priimek2;
            }
        }
    }
}
