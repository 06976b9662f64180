/*
 * Builds, on request, the shared list of interval modifiers offered for a given application
 * number, and hands it out through one static instance. PrepareModifierList must run before GetAll
 * returns anything. It clears the list, gives each of the five modifier objects a fresh action
 * list for numbers 5 and 6, appends extra actions for 5 only, and then registers the five
 * modifiers. GetAll returns the same list object that later PrepareModifierList calls clear and
 * refill, so every caller shares one state.
 */
using System.Collections.Generic;
using log4net;

namespace Fentevo.Domain
{
    /// <summary>
    /// Class is a singleton representation of all interval modifier collection
    /// </summary>
    public class IntervalModifierCollection
    {
        /// <summary>
        /// Created once, when the type is first used. The modifier list inside it stays empty until
        /// PrepareModifierList is called, so GetAll returns an empty list before that.
        /// </summary>
        static readonly IntervalModifierCollection instance = new IntervalModifierCollection();

        public static IntervalModifierCollection Instance
        {
            get
            {
                return instance;
            }
        }

        /// <summary>
        /// Used here only to log the number each PrepareModifierList call starts with and the count
        /// it ends with.
        /// </summary>
        protected static readonly ILog log = LogManager.GetLogger(typeof(IntervalModifierCollection));

        /// <summary>
        /// The five modifier objects live as long as the instance, and their type and translation
        /// keyword are set once. Only their modifier action lists are replaced on a qualifying
        /// call, so anyone holding one of these objects sees the new actions.
        /// </summary>
        private IntervalModifier StartAtModifier = new IntervalModifier
        {
            type = IntervalModifierType.StartAtModifierType,
            translateKeyword = "csm_start_at_modifier"
        };

        private IntervalModifier StopAtModifier = new IntervalModifier
        {
            type = IntervalModifierType.StopAtModifierType,
            translateKeyword = "csm_stop_at_modifier"
        };
        private IntervalModifier AutoFromModifier = new IntervalModifier
        {
            type = IntervalModifierType.AutoFromModifierType,
            translateKeyword = "csm_auto_from_modifier"
        };
        private IntervalModifier AutoToModifier = new IntervalModifier
        {
            type = IntervalModifierType.AutoToModifierType,
            translateKeyword = "csm_auto_to_modifier"
        };
        private IntervalModifier MaxDurationModifier = new IntervalModifier
        {
            type = IntervalModifierType.MaxDurationModifierType,
            translateKeyword = "csm_max_duration_modifier"
        };
        /// <summary>
        /// The ordered result exposed by GetAll. For numbers 5 and 6 it holds StartAt, StopAt,
        /// AutoFrom, AutoTo and MaxDuration in that order; for any other number it is empty.
        /// </summary>
        private List<IntervalModifier> allIntervalsModifiers = new List<IntervalModifier>();

        public void PrepareModifierList(int appNumber)
        {
            // Cleared first so repeated calls do not stack duplicate modifier entries. For a
            // number other than 5 or 6 nothing is added afterwards, so the list stays empty.
            allIntervalsModifiers.Clear();
            log.Info("PrepareModifierList started with license type " + appNumber.ToString());
            // Both 5 and 6 get the base action set below. Number 6 stops there, while 5 also
            // passes the second check further down.
            if (appNumber == 5 || appNumber == 6)
            {
                // Assigning a new list, rather than adding to the old one, keeps actions from an
                // earlier call from piling up. A second call with 5 still yields ten StartAt
                // actions, not twenty.
                StartAtModifier.modifier = new List<ModifierAction>();

                // Each action pairs the enum member name, as text, with a translation key for its
                // label. The order of the adds is the order callers receive.
                StartAtModifier.modifier.Add(new ModifierAction
                {
                    modifierName = StartAtModifierType.UseActualTime.ToString(),
                    modifierDescription = "mm_use_actual_time"
                });
                StartAtModifier.modifier.Add(new ModifierAction
                {
                    modifierName = StartAtModifierType.UseDefinedTime.ToString(),
                    modifierDescription = "mm_use_fixed_time"
                });
                StartAtModifier.modifier.Add(new ModifierAction
                {
                    modifierName = StartAtModifierType.AddMinutes.ToString(),
                    modifierDescription = "mm_add_minutes"
                });
                StartAtModifier.modifier.Add(new ModifierAction
                {
                    modifierName = StartAtModifierType.SubtractMinutes.ToString(),
                    modifierDescription = "mm_substract_minutes"
                });
                StartAtModifier.modifier.Add(new ModifierAction
                {
                    modifierName = StartAtModifierType.RoundUpToTime.ToString(),
                    modifierDescription = "mm_round_up_time"
                });
                StartAtModifier.modifier.Add(new ModifierAction
                {
                    modifierName = StartAtModifierType.RoundDownToTime.ToString(),
                    modifierDescription = "mm_round_down_time"
                });

                // StopAt mirrors the six StartAt actions with the same description keys, but takes
                // its names from its own enum.
                StopAtModifier.modifier = new List<ModifierAction>();
                StopAtModifier.modifier.Add(new ModifierAction
                {
                    modifierName = StopAtModifierType.UseActualTime.ToString(),
                    modifierDescription = "mm_use_actual_time"
                });
                StopAtModifier.modifier.Add(new ModifierAction
                {
                    modifierName = StopAtModifierType.UseDefinedTime.ToString(),
                    modifierDescription = "mm_use_fixed_time"
                });
                StopAtModifier.modifier.Add(new ModifierAction
                {
                    modifierName = StopAtModifierType.AddMinutes.ToString(),
                    modifierDescription = "mm_add_minutes"
                });
                StopAtModifier.modifier.Add(new ModifierAction
                {
                    modifierName = StopAtModifierType.SubtractMinutes.ToString(),
                    modifierDescription = "mm_substract_minutes"
                });
                StopAtModifier.modifier.Add(new ModifierAction
                {
                    modifierName = StopAtModifierType.RoundUpToTime.ToString(),
                    modifierDescription = "mm_round_up_time"
                });
                StopAtModifier.modifier.Add(new ModifierAction
                {
                    modifierName = StopAtModifierType.RoundDownToTime.ToString(),
                    modifierDescription = "mm_round_down_time"
                });

                // The two auto modifiers get only the actual-time and defined-time choices in the
                // base set.
                AutoFromModifier.modifier = new List<ModifierAction>();
                AutoFromModifier.modifier.Add(new ModifierAction
                {
                    modifierName = AutoFromModifierType.UseActualTime.ToString(),
                    modifierDescription = "mm_use_actual_time"
                });
                AutoFromModifier.modifier.Add(new ModifierAction
                {
                    modifierName = AutoFromModifierType.UseDefinedTime.ToString(),
                    modifierDescription = "mm_use_fixed_time"
                });

                AutoToModifier.modifier = new List<ModifierAction>();
                AutoToModifier.modifier.Add(new ModifierAction
                {
                    modifierName = AutoToModifierType.UseActualTime.ToString(),
                    modifierDescription = "mm_use_actual_time"
                });
                AutoToModifier.modifier.Add(new ModifierAction
                {
                    modifierName = AutoToModifierType.UseDefinedTime.ToString(),
                    modifierDescription = "mm_use_fixed_time"
                });


                // MaxDuration starts with a single summing action. For 5 the block below grows it
                // to ten.
                MaxDurationModifier.modifier = new List<ModifierAction>();
                MaxDurationModifier.modifier.Add(new ModifierAction
                {
                    modifierName = MaxDurationModifierType.SumDurations.ToString(),
                    modifierDescription = "mm_sum_durations"
                });

                // The modifiers are registered only after their action lists are built, and in
                // this fixed order. The block for 5 below still changes them, because this list
                // holds the same objects rather than copies.
                allIntervalsModifiers.Add(StartAtModifier);
                allIntervalsModifiers.Add(StopAtModifier);
                allIntervalsModifiers.Add(AutoFromModifier);
                allIntervalsModifiers.Add(AutoToModifier);
                allIntervalsModifiers.Add(MaxDurationModifier);

            }

            // Relies on the block above having already run for 5 and created fresh action lists,
            // which these adds then extend. For 5, StartAt and StopAt each end with ten actions
            // and AutoTo with four, while AutoFrom keeps its two.
            if (appNumber == 5)
            {
                StartAtModifier.modifier.Add(new ModifierAction
                {
                    modifierName = StartAtModifierType.RoundUpToDefinedTime.ToString(),
                    modifierDescription = "mm_round_up_defined_time"
                });
                StartAtModifier.modifier.Add(new ModifierAction
                {
                    modifierName = StartAtModifierType.RoundDownToDefinedTime.ToString(),
                    modifierDescription = "mm_round_down_defined_time"
                });
                StartAtModifier.modifier.Add(new ModifierAction
                {
                    modifierName = StartAtModifierType.RoundUpToMinutes.ToString(),
                    modifierDescription = "mm_round_up_minutes"
                });
                StartAtModifier.modifier.Add(new ModifierAction
                {
                    modifierName = StartAtModifierType.RoundDownToMinutes.ToString(),
                    modifierDescription = "mm_round_down_minutes"
                });

                StopAtModifier.modifier.Add(new ModifierAction
                {
                    modifierName = StopAtModifierType.RoundUpToDefinedTime.ToString(),
                    modifierDescription = "mm_round_up_defined_time"
                });
                StopAtModifier.modifier.Add(new ModifierAction
                {
                    modifierName = StopAtModifierType.RoundDownToDefinedTime.ToString(),
                    modifierDescription = "mm_round_down_defined_time"
                });
                StopAtModifier.modifier.Add(new ModifierAction
                {
                    modifierName = StopAtModifierType.RoundUpToMinutes.ToString(),
                    modifierDescription = "mm_round_up_minutes"
                });
                StopAtModifier.modifier.Add(new ModifierAction
                {
                    modifierName = StopAtModifierType.RoundDownToMinutes.ToString(),
                    modifierDescription = "mm_round_down_minutes"
                });

                // AutoTo gains two work-time choices here; AutoFrom is given nothing extra for 5.
                AutoToModifier.modifier.Add(new ModifierAction
                {
                    modifierName = AutoToModifierType.SetDayWorktime.ToString(),
                    modifierDescription = "mm_set_day_work_time"
                });
                AutoToModifier.modifier.Add(new ModifierAction
                {
                    modifierName = AutoToModifierType.SetDayWorktimeToWO.ToString(),
                    modifierDescription = "mm_set_day_work_time_to_wo"
                });
                

                // Nine more MaxDuration actions follow, giving ten in total for 5 against one for
                // 6.
                MaxDurationModifier.modifier.Add(new ModifierAction
                {
                    modifierName = MaxDurationModifierType.ClearAfterEachIterval.ToString(),
                    modifierDescription = "mm_clear_after_each_interval"
                });
                MaxDurationModifier.modifier.Add(new ModifierAction
                {
                    modifierName = MaxDurationModifierType.RoundIntervalSumDownToWO.ToString(),
                    modifierDescription = "mm_round_interval_sum_down_to_wo"
                });
                MaxDurationModifier.modifier.Add(new ModifierAction
                {
                    modifierName = MaxDurationModifierType.RoundIntervalSumDown.ToString(),
                    modifierDescription = "mm_round_interval_sum_down"
                });
                MaxDurationModifier.modifier.Add(new ModifierAction
                {
                    modifierName = MaxDurationModifierType.LimitDayWorktime.ToString(),
                    modifierDescription = "mm_limit_day_work_time"
                });
                MaxDurationModifier.modifier.Add(new ModifierAction
                {
                    modifierName = MaxDurationModifierType.LimitDayWorktimeToWO.ToString(),
                    modifierDescription = "mm_limit_day_work_time_to_wo"
                });
                MaxDurationModifier.modifier.Add(new ModifierAction
                {
                    modifierName = MaxDurationModifierType.SumDurationsToIntervalEnd.ToString(),
                    modifierDescription = "mm_sum_dur_to_in__end"
                });
                MaxDurationModifier.modifier.Add(new ModifierAction
                {
                    modifierName = MaxDurationModifierType.SetDayWorktime.ToString(),
                    modifierDescription = "mm_set_day_work_time"
                });
                MaxDurationModifier.modifier.Add(new ModifierAction
                {
                    modifierName = MaxDurationModifierType.SetDayWorktimeToWO.ToString(),
                    modifierDescription = "mm_set_day_work_time_to_wo"
                });
                MaxDurationModifier.modifier.Add(new ModifierAction
                {
                    modifierName = MaxDurationModifierType.SumDurationsPerLocation.ToString(),
                    modifierDescription = "mm_sum_duration_per_location"
                });
            }
            // Reports 5 for numbers 5 and 6 and 0 for any other number, because only the first
            // block adds to the list.
            log.Info("PrepareModifierList returned list of length " + allIntervalsModifiers.Count.ToString());
        }

        /// <summary>
        /// Returns the live list itself, not a copy. A caller's changes to it alter what others
        /// see, and a later PrepareModifierList call also empties and refills the list the caller
        /// already holds.
        /// </summary>
        public List<IntervalModifier> GetAll()
        {
            return allIntervalsModifiers;
        }
    }
}
