using Fentevo.Rest.Shared.Responses;

namespace Fentevo.Rest.Services.Apps.Crm
{
    /// <summary>
    /// A CRM user preference to read (UserId, PreferenceKey) or to save (with PreferenceValue).
    /// </summary>
    public class UserPreferenceRequest
    {
        public int? UserId { get; set; }
        public string PreferenceKey { get; set; }
        public string PreferenceValue { get; set; }
    }

    /// <summary>
    /// The value of the preference that was read; -1 a missing argument, -2 no licence, -4 the
    /// read or save failed.
    /// </summary>
    public class UserPreferenceServiceResponse : ServiceResponseBase
    {
        public string PreferenceValue { get; set; }
    }
}
