namespace Fentevo.FentevoLibEX
{
    /// <summary>
    /// Status of a service call as the REST services return it (0 is success).
    /// </summary>
    public enum eServiceResponseStatus
    {
        Success = 0,
        Error = -1,
        NotAdmin = -2,
        NoLicense = -3,
        MissingParameters = -4,
        NotFound = -5,
        ExceptionOccured = -6,
        XMLExceptionOccured = -7,
        UnknownError = -8,
        IsDuplicated = -9,
        SocialSecNumberAlreadyAssignedToUsed = -10,
        SocialSecNumberAlreadyAssignedToSelf = -11,
        EBolUserNotFound = -12,
        ClientFileNameNotValid = -13,
        ChiefForManager = -14,
    }

    /// <summary>
    /// Status of the hardware services' calls (0 is success).
    /// </summary>
    public enum ServiceStatusValues
    {
        SERVICE_CALL_OK = 0,
        SERVICE_CALL_INSUFFICIENT_RIGHTS = -2,
        SERVICE_CALL_INVALID_INPUT_PARAM = -100,
        SERVICE_CALL_INVALID_LOGIN_CREDENTIALS = -101,
        SERVICE_CALL_INVALID_TYPE_OF_COMMUNICATION = -102,
        SERVICE_CALL_INVALID_TYPE_OF_CONTROLLER = -103,
        SERVICE_CALL_INVALID_TYPE_OF_READER = -104,
        SERVICE_CALL_INVALID_CONTROLLER_ADDRESS = -105,
        SERVICE_CALL_INVALID_CONTROLLER_PARAMETERS = -106,
        SERVICE_CALL_INVALID_READER_PARAMETERS = -107,
        SERVICE_CALL_CONTROLLER_ADDRESS_IN_USE = -108,
        SERVICE_CALL_NO_SUCH_CONTROLLER = -109,
        SERVICE_CALL_NO_SUCH_FINGERPRINT = -110,
        SERVICE_CALL_FINGERPRINT_EXISTS = -111,
        SERVICE_CALL_CAPTURE_ONLY_ONE = -112,
        SERVICE_CALL_DATA_COMMUNICATION_MISSING_NAME = -113,
        SERVICE_CALL_DATA_CONTROLLER_MISSING_NAME = -114,
        SERVICE_CALL_DATA_READER_MISSING_NAME = -115,
        SERVICE_CALL_DATA_PASSAGE_NUMBER_IN_USE = -116,
        SERVICE_CALL_DATA_REQUIRED_FIELD_CONTAINS_INVALID_VALUE = -117,
        SERIVCE_CALL_DATA_COMM_PARAMS_INVALID = -118,
        COMM_PROP_SETTNG_V7_ON_V9_CONTROLLER = -119,
        CONTROLLER_NO_SUCH_COMMUNICATION_FOR_CONTROLLER_DATA_CREATE = -120,
        CONTROLLER_NO_SUCH_CONTROLLER_FOR_CONTROLLER_DATA_UPDATE = -121,
        CONTROLLER_NO_SUCH_CONTROLLER_IN_PLACE = -122,
        READER_NO_SUCH_CONTROLLER_FOR_READER_DATA_CREATE = -123,
        READER_NO_SUCH_READER_FOR_READER_DATA_UPDATE = -124,
        COMM_PROP_SETTNG_V9PLUS_ON_V7_CONTROLLER = -125,
    }

    /// <summary>
    /// The licence (application, module) of the special items: front desk and lunch.
    /// </summary>
    public static class SpecialItemsCodes
    {
        public static class FrontDesk
        {
            public const int Module = Fentevo.FentevoLib.Utils.FentevoApplicationNumber.CodeksAddons;
            public const int DefaultCode = Fentevo.FentevoLib.Utils.FentevoAddonsNumber.CodeksAddonFrontDesk;
        }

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
        public const int CMS = Fentevo.FentevoLib.Utils.FentevoApplicationNumber.CodeksApps;
    }

    public static class ProductID
    {
        public const int Codecs = Fentevo.FentevoLib.Utils.FentevoAppsNumber.ScreenKeypadEditor;
    }

    /// <summary>
    /// Log codes of the REST services.
    /// </summary>
    public static class LogMessageDefinition
    {
        public const Fentevo.FentevoLib.Logger.Message SystemMessage = Fentevo.FentevoLib.Logger.Message.Info;
        public const Fentevo.FentevoLib.Logger.Message GeneralError = Fentevo.FentevoLib.Logger.Message.Error;
        public const Fentevo.FentevoLib.Logger.Message ActionFailed = Fentevo.FentevoLib.Logger.Message.OPERATION_FAILED;
        public const Fentevo.FentevoLib.Logger.Message NoRights = Fentevo.FentevoLib.Logger.Message.Warning;
    }

    /// <summary>
    /// Answer of the user preference services.
    /// </summary>
    public class UserPreferenceServiceResponse
    {
        public int Status { get; set; }
        public string Message { get; set; }
        public string PreferenceValue { get; set; }
    }
}
