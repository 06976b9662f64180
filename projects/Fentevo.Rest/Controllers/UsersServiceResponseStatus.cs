/*
 * Defines the result codes reported for user operations. Each member has an explicit number, so
 * values stay fixed if members are reordered; Confirm alone is negative, and the rest run from 1
 * to 41 with gaps.
 */
#region Using Directives


using GemBox.Spreadsheet;

using Fentevo.Application.Managers;
using Fentevo.FentevoLib;
using Fentevo.Models;

using Microsoft.AspNetCore.Mvc;


#endregion

namespace Fentevo.Rest.Controllers
{
    public enum UsersServiceResponseStatus
    {
        /// <summary>
        /// The enum's default value, 0, matches no member, so an unset status reads as none of
        /// these.
        /// </summary>
        Confirm = -1,
        CardExist = 1,
        PersonalIdExists = 2,
        UsernameExists = 3,
        InvalidEmail = 4,
        StartDateMising = 5,
        FirstNameIsEmpty = 6,
        UnknownUser = 7,
        UnknownGroup = 8,
        /// <summary>
        /// Numbering skips 9 here and 12 below, so no member has those values.
        /// </summary>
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
        NoUserCardPresent = 28,
        UserCardNotFound = 29,
        ReservedCard = 30,
        CardNotNumber = 31,
        PasswordDoesNotMeetRequirements = 32,
        DuplicateEMSO = 33,
        DuplicateVAT = 34,
        DuplicateSocialSecurity = 35,
        ReplacementCardsAlsoBlocked = 36,
        PinMinimumLengthViolation = 37,
        PinMaximumValueViolation = 38,
        CardMinimumLengthViolation = 39,
        CardMaximumValueViolation = 40,
        PinLeadingZeroesViolation = 41
    }
}
