/*
 * Export reply with a filename element and a url element, plus -1 named StatusGenerateFailed.
 */
using System.Xml.Serialization;

using Fentevo.Rest.Shared.Responses;

namespace Fentevo.Rest.Services.Exports
{
    [XmlRoot("exports_response")]
    public class ExportServiceResponse : ServiceResponseBase
    {
        public const int StatusGenerateFailed = -1;

        public ExportServiceResponse()	{ }

        [XmlElement("filename")]
        public string Filename { get; set; }

        [XmlElement("url")]
        public string url { get; set; }

    }
}
