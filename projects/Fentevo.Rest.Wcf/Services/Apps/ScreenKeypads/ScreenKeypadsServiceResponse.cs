namespace Fentevo.Rest.Services.Apps.ScreenKeypads
{
    using System.Collections.Generic;
    using Fentevo.Domain;
    using Fentevo.Rest.Shared.Responses;
    using System.Xml.Serialization;

    /// <summary> Web service response class for screenkeypad </summary>
    [XmlRoot]
    public class ScreenKeypadsServiceResponse : ServiceResponseBase
    {
        /// <summary>
        /// Const values are compiled into referencing assemblies, so renumbering these codes takes
        /// effect for callers only after they are rebuilt.
        /// </summary>
        public const int StatusSuccess = 0;
        public const int StatusMissingLicense = 1;
        public const int StatusScreenKeypadCannotBeDeleted = 2;
        public const int InsufficientRights = 3;
        public const int StatusExportFailed = 4;
        public const int StatusImportFailed = 5;

        /// <summary> Constructor </summary>
        public ScreenKeypadsServiceResponse()
        {
            // A new response reports success until Status and Message are set otherwise.
            Status = StatusSuccess;
            Message = "Success";
        }

        /// <summary> List of available keypads </summary>
        [XmlElement("keypad")]
        public List<ScrKeypad> ScreenKeypads { get; set; }

        /// <summary> List of lockers </summary>
        [XmlElement("lockers")]
        public List<string> Lockers { get; set; }

    }
}
