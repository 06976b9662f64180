/*
 * Deserializes an absence-certificate cancellation whose root element, named after the class, lies
 * in the ZZZS namespace, and exposes the cancelled certificate's number.
 */
using System.IO;
using System.Xml.Serialization;

namespace Fentevo.eVem.DTO
{
    [XmlRoot(Namespace = "http://zzzs.si/b2b/onl/0001/DataTypes/ONLComplexDataType")]
    public class StornoPotrdilaOZadrzanostiOdDela
    {
        /// <summary>
        /// Matches the root name XmlRoot takes from the class when no ElementName is set, so both
        /// follow a rename.
        /// </summary>
        public static string RootElementName = typeof(StornoPotrdilaOZadrzanostiOdDela).Name;

        [XmlElement(ElementName = "Podatki", Namespace = "")]
        public PodatkiStorno Podatki {  get; set; }

        [XmlIgnore]
        public long StevilkaPotrdilaOZadrzanostiOdDela
        {
            // Throws NullReferenceException when Podatki is missing from the document.
            get { return Podatki.StevilkaPotrdilaOZadrzanostiOdDela; }
        }

        static XmlSerializer serializer = new XmlSerializer(typeof(StornoPotrdilaOZadrzanostiOdDela));

        /// <summary>
        /// The ref argument must be assigned before the call; on any deserialization exception it
        /// is replaced with null and false is returned.
        /// </summary>
        public static bool TryDeserialize(Stream stream, ref StornoPotrdilaOZadrzanostiOdDela result)
        {
            try
            {
                result = (StornoPotrdilaOZadrzanostiOdDela)serializer.Deserialize(stream);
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
