using System.Collections.Generic;
using System.Xml.Serialization;

namespace Fentevo.eVem.DTO
{
    /// <summary>
    /// The XML-DSig signature the certificates carry (read with them; its parts use the
    /// CanonicalizationMethod, SignatureMethod, Transform and DigestMethod classes beside it).
    /// </summary>
    [XmlRoot(Namespace = "http://www.w3.org/2000/09/xmldsig#")]
    public class Signature
    {
        [XmlElement]
        public SignedInfo SignedInfo { get; set; }

        [XmlElement]
        public string SignatureValue { get; set; }
    }

    [XmlRoot(Namespace = "http://www.w3.org/2000/09/xmldsig#")]
    public class SignedInfo
    {
        [XmlElement]
        public CanonicalizationMethod CanonicalizationMethod { get; set; }

        [XmlElement]
        public SignatureMethod SignatureMethod { get; set; }

        [XmlElement]
        public SignatureReference Reference { get; set; }
    }

    [XmlRoot(Namespace = "http://www.w3.org/2000/09/xmldsig#")]
    public class SignatureReference
    {
        [XmlAttribute("URI")]
        public string URI { get; set; }

        [XmlArray("Transforms")]
        [XmlArrayItem("Transform")]
        public List<Transform> Transforms { get; set; }

        [XmlElement]
        public DigestMethod DigestMethod { get; set; }

        [XmlElement]
        public string DigestValue { get; set; }
    }

    /// <summary>
    /// Data of a cancelled sick-leave certificate: the number of the certificate it cancels.
    /// </summary>
    [XmlRoot]
    public class PodatkiStorno
    {
        [XmlElement]
        public long StevilkaPotrdilaOZadrzanostiOdDela { get; set; }
    }

    /// <summary>
    /// Data of a cancelled blood-donation certificate: the number of the certificate it cancels.
    /// </summary>
    [XmlRoot]
    public class PodatkiStornoPotrdilaODarovanju
    {
        [XmlElement]
        public long StevilkaPotrdilaODarovanjuKrvi { get; set; }
    }
}
