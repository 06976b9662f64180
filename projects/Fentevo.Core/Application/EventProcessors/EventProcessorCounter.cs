/*
 * Applies an event to the software counters linked to the event's place, moving each counter by
 * one step and running the actions configured for its value changes. Process picks the display
 * language, loads the place's counters, drops those whose location conditions fail, and turns an
 * Automatic operation into the event context's in-house change value. Standard counters move only
 * within their min/max range. Parking counters also show a no-free-spaces message on the
 * controller LCD when empty, and master counters first update the user's department, access-group
 * or user-list sub-counters, whose met conditions decide whether the master moves. ExecuteActions
 * is the shared last step: it writes translated text to the LCD, rewrites event fields and starts
 * macros, function groups or access functions through HardwareManager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.Domain;
using Fentevo.DomainMapper;
using PelmeRia;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Translations;
using Fentevo.FentevoLib.Definitions;

namespace Fentevo.Application.EventProcessors
{
    /// <summary>
    /// Derives from the generic EventProcessorBase with itself as the type argument. Process is the
    /// entry point and changes the passed EventContext (event notes, event id) as a side effect,
    /// while ExecuteActions is its private helper.
    /// </summary>
    internal class EventProcessorCounter : EventProcessorBase<EventProcessorCounter>
    {
        /// <summary>
        /// The logger is taken once per instance; every debug line here uses DBG_DEVELOPMENT_INFO
        /// and passes the calling method's name as the last argument.
        /// </summary>
        private IMessageLog log = MessageLogFactory.GetMessageLogger();

        /// <summary>
        /// Processes event for counters
        /// </summary>
        /// <param name="ec"></param>
        public override void Process(EventContext ec)
        {
            log.LogMessage(Message.DBG_DEVELOPMENT_INFO, "IN", "", "Process");

            // Starts from the configured default and is replaced only when the event has a user
            // with a non-empty language; it is passed down so every translated LCD text uses it.
            String userLanguage = CodeksConfigManager.codeksDefaultLanguage;

            if (ec.User != null && !String.IsNullOrEmpty(ec.User.Language))
            {
                userLanguage = ec.User.Language;
            }

            // ec.Place is dereferenced without a null check, so the event context must carry a
            // place.
            Place eventPlace = ec.Place;
            // When the place has software counters disabled, the method does nothing.
            if (eventPlace.EnableSoftwareCounters) { 

                List<PlaceCounter> placeCounters = PlaceCountersRepository.GetPlaceCountersForPlace(eventPlace.Id);

                foreach (PlaceCounter pc in placeCounters)
                {
                    log.LogMessage(Message.DBG_DEVELOPMENT_INFO, "Processing place counter Id: " + pc.Id, "", "Process");

                    // A local copy, so replacing Automatic below affects only this iteration and
                    // leaves the stored place counter unchanged.
                    PlaceCounterAction operation = pc.Operation;

                    //load location condition
                    List<Condition> condListLocation = PlaceCountersRepository.GetPlaceCounterConditions(pc.Id);
                    // Every condition must hold, and evaluation stops at the first one that fails;
                    // an empty list means the counter applies unconditionally.
                    if (condListLocation.Count > 0)
                    {
                        bool locationConditionMet = true;
                        foreach (Condition locCond in condListLocation)
                        {
                            bool condMet = PlaceCountersRepository.EvaluateCondition(locCond, ec);
                            if (!condMet)
                            {
                                locationConditionMet = false;
                                break;
                            }
                        }
                        if (!locationConditionMet)
                        {
                            // A failed location condition skips the counter entirely: no value
                            // change and no actions.
                            continue; //procesijre sljedeci counter
                        }
                    }

                    // IsInHouseChange holds a PlaceCounterAction value, so for Automatic links the
                    // event context decides between increment, decrement and do nothing.
                    if (operation == PlaceCounterAction.Automatic)
                    {
                        operation = ec.IsInHouseChange;
                    }

                    // An unknown counter id is skipped without any message.
                    Counter ctr = CountersRepository.Get(pc.CounterId);
                    if (ctr != null)
                    {
                        log.LogMessage(Message.DBG_DEVELOPMENT_INFO, "Processing counter Id: " + ctr.Id + " " + ctr.Name, "", "Process");

                        if (ctr.Type == CounterType.Standard)
                        {
                            // Increment and Decrement move the value by one; DoNothing and any
                            // other operation leave it unchanged, which still passes the range
                            // check and stores the same value. Example: Value 5, Min 0, Max 10,
                            // Increment gives 6, which is stored; at Value 10 an increment gives
                            // 11, so nothing is stored and no condition is checked.
                            int value = ctr.Value;
                            switch (operation)
                            {
                                case PlaceCounterAction.Increment:
                                    {
                                        value += 1;
                                        break;
                                    }
                                case PlaceCounterAction.Decrement:
                                    {
                                        value -= 1;
                                        break;
                                    }
                                case PlaceCounterAction.DoNothing:
                                    {
                                        //currently not possible
                                        break;
                                    }
                            }
                            if ((value >= ctr.MinValue) && (value <= ctr.MaxValue))
                            {
                                // Captured before SetValue so the on-change conditions can compare
                                // the before and after values.
                                int oldValue = ctr.Value;

                                CountersRepository.SetValue(ctr, value);

                                //find conition on value change...
                                List<CounterOnChangeCondition> conditions = PlaceCountersRepository.GetCountersOnChangeConditionsForLocation(ctr.Id);

                                foreach (CounterOnChangeCondition cond in conditions)
                                {
                                    Condition condition = ConditionsRepository.Get(cond.ConditionId);

                                    // Null conditions are skipped; the others are checked against
                                    // old value, new value and the resolved operation, and only
                                    // matching ones run their actions.
                                    if (condition != null && PlaceCountersRepository.ConditionMet(condition, oldValue, value, operation))
                                    {
                                        List<ConditionAction> actions = ConditionsRepository.GetConditionActions(condition, true);
                                        ExecuteActions(ref ec, actions, ctr, eventPlace, value, userLanguage);
                                    }
                                }
                            }
                        }
                        else if (ctr.Type == CounterType.Parking)
                        {
                            // Only these event type codes run the parking logic; note that the
                            // test uses EventType.Code, not the event id.
                            List<int> events = new List<int>
                            {
                                1,2, 28, 29,
                            };
                            if (!events.Contains(ec.Event.EventType.Code))
                            {
                                log.LogMessage(Message.DBG_DEVELOPMENT_INFO, "Exit parking counter procesor for, not parking event ", "", "Process");
                            }
                            else
                            {
                                log.LogMessage(Message.DBG_DEVELOPMENT_INFO, "Processing parking counter " + ctr.Name, "", "Process");
                                // An empty parking counter (value 0) under Decrement or DoNothing
                                // is left unchanged, and the user gets the translated
                                // no-free-spaces text on the controller LCD. Example: Value 0 with
                                // Decrement shows the message instead of storing -1.
                                if (ctr.Value == 0 && (operation == PlaceCounterAction.Decrement || operation == PlaceCounterAction.DoNothing))
                                {
                                    log.LogMessage(Message.DBG_DEVELOPMENT_INFO, "No free parking lots", "", "Process");
                                    FentevoDisplayGrid displayGrid = ScreenKeypadsRepository.GetDisplayGrid(ec.Controller);
                                    FentevoDisplayText displayText = new FentevoDisplayText(displayGrid, true, ec.Controller.GetLCDTime(), ControllerSound.Single);

                                    String action = TranslationManager.Translate("ac_parking_no_free_spaces", "", userLanguage);

                                    displayText.AddLine(action, "");
                                    // Overwrites any note already on the event.
                                    ec.Event.Notes = action;  //set event note to have it in event log
                                    
                                    HardwareManager.Instance.WriteTextToLCD(ec.Controller.Id, displayText);
                                }
                                else
                                {
                                    // These two flags gate the master counter update at the end:
                                    // with matched sub-counters the master moves only if one of
                                    // their conditions marks it.
                                    bool hasSubCounters = false;
                                    bool subCounterConditionMet = false;
                                    List<Counter> subParkingCounters = new List<Counter>();
                                    // Only master counters look for sub-counters; the subtype
                                    // decides which of the user's object ids are matched.
                                    if (ctr.IsMaster)
                                    {
                                        // For any other subtype counterType stays None and
                                        // objectIds stays empty, so the query below finds nothing
                                        // and the master is treated as having no sub-counters.
                                        ParkingCounterType counterType = ParkingCounterType.None;
                                        List<int> objectIds = new List<int>();

                                        switch (ctr.CounterSubtype)
                                        {
                                            case ParkingCounterType.Department:
                                                counterType = ParkingCounterType.Department;
                                                // With no user the lookup uses department id 0.
                                                objectIds.Add(ec?.User?.DepartmentId ?? 0);
                                                break;
                                            case ParkingCounterType.AccessGroup:
                                                counterType = ParkingCounterType.AccessGroup;
                                                // Access groups are taken as valid at DateTime.Now,
                                                // not at the event time.
                                                var userAccessGroups = AccessGroupsRepository.GetAccessCollectionsByUserId(ec?.User?.Id ?? 0, DateTime.Now);

                                                if (userAccessGroups.Count > 0)
                                                {
                                                    objectIds.AddRange(userAccessGroups.Select(g => g.Id).Distinct());
                                                }
                                                break;
                                            case ParkingCounterType.UserList:
                                                counterType = ParkingCounterType.UserList;
                                                // Loads all user list entries and filters them in
                                                // memory by the user's id.
                                                var userLists = UserListsRepository.GetAll()
                                                    .Where(um => um.UserId == (ec?.User?.Id ?? 0)).ToList();

                                                if(userLists.Count > 0)
                                                {
                                                    objectIds.AddRange(userLists.Select(uil => uil.UserListId).Distinct());
                                                }
                                                break;
                                            default: break;
                                        }
                                        // Matches children of this master with the same subtype
                                        // whose ObjectId is one of the user's ids. Example: a user
                                        // in department 4 matches only child counters of subtype
                                        // Department with ObjectId 4.
                                        var subCounters = CountersRepository.GetAll()
                                            .Where(cc => cc.ParentId == ctr.Id &&
                                                cc.CounterSubtype == counterType &&
                                                objectIds.Contains(cc.ObjectId))
                                            .ToList();

                                        //check if any sub-parking-counters were set
                                        subParkingCounters.AddRange(subCounters);
                                        hasSubCounters = (subCounters.Count > 0);


                                    }
                                    foreach (Counter subCtr in subParkingCounters)
                                    {
                                        log.LogMessage(Message.DBG_DEVELOPMENT_INFO, "Processing sub counter Id: " + subCtr.Id + " " + subCtr.Name, "", "Process");
                                        // Uses the same one-step rule as the master counter.
                                        int subCtrValue = subCtr.Value;

                                        switch (operation)
                                        {
                                            case PlaceCounterAction.Increment:
                                                {
                                                    subCtrValue += 1;
                                                    break;
                                                }
                                            case PlaceCounterAction.Decrement:
                                                {
                                                    subCtrValue -= 1;
                                                    break;
                                                }
                                            case PlaceCounterAction.DoNothing:
                                                {
                                                    //currently not possible
                                                    break;
                                                }
                                        }
                                        
                                        int subCtrOldValue = subCtr.Value;

                                        // Unlimited sub-counters and results outside the range are
                                        // not stored, and the value is reset to the old one, so
                                        // the conditions below see old equal to new. Example: Max
                                        // 20 at Value 20 with Increment gives 21, which is reset
                                        // to 20.
                                        if (!subCtr.UnlimitedParking && (subCtrValue <= subCtr.MaxValue &&  subCtrValue >= subCtr.MinValue))
                                        {
                                           CountersRepository.SetValue(subCtr, subCtrValue);
                                        } else
                                        {
                                            subCtrValue = subCtrOldValue;
                                        }

                                        //find conition on sub counter value change...
                                        List<CounterOnChangeCondition> subCounterConditions = PlaceCountersRepository.GetCountersOnChangeConditionsForLocation(subCtr.Id);

                                        foreach (CounterOnChangeCondition cond in subCounterConditions)
                                        {
                                            log.LogMessage(Message.DBG_DEVELOPMENT_INFO, "Processing CounterOnChangeCondition Id: " + cond.Id + " " + cond.Name, "", "Process");
                                            Condition condition = ConditionsRepository.Get(cond.ConditionId);

                                            if (condition != null)
                                            {
                                                // For unlimited sub-counters, a condition whose
                                                // operands are both literal values of zero is
                                                // skipped; every other condition is checked as a
                                                // copy with both operands set to Unlimited.
                                                if (subCtr.UnlimitedParking)
                                                {
                                                    if (condition.NewValueOperand == OperandTypes.Value && condition.OldValueOperand == OperandTypes.Value && condition.NewValue == 0 && condition.OldValue == 0)
                                                    {
                                                        continue; //in case of unlimited parking counter, only execute action if is marked as unlimited
                                                    }
                                                    // The copy keeps the change type and values of the
                                                    // loaded condition but leaves that object unchanged.
                                                    Condition checkForUnlimitedCondition = new Condition
                                                    {
                                                        OldValueOperand = OperandTypes.Unlimited,
                                                        NewValueOperand = OperandTypes.Unlimited,
                                                        CounterChangeType = condition.CounterChangeType,
                                                        OldValue = condition.OldValue,
                                                        NewValue = condition.NewValue
                                                    };

                                                    if (PlaceCountersRepository.ConditionMet(checkForUnlimitedCondition, subCtrOldValue, subCtrValue, operation)) {
                                                        subCounterConditionMet = true; //at least one sub counter condition was met
                                                        // Sub-counter paths use GetAllConditionActions,
                                                        // while master paths use GetConditionActions with
                                                        // true.
                                                        List<ConditionAction> actionsUnlimited = ConditionsRepository.GetAllConditionActions(condition);
                                                        ExecuteActions(ref ec, actionsUnlimited, subCtr, eventPlace, subCtrValue, userLanguage);
                                                    }
                                                } else
                                                {
                                                    //unlimited parking does not work with value change condtions (value is always -1)
                                                    if (PlaceCountersRepository.ConditionMet(condition, subCtrOldValue, subCtrValue, operation))
                                                    {
                                                        // The gate is set only when the value really changed
                                                        // or the operation is Increment. A blocked decrement
                                                        // still runs its actions but does not let the master
                                                        // move. Example: Min 0 at Value 0, Decrement gives
                                                        // -1, which is reset to 0; a matching condition runs
                                                        // actions, but the master is not decremented unless
                                                        // another sub-counter set the flag.
                                                        if (subCtrValue != subCtrOldValue || operation == PlaceCounterAction.Increment)
                                        {
                                                            subCounterConditionMet = true; //at least one sub counter condition was met
                                                        }
                                                        List<ConditionAction> actions = ConditionsRepository.GetAllConditionActions(condition);
                                                        ExecuteActions(ref ec, actions, subCtr, eventPlace, subCtrValue, userLanguage);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                        

                                    // The master moves when no sub-counter matched the user, or
                                    // when at least one sub-counter condition set the flag.
                                    if (!hasSubCounters || (hasSubCounters && subCounterConditionMet)) //if has subCounters, than only process those if condition was met
                                    {
                                        // Recomputed from the master's own current value; earlier
                                        // sub-counter updates do not change it.
                                        int value = ctr.Value;
                                        switch (operation)
                                        {
                                            case PlaceCounterAction.Increment:
                                                {
                                                    value += 1;
                                                    break;
                                                }
                                            case PlaceCounterAction.Decrement:
                                                {
                                                    value -= 1;
                                                    break;
                                                }
                                            case PlaceCounterAction.DoNothing:
                                                {
                                                    //currently not possible
                                                    continue; //do not process further
                                                }
                                        }
                                        // Same range rule as the standard counter. Example: Min 0,
                                        // Max 50 at Value 49, Increment stores 50; a further
                                        // increment gives 51 and is dropped.
                                        if ((value >= ctr.MinValue) && (value <= ctr.MaxValue))  
                                        {
                                            // Taken before SetValue so the conditions compare the
                                            // stored value before and after the change.
                                            int oldValue = ctr.Value;

                                            CountersRepository.SetValue(ctr, value);

                                            //find conition on value change...
                                            List<CounterOnChangeCondition> conditions = PlaceCountersRepository.GetCountersOnChangeConditionsForLocation(ctr.Id);

                                            foreach (CounterOnChangeCondition cond in conditions)
                                            {
                                                Condition condition = ConditionsRepository.Get(cond.ConditionId);

                                                // Null conditions are skipped; a match runs that
                                                // condition's actions for the master counter with
                                                // the new value.
                                                if (condition != null && PlaceCountersRepository.ConditionMet(condition, oldValue, value, operation))
                                                {
                                                    List<ConditionAction> actions = ConditionsRepository.GetConditionActions(condition, true);
                                                    ExecuteActions(ref ec, actions, ctr, eventPlace, value, userLanguage);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }                            
                    }
                }
            }
        }

        /// <summary>
        /// Execute actions on counter boundary
        /// </summary>
        /// <param name="ec"></param>
        /// <param name="actions"></param>
        /// <param name="counter"></param>
        /// <param name="eventPlace"></param>
        /// <param name="value"></param>
        private void ExecuteActions(ref EventContext ec, List<ConditionAction> actions, Counter counter, Place eventPlace, int value, String userLanguage)
        {
            // Actions run in list order, and one action can trigger several effects; a later
            // action overwrites the Notes and EventId set by an earlier one.
            log.LogMessage(Message.DBG_DEVELOPMENT_INFO, "IN: actions for counter Id: " + counter.Id + " " + counter.Name, "", "ExecuteActions");
            foreach (ConditionAction action in actions)
            {
                log.LogMessage(Message.DBG_DEVELOPMENT_INFO, "Process action Id: " + action.Id, "", "ExecuteActions");

                // LCD text is written only for actions with a keyword and never for unlimited
                // parking counters.
                if (!String.IsNullOrEmpty(action.ActionKeyword) && !counter.UnlimitedParking)
                {
                    FentevoDisplayGrid displayGrid = ScreenKeypadsRepository.GetDisplayGrid(ec.Controller);
                    FentevoDisplayText displayText = new FentevoDisplayText(displayGrid, true, ec.Controller.GetLCDTime(), ControllerSound.Single);

                    String action1 = TranslationManager.Translate(action.ActionKeyword, action.ActionKeyword, userLanguage);

                    if (action.AddCounterToActionString)
                    {
                        // Reads Value and MaxValue from the Counter object rather than the value
                        // parameter. Example: Value 7 and MaxValue 10 put "7 / 10" on a second LCD
                        // line and "text 7 / 10" in the event notes.
                        String actionPart2 = counter.Value.ToString() + " / " + counter.MaxValue.ToString();
                        displayText.AddLine(action1 + "\n" + actionPart2, "");

                        ec.Event.Notes = action1 + " " + actionPart2;
                    } else
                    {
                        displayText.AddLine(action1, "");

                        ec.Event.Notes = action1;
                    }

                    HardwareManager.Instance.WriteTextToLCD(ec.Controller.Id, displayText);
                }

                // Any value of -1 or below keeps the event id; 0 is a valid replacement.
                if (action.NewEventId > -1)
                {
                    ec.Event.EventId = action.NewEventId;
                }
                // The macro runs at the event's place, not at TargetPlaceId.
                if (action.MacroId > 0)
                {
                    HardwareManager.Instance.ExecuteFunction(FENVIROFunction.ExecuteMacro, eventPlace.Id, action.MacroId);
                }
                if (action.FunctionGroupId > 0)
                {
                    // Items are loaded by FuncGroupId and attached to the group; each item runs
                    // its own function at its own place with its own macro.
                    FuncGroup funcGroup = FentevoObjectCollection<FuncGroup>.Get(action.FunctionGroupId);
                    funcGroup.Items = FentevoObjectCollection<FuncGroupItem>.GetByPropertyIfSet("FuncGroupId", funcGroup.Id);
                    if (funcGroup.Items != null)
                    {
                        foreach (FuncGroupItem fgi in funcGroup.Items)
                        {
                            HardwareManager.Instance.ExecuteFunction(fgi.Function, fgi.PlaceId, fgi.MacroId);
                        }
                    }
                }
                // Access functions target the event's place unless the action names a positive
                // TargetPlaceId.
                if (action.AccessFunction > 0)
                {
                    int placeId = eventPlace.Id;
                    if (action.TargetPlaceId > 0)
                    {
                        placeId = action.TargetPlaceId;
                    }
                    // SetCounterValue sends the value parameter to the event's controller, and
                    // placeId is unused on this branch.
                    if ((FENVIROFunction)action.AccessFunction == FENVIROFunction.SetCounterValue)
                    {
                        HardwareManager.Instance.SetCounterValue(3, value, ec.Controller.Id);
                    }
                    else
                    {
                        HardwareManager.Instance.ExecuteFunction((FENVIROFunction)action.AccessFunction, placeId);
                    }
                }
            }
        }
    }
}
