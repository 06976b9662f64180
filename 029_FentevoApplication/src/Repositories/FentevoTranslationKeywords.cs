namespace Fentevo.Application.Repositories
{
    /// <summary>
    /// Keywords of the translation file (WebRoot/jantartranslations.xml) that interval modifiers and
    /// their actions are shown with.
    /// </summary>
    public static class FentevoTranslationKeywords
    {
        public const string CSM_AUTO_FROM_MODIFIER = "CSM_AUTO_FROM_MODIFIER";
        public const string CSM_AUTO_TO_MODIFIER = "CSM_AUTO_TO_MODIFIER";
        public const string CSM_MAX_DURATION_MODIFIER = "CSM_MAX_DURATION_MODIFIER";
        public const string CSM_START_AT_MODIFIER = "CSM_START_AT_MODIFIER";
        public const string CSM_STOP_AT_MODIFIER = "CSM_STOP_AT_MODIFIER";
        public const string MM_ADD_MINUTES = "MM_ADD_MINUTES";
        public const string MM_AUTOMATIC_TIME_CUT = "MM_AUTOMATIC_TIME_CUT";
        public const string MM_CLEAR_AFTER_EACH_INTERVAL = "MM_CLEAR_AFTER_EACH_INTERVAL";
        public const string MM_LIMIT_DAY_WORK_TIME = "MM_LIMIT_DAY_WORK_TIME";
        public const string MM_LIMIT_DAY_WORK_TIME_TO_WO = "MM_LIMIT_DAY_WORK_TIME_TO_WO";
        public const string MM_NOTIFICATION_INTERVAL = "MM_NOTIFICATION_INTERVAL";
        public const string MM_OVERTIME_ANNOUNCE_INTERVAL = "MM_OVERTIME_ANNOUNCE_INTERVAL";
        public const string MM_PERMIT_INTERVAL = "MM_PERMIT_INTERVAL";
        public const string MM_ROUND_DOWN_DEFINED_TIME = "MM_ROUND_DOWN_DEFINED_TIME";
        public const string MM_ROUND_DOWN_MINUTES = "MM_ROUND_DOWN_MINUTES";
        public const string MM_ROUND_DOWN_TIME = "MM_ROUND_DOWN_TIME";
        public const string MM_ROUND_INTERVAL_SUM_DOWN = "MM_ROUND_INTERVAL_SUM_DOWN";
        public const string MM_ROUND_INTERVAL_SUM_DOWN_TO_WO = "MM_ROUND_INTERVAL_SUM_DOWN_TO_WO";
        public const string MM_ROUND_UP_DEFINED_TIME = "MM_ROUND_UP_DEFINED_TIME";
        public const string MM_ROUND_UP_MINUTES = "MM_ROUND_UP_MINUTES";
        public const string MM_ROUND_UP_TIME = "MM_ROUND_UP_TIME";
        public const string MM_SELECTABLE_TIME_CUT = "MM_SELECTABLE_TIME_CUT";
        public const string MM_SET_DAY_WORK_TIME = "MM_SET_DAY_WORK_TIME";
        public const string MM_SET_DAY_WORK_TIME_TO_WO = "MM_SET_DAY_WORK_TIME_TO_WO";
        public const string MM_SET_DURATION_NO_RETURN_BY_HOUR = "MM_SET_DURATION_NO_RETURN_BY_HOUR";
        public const string MM_SET_DURATION_NO_RETURN_IN_TIME = "MM_SET_DURATION_NO_RETURN_IN_TIME";
        public const string MM_SET_INTERVAL_DURATION = "MM_SET_INTERVAL_DURATION";
        public const string MM_SET_INTERVAL_FIXED_TIME = "MM_SET_INTERVAL_FIXED_TIME";
        public const string MM_SMARTHOUSE_INTERVAL = "MM_SMARTHOUSE_INTERVAL";
        public const string MM_SUBSTRACT_MINUTES = "MM_SUBSTRACT_MINUTES";
        public const string MM_SUM_DURATIONS = "MM_SUM_DURATIONS";
        public const string MM_SUM_DURATION_PER_LOCATION = "MM_SUM_DURATION_PER_LOCATION";
        public const string MM_SUM_DUR_TO_IN__END = "MM_SUM_DUR_TO_IN__END";
        public const string MM_USE_ACTUAL_TIME = "MM_USE_ACTUAL_TIME";
        public const string MM_USE_FIXED_TIME = "MM_USE_FIXED_TIME";
    }
}
