/*
 * Stores and queries place counters, their on-change conditions and the condition actions tied to
 * them, and decides whether a condition matches a counter change or an event. Every read loads a
 * whole collection through DomainMapper.FentevoObjectCollection<T> and filters it in memory with
 * LINQ. The sync methods compare stored Ids with incoming Ids to decide what to delete, add or
 * update. Removal always runs child-first: condition actions, then conditions, then the counter or
 * link record. The class has no fields, so no state is kept between calls.
 */
using Fentevo.Domain;
using System.Collections.Generic;
using System.Linq;
using Fentevo.DomainMapper;
using DomainMapper = Fentevo.DomainMapper;

namespace Fentevo.Application.Repositories;

/// <summary>
/// All members are static and stateless, so callers use the class directly. Each query loads every
/// stored record of its type before filtering, so cost grows with the whole collection, not with
/// the result.
/// </summary>
public class PlaceCountersRepository
{
    public static List<PlaceCounter> GetAll()
    {
        return DomainMapper.FentevoObjectCollection<PlaceCounter>.GetAll();
    }

    public static void Create(PlaceCounter placeCounter)
    {
        DomainMapper.FentevoObjectCollection<PlaceCounter>.Save(placeCounter);
    }

    public static void Remove(PlaceCounter placeCounter)
    {
        DomainMapper.FentevoObjectCollection<PlaceCounter>.Delete(placeCounter);
    }

    /// <summary>
    /// Returns an empty list when no counter is linked to the place.
    /// </summary>
    public static List<PlaceCounter> GetPlaceCountersForPlace(int placeId)
    {
        return DomainMapper.FentevoObjectCollection<PlaceCounter>.GetAll()
            .Where(pc => pc.PlaceId == placeId).ToList();
    }

    public static List<PlaceCounter> GetPlaceCountersByCounterId(int counterId)
    {
        return DomainMapper.FentevoObjectCollection<PlaceCounter>.GetAll()
            .Where(pc => pc.CounterId == counterId).ToList();
    }

    /// <summary>
    /// Filters on-change conditions only by CounterId.
    /// </summary>
    public static List<CounterOnChangeCondition> GetCountersOnChangeConditionsForLocation(int counterId)
    {
        return DomainMapper.FentevoObjectCollection<CounterOnChangeCondition>.GetAll()
            .Where(cocc => cocc.CounterId == counterId).ToList();
    }

    /// <summary>
    /// Looks the record up through the property named "Id".
    /// </summary>
    public static CounterOnChangeCondition GetCounterOnChangeConditionById(int counterOnChangeConditionId)
    {
        return DomainMapper.FentevoObjectCollection<CounterOnChangeCondition>.GetOneByPropertyIfSet("Id", counterOnChangeConditionId);
    }

    /// <summary>
    /// The argument is an on-change condition Id, not a condition Id. The method resolves that
    /// record first, then returns every action whose ConditionId equals the record's ConditionId.
    /// </summary>
    public static List<ConditionAction> GetConditionActionsForOnChangeActionId(int counterOnChangeConditionId)
    {
        CounterOnChangeCondition cocc = GetCounterOnChangeConditionById(counterOnChangeConditionId);

        return DomainMapper.FentevoObjectCollection<ConditionAction>.GetAll()
            .Where(ca => ca.ConditionId == cocc.ConditionId).ToList();
    }

    /// <summary>
    /// Syncs the stored counters of one place with the given list by Id. Stored {1,2} and incoming
    /// {2,0} delete 1, save 0 as new and update 2. Ids are matched with FirstOrDefault, so if
    /// several incoming counters share an Id, only the first of them is used.
    /// </summary>
    public static void UpdatePlaceCounters(int placeId, List<PlaceCounter> counters)
    {
        List<PlaceCounter> existingCounters = DomainMapper.FentevoObjectCollection<PlaceCounter>.GetAll()
            .Where(plc => plc.PlaceId == placeId).ToList();

        List<int> existingCountersIds = existingCounters.Select(cpc => cpc.Id).ToList();
        List<int> countersIds = counters.Select(ctr => ctr.Id).ToList();


        foreach (int placeCounterId in existingCountersIds)
        {
            if (!countersIds.Contains(placeCounterId))
            {
                PlaceCounter counterToDelete = existingCounters.FirstOrDefault(cpc => cpc.Id == placeCounterId);
                // The counter's conditions are removed before the counter itself, so no condition
                // is left pointing at a removed PlaceCounterId.
                List<Condition> conditions = ConditionsRepository.GetConditionsForPlaceCounter(placeCounterId);
                if (conditions != null && conditions.Count > 0)
                {
                    ConditionsRepository.Delete(conditions);
                }
                DomainMapper.FentevoObjectCollection<PlaceCounter>.Delete(counterToDelete, true);
            }
        }

        foreach (int counterId in countersIds)
        {
            if (!existingCountersIds.Contains(counterId))
            {
                PlaceCounter counterToAdd = counters.FirstOrDefault(c => c.Id == counterId);
                // PlaceId is overwritten, so a new counter always joins this place whatever the
                // caller set.
                counterToAdd.PlaceId = placeId;
                DomainMapper.FentevoObjectCollection<PlaceCounter>.Save(counterToAdd);
            }
            else
            {
                PlaceCounter counterToEdit = counters.FirstOrDefault(c => c.Id == counterId);
                PlaceCounter oldCounter = existingCounters.FirstOrDefault(c => c.Id == counterId);

                if (oldCounter != null && counterToEdit != null)
                {
                    // Only Operation is copied onto the stored counter. All other incoming fields
                    // are ignored for counters that already exist.
                    oldCounter.Operation = counterToEdit.Operation;
                    DomainMapper.FentevoObjectCollection<PlaceCounter>.Save(oldCounter);
                }
            }
        }
    }

    public static void AddSaveCounterOnChangeCondition(CounterOnChangeCondition cocc)
    {
        DomainMapper.FentevoObjectCollection<CounterOnChangeCondition>.Save(cocc);
    }

    /// <summary>
    /// Only deletes. Stored on-change conditions whose Ids are missing from the list are removed
    /// along with their condition and its actions. Entries in the list are neither added nor
    /// changed here; saving goes through AddSaveCounterOnChangeCondition.
    /// </summary>
    public static void UpdateCounterOnChangeConditions(int counterId, List<CounterOnChangeCondition> conditions)
    {
        List<CounterOnChangeCondition> existingConditions = GetCountersOnChangeConditionsForLocation(counterId);


        List<int> existingConditionIds = existingConditions.Select(ec => ec.Id).ToList();
        List<int> conditionIds = conditions.Select(c => c.Id).ToList();

        foreach (int existingCondition in existingConditionIds)
        {
            if (!conditionIds.Contains(existingCondition))
            {
                CounterOnChangeCondition coccToDelete = existingConditions.FirstOrDefault(ec => ec.Id == existingCondition);
                // The condition lookup and the removal of its actions run for any ConditionId.
                // Only deleting the condition itself is skipped when ConditionId is 0 or less.
                Condition conditionToDelete = ConditionsRepository.Get(coccToDelete.ConditionId);
                List<ConditionAction> conditionActions = ConditionsRepository.GetAllConditionActions(conditionToDelete);
                ConditionsRepository.DeleteConditionActions(conditionActions);
                if (coccToDelete.ConditionId > 0)
                {
                    ConditionsRepository.Delete(coccToDelete.ConditionId);
                }
                // The link record is removed last, after the condition and actions it points to.
                DomainMapper.FentevoObjectCollection<CounterOnChangeCondition>.Delete(coccToDelete);
            }
        }
    }

    public static List<Condition> GetPlaceCounterConditions(int placeCounterId)
    {
        List<Condition> placeCounterConditions = DomainMapper.FentevoObjectCollection<Condition>.GetAll()
            .Where(c => c.PlaceCounterId == placeCounterId).ToList();

        return placeCounterConditions;
    }

    /// <summary>
    /// Works in three passes. First it collects the stored Ids that are absent from the list, then
    /// it creates or updates each incoming condition, and last it deletes the collected ones.
    /// Example: stored {4,5} and incoming {5,0} create 0, update 5 and delete 4.
    /// </summary>
    public static void SavePlaceCounterConditions(int placeCounterId, List<Condition> placeCounterConditions)
    {
        List<Condition> existingPlaceCounterConditions = GetPlaceCounterConditions(placeCounterId);

        List<int> existingPlaceCounterConditionIds = existingPlaceCounterConditions.Select(c => c.Id).ToList();
        List<int> currentPlaceCounterConditionIds = placeCounterConditions.Select(pcc => pcc.Id).ToList();

        List<int> conditionsToDelete = new List<int>();

        foreach (int existingPlaceCounterConditionId in existingPlaceCounterConditionIds)
        {
            if (!currentPlaceCounterConditionIds.Contains(existingPlaceCounterConditionId))
            {
                conditionsToDelete.Add(existingPlaceCounterConditionId);
            }
        }

        foreach (Condition placeCounterCondition in placeCounterConditions)
        {
            // Id 0 marks a new condition. It is bound to this place counter before it is created.
            if (placeCounterCondition.Id == 0)
            {
                placeCounterCondition.PlaceCounterId = placeCounterId;
                ConditionsRepository.Create(placeCounterCondition);
            }
            else
            {
                // The stored copy is reloaded and only the filter fields below are copied. Value,
                // operand and change-type fields keep their stored values.
                Condition conditionToUpdate = ConditionsRepository.Get(placeCounterCondition.Id);

                conditionToUpdate.CEventId = placeCounterCondition.CEventId;
                conditionToUpdate.CUserId = placeCounterCondition.CUserId;
                conditionToUpdate.CDepartmentId = placeCounterCondition.CDepartmentId;
                conditionToUpdate.CGroupId = placeCounterCondition.CGroupId;
                conditionToUpdate.CUserListId = placeCounterCondition.CUserListId;
                conditionToUpdate.CUserType = placeCounterCondition.CUserType;
                conditionToUpdate.COldTAPresence = placeCounterCondition.COldTAPresence;
                conditionToUpdate.CNewTAPresence = placeCounterCondition.CNewTAPresence;

                ConditionsRepository.Update(conditionToUpdate);
            }
        }

        foreach (int conditionId in conditionsToDelete)
        {
            Condition conditionToDelete = existingPlaceCounterConditions.FirstOrDefault(epcc => epcc.Id == conditionId);
            // Each removed condition is deleted on its own through the list overload.
            if (conditionToDelete != null)
            {
                ConditionsRepository.Delete(new List<Condition>() { conditionToDelete });
            }
        }
    }

    /// <summary>
    /// True only when three tests all pass: the old value test, the new value test, and a change
    /// type that matches the action. Example: OldValue 5 with Lower, NewValue 5 with GreaterEqual,
    /// and UponEntry, given oldValue 4, newValue 5 and UponEnter. Then 4&lt;5 holds, 5&gt;=5 holds
    /// and the type matches, so the result is true.
    /// </summary>
    public static bool ConditionMet(Condition cond, int oldValue, int newValue, PlaceCounterAction action)
    {
        bool oldValueMet = ValueComparer(oldValue, cond.OldValue, cond.OldValueOperand);
        bool newValueMet = ValueComparer(newValue, cond.NewValue, cond.NewValueOperand);
        bool actionMatched = false;

        // A change type not listed here leaves actionMatched false, so the condition fails.
        switch (cond.CounterChangeType)
        {
            case FentevoLib.Definitions.CounterValueChangeType.NonSpecific:
                actionMatched = true;
                break;
            case FentevoLib.Definitions.CounterValueChangeType.UponEntry:
                actionMatched = action == PlaceCounterAction.UponEnter;
                break;
            case FentevoLib.Definitions.CounterValueChangeType.UponExit:
                actionMatched = action == PlaceCounterAction.UponExit;
                break;
            case FentevoLib.Definitions.CounterValueChangeType.Manually:
                actionMatched = action == PlaceCounterAction.Manually;
                break;
        }

        if (oldValueMet && newValueMet && actionMatched)
            return true;
        return false;
    }

    /// <summary>
    /// firstValue is the actual counter value on the left of the comparison. Lower with (3,5) tests
    /// 3&lt;5, which is true. NA always passes and an unknown operand always fails.
    /// </summary>
    public static bool ValueComparer(int firstValue, int secondValue, FentevoLib.Definitions.OperandTypes operand)
    {
        switch (operand)
        {
            case FentevoLib.Definitions.OperandTypes.Equal:
                return firstValue == secondValue;
            case FentevoLib.Definitions.OperandTypes.Different:
                return firstValue != secondValue;
            case FentevoLib.Definitions.OperandTypes.Lower:
                return firstValue < secondValue;
            case FentevoLib.Definitions.OperandTypes.LowerEqual:
                return firstValue <= secondValue;
            case FentevoLib.Definitions.OperandTypes.Greater:
                return firstValue > secondValue;
            case FentevoLib.Definitions.OperandTypes.GreaterEqual:
                return firstValue >= secondValue;
            case FentevoLib.Definitions.OperandTypes.NA:
                return true;
            default:
                return false;
        }
    }

    /// <summary>
    /// Only one criterion is ever tested, chosen by priority. An event Id above 0 decides on its
    /// own. Otherwise a user is required, and the first set field among CUserId, CDepartmentId,
    /// CGroupId, CUserListId and the TA presence filters decides. Card type is the fallback.
    /// Example: with CUserId 7 and CDepartmentId 3 both set, only the user Id is compared.
    /// </summary>
    public static bool EvaluateCondition(Condition cond, Managers.EventContext ec)
    {
        if (cond.CEventId > 0)
        {
            // event condition match
            EventType et = EventTypesRepository.Get(cond.CEventId);
            // Event types are compared by Code, not by Id.
            return et.Code == ec.Event.EventType.Code;
        }
        else if (ec.User != null)
        {
            // user condition match

            if (cond.CUserId > 0)
            {
                // user identified - match exactly
                return ec.User.Id == cond.CUserId;
            }
            else if (cond.CDepartmentId > 0)
            {
                // department match
                return ec.User.DepartmentId == cond.CDepartmentId;
            }
            else if (cond.CGroupId > 0)
            {
                // Group match
                List<int> accCols = AccessGroupsRepository.GetAccessCollectionsByUserId(ec.User.Id, ec.Event.EventTime)
                    .Select(ac => ac.Id)
                    .ToList();
                // Group membership is taken at the event's time, so access collections valid only
                // at other times do not match.
                return accCols.Contains(cond.CGroupId);
            }
            else if (cond.CUserListId > 0)
            {
                //User id in List
                UserList u_list = UserListsRepository.Get(cond.CUserListId, true);
                // The user list is loaded with the flag true, and membership is tested on its
                // UsersId.
                return u_list.UsersId.Contains(ec.User.Id);
            }
            else if (cond.COldTAPresence != FentevoLib.Definitions.TAPresenceFilter.AnyStatus || cond.CNewTAPresence != FentevoLib.Definitions.TAPresenceFilter.AnyStatus)
            {   
                // A user without time attendance never matches a presence filter, even though a
                // user is present.
                if (ec.User != null && ec.User.IsTimeAttendance)
                {
                    Domain.TA.TAUserStatus oldstatus = ec.OldUserStatus;

                    Domain.TA.TAUserStatus stat = ec.UserStatus;
                    bool oldstatusRes = true;
                    bool newstatusRes = true;
                    // A missing old status, or AnyStatus on either side, counts as a match for
                    // that side. Both sides must pass.
                    if (oldstatus != null && cond.COldTAPresence != FentevoLib.Definitions.TAPresenceFilter.AnyStatus)
                    {
                        oldstatusRes = EvaluateTAUserStatus(oldstatus, cond.COldTAPresence);
                    }
                    if (cond.CNewTAPresence != FentevoLib.Definitions.TAPresenceFilter.AnyStatus)
                    {
                        newstatusRes = EvaluateTAUserStatus(stat, cond.CNewTAPresence);
                    }
                    return oldstatusRes && newstatusRes;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                // Reached only when no event, user, department, group, list or presence filter is
                // set. The user's CardType must equal CUserType.
                return ec.User.CardType == cond.CUserType;
            }
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Cascades by counter Id in two stages. First each on-change condition is removed with its
    /// actions, its condition and the link. Then each place counter is removed with its conditions
    /// and their actions, and the place counter itself goes last.
    /// </summary>
    public static void RemovePlaceCountersAndConditionsByCounterId(int counterId)
    {
        List<CounterOnChangeCondition> onChangeConditions = PlaceCountersRepository.GetCountersOnChangeConditionsForLocation(counterId);

        foreach (CounterOnChangeCondition occ in onChangeConditions)
        {
            Condition condition = ConditionsRepository.Get(occ.ConditionId);
            List<ConditionAction> conditionActions = ConditionsRepository.GetAllConditionActions(condition);
            ConditionsRepository.DeleteConditionActions(conditionActions);
            ConditionsRepository.Delete(occ.ConditionId);
            DomainMapper.FentevoObjectCollection<CounterOnChangeCondition>.Delete(occ);
        }

        List<PlaceCounter> placeCounters = PlaceCountersRepository.GetPlaceCountersByCounterId(counterId);

        foreach (PlaceCounter pc in placeCounters)
        {
            List<Condition> conditions = PlaceCountersRepository.GetPlaceCounterConditions(pc.Id);

            foreach (Condition c in conditions)
            {
                List<ConditionAction> conditionActions = ConditionsRepository.GetAllConditionActions(c);
                ConditionsRepository.DeleteConditionActions(conditionActions);
                ConditionsRepository.Delete(c.Id);
            }

            DomainMapper.FentevoObjectCollection<PlaceCounter>.Delete(pc);
        }
    }

    /// <summary>
    /// Same cascade as the counter-Id removal, scoped to one place. Actions here are fetched with
    /// GetConditionActions(c, false) instead of GetAllConditionActions.
    /// </summary>
    public static void RemovePlaceCountersForLocation(int placeId)
    {
        List<PlaceCounter> placeCounters = PlaceCountersRepository.GetPlaceCountersForPlace(placeId);

        foreach (PlaceCounter pc in placeCounters)
        {
            List<Condition> conditions = PlaceCountersRepository.GetPlaceCounterConditions(pc.Id);

            foreach (Fentevo.Domain.Condition c in conditions)
            {
                List<ConditionAction> conditionActions = ConditionsRepository.GetConditionActions(c, false);
                ConditionsRepository.DeleteConditionActions(conditionActions);
                ConditionsRepository.Delete(c.Id);
            }

            DomainMapper.FentevoObjectCollection<PlaceCounter>.Delete(pc);
        }
    }

    /// <summary>
    /// OnWork needs the user present. PresentOnHouse needs present and in house. PresentOffWork
    /// needs present and not in house. OffClock needs not present. Any other filter, AnyStatus
    /// included, yields true.
    /// </summary>
    static bool EvaluateTAUserStatus(Domain.TA.TAUserStatus status, FentevoLib.Definitions.TAPresenceFilter filter)
    {
        bool resStatus = true;
        switch (filter)
        {
            case Fentevo.FentevoLib.Definitions.TAPresenceFilter.OnWork:
                resStatus = status.IsPresent;
                break;
            case Fentevo.FentevoLib.Definitions.TAPresenceFilter.PresentOnHouse:
                resStatus = (status.IsPresent && status.IsInHouse );
                break;
            case Fentevo.FentevoLib.Definitions.TAPresenceFilter.PresentOffWork:
                resStatus = (status.IsPresent && !status.IsInHouse );
                break;
            case Fentevo.FentevoLib.Definitions.TAPresenceFilter.OffClock:
                resStatus = !status.IsPresent;
                break;
        }
        return resStatus;
    }
}
