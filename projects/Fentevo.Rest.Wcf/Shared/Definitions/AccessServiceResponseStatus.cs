/*
 * Names the access group status codes while keeping the numbers AccessServiceResponse defines, so
 * casting a member to int gives the code a response carries, and casting a received code back
 * gives the member.
 */
using Fentevo.Rest.Services.Access;

namespace Fentevo.Rest.Shared.Definitions
{
    /// <summary>
    /// Status codes of the access group operations (AccessService), by the numbers of AccessServiceResponse.
    /// </summary>
    public enum AccessServiceResponseStatus
    {
        /// <summary>
        /// Taken from AccessServiceResponse rather than ServiceResponseBase, unlike the session
        /// codes of the other status enums.
        /// </summary>
        InvalidSession = AccessServiceResponse.StatusInvalidSession,
        /// <summary>
        /// An access in the request carries a negative action.
        /// </summary>
        InvalidRequest = AccessServiceResponse.StatusInvalidAccessAction,
        InvalidGroup = AccessServiceResponse.StatusInvalidAccessGroup,
        AccessGroupHasUsers = AccessServiceResponse.StatusAccessGroupHasUsers,
        AccessGroupHasUserCards = AccessServiceResponse.StatusAccessGroupHasCards,
        FrontDeskGroupCannotBeHidden = AccessServiceResponse.StatusAccessGroupFrontDesk,
        AccessGroupDefaultForImport = AccessServiceResponse.StatusAccessGroupIsImpExpDefault,
        InsufficientAccessRights = AccessServiceResponse.InsufficientRights,
        /// <summary>
        /// The revision codes cover the revision and its timetable, calendar, region and shift. If
        /// two referenced constants were equal, those members would be aliases of one value.
        /// </summary>
        InvalidAccessRevision = AccessServiceResponse.StatusInvalidAccessRevision,
        InvalidAccessRevisionTimetable = AccessServiceResponse.StatusInvalidAccessRevisionTimetable,
        InvalidAccessRevisionCalendar = AccessServiceResponse.StatusInvalidAccessRevisionCalendar,
        InvalidAccessRevisionRegion = AccessServiceResponse.StatusInvalidAccessRevisionRegion,
        InvalidAccessRevisionShift = AccessServiceResponse.StatusInvalidAccessRevisionShift,
    }
}
