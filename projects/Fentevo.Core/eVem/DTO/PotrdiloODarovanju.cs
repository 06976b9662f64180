/*
 * Turns a blood-donation certificate in XML into the shared IPotrdiloOZadrzanostiOdDela shape.
 * TryDeserialize fills Podatki and its nested objects through one static XmlSerializer. Every
 * other public member is XmlIgnore and is rebuilt from Podatki on each read, so nothing is cached.
 * Those getters dereference Podatki and its nested objects without null checks, so callers run
 * IsValid() first. The date overloads of IsValid then test whether DateStart..DateEnd overlaps a
 * given range.
 */
using System;
using System.IO;
using System.Xml.Serialization;

namespace Fentevo.eVem.DTO
{
    [XmlRoot(Namespace = "http://zzzs.si/b2b/onl/0001/DataTypes/ONLComplexDataType")]
    public class PotrdiloODarovanjuKrvi : IPotrdiloOZadrzanostiOdDela
    {
        /// <summary>
        /// An empty namespace makes Podatki and everything under it unqualified, while the root
        /// itself stays in the XmlRoot namespace.
        /// </summary>
        [XmlElement(Namespace = "")]
        public PodatkiPotrdiloODarovanju Podatki { get; set; }

        [XmlIgnore]
        public PovezanaOsebaZadrzanost PovezanaOseba { get => null; }

        [XmlIgnore]
        public RazlogZadrzanostiPotrdilo RazlogZadrzanosti
        {
            // Each read builds a new reason object whose first day for the reason is DateFirst,
            // which is the period's DatumOd.
            get => new()
            {
                SifraRazlogaZadrzanosti = Podatki.SifraRazlogaZadrzanosti,
                DatumPrvegaDneZadrzanostiZaRazlog = DateFirst
            };
        }

        [XmlIgnore]
        public CasZadrzanostiOdDela CasZadrzanostiOdDela
        {
            get
            {
                // The single donation period is reported as full working-time absence; the
                // reduced-hours part is left unset.
                return new CasZadrzanostiOdDela()
                {
                    ZadrzanostZaPolniDelovniCas = Podatki.CasZadrzanostiOdDela
                };
            }
        }
        
        /// <summary>
        /// XmlSerializer writes only public members, so this id never reaches the XML and is
        /// carried only through the Get/Set methods below.
        /// </summary>
        private int UserDocumentId;

        public int GetUserDocumentId() => UserDocumentId;
        public void SetUserDocumentId(int userDocumentId) => UserDocumentId = userDocumentId;
        [XmlIgnore]
        public long StevilkaPotrdilaOZadrzanostiOdDela { get => Podatki.StevilkaPotrdilaODarovanjuKrvi; }
        [XmlIgnore]
        public string ZZZSStevilka { get => Podatki.ZavarovanaOseba.ZZZSStevilka; }
        /// <summary>
        /// DateFirst and DateStart both read the same DatumOd.
        /// </summary>
        [XmlIgnore]
        public DateTime DateFirst { get => Podatki.CasZadrzanostiOdDela.DatumOd; }
        [XmlIgnore]
        public DateTime DateStart { get => Podatki.CasZadrzanostiOdDela.DatumOd; }
        [XmlIgnore]
        public DateTime DateEnd { get => Podatki.CasZadrzanostiOdDela.DatumDo; }
        [XmlIgnore]
        public DateTime DateIssued { get => Podatki.DatumIzdajePotrdila; }
        [XmlIgnore]
        public PrviDanZadrzanosti PrviDanZadrzanosti
        {
            get => new()
            {
                DatumPrvegaDneZadrzanosti = DateFirst
            };
        }

        /// <summary>
        /// Building an XmlSerializer is costly, so one instance per type is kept for all
        /// TryDeserialize calls.
        /// </summary>
        private static XmlSerializer serializer = new XmlSerializer(typeof(PotrdiloODarovanjuKrvi));
        /// <summary>
        /// XmlRoot sets no ElementName, so the root element name is the class name.
        /// </summary>
        public static string RootElementName = typeof(PotrdiloODarovanjuKrvi).Name;

        /// <summary>
        /// Checks run in order so each one guards the dereference in the next; any reason code
        /// other than sifra 12 is rejected.
        /// </summary>
        public bool IsValid()
        {
            if (Podatki == null)
            {
                return false;
            }
            else if (Podatki.CasZadrzanostiOdDela == null)
            {
                return false;
            }
            else if (Podatki.SifraRazlogaZadrzanosti == null || Podatki.SifraRazlogaZadrzanosti.sifra != 12)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Passing the same date as both bounds is true when the date falls inside the inclusive
        /// period.
        /// </summary>
        public bool IsValid(DateTime date)
        {
            return IsValid(date, date);
        }
        /// <summary>
        /// Inclusive overlap: for a certificate covering 3–5 March, a query of 5–10 March gives 3
        /// &lt;= 10 and 5 &gt;= 5, so true; a query of 6–10 March fails because 5 &gt;= 6 is false.
        /// </summary>
        public bool IsValid(DateTime dateFrom, DateTime dateTo)
        {
            return (DateStart <= dateTo) && (DateEnd >= dateFrom);
        }
        /// <summary>
        /// Reads from the stream's current position and leaves the stream open; any exception is
        /// printed to the console and turned into a null result and false.
        /// </summary>
        public static bool TryDeserialize(Stream stream, out PotrdiloODarovanjuKrvi result)
        {
            try
            {
                result = (PotrdiloODarovanjuKrvi)serializer.Deserialize(stream);
                return true;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
                result = null;
                return false;
            }
        }
    }

    /// <summary>
    /// The certificate payload; CasZadrzanostiOdDela, SifraRazlogaZadrzanosti and ZavarovanaOseba
    /// feed the wrapper's derived properties.
    /// </summary>
    [XmlRoot]
    public class PodatkiPotrdiloODarovanju
    {
        [XmlAttribute]
        public string id { get; set; }
        [XmlElement]
        public long StevilkaPotrdilaODarovanjuKrvi { get; set; }
        [XmlElement]
        public Izvajalec Izvajalec { get; set; }
        [XmlElement]
        public ZdravstveniDelavec ZdravstveniDelavec { get; set; }
        [XmlElement]
        public ZavarovanaOseba ZavarovanaOseba { get; set; }
        [XmlElement]
        public Zavezanec Zavezanec { get; set; }
        [XmlElement]
        public DatumskoObdobje CasZadrzanostiOdDela { get; set; }
        [XmlElement]
        public SifraRazlogaZadrzanosti SifraRazlogaZadrzanosti { get; set; }
        [XmlElement]
        public DateTime DatumIzdajePotrdila { get; set; }
        /// <summary>
        /// The signature sits inside Podatki, in the XML Signature namespace.
        /// </summary>
        [XmlElement(Namespace = "http://www.w3.org/2000/09/xmldsig#")]
        public Signature Signature { get; set; }
    }

    [XmlRoot]
    public class ZdravstveniDelavec
    {
        [XmlElement]
        public string RIZDDZStevilka { get; set; }
        [XmlElement]
        public ImeOsebe ImeZdravstvenegaDelavca { get; set; }
    }
}
