/*
 * Records a time-attendance hardware event for one user and returns the outcome in a
 * TAEventsEditorResponse. It checks the session, resolves the target user and checks rights
 * according to the session type and event source. Then, holding a global write lock, the user's
 * write lock and a database transaction, it resolves the place, time zone, card, timetable and
 * event type and builds the event. WebAdmin events are inserted directly, with a change trace and
 * a recalculation of that day. Events from other sources are handed to HardwareManager after
 * commit, and the call awaits their processing. Each failure sets a negative Status and returns at
 * once.
 */
using PelmeRia;
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.Application.Repositories.TA;
using Fentevo.Application.TA;
using Fentevo.DAL;
using Fentevo.Domain;
using static Fentevo.Domain.AdminRight;
using Fentevo.DomainMapper;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Utils;
using Fentevo.Models;
using Fentevo.Rest.Shared;
using Fentevo.Rest.Shared.Requests;
using Fentevo.Rest.Shared.Responses;
using Fentevo.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading.Tasks;
using System.Xml.Serialization;

namespace Fentevo.Rest.Services.TA.TAEventsEditor
{
	internal partial class TAEventsEditorService : ServiceBase, ITAEventsEditor
	{
		/// <summary>
		/// Checks run in a fixed order and the first failing check decides the Status. Under the
		/// locks, an early return leaves before transaction.Commit is reached.
		/// </summary>
		public async Task<TAEventsEditorResponse> UpdateHardwareEvent(TAEventsEditorUpdateHardwareEventRequest request)
		{
			TAEventsEditorResponse response = new TAEventsEditorResponse();

			// Check validity as normal logged session
			if (checkLicenseAndSession(ref response) == false)
			{
				return response;
			}

			// Check request object
			// Select user
			User user;
			// The user is chosen in this order: a non-zero UserId first, then UserToken looked up
			// as a card number, then the session's own user. For example, UserId=0 with UserToken
			// "A1" calls FindByCardNumber("A1"), and a null result gives -2.
			if (request.UserId != 0)
			{
				user = UsersRepository.GetUser(request.UserId);
			}
			else if (!string.IsNullOrEmpty(request.UserToken))
			{
				user = UsersRepository.FindByCardNumber(request.UserToken);
			}
			else
			{
				user = sessionData.User;
			}

			// Check if user exists
			if (user == null)
			{
				response.Message = "Failed, unknown user. Id=" + request.UserId + ", UserToken=" + request.UserToken;
				response.Status = -2;
				return response;
			}

			// Check if user is in TA
			if (user.IsTimeAttendance == false)
			{
				response.Message = "Failed, user " + user + " without time attendance.";
				response.Status = -47;
				return response;
			}

			// Get times
			var localServerTime = DateTimeUtils.RoundTimeToSeconds(request.EventTime);

			// Get current session type
			SessionTypes currentSessionType = CurrentSessionType;

			// Check rights
			switch (currentSessionType)
			{
				// In a WebUser session only WebAdmin and WebAdminMobile sources can pass. SRA and
				// Import give -29, and any other source falls to hasRight=false and gives -8.
				case SessionTypes.WebUser:
					{
						// Check event source
						EventSource eventSource = request.EventSource;
						bool hasRight;
						switch (eventSource)
						{
							case EventSource.SRA:
							case EventSource.Import:
								response.Message = "Failed, wrong event source. EventSource=" + request.EventSource;
								response.Status = -29;
								return response;
							case EventSource.WebAdmin:
							case EventSource.WebAdminMobile:
								// Check rights
								hasRight = sessionData.HasTimeAttendanceRight(user, AdminRight.ActionsEnum.Edit, false, false);
								break;
							default:
								hasRight = false;
								break;
						}

						if (hasRight == false)
						{
							// The list is created before AddMessagePart so the translated error is
							// built from four parts: a key, the admin's name flagged true, a key,
							// and the target user's name.
							response.ClientMessage = new List<MessageToTranslate>();
							response.AddMessagePart(new MessageToTranslate("csm_administrator"));
							response.AddMessagePart(new MessageToTranslate(sessionData.Admin.LastAndFirstname, true));
							response.AddMessagePart(new MessageToTranslate("csm_do_not_have_right_to_edit_events"));
							response.AddMessagePart(new MessageToTranslate(user.LastAndFirstName, true));
							response.Status = -8;
							return response;
						}
					}
					break;
				// In a UserFace session, Mobile, DBLocal and WebUser sources need the target to be
				// the session user, while WebAdmin and SysAdmin sources need the matching
				// time-attendance right.
				case SessionTypes.UserFace:
					{
						// Check event source
						EventSource eventSource = request.EventSource;
						bool hasRight;
						switch (eventSource)
						{
							case EventSource.SRA:
							case EventSource.Import:
								response.Message = "Failed, wrong event source. EventSource=" + request.EventSource;
								response.Status = -29;
								return response;
							// For WebUser the requested EventTime is dropped and the server's
							// current time, rounded to seconds, is used. It is converted to the
							// place's time zone further down.
							case EventSource.WebUser:
								// User is registering own event - mark current time
								localServerTime = DateTimeUtils.RoundTimeToSeconds(DateTime.Now);

								// Check ownership of user
								hasRight = sessionData.IsSessionUser(user.Id);
								break;
							case EventSource.Mobile:
							case EventSource.DBLocal:
								// Check ownership of user
								hasRight = sessionData.IsSessionUser(user.Id);
								break;
							case EventSource.WebAdmin:
								// Check rights
								hasRight = sessionData.HasTimeAttendanceRight(user, AdminRight.ActionsEnum.Edit, false, false);
								break;
							case EventSource.SysAdmin:
								hasRight = sessionData.HasTimeAttendanceRight(user, AdminRight.ActionsEnum.SysAdmin, false, false);
								break;
							default:
								hasRight = false;
								break;
						}

						if (hasRight == false)
						{
							response.ClientMessage = new List<MessageToTranslate>();
							response.AddMessagePart(new MessageToTranslate("mm_user"));
							response.AddMessagePart(new MessageToTranslate(sessionData.User.LastAndFirstName, true));
							response.AddMessagePart(new MessageToTranslate("csm_do_not_have_right_to_edit_events"));
							response.AddMessagePart(new MessageToTranslate(user.LastAndFirstName, true));
							response.Status = -8;
							return response;
						}
					}
					break;
				// Every other session type is rejected with -1 before any event data is read.
				default:
					{
						response.Message = "Invalid session";
						response.Status = -1;
						return response;
					}
			}

			// Check notes
			if (TASettings.MandatoryReasonForChanges && 
				string.IsNullOrWhiteSpace(request.ChangeInfo?.Notes) && 
				request.EventSource == EventSource.WebAdmin)
			{
				// The mandatory reason applies only to the WebAdmin source and is read from
				// ChangeInfo.Notes, not from request.Notes.
				response.SetMessage(-52, "ta_missing_mandatory_change_reason");
				return response;
			}

			// ev is declared outside the using blocks because the non-WebAdmin path hands it to
			// HardwareManager after the locks and transaction are released.
			HardwareEvent ev;

			// Wait for exclusive session
			using (LockManager.Locker.WriteLock())
			using (user.Locker.ObjectWriteLock())
			using (var conn = DBManager.dbHelper.GetConnection())
			using (var transaction = DBManager.dbHelper.BeginTransaction())
			{
				// Select place
				Place place;
				// The place is chosen in this order: a non-zero PlaceId, then LocationTag, then a
				// transient Place built with no Id. That transient place is named after the event
				// source, marked as time attendance and given the region the user belongs to at
				// the event time. It is what the place.Id == 0 checks below detect.
				if (request.PlaceId != 0)
				{
					place = PlacesRepository.GetPlace(request.PlaceId);
				}
				else if (!string.IsNullOrEmpty(request.LocationTag))
				{
					place = PlacesRepository.GetPlaceByLocationTag(request.LocationTag);
				}
				else
				{
					place = new Place
					{
						Name = request.EventSource.ToString(),
						isTimeAttendance = true,
						RegionId = RegionsRepository.GetCurrentByUserId(user.Id, localServerTime)
					};
				}

				// Check if place exists
				if (place == null)
				{
					response.Message = "Failed, unknown place or location tag. Id=" + request.PlaceId + ", LocationTag=" + request.LocationTag;
					response.Status = -22;
					return response;
				}

				// Check if place is time attendance
				if (place.isTimeAttendance == false)
				{
					response.Message = "Failed, place " + place + " without time attendance.";
					response.Status = -47;
					return response;
				}

				// Get TimeZone
				var timeZoneInfo = TimeZonesRepository.GetTimeZoneInfo(place);

				// Check event source
				EventSource eventSource = request.EventSource;
				// These place checks differ by source. WebAdmin and WebAdminMobile match no case
				// and skip them.
				switch (eventSource)
				{
					// WebRegistrationRequiresLocation rejects the transient place with -31.
					// Otherwise the server time is converted into the place's zone, so
					// ev.EventTime is place-local for web users.
					case EventSource.WebUser:
						// Check if web registration requires location
						if (TASettings.WEBRegistrationRequiresLocation && place.Id == 0)
						{
							response.Message = "Failed, cannot register event without location";
							response.Status = -31;                // place location if was not correctly recognized
							return response;
						}

						// Convert time to place time zone
						localServerTime = TimeZoneInfo.ConvertTime(localServerTime, timeZoneInfo);
						break;
					// Mobile and SysAdmin share the location setting and the geolocation license
					// checks, which apply only when the place has EnableGeoLocation. If an active
					// server connection is required, the requested time is replaced by the
					// server's current time, without the zone conversion that WebUser gets.
					case EventSource.Mobile:
					case EventSource.SysAdmin:
						// Check if mobile registration requires location
						if (TASettings.MobileRegistrationRequiresLocation && place.Id == 0)
						{
							response.Message = "Failed, cannot register event without location";
							response.Status = -31;                // place location if was not correctly recognized
							return response;
						}

						// Check GeoLocation license
						if (place.EnableGeoLocation)
						{
							// The geofencing license must exist and have itemsLimit above 0,
							// otherwise -7. With itemsLimit 1023 no further checks run. With, say,
							// itemsLimit 50, HardwareManager must hold that license serial for the
							// place (-51) and list the user on that place (-8).
							var licenseData = CodeksConfigManager.allLicenses.FirstOrDefault(l => l.aNum == FentevoApplicationNumber.CodeksGeofencingController);

							// Get license 
							if (licenseData == null)
							{
								response.Status = -7;
								response.Message = "Invalid geolocation license";
								return response;
							}

							// Check number of users
							if (licenseData.itemsLimit <= 0)
							{
								response.Status = -7;
								response.Message = "Geolocation license for invalid number of users";
								return response;
							}

							// If not all users (itemslimit == 1023)
							if (licenseData.itemsLimit < 1023)
							{
								// Check if hardware manager has valid license on place
								if (HardwareManager.Instance.IsLicenseOnGeoLocation(place.Id, licenseData.serial) == false)
								{
									response.Status = -51;
									response.Message = "Failed, tables not sent after geolocation license change";
									return response;
								}

								// Check if user is registered on located place
								if (HardwareManager.Instance.IsUserOnGeoLocation(place.Id, user.Id) == false)
								{
									response.Message = "Failed, user does not have right to register on selected virtual controller";
									response.Status = -8;
									return response;
								}
							}
						}

						// Check if TA demands synchronized TA clients
						if (TASettings.MobileRegistrationRequiredActiveConnectionToServer)
						{
							// Set server time
							localServerTime = DateTimeUtils.RoundTimeToSeconds(DateTime.Now);
						}
						break;
					// DBLocal always rejects the transient place, whatever the settings say.
					case EventSource.DBLocal:
						if (place.Id == 0)
						{
							response.Message = "Failed, cannot register event without location";
							response.Status = -31;                // place location if was not correctly recognized
							return response;
						}
						break;
				}

				// Load cards
				var cards = UsersRepository.GetCardsForUser(user, localServerTime, true);

				// Select card
				UserCard card;
				// Cards are loaded for the user at localServerTime. The card is chosen by a
				// non-zero UserCardId, then by matching UserToken to the card number. After that,
				// the three admin sources take the card whose Id is 0 and any other source takes
				// the first mobile card. No match gives -40.
				if (request.UserCardId != 0)
				{
					card = cards.FirstOrDefault(c => c.Id == request.UserCardId);
				}
				else if (!string.IsNullOrEmpty(request.UserToken))
				{
					card = cards.FirstOrDefault(c => c.Card == request.UserToken);
				}
				else if (request.EventSource == EventSource.WebAdmin)
				{
					card = cards.FirstOrDefault(uc => uc.Id == 0);
				}
				else if (request.EventSource == EventSource.WebAdminMobile)
				{
					card = cards.FirstOrDefault(uc => uc.Id == 0);
				}
				else if (request.EventSource == EventSource.SysAdmin)
				{
					card = cards.FirstOrDefault(uc => uc.Id == 0);
				}
				else
				{
					card = cards.FirstOrDefault(uc => uc.MobileCard == true);
				}

				// Check if card exists
				if (card == null)
				{
					response.Message = "Selected card does not belong to user or is not TA card";
					response.Status = -40;
					return response;
				}

				// Check event source
				eventSource = request.EventSource;
				// The source must fit the card. WebUser, Mobile and DBLocal need a mobile card of
				// type UID_UNKNOWN or UID_PINorUID. SysAdmin needs a non-mobile card of type
				// UNKNOWN, NumberOnCard or RFIDandPin. The admin sources accept UNKNOWN,
				// NumberOnCard, PINorUID or RFIDandPin whether the card is mobile or not. For
				// example, Mobile with a non-mobile card gives -29.
				switch (eventSource)
				{
					case EventSource.WebUser:
					case EventSource.Mobile:
					case EventSource.DBLocal:
						// Check if card is mobile card and has correct number type
						if (card.MobileCard &&
							(card.CardMediaType == UserIDType.UID_UNKNOWN ||
							card.CardMediaType == UserIDType.UID_PINorUID))
						{
							break;
						}

						response.Message = "Failed, wrong event source. EventSource=" + request.EventSource + ", MobileCard=" + card.MobileCard;
						response.Status = -29;
						return response;
					case EventSource.SysAdmin:
						if (card.MobileCard == false &&
							(card.CardMediaType == UserIDType.UID_UNKNOWN ||
							card.CardMediaType == UserIDType.UID_NumberOnCard ||
							card.CardMediaType == UserIDType.UID_RFIDandPin))
						{
							break;
						}

						response.Message = "Failed, wrong event source. EventSource=" + request.EventSource + ", MobileCard=" + card.MobileCard;
						response.Status = -29;
						return response;
					case EventSource.WebAdmin:
					case EventSource.WebAdminMobile:
						// Check if card has correct number type
						if (card.CardMediaType == UserIDType.UID_UNKNOWN ||
							card.CardMediaType == UserIDType.UID_NumberOnCard ||
							card.CardMediaType == UserIDType.UID_PINorUID ||
							card.CardMediaType == UserIDType.UID_RFIDandPin)
						{
							break;
						}

						response.Message = "Failed, wrong event source. EventSource=" + request.EventSource + ", MobileCard=" + card.MobileCard;
						response.Status = -29;
						return response;
					default:
						response.Message = "Failed, wrong event source. EventSource=" + request.EventSource + ", MobileCard=" + card.MobileCard;
						response.Status = -29;
						return response;
				}

				// Check last event of user
				var lastEvent = TAUserStatusRepository.GetForUserIfExists(user.Id, false);
				// Only an exact match with the user's last recorded event time, to the second,
				// counts as a duplicate. When no status record exists, lastEvent is null, the
				// lifted comparison is false, and the event proceeds.
				if (lastEvent?.LastUserEvent == localServerTime)
				{
					response.Message = "Failed, duplicated event. EventTime=" + localServerTime;
					response.Status = -27;
					return response;
				}

				// Check timetable lock
				if (sessionData.CheckMonthLocking && TAUtils.IsEditingLocked(user.Id, localServerTime))
				{
					// Translated is set false because Message carries a translation key rather
					// than final text.
					response.Message = "csm_editing_already_locked";
					response.Translated = false;
					response.Status = -37;
					return response;
				}

				// Obtain timetable
				var timetable = TimetablesRepository.GetTimetableForUser(user.Id, localServerTime, card.Card, place.Id);

				// Check if we have time attendance timetable
				if (timetable.Id == 0)
				{
					// The timetable is looked up by user, event time, card number and place, and
					// an Id of 0 means none was found.
					response.Message = "Failed, timetable not found. UserId=" + user.Id + ", PlaceId=" + place.Id + ", EventTime=" + localServerTime;
					response.Status = -26;
					return response;
				}

				// Check if attendance is enabled
				if (timetable.IsTimeAttendance == false)
				{
					response.Message = "Failed, timetable " + timetable + " without time attendance.";
					response.Status = -49;
					return response;
				}

				// Check button (0 means autodetect button from event number, other value means use button with code)
				if (request.KeyCode != 0)
				{
					// A non-zero KeyCode only has to exist as a keypad button. The raw KeyCode,
					// not the looked-up button, is what goes into ev.Button.
					var keypadButton = TimetablesRepository.GetKeypadButtonByKeyCode(request.KeyCode);
					if (keypadButton == null)
					{
						response.Message = "Failed, unknown button. KeyCode=" + request.KeyCode;
						response.Status = -23;
						return response;
					}
				}

				// Check if event number is in range of legal event numbers
				if (request.EventType != (int)TimetableEventTypes.TimetabeEventMarkCome &&
					request.EventType != (int)TimetableEventTypes.TimetabeEventMarkGo &&
					request.EventType != (int)TimetableEventTypes.TimetabeEventMarkNone)
				{
					// The event type must pass three checks in turn: it must be one of the three
					// mark values (-50), it must be in EventNumbers.TAEvents (-28), and it must
					// have a stored event type record (-24).
					response.Message = "Failed, event type out of range. EventType=" + request.EventType;
					response.Status = -50;
					return response;
				}

				// Check if event number corresponds to TA event
				if (EventNumbers.TAEvents.Contains(request.EventType) == false)
				{
					response.Message = "Failed, not a time attendance event. EventType=" + request.EventType;
					response.Status = -28;
					return response;
				}

				// Check if event type by code exists
				var eventType = EventTypesRepository.GetByCode(request.EventType);
				if (eventType == null)
				{
					response.Message = "Failed, unknown event type. EventType=" + request.EventType;
					response.Status = -24;
					return response;
				}

				// Create event
				ev = new HardwareEvent();
				{
					// The event is filled from the resolved user, card and place rather than from
					// the request's identifiers. ControllerId and Reader are 0 because no physical
					// controller produced it.
					ev.UserId = user.Id;
					ev.Username = user.Firstname;
					ev.UserLastname = user.Lastname;
					ev.UserToken = card.Card;
					ev.UserTokenType = card.GetIDType();
					ev.Department = DepartmentsRepository.GetName(user.DepartmentId);
					ev.PlaceId = place.Id;
					ev.PlaceName = place.GetFullName();
					ev.ControllerId = 0;
					ev.Reader = 0;
					ev.Button = request.KeyCode;
					// Notes are copied only when they are non-empty and ReplaceNotes is set.
					// Otherwise ev.Notes keeps whatever the new HardwareEvent holds.
					if (!string.IsNullOrEmpty(request.Notes) && request.ReplaceNotes)
					{
						ev.Notes = request.Notes;
					}
					ev.EventId = eventType.Code;
					ev.EventTime = localServerTime;
					ev.EventSource = request.EventSource;
					ev.HasTZOffset = true;
					// The UTC offset and DST delta are computed from the place's time zone at
					// localServerTime, and HasTZOffset is set so both are marked as present.
					ev.UTCOffset = PelmeRia.FentevoEvent.GetUTCOffset(timeZoneInfo, localServerTime);
					ev.DSTDelta = PelmeRia.FentevoEvent.GetDSTDelta(timeZoneInfo, localServerTime);
					ev.IPAddress = GetRemoteIP();
					ev.LocationTag = request.LocationTag;
					ev.GeoLatitude = request.GeoLatitude;
					ev.GeoLongitude = request.GeoLongitude;
					ev.GeoAltitude = request.GeoAltitude;
					ev.GeoAccuracy = request.GeoAccuracy;
					// Save original values
					ev.OriginalButton = ev.Button;
					ev.OriginalEventId = ev.EventId;
					ev.OriginalEventTime = ev.EventTime;
					ev.OriginalUserToken = ev.UserToken;
					ev.OriginalControllerId = ev.ControllerId;
					ev.OriginalReader = ev.Reader;
				}

				// Insert event into repository
				if (request.EventSource == EventSource.WebAdmin)
				{
					// WebAdmin events are inserted inside the open transaction. A change trace
					// records the new time in "s" format (yyyy-MM-ddTHH:mm:ss) with a null old
					// value, limited to that one day.
					HardwareEventsRepository.Insert(ev);

					var info = new TAChangeInfo
					{
						ChangeAction = Fentevo.FentevoLib.Definitions.TaChangeActions.TaAddHardwareEvent,
						Notes = request.ChangeInfo?.Notes,
						EditorAdmin = sessionData.Admin?.Id ?? 0,
						EditorUser = sessionData.User?.Id ?? 0,
						CallerType = sessionData.CallerType,
						ActionTime = DateTime.Now,
						RemoteAddress = RemoteIP,
						UserId = ev.UserId,
						DateFrom = ev.EventTime.Date,
						DateTo = ev.EventTime.Date,
						Details = new List<TaChangeInfoDetail>
						{
							new TaChangeInfoDetail
							{
								ChangedProperty = TaChangeProperties.HardwareEventTime,
								OldValue = null,
								NewValue = ev.EventTime.ToString("s")
							},
						}
					};
					TaTraceRerpository.Add(info);
					var recalcRequest = new TAEventsEditorUpdateIntervalRequest()
					{
						ForUserId = user.Id,
						startDate = ev.EventTime.Date,
						deleteManual = true
					};
					// The day of the event is recalculated with deleteManual set. response is
					// passed by ref, so the recalculation writes into the same response this
					// method returns.
					internalRecalculateDayEvents(recalcRequest, ref response, user);
				}

				// Save trace
				SaveTraceMessage(ServiceIds.ServiceTAUserEvents, TraceAction.witAdded, typeof(User), user.Id, "", ServiceTraceTypes.sttNormal, localServerTime);

				// Commit transaction
				transaction.Commit();

				// Log
				Log("Added HardwareEvent", "for " + user + " at " + localServerTime, "AddHardwareEvent");
			}

			// Check event source
			if (request.EventSource != EventSource.WebAdmin)
			{
				// The wait task is taken before the event is handed to HardwareManager, so it
				// exists before processing can start. This path runs only after commit and after
				// the locks are released.
				var waitForProcessing = ev.WaitProcessing();

				// Perform REST request - responses to terminal why record was not accepted
				HardwareManager.Instance.AddHardwareEvent(ev);

				// Wait for processing of the event
				await waitForProcessing;

				// The response gets a clone so the name prefix changes only the copy's Notes. For
				// example, notes "late" become "Last First | late".
				var outEvent = ev.Clone();
				outEvent.Notes = user.LastAndFirstName + " | " + outEvent.Notes;

				// Take saved event and add to response data
				response.Events = new List<HardwareEvent> { outEvent };

			}

			// Return data
			return response;
		}
	}
}
