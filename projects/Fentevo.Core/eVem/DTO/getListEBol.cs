/*
 * Defines the XML shapes for paging through eBol records over a period. getListEbolRequest carries
 * the page number stran, period bounds, a year/month selector, the viewer and a filter. Its
 * constructor creates the nested objects, so callers only set scalar values. getListEBolResponse
 * returns the page count SteviloStrani next to BolniskiListi, whose entries combine the insured
 * person, a linked person and the Zadrzanost dates, hours and reason. BolniskiList parses its
 * one-character type the same way EBOL does.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using Fentevo.eVem.DTO;

namespace Fentevo.eVem.DTO
{
    [XmlRoot("getListEBolReq", Namespace = "http://www.src.si/schemas/evem/ndm/20160107")]
    public class getListEbolRequest
    {
        /// <summary>
        /// Creating the nested objects here means a fresh request always serializes letoMesec,
        /// vpogledovalec and a filter whose poslovneEnote has vse set to true and no ms entries.
        /// </summary>
        public getListEbolRequest()
        {
            LetoMesec = new();
            vpogledovalec = new();
            filter = new();
        }
        [XmlElement]
        public int stran { get; set; }

        [XmlElement]
        public string ms { get; set; }

        /// <summary>
        /// XmlSerializer writes DateTime as an xs:dateTime value, time of day included.
        /// </summary>
        [XmlElement]
        public DateTime obdobjeOd { get; set; }

        [XmlElement]
        public DateTime obdobjeDo { get; set; }

        [XmlElement("letoMesec")]
        public getListEbolLetoMesec LetoMesec { get; set; }

        [XmlElement]
        public Vpogledovalec vpogledovalec { get; set; }

        [XmlElement]
        public eBolFilterType filter { get; set; }

        /// <summary>
        /// Public field, serialized like the properties; it defaults to 2.
        /// </summary>
        [XmlElement]
        public int VerzijaSporocila = 2;
    }

    public class getListEbolLetoMesec
    {
        /// <summary>
        /// An unset year or month is written as 0, because both are plain ints.
        /// </summary>
        [XmlElement("leto")]
        public int Leto { get; set; }

        [XmlElement("mesec")]
        public int Mesec { get; set; }
    }

    [XmlRoot(ElementName = "GetListEBOLResponse", Namespace = "http://zzzs.si/b2b/nvg/ZzzsEBOLService")]
    public class getListEBolResponse
    {
        [XmlElement(Namespace = "")]
        public Glava Glava { get; set; }

        [XmlElement("Telo", Namespace = "")]
        public TeloListEBol Telo { get; set; }
    }

    public class TeloListEBol
    {
        /// <summary>
        /// Page count for the query, read together with the stran value sent in the request.
        /// </summary>
        [XmlElement]
        public int SteviloStrani { get; set; }

        [XmlElement]
        public BolniskiListi BolniskiListi { get; set; }
    }

    public class BolniskiListi
    {
        /// <summary>
        /// An absent BolniskiListi element leaves this property null, because this class has no
        /// constructor to create it.
        /// </summary>
        [XmlElement]
        public List<BolniskiList> BolniskiList { get; set; }
    }
    public class BolniskiList
    {
        [XmlAttribute]
        public long Id { get; set; }

        [XmlAttribute]
        public int OznakaBolniskegaLista { get; set; }

        [XmlAttribute]
        public string VrstaBolniskegaLista { get; set; }

        [XmlElement]
        public Zavarovanec Zavarovanec { get; set; }

        [XmlElement]
        public PovezanaOsebaListEBol PovezanaOseba { get; set; }

        [XmlElement]
        public Zadrzanost Zadrzanost { get; set; }

        /// <summary>
        /// Same parsing as EBOL: one character, whose code must be a defined VrstaBolniskegaLista
        /// value, or else an exception is thrown.
        /// </summary>
        public VrstaBolniskegaLista GetVrstaBolniskegaLista()
        {
            char parsed = char.Parse(VrstaBolniskegaLista);
            if (Enum.IsDefined(typeof(VrstaBolniskegaLista), (int)parsed))
                return (VrstaBolniskegaLista)parsed;
            throw new Exception($"Unable to parse VrstaBolniskegaLista: '{VrstaBolniskegaLista}'");
        }
    }

    public class Zavarovanec
    {
        [XmlElement]
        public string Emso { get; set; }

        [XmlElement]
        public string ZzzsStevilka { get; set; }

        [XmlElement]
        public string Ime1 { get; set; }

        [XmlElement]
        public string Ime2 { get; set; }

        [XmlElement]
        public string VezajIme { get; set; }

        [XmlElement]
        public string Priimek1 { get; set; }

        [XmlElement]
        public string Priimek2 { get; set; }

        [XmlElement]
        public string VezajPriimek { get; set; }
    }

    public class PovezanaOsebaListEBol
    {
        /// <summary>
        /// The XML element is DtRojstva, bound to DatumRojstva.
        /// </summary>
        [XmlElement("DtRojstva")]
        public DateTime DatumRojstva { get; set; }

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

        [XmlElement]
        public VrstaPovezaneOsebe VrstaPovezaneOsebe { get; set; }
    }

    /// <summary>
    /// Reads an element such as VrstaPovezaneOsebe with an Id attribute and text content into the
    /// two properties.
    /// </summary>
    public class VrstaPovezaneOsebe
    {
        [XmlAttribute]
        public int Id { get; set; }

        [XmlText]
        public string Text { get; set; }

    }

    /// <summary>
    /// All the dates are non-nullable, so any element missing from the XML stays at
    /// DateTime.MinValue rather than null.
    /// </summary>
    public class Zadrzanost
    {
        [XmlElement]
        public DateTime Dt1DanZadrzanosti { get; set; }

        [XmlElement]
        public DateTime Dt1DanZadrzanostiZaRazlog { get; set; }

        [XmlElement]
        public DateTime DtZadrzanostiPolniOd { get; set; }

        [XmlElement]
        public DateTime DtZadrzanostiPolniDo { get; set; }

        [XmlElement]
        public DateTime DtZadrzanostiKrajsiOd { get; set; }

        [XmlElement]
        public DateTime DtZadrzanostiKrajsiDo { get; set; }

        [XmlElement]
        public DateTime DtRecidivOd { get; set; }

        [XmlElement]
        public DateTime DtRecidivDo { get; set; }

        /// <summary>
        /// Hours are doubles, so fractional values are kept.
        /// </summary>
        [XmlElement]
        public double StUrDolzanDelati { get; set; }

        [XmlElement]
        public double StUrZadrzan { get; set; }

        [XmlElement]
        public RazlogZadrzanostiListEBol RazlogZadrzanosti { get; set; }

        [XmlElement]
        public string SifraZavarovalnePodlage { get; set; }
    }

    /// <summary>
    /// The reason comes back both as a numeric Id attribute and as its element text.
    /// </summary>
    public class RazlogZadrzanostiListEBol
    {
        [XmlAttribute]
        public int Id { get; set; }

        [XmlText]
        public string Text { get; set; }
    }

}
