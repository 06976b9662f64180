/*
 * Reads an XML absence-from-work certificate, whose root sits in the ZZZS namespace and whose
 * payload is an unqualified Podatki element, into an object graph via a shared XmlSerializer. The
 * root class adds read-only shortcuts into Podatki, a structural check and a date-overlap check,
 * plus a document id that the XML does not carry. The shortcuts dereference Podatki and its
 * branches without null checks, so IsValid() should succeed before DateStart, DateEnd or the
 * overlap check are used. The remaining classes mirror nested elements, with codes held in sifra
 * attributes and four types mapping signature-method elements.
 */
using System;
using System.Xml.Serialization;
using System.IO;
using Fentevo.FentevoLib.Utils;

namespace Fentevo.eVem.DTO
{
    // Zeleno potrdilo predstavlja ujemajoče se VLM potrdilo z dopolnilno prilogo - vklopljena invalidska komisija.
    [XmlRoot(ElementName = "PotrdiloOZadrzanostiOdDela", Namespace = "http://zzzs.si/b2b/onl/0001/DataTypes/ONLComplexDataType")]
    public class PotrdiloOZadrzanostiOdDelaZeleno : IPotrdiloOZadrzanostiOdDela
    {
        /// <summary>
        /// Holds the same string as the ElementName in the XmlRoot attribute above, so the two must
        /// change together.
        /// </summary>
        public static string RootElementName = "PotrdiloOZadrzanostiOdDela";

        /// <summary>
        /// An empty Namespace puts the Podatki element outside the root namespace; a Podatki
        /// element qualified with the ZZZS namespace would be skipped as unknown, leaving this
        /// property null.
        /// </summary>
        [XmlElement(ElementName = "Podatki", Namespace = "")]
        public PodatkiPotrdiloZeleno Podatki { get; set; }

        /// <summary>
        /// Like the other XmlIgnore shortcuts here, it reads straight through Podatki and throws
        /// NullReferenceException when a branch it touches is missing; IsValid() covers every
        /// branch they read except ZavarovanaOseba, which ZZZSStevilka uses.
        /// </summary>
        [XmlIgnore]
        public long StevilkaPotrdilaOZadrzanostiOdDela
        {
            get { return Podatki.StevilkaPotrdilaOZadrzanostiOdDela; }
        }

        [XmlIgnore]
        public string ZZZSStevilka
        {
            get { return Podatki.ZavarovanaOseba.ZZZSStevilka; }
        }

        [XmlIgnore]
        public DateTime DateFirst
        {
            get { return Podatki.PrviDanZadrzanosti.DatumPrvegaDneZadrzanosti; }
        }

        [XmlIgnore]
        public DateTime DateStart
        {
            // Both period starts are passed to DateTimeUtils.Min as nullable values through ?.,
            // since either period may be absent; .Value throws InvalidOperationException if the
            // result is null.
            get { return DateTimeUtils.Min(CasZadrzanostiOdDela.ZadrzanostZaPolniDelovniCas?.DatumOd, CasZadrzanostiOdDela.ZadrzanostZaKrajsiDelovniCas?.DatumOd).Value; }
        }

        [XmlIgnore]
        public DateTime DateEnd
        {
            // Same pattern as DateStart for the period ends, using DateTimeUtils.Max and the same
            // .Value unwrap.
            get { return DateTimeUtils.Max(CasZadrzanostiOdDela.ZadrzanostZaPolniDelovniCas?.DatumDo, CasZadrzanostiOdDela.ZadrzanostZaKrajsiDelovniCas?.DatumDo).Value; }
        }

        [XmlIgnore]
        public DateTime DateIssued
        {
            get { return Podatki.DatumIzdajePotrdila; }
        }

        [XmlIgnore]
        public PrviDanZadrzanosti PrviDanZadrzanosti
        {
            get { return Podatki.PrviDanZadrzanosti; }
        }

        [XmlIgnore]
        public CasZadrzanostiOdDela CasZadrzanostiOdDela
        {
            get { return Podatki.CasZadrzanostiOdDela; }
        }

        [XmlIgnore]
        public RazlogZadrzanostiPotrdilo RazlogZadrzanosti
        {
            get { return Podatki.RazlogZadrzanosti; }
        }

        [XmlIgnore]
        public PovezanaOsebaZadrzanost PovezanaOseba
        {
            get { return Podatki.PovezanaOseba; }
        }

        /// <summary>
        /// A private field is not mapped by XmlSerializer, so it is never read from or written to
        /// XML and stays 0 after deserialization until SetUserDocumentId assigns it.
        /// </summary>
        private int UserDocumentId;

        public int GetUserDocumentId() => UserDocumentId;

        public void SetUserDocumentId(int userDocumentId) => UserDocumentId = userDocumentId;

        /// <summary>
        /// Checks only that the branches exist, not their values.
        /// </summary>
        public bool IsValid()
        {
            if (Podatki == null) return false;
            if (Podatki.PrviDanZadrzanosti == null) return false;
            if (Podatki.CasZadrzanostiOdDela == null) return false;
            // Requires at least one of the two periods, because DateStart and DateEnd have nothing
            // to work from when both are null; a certificate with only a shorter-hours period
            // still passes.
            if (Podatki.CasZadrzanostiOdDela.ZadrzanostZaPolniDelovniCas == null && Podatki.CasZadrzanostiOdDela.ZadrzanostZaKrajsiDelovniCas == null) return false;
            if (Podatki.RazlogZadrzanosti == null) return false;
            return true;
        }

        /// <summary>
        /// A single day is checked as the range from that day to itself.
        /// </summary>
        public bool IsValid(DateTime date) => IsValid(date, date);

        public bool IsValid(DateTime dateFrom, DateTime dateTo)
        {
            // Inclusive overlap test: with DateStart day 3 and DateEnd day 10, a query for days 10
            // to 12 matches because 3 <= 12 and 10 >= 10, while days 11 to 12 fail the second
            // test.
            return DateStart <= dateTo && DateEnd >= dateFrom;
        }

        /// <summary>
        /// Built once per type and reused by every TryDeserialize call, since constructing an
        /// XmlSerializer builds the mapping for the whole class graph.
        /// </summary>
        static XmlSerializer serializer = new XmlSerializer(typeof(PotrdiloOZadrzanostiOdDelaZeleno));

        /// <summary>
        /// Any exception from Deserialize is caught: malformed XML, another root name or namespace,
        /// or text that will not parse into an int, long, double, bool or DateTime member. It then
        /// sets result to null and returns false; the stream is read from its current position and
        /// is not disposed here.
        /// </summary>
        public static bool TryDeserialize(Stream stream, out PotrdiloOZadrzanostiOdDelaZeleno result)
        {
            try
            {
                result = (PotrdiloOZadrzanostiOdDelaZeleno)serializer.Deserialize(stream);
                return true;
            }
            catch
            {
                result = null;
                return false;
            }
        }
    }

    /// <summary>
    /// A missing element leaves a reference member null and a long or DateTime member at its
    /// default, so absence of a value-type field cannot be told from a zero or DateTime.MinValue
    /// value.
    /// </summary>
    [XmlRoot]
    public class PodatkiPotrdiloZeleno
    {
        //Id vsebine v posamezni poslani datoteki, atribut Id ne ponavlja vrednosti v eni poslani datoteki
        [XmlAttribute("id")]
        public string id { get; set; }
        //Stevilka Potrdila O Zadrzanosti Od Dela
        [XmlElement]
        public long StevilkaPotrdilaOZadrzanostiOdDela { get; set; }
        //Kategorija Invalidnosti
        [XmlElement]
        public KategorijaInvalidnosti KategorijaInvalidnosti { get; set; }
        //Izvajalec
        [XmlElement]
        public Izvajalec Izvajalec { get; set; }
        //Zdravnik
        [XmlElement]
        public Zdravnik Zdravnik { get; set; }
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
        //Odlocba
        [XmlElement]
        public Odlocba Odlocba { get; set; }
        //Komisija
        [XmlElement]
        public NapotitevNaInvalidskoKomisijo NapotitevNaInvalidskoKomisijo { get; set; }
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
        //Signature
        [XmlElement(Namespace = "http://www.w3.org/2000/09/xmldsig#")]
        public Signature Signature { get; set; }
    }

    /// <summary>
    /// The code is a string attribute, so leading zeros and non-numeric codes survive, unlike the
    /// int-typed sifra wrappers below.
    /// </summary>
    [XmlRoot]
    public class KategorijaInvalidnosti
    {
        //Sifra Kategorije Invalidnosti
        [XmlAttribute("sifra")]
        public string sifra { get; set; }
    }

    [XmlRoot]
    public class Izvajalec
    {
        //Zzzs Stevilka
        [XmlElement]
        public string ZZZSStevilka { get; set; }
        //Rizzdz Stevilka
        [XmlElement]
        public string RIZDDZStevilka { get; set; }
        //Naziv Izvajalca
        [XmlElement]
        public string NazivIzvajalca { get; set; }
    }

    [XmlRoot]
    public class Zdravnik
    {
        //Rizzdz Stevilka
        [XmlElement]
        public string RIZDDZStevilka { get; set; }
        //Sifra Vrste Zdravnika
        [XmlElement]
        public SifraVrsteZdravnika SifraVrsteZdravnika { get; set; }
        //Ime Oebe
        [XmlElement]
        public ImeOsebe ImeZdravnika { get; set; }
    }

    [XmlRoot]
    public class SifraVrsteZdravnika
    {
        //Sifra Vrste Zdravnika
        [XmlAttribute("sifra")]
        public string sifra { get; set; }
    }

    /// <summary>
    /// DatumRojstva is a non-nullable DateTime, so a missing element leaves DateTime.MinValue
    /// rather than null.
    /// </summary>
    [XmlRoot]
    public class ZavarovanaOseba
    {
        //Zzzs Stevilka
        [XmlElement]
        public string ZZZSStevilka { get; set; }
        //Sifra Zavarovalne Podlage Iz OZZ
        [XmlElement]
        public SifraZavarovalnePodlageIzOZZ SifraZavarovalnePodlageIzOZZ { get; set; }
        //Sifra Izpostave Lokacije Zaposlitve
        [XmlElement]
        public SifraIzpostaveLokacijeZaposlitve SifraIzpostaveLokacijeZaposlitve { get; set; }
        //Ime Osebe
        [XmlElement]
        public ImeOsebe ImeOsebe { get; set; }
        //Datum Rojstva
        [XmlElement]
        public DateTime DatumRojstva { get; set; }
    }

    [XmlRoot]
    public class SifraZavarovalnePodlageIzOZZ
    {
        //Sifra Zavarovalne Podlage Iz OZZ
        [XmlAttribute("sifra")]
        public string sifra { get; set; }
    }

    [XmlRoot]
    public class SifraIzpostaveLokacijeZaposlitve
    {
        /// <summary>
        /// Typed as int, so a non-numeric sifra makes Deserialize throw and TryDeserialize return
        /// false, and leading zeros are not kept.
        /// </summary>
        [XmlAttribute("sifra")]
        public int sifra { get; set; }
    }

    /// <summary>
    /// Up to two given names and two surnames arrive separately, each pair with an optional joining
    /// string that Ime and Priimek apply.
    /// </summary>
    [XmlRoot]
    public class ImeOsebe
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
        /// <summary>
        /// If Ime2 is empty the result is Ime1, itself possibly null or empty. If only Ime1 is
        /// empty it is Ime2. Otherwise the names are joined by a space when ImeVezaj is empty, or
        /// by ImeVezaj: "A", "B" and "-" give "A-B".
        /// </summary>
        [XmlIgnore]
        public string Ime
        {
            get
            {
                if (string.IsNullOrEmpty(Ime2)) return Ime1;
                if (string.IsNullOrEmpty(Ime1)) return Ime2;
                if (string.IsNullOrEmpty(ImeVezaj)) return Ime1 + " " + Ime2;
                return Ime1 + ImeVezaj + Ime2;
            }
        }
        /// <summary>
        /// Same rule applied to the surname parts, so Priimek1 "C" and Priimek2 "D" with no
        /// PriimekVezaj give "C D".
        /// </summary>
        [XmlIgnore]
        public string Priimek
        {
            get
            {
                if (string.IsNullOrEmpty(Priimek2)) return Priimek1;
                if (string.IsNullOrEmpty(Priimek1)) return Priimek2;
                if (string.IsNullOrEmpty(PriimekVezaj)) return Priimek1 + " " + Priimek2;
                return Priimek1 + PriimekVezaj + Priimek2;
            }
        }
    }

    [XmlRoot]
    public class PovezanaOsebaZadrzanost
    {
        [XmlElement]
        public SifraVrstePovezaneOsebe SifraVrstePovezaneOsebe { get; set; }
        [XmlElement]
        public ImeOsebe ImeOsebe { get; set; }
        [XmlElement]
        public DateTime DatumRojstva { get; set; }
    }

    [XmlRoot]
    public class SifraVrstePovezaneOsebe
    {
        /// <summary>
        /// Int-typed like the other numeric sifra attributes, with the same parse-failure
        /// behaviour.
        /// </summary>
        [XmlAttribute("sifra")]
        public int sifra { get; set; }
    }

    [XmlRoot]
    public class PrviDanZadrzanosti
    {
        [XmlElement]
        public DateTime DatumPrvegaDneZadrzanosti { get; set; }
        /// <summary>
        /// Stays null when no earlier period is given, while the first-day date above falls back to
        /// DateTime.MinValue and is what DateFirst returns.
        /// </summary>
        [XmlElement]
        public DatumskoObdobje PrejsnjaZadrzanostRecidiv { get; set; }
    }

    /// <summary>
    /// Each flag is parsed as XML boolean text, so true, false, 1 and 0 are accepted; a missing
    /// element reads as false.
    /// </summary>
    [XmlRoot]
    public class ZadnjiDanZadrzanosti
    {
        [XmlElement]
        public bool ZaDiagnozo { get; set; }
        [XmlElement]
        public bool ZaRazlog { get; set; }
        [XmlElement]
        public bool ZaPlacnika { get; set; }
    }

    [XmlRoot]
    public class Zavezanec
    {
        [XmlElement]
        public string RegistrskaStevilka { get; set; }
        [XmlElement]
        public long ZaporednaStevilkaPotrdila { get; set; }
        [XmlElement]
        public string NazivZavezanca { get; set; }
        [XmlElement]
        public SifraDejavnosti SifraDejavnosti { get; set; }
    }

    [XmlRoot]
    public class SifraDejavnosti
    {
        [XmlAttribute]
        public string sifra { get; set; }
    }

    [XmlRoot]
    public class Odlocba
    {
        [XmlElement]
        public string StevilkaOdlocbe { get; set; }
        [XmlElement]
        public SifraIzdajatelja SifraIzdajatelja { get; set; }
        [XmlElement]
        public DateTime DatumZadrzanostiPoOdlocbiDo { get; set; }
    }

    /// <summary>
    /// The attribute takes the property's name, so it binds to an XML attribute spelled sifta.
    /// </summary>
    [XmlRoot]
    public class SifraIzdajatelja
    {
        //Sifra Izdajatelja
        [XmlAttribute]
        public string sifta { get; set; }
    }

    [XmlRoot]
    public class NapotitevNaInvalidskoKomisijo
    {
        [XmlElement]
        public DateTime DatumNapotitve { get; set; }
        [XmlElement]
        public bool OznakaZakljuckaPostopkaInvalidskeKomisije { get; set; }
    }

    /// <summary>
    /// The daily hours are doubles, so fractional values such as 3.5 parse; the two periods are
    /// what IsValid(), DateStart and DateEnd inspect.
    /// </summary>
    [XmlRoot]
    public class CasZadrzanostiOdDela
    {
        [XmlElement]
        public DatumskoObdobje ZadrzanostZaPolniDelovniCas { get; set; }
        [XmlElement]
        public DatumskoObdobje ZadrzanostZaKrajsiDelovniCas { get; set; }
        [XmlElement]
        public double SteviloUrDelovneObveznostiNaDan { get; set; }
        [XmlElement]
        public double SteviloUrZadrzanostiNaDan { get; set; }
    }

    /// <summary>
    /// A missing DatumOd or DatumDo element becomes DateTime.MinValue.
    /// </summary>
    [XmlRoot]
    public class DatumskoObdobje
    {
        [XmlElement]
        public DateTime DatumOd { get; set; }
        [XmlElement]
        public DateTime DatumDo { get; set; }
    }

    [XmlRoot]
    public class RazlogZadrzanostiPotrdilo
    {
        //Sifra razloga za zadrzanost
        [XmlElement]
        public SifraRazlogaZadrzanosti SifraRazlogaZadrzanosti { get; set; }
        [XmlElement]
        public DateTime DatumPrvegaDneZadrzanostiZaRazlog { get; set; }
    }

    [XmlRoot]
    public class SifraRazlogaZadrzanosti
    {
        //Sifra razloga za zadrzanost
        [XmlAttribute("sifra")]
        public int sifra { get; set; }
    }

    /// <summary>
    /// Maps only the Algorithm attribute of a signature-method element in the XML digital signature
    /// namespace; SignatureMethod, Transform and DigestMethod repeat the same shape.
    /// </summary>
    [XmlRoot(Namespace = "http://www.w3.org/2000/09/xmldsig#")]
    public class CanonicalizationMethod
    {
        [XmlAttribute("Algorithm")]
        public string Algorithm { get; set; }
    }

    [XmlRoot(Namespace = "http://www.w3.org/2000/09/xmldsig#")]
    public class SignatureMethod
    {
        [XmlAttribute("Algorithm")]
        public string Algorithm { get; set; }
    }

    [XmlRoot(Namespace = "http://www.w3.org/2000/09/xmldsig#")]
    public class Transform
    {
        [XmlAttribute("Algorithm")]
        public string Algorithm { get; set; }
    }

    [XmlRoot(Namespace = "http://www.w3.org/2000/09/xmldsig#")]
    public class DigestMethod
    {
        [XmlAttribute("Algorithm")]
        public string Algorithm { get; set; }
    }
}
