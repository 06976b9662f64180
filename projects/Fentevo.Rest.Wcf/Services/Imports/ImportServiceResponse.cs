namespace Fentevo.Rest.Services.Imports
{
    using System.Xml.Serialization;

    using Fentevo.Rest.Shared.Responses;

    /// <summary>
    /// Contains items used in the return for imports service.
    /// </summary>
    [XmlRoot("imports_response")]
    public class ImportServiceResponse : ServiceResponseBase
    {
        /// <summary>
        /// Defines response status as "import generation failed".
        /// </summary>
        public const int StatusGenerateFailed = -1;

        /// <summary>
        /// Defines response status as "session is not valid".
        /// </summary>
        public const int StatusInvalidSession = -2;
    }
}
