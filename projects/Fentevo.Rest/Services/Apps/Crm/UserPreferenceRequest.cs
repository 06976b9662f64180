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
}
