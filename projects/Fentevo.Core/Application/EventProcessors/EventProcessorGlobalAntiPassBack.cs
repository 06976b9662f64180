/*
 * Propagates a card's anti-passback direction to other controllers when a live entry or exit pass
 * happens on a controller whose PathGlobalAPB parameter is "true". GetAPBStatus turns the event
 * into an entering or leaving status. Process then derives two area place ids from the reader
 * place hierarchy and PassageToPlaceId, and sends the user's active cards as
 * FentevoOperationSetAntiPassbackStatus operations. In advanced hierarchical mode only controllers
 * tied to those two areas are targeted, each with a status that depends on its role; otherwise
 * every controller is offered the event's own status. SendAPBDataToController filters every target
 * by its own parameter and by whether FENVIRO has the controller.
 */
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.Domain;
using Fentevo.FentevoLib.Logger;
using PelmeRia;
using PelmeRia.Manager;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Fentevo.Application.EventProcessors
{
    public class EventProcessorGlobalAntiPassBack : Managers.EventProcessorBase<EventProcessorGlobalAntiPassBack>
    {
        const string SETTING_GLOBAL_ANTI_PB = "GlobalAntiPassBack";
        const string CONTROLLER_PARAM_GLOBAL_ANTI_PB = "PathGlobalAPB";

        public override void Process(Managers.EventContext ec)
        {
            if (!ec.Event.IsLiveEvent)
                return;

            // Events without a token or without a resolved token user have no cards to propagate.
            if (ec.Event.UserToken == "")
                return;

            if (ec.Event.TokenUser == null)
                return;

            AntiPassbackStatus apbStatus = GetAPBStatus(ec);
            if (apbStatus == AntiPassbackStatus.None)
                return;

            // GAPB is enabled on this controller - jump to top level
            // and send APB update to all reader sets that have
            // GAPB enabled

            var parent = PlacesRepository.GetPlace(ec.Place.Parent);

            // ids of rects to remove
            int secondKeyPlaceId = 0;
            int firstKeyPlaceId = 0;

            // Worked example: a reader place in area 20, which sits inside area 10. Entering gives
            // first 20 and second 10; leaving gives first 10 and second 20. A missing parent place
            // makes the grandparent id 0.
            switch (apbStatus)
            {
                case AntiPassbackStatus.CardEnteringArea:
                    {
                        secondKeyPlaceId = parent?.Parent ?? 0;
                        firstKeyPlaceId = ec.Place.Parent;
                        break;
                    }
                case AntiPassbackStatus.CardLeavingArea:
                    {
                        secondKeyPlaceId = ec.Place.Parent;
                        firstKeyPlaceId = parent?.Parent ?? 0;
                        break;
                    }
                default:
                    {
                        return;
                    }
            }

            // PassageToPlaceId -1 clears the first area to 0, 0 keeps the hierarchy result, and
            // any other value replaces the first area with that place.
            switch (ec.Place.PassageToPlaceId)
            {
                case -1:
                    firstKeyPlaceId = 0;
                    break;

                case 0:
                    break;

                default:
                    firstKeyPlaceId = ec.Place.PassageToPlaceId;
                    break;
            }

            List<string> cards = UsersRepository.GetActiveCards(ec.Event.TokenUser);

            // Reached with a status only for V9 top-level units, since GetAPBStatus returns None
            // in this mode for other protocols.
            if (CodeksConfigManager.AdvancedHierarchicalAPBMode)
            {
                GetAPBControllerIds(secondKeyPlaceId, out var secondKeyEntryControllerIds, out var secondKeyExitControllerIds);
                GetAPBControllerIds(firstKeyPlaceId, out var firstKeyEntryControllerIds, out var firstKeyExitControllerIds);

                // Controllers of the second area that are not also in the first area get
                // CardWaitingAction.
                var nonRelatedControllerIds = secondKeyEntryControllerIds.Union(secondKeyExitControllerIds).Except(firstKeyEntryControllerIds).Except(firstKeyExitControllerIds).ToList();

                var nonRelatedControllers = GetControllers(nonRelatedControllerIds);
                var firstKeyExitControllers = GetControllers(firstKeyExitControllerIds);
                var firstKeyEntryControllers = GetControllers(firstKeyEntryControllerIds);

                foreach (Controller controller in nonRelatedControllers)
                {
                    SendAPBDataToController(Managers.HardwareManager.Instance.FENVIRO, controller, ec, cards, AntiPassbackStatus.CardWaitingAction);
                }

                // Controllers on the first area's exit readers get CardEnteringArea, and those on
                // its entry readers get CardLeavingArea. A controller in both lists receives both
                // operations, entering first.
                foreach (Controller controller in firstKeyExitControllers)
                {
                    SendAPBDataToController(Managers.HardwareManager.Instance.FENVIRO, controller, ec, cards, AntiPassbackStatus.CardEnteringArea);
                }

                foreach (Controller controller in firstKeyEntryControllers)
                {
                    SendAPBDataToController(Managers.HardwareManager.Instance.FENVIRO, controller, ec, cards, AntiPassbackStatus.CardLeavingArea);
                }
            }
            else
            {
                // Every controller, including the one that produced the event, is offered the
                // event's own status. SendAPBDataToController skips those without the parameter.
                var controllers = HardwareRepository.GetControllers();
                foreach (Controller controller in controllers)
                {
                    SendAPBDataToController(Managers.HardwareManager.Instance.FENVIRO, controller, ec, cards, apbStatus);
                }
            }
        }

        private AntiPassbackStatus GetAPBStatus(EventContext ec)
        {
            // The parameter must be exactly the lowercase string "true"; any other value, such as
            // "True", disables the feature.
            if (ec.Controller.GetParameterValue(CONTROLLER_PARAM_GLOBAL_ANTI_PB) != "true")
            {
                // Global AntiPassback Disabled on this controller
                return AntiPassbackStatus.None;
            }

            var topLevelCommunication = ec.Controller.GetTopLevel();
            if (topLevelCommunication == null)
            {
                return AntiPassbackStatus.None;
            }

            // The V9 check reads the top-level communication unit, while the door-switch flag is
            // read from the controller itself.
            var isV9 = topLevelCommunication.GetParameterValue("Protocol") == "V9";
            var isAfterDoorSwitch = ec.Controller.GetParameterValue("PathAfterDoorSwitch") == "true";

            if (Managers.CodeksConfigManager.AdvancedHierarchicalAPBMode && !isV9)
            {
                return AntiPassbackStatus.None;
            }

            // With door-switch paths on V9, only the after-door-switch entering and exiting events
            // count, and the plain pass events return None. Every other setup uses the plain
            // events.
            if (isV9 && isAfterDoorSwitch)
            {
                switch (ec.Event.EventId)
                {
                    case EventTypes.EventCardPassAfterDoorSwitchEntering:
                        return AntiPassbackStatus.CardEnteringArea;

                    case EventTypes.EventCardPassAfterDoorSwitchExiting:
                        return AntiPassbackStatus.CardLeavingArea;
                    default: return AntiPassbackStatus.None;
                }
            }
            else
            {
                switch (ec.Event.EventId)
                {
                    case EventTypes.EventCardPassEntering:
                        return AntiPassbackStatus.CardEnteringArea;
                    case EventTypes.EventCardPassExiting:
                        return AntiPassbackStatus.CardLeavingArea;
                }
            }

            return AntiPassbackStatus.None;
        }

        /// <summary>
        /// Looks at the direct children of placeId. A ReaderOut child adds its connected reader to
        /// the exit list. Any other child adds, to the entry list, the connected readers of the
        /// places GetPlaceChildren returns for it with type ReaderOut.
        /// </summary>
        private void GetAPBControllerIds(int placeId, out List<int> entryControllerIds, out List<int> exitControllerIds)
        {
            var places = PlacesRepository.All();
            var entryReaderIds = new List<int>();
            var exitReaderIds = new List<int>();

            // foreach all reader sets inside that place
            foreach (Place place in places.Where(p => p.Parent == placeId))
            {
                switch (place.Type)
                {
                    case PlaceTypes.ReaderOut:
                        exitReaderIds.Add(place.ConnectedReader);
                        continue;
                }

                var subRect = PlacesRepository.GetPlaceChildren(place, PlaceTypes.ReaderOut);
                entryReaderIds.AddRange(subRect.Select(p => p.ConnectedReader));
            }

            // retrieve controller ids from readers
            entryControllerIds = GetControllerIds(entryReaderIds);
            exitControllerIds = GetControllerIds(exitReaderIds);
        }

        /// <summary>
        /// Maps reader ids to their parent controller ids, skipping unknown readers. Two readers on
        /// one controller give a duplicate id, which GetControllers removes.
        /// </summary>
        private List<int> GetControllerIds(List<int> readerIds)
        {
            var controllerIds = new List<int>();
            foreach (int readerId in readerIds.Distinct())
            {
                var reader = HardwareRepository.GetReader(readerId);
                if (reader is null)
                {
                    continue;
                }
                controllerIds.Add(reader.Parent);
            }

            return controllerIds;
        }

        private List<Controller> GetControllers(List<int> controllerIds)
        {
            var controllers = new List<Controller>();
            foreach (int controllerId in controllerIds.Distinct())
            {
                var controller = HardwareRepository.GetController(controllerId);
                if (controller is null)
                    continue;

                controllers.Add(controller);
            }

            return controllers;
        }

        /// <summary>
        /// Controllers whose own parameter is not "true" are skipped silently. Enabled ones that
        /// FENVIRO does not have are logged and skipped.
        /// </summary>
        private void SendAPBDataToController(PelmeRiaManager FENVIRO, Controller controller, EventContext ec, List<string> cards, AntiPassbackStatus status)
        {
            if (controller.GetParameterValue(CONTROLLER_PARAM_GLOBAL_ANTI_PB) != "true")
                return;

            if (!FENVIRO.HasController(controller.Id))
            {
                Log(Message.JANT_GLOBAL_APB_CONTROLLER_DISABLED,
                    $"Controller {controller.Name} has Global Anti Passback enabled, but controller is disabled.");
                return;
            }

            // The operation carries all active cards of the token user, so each of them gets the
            // same status.
            FentevoOperationSetAntiPassbackStatus op = new FentevoOperationSetAntiPassbackStatus(cards, status);

            Console.WriteLine($"GAPB on {controller.Name} for {ec.Event.TokenUser.LastAndFirstName} dir {status.ToString()}");

            FENVIRO.AddOperation(controller.Id, op);
            Log(Message.JANT_GLOBAL_APB_OPERATION_ADDED,
                $"Added FentevoOperationSetGlobalAntiPassBackDirection on controller {controller.Name}");
        }
    }
}
