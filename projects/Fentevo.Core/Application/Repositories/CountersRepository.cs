using System;
using System.Collections.Generic;
using System.Linq;
using Fentevo.Application.Managers;
using Fentevo.Domain;
using Fentevo.DomainMapper;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Translations;

namespace Fentevo.Application.Repositories
{
    /// <summary>
    /// Counters (people or cars at a place, parking places of a location). A parking counter of a
    /// location is either the location's master of its subtype or a child whose value changes move
    /// the master's. A value stays between MinValue and MaxValue; a wrapping counter goes round.
    /// </summary>
    public class CountersRepository
    {
        public static List<Counter> GetAll()
        {
            return FentevoObjectCollection<Counter>.GetAll();
        }

        /// <summary>The counter, or null when there is none or it was deleted.</summary>
        public static Counter Get(int id)
        {
            var counter = FentevoObjectCollection<Counter>.GetIfSet(id);
            return counter == null || counter.Deleted ? null : counter;
        }

        public static int Create(Counter counter)
        {
            counter.Id = 0;
            return FentevoObjectCollection<Counter>.Save(counter);
        }

        public static int Update(Counter counter)
        {
            return FentevoObjectCollection<Counter>.Save(counter);
        }

        public static void Delete(int id)
        {
            var counter = Get(id);
            if (counter != null)
                FentevoObjectCollection<Counter>.Delete(counter);
        }

        /// <summary>Stores the value (kept in the counter's range, or wrapped round) and returns what was stored.</summary>
        public static int SetValue(Counter counter, int value)
        {
            if (counter.Wrap && value > counter.MaxValue)
                value = counter.MinValue;
            else if (counter.Wrap && value < counter.MinValue)
                value = counter.MaxValue;
            else
                value = Math.Clamp(value, counter.MinValue, Math.Max(counter.MinValue, counter.MaxValue));
            counter.Value = value;
            FentevoObjectCollection<Counter>.Save(counter);
            return value;
        }

        /// <summary>
        /// After a change of the counter's value outside an event (from the REST layers): the on-change
        /// conditions of the counter that the change meets run their actions that need no event
        /// (macro, function group, access function) on the counter's places, or on the action's
        /// target place.
        /// </summary>
        public static void CheckAndTriggerCounterOnChangeActions(Counter counter, int oldValue, int newValue)
        {
            var operation = newValue > oldValue ? PlaceCounterAction.Increment : newValue < oldValue ? PlaceCounterAction.Decrement : PlaceCounterAction.DoNothing;
            var placeIds = PlaceCountersRepository.GetPlaceCountersByCounterId(counter.Id).Select(pc => pc.PlaceId).Distinct().ToList();
            foreach (var onChange in PlaceCountersRepository.GetCountersOnChangeConditionsForLocation(counter.Id))
            {
                var condition = ConditionsRepository.Get(onChange.ConditionId);
                if (condition == null || !PlaceCountersRepository.ConditionMet(condition, oldValue, newValue, operation))
                    continue;
                foreach (var action in ConditionsRepository.GetConditionActions(condition, true))
                {
                    foreach (int placeId in placeIds)
                    {
                        if (action.MacroId > 0)
                            HardwareManager.Instance.ExecuteFunction(FENVIROFunction.ExecuteMacro, placeId, action.MacroId);
                    }
                    if (action.FunctionGroupId > 0)
                    {
                        var funcGroup = FentevoObjectCollection<FuncGroup>.GetIfSet(action.FunctionGroupId);
                        if (funcGroup != null)
                            foreach (var item in FentevoObjectCollection<FuncGroupItem>.GetByPropertyIfSet("FuncGroupId", funcGroup.Id))
                                HardwareManager.Instance.ExecuteFunction(item.Function, item.PlaceId, item.MacroId);
                    }
                    if (action.AccessFunction > 0 && (FENVIROFunction)action.AccessFunction != FENVIROFunction.SetCounterValue)
                    {
                        foreach (int placeId in action.TargetPlaceId > 0 ? new List<int> { action.TargetPlaceId } : placeIds)
                            HardwareManager.Instance.ExecuteFunction((FENVIROFunction)action.AccessFunction, placeId);
                    }
                }
            }
        }

        /// <summary>
        /// Makes the parking counters of a location (of this subtype) the given ones: counters given
        /// without an id are added, given ones are saved, and the location's counters not given are
        /// deleted with their place links. A counter given without a name gets the translated
        /// "parking counter"; a child without a parent is put under the location's master.
        /// </summary>
        public static void UpdateParkingCounters(ParkingCounterType subtype, int locationId, List<Counter> counters, string language)
        {
            counters ??= new List<Counter>();
            var existing = GetAll().Where(c => c.Type == CounterType.CT_PARKING_COUNTER && c.CounterSubtype == subtype && c.CounterLocationId == locationId).ToList();
            foreach (var counter in existing.Where(c => !counters.Any(n => n.Id == c.Id)))
            {
                PlaceCountersRepository.RemovePlaceCountersAndConditionsByCounterId(counter.Id);
                FentevoObjectCollection<Counter>.Delete(counter);
            }

            foreach (var counter in counters.OrderByDescending(c => c.IsMaster))
            {
                counter.Type = CounterType.CT_PARKING_COUNTER;
                counter.CounterSubtype = subtype;
                counter.CounterLocationId = locationId;
                if (string.IsNullOrWhiteSpace(counter.Name))
                    counter.Name = TranslationManager.Translate("mm_parking_counter", "Parking counter", language);
                if (!counter.IsMaster && counter.ParentId == 0)
                    counter.ParentId = GetAll().FirstOrDefault(c => c.IsMaster && c.Type == CounterType.CT_PARKING_COUNTER && c.CounterSubtype == subtype && c.CounterLocationId == locationId)?.Id ?? 0;
                if (counter.Id != 0 && !existing.Any(c => c.Id == counter.Id))
                    counter.Id = 0;
                FentevoObjectCollection<Counter>.Save(counter);
            }
        }
    }
}
