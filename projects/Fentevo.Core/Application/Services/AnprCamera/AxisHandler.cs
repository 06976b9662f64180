/*
 * Turns one Axis ANPR camera event into an access decision and a queued hardware event. The JSON
 * body is deserialized, and the place, its reader and the plate's owner are resolved. Events from
 * the wrong IP, or more than 20 seconds old, are rejected, and access and timetable are checked.
 * The outcome is carried in fentevoEvent.EventId: GetPlace, GetUser and each later check overwrite
 * it in turn, and it is copied to the HardwareEvent before that event is queued. Per-event state
 * lives in instance fields shared with the helpers, and lastEventData carries over between calls.
 * Any exception is logged and ends processing of that event.
 */
using System.Globalization;
using System.Text.Json;
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.Domain;
using Fentevo.Domain.TA;
using Fentevo.FentevoLib.Logger;

namespace Fentevo.Application.Services.AnprCamera
{
    /// <summary>
    /// Each instance keeps the camera credentials used for image downloads and reuses its per-event
    /// fields on every call.
    /// </summary>
    internal class AxisHandler : IAnprEventHandler
    {
        private AxisEventData eventData;
        /// <summary>
        /// Starts as the camera's local time and is converted to the place's time zone before any
        /// comparison.
        /// </summary>
        private DateTime eventTime;
        private User user;
        private Place place;
        private string _cameraUsername;
        private string _cameraPassword;
        private IMessageLog log = MessageLogFactory.GetMessageLogger();
        /// <summary>
        /// Set only by GetPlace, and only when the place is found.
        /// </summary>
        private Reader reader = null;
        /// <summary>
        /// The last event that reached the end of processing; events that threw are never stored
        /// here.
        /// </summary>
        private AxisEventData? lastEventData = null;
        /// <summary>
        /// Recreated for each event before GetPlace and GetUser, which write into it.
        /// </summary>
        private PelmeRia.FentevoEvent fentevoEvent = null;
        private string _placeCode = string.Empty;

        public AxisHandler(string username, string password)
        {
            _cameraUsername = username;
            _cameraPassword = password;
        }
        public async Task ProcessAnprEventAsync(string placeCode, string remoteIP, Stream eventStream)
        {
            _placeCode = placeCode;
            try
            {
                // A null or malformed body throws, and the catch block handles it.
                eventData = (AxisEventData)await JsonSerializer.DeserializeAsync(eventStream, typeof(AxisEventData));
                // Removing spaces lets a plate sent as "AB 123" match one stored as "AB123".
                eventData.plateUTF8 = eventData.plateUTF8.Replace(" ", "");
                // The local time when the event was received. It is the HardwareEvent's
                // construction time and the reference for the age check.
                var timestamp = DateTime.Now;

                // The parse result is ignored; a string that does not match leaves eventTime at
                // default(DateTime).
                DateTime.TryParseExact(eventData.datetime, "yyyyMMdd HHmmssfff", CultureInfo.InvariantCulture,
                     DateTimeStyles.AssumeLocal, out eventTime);

                log.LogMessage(Message.Trace, $"Got Axis Anpr camera event: EventTime: {eventTime.ToString()}, CarState:{eventData.carState}, CarId:{eventData.carID}, plate: {eventData.plateUTF8}, confidence: {eventData.plateConfidence}", "", "RegisterEvent");
                
                // Skips an update for the same carID and plate as the previous stored event. An
                // update that changes the plate, or any other carState, is processed.
                if(eventData.carState =="update" && lastEventData?.carID == eventData.carID && lastEventData?.plateUTF8 == eventData.plateUTF8)
                {
                    log.LogMessage(Message.Trace, $"Update event without changes - ignoring", "", "RegisterEvent");
                    return;
                }
                fentevoEvent = new PelmeRia.FentevoEvent(timestamp);
                fentevoEvent.Time = eventTime;
                fentevoEvent.CardIdType = (byte)PelmeRia.UserIDType.IDT_VEHICLEREGISTRATIONPLATE;
                // The order matters: GetPlace resets EventId to 0 when a reader is found, then
                // GetUser may set it to 16, so a missing user outranks a found place.
                GetPlace();
                GetUser();
                TimeZoneInfo timeZone = TimeZonesRepository.GetTimeZoneInfo(place);
                // Converted to the place's zone so the UTC offset, DST delta and access checks all
                // use place-local time.
                eventTime = TimeZoneInfo.ConvertTime(eventTime, timeZone);

                string cameraUrl = string.Empty;
                bool eventRejected = false;
                // With no reader the IP check is skipped and cameraUrl stays empty, which also
                // turns off the image download below.
                if (reader != null)
                {
                    cameraUrl = reader.GetParameterValue("AnprIP");
                    // The reader's AnprIP parameter must equal the request's remote address
                    // character for character. If it is empty or different, the event is rejected
                    // with EventId 13.
                    if (string.IsNullOrWhiteSpace(cameraUrl) || !cameraUrl.Equals(remoteIP))
                    {
                        fentevoEvent.EventId = 13;
                        eventRejected = true;
                        log.LogMessage(Message.Error, "Anpr event from wrong IP address - ignoring event", "", "RegisterEvent");
                    }
                }

                List<Task> tasks = new List<Task>();
                // EventId copied here is overwritten at the end from fentevoEvent, so later
                // decisions still reach hwe.
                Domain.HardwareEvent hwe = new Domain.HardwareEvent(timestamp);
                hwe.EventId = fentevoEvent.EventId;
                hwe.EventTime = eventTime;
                hwe.HasTZOffset = true;
                // Offset and DST delta are taken at the converted event time, so they match the
                // zone rules in force at that moment.
                hwe.UTCOffset = PelmeRia.FentevoEvent.GetUTCOffset(timeZone, eventTime);
                hwe.DSTDelta = PelmeRia.FentevoEvent.GetDSTDelta(timeZone, eventTime);
                hwe.IPAddress = remoteIP;
                hwe.Notes = eventData.plateUTF8;
                hwe.UserTokenType = PelmeRia.UserIDType.IDT_VEHICLEREGISTRATIONPLATE;
                // The image is fetched only when the license check passes and the camera sent at
                // least two image URIs.
                if (CodeksConfigManager.haveLicense(7, 1) && eventData.imagesURI.Length > 1)
                {
                    string anprImage = eventData.imagesURI[1];
                    string cameraProtocol = "http://";
                    var eventImageUrl = $"{cameraProtocol}{cameraUrl}{anprImage}";
                    log.LogMessage(Message.Info, $"Anpr event image URL: {eventImageUrl}", "", "RegisterEvent");
                    if (!string.IsNullOrEmpty(cameraUrl))
                    {
                        // Awaited here, so a slow download delays every later step for this event.
                        await EventImagesRepository.DownloadAndSaveAsync(eventImageUrl, hwe, _cameraUsername, _cameraPassword, false);
                    }
                }

                // Example: received 10:00:30 place time; a camera time of 10:00:05 is 25 s old and
                // rejected, while 10:00:15 passes. A camera time ahead of the receive time always
                // passes.
                bool isOldEvent = eventTime < TimeZoneInfo.ConvertTime(timestamp, timeZone).AddSeconds(-20);
                if (isOldEvent)
                {
                    log.LogMessage(Message.Error, "Anpr event older than 20 sec - ignoring", "", "RegisterEvent");
                    hwe.Notes = "Old event - ignored";
                    fentevoEvent.EventId = 13;
                    eventRejected = true;
                }
                Access access = null;
                // Access is evaluated only when nothing has rejected the event yet and both user
                // and place were found.
                if (!eventRejected && user != null && place != null)
                {
                    var uc = UserCardsRepository.FindByVehicleRegistrationPlate(eventData.plateUTF8);
                    string card;
                    // An active vehicle card with a non-empty number takes precedence; otherwise
                    // the user's own card is used.
                    if (uc != null && uc.Status == UserCardStatus.Active && !string.IsNullOrEmpty(uc.Card))
                    {
                        card = uc.Card;
                    }
                    else
                    {
                        card = user.Card;
                    }
                    // A null result means no access rule matches this user, card, time and place,
                    // so EventId becomes 13.
                    access = AccessGroupsRepository.GetAccessForUser(user.Id, card, eventTime, place.Id);
                    if (access == null)
                    {
                        log.LogMessage(Message.Info, $"User has no permissions on {place.FullName}", "", "RegisterEvent");
                        fentevoEvent.EventId = 13;
                    }
                    else
                        hwe.AccessId = access.Id;
                }
                if (access != null)
                {
                    Timetable tt = TimetablesRepository.Get(access.TimetableId);
                    if (tt == null)
                    {
                        log.LogMessage(Message.Info, $"User has no timetable on {place.FullName}", "", "RegisterEvent");
                        fentevoEvent.EventId = 13;
                    }
                    else
                    {
                        // Built from the converted hardware event, the reader, the place and the
                        // access, so the timetable check runs on place-local time.
                        EventContext eventContext = new EventContext(hwe, user, null, null, new List<Permit>(),
                            new List<OvertimeAnnounce>(), 0, false, true, null, reader, place, access);
                        if (TimetablesRepository.IsInTimetable(tt, eventContext))
                        {
                            // Only Action 1 sets EventId 3 and triggers the controller function.
                            // Any other action leaves EventId at whatever GetPlace or GetUser set.
                            if (access.Action == 1)
                            {
                                fentevoEvent.EventId = 3;
                                HardwareManager.Instance.ExecuteFunction(1, place.Id, 0, fentevoEvent.ControllerId);
                            }
                        }
                        else
                        {
                            fentevoEvent.EventId = 13;
                            log.LogMessage(Message.Info, $"User not in timetable on {place.FullName}", "", "RegisterEvent");
                        }
                    }
                }
                await Task.WhenAll(tasks.ToArray());
                // The wait task is taken before AddHardwareEvent and awaited only after it, so the
                // method returns after that task completes.
                var processingTask = hwe.WaitProcessing();
                if (user != null)
                {
                    hwe.UserId = user.Id;
                    hwe.Username = user.Firstname;
                    hwe.UserLastname = user.Lastname;
                }
                if (place != null)
                {
                    // Rewrites the Place object's FullName in place before copying it into the
                    // event.
                    place.FullName = place.GetFullName();
                    hwe.PlaceId = place.Id;
                    hwe.PlaceName = place.FullName;
                }
                if (reader != null)
                {
                    hwe.ControllerId = fentevoEvent.ControllerId;
                    hwe.Reader = reader.ReaderNumber;
                }
                // Final copy, so every decision made after the early assignment reaches the queued
                // event.
                hwe.EventId = fentevoEvent.EventId;
                HardwareManager.Instance.AddHardwareEvent(hwe);
                // Stored for rejected events too, so a later identical update is still skipped.
                lastEventData = eventData;
                await processingTask;
            }
            catch (Exception ex)
            {
                log.LogMessage(Message.Error, "Unexpected error processing Anpr camera event", "", "RegisterEvent", ex, -1);
            }
        }

        /// <summary>
        /// On success, sets place and reader and writes ControllerId, Reader and EventId 0. A
        /// missing place sets EventId 13; a missing reader only logs and leaves EventId unchanged.
        /// </summary>
        private void GetPlace()
        {
            place = PlacesRepository.GetPlaceByCode(_placeCode);
            if (place == null)
            {
                log.LogMessage(Message.Error, "Place is null. Wrong place code defined on camera", "", "RegisterEvent");
                fentevoEvent.EventId = 13;
            }
            else
            {
                reader = HardwareRepository.GetReader(place.ConnectedReader);
                if (reader == null)
                    log.LogMessage(Message.Error, "Reader is null. Location " + place.FullName + " has no connected reader.", "", "RegisterEvent");
                else
                {
                    fentevoEvent.ControllerId = reader.Parent;
                    fentevoEvent.Reader = reader.ReaderNumber;
                    fentevoEvent.EventId = 0;
                }
            }
        }

        /// <summary>
        /// Finds the user by the space-stripped plate. UserReferenceId is reset to 0 first, and a
        /// miss sets EventId 16, overriding GetPlace's value.
        /// </summary>
        private void GetUser()
        {
            user = UsersRepository.FindByVehicleRegistrationPlate(eventData.plateUTF8);
            fentevoEvent.UserReferenceId = 0;
            if (user == null)
            {
                log.LogMessage(Message.Error, $"Can't get user by license plate {eventData.plateUTF8}", "", "RegisterEvent");
                fentevoEvent.EventId = 16;
            }
            else
                fentevoEvent.UserReferenceId = user.UserReferenceId;
        }
    }
}
