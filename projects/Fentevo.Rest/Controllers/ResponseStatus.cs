namespace Fentevo.Rest.Controllers
{
    /// <summary>
    /// Status codes the user services set on a UsersServiceResponse, by the numbers of
    /// UsersServiceResponseStatus.
    /// </summary>
    public static class ResponseStatus
    {
        public const int WaitingConfirm = (int)UsersServiceResponseStatus.Confirm;
        public const int HasMessageToTranslate = (int)UsersServiceResponseStatus.CardExist;
        public const int TAStartDateMissing = (int)UsersServiceResponseStatus.StartDateMising;
        public const int UnknownUser = (int)UsersServiceResponseStatus.UnknownUser;
        public const int UnknownGroup = (int)UsersServiceResponseStatus.UnknownGroup;
        public const int UserCardAndGroupTypeDoNotMatch = (int)UsersServiceResponseStatus.GroupAndCardTypeDoNotMatch;
        public const int UnknownAccessRevision = (int)UsersServiceResponseStatus.UnknownAccessRevision;
        public const int InvalidAccessRevision = (int)UsersServiceResponseStatus.InvalidAccessRevision;
        public const int MultipleUsersSelected = (int)UsersServiceResponseStatus.MultipleUsersSelected;
        /// <summary>
        /// An access revision already exists on the date (UsersServiceResponse.RevisionForDateAlreadyExists).
        /// </summary>
        public const int ObjectDateInterferesWithObjectsDate = -9;
    }
}
