/*
 * Gathers the translation keywords for interval modifiers and their actions as compile-time string
 * constants, in two groups told apart by prefix: csm_ and mm_. The class holds no state and has no
 * methods. Each value has to match its entry in the translation file character for character.
 */
namespace Fentevo.Application.Repositories
{
    /// <summary>
    /// Keywords of the translation file (WebRoot/jantartranslations.xml) that interval modifiers and
    /// their actions are shown with; the keywords are the lower-case names.
    /// </summary>
    public static class FentevoTranslationKeywords
    {
        /// <summary>
        /// Being const, each value is copied into the assemblies that use it when they are
        /// compiled, so a changed value reaches them only once they are rebuilt.
        /// </summary>
        public const string CSM_AUTO_FROM_MODIFIER = "csm_auto_from_modifier";
        public const string CSM_AUTO_TO_MODIFIER = "csm_auto_to_modifier";
        public const string CSM_MAX_DURATION_MODIFIER = "csm_max_duration_modifier";
        public const string CSM_START_AT_MODIFIER = "csm_start_at_modifier";
        public const string CSM_STOP_AT_MODIFIER = "csm_stop_at_modifier";
        /// <summary>
        /// The mm_ group starts here and runs to the end of the class. Within it, a name and the
        /// same name with _TO_WO added are separate keywords with separate values.
        /// </summary>
        public const string MM_ADD_MINUTES = "mm_add_minutes";
        public const string MM_AUTOMATIC_TIME_CUT = "mm_automatic_time_cut";
        public const string MM_CLEAR_AFTER_EACH_INTERVAL = "mm_clear_after_each_interval";
        public const string MM_LIMIT_DAY_WORK_TIME = "mm_limit_day_work_time";
        public const string MM_LIMIT_DAY_WORK_TIME_TO_WO = "mm_limit_day_work_time_to_wo";
        public const string MM_NOTIFICATION_INTERVAL = "mm_notification_interval";
        public const string MM_OVERTIME_ANNOUNCE_INTERVAL = "mm_overtime_announce_interval";
        public const string MM_PERMIT_INTERVAL = "mm_permit_interval";
        public const string MM_ROUND_DOWN_DEFINED_TIME = "mm_round_down_defined_time";
        public const string MM_ROUND_DOWN_MINUTES = "mm_round_down_minutes";
        public const string MM_ROUND_DOWN_TIME = "mm_round_down_time";
        public const string MM_ROUND_INTERVAL_SUM_DOWN = "mm_round_interval_sum_down";
        public const string MM_ROUND_INTERVAL_SUM_DOWN_TO_WO = "mm_round_interval_sum_down_to_wo";
        public const string MM_ROUND_UP_DEFINED_TIME = "mm_round_up_defined_time";
        public const string MM_ROUND_UP_MINUTES = "mm_round_up_minutes";
        public const string MM_ROUND_UP_TIME = "mm_round_up_time";
        public const string MM_SELECTABLE_TIME_CUT = "mm_selectable_time_cut";
        public const string MM_SET_DAY_WORK_TIME = "mm_set_day_work_time";
        public const string MM_SET_DAY_WORK_TIME_TO_WO = "mm_set_day_work_time_to_wo";
        public const string MM_SET_DURATION_NO_RETURN_BY_HOUR = "mm_set_duration_no_return_by_hour";
        public const string MM_SET_DURATION_NO_RETURN_IN_TIME = "mm_set_duration_no_return_in_time";
        public const string MM_SET_INTERVAL_DURATION = "mm_set_interval_duration";
        public const string MM_SET_INTERVAL_FIXED_TIME = "mm_set_interval_fixed_time";
        public const string MM_SMARTHOUSE_INTERVAL = "mm_smarthouse_interval";
        public const string MM_SUBSTRACT_MINUTES = "mm_substract_minutes";
        public const string MM_SUM_DURATIONS = "mm_sum_durations";
        public const string MM_SUM_DURATION_PER_LOCATION = "mm_sum_duration_per_location";
        /// <summary>
        /// The value keeps the double underscore of the name, because the keyword is the lower-case
        /// name character for character.
        /// </summary>
        public const string MM_SUM_DUR_TO_IN__END = "mm_sum_dur_to_in__end";
        public const string MM_USE_ACTUAL_TIME = "mm_use_actual_time";
        public const string MM_USE_FIXED_TIME = "mm_use_fixed_time";
    }
}
