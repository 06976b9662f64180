/*
 * Defines the XML request and response contracts for fetching individual eBol documents.
 * getEbolRequest names the documents to fetch as id/oznaka pairs in eBolSeznam, together with ms
 * and the viewer. GetEbolResponse wraps a Glava header and a Telo body whose EBOLi list carries
 * each document's attributes and Vsebina text. EBOL.GetVrstaBolniskegaLista turns the
 * one-character type attribute into the VrstaBolniskegaLista enum.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using Fentevo.eVem.DTO;

namespace Fentevo.eVem.DTO
{
    [XmlRoot(ElementName = "getEBolReq", Namespace = "http://www.src.si/schemas/evem/ndm/20160107")]
    public class getEbolRequest
    {
        [XmlElement]
        public string ms { get; set; }

        [XmlElement]
        public eBolSeznam eBolSeznam { get; set; }

        [XmlElement]
        public Vpogledovalec vpogledovalec { get; set; }

        /// <summary>
        /// A public field, which XmlSerializer still writes, so every request sends 2 unless a
        /// caller changes it.
        /// </summary>
        [XmlElement]
        public int VerzijaSporocila = 2;
    }

    public class eBolSeznam
    {
        /// <summary>
        /// The list starts empty so callers can add entries without creating it first.
        /// </summary>
        public eBolSeznam()
        {
            eBol = new List<eBol>();
        }
        [XmlElement]
        public List<eBol> eBol { get; set; }
    }

    public class eBol
    {
        [XmlElement]
        public long id { get; set; }

        [XmlElement]
        public int oznaka { get; set; }
    }

    [XmlRoot(ElementName = "GetEBOLResponse", Namespace = "http://zzzs.si/b2b/nvg/ZzzsEBOLService")]
    public class GetEbolResponse
    {
        /// <summary>
        /// Glava and Telo are unqualified under a namespaced root.
        /// </summary>
        [XmlElement(Namespace = "")]
        public Glava Glava {  get; set; }

        [XmlElement(ElementName = "Telo", Namespace = "")]
        public TeloEbol Telo { get; set; }
    }

    public class TeloEbol
    {
        [XmlElement]
        public EBOLi EBOLi {  get; set; }
    }

    public class EBOLi
    {
        [XmlElement]
        public List<EBOL> EBOL { get; set; }
    }

    public class EBOL
    {
        [XmlAttribute]
        public long Id { get; set; }

        [XmlAttribute]
        public int OznakaBolniskegaLista { get; set; }

        [XmlAttribute]
        public string VrstaBolniskegaLista { get; set; }

        [XmlElement]
        public string Vsebina { get; set; }

        /// <summary>
        /// char.Parse accepts exactly one character and throws on null or on any other length. The
        /// character's code is then checked against the enum: "A" becomes 65 and is returned only
        /// if the enum defines 65, and an undefined code throws with the raw text.
        /// </summary>
        public VrstaBolniskegaLista GetVrstaBolniskegaLista()
        {
            char parsed = char.Parse(VrstaBolniskegaLista);
            if (Enum.IsDefined(typeof(VrstaBolniskegaLista), (int)parsed))
                return (VrstaBolniskegaLista)parsed;
            throw new Exception($"Unable to parse VrstaBolniskegaLista: '{VrstaBolniskegaLista}'");
        }
    }
}
