/*
 * Connects group counters to the shared object collections. A group counter is a record that ties
 * an owner object, such as a department, to a place and a condition. For a department, the whole
 * setup is rebuilt. First the existing group counters are deleted, along with their conditions,
 * condition actions and counters. Then each configured place gets a permanent counter, and each
 * reader-connected passage under that place gets an entry or exit condition that changes the
 * counter. GetGroupCounterData works the other way, joining group counters back to places,
 * conditions and counters to report a limit and a current value per parent place.
 */
using Fentevo.Domain;
using System;
using System.Collections.Generic;
using System.Linq;
using Fentevo.DomainMapper;

namespace Fentevo.Application.Repositories
{
    public class GroupCountersRepository
    {
        public static List<GroupCounter> GetAll(GroupCounterTypes type)
        {
            var result = FentevoObjectCollection<GroupCounter>.GetAll().Where(gc => gc.ObjectType == type).ToList();
            return result;
        }

        /// <summary>
        /// A placeId of 0 turns off the place filter, so every group counter of the given type and
        /// object matches.
        /// </summary>
        public static List<GroupCounter> GetForObject(GroupCounterTypes type, int referencedId, int placeId = 0)
        {
            var result = FentevoObjectCollection<GroupCounter>.GetAll()
                .Where(gc => gc.ObjectType == type &&
                            gc.ObjectId == referencedId &&
                            (placeId == 0 || gc.PlaceId == placeId)
                ).ToList();
            return result;

        }

        public static int Save(GroupCounter groupCounter)
        {
            return FentevoObjectCollection<GroupCounter>.Save(groupCounter);
        }

        /// <summary>
        /// Every dependent record is collected before any delete runs, because the condition ids
        /// come from the group counters and the counter ids come from the conditions. The lists are
        /// materialized with ToList, so the lookups are complete before removal starts.
        /// </summary>
        public static void DeleteForObject(GroupCounterTypes type, int referencedId, int placeId = 0)
        {
            var oldGroupCounters = GetForObject(type, referencedId, placeId);

            var oldConditionIds = oldGroupCounters.Select(pc => pc.ConditionId);
            var oldConditions = FentevoObjectCollection<Condition>.GetAll()
                .Where(c => oldConditionIds.Contains(c.Id))
                .ToList();

            var oldConditionActions = FentevoObjectCollection<ConditionAction>.GetAll()
                .Where(ca => oldConditionIds.Contains(ca.ConditionId))
                .ToList();

            // Distinct is needed because all passage conditions of one place point at the same
            // counter. Without it, that counter id would appear once per passage.
            var oldCounterIds = oldConditions.Select(c => c.CCounterId).Distinct();
            var oldCounters = FentevoObjectCollection<Counter>.GetAll()
                .Where(c => oldCounterIds.Contains(c.Id))
                .ToList();

            FentevoObjectCollection<GroupCounter>.Delete(oldGroupCounters, true);
            FentevoObjectCollection<Condition>.Delete(oldConditions, true);
            FentevoObjectCollection<ConditionAction>.Delete(oldConditionActions, true);
            FentevoObjectCollection<Counter>.Delete(oldCounters, true);
        }

        /// <summary>
        /// Replaces the department's configuration rather than merging with it: everything from
        /// DeleteForObject is removed first. A place that fails CheckPresenceConfigured is skipped
        /// silently and ends up with no counter at all.
        /// </summary>
        public static void AddGroupCountersToDepartment(int departmentId, List<GroupCounterData> groupCounters)
        {
            DeleteForObject(GroupCounterTypes.Department, departmentId);

            var dep = DepartmentsRepository.Get(departmentId, true);
            foreach (var parking in groupCounters)
            {
                var parkingPlace = PlacesRepository.GetPlace(parking.PlaceId);
                if (!PlacesRepository.CheckPresenceConfigured(parkingPlace))
                    continue;

                var counter = new Counter
                {
                    Type = CounterType.Permanent,
                    Name = dep.Name + " counter on " + parkingPlace.Name,
                    Description = "Parking counter for department " + dep.Name + " on place " + parkingPlace.GetFullName(),
                    MaxValue = parking.MaxValue,
                    Value = parking.CurrentValue,
                    Wrap = false
                };
                // The conditions below read counter.Id, so this call has to come before them.
                CountersRepository.Create(counter);

                // Only children that have a connected reader are kept, because each passage's
                // direction is read from that reader.
                var passages = PlacesRepository.GetPlaceChildren(parkingPlace, 4).Where(p => p.ConnectedReader > 0).ToList();
                foreach (var pass in passages)
                {
                    var reada = PlacesRepository.GetConnectedReader(pass.Id);
                    var direction = reada.GetParameterValue("Direction");

                    // The direction parameter is compared as the string form of the enum's integer
                    // value. A reader with any other value, or none, is skipped, so that passage
                    // gets no condition and no group counter.
                    if (direction != ((int) Direction.Entry).ToString() && direction != ((int) Direction.Exit).ToString())
                        continue;

                    var cond = new Condition
                    {
                        Enabled = true,
                        SkipOnOldEvent = true,
                        AndMode = true,
                        ParentPlaceId = 0,
                    };

                    // For an entry, the condition holds while the counter is above 0. Then it
                    // decrements the counter and uses ac_parking_available; otherwise it takes the
                    // full actions. Example: with MaxValue 50 and Value 1, one entry passes and
                    // drops Value to 0, and the next entry fails the > 0 test.
                    if (direction == ((int) Direction.Entry).ToString())
                    {
                        cond.Name = "Entry condition";
                        cond.Description = "Entry condition for department " + dep.Name + " on passage " + pass.Name;
                        cond.CCounterOperand = ">";
                        cond.CCounterValue = 0;
                        cond.CCounterId = counter.Id;
                        cond.ConditionActions = new List<ConditionAction>();
                        cond.ConditionActions.Add(new ConditionAction
                        {
                            ConditionResult = true,
                            CounterId = counter.Id,
                            CounterOperand = "--",
                            AccessFunction = 1,
                            ActionKeyword = "ac_parking_available",
                            AddCounterToActionString = true
                        });
                        cond.ConditionActions.Add(new ConditionAction
                        {
                            ConditionResult = false,
                            AccessFunction = 3,
                            ActionKeyword = "ac_parking_full",
                            AddCounterToActionString = true,
                            NewEventId = 40
                        });
                    }
                    else
                    {
                        // For an exit, the condition sets no counter test and its single action
                        // increments the counter.
                        cond.Name = "Exit condition";
                        cond.Description = "Exit condition for department " + dep.Name + " on passage " + pass.Name;
                        cond.ConditionActions = new List<ConditionAction>
                        {
                            new ConditionAction { CounterId = counter.Id, CounterOperand = "++" }
                        };
                    }
                    ConditionsRepository.Create(cond);
                    // The group counter stores the passage id, not the parking place id. That is
                    // why GetGroupCounterData reports place.ParentId to get back to the place
                    // above the passage.
                    var gc = new GroupCounter
                    {
                        ObjectType = GroupCounterTypes.Department,
                        ObjectId = departmentId,
                        PlaceId = pass.Id,
                        ConditionId = cond.Id
                    };
                    Save(gc);
                }
            }
        }

        public static List<GroupCounterData> GetGroupCounterData(GroupCounterTypes type, int referencedId)
        {
            var groupCounterConditions = GetForObject(type, referencedId);

            // These filters load only the places, conditions and counters that the group counters
            // refer to, so the joins below work on small lists.
            var allPlaces = PlacesRepository.All().Where(p => groupCounterConditions.Select(pc => pc.PlaceId).Contains(p.Id)).ToList();
            var allConditions = ConditionsRepository.GetAll().Where(cond => groupCounterConditions.Select(pc => pc.ConditionId).Contains(cond.Id)).ToList();
            var allCounters = CountersRepository.GetAll().Where(cnt => allConditions.Select(cond => cond.CCounterId).Contains(cnt.Id)).ToList();

            // The joins are inner joins, so any group counter whose place, condition or counter is
            // missing drops out of the result.
            var result = groupCounterConditions
                        .Join(
                            allPlaces,
                            gc => gc.PlaceId,
                            place => place.Id,
                            (gc, place) => new { gc, place })
                        .Join(
                            allConditions,
                            gcPlace => gcPlace.gc.ConditionId,
                            cond => cond.Id,
                            (gcPlace, cond) => new { gcPlace, cond })
                        .Join(
                            allCounters,
                            gcPlaceCond => gcPlaceCond.cond.CCounterId,
                            cnt => cnt.Id,
                            (gcPlaceCond, cnt) => new GroupCounterData
                            {
                                GroupCounterId = gcPlaceCond.gcPlace.gc.Id,
                                PlaceId = gcPlaceCond.gcPlace.place.ParentId,
                                MaxValue = cnt.MaxValue,
                                CurrentValue = cnt.Value
                            })
                        .GroupBy(ppc => ppc.PlaceId)
                        .Select(g => g.First())
                        .ToList();
            return result;
        }
    }
}
