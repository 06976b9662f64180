/*
 * Status codes for user-service responses. Confirm is the only negative code, 9 and 12 are
 * skipped, and no member has value 0, so a default-initialized value matches no name.
 */
namespace Fentevo.Application.Services;

public enum UsersServiceResponseStatus
{
    Confirm = -1,
    CardExist = 1,
    PersonalIdExists = 2,
    UsernameExists = 3,
    InvalidEmail = 4,
    StartDateMising = 5,
    FirstNameIsEmpty = 6,
    UnknownUser = 7,
    UnknownGroup = 8,
    MultipleNoAccessCards = 10,
    InvalidPIN = 11,
    UserNotTAWarning = 13,
    GroupAndCardTypeDoNotMatch = 14,
    LastNoAccessCard = 15,
    LastAccessCard = 16,
    InsufficientRights = 17,
    UnknownAccessRevision = 18,
    InvalidAccessRevision = 19,
    UnexpectedError = 20,
    CantRemoveDepHeadRights = 21,
    MissingUpdateData = 22,
    PasswordEmpty = 23,
    PasswordEmptyNotChanged = 24,
    PasswordCantChangeAD = 25,
    MultipleUsersSelected = 26,
    UnknownDepartment = 27,

    /// <summary>
    /// These codes continue the sequence from 27 through 30.
    /// </summary>
    NoUserCardPresent = 28,
    UserCardNotFound = 29,
    ReservedCard = 30
}
