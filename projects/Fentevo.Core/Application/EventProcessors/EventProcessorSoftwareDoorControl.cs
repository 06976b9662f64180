/*
 * Runs the door action for a live event that has a user, but only when the controller's parameter
 * is the string "true". The alternative action and macro are used when both the user and the
 * access rule enable them. Otherwise the normal action and macro are used, each run for the
 * event's place.
 */
using System;
using PelmeRia;
using Fentevo.DomainMapper;
using Fentevo.Application.Managers;
using Fentevo.FentevoLib;

namespace Fentevo.Application.EventProcessors
{
    public class EventProcessorSoftwareDoorControl : EventProcessorBase<EventProcessorSoftwareDoorControl>
    {
        private const string CONTROLLER_PARAM_SW_DOOR = "FlagsPCOpensDoor";

        public override void Process(EventContext ec)
        {
            if (ec.User == null)
                return;
            if (!ec.Event.IsLiveEvent)
                return;

            var fenviro = HardwareManager.Instance.FENVIRO;

            // The value is compared as text, so any other value or casing, such as "True", skips
            // the door action.
            if (ec.Controller.GetParameterValue(CONTROLLER_PARAM_SW_DOOR) == "true")
            {
                if (ec.User.IsAlternativeActionActive && ec.Access.EnableAlternativeAction){
                    HardwareManager.Instance.ExecuteFunction(ec.Access.AlternativeAction, ec.Place.Id, ec.Access.AlternativeMacro, 0, 0);
                } else {
                    HardwareManager.Instance.ExecuteFunction(ec.Access.Action, ec.Place.Id, ec.Access.Macro, 0, 0);
                }
            }
        }
    }
}
