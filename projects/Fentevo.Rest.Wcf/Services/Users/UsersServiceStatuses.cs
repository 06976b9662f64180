using Fentevo.Application.Services;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Utils;
using Fentevo.Rest.Shared.Responses;

namespace Fentevo.Rest.Services.Users
{
    /// <summary>
    /// Status codes of the user checks in UsersService.cs (add, update and card checks), by the numbers of
    /// UsersServiceResponseStatus and UsersServiceResponse.
    /// </summary>
    internal static class ServiceStatus
    {
        public const int SUCCESS = ServiceResponseBase.StatusSuccess;
        /// <summary>
        /// A card of the user is already someone else's ("CardExists").
        /// </summary>
        public const int Error = (int)UsersServiceResponseStatus.CardExist;
        public const int PersonalIdExists = (int)UsersServiceResponseStatus.PersonalIdExists;
        public const int UsernameExists = (int)UsersServiceResponseStatus.UsernameExists;
        public const int FEmailWrongFormat = (int)UsersServiceResponseStatus.InvalidEmail;
        public const int TaStartDateMissing = (int)UsersServiceResponseStatus.StartDateMising;
        public const int NameEmpty = (int)UsersServiceResponseStatus.FirstNameIsEmpty;
        public const int OnlyOneNoAccess = (int)UsersServiceResponseStatus.MultipleNoAccessCards;
        public const int InvalidPinNumber = (int)UsersServiceResponseStatus.InvalidPIN;
        public const int UserIsTheLastInGroup = (int)UsersServiceResponseStatus.LastAccessCard;
        public const int App = (int)UsersServiceResponseStatus.UnexpectedError;
        public const int RequestedCardIsFromReservedList = (int)UsersServiceResponseStatus.ReservedCard;
        /// <summary>
        /// A card number that is not a number; the code follows ReservedCard.
        /// </summary>
        public const int FCardWrongFormat = 31;
        /// <summary>
        /// A drive route shorter than the minimal drive route distance.
        /// </summary>
        public const int WrongFormat = UsersServiceResponse.DriveRouteTooShort;
    }

    /// <summary>
    /// Status codes of the department, group and card changes in UsersService.Cards.cs.
    /// </summary>
    internal enum CommonServiceStatus
    {
        UnknownUser = UsersServiceResponseStatus.UnknownUser,
        UnknownGroup = UsersServiceResponseStatus.UnknownGroup,
        UnknownDepartment = UsersServiceResponseStatus.UnknownDepartment,
        NoUserCards = UsersServiceResponseStatus.NoUserCardPresent,
    }

    /// <summary>
    /// The answers of the group changes (SetUsersGroup, AddUsersGroup): a status of UsersServiceResponseStatus
    /// and the message the client gets with it.
    /// </summary>
    internal sealed class CGMessage
    {
        public static readonly CGMessage Confirm = new CGMessage(UsersServiceResponseStatus.Confirm, "confirm");
        public static readonly CGMessage UnknownUser = new CGMessage(UsersServiceResponseStatus.UnknownUser, "UnknownUser");
        public static readonly CGMessage UnknownGroup = new CGMessage(UsersServiceResponseStatus.UnknownGroup, "UnknownGroup");
        public static readonly CGMessage MultipleUsersSelected = new CGMessage(UsersServiceResponseStatus.MultipleUsersSelected, "MultipleUsersSelected");
        public static readonly CGMessage UnknownAccessRevision = new CGMessage(UsersServiceResponseStatus.UnknownAccessRevision, "UnknownAccessRevision");
        public static readonly CGMessage InvalidAccessRevision = new CGMessage(UsersServiceResponseStatus.InvalidAccessRevision, "InvalidAccessRevision");
        public static readonly CGMessage GroupAndCardTypeDoNotMatch = new CGMessage(UsersServiceResponseStatus.GroupAndCardTypeDoNotMatch, "csm_group_and_card_type_do_not_match");

        private CGMessage(UsersServiceResponseStatus name, string message)
        {
            Name = name;
            Message = message;
        }

        public UsersServiceResponseStatus Name { get; }
        public int Status => (int)Name;
        public string Message { get; }
    }

    /// <summary>
    /// An access revision of the user already stands on the chosen date, so nothing was saved.
    /// </summary>
    internal static class ResultCode
    {
        public const int NotSaved = UsersServiceResponse.RevisionForDateAlreadyExists;
    }

    /// <summary>
    /// Status of a user read (UsersService.svc.cs) whose user does not exist.
    /// </summary>
    internal static class Status
    {
        public const int RESOURCE_DOES_NOT_EXISTS = (int)UsersServiceResponseStatus.UnknownUser;
    }

    /// <summary>
    /// The licence of the drive routes (CodeksConfigManager.haveLicense(product, module)): the add-ons' module 14.
    /// </summary>
    internal enum ProductCodes
    {
        TRI = FentevoApplicationNumber.CodeksAddons,
    }

    internal enum ModuleCodes
    {
        DRIVE_ROUTES = 14,
    }

    internal enum TAFunctions
    {
        DriveRoute = ModuleCodes.DRIVE_ROUTES,
    }

    /// <summary>
    /// Log codes of UsersService.AddUpdateDelete.svc.cs and UsersService.BulkChanges.cs, as the other user service pieces log
    /// the same steps.
    /// </summary>
    internal static class LogId
    {
        public const Message SI_ENTER = Message.PublicMethodEntry;
        public const Message SI_EXIT = Message.PublicMethodEntry;
        public const Message SI_TRACE = Message.Trace;
        public const Message SI_ERROR = Message.Error;
    }

    internal static class LogActions
    {
        public const Message method = Message.PublicMethodEntry;
        public const Message exception = Message.Exception;
    }
}
