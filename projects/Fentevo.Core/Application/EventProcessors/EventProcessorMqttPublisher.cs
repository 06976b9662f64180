/*
 * Acts on processed access-control events only while an MQTT client connection is up, choosing a
 * handler from the event id and, for IO alarm events, from the IO sensor type. The IO, alarm,
 * fire-alarm and disabler handlers each build a new SmartDeviceStatusPublisher and await its
 * PublishAll(false) before they complete. Controller lost and restored events start that same call
 * on the thread pool instead. Any other event id is turned into an ExternalEventProcessorRequest,
 * serialized into a CloudRequest payload. The class has no fields, so each call works only from
 * its EventContext, the repositories and the listener singleton.
 */
using System.Threading.Tasks;
using System.Text.Json;
using System.Collections.Generic;

using Fentevo.Domain;
using Fentevo.Application.Managers;
using Fentevo.FentevoLib.Logger;
using Fentevo.Listeners;
using Fentevo.Models.Cloud;
using System.Linq;
using PelmeRia;
using Fentevo.Rest.Shared.Requests;
using Fentevo.Application.Repositories;
using Fentevo.Application.Services;


namespace Fentevo.Application.EventProcessors {
    /// <summary>
    /// Publishes cloud status for events. Most handled events trigger a full refresh through
    /// PublishAll(false) rather than publishing just the changed value.
    /// </summary>
    class EventProcessorMqttPublisher : EventProcessorBase<EventProcessorMqttPublisher> {
        /// <summary>
        /// Synchronous processing is empty; all work happens in TryProcessAsync.
        /// </summary>
        public override void Process(EventContext ec) {}

        public override async Task<bool> TryProcessAsync(EventContext ec) {

            // Logging comes before the connection check, so every call leaves a log line, even one
            // that publishes nothing.
            this.Log(Message.CMD_RECEIVED, "publishing event");

            // With no MQTT connection the method returns false before looking at the event.
            if (!MqttListener.Instance.IsMQTTClientConnected()) {
                return false;
            }
                        
            // userId stays an empty string when the event carries no user. Only the default-case
            // request reads it.
            string userId = string.Empty;
            if (ec.User != null) {
                userId = ec.User.Id.ToString();
            }

            // Dispatch is by event id, then by IO sensor type. Sensor types not listed in an inner
            // switch publish nothing but still return true.
            switch (ec.Event.EventId) {
                // Every input_on event goes to PublishIoSensorData, whatever its sensor type. The
                // handler's bool result is awaited but not passed on.
                case (int)EventsMapper.ReasonIds.input_on:
                    await PublishIoSensorData(ec);
                    break;
                // Only alarm and fire-alarm devices are handled for an alarm-state event. Other
                // sensor types fall through with nothing published.
                case (int)EventsMapper.ReasonIds.IO_alarm_state:
                    switch (ec.Event.IOSensorType) {
                        case IOSensorTypes.AlarmDevice:
                            await PublishAlarmTriggered(ec);
                            break;
                        case IOSensorTypes.FireAlarmDevice:
                            await PublishFireAlarmTriggered(ec);
                            break;
                    }
                    break;
                // PublishDisableEnableStateChanged can return false, but that value is not used,
                // so this case still ends in a true result.
                case (int)EventsMapper.ReasonIds.IO_alarm_armed:
                    switch (ec.Event.IOSensorType) {
                        case IOSensorTypes.AlarmDevice:
                            await PublishAlarmStateChanged(ec);
                            break;
                        case IOSensorTypes.FireAlarmDevice:
                            await PublishFireAlarmStateChanged(ec);
                            break;
                        case IOSensorTypes.AlarmDisabler:
                            await PublishDisableEnableStateChanged(ec);
                            break;
                    }
                    break;
                // Lost and restored are handled alike: a full refresh runs on the thread pool.
                // This method returns true without waiting, and exceptions from that task are not
                // seen here.
                case (int)EventsMapper.ReasonIds.controller_lost:
                case (int)EventsMapper.ReasonIds.controller_restored:
                    CommunicationLostOrReestablishedEventDataParser();
                    break;
                default:
                    {    
                        // EventTime.ToString("s") gives the sortable yyyy-MM-ddTHH:mm:ss form with
                        // no offset.
                        ExternalEventProcessorRequest requestData = 
                            new ExternalEventProcessorRequest(EventProcessorExternalService.apiClientId, ec.Place.PlaceCode, ec.Event.EventTime.ToString("s"),
                                ec.Event.Button, ec.Event.EventId, ec.Event.UserToken, (int)ec.Event.UserTokenType, userId);
                                
                        // The payload is requestData serialized as JSON with default
                        // JsonSerializer options.
                        CloudRequest cloudRequest = new CloudRequest();
                        cloudRequest.MessageType = CloudMessageTypes.EXTERNAL_EVENT_PROCESSOR_REQUEST;
                        cloudRequest.Payload = JsonSerializer.Serialize(requestData);
                    }
                    break;
            }
            
            // Reaching this line means the connection check passed. The result is therefore true
            // for any event id, including ones whose handler found nothing to publish.
            return true;
        }

        /// <summary>
        /// Each call makes its own publisher and returns as soon as Task.Run has queued the work.
        /// Two lost or restored events in quick succession can therefore refresh at the same time.
        /// </summary>
        private static void CommunicationLostOrReestablishedEventDataParser() {
            SmartDeviceStatusPublisher statusPublisher = new SmartDeviceStatusPublisher();
            Task.Run(async () => {
                await statusPublisher.PublishAll(false);
            });
        }

        /// <summary>
        /// Every IO sensor case ends in the same full status refresh; the result is always true.
        /// </summary>
        private async Task<bool> PublishIoSensorData(EventContext ec) {
            CloudRequest cloudRequest = new CloudRequest();
            // For a controller whose Parent prints as 2 and whose Id is 7, the base topic is
            // /sh/u/hw/st/cl2/c7, before any sensor suffix is added.
            string topic = "/sh/u/hw/st/cl" + ec.Controller.Parent.ToString() + "/c" + ec.Controller.Id.ToString();

            // A sensor type not listed here leaves MessageType and Payload at their CloudRequest
            // defaults. The refresh below still runs.
            switch (ec.Event.IOSensorType) {
                case IOSensorTypes.Output:
                    topic += "/sh/u/out/" + ec.Event.IOPin.ToString();
                    cloudRequest.MessageType = CloudMessageTypes.SMART_DEVICE_OUTPUT_STATUS;
                    cloudRequest.Payload = ec.Event.NewIOState.ToString();
                    break;
                case IOSensorTypes.Input:
                    topic += "/sh/u/in/" + ec.Event.IOPin.ToString();
                    // Input states use the same SMART_DEVICE_OUTPUT_STATUS message type as Output.
                    // Only the topic segment differs: in versus out.
                    cloudRequest.MessageType = CloudMessageTypes.SMART_DEVICE_OUTPUT_STATUS;
                    cloudRequest.Payload = ec.Event.NewIOState.ToString();
                    break;
                case IOSensorTypes.Temperature:
                    topic += "/sh/u/t";
                    cloudRequest.MessageType = CloudMessageTypes.SMART_DEVICE_TEMPERATURE_STATUS;
                    cloudRequest.Payload = ec.Event.Temperature.ToString();
                    break;
                case IOSensorTypes.Humidity:
                    // Humidity adds the reading itself to the topic, so a reading of 45 gives a
                    // topic ending in /sh/u/h/45. Temperature adds no value segment.
                    topic += "/sh/u/h/" + ec.Event.Humidity.ToString();
                    cloudRequest.MessageType = CloudMessageTypes.SMART_DEVICE_HUMIDITY_STATUS;
                    cloudRequest.Payload = ec.Event.Humidity.ToString();
                    break;
            }

            SmartDeviceStatusPublisher statusPublisher = new SmartDeviceStatusPublisher();
            // An exception thrown by PublishAll is raised again by this await and surfaces to the
            // caller of TryProcessAsync.
            await statusPublisher.PublishAll(false);

            return true;
        }
        
        private async Task<bool> PublishAlarmTriggered(EventContext ec) {
            CloudRequest cloudRequest = new CloudRequest();
            // Alarm topics take the controller id from the event, while PublishIoSensorData takes
            // it from the Controller object.
            string topic = "/sh/u/at/cl" + ec.Controller.Parent.ToString() + "/c" + ec.Event.ControllerId.ToString();
            topic += "/sh/u/in/" + ec.Event.IOPin.ToString();
            cloudRequest.MessageType = CloudMessageTypes.ALARM_STATUS;
            cloudRequest.Payload = ec.Event.NewIOState.ToString();

            SmartDeviceStatusPublisher statusPublisher = new SmartDeviceStatusPublisher();
            await statusPublisher.PublishAll(false);

            return true;
        }

        private async Task<bool> PublishFireAlarmTriggered(EventContext ec) {
            CloudRequest cloudRequest = new CloudRequest();
            string topic = "/sh/u/fat/cl" + ec.Controller.Parent.ToString() + "/c" + ec.Event.ControllerId.ToString();
            topic += "/sh/u/in/" + ec.Event.IOPin.ToString();
            cloudRequest.MessageType = CloudMessageTypes.FIRE_ALARM_STATUS;
            cloudRequest.Payload = ec.Event.NewIOState.ToString();

            SmartDeviceStatusPublisher statusPublisher = new SmartDeviceStatusPublisher();
            await statusPublisher.PublishAll(false);

            return true;
        }

        /// <summary>
        /// Matches the disabler by comparing only the first Macro2s entry's MacroId with UserTokenH
        /// of the raw event. With no raw event or no match, nothing is published and false is
        /// returned.
        /// </summary>
        private static async Task<bool> PublishDisableEnableStateChanged(EventContext ec) {
            // Only the Armed state counts as enabled; every other state reads as disabled.
            bool Enabled = ec.Event.AlarmNewState == (int)AlarmStates.Armed;

            // With no raw FentevoEvent, the control repository is never read and the method goes
            // straight to false.
            if (ec.Event.FentevoEvent != null) { 
                // All controls are loaded on every call and scanned in order. The first match
                // publishes and returns, so later controls with the same macro id are never
                // checked.
                List<SmartDeviceControl> smartDeviceControls = SmartDeviceControlRepository.GetAll();
                foreach (SmartDeviceControl smartDeviceControl in smartDeviceControls) {
                    // Controls with no macros are skipped, so First() is never called on an empty
                    // list.
                    if (smartDeviceControl.Macro2s.Count > 0) { 
                        if (smartDeviceControl.Macro2s.First().Macro.MacroId == ec.Event.FentevoEvent.UserTokenH) {
                            CloudRequest cloudRequest = new CloudRequest() {
                                MessageType = CloudMessageTypes.ALARM_DISABLER_STATE,
                                Payload = Enabled.ToString()
                            };
                            // The topic ends with the disabler's macro id. A UserTokenH of 12
                            // gives a topic ending in /sh/u/edt/12.
                            string topic = "/sh/u/hw/st/cl" + ec.Controller.Parent.ToString() + "/c" + ec.Event.ControllerId.ToString() + "/sh/u/edt/" + ec.Event.FentevoEvent.UserTokenH.ToString();

                            SmartDeviceStatusPublisher statusPublisher = new SmartDeviceStatusPublisher();
                            await statusPublisher.PublishAll(false);

                            return true;
                        }
                    }       
                }
            }

            return false;
        }

        /// <summary>
        /// An armed-state change triggers a full refresh and always returns true.
        /// </summary>
        private async Task<bool> PublishAlarmStateChanged(EventContext ec) {
            // AlarmActive is fixed at false here, so the ALARM_ACTIVE payload is always False.
            // Only the armed flag depends on AlarmNewState.
            bool AlarmActive = false;
            bool AlarmArmed = ec.Event.AlarmNewState == (int)AlarmStates.Armed;
            CloudRequest cloudRequest = new CloudRequest() {
                MessageType = CloudMessageTypes.ALARM_ACTIVE,
                Payload = AlarmActive.ToString()
            };
            string topic = "/sh/u/hw/st/cl" + ec.Controller.Parent.ToString() + "/c" + ec.Event.ControllerId.ToString() + "/sh/u/aac";
            // This second request and topic replace the first: the armed flag goes under /sh/u/aa,
            // and the active flag under /sh/u/aac.
            cloudRequest = new CloudRequest() {
                MessageType = CloudMessageTypes.SMART_DEVICE_OUTPUT_STATUS,
                Payload = AlarmArmed.ToString()
            };
            topic = "/sh/u/hw/st/cl" + ec.Controller.Parent.ToString() + "/c" + ec.Event.ControllerId.ToString() + "/sh/u/aa";

            SmartDeviceStatusPublisher statusPublisher = new SmartDeviceStatusPublisher();
            await statusPublisher.PublishAll(false);

            return true;
        }

        private async Task<bool> PublishFireAlarmStateChanged(EventContext ec) {
            // AlarmNewState is not read for fire alarms, so the FIRE_ALARM_ACTIVE payload is
            // always False, whatever the new armed state.
            bool AlarmActive = false;
            CloudRequest cloudRequest = new CloudRequest() {
                MessageType = CloudMessageTypes.FIRE_ALARM_ACTIVE,
                Payload = AlarmActive.ToString()
            };
            string topic = "/sh/u/hw/st/cl" + ec.Controller.Parent.ToString() + "/c" + ec.Event.ControllerId.ToString() + "/sh/u/fac";

            SmartDeviceStatusPublisher statusPublisher = new SmartDeviceStatusPublisher();
            await statusPublisher.PublishAll(false);

            return true;
        }
    }
}
