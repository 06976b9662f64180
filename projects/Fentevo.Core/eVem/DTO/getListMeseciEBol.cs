/*
 * Holds the XML shapes for asking which months have eBol records, plus the header, filter and
 * error types that the eBol requests and responses in the other files share.
 * getListMeseciEBolReqData is the request; getListMeseciEBolResponseData returns, per year and
 * month, the StRednihEBOL and StPreklicanihEBOL counts. Its Glava header carries UspesnostIzvedbe,
 * whose Napaka can hold an NdmWSErrors tree that GetError flattens into one string.
 * getListMeseciEBolEnvl wraps an already-serialized request string as a CDATA element.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using Fentevo.eVem.DTO;

namespace Fentevo.eVem.DTO
{
    [XmlRoot(ElementName = "getListMeseciEBolReq", Namespace = "http://www.src.si/schemas/evem/ndm/20160107")]
    public class getListMeseciEBolReqData
    {
        [XmlElement]
        public string ms { get; set; }

        [XmlElement]
        public DateTime obdobjeOd { get; set; }

        [XmlElement]
        public DateTime obdobjeDo { get; set; }

        [XmlElement]
        public Vpogledovalec vpogledovalec { get; set; }

        [XmlElement]
        public eBolFilterType filter {  get; set; }

        /// <summary>
        /// Public field, still serialized by XmlSerializer; every request sends 2 unless changed.
        /// </summary>
        [XmlElement]
        public int VerzijaSporocila = 2;
    }

    [XmlRoot]
    public class eBolFilterType
    {
        /// <summary>
        /// Creating poslovneEnote here means a filter is never serialized without it.
        /// </summary>
        public eBolFilterType()
        {
            poslovneEnote = new ();
        }
        [XmlElement]
        public eBolFilterPoslovneEnote poslovneEnote { get; set; }
    }

    public class eBolFilterPoslovneEnote
    {
        /// <summary>
        /// The defaults are vse = true and an empty ms list; an empty list writes no ms elements.
        /// </summary>
        public eBolFilterPoslovneEnote() 
        {
            ms = new List<string>();
            vse = true;
        }
        [XmlElement]
        public bool vse { get; set; }

        [XmlElement]
        public List<string> ms { get; set; }
    }

    public class Glava
    {
        [XmlElement]
        public Sporocilo Sporocilo { get; set; }

        [XmlElement]
        public UspesnostIzvedbe UspesnostIzvedbe { get; set; }
    }

    public class Sporocilo
    {
        /// <summary>
        /// Each header field is qualified by its own namespace, unlike the unqualified Glava that
        /// contains it.
        /// </summary>
        [XmlElement(Namespace = "http://zzzs.si/b2b/nsk/wsGlobalTypes")]
        public long IdSporocila { get; set; }

        [XmlElement(Namespace = "http://zzzs.si/b2b/nsk/wsGlobalTypes")]
        public int VerzijaSporocila { get; set; }

        [XmlElement(Namespace = "http://zzzs.si/b2b/nsk/wsGlobalTypes")]
        public int StatusIzmenjave { get; set; }

        [XmlElement(Namespace = "http://zzzs.si/b2b/nsk/wsGlobalTypes")]
        public int SifraSpletneStoritve { get; set; }

        [XmlElement(Namespace = "http://zzzs.si/b2b/nsk/wsGlobalTypes")]
        public int SifraMetodeSpletneStoritve { get; set; }

        [XmlElement(Namespace = "http://zzzs.si/b2b/nsk/wsGlobalTypes")]
        public DateTime DatumInCas { get; set; }
    }

    public class UspesnostIzvedbe
    {
        [XmlElement]
        public bool VseOk { get; set; }

        /// <summary>
        /// The serializer leaves Napaka null when the element is absent.
        /// </summary>
        [XmlElement]
        public NapakaGlava Napaka { get; set; }
    }

    public class NapakaGlava
    {
        [XmlAttribute]
        public int Id { get; set; }

        [XmlElement]
        public NdmWSErrors NdmWSErrors { get; set; }
    }

    [XmlRoot(ElementName = "GetListMeseciResponse", Namespace = "http://zzzs.si/b2b/nvg/ZzzsEBOLService")]
    public class getListMeseciEBolResponseData
    {
        /// <summary>
        /// Both parts are created up front, so a response missing Glava or Telo still deserializes
        /// with non-null, empty objects.
        /// </summary>
        public getListMeseciEBolResponseData()
        {
            Glava = new Glava();
            Telo = new TeloMeseci();
        }
        [XmlElement(Namespace = "")]
        public Glava Glava { get; set; }

        [XmlElement(ElementName = "Telo", Namespace = "")]
        public TeloMeseci Telo { get; set; }
    }

    public class TeloMeseci
    {
        public TeloMeseci()
        {
            LetoMesec = new List<getListMeseciEBolRespLetoMesec>();
        }
        [XmlElement]
        public List<getListMeseciEBolRespLetoMesec> LetoMesec { get; set; }
    }
    
    public class getListMeseciEBolRespLetoMesec
    {
        public getListMeseciEBolRespLetoMesec()
        {
            // Created up front, so Mesec is never null when the element is missing.
            Mesec = new getListMeseciEBolRespMesec();
        }
        [XmlElement]
        public int Leto { get; set; }

        [XmlElement]
        public getListMeseciEBolRespMesec Mesec { get; set; }

        /// <summary>
        /// The element names spell EBol while the properties spell EBOL.
        /// </summary>
        [XmlElement("StRednihEBol")]
        public int StRednihEBOL { get; set; }

        [XmlElement("StPreklicanihEBol")]
        public int StPreklicanihEBOL { get; set; }
    }

    public class getListMeseciEBolRespMesec
    {
        [XmlText]
        public string Mesec {  get; set; }

        /// <summary>
        /// The month's number comes from the Id attribute and its text from the element content.
        /// </summary>
        [XmlAttribute("Id")]
        public int MesecNum { get; set; }
    }

    [XmlRoot]
    public class getListMeseciEBolEnvl
    {
        public getListMeseciEBolEnvl() { }
        /// <summary>
        /// Takes the request XML already serialized as a string; that string is not written
        /// directly because it is XmlIgnore.
        /// </summary>
        public getListMeseciEBolEnvl(string d) 
        {
            getListMeseciEBolReq = d;
        }

        [XmlIgnore]
        public string getListMeseciEBolReq { get; set; }

        /// <summary>
        /// Each serialization builds a fresh CDATA node from the stored string, so markup inside it
        /// is written as-is instead of being entity-escaped. The setter discards its input, so
        /// deserializing an envelope leaves getListMeseciEBolReq null.
        /// </summary>
        [XmlElement]
        public XmlCDataSection getListMeseciEBolReqCDATA
        {
            get
            {
                // The throwaway XmlDocument only serves as the factory that CreateCDataSection
                // needs.
                XmlDocument doc = new XmlDocument();
                XmlCDataSection CDataSection = doc.CreateCDataSection(this.getListMeseciEBolReq);
                return CDataSection;
            }
            set { } //just here to complete the property and let the serializer work
        }
    }

    [XmlRoot(Namespace ="http://www.src.si/schemas/evem/ndm/20160107")]
    public class NdmWSErrors
    {
        /// <summary>
        /// The lists start empty, so absent error elements leave empty lists rather than null, and
        /// GetError's ForEach still runs.
        /// </summary>
        public NdmWSErrors()
        {
            ZzzsErrors = new List<NdmZZZSErrors>();
            ValidationErrors = new List<NdmValidationErrors>();
        }
        [XmlAttribute]
        public int wsErrorId {  get; set; }

        [XmlElement]
        public string opis {  get; set; }
        [XmlElement]
        public string opisDetail {  get; set; }
        [XmlElement(ElementName = "zzzs-errors")]
        public List<NdmZZZSErrors> ZzzsErrors { get; set; }
        [XmlElement(ElementName = "validation-errors")]
        public List<NdmValidationErrors> ValidationErrors { get; set; }
        
        /// <summary>
        /// Only wsErrorId, opis and the ZZZS error groups are included; opisDetail and
        /// ValidationErrors are left out. With id 5, opis "x" and one group 7 holding error a/b/c,
        /// the result is "(5) x(7) " plus a newline and "(a) b, Ukrep: c" plus another newline,
        /// with no separator before the first group.
        /// </summary>
        public string GetError()
        {
            string errorText = "("+wsErrorId.ToString()+") "+opis;
            ZzzsErrors.ForEach(e => errorText += e.ToString());
            return errorText;
        }
    }

    public class NdmZZZSErrors
    {
        public NdmZZZSErrors() { 
            Error = new List<NdmZZZSErrorInfo>(); 
        }
        [XmlAttribute]
        public int wsErrorId { get; set; }
        [XmlElement(ElementName = "error")]
        public List<NdmZZZSErrorInfo> Error { get; set; }

        /// <summary>
        /// Writes the group id on its own line and then each error on a separate line.
        /// </summary>
        public override string ToString()
        {
            string errorText = "(" + wsErrorId.ToString() + ") " + Environment.NewLine;
            Error.ForEach(e =>{errorText += e.ToString() + Environment.NewLine;});
            return errorText;
        }
    }

    public class NdmZZZSErrorInfo
    {
        [XmlAttribute]
        public string id { get; set; }
        [XmlElement]
        public string opis { get; set; }
        [XmlElement]
        public string ukrep { get; set; }
        public override string ToString()
        {
            return $"({id}) {opis}, Ukrep: {ukrep}"; 
        }
    }

    public class NdmValidationErrors
    {
        [XmlElement(ElementName = "error")]
        public List<NdmValidationError> Error { get; set; }
    }

    public class NdmValidationError
    {
        [XmlAttribute]
        public string key { get; set; }

        /// <summary>
        /// The @ only escapes the C# identifier, so the XML attribute is named field.
        /// </summary>
        [XmlAttribute]
        public string @field { get; set; }
    }
}
