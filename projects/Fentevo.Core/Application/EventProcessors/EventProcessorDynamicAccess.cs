/*
 * Runs the door function of a user's dynamic access, or opens the door for an approved ePermit or
 * overtime announcement, and then updates the dynamic access the user holds. Process returns early
 * when there is no user or the event is not live. On the listed event ids it picks the access,
 * rewrites the event id from the reader's Direction parameter and runs the normal or the
 * alternative function. After that the user's dynamic access is set or cleared from the executed
 * access or, taking precedence, from ec.Access when the event id is on the assign list.
 */
using System;
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.Domain;
using Fentevo.DomainMapper;

namespace Fentevo.Application.EventProcessors
{
    public class EventProcessorDynamicAccess : EventProcessorBase<EventProcessorDynamicAccess>
    {
        /// <summary>
        /// Matched against the event id, not the event type code; AssignOnEvents contains the same
        /// ids plus 1, 2 and 3.
        /// </summary>
        int[] ExecuteOnEvents = { 13, 16, 30, 31, 32, 33, 34, 35 };

        int[] AssignOnEvents = { 1, 2, 3, 13, 16, 30, 31, 32, 33, 34, 35 };


        public override void Process(EventContext ec)
        {
            if(ec.User == null) return;

            // Only process live events — db/csv sync would assign wrong dynamic access at backed up gates
            if (!ec.Event.IsLiveEvent) return;

            Access access = null;

            // Either a permit or an overtime announcement counts as approval and skips the group
            // and timetable checks.
            bool ePermitApproved = ec.Permit != null || ec.OvertimeAnnounce != null;
            if ((ec.User.DynamicAccess != 0 || ePermitApproved) && ExecuteOnEvents.Contains(ec.Event.EventId))
            {
                if(!ePermitApproved)
                {
                    // A missing access, a missing timetable or a time outside the timetable each
                    // end the method, so no function runs and the dynamic access is not changed.
                    AccessesCollection ac = FentevoObjectCollection<AccessesCollection>.Get(ec.User.DynamicAccess);
                    access = AccessGroupsRepository.GetAccessForGroup(ac.Id, ec.Event.EventTime, ec.Place.Id);
                    if (access == null)
                    {
                        return;
                    }
                    Timetable tmtbl = TimetablesRepository.Get(access.Timetable);
                    if (tmtbl == null)
                    {
                        return;
                    }
                    if (!TimetablesRepository.IsInTimetable(tmtbl, ec))
                    {
                        return;
                    }
                }
                else
                {
                    // A server-built access with OpenDoor as both the normal and the alternative
                    // action.
                    access = new(); //open by server
                    access.Action = (int)FENVIROFunction.OpenDoor;
                    access.AlternativeAction = (int)FENVIROFunction.OpenDoor;

                    Log(FentevoLib.Logger.Message.INF_SENSOR_ACTIVATED, "User " + ec.User.Id + " has approved ePermit, server open door " + ec.Event.PlaceId);
                }
                int changeDirection = 3; // when not set, set entrance
                // Only the first Direction parameter is used; a value that cannot be converted
                // keeps the default.
                foreach (var rp in ec.Reader.Parameters)
                {
                    if(rp.Keyword == "Direction")
                    {
                        try 
                        { 
                            changeDirection = Convert.ToInt32(rp.Value);
                        }
                        catch (Exception ex) 
                        {
                        }
                        break;
                    }    
                }
                // The event id is replaced here, and AssignOnEvents below is tested against this
                // new id.
                ec.Event.EventId = changeDirection;

                //if alternative action is active and access has alternative action enabled, active
                if (ec.User.IsAlternativeActionActive && access.EnableAlternativeAction)
                {
                    HardwareManager.Instance.ExecuteFunction((FENVIROFunction)access.AlternativeAction, ec.Place.Id, access.AlternativeMacro);
                    
                } 
                else
                {
                    HardwareManager.Instance.ExecuteFunction((FENVIROFunction)access.Action, ec.Place.Id, access.Macro);
                }
            }

            int newDynAccess = 0;
            bool newClear = false;
            // The executed access provides the new value when it sets or clears a dynamic access.
            if(access != null && (access.DynamicAccess != 0 || access.ClearDynamicAccess)) {
                newDynAccess = access.DynamicAccess;
                newClear = access.ClearDynamicAccess;
            }

            //check event action
            if ((ec.Access.DynamicAccess != 0 || ec.Access.ClearDynamicAccess) && AssignOnEvents.Contains(ec.Event.EventId))
            {
                newDynAccess = ec.Access.DynamicAccess;
                newClear = ec.Access.ClearDynamicAccess;                
            }

            if(newDynAccess != 0 || newClear)
            {
                // Clearing takes precedence over setting, and it writes only when the user
                // currently holds a non-zero dynamic access.
                if(newClear)
                {
                    if(ec.User.DynamicAccess != 0)
                    {
                        Log(FentevoLib.Logger.Message.INF_SENSOR_ACTIVATED, "Clear dynamic access for user " + "" + ec.User.Id);
                        UsersRepository.UpdateDynamicAccess(ec.User, 0);
                    }
                } else
                {
                    Log(FentevoLib.Logger.Message.INF_SENSOR_ACTIVATED, "Set dynamic access " + newDynAccess + " for user " + "" + ec.User.Id);
                    UsersRepository.UpdateDynamicAccess(ec.User, newDynAccess);
                }
            }
        }
    }
}
