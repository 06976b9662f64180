using Fentevo.Rest.Shared.Responses;

namespace Fentevo.Rest.Services.Hardware
{
    /// <summary>
    /// Status codes of the hardware service; each case has the number HardwareServiceResponse and
    /// HardwareFingerprintResponse give it.
    /// </summary>
    public enum ServiceStatusValues
    {
        SERVICE_CALL_NO_SUCH_FINGERPRINT = HardwareFingerprintResponse.FingertemplateDoesntExists,
        SERVICE_CALL_FINGERPRINT_EXISTS = HardwareFingerprintResponse.FingertemplateAlreadyExists,
        SERVICE_CALL_INVALID_TYPE_OF_READER = HardwareServiceResponse.StatusInvalidReaderType,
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
}
