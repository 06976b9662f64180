/*
 * Builds, per installed license, the list of interval modifiers and the actions each allows, held
 * in one shared instance. PrepareModifierList must run before GetAll returns anything. It empties
 * the list. If either interval work-saving license is present, it gives the five modifier fields
 * fresh action lists and registers them. With the full work-saving license it then appends further
 * actions to those same lists. Each action pairs a modifier name with a translation keyword for
 * its description. The fields and the list belong to the singleton, so every call rebuilds the
 * state that all callers of GetAll share.
 */
using System.Collections.Generic;
using Fentevo.Application.Managers;
using Fentevo.Domain;
using Fentevo.FentevoLib.Utils;

namespace Fentevo.Application.Repositories
{
    /// <summary>
    /// No constructor is declared, so the field initialisers run for each instance. The static
    /// Instance below is the shared copy that the rest of the code works on.
    /// </summary>
    public class IntervalModifierCollection
    {
        /// <summary>
        /// The five modifier fields keep their type and translation keyword for the life of the
        /// instance. Only their modifier lists change, and only in PrepareModifierList.
        /// </summary>
        private IntervalModifier StartAtModifier = new IntervalModifier
        {
            type = IntervalModifierType.START_AT__MODIFIER,
            translateKeyword = FentevoTranslationKeywords.CSM_START_AT_MODIFIER
        };

        private IntervalModifier StopAtModifier = new IntervalModifier
        {
            type = IntervalModifierType.STOP_AT__MODIFIER,
            translateKeyword = FentevoTranslationKeywords.CSM_STOP_AT_MODIFIER
        };
        
        private IntervalModifier AutoFromModifier = new IntervalModifier
        {
            type = IntervalModifierType.AUTO_FROM__MODIFIER,
            translateKeyword = FentevoTranslationKeywords.CSM_AUTO_FROM_MODIFIER
        };

        private IntervalModifier AutoToModifier = new IntervalModifier
        {
            type = IntervalModifierType.AUTO_TO__MODIFIER,
            translateKeyword = FentevoTranslationKeywords.CSM_AUTO_TO_MODIFIER
        };

        private IntervalModifier MaxDurationModifier = new IntervalModifier
        {
            type = IntervalModifierType.MAX_DURATION__MODIFIER,
            translateKeyword = FentevoTranslationKeywords.CSM_MAX_DURATION_MODIFIER
        };
        
        /// <summary>
        /// Holds the result of the last PrepareModifierList call, in the order start, stop,
        /// auto-from, auto-to, max duration. It is empty before that call, and also after a call
        /// made when neither work-saving license is held.
        /// </summary>
        private List<IntervalModifier> allIntervalsModifiers = new List<IntervalModifier>();

        /// <summary>
        /// Created when the class is initialised, so Instance is never null. Its modifier list
        /// starts empty.
        /// </summary>
        private static readonly IntervalModifierCollection instance = new IntervalModifierCollection();

        public static IntervalModifierCollection Instance
        {
            get
            {
                return instance;
            }
        }

        /// <summary>
        /// Can be called again, for example after the licenses change. Each call starts from an
        /// empty list and gives the fields new action lists, so actions never pile up as duplicates
        /// across calls.
        /// </summary>
        public void PrepareModifierList()
        {
            // Clearing first means that a call made without licenses leaves GetAll empty, even if
            // an earlier call had filled it.
            allIntervalsModifiers.Clear();
            // Either license unlocks the basic actions: six each for start and stop, two each for
            // auto-from and auto-to, and one for max duration.
            if (CodeksConfigManager.haveLicense(LicCode.INTERVAL_WORK_SAVING, LicSubCode.BASIC) || CodeksConfigManager.haveLicense(LicCode.INTERVAL_WORK_SAVING_ADVANCED, LicSubCode.BASIC))
            {
                // Assigning a new list, rather than adding to the old one, drops every action from
                // earlier calls, including the extra ones the second block appends.
                StartAtModifier.modifier = new List<ModifierAction>();
                // modifierName is the value's first-declared member name, the one an interval's
                // JSON gives; where ToString would give an alias instead, it comes from DeclaredName.
                StartAtModifier.modifier.Add(new ModifierAction
                {
                    modifierName = StartAtModifierType.ACTUAL_TIME.ToString(),
                    modifierDescription = FentevoTranslationKeywords.MM_USE_ACTUAL_TIME
                });
                StartAtModifier.modifier.Add(new ModifierAction
                {
                    modifierName = StartAtModifierType.FIXED_TIME.DeclaredName(),
                    modifierDescription = FentevoTranslationKeywords.MM_USE_FIXED_TIME
                });
                StartAtModifier.modifier.Add(new ModifierAction
                {
                    modifierName = StartAtModifierType.ADD_MINUTES.ToString(),
                    modifierDescription = FentevoTranslationKeywords.MM_ADD_MINUTES
                });
                StartAtModifier.modifier.Add(new ModifierAction
                {
                    modifierName = StartAtModifierType.SUBSTRACT_MINUTES.DeclaredName(),
                    modifierDescription = FentevoTranslationKeywords.MM_SUBSTRACT_MINUTES
                });
                StartAtModifier.modifier.Add(new ModifierAction
                {
                    modifierName = StartAtModifierType.ROUND_UP_TIME.ToString(),
                    modifierDescription = FentevoTranslationKeywords.MM_ROUND_UP_TIME
                });
                StartAtModifier.modifier.Add(new ModifierAction
                {
                    modifierName = StartAtModifierType.ROUND_DOWN_TIME.DeclaredName(),
                    modifierDescription = FentevoTranslationKeywords.MM_ROUND_DOWN_TIME
                });

                // Stop mirrors start action for action, with the same description keywords, so
                // both ends of an interval offer the same choices.
                StopAtModifier.modifier = new List<ModifierAction>();
                StopAtModifier.modifier.Add(new ModifierAction
                {
                    modifierName = StopAtModifierType.ACTUAL_TIME.ToString(),
                    modifierDescription = FentevoTranslationKeywords.MM_USE_ACTUAL_TIME
                });
                StopAtModifier.modifier.Add(new ModifierAction
                {
                    modifierName = StopAtModifierType.FIXED_TIME.DeclaredName(),
                    modifierDescription = FentevoTranslationKeywords.MM_USE_FIXED_TIME
                });
                StopAtModifier.modifier.Add(new ModifierAction
                {
                    modifierName = StopAtModifierType.ADD_MINUTES.ToString(),
                    modifierDescription = FentevoTranslationKeywords.MM_ADD_MINUTES
                });
                StopAtModifier.modifier.Add(new ModifierAction
                {
                    modifierName = StopAtModifierType.SUBSTRACT_MINUTES.DeclaredName(),
                    modifierDescription = FentevoTranslationKeywords.MM_SUBSTRACT_MINUTES
                });
                StopAtModifier.modifier.Add(new ModifierAction
                {
                    modifierName = StopAtModifierType.ROUND_UP_TIME.ToString(),
                    modifierDescription = FentevoTranslationKeywords.MM_ROUND_UP_TIME
                });
                StopAtModifier.modifier.Add(new ModifierAction
                {
                    modifierName = StopAtModifierType.ROUND_DOWN_TIME.DeclaredName(),
                    modifierDescription = FentevoTranslationKeywords.MM_ROUND_DOWN_TIME
                });

                // Auto-from and auto-to start with only actual and fixed time. Their further
                // actions need the full work-saving license.
                AutoFromModifier.modifier = new List<ModifierAction>();
                AutoFromModifier.modifier.Add(new ModifierAction
                {
                    modifierName = AutoFromModifierType.ACTUAL_TIME.ToString(),
                    modifierDescription = FentevoTranslationKeywords.MM_USE_ACTUAL_TIME
                });
                AutoFromModifier.modifier.Add(new ModifierAction
                {
                    modifierName = AutoFromModifierType.FIXED_TIME.ToString(),
                    modifierDescription = FentevoTranslationKeywords.MM_USE_FIXED_TIME
                });

                AutoToModifier.modifier = new List<ModifierAction>();
                AutoToModifier.modifier.Add(new ModifierAction
                {
                    modifierName = AutoToModifierType.ACTUAL_TIME.ToString(),
                    modifierDescription = FentevoTranslationKeywords.MM_USE_ACTUAL_TIME
                });
                AutoToModifier.modifier.Add(new ModifierAction
                {
                    modifierName = AutoToModifierType.FIXED_TIME.ToString(),
                    modifierDescription = FentevoTranslationKeywords.MM_USE_FIXED_TIME
                });

                // Max duration gets one basic action, summing durations. Its limiting and rounding
                // actions come only from the full license.
                MaxDurationModifier.modifier = new List<ModifierAction>();
                MaxDurationModifier.modifier.Add(new ModifierAction { modifierName = MaxDurationModifierType.SUM_DURATION.DeclaredName(), modifierDescription = FentevoTranslationKeywords.MM_SUM_DURATIONS });


                // The fields are added by reference, so actions appended in the next block also
                // appear in these registered entries.
                allIntervalsModifiers.Add(StartAtModifier);
                allIntervalsModifiers.Add(StopAtModifier);
                allIntervalsModifiers.Add(AutoFromModifier);
                allIntervalsModifiers.Add(AutoToModifier);
                allIntervalsModifiers.Add(MaxDurationModifier);
            }

            // This license is one of the two tested above, so the lists appended to here were just
            // created in this call and the modifiers are already registered. With it the counts
            // become ten for start, ten for stop, six for auto-from, six for auto-to and ten for
            // max duration. With only the advanced license they stay at six, six, two, two and
            // one.
            if (CodeksConfigManager.haveLicense(LicCode.INTERVAL_WORK_SAVING, LicSubCode.BASIC))
            {
                // The full-license start actions are rounding to a defined time (up or down) and
                // rounding with added or subtracted minutes. Stop gets the same four below, with
                // the same keywords.
                StartAtModifier.modifier.Add(new ModifierAction
                {
                    modifierName = StartAtModifierType.ROUND_DEFINED_TIME_UP.ToString(),
                    modifierDescription = FentevoTranslationKeywords.MM_ROUND_UP_DEFINED_TIME
                });
                StartAtModifier.modifier.Add(new ModifierAction
                {
                    modifierName = StartAtModifierType.ROUND_DEFINED_TIME_DOWN.ToString(),
                    modifierDescription = FentevoTranslationKeywords.MM_ROUND_DOWN_DEFINED_TIME
                });
                StartAtModifier.modifier.Add(new ModifierAction { modifierName = StartAtModifierType.ROUND_ADD_MINUTES.DeclaredName(), modifierDescription = FentevoTranslationKeywords.MM_ROUND_UP_MINUTES });
                StartAtModifier.modifier.Add(new ModifierAction { modifierName = StartAtModifierType.ROUND_SUB_MINUTES.DeclaredName(), modifierDescription = FentevoTranslationKeywords.MM_ROUND_DOWN_MINUTES });

                StopAtModifier.modifier.Add(new ModifierAction
                {
                    modifierName = StopAtModifierType.ROUND_DEFINED_TIME_UP.ToString(),
                    modifierDescription = FentevoTranslationKeywords.MM_ROUND_UP_DEFINED_TIME
                });
                StopAtModifier.modifier.Add(new ModifierAction
                {
                    modifierName = StopAtModifierType.ROUND_DEFINED_TIME_DOWN.ToString(),
                    modifierDescription = FentevoTranslationKeywords.MM_ROUND_DOWN_DEFINED_TIME
                });
                StopAtModifier.modifier.Add(new ModifierAction { modifierName = StopAtModifierType.ROUND_ADD_MINUTES.DeclaredName(), modifierDescription = FentevoTranslationKeywords.MM_ROUND_UP_MINUTES });
                StopAtModifier.modifier.Add(new ModifierAction { modifierName = StopAtModifierType.ROUND_SUB_MINUTES.DeclaredName(), modifierDescription = FentevoTranslationKeywords.MM_ROUND_DOWN_MINUTES });

                // Both auto-from and auto-to gain the two day-work-time actions. Auto-from then
                // adds defined time and duration, while auto-to adds its by-hour and in-time
                // duration variants instead.
                AutoFromModifier.modifier.Add(new ModifierAction { modifierName = AutoFromModifierType.DAY_WORK_TIME.DeclaredName(), modifierDescription = FentevoTranslationKeywords.MM_SET_DAY_WORK_TIME });
                AutoFromModifier.modifier.Add(new ModifierAction { modifierName = AutoFromModifierType.DAY_WORK_TIME_TO_WORKOBLIGATION.ToString(), modifierDescription = FentevoTranslationKeywords.MM_SET_DAY_WORK_TIME_TO_WO });
                AutoFromModifier.modifier.Add(new ModifierAction { modifierName = AutoFromModifierType.DEFINED_TIME.ToString(), modifierDescription = FentevoTranslationKeywords.MM_SET_INTERVAL_FIXED_TIME });
                AutoFromModifier.modifier.Add(new ModifierAction { modifierName = AutoFromModifierType.DURATION.ToString(), modifierDescription = FentevoTranslationKeywords.MM_SET_INTERVAL_DURATION });

                // Adds the same two day-work-time entries and keywords as auto-from, so both ends
                // offer matching work-time choices.
                AutoToModifier.modifier.Add(new ModifierAction { modifierName = AutoToModifierType.DAY_WORK_TIME.DeclaredName(), modifierDescription = FentevoTranslationKeywords.MM_SET_DAY_WORK_TIME });
                AutoToModifier.modifier.Add(new ModifierAction { modifierName = AutoToModifierType.DAY_WORK_TIME_TO_WORKOBLIGATION.ToString(), modifierDescription = FentevoTranslationKeywords.MM_SET_DAY_WORK_TIME_TO_WO });
                AutoToModifier.modifier.Add(new ModifierAction { modifierName = AutoToModifierType.DURATION_BY_HOUR.DeclaredName(), modifierDescription = FentevoTranslationKeywords.MM_SET_DURATION_NO_RETURN_BY_HOUR });
                AutoToModifier.modifier.Add(new ModifierAction { modifierName = AutoToModifierType.DURATION_IN_TIME.DeclaredName(), modifierDescription = FentevoTranslationKeywords.MM_SET_DURATION_NO_RETURN_IN_TIME });

                // The order of these appends is the order callers see, because GetAll hands out
                // this structure as it is. Max duration ends with nine additions after its single
                // basic action.
                MaxDurationModifier.modifier.Add(new ModifierAction { modifierName = MaxDurationModifierType.CLEAR_AFTER_INTERVAL.DeclaredName(), modifierDescription = FentevoTranslationKeywords.MM_CLEAR_AFTER_EACH_INTERVAL });

                MaxDurationModifier.modifier.Add(new ModifierAction { modifierName = MaxDurationModifierType.ROUND_TO_WORKOBLIGATION.DeclaredName(), modifierDescription = FentevoTranslationKeywords.MM_ROUND_INTERVAL_SUM_DOWN_TO_WO });
                MaxDurationModifier.modifier.Add(new ModifierAction { modifierName = MaxDurationModifierType.ROUND_DOWN.ToString(), modifierDescription = FentevoTranslationKeywords.MM_ROUND_INTERVAL_SUM_DOWN });

                MaxDurationModifier.modifier.Add(new ModifierAction { modifierName = MaxDurationModifierType.DAY_WORK_TIME.DeclaredName(), modifierDescription = FentevoTranslationKeywords.MM_LIMIT_DAY_WORK_TIME });
                MaxDurationModifier.modifier.Add(new ModifierAction { modifierName = MaxDurationModifierType.DAY_WORK_TIME_TO_WORKOBLIGATION.DeclaredName(), modifierDescription = FentevoTranslationKeywords.MM_LIMIT_DAY_WORK_TIME_TO_WO });

                MaxDurationModifier.modifier.Add(new ModifierAction { modifierName = MaxDurationModifierType.SUM_DURATION_TO_IN_END.DeclaredName(), modifierDescription = FentevoTranslationKeywords.MM_SUM_DUR_TO_IN__END });
                MaxDurationModifier.modifier.Add(new ModifierAction { modifierName = MaxDurationModifierType.SET_DAY_WORK_TIME.DeclaredName(), modifierDescription = FentevoTranslationKeywords.MM_SET_DAY_WORK_TIME });
                MaxDurationModifier.modifier.Add(new ModifierAction { modifierName = MaxDurationModifierType.SET_DAY_WORK_TIME_TO_WORKOBLIGATION.DeclaredName(), modifierDescription = FentevoTranslationKeywords.MM_SET_DAY_WORK_TIME_TO_WO });
                //JIT-4020
                MaxDurationModifier.modifier.Add(new ModifierAction { modifierName = MaxDurationModifierType.SUM_DURATION_PER_LOCATION.DeclaredName(), modifierDescription = FentevoTranslationKeywords.MM_SUM_DURATION_PER_LOCATION });
            }
        }

        /// <summary>
        /// Returns the live list, not a copy. A later PrepareModifierList call clears and refills
        /// the very list a caller holds, and any change a caller makes to it changes the shared
        /// state.
        /// </summary>
        public List<IntervalModifier> GetAll()
        {
            return allIntervalsModifiers;
        }
    }
}
