/*
 * Reads the XML text of the eBOL service's answers into their response DTOs through XmlSerializer.
 * The three public methods differ only in the target type and share one generic reader, which
 * returns success as a bool and hands back the object through ref.
 */
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using Fentevo.eVem.DTO;

namespace Fentevo.eVem
{
    /// <summary>
    /// Reads the eBOL web service's answers (the SOAP body's text) into their DTOs.
    /// </summary>
    public static class eVemUtil
    {
        public static bool DeserializeListMeseciResponse(string xml, ref getListMeseciEBolResponseData response) => Deserialize(xml, ref response);

        public static bool DeserializeListEBolResponse(string xml, ref getListEBolResponse response) => Deserialize(xml, ref response);

        public static bool DeserializeGetEBolReponse(string xml, ref GetEbolResponse response) => Deserialize(xml, ref response);

        private static bool Deserialize<T>(string xml, ref T result) where T : class
        {
            if (string.IsNullOrWhiteSpace(xml))
                return false;
            try
            {
                using StringReader reader = new StringReader(xml);
                using XmlReader xmlReader = XmlReader.Create(reader, new XmlReaderSettings() { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null });
                result = new XmlSerializer(typeof(T)).Deserialize(xmlReader) as T;
                return result != null;
            }
            catch (InvalidOperationException)
            {
                // XmlSerializer reports malformed or mismatched XML as InvalidOperationException;
                // the caller gets false and result keeps its previous value.
                return false;
            }
        }
    }
}
