/*
 * Turns a Modro absence-from-work certificate in XML into the shared IPotrdiloOZadrzanostiOdDela
 * shape. Most interface members pass straight through to objects already inside Podatki. DateStart
 * and DateEnd combine the full-time and reduced-hours periods through DateTimeUtils.Min and Max.
 * IsValid() checks the nested objects that DateFirst, DateStart, DateEnd and RazlogZadrzanosti
 * read, and the date-overlap overloads rely on those checks having passed. TryDeserialize uses one
 * shared static XmlSerializer and reports failure only through its return value.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;
using Fentevo.FentevoLib.Utils;

namespace Fentevo.eVem.DTO
{
    /// <summary>
    /// The root element name differs from the class name and is repeated in RootElementName, so the
    /// two must change together.
    /// </summary>
    [XmlRoot(ElementName = "PotrdiloOZadrzanostiOdDela", Namespace = "http://zzzs.si/b2b/nbo/0001/DataTypes/nboModriDataType")]
    public class PotrdiloOZadrzanostiOdDelaModro : IPotrdiloOZadrzanostiOdDela
    {
        [XmlElement(ElementName = "Podatki", Namespace = "")]
        public PodatkiPotrdiloModro Podatki { get; set; }

        /// <summary>
        /// Here the signature is a sibling of Podatki at root level, not nested inside it as in the
        /// donation certificate.
        /// </summary>
        [XmlElement(Namespace = "http://www.w3.org/2000/09/xmldsig#")]
        public Signature Signature { get; set; }

        [XmlIgnore]
        public long StevilkaPotrdilaOZadrzanostiOdDela { get => Podatki.StevilkaPotrdilaOZadrzanostiOdDela; }

        [XmlIgnore]
        public string ZZZSStevilka { get => Podatki.ZavarovanaOseba.ZZZSStevilka; }

        [XmlIgnore]
        public DateTime DateFirst { get => Podatki.PrviDanZadrzanosti.DatumPrvegaDneZadrzanosti; }

        /// <summary>
        /// The ?. operators turn a missing part into a null entry instead of throwing, but .Value
        /// is read unconditionally; IsValid rejects certificates where both parts are missing.
        /// </summary>
        [XmlIgnore]
        public DateTime DateStart { get => DateTimeUtils.Min(new DateTime?[] { CasZadrzanostiOdDela.ZadrzanostZaPolniDelovniCas?.DatumOd, CasZadrzanostiOdDela.ZadrzanostZaKrajsiDelovniCas?.DatumOd }).Value; }

        [XmlIgnore]
        public DateTime DateEnd { get => DateTimeUtils.Max(new DateTime?[] { CasZadrzanostiOdDela.ZadrzanostZaPolniDelovniCas?.DatumDo, CasZadrzanostiOdDela.ZadrzanostZaKrajsiDelovniCas?.DatumDo }).Value; }

        [XmlIgnore]
        public DateTime DateIssued {  get => Podatki.DatumIzdajePotrdila; }

        [XmlIgnore]
        public PrviDanZadrzanosti PrviDanZadrzanosti { get => Podatki.PrviDanZadrzanosti; }

        [XmlIgnore]
        public CasZadrzanostiOdDela CasZadrzanostiOdDela { get => Podatki.CasZadrzanostiOdDela; }

        [XmlIgnore]
        public RazlogZadrzanostiPotrdilo RazlogZadrzanosti { get => Podatki.RazlogZadrzanosti; }

        [XmlIgnore]
        public PovezanaOsebaZadrzanost PovezanaOseba { get => Podatki.PovezanaOseba; }

        /// <summary>
        /// Not serialized, because XmlSerializer writes only public members; it is carried only
        /// through the Get/Set methods.
        /// </summary>
        private int UserDocumentId;

        public int GetUserDocumentId() => UserDocumentId;
        public void SetUserDocumentId(int userDocumentId) => UserDocumentId = userDocumentId;

        /// <summary>
        /// One serializer instance is shared because constructing an XmlSerializer is costly.
        /// </summary>
        private static XmlSerializer serializer = new XmlSerializer(typeof(PotrdiloOZadrzanostiOdDelaModro));
        public static string RootElementName = "PotrdiloOZadrzanostiOdDela";


        /// <summary>
        /// The checks are ordered so each one guards the dereference in the next, and the fourth
        /// check requires at least one of the two period parts.
        /// </summary>
        public bool IsValid()
        {
            if (Podatki == null)
            {
                return false;
            }
            else if (Podatki.PrviDanZadrzanosti == null)
            {
                return false;
            }
            else if (Podatki.CasZadrzanostiOdDela == null)
            {
                return false;
            }
            else if (Podatki.CasZadrzanostiOdDela.ZadrzanostZaPolniDelovniCas == null && Podatki.CasZadrzanostiOdDela.ZadrzanostZaKrajsiDelovniCas == null)
            {
                return false;
            }
            else if (Podatki.RazlogZadrzanosti == null)
            {
                return false;
            }
            return true;
        }
        public bool IsValid(DateTime date)
        {
            return IsValid(date, date);
        }
        /// <summary>
        /// Inclusive overlap of DateStart..DateEnd with the query range: a certificate covering
        /// 1–10 March matches a 10–15 March query because 10 &gt;= 10 holds.
        /// </summary>
        public bool IsValid(DateTime dateFrom, DateTime dateTo)
        {
            return (DateStart<=dateTo)&&(DateEnd>=dateFrom);
        }
        /// <summary>
        /// Every exception is swallowed without logging and becomes a null result and false; the
        /// stream is left open.
        /// </summary>
        public static bool TryDeserialize(Stream stream, out PotrdiloOZadrzanostiOdDelaModro result)
        {
            try
            {
                result = (PotrdiloOZadrzanostiOdDelaModro)serializer.Deserialize(stream);
                return true;
            }
            catch
            {
                result = null;
                return false;
            }
        }
    }
}
