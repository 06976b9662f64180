/*
 * Holds fixed codes for the REST services: two enums of status numbers, groups of integer
 * constants that pick licence application and item numbers, aliases for logger message levels, and
 * the response type of a user preference read. eServiceResponseStatus sets its own negative
 * numbers, whereas ServiceStatusValues takes every number from the hardware response constants, so
 * its values move whenever those do. Everything here is a compile-time constant, so assemblies
 * that use these members embed the values and must be rebuilt to see a change.
 */
using Fentevo.Rest.Services.Hardware;

namespace Fentevo.FentevoLibEX
{
    /// <summary>
    /// Status codes of the eBol (eVem) responses: -1 the import failed, -2 an exception (the
    /// changes were rolled back), -3 missing or wrong parameters, -4 no licence, -5 not an admin
    /// or no right, then the document checks.
    /// </summary>
    public enum eServiceResponseStatus
    {
        /// <summary>
        /// Values run from -1 down to -14 with no gaps or repeats, so every number maps back to
        /// exactly one name.
        /// </summary>
        UnknownError = -1,
        ExceptionOccured = -2,
        MissingParameters = -3,
        NoLicense = -4,
        NotAdmin = -5,
        NotFound = -6,
        XMLExceptionOccured = -7,
        Error = -8,
        IsDuplicated = -9,
        EBolUserNotFound = -10,
        SocialSecNumberAlreadyAssignedToSelf = -11,
        SocialSecNumberAlreadyAssignedToUsed = -12,
        ChiefForManager = -13,
        ClientFileNameNotValid = -14,
    }

    /// <summary>
    /// Status codes of the hardware service; each case has the number HardwareServiceResponse and
    /// HardwareFingerprintResponse give it.
    /// </summary>
    public enum ServiceStatusValues
    {
        /// <summary>
        /// Several members below share one number with another member; three take StatusNameEmpty
        /// and three StatusInvalidControllerId, for example. Once only the number is known, these
        /// members can't be told apart, and Enum.ToString may return any of them, whereas
        /// EnumNames.DeclaredName returns the one declared first.
        /// </summary>
        SERVICE_CALL_NO_SUCH_FINGERPRINT = HardwareFingerprintResponse.FingertemplateDoesntExists,
        SERVICE_CALL_FINGERPRINT_EXISTS = HardwareFingerprintResponse.FingertemplateAlreadyExists,
        SERVICE_CALL_INVALID_TYPE_OF_READER = HardwareServiceResponse.StatusInvalidReaderType,
        /// <summary>
        /// For this number, DeclaredName returns SERVICE_CALL_DATA_COMMUNICATION_MISSING_NAME,
        /// since it is declared before the two members that follow it.
        /// </summary>
        SERVICE_CALL_DATA_COMMUNICATION_MISSING_NAME = HardwareServiceResponse.StatusNameEmpty,
        SERVICE_CALL_DATA_CONTROLLER_MISSING_NAME = HardwareServiceResponse.StatusNameEmpty,
        SERVICE_CALL_DATA_READER_MISSING_NAME = HardwareServiceResponse.StatusNameEmpty,
        READER_NO_SUCH_CONTROLLER_FOR_READER_DATA_CREATE = HardwareServiceResponse.StatusParentControlerWrong,
        SERVICE_CALL_INVALID_TYPE_OF_CONTROLLER = HardwareServiceResponse.StatusInvalidControllerType,
        CONTROLLER_NO_SUCH_COMMUNICATION_FOR_CONTROLLER_DATA_CREATE = HardwareServiceResponse.StatusParentCommunicationWrong,
        SERVICE_CALL_INVALID_TYPE_OF_COMMUNICATION = HardwareServiceResponse.StatusInvalidCommunicationType,
        SERVICE_CALL_NO_SUCH_CONTROLLER = HardwareServiceResponse.StatusInvalidControllerId,
        CONTROLLER_NO_SUCH_CONTROLLER_FOR_CONTROLLER_DATA_UPDATE = HardwareServiceResponse.StatusInvalidControllerId,
        CONTROLLER_NO_SUCH_CONTROLLER_IN_PLACE = HardwareServiceResponse.StatusInvalidControllerId,
        READER_NO_SUCH_READER_FOR_READER_DATA_UPDATE = HardwareServiceResponse.StatusInvalidReaderId,
        SERVICE_CALL_INVALID_LOGIN_CREDENTIALS = HardwareServiceResponse.StatusNoDefaultFingerReader,
        SERIVCE_CALL_DATA_COMM_PARAMS_INVALID = HardwareServiceResponse.StatusInvalidCommunicationParameters,
        SERVICE_CALL_DATA_REQUIRED_FIELD_CONTAINS_INVALID_VALUE = HardwareServiceResponse.StatusInvalidCommunicationParameters,
        SERVICE_CALL_INVALID_CONTROLLER_PARAMETERS = HardwareServiceResponse.StatusInvalidControllerParameters,
        SERVICE_CALL_INVALID_CONTROLLER_ADDRESS = HardwareServiceResponse.StatusInvalidControllerParameters,
        SERVICE_CALL_INVALID_READER_PARAMETERS = HardwareServiceResponse.StatusInvalidReaderParameters,
        SERVICE_CALL_INVALID_INPUT_PARAM = HardwareServiceResponse.StatusInvalidReaderParameters,
        SERVICE_CALL_CONTROLLER_ADDRESS_IN_USE = HardwareServiceResponse.StatusControllerAddressIsInUse,
        SERVICE_CALL_DATA_PASSAGE_NUMBER_IN_USE = HardwareServiceResponse.StatusReaderNumberIsInUse,
        SERVICE_CALL_INSUFFICIENT_RIGHTS = HardwareServiceResponse.InsufficientRights,
        COMM_PROP_SETTNG_V7_ON_V9_CONTROLLER = HardwareServiceResponse.V7ControllerOnV9Comm,
        COMM_PROP_SETTNG_V9PLUS_ON_V7_CONTROLLER = HardwareServiceResponse.V7ControllerOnV9Comm,
        SERVICE_CALL_CAPTURE_ONLY_ONE = HardwareServiceResponse.StatusFingerEnrollStarted,
    }

    /// <summary>
    /// The licence (application, module) of the special items: front desk and lunch.
    /// </summary>
    public static class SpecialItemsCodes
    {
        /// <summary>
        /// Module and DefaultCode give the application number and the item number for the front
        /// desk item.
        /// </summary>
        public static class FrontDesk
        {
            public const int Module = Fentevo.FentevoLib.Utils.FentevoApplicationNumber.CodeksAddons;
            public const int DefaultCode = Fentevo.FentevoLib.Utils.FentevoAddonsNumber.CodeksAddonFrontDesk;
        }

        /// <summary>
        /// Lunch sits under a different application number than the front desk item, so its
        /// DefaultCode comes from FentevoAppsNumber, not FentevoAddonsNumber.
        /// </summary>
        public static class Lunch
        {
            public const int Module = Fentevo.FentevoLib.Utils.FentevoApplicationNumber.CodeksApps;
            public const int DefaultCode = Fentevo.FentevoLib.Utils.FentevoAppsNumber.CodeksLunch;
        }
    }

    /// <summary>
    /// The screen keypad editor application's licence.
    /// </summary>
    public static class ProductTypes
    {
        /// <summary>
        /// CMS takes the same application number as SpecialItemsCodes.Lunch.Module, so the two
        /// values compare equal.
        /// </summary>
        public const int CMS = Fentevo.FentevoLib.Utils.FentevoApplicationNumber.CodeksApps;
    }

    public static class ProductID
    {
        /// <summary>
        /// Codecs is an item number from FentevoAppsNumber, the same table that Lunch.DefaultCode
        /// comes from.
        /// </summary>
        public const int Codecs = Fentevo.FentevoLib.Utils.FentevoAppsNumber.ScreenKeypadEditor;
    }

    /// <summary>
    /// Log codes of the REST services.
    /// </summary>
    public static class LogMessageDefinition
    {
        /// <summary>
        /// Each entry is an alias of a Logger.Message value, so a log call can pass either name and
        /// the same value results; NoRights maps to its own INSUFFICIENT_RIGHTS member, not to
        /// Error or Warning.
        /// </summary>
        public const Fentevo.FentevoLib.Logger.Message SystemMessage = Fentevo.FentevoLib.Logger.Message.Info;
        public const Fentevo.FentevoLib.Logger.Message GeneralError = Fentevo.FentevoLib.Logger.Message.Error;
        public const Fentevo.FentevoLib.Logger.Message ActionFailed = Fentevo.FentevoLib.Logger.Message.Warning;
        public const Fentevo.FentevoLib.Logger.Message NoRights = Fentevo.FentevoLib.Logger.Message.INSUFFICIENT_RIGHTS;
    }

    /// <summary>
    /// The value of the preference that was read; -1 a missing argument, -2 no licence, -4 the
    /// read or save failed.
    /// </summary>
    public class UserPreferenceServiceResponse : Fentevo.Rest.Shared.Responses.ServiceResponseBase
    {
        /// <summary>
        /// Only the preference value is added here; everything else comes from ServiceResponseBase.
        /// </summary>
        public string PreferenceValue { get; set; }
    }
}
