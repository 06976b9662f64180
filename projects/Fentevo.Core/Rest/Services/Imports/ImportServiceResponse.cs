/*
 * Serializes an import reply under an imports_response XML root and adds operation-specific
 * negative status codes to the shared response base.
 */
namespace Fentevo.Rest.Services.Imports
{
    using System.Xml.Serialization;

    using Fentevo.Rest.Shared.Responses;

    /// <summary>
    /// Message describes API answer for import
    /// </summary>
    [XmlRoot(ElementName = "imports_response")]
    public class ImportServiceResponse : ServiceResponseBase
    {
        /// <summary>
        /// The codes run from -1 to -6, and each one is distinct within this class.
        /// </summary>
        public const int StatusGenerateFailed = -1;

        public const int StatusInvalidSession = -2;

        public const int StatusInvalidFileName = -3;

        public const int StatusInvalidImportDataFormat = -4;

        public const int UnknownUser = -5;

        public const int UserDoesNotHaveRights = -6;
    }
}
