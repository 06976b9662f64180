namespace Fentevo.Rest.Services
{
    /// <summary>
    /// Translation keywords that the services put into client messages (MessageToTranslate); the
    /// client translates each keyword, so its value is the keyword itself.
    /// </summary>
    public static class R
    {
        public const string am_alert_invalid_import_data = "am_alert_invalid_import_data";
        public const string am_alert_invalid_personal_ids = "am_alert_invalid_personal_ids";
        public const string am_alert_logged_in_user_doesnt_have_rights = "am_alert_logged_in_user_doesnt_have_rights";
        public const string ta_cannot_delete_holiday_used_in_region = "ta_cannot_delete_holiday_used_in_region";
    }
}
