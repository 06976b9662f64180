/*
 * Response codes shared by the result types; members without a value count up from Success at 0,
 * so UnableToSendMail is 15.
 */
namespace Fentevo.Cloud.CloudUsersManagement.DTO;

public enum Responses
{
    Undefined = -1,
    Success,
    UnexpecedError    ,
    AlreadyAwaitingConfirmation,
    NonexistingResponse         ,
    MaxRegisteredClientsExceeded,
    InvalidMailAddressInRequest ,
    MissingUserInformation      ,
    WrongConfirmationCode       ,
    MqttClientDoesNotExit       ,
    FailedToGetCloudPublicKey   ,
    UnableToDeserializeCloudResponse,
    WrongResponse                   ,
    MissingConfirmationCode         ,
    MissingSmartHubName				   ,
    UserDoesNotExist					,
    UnableToSendMail,					
    
    /// <summary>
    /// DeserializationError, OK and UnexpectedError reuse earlier values (10, 0, 1), so 18, 23 and
    /// 26 have no member, and ToString on a shared value may return either name.
    /// </summary>
    DatabaseConnectionFailed = 16,
    DatabaseError = 17,
    DeserializationError = UnableToDeserializeCloudResponse,
    EmptyResponse = 19,
    InvalidResponse = 20,
    InvalidStepUserInformatin = 21,
    NotConnected = 22,
    OK = Success,
    OperationFailed = 24,
    ParsingError = 25,
    UnexpectedError = UnexpecedError,
    WrongProgramVersion = 27,
    }
