using Fentevo.Domain;

namespace Fentevo.Application.DataRetrieving
{
    /// <summary>
    /// Access group types by the short names the maintenance tools use; each is an
    /// AccessCollectionType value, so it compares directly with AccessesCollection.Type.
    /// </summary>
    public static class AccessGroupType
    {
        public const AccessCollectionType TA = AccessCollectionType.TimeAttendance;
    }
}
