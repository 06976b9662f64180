/*
 * Deserializes a blood-donation cancellation document whose root element, named after the class,
 * lies in the ZZZS namespace, and exposes its certificate number.
 */
using System.IO;
using System.Xml.Serialization;

namespace Fentevo.eVem.DTO
{
    [XmlRoot(Namespace = "http://zzzs.si/b2b/onl/0001/DataTypes/ONLComplexDataType")]
    public class StornoPotrdilaODarovanjuKrvi
    {
        /// <summary>
        /// Matches the root name XmlRoot takes from the class when no ElementName is set.
        /// </summary>
        public static string RootElementName = typeof(StornoPotrdilaODarovanjuKrvi).Name;

        [XmlElement(ElementName = "Podatki", Namespace = "")]
        public PodatkiStornoPotrdilaODarovanju Podatki { get; set; }

        [XmlIgnore]
        public long StevilkaPotrdilaOZadrzanostiOdDela
        {
            // Reads StevilkaPotrdilaODarovanjuKrvi from Podatki, throwing NullReferenceException
            // when Podatki is absent.
            get { return Podatki.StevilkaPotrdilaODarovanjuKrvi; }
        }

        static XmlSerializer serializer = new XmlSerializer(typeof(StornoPotrdilaODarovanjuKrvi));

        /// <summary>
        /// The ref parameter must be assigned before the call; any exception overwrites it with
        /// null and returns false.
        /// </summary>
        public static bool TryDeserialize(Stream stream, ref StornoPotrdilaODarovanjuKrvi result)
        {
            try
            {
                result = (StornoPotrdilaODarovanjuKrvi)serializer.Deserialize(stream);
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
