using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.Application.Repositories.Hotel;
using Fentevo.Domain;
using Fentevo.DomainMapper;
using Fentevo.DomainMaps;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Translations;
using Fentevo.FentevoLib.Utils;
using Fentevo.Models;
using Fentevo.Rest.Controllers;
using Fentevo.Rest.Services.Hardware;
using Fentevo.Rest.Services.Users;
using Fentevo.Rest.Shared.Requests;
using Fentevo.Rest.Shared.Responses;
using PelmeRia;
using PelmeRia.FENVIRO;
using PelmeRia.Manager;
using LanneNex;
using MailKit;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Data;
using System.Data.SqlTypes;
using System.IO;
using System.Linq;
using System.Security.Claims;
using System.Security.Cryptography;
using System.Text.Json;
using System.Threading.Tasks;
using System.Xml.Serialization;
using Controller = Fentevo.Domain.Controller;

namespace Fentevo.Rest.Services.Apps.Hotel {
    using Access = Fentevo.Domain.Access;
	/// <summary>
	/// Routes are set per action; a few use capitalised "Apps/Hotel/" paths, which ASP.NET Core
	/// matches case-insensitively by default, so they share the same URL space as the lower-case
	/// ones. The class declares no fields of its own; all state lives behind the static
	/// repositories and maps it calls.
	/// </summary>
	[ApiController]
	public class HotelController:FentevoWebApiControllerBase {
		public HotelController(IHttpContextAccessor httpContextAccessor) : base(typeof(HotelController), httpContextAccessor) {
		}

		#region Public Actions

		/// <summary>
		/// Lists cards that can be handed to a guest between request.TimeIn and request.TimeOut;
		/// only those two request fields are read. The trace uses object id 0 because the result is
		/// a list rather than a single record.
		/// </summary>
		[HttpPost]
		[Route("apps/hotel/getavailiblehotelguestcards")]
		public UsersServiceResponse GetAvailibleHotelGuestCards(HotelReservationRequest request) {
			using(LockManager.Locker.UpgradableReadLock()) {
				UsersServiceResponse r = new UsersServiceResponse();
				r.UserCards = HotelGuestRepository.GetAvailableCardsForGuestForPeriod(request.TimeIn, request.TimeOut);
				SaveTraceMessage(ServiceIds.HotelService_GetAvailibleHotelGuestCards, TraceAction.READ, typeof(User), 0, "Got availible hotel guest cards");
				return r;
			}
		}

		/// <summary>
		/// Returns the permanent cards without applying any period, so the request body does not
		/// change the result; the guest-card lookup above filters by TimeIn and TimeOut instead.
		/// </summary>
		[HttpPost]
		[Route("apps/hotel/getavailablepermanentcards")]
		public UsersServiceResponse GetAvailablePermanentCards(HotelReservationRequest request) {
			using(LockManager.Locker.UpgradableReadLock()) {
				UsersServiceResponse r = new UsersServiceResponse();
				r.UserCards = HotelGuestRepository.GetAvailiblePermanentCards();
				SaveTraceMessage(ServiceIds.HotelService_GetAvailablePermanentCards, TraceAction.READ, typeof(UserCard), 0, "Got available hotel permanent cards");
				return r;
			}
		}

		[HttpPost]
		[Route("apps/hotel/getallhotelguestcards")]
		public HotelGeneralResponse GetAllHotelGuestCards(HotelGeneralRequest request) {
			using(LockManager.Locker.UpgradableReadLock()) {
				HotelGeneralResponse r = new HotelGeneralResponse();
				SaveTraceMessage((ServiceIds)39001, TraceAction.READ, typeof(User), 0, "Got all hotel guest cards");
				return r;
			}
		}

		/// <summary>
		/// Resolves one active visitor, then returns every visitor sharing its
		/// GuestGroupResevationId, so a walk-in booking spanning three rooms comes back as three
		/// rows whichever of them was asked for. The id must resolve to a visitor: av is
		/// dereferenced without a null check, so an unknown id ends in an exception rather than an
		/// empty list.
		/// </summary>
		[HttpPost]
		[Route("apps/hotel/getactivehotelguest")]
		public HotelGuestResponse GetActiveHotelGuest(HotelGuestRequest request) {
			using(LockManager.Locker.UpgradableReadLock()) {
				HotelGuestResponse r = new HotelGuestResponse();
				ActiveVisitor av = HotelGuestRepository.GetActiveHotelGuestById(request.ActiveVisitorId);
				r.HotelVisitors = HotelGuestRepository.GetHotelUsersForGroupReservationId(av.GuestGroupResevationId);
				SaveTraceMessage(ServiceIds.HotelService_GetActiveHotelGuest, TraceAction.READ, typeof(ActiveVisitor), 0, "Got active hotel guests");
				return r;
			}
		}

		/// <summary>
		/// The repository hands back the code as a string and int.TryParse turns it into the
		/// response number; a string that does not parse leaves code at 0, so "48213" yields 48213
		/// while "" or "abc" yields 0. The trace is logged as a read with no message text.
		/// </summary>
		[HttpPost]
		[Route("apps/hotel/generatehotelaccesscode")]
		public HotelGuestResponse GenerateHotelAccessCode() {
			using(LockManager.Locker.UpgradableReadLock()) {
				HotelGuestResponse r = new HotelGuestResponse();
				int code;
				int.TryParse(HotelGuestRepository.GenerateAccessCodeForGuest(), out code);
				r.HotelAccessCode = code;
				SaveTraceMessage(ServiceIds.HotelService_GenerateHotelAccessCode, TraceAction.READ, typeof(ActiveVisitor), 0, null);
				return r;
			}
		}

		/// <summary>
		/// Creates or updates the descriptive record of a hotel room attached to a place. The steps
		/// run in order: license check, place exists, place type is Room, load or create the
		/// HotelRoom, save it, replace its access groups, then link the place back to it.
		/// Rejections return Status -1, -2 or -3 with a fixed English message and write nothing.
		/// </summary>
		[HttpPost]
		[Route("apps/hotel/saveroomdescription")]
		public HotelRoomResponse SaveRoomDescription(HotelRoomRequest request) {

			// The response is built outside the write lock so the single return after the lock can
			// hand it back whether or not a check failed.
			HotelRoomResponse r = new HotelRoomResponse();
			using(LockManager.Locker.WriteLock()) {
				// The license check comes first so an unlicensed call touches no data; its two
				// arguments are passed as they stand.
				if(!CodeksConfigManager.haveLicense(8, 6)) {
					r.Status = -1;
					r.Message = "Invalid license";
					return r;
				}
				Place p = PlacesRepository.GetPlace(request.PlaceId);
				if(p == null) {
					r.Status = -2;
					r.Message = "Request doesn't contain information about connected place";
					return r;
				}
				// A hotel room may only hang on a place of type Room; any other place type is
				// refused with -3 before anything is saved.
				if(p.Type != PlaceTypes.Room) {
					r.Status = -3;
					r.Message = "Hotel room can only be connected to place type Room";
					return r;
				}
				// An existing description for this place is reused, so editing keeps the same row
				// and Id; only when none exists is a new one created and bound to request.PlaceId.
				HotelRoom hr = HotelRoomRepository.GetHotelRoomFromPlaceId(request.PlaceId);
				if(hr == null) {
					hr = new HotelRoom();
					hr.PlaceId = request.PlaceId;
				}
				hr.Name = request.Name;
				hr.Description = request.Description;
				hr.CategoryId = request.Category;
				hr.Clasification = request.Clasification;
				hr.NumberOfBeds = request.NumberOfBeds;
				hr.RoomNumber = request.RoomNumber;

				// Saving comes before the group update and the place link because both use hr.Id,
				// which for a newly created room is only available after the save.
				HotelRoomRepository.SaveHotelRoomDescription(hr);
				HotelRoomRepository.UpdateRoomAccessGroups(hr.Id, request.GroupIds);
				// The place is linked to the room only while it has no link (HotelRoomId 0); a
				// place already pointing at a room keeps that link, so UpdatePlace runs at most
				// once per place.
				if(p.HotelRoomId == 0) {
					p.HotelRoomId = hr.Id;
					PlacesRepository.UpdatePlace(p);
				}
				SaveTraceMessage(ServiceIds.HotelService_SaveRoomDescription, TraceAction.UPDATE, typeof(HotelRoom), hr.Id, "Saved room description");
			}
			return r;
		}

		/// <summary>
		/// Returns one room with its access groups filled in. With RoomId 0 or negative the
		/// response comes back empty and no trace is written; with a positive id that matches no
		/// room, hr is dereferenced and the call throws.
		/// </summary>
		[HttpPost]
		[Route("apps/hotel/gethotelroomdescription")]
		public HotelRoomResponse GetHotelRoomDescription(HotelRoomRequest request) {
			using(LockManager.Locker.UpgradableReadLock()) {
				HotelRoomResponse r = new HotelRoomResponse();
				if(request.RoomId > 0) {
					HotelRoom hr = HotelRoomRepository.GetHotelRoomById(request.RoomId);
					hr.RoomGroups = HotelRoomRepository.GetAccessGroupsForRoom(hr.Id);
					r.SingleRoomDescription = hr;
					SaveTraceMessage(ServiceIds.HotelService_GetHotelRoomDescription, TraceAction.READ, typeof(HotelRoom), hr.Id, "Got room description");
				}
				return r;
			}
		}

		/// <summary>
		/// Returns all rooms in the repository's structured form; nothing from the request filters
		/// the list.
		/// </summary>
		[HttpPost]
		[Route("apps/hotel/getallhotelrooms")]
		public HotelRoomResponse GetAllHotelRooms(HotelRoomRequest request) {
			using(LockManager.Locker.UpgradableReadLock()) {
				HotelRoomResponse r = new HotelRoomResponse();
				List<HotelRoom> allRooms = HotelRoomRepository.GetAllHotelRoomsStructured();
				r.RoomDescription = allRooms;
				SaveTraceMessage(ServiceIds.HotelService_GetAllHotelRooms, TraceAction.READ, typeof(HotelRoom), 0, "Got all hotel rooms");
				return r;
			}
		}

		/// <summary>
		/// Room statuses are computed by the reports repository for the single day given by
		/// ValidFrom; ValidTo is not passed on.
		/// </summary>
		[HttpPost]
		[Route("apps/hotel/gethotelroomstatuses")]
		public HotelRoomResponse GetHotelRoomStatuses(HotelRoomRequest request) {
			using(LockManager.Locker.UpgradableReadLock()) {
				HotelRoomResponse r = new HotelRoomResponse();
				r.RoomStatuses = new List<RoomStatus>();
				r.RoomStatuses = HotelReportsRepository.GetHotelRoomStatusForDay(request.ValidFrom);
				SaveTraceMessage(ServiceIds.HotelService_GetHotelRoomStatuses, TraceAction.READ, typeof(HotelRoom), 0, "Got hotel room statuses");
				return r;
			}
		}

		/// <summary>
		/// Computes per room whether it is free between ValidFrom and ValidTo, looking only at
		/// active visitors; reservations are not consulted here, unlike
		/// GetAvailibleRoomsForReservation. Each room starts as Available and becomes Occupied at
		/// the first overlapping visitor, and rooms appear in the order the repository returns
		/// them, one RoomStatus each.
		/// </summary>
		[HttpPost]
		[Route("apps/hotel/getavailibleroomsforperiod")]
		public HotelRoomResponse GetAvailibleRoomsForPeriod(HotelRoomRequest request) {
			using(LockManager.Locker.UpgradableReadLock()) {
				HotelRoomResponse r = new HotelRoomResponse();
				r.RoomStatuses = new List<RoomStatus>();

				List<HotelRoom> hotelRooms = HotelRoomRepository.GetAllHotelRooms();
				List<ActiveVisitor> activeVisitors = HotelGuestRepository.GetAllActiveGuests();
				foreach(HotelRoom hr in hotelRooms) {
					// Visitors are filtered per room by GuestRoomId, so the work grows with the
					// number of rooms times the number of visitors.
					List<ActiveVisitor> visitorsWithMatchingRoomId = activeVisitors.Where(av => av.GuestRoomId == hr.Id).ToList();
					RoomStatus roomState = new RoomStatus();
					roomState.HotelRoomId = hr.Id;
					roomState.CurrentRoomStatus = HotelRoomStatus.Available;
					foreach(ActiveVisitor av in visitorsWithMatchingRoomId) {
						DateTime visitorStatusIn = av.TimeIn;
						DateTime visitorStatusOut = av.TimeOut;
						// The three tests together catch any overlap with inclusive bounds:
						// arrival inside the window, departure inside it, or a stay covering it
						// fully. With a window from day 10 to day 12, a stay from day 8 to day 15
						// matches only the third test, a stay from day 5 to day 10 matches the
						// second because departure equals ValidFrom, and a stay from day 5 to day
						// 9 matches none, leaving the room Available.
						if(request.ValidFrom <= visitorStatusIn && visitorStatusIn <= request.ValidTo
						  || request.ValidFrom <= visitorStatusOut && visitorStatusOut <= request.ValidTo
						  || (visitorStatusIn < request.ValidFrom && request.ValidTo < visitorStatusOut)) {
							roomState.CurrentRoomStatus = HotelRoomStatus.Occupied;
							// One overlapping visitor is enough to mark the room, so the remaining
							// visitors of that room are not examined.
							break;
						}


					}
				r.RoomStatuses.Add(roomState);
				}
				// The period is written both into the message text and as separate trace
				// arguments.
				SaveTraceMessage(ServiceIds.HotelService_GetAvailibleRoomsForPeriod, TraceAction.READ, typeof(HotelRoom), 0, "Got available rooms for period from " + request.ValidFrom.ToShortDateString() + " to " + request.ValidTo.ToShortDateString(),ServiceTraceTypes.PASSED,request.ValidFrom,request.ValidTo);
				return r;
			}
		}

		/// <summary>
		/// Room availability for a reservation being created or edited. A room becomes Occupied
		/// when a reservation other than ReservationId, active in the window, holds it; otherwise
		/// the same visitor overlap test as GetAvailibleRoomsForPeriod is applied, skipping
		/// visitors checked in under ReservationId. With ReservationId 0 every overlapping visitor
		/// blocks.
		/// </summary>
		[HttpPost]
		[Route("apps/hotel/getavailableroomsforreservation")]
		public HotelRoomResponse GetAvailibleRoomsForReservation(HotelRoomRequest request) {
			using(LockManager.Locker.UpgradableReadLock()) {
				HotelRoomResponse r = new HotelRoomResponse();
				r.RoomStatuses = new List<RoomStatus>();

				List<HotelRoom> hotelRooms = HotelRoomRepository.GetAllHotelRooms();
				List<ActiveVisitor> activeVisitors = HotelGuestRepository.GetAllActiveGuests();
				// Only reservations the repository reports as active for ValidFrom..ValidTo are
				// considered, so the date overlap for reservations is decided there rather than in
				// this loop.
				List<HotelReservation> reservations = HotelReservationRepository.GetActiveHotelReservationsForPeriod(request.ValidFrom, request.ValidTo);
				foreach(HotelRoom hr in hotelRooms) {
					RoomStatus roomState = new RoomStatus();
					roomState.HotelRoomId = hr.Id;
					roomState.CurrentRoomStatus = HotelRoomStatus.Available;
					// The flag is needed because break leaves only the innermost loop: the inner
					// break stops scanning one reservation's rooms, and the flag then also stops
					// scanning further reservations once the room is known to be taken.
					foreach(HotelReservation reservation in reservations) {
						bool breakOuterLoop = false;
						foreach(HotelReservationRoom hrr in reservation.ReservedRooms) {
							if(hrr.RoomId == hr.Id) {
								// A match on the reservation being edited does not block: the
								// inner loop still ends, but the outer loop goes on to look for
								// other reservations on the same room. Editing reservation 7 that
								// holds room 3 leaves room 3 Available unless another reservation
								// also holds it.
								if(request.ReservationId != reservation.Id) {
									roomState.CurrentRoomStatus = HotelRoomStatus.Occupied;
									breakOuterLoop = true;
								}
								break;
							}
						}
						if(breakOuterLoop) {
							break;
						}
					}
					// Visitors are checked only when no reservation already blocked the room,
					// which saves the scan for rooms already known to be Occupied.
					if(roomState.CurrentRoomStatus == HotelRoomStatus.Available) {
						List<ActiveVisitor> visitorsWithMatchingRoomId = activeVisitors.Where(av => av.GuestRoomId == hr.Id).ToList();
						foreach(ActiveVisitor av in visitorsWithMatchingRoomId) {
							DateTime visitorStatusIn = av.TimeIn;
							DateTime visitorStatusOut = av.TimeOut;
							if(request.ValidFrom <= visitorStatusIn && visitorStatusIn <= request.ValidTo
								|| request.ValidFrom <= visitorStatusOut && visitorStatusOut <= request.ValidTo
								|| (visitorStatusIn < request.ValidFrom && request.ValidTo < visitorStatusOut)) {
								// Guests checked in under the reservation being edited do not
								// block their own room; walk-in guests (reservation id 0) always do.
								if(request.ReservationId == 0 || request.ReservationId != av.ReservationId) {
									roomState.CurrentRoomStatus = HotelRoomStatus.Occupied;
									break;
								}
							}

						}
					}
					r.RoomStatuses.Add(roomState);
				}
				// The trace object is the reservation being edited, or 0 for a new one.
				SaveTraceMessage(ServiceIds.HotelService_GetAvailibleRoomsForReservation, TraceAction.READ, typeof(HotelReservation), request.ReservationId, "Got available rooms for reservation from " + request.ValidFrom.ToShortDateString() + " to " + request.ValidTo.ToShortDateString(),ServiceTraceTypes.PASSED,request.ValidFrom,request.ValidTo);
				return r;
			}
		}

		/// <summary>
		/// Returns every active guest as stored, with no filtering by the request.
		/// </summary>
		[HttpPost]
		[Route("apps/hotel/getallactivehotelguests")]
		public HotelGuestResponse GetAllActiveHotelGuests(HotelGuestRequest request) {
			using(LockManager.Locker.UpgradableReadLock()) {
				HotelGuestResponse r = new HotelGuestResponse();
				r.HotelVisitors = HotelGuestRepository.GetAllActiveGuests();
				SaveTraceMessage(ServiceIds.HotelService_GetAllActiveHotelGuests, TraceAction.READ, typeof(ActiveVisitor), 0, "Got all active hotel guests");
				return r;
			}
		}

		/// <summary>
		/// The period and the SingleRecordPerGroupReservation flag go to the repository unchanged;
		/// how rows of one group are merged is decided there.
		/// </summary>
		[HttpPost]
		[Route("apps/hotel/gethotelguestsforperiod")]
		public HotelGuestResponse GetHotelGuestsForPeriod(HotelGuestRequest request) {
			using(LockManager.Locker.UpgradableReadLock()) {
				HotelGuestResponse r = new HotelGuestResponse();
				r.HotelVisitors = HotelGuestRepository.GetActiveVisitorsForPeriod(request.ValidFrom, request.ValidTo, request.SingleRecordPerGroupReservation);
				SaveTraceMessage(ServiceIds.HotelService_GetHotelGuestsForPeriod, TraceAction.READ, typeof(ActiveVisitor), 0, "Got active hotel guests");
				return r;
			}
		}

		/// <summary>
		/// Registers a walk-in guest across one or more rooms. Every step that can reject runs
		/// before the first insert, card clashes (-2), no rooms (-4) and rooms taken in the period
		/// (-5), so a rejected call writes no visitor. On success each room gets its own
		/// ActiveVisitor sharing a fresh group reservation id, the room's cards are attached, the
		/// affected controllers are marked, and an email can be built in manual mode.
		/// </summary>
		[HttpPost]
		[Route("apps/hotel/addhotelguest")]
		public HotelGuestResponse AddHotelGuest(HotelGuestRequest request) {
			HotelGuestResponse r = new HotelGuestResponse();
			using(LockManager.Locker.WriteLock()) {
				foreach(GuestCard gc in request.GuestCards) {
					// Blank entries are skipped here, so a VIRTUAL card with no value passes the
					// check and gets its value generated later.
					if(string.IsNullOrEmpty(gc.Card)) continue;
					string userTranslated;
					// Both exemption arguments are null, so any overlapping use of the card in the
					// period blocks the guest, even a use by the same person.
					if(!isCardAvailableInPeriod(gc.Card,request.ValidFrom,request.ValidTo, null, null, out userTranslated)) {
						r.Status = -2;
						r.ClientMessage = new List<MessageToTranslate>();
						// The message is assembled from parts: keys such as "mm_card" are added
						// with false and the literal card and holder name with true.
						r.AddMessagePart(new MessageToTranslate("mm_card",false));
						r.AddMessagePart(new MessageToTranslate(gc.Card,true));
						r.AddMessagePart(new MessageToTranslate("csm_is_already_used_by",false));
						r.AddMessagePart(new MessageToTranslate(userTranslated, true));
						return r;
					}
				}
				// The group id is taken before the room checks and is shared by every visitor
				// created below; later edits and deletes find all rooms of the booking through it.
				int groupReservationId = HotelGuestRepository.GetNextGuestGroupId();
				int singleId = 0;
				r.Message = "";
				// An empty room list is refused with -4 and a message translated into the caller's
				// language.
				if(request.HotelRoomIds.Count == 0) {
					r.Status = -4;
					r.Message = TranslationManager.Translate("hotel_no_hotel_rooms_selected", "No hotel rooms selected", GetUsersLanguage());
					return r;
				}
				string unavailableRooms = string.Empty;
				// The availability check receives the new group id and fills unavailableRooms by
				// reference; that text is appended to the message after a colon.
				if(!HotelRoomRepository.AreRoomsAvailableInPeriod(request.HotelRoomIds, request.ValidFrom, request.ValidTo, groupReservationId, ref unavailableRooms)) {
					r.Status = -5;
					r.Message = TranslationManager.Translate("hotel_unavailable_rooms_in_selected_period", "Unavailable rooms in selected period", GetUsersLanguage()) + ": " + unavailableRooms;
					return r;
				}
				// One timestamp is used for every row and marker of this request, so all visitors
				// of the group carry the same LastChange.
				DateTime actionTime = DateTime.Now;
				foreach(int roomId in request.HotelRoomIds) {
					ActiveVisitor hv = new ActiveVisitor();
					hv.PresentStatus = true;
					hv.Firstname = request.Firstname;
					hv.Lastname = request.Lastname;
					hv.Email = request.Email;
					hv.Phone = request.Phone;
					hv.Comments = request.Notes;
					hv.TimeIn = request.ValidFrom;
					hv.TimeOut = request.ValidTo;
					hv.VisitorType = ActiveVisitorType.HOTEL;
					hv.GuestGroupResevationId = groupReservationId;
					hv.GuestRoomId = roomId;
					hv.LastChange = actionTime;
					ActiveVisitorMap.Insert(hv);
					// singleId keeps the Id of the first inserted visitor, which Insert has filled
					// in; the trace and the optional email refer to that one visitor. It could
					// stay 0 only if no room were processed, which the earlier -4 check rules out.
					if(singleId == 0) singleId = hv.Id;

					// Cards are matched to rooms through GuestCard.RoomId, so each visitor
					// receives only the cards listed for its own room.
					foreach(GuestCard gc in request.GuestCards.Where(gc => gc.RoomId == roomId).ToList()) {
						if(gc.Card != "") {
							string card = "";
							// CARD and VRKEYPAD keep the value the client sent, VIRTUAL always
							// receives a freshly generated value whatever was sent, and any other
							// card type leaves card as an empty string.
							switch(gc.CardType) {
								case GuestCardTypes.CARD:
								case GuestCardTypes.VRKEYPAD:
									card = gc.Card;
									break;
								case GuestCardTypes.VIRTUAL: {
										card = HotelGuestRepository.GenerateHotelGuestVirtualCard();
										break;
									}
							}
							ActiveVisitorsAdditionalCards additionalCards = new ActiveVisitorsAdditionalCards() { ActiveVisitorId = hv.Id, CardType = gc.CardType, Card = card };
							ActiveVisitorsAdditionalCardsMap.Insert(additionalCards);
						}
					}

					// The marker receives the newly inserted visitor and the shared time and is
					// triggered once per room, after that room's cards are stored.
					Application.Services.ChangedControllerMarkers.ActiveVisitorsControllerMarker additionMarker = new Application.Services.ChangedControllerMarkers.ActiveVisitorsControllerMarker(hv,actionTime);
					additionMarker.MarkAffectedControllers();
				}
				r.Message = "Guest has been successfully added";
				SaveTraceMessage(ServiceIds.HotelService_AddHotelGuest, TraceAction.INSERT, typeof(ActiveVisitor), singleId, "Guest has been successfully added",ServiceTraceTypes.PASSED);
				// An email is built only when the configured mode equals "Manual"
				// (case-sensitive), the caller asked for it and a visitor was created; it is built
				// for the first visitor only.
				string hotelMailType = CodeksConfigManager.HotelEmailSendingMode;
				if(hotelMailType.Equals("Manual") && request.ManualSendMail && singleId > 0) {
					HotelGuestRepository.BuildGuestCodeEmail(singleId, typeof(ActiveVisitor));
				}
			}
			return r;
		}

		/// <summary>
		/// Rewrites a walk-in booking as a whole group, driven by the visitor named in
		/// ActiveVisitorId. Visitors whose room is still in HotelRoomIds get the new data and their
		/// cards brought in line with the request, visitors whose room is gone are removed, and
		/// rooms new to the group get new visitors. Rejections use -3 (no id), -4 (no rooms), -5
		/// (rooms taken) and -2 (card clash); the -2 checks run while rows are being written, so
		/// visitors processed before the clash keep their changes.
		/// </summary>
		[HttpPost]
		[Route("apps/hotel/edithotelguest")]
		public HotelGuestResponse EditHotelGuest(HotelGuestRequest request) {
			HotelGuestResponse r = new HotelGuestResponse();
			using(LockManager.Locker.WriteLock()) {
				if(request.ActiveVisitorId > 0) {
					// av must exist, as its group id is read without a null check.
					ActiveVisitor av = AddonFrontDeskRepository.GetActiveVisitor(request.ActiveVisitorId);
					List<int> roomsGot = request.HotelRoomIds;
					int groupReservationId = av.GuestGroupResevationId;
					List<ActiveVisitor> existingVisitors = HotelGuestRepository.GetHotelUsersForGroupReservationId(groupReservationId);
					// The group's rooms are captured before any visitor is removed, so the later
					// loop adds visitors only for rooms that were not in the group when the call
					// began.
					List<int> currentRooms = existingVisitors.Select(asocV => asocV.GuestRoomId).ToList();
					if(roomsGot.Count == 0) {
						r.Status = -4;
						r.Message = TranslationManager.Translate("hotel_no_hotel_rooms_selected", "No hotel rooms selected", GetUsersLanguage());
						return r;
					}
					string unavailableRooms = string.Empty;
					if(!HotelRoomRepository.AreRoomsAvailableInPeriod(request.HotelRoomIds, request.ValidFrom, request.ValidTo, av.GuestGroupResevationId, ref unavailableRooms)) {
						r.Status = -5;
						r.Message = TranslationManager.Translate("hotel_unavailable_rooms_in_selected_period", "Unavailable rooms in selected period", GetUsersLanguage()) + ": " + unavailableRooms;
						return r;
					}
					// A single timestamp is shared by every update, insert and marker in this
					// request.
					DateTime actionTime = DateTime.Now;

					foreach(ActiveVisitor visitor in existingVisitors) {
						// The marker is built from the visitor before it is changed or removed;
						// MarkAffectedControllers runs after the change, once per existing visitor
						// in either case.
						Application.Services.ChangedControllerMarkers.ActiveVisitorsControllerMarker visitorsMarker = new Application.Services.ChangedControllerMarkers.ActiveVisitorsControllerMarker(visitor, actionTime);
						if(roomsGot.Contains(visitor.GuestRoomId)) {
							visitor.Firstname = request.Firstname;
							visitor.Lastname = request.Lastname;
							visitor.Company = request.Company;
							visitor.Email = request.Email;
							visitor.Phone = request.Phone;
							visitor.Comments = request.Notes;
							visitor.Address = request.Address;
							visitor.Document = request.Document;
							visitor.DocumentNumber = request.DocumentNumber;
							visitor.City = request.City;
							visitor.PostCode = request.PostCode;
							visitor.Country = request.Country;
							visitor.Card = request.Card;
							visitor.TimeIn = request.ValidFrom;
							visitor.TimeOut = request.ValidTo;
							visitor.LastChange = actionTime;
							// A visitor counts as present only while the new departure lies in the
							// future: setting ValidTo to noon during an edit made at two in the
							// afternoon stores PresentStatus false.
							visitor.PresentStatus = request.ValidTo > actionTime;

							// Cards are removed from visitor.GuestAddititonalCards inside the loop
							// below, so iterating a copy keeps the loop independent of those
							// removals.
							List<ActiveVisitorsAdditionalCards> avCardsArr = visitor.GuestAddititonalCards.ToList();
							List<GuestCard> newCards = request.GuestCards.Where(gc => gc.RoomId == visitor.GuestRoomId).ToList();
							List<string> cardArr = newCards.Select(nc => nc.Card).ToList();

							// Stored cards whose value is not in the request for this room are
							// deleted from the database and from the in-memory list.
							foreach(ActiveVisitorsAdditionalCards additionalCards in avCardsArr) {
								if(!cardArr.Contains(additionalCards.Card)) {
									HotelGuestRepository.RemoveActiveVisitorAdditionalCardById(additionalCards.Id);
									visitor.GuestAddititonalCards.Remove(additionalCards);
								}
							}

							// newCard holds the values the visitor had before the removals, so a
							// request card is added only if the visitor did not already hold it.
							List<string> newCard = avCardsArr.Select(cc => cc.Card).ToList();
							foreach(GuestCard gc in newCards) {
								// Empty strings are skipped; a null value passes because null
								// differs from "", which is how a VIRTUAL entry without a value
								// asks for a generated card.
								if(!newCard.Contains(gc.Card) && (gc.Card != "" || (gc.CardType == GuestCardTypes.VIRTUAL && gc.Card == null))) {
									string card = "";
									switch(gc.CardType) {
										case GuestCardTypes.CARD:
										case GuestCardTypes.VRKEYPAD:
											card = gc.Card;
											break;
										case GuestCardTypes.VIRTUAL: {
												card = HotelGuestRepository.GenerateHotelGuestVirtualCard();
												break;
											}
									}
									string userTranslated;
									// The visitor itself is passed as exemption, so cards it
									// already holds do not count as a clash; for VIRTUAL cards the
									// check runs on the generated value.
									if(!isCardAvailableInPeriod(card,request.ValidFrom,request.ValidTo, visitor, null, out userTranslated)) {
										r.Status = -2;
										r.ClientMessage = new List<MessageToTranslate>();
										r.AddMessagePart(new MessageToTranslate("mm_card",false));
										r.AddMessagePart(new MessageToTranslate(card,true));
										r.AddMessagePart(new MessageToTranslate("csm_is_already_used_by",false));
										r.AddMessagePart(new MessageToTranslate(userTranslated, true));
										return r;
									}
									ActiveVisitorsAdditionalCards additionalCards = new ActiveVisitorsAdditionalCards() { ActiveVisitorId = visitor.Id, CardType = gc.CardType, Card = card };
									ActiveVisitorsAdditionalCardsMap.Insert(additionalCards);
									visitor.GuestAddititonalCards.Add(additionalCards);
								}
							}
							// The visitor row is written only after its cards are synchronised,
							// and only when no clash stopped the request.
							ActiveVisitorMap.Update(visitor);
						} else {
							// A visitor whose room was dropped from HotelRoomIds is removed
							// instead of updated.
							HotelGuestRepository.RemoveHotelVisitor(visitor);
						}

						visitorsMarker.MarkAffectedControllers();
					}

					// The loop variable holds a room id from HotelRoomIds; any room that had no
					// visitor in the group at the start gets a new one with the group id. Only
					// name, contact data and the period are copied to it.
					foreach(int placeId in roomsGot) {
						if(!currentRooms.Contains(placeId)) {
							ActiveVisitor hv = new ActiveVisitor();
							hv.PresentStatus = true;
							hv.Firstname = request.Firstname;
							hv.Lastname = request.Lastname;
							hv.Email = request.Email;
							hv.Phone = request.Phone;
							hv.TimeIn = request.ValidFrom;
							hv.TimeOut = request.ValidTo;
							hv.VisitorType = ActiveVisitorType.HOTEL;
							hv.GuestGroupResevationId = groupReservationId;
							hv.GuestRoomId = placeId;
							hv.LastChange = actionTime;
							ActiveVisitorMap.Insert(hv);

							foreach(GuestCard gc in request.GuestCards.Where(gc => gc.RoomId == placeId).ToList()) {
								// Card handling follows AddHotelGuest, but each card here is
								// checked for clashes after the visitor row already exists, and
								// with no exemptions.
								if(gc.Card != "") {
									string card = "";
									switch(gc.CardType) {
										case GuestCardTypes.CARD:
										case GuestCardTypes.VRKEYPAD:
											card = gc.Card;
											break;
										case GuestCardTypes.VIRTUAL: {
												card = HotelGuestRepository.GenerateHotelGuestVirtualCard();
												break;
											}
									}
									string userTranslated;
									if(!isCardAvailableInPeriod(card,request.ValidFrom,request.ValidTo,null,null, out userTranslated)) {
										r.Status = -2;
										r.ClientMessage = new List<MessageToTranslate>();
										r.AddMessagePart(new MessageToTranslate("mm_card",false));
										r.AddMessagePart(new MessageToTranslate(card,true));
										r.AddMessagePart(new MessageToTranslate("csm_is_already_used_by",false));
										r.AddMessagePart(new MessageToTranslate(userTranslated, true));
										return r;
									}
									ActiveVisitorsAdditionalCards additionalCards = new ActiveVisitorsAdditionalCards() { ActiveVisitorId = hv.Id, CardType = gc.CardType, Card = card };
									ActiveVisitorsAdditionalCardsMap.Insert(additionalCards);
								}
							}

							Application.Services.ChangedControllerMarkers.ActiveVisitorsControllerMarker additionMarker = new Application.Services.ChangedControllerMarkers.ActiveVisitorsControllerMarker(hv,actionTime);
							additionMarker.MarkAffectedControllers();
						}
					}

					// The email refers to the visitor named in the request, not to any newly added
					// one.
					string hotelMailType = CodeksConfigManager.HotelEmailSendingMode;
					if(hotelMailType.Equals("Manual") && request.ManualSendMail && av.Id > 0) {
						HotelGuestRepository.BuildGuestCodeEmail(av.Id, typeof(ActiveVisitor));
					}

					SaveTraceMessage(ServiceIds.HotelService_EditHotelGuest, TraceAction.UPDATE, typeof(ActiveVisitor), av.Id, "Guest has been successfully edited",ServiceTraceTypes.PASSED);
					r.Message = "Guest has been successfully edited";
				} else {
					r.Status = -3;
					r.Message = "Request did not contain VisitorId.";
				}

			}
			return r;
		}

		/// <summary>
		/// Deletes the whole walk-in group of the given visitor, marking controllers once per
		/// removed visitor. An unknown id removes nothing and leaves Message unset, yet a trace is
		/// still written.
		/// </summary>
		[HttpPost]
		[Route("apps/hotel/deletehotelguest")]
		public HotelGuestResponse DeleteHotelGuest(HotelGuestRequest request) {
			HotelGuestResponse r = new HotelGuestResponse();
			using(LockManager.Locker.WriteLock()) {
				ActiveVisitor av = HotelGuestRepository.GetActiveHotelGuestById(request.ActiveVisitorId);
				if(av != null) {
					List<ActiveVisitor> allHotelUsers = HotelGuestRepository.GetHotelUsersForGroupReservationId(av.GuestGroupResevationId);
					DateTime lastActionTime = DateTime.Now;
					foreach(ActiveVisitor visitor in allHotelUsers) {
						Application.Services.ChangedControllerMarkers.ActiveVisitorsControllerMarker visitorsMarker = new Application.Services.ChangedControllerMarkers.ActiveVisitorsControllerMarker(visitor, lastActionTime);
						HotelGuestRepository.RemoveHotelVisitor(visitor);
						visitorsMarker.MarkAffectedControllers();
						// Message is set inside the loop, so it is present only when at least one
						// visitor was removed.
						r.Message = "Guest successfully removed";
					}
				}
				SaveTraceMessage(ServiceIds.HotelService_DeleteHotelGuest, TraceAction.UPDATE, typeof(ActiveVisitor), request.ActiveVisitorId, "Guest has been successfully deleted");

			}
			return r;
		}

		/// <summary>
		/// Checks out by the requested id once per entry GetVisitor returns, then sends back the
		/// full list of active guests. An id with no entries changes nothing but still returns that
		/// list and writes a trace.
		/// </summary>
		[HttpPost]
		[Route("apps/hotel/removehotelguest")]
		public HotelGuestResponse RemoveHotelGuest(HotelGuestRequest request) {
			HotelGuestResponse r = new HotelGuestResponse();
			using(LockManager.Locker.WriteLock()) {
				List<ActiveVisitor> actV = AddonFrontDeskRepository.GetVisitor(request.ActiveVisitorId);
				if(actV.Count > 0) {
					DateTime lastActionTime = DateTime.Now;
					foreach(ActiveVisitor currentVis in actV) {
						HotelGuestRepository.HotelGuestCheckout(request.ActiveVisitorId);
					}
					r.Message = "Hotel guest has been successfully removed !";
				}
				r.HotelVisitors = HotelGuestRepository.GetAllActiveGuests();
				SaveTraceMessage(ServiceIds.HotelService_RemoveHotelGuest, TraceAction.UPDATE, typeof(ActiveVisitor), request.ActiveVisitorId, "Hotel guest was removed");
			}
			return r;
		}

		/// <summary>
		/// Reservations between TimeIn and TimeOut, as the repository selects them.
		/// </summary>
		[HttpPost]
		[Route("apps/hotel/gethotelreservations")]
		public HotelReservationResponse GetHotelReservations(HotelReservationRequest request) {
			using(LockManager.Locker.UpgradableReadLock()) {
				HotelReservationResponse r = new HotelReservationResponse();
				DateTime from = request.TimeIn;
				DateTime to = request.TimeOut;
				r.HotelReservations = HotelReservationRepository.GetHotelReservations(from, to);
				SaveTraceMessage(ServiceIds.HotelService_GetHotelReservations, TraceAction.READ, typeof(HotelReservation), 0, "Got all hotel reservations");
				return r;
			}
		}

		/// <summary>
		/// Returns the reservation and, separately, the active visitors checked in under it.
		/// </summary>
		[HttpPost]
		[Route("apps/hotel/getreservation")]
		public HotelReservationResponse GetReservation(HotelReservationRequest request) {
			using(LockManager.Locker.UpgradableReadLock()) {
				HotelReservationResponse r = new HotelReservationResponse();
				r.SingleReservation = HotelReservationRepository.GetHotelReservationById(request.ReservationId);
				r.SingleReservationActiveVisitors = HotelReservationRepository.GetHotelReservationActiveVisitors(request.ReservationId);
				SaveTraceMessage(ServiceIds.HotelService_GetReservation, TraceAction.READ, typeof(HotelReservation), request.ReservationId, "Got single hotel reservation");
				return r;
			}
		}

		/// <summary>
		/// Builds a per-room timeline: one entry for every room, even rooms with no reservation,
		/// and one detail per reservation per reserved room. Each detail carries the names of all
		/// rooms of its reservation, so a reservation holding rooms A and B adds a detail reading
		/// "A, B" under both A and B.
		/// </summary>
		[HttpPost]
		[Route("Apps/Hotel/Getreservationsfordisplay")]
		public HotelReservationResponse GetReservationsForDisplay(HotelReservationRequest request) {
			using(LockManager.Locker.UpgradableReadLock()) {
				HotelReservationResponse r = new HotelReservationResponse();
				DateTime from = request.TimeIn;
				DateTime to = request.TimeOut;
				List<HotelRoom> allRooms = HotelRoomRepository.GetAllHotelRooms();
				// Keyed by room id so each reserved room can find its entry directly; Add throws
				// if the repository returns two rooms with the same Id.
				Dictionary<int,HotelReservationRooms> mySortedStructure = new Dictionary<int,HotelReservationRooms>();
				foreach(HotelRoom hr in allRooms) {
					HotelReservationRooms rd = new HotelReservationRooms() {
						HotelRoomId = hr.Id,
						RoomName = hr.Name,
						HotelReservationDetails = new List<HotelReservationDetail>()
					};
					mySortedStructure.Add(hr.Id,rd);
				}
				List<HotelReservation> reservations = HotelReservationRepository.GetHotelReservations(from,to);
				foreach(HotelReservation reservation in reservations) {
					List<string> roomNames = new List<string>();
					foreach(HotelReservationRoom hrr in reservation.ReservedRooms) {
						// Room ids that match no loaded room are left out of the joined names.
						HotelRoom hRoom = allRooms.FirstOrDefault(hRoom => hRoom.Id == hrr.RoomId);
						if(hRoom != null) {
							roomNames.Add(hRoom.Name);
						}
					}
					// An empty string is used when none of the reservation's rooms were found.
					string singleReservationRooms = roomNames.Count > 0 ? string.Join(", ",roomNames) : "";
					foreach(HotelReservationRoom hrr in reservation.ReservedRooms) {
						HotelReservationDetail hd = new HotelReservationDetail() {
							ReservationId = reservation.Id,
							TimeIn = reservation.TimeIn,
							TimeOut = reservation.TimeOut,
							FirstName = reservation.Firstname,
							LastName = reservation.Lastname,
							Rooms = singleReservationRooms
						};
						// Rooms that are missing from the rooms loaded above are skipped.
						if(mySortedStructure.TryGetValue(hrr.RoomId, out var roomEntry)) {
							roomEntry.HotelReservationDetails.Add(hd);
						}
					}
				}
				// Entries are copied out by enumerating the dictionary; with additions only this
				// follows the order the rooms were added, although Dictionary does not formally
				// promise an order.
				foreach(var kv in mySortedStructure) {
					r.HotelReservationRooms.Add(kv.Value);
				}
				SaveTraceMessage(ServiceIds.HotelService_GetReservationsForDisplay, TraceAction.READ, typeof(HotelReservation), 0, "Got reservations to display");
				return r;
			}
		}

		/// <summary>
		/// Creates a PENDING reservation with its rooms and guests. CheckRooms runs with
		/// reservationId 0, so any existing reservation on a requested room in the period is a
		/// conflict (-10), and a room count that differs from NumberOfRooms is refused (-11). The
		/// reservation is inserted first because its Id, set by Insert, is written into every room
		/// and guest row.
		/// </summary>
		[HttpPost]
		[Route("apps/hotel/addhotelreservation")]
		public HotelReservationResponse AddHotelReservation(HotelReservationRequest request) {
			using(LockManager.Locker.WriteLock()) {
				HotelReservationResponse r = new HotelReservationResponse();

				if(!CheckRooms(r,request)){
					return r;
				}

				HotelReservation hr = new HotelReservation();
				hr.TimeIn = request.TimeIn;
				hr.TimeOut = request.TimeOut;
				hr.GuestType = request.GuestType;
				hr.Firstname = request.Firstname;
				hr.Lastname = request.Lastname;
				hr.NumberOfRooms = request.NumberOfRooms;
				hr.NumberOfAdults = request.NumberOfAdults;
				hr.NumberOfChildren = request.NumberOfChildren;
				hr.Status = ReservationStatus.PENDING;
				HotelReservationMap.Insert(hr);
				foreach(int reservedRoom in request.ReservedRoomId) {
					HotelReservationRoom rr = new HotelReservationRoom() {
						ReservationId = hr.Id,
						RoomId = reservedRoom
					};
					HotelReservationRoomMap.Insert(rr);
				}
				// The guest objects from the request are stored directly once their ReservationId
				// is set.
				foreach(HotelReservationGuest rg in request.ReservationGuests) {
					rg.ReservationId = hr.Id;
					HotelReservationGuestMap.Insert(rg);
				}
				r.SingleReservation = hr;
				SaveTraceMessage(ServiceIds.HotelService_AddHotelReservation, TraceAction.INSERT, typeof(HotelReservation), hr.Id, "Added hotel reservation");

				return r;
			}
		}

		/// <summary>
		/// Edits a reservation and keeps its room rows in step with ReservedRoomId. Checks run
		/// before any write and in this order: id set (-2), reservation found (-3), rooms (-11/-10,
		/// ignoring this reservation), clashes of the reservation's own cards in the new period
		/// (-12), and an arrival change while guests are checked in (-13). Changing only the
		/// departure is allowed even with checked-in guests.
		/// </summary>
		[HttpPost]
		[Route("apps/hotel/edithotelreservation")]
		public HotelReservationResponse EditHotelReservation(HotelReservationRequest request) {
			HotelReservationResponse r = new HotelReservationResponse();
			using(LockManager.Locker.WriteLock()) {
				if(request.ReservationId > 0) {
					HotelReservation hr = HotelReservationRepository.GetHotelReservationById(request.ReservationId);
					if(hr != null) {

						// Set when either date changes, so guest data is moved to the new dates
						// after the rooms are synchronised.
						bool prepareUpdateGuestData = false;

						if(!CheckRooms(r,request,hr.Id)) {
							return r;
						}

						if(!CheckReservationGuestAccesses(r,request,hr.Id)) {
							return r;
						}

						// Only the arrival is locked once anyone has checked in; any active
						// visitor under the reservation blocks it.
						if(hr.TimeIn!=request.TimeIn) {
							List<ActiveVisitor> activeVisitors = HotelReservationRepository.GetHotelReservationActiveVisitors(hr.Id);
							if(activeVisitors.Count > 0) {
								r.Status = -13;
								r.Message = TranslationManager.Translate("hotel_arrival_cannot_change_reservation_has_active_visitors", "The time of arrival cannot be changed because the reservation contains checked-in guests", GetUsersLanguage());
								return r;
							}
						}

						if(hr.TimeIn != request.TimeIn || hr.TimeOut != request.TimeOut) {
							prepareUpdateGuestData = true;
						}

						hr.TimeIn = request.TimeIn;
						hr.TimeOut = request.TimeOut;
						hr.GuestType = request.GuestType;
						hr.Firstname = request.Firstname;
						hr.Lastname = request.Lastname;
						hr.NumberOfRooms = request.NumberOfRooms;
						hr.NumberOfAdults = request.NumberOfAdults;
						hr.NumberOfChildren = request.NumberOfChildren;
						HotelReservationMap.Update(hr);
						// Rooms are synchronised in two passes: rows not in the request are
						// deleted, then the remaining rows are re-read and missing room ids
						// inserted. With stored rooms 1 and 2 and a request for 2 and 3, room 1 is
						// deleted, 2 stays and 3 is inserted.
						List<HotelReservationRoom> existingRooms = HotelReservationRepository.GetReservationRooms(hr.Id);
						foreach(HotelReservationRoom existingRoom in existingRooms) {
							if(!request.ReservedRoomId.Contains(existingRoom.RoomId)) {
								HotelReservationRoomMap.Delete(existingRoom);
							}
						}
						List<HotelReservationRoom> remainingRooms = HotelReservationRepository.GetReservationRooms(hr.Id);
						List<int> remainingRoomIds = remainingRooms.Select(er => er.RoomId).Distinct().ToList();
						foreach(int agotRoom in request.ReservedRoomId) {
							if(!remainingRoomIds.Contains(agotRoom)) {
								HotelReservationRoom newRoom = new HotelReservationRoom() {
									ReservationId = hr.Id,
									RoomId = agotRoom
								};
								HotelReservationRoomMap.Insert(newRoom);
							}
						}

						// The guest update receives the request dates, which at this point equal
						// the values just stored on hr.
						if(prepareUpdateGuestData) {
							HotelReservationRepository.UpdateHotelReservationGuestsData(hr.Id,request.TimeIn,request.TimeOut);
						}

						r.SingleReservation = hr;
						r.Message = "Hotel reservation successfully edited !";
						SaveTraceMessage(ServiceIds.HotelService_EditHotelReservation, TraceAction.UPDATE, typeof(HotelReservation), hr.Id, "Edited hotel reservation");
					} else {
						r.Status = -3;
						r.Message = "Reservation not found in database";
					}
				} else {
					r.Status = -2;
					r.Message = "Reservation ID was not set";
				}
			}
			return r;
		}

		/// <summary>
		/// Room check shared by adding and editing reservations. The number of ids in
		/// ReservedRoomId must equal NumberOfRooms, so NumberOfRooms 2 with rooms [4] gives -11.
		/// Then each requested room is looked up for reservations in TimeIn..TimeOut, and any whose
		/// ReservationId differs from reservationId is a conflict (-10) naming that room; when
		/// editing reservation 7, a room held only by 7 passes and one also held by 9 fails. The
		/// first conflict ends the check, and the response is filled in place.
		/// </summary>
		private bool CheckRooms(HotelReservationResponse response, HotelReservationRequest request, int reservationId = 0) {
			if(request.NumberOfRooms != request.ReservedRoomId.Count) {
				response.Status = -11;
				response.Message = TranslationManager.Translate("hotel_number_of_rooms_mismatch", "The number of rooms selected does not match the number of rooms on the reservation", GetUsersLanguage());
				return false;
			}
			foreach(int roomId in request.ReservedRoomId) {
				List<HotelReservationRoom> hrr = HotelReservationRepository.GetReservationsOnRoom(roomId,request.TimeIn,request.TimeOut);
				foreach(HotelReservationRoom re in hrr) {
					if(re.ReservationId != reservationId) {
						// The room name comes from the room row looked up by the conflicting
						// entry's RoomId; that room must exist for the message to be built.
						HotelRoom conflictingRoom = HotelRoomRepository.GetHotelRoomById(re.RoomId);
						response.Status = -10;
						response.Message = TranslationManager.Translate("hotel_unavailable_rooms_in_selected_period", "Unavailable rooms in selected period", GetUsersLanguage()) + ": " + conflictingRoom.Name;
						return false;
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Collects every card value tied to the reservation, both on its checked-in visitors and
		/// on its reservation guests, then looks for the same values on anyone else active or
		/// booked in the request's period. The reservation's own visitors and guests are skipped by
		/// id, so only other holders can clash. A clash sets -12 and names the other reservation's
		/// first name and the holder; when no reservation is found, ?. yields an empty string and
		/// the text starts with " - ".
		/// </summary>
		private bool CheckReservationGuestAccesses(HotelReservationResponse response, HotelReservationRequest request, int reservationId = 0) {

			List<string> cardsToWatch = new List<string>();
			List<int> activeVisitors = new List<int>();
			List<int> activeReservationGuests = new List<int>();

			HotelReservation checkedReservation = HotelReservationRepository.GetHotelReservationById(reservationId);
			List<ActiveVisitor> visitorsOnReservation = HotelReservationRepository.GetHotelReservationActiveVisitors(reservationId);
			List<HotelReservationGuest> guestsOnReservation = HotelReservationRepository.GetReservationGuests(reservationId);
			foreach(ActiveVisitor av in visitorsOnReservation) {
				List<ActiveVisitorsAdditionalCards> avAdCards = HotelGuestRepository.GetAllCardsForGuest(av.Id);
				cardsToWatch.AddRange(avAdCards.Select(vc => vc.Card).ToList());
			}
			foreach(HotelReservationGuest hrg in guestsOnReservation) {
				List<HotelReservationGuestCards> reservationGuestCards = HotelReservationRepository.GetGuestCardsForReservationUser(hrg.Id);
				cardsToWatch.AddRange(reservationGuestCards.Select(gc => gc.Card).ToList());
			}
			activeVisitors.AddRange(visitorsOnReservation.Select(av => av.Id).ToList());
			activeReservationGuests.AddRange(guestsOnReservation.Select(rg => rg.Id).ToList());

			// The window is the new period from the request, so moving a reservation onto days
			// where another guest holds one of its cards is refused.
			List<ActiveVisitor> activeGuestsOnDates = HotelGuestRepository.GetActiveVisitorsForPeriod(request.TimeIn, request.TimeOut,false);
			foreach(ActiveVisitor av in activeGuestsOnDates) {
				if(activeVisitors.Contains(av.Id)) {
					continue;
				}
				List<ActiveVisitorsAdditionalCards> activeVisitorCards = HotelGuestRepository.GetAllCardsForGuest(av.Id);
				foreach(ActiveVisitorsAdditionalCards avac in activeVisitorCards) {
					if(cardsToWatch.Contains(avac.Card)) {
						HotelReservation conflictingReservation = HotelReservationRepository.GetHotelReservationById(av.ReservationId);
						response.Status = -12;
						response.ClientMessage = new List<MessageToTranslate>();
						response.AddMessagePart(new MessageToTranslate("mm_card",false));
						response.AddMessagePart(new MessageToTranslate(avac.Card,true));
						response.AddMessagePart(new MessageToTranslate("csm_is_already_used_by",false));
						response.AddMessagePart(new MessageToTranslate(conflictingReservation?.Firstname+" - "+av.LastAndFirstName, true));
						return false;
					}
				}
			}
			// Reservation guests are checked after checked-in visitors, so a card held in both
			// places is reported against the visitor.
			List<HotelReservationGuest> guestsOnDates = HotelReservationRepository.GetHotelReservationGuestsForPeriod(request.TimeIn, request.TimeOut);
			foreach(HotelReservationGuest hrg in guestsOnDates) {
				if(activeReservationGuests.Contains(hrg.Id)) {
					continue;
				}
				List<HotelReservationGuestCards> reservationGuestCards = HotelReservationRepository.GetGuestCardsForReservationUser(hrg.Id);
				foreach(HotelReservationGuestCards hrgc in reservationGuestCards) {
					if(cardsToWatch.Contains(hrgc.Card)) {
						HotelReservation conflictingReservation = HotelReservationRepository.GetHotelReservationById(hrg.ReservationId);
						response.Status = -12;
						response.ClientMessage = new List<MessageToTranslate>();
						response.AddMessagePart(new MessageToTranslate("mm_card",false));
						response.AddMessagePart(new MessageToTranslate(hrgc.Card,true));
						response.AddMessagePart(new MessageToTranslate("csm_is_already_used_by",false));
						response.AddMessagePart(new MessageToTranslate(conflictingReservation?.Firstname+" - "+hrg.LastAndFirstName, true));
						return false;
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Deletes a reservation only while it is PENDING; any other status gives -9. The
		/// reservation row goes first, then every guest's cards and services and finally the guest
		/// rows. The reservation must exist, as hr.Status is read without a null check, and the
		/// trace is written only on success.
		/// </summary>
		[HttpPost]
		[Route("apps/hotel/deletehotelreservation")]
		public HotelReservationResponse DeleteHotelReservation(HotelReservationRequest request) {
			using(LockManager.Locker.WriteLock()) {
				HotelReservationResponse r = new HotelReservationResponse();
				HotelReservation hr = HotelReservationRepository.GetHotelReservationById(request.ReservationId);
				if(hr.Status == ReservationStatus.PENDING) {
					HotelReservationRepository.DeleteHotelReservation(request.ReservationId);
					List<HotelReservationGuest> hrg = HotelReservationRepository.GetReservationGuests(request.ReservationId);
					foreach(HotelReservationGuest hrgs in hrg) {
						foreach(HotelReservationGuestCards hrgc in hrgs.GuestCards) {
							HotelReservationRepository.RemoveHotelReservationGuestCardById(hrgc.Id);
						}
						foreach(HotelReservationGuestService guestService in hrgs.GuestAdditionalServices) {
							HotelReservationRepository.RemoveHotelReservationGuestServiceById(guestService.Id);
						}
						HotelReservationRepository.RemoveHotelReservationGuestById(hrgs.Id);
					}
					SaveTraceMessage(ServiceIds.HotelService_DeleteHotelReservation, TraceAction.DELETE, typeof(HotelReservation), request.ReservationId);
				} else {
					r.Status = -9;
					r.Message = TranslationManager.Translate("hotel_active_reservation_cannot_be_deleted", "A reservation with active guests cannot be deleted !", GetUsersLanguage());
				}
				return r;
			}

		}

		/// <summary>
		/// Works in two independent parts: first each guest in ReservationGuests is created or
		/// updated with its cards and services, then, when ActiveVisitorId is set, the checked-in
		/// visitor is updated from the top-level request fields. ReservationId 0 is refused with
		/// -2. A card clash returns -2 at once, but rows saved for earlier guests, and the current
		/// guest's own data, stay written.
		/// </summary>
		[HttpPost]
		[Route("apps/hotel/addedithotelreservationguest")]
		public HotelReservationResponse AddEditHotelReservationGuest(HotelReservationRequest request) {
			using(LockManager.Locker.WriteLock()) {
				HotelReservationResponse r = new HotelReservationResponse();
				if(request.ReservationId == 0) {
					r.Status = -2;
					r.Message = "Reservation ID was not set";
					return r;
				}
				foreach(HotelReservationGuest rg in request.ReservationGuests) {
					bool isAdding = false;
					HotelReservationGuest hrGuest;
					TraceAction action = TraceAction.UPDATE;
					// A positive Id edits an existing guest; anything else creates one under the
					// request's reservation and records the trace as an insert.
					if(rg.Id > 0) {
						hrGuest = HotelReservationRepository.GetHotelReservationGuestById(rg.Id);
					} else {
						hrGuest = new HotelReservationGuest() { ReservationId = request.ReservationId };
						isAdding = true;
						action = TraceAction.INSERT;
					}
					hrGuest.TimeIn = rg.TimeIn;
					hrGuest.TimeOut = rg.TimeOut;
					hrGuest.Firstname = rg.Firstname;
					hrGuest.Lastname = rg.Lastname;
					hrGuest.Company = rg.Company;
					hrGuest.Email = rg.Email;
					hrGuest.Phone = rg.Phone;
					hrGuest.Address = rg.Address;
					hrGuest.City = rg.City;
					hrGuest.PostalCode = rg.PostalCode;
					hrGuest.Country = rg.Country;
					hrGuest.Document = rg.Document;
					hrGuest.DocumentNumber = rg.DocumentNumber;
					hrGuest.Comment = rg.Comment;
					hrGuest.HotelRoomId = rg.HotelRoomId;
					// The guest is saved before its cards are checked, so a new guest already has
					// an Id for the card rows and for the exemption in the clash check.
					HotelReservationRepository.SaveHotelReservationGuest(hrGuest);
					int guestId = hrGuest.Id;
					foreach(HotelReservationGuestCards hgc in rg.GuestCards) {
						string guestCardUserName;
						// Passing hrGuest exempts cards this guest already holds; blank values are
						// not checked.
						if(hgc.Card != "" && !isCardAvailableInPeriod(hgc.Card, rg.TimeIn, rg.TimeOut,null,hrGuest, out guestCardUserName)) {
							r.Status = -2;
							r.ClientMessage = new List<MessageToTranslate>();
							r.AddMessagePart(new MessageToTranslate("mm_card",false));
							r.AddMessagePart(new MessageToTranslate(hgc.Card,true));
							r.AddMessagePart(new MessageToTranslate("csm_is_already_used_by",false));
							r.AddMessagePart(new MessageToTranslate(guestCardUserName, true));
							return r;
						}
					}

					List<int> existingGuestCards = new List<int>();
					List<int> existingService = new List<int>();
					List<HotelReservationGuestService> currentServices = new List<HotelReservationGuestService>();
					// A new guest has nothing stored yet, so no removals are computed for it.
					if(!isAdding) {
						List<string> cardsAgot = rg.GuestCards.Select(cards => cards.Card).ToList();
						List<HotelReservationGuestCards> cardsExisting = HotelReservationRepository.GetGuestCardsForReservationUser(guestId);
						foreach(HotelReservationGuestCards exstCard in cardsExisting) {
							// Cards are compared by value: a stored card whose value is absent
							// from the request is queued for deletion.
							if(!cardsAgot.Contains(exstCard.Card)) {
								existingGuestCards.Add(exstCard.Id);
							}
						}
						currentServices = HotelReservationRepository.GetGuestServicesForReservationUser(guestId);
						foreach(HotelReservationGuestService hrgs in currentServices) {
							// Services are matched on the Type and ObjectId pair rather than on
							// Id, so a service sent again keeps its stored row instead of being
							// duplicated.
							HotelReservationGuestService found = rg.GuestAdditionalServices.FirstOrDefault(gas => gas.Type == hrgs.Type && gas.ObjectId == hrgs.ObjectId);
							if(found == null) {
								existingService.Add(hrgs.Id);
							}
						}
					}
					foreach(HotelReservationGuestCards hgc in rg.GuestCards) {
						// Only cards with Id 0 are new. A VIRTUAL card without a value gets a
						// generated one, an empty value is skipped, and any other value, including
						// one sent for a VIRTUAL card, is stored as given.
						if(hgc.Id == 0) {
							if(hgc.CardType == GuestCardTypes.VIRTUAL && hgc.Card==null) {
								hgc.Card = HotelGuestRepository.GenerateHotelGuestVirtualCard();
							}
							else if(hgc.Card == "") {
								continue;
							}
							HotelReservationGuestCards newHgc = new HotelReservationGuestCards() {
								HotelReservationGuestId = guestId,
								CardType = hgc.CardType,
								Card = hgc.Card
							};
							HotelReservationRepository.AddHotelReservationGuestCard(newHgc);
						}
					}
					foreach(HotelReservationGuestService hrgc in rg.GuestAdditionalServices) {
						HotelReservationGuestService hrgs = currentServices.FirstOrDefault(gas => gas.Type == hrgc.Type && gas.ObjectId == hrgc.ObjectId);
						if(hrgs==null) {
							HotelReservationGuestService hrgs2 = new HotelReservationGuestService() {
								ReservationGuestId = guestId,
								Type = hrgc.Type,
								ObjectId = hrgc.ObjectId
							};
							HotelReservationRepository.AddHotelReservationGuestService(hrgs2);
						}
					}

					// Deletions run after the additions, using the ids queued earlier.
					foreach(int gCardId in existingGuestCards) {
						HotelReservationRepository.RemoveHotelReservationGuestCardById(gCardId);
					}
					foreach(int gServ in existingService) {
						HotelReservationRepository.RemoveHotelReservationGuestServiceById(gServ);
					}
					string hotelMailType = CodeksConfigManager.HotelEmailSendingMode;
					// The email is built per guest, once for each guest in the request when manual
					// mode applies and the caller asked for it.
					if(hotelMailType.Equals("Manual") && request.ManualSendMail && guestId > 0) {
						HotelGuestRepository.BuildGuestCodeEmail(guestId, typeof(HotelReservationGuest));

					}
					SaveTraceMessage(ServiceIds.HotelService_AddEditHotelReservationGuest, action, typeof(HotelReservationGuest), hrGuest.Id, "Edited hotel reservation guest", ServiceTraceTypes.FAILED, hrGuest.TimeIn, hrGuest.TimeOut);

				}
				if(request.ActiveVisitorId > 0) {
					DateTime actionTime = DateTime.Now;
					// av must exist; the marker is created from it before any field changes.
					ActiveVisitor av = AddonFrontDeskRepository.GetActiveVisitor(request.ActiveVisitorId); 
					Application.Services.ChangedControllerMarkers.ActiveVisitorsControllerMarker avMark = new Application.Services.ChangedControllerMarkers.ActiveVisitorsControllerMarker(av, actionTime);
					av.Firstname = request.Firstname;
					av.Lastname = request.Lastname;
					av.Company = request.Company;
					av.Email = request.Email;
					av.Phone = request.Phone;
					av.Address = request.Address;
					av.City = request.City;
					av.PostCode = request.PostCode;
					av.Country = request.Country;
					av.TimeIn = request.TimeIn;
					av.TimeOut = request.TimeOut;
					av.Document = request.Document;
					av.DocumentNumber = request.DocumentNumber;
					av.LastChange = actionTime;
					av.Comments = request.Comment;
					ActiveVisitorMap.Update(av);

					// These lists are the visitor's own collections, not copies, so entries to
					// delete are gathered first and removed after the loops; removing from a List
					// inside a foreach over that same List would throw.
					List<ActiveVisitorsAdditionalCards> avCardsArr = av.GuestAddititonalCards;
					List<ActiveVisitorService> avActiveVisitorServices = av.GuestAdditionalServices;
					List<GuestCard> newGuestCards = request.GuestCards;
					List<ActiveVisitorService> newActiveVisitorServices = request.GuestAdditionalServices;
					List<string> cardArr = newGuestCards.Select(nc => nc.Card).ToList();
					List<ActiveVisitorsAdditionalCards> avCardsToRemove = new List<ActiveVisitorsAdditionalCards>();
					List<ActiveVisitorService> avServicesToRemove = new List<ActiveVisitorService>();

					foreach(ActiveVisitorsAdditionalCards additionalCards in avCardsArr) {
						if(!cardArr.Contains(additionalCards.Card)) {
							avCardsToRemove.Add(additionalCards);
						}
					}
					foreach(ActiveVisitorService avs in avActiveVisitorServices) {
						ActiveVisitorService found = newActiveVisitorServices.FirstOrDefault(nas => nas.Type == avs.Type && nas.ObjectId == avs.ObjectId);
						if(found == null) {
							avServicesToRemove.Add(avs);
						}
					}
					// Holds the values the visitor had before this request, so cards added in the
					// loop below are not mistaken for existing ones.
					List<string> newCard = avCardsArr.Select(cc => cc.Card).ToList();
					foreach(GuestCard gc in request.GuestCards) {
						// && binds tighter than ||, so this reads as: the value differs from "",
						// or the type is VIRTUAL and the value is null; it matches the condition
						// used in EditHotelGuest.
						if(!newCard.Contains(gc.Card) && (gc.Card != "" || (gc.CardType == GuestCardTypes.VIRTUAL) && gc.Card == null)) {
							string card = "";
							switch(gc.CardType) {
								case GuestCardTypes.CARD:
								case GuestCardTypes.VRKEYPAD:
									card = gc.Card;
									break;
								case GuestCardTypes.VIRTUAL: {
										card = HotelGuestRepository.GenerateHotelGuestVirtualCard();
										break;
									}
							}
							string userTranslated;
							// The clash check uses the visitor's new TimeIn and TimeOut, already
							// copied from the request, and exempts the visitor's own cards.
							if(!isCardAvailableInPeriod(card,av.TimeIn,av.TimeOut,av,null,out userTranslated)) {
								r.Status = -2;
								r.ClientMessage = new List<MessageToTranslate>();
								r.AddMessagePart(new MessageToTranslate("mm_card",false));
								r.AddMessagePart(new MessageToTranslate(card,true));
								r.AddMessagePart(new MessageToTranslate("csm_is_already_used_by",false));
								r.AddMessagePart(new MessageToTranslate(userTranslated, true));
								return r;
							}
							ActiveVisitorsAdditionalCards additionalCards = new ActiveVisitorsAdditionalCards() { ActiveVisitorId = av.Id, CardType = gc.CardType, Card = card };
							ActiveVisitorsAdditionalCardsMap.Insert(additionalCards);
							av.GuestAddititonalCards.Add(additionalCards);
						}
					}
					foreach(ActiveVisitorService avs in request.GuestAdditionalServices) {
						// A service is added only when no stored service has the same Type and
						// ObjectId.
						ActiveVisitorService found = avActiveVisitorServices.FirstOrDefault(cs => cs.Type == avs.Type && cs.ObjectId == avs.ObjectId);
						if(found == null) {
							ActiveVisitorService avs2 = new ActiveVisitorService() {
								ActiveVisitorId = av.Id,
								Type = avs.Type,
								ObjectId = avs.ObjectId
							};
							HotelGuestRepository.AddActiveVisitorService(avs2);
							av.GuestAdditionalServices.Add(avs2);
						}
					}


					// Queued cards and services are removed both from the database and from the
					// visitor's lists.
					foreach(ActiveVisitorsAdditionalCards cardToRemove in avCardsToRemove) {
						HotelGuestRepository.RemoveActiveVisitorAdditionalCardById(cardToRemove.Id);
						av.GuestAddititonalCards.Remove(cardToRemove);
					}
					foreach(ActiveVisitorService serviceToRemove in avServicesToRemove) {
						HotelGuestRepository.RemoveActiveVisitorServiceById(serviceToRemove.Id);
						av.GuestAdditionalServices.Remove(serviceToRemove);
					}

					string hotelMailType = CodeksConfigManager.HotelEmailSendingMode;
					if(hotelMailType.Equals("Manual") && request.ManualSendMail && request.ActiveVisitorId > 0) {
						HotelGuestRepository.BuildGuestCodeEmail(request.ActiveVisitorId, typeof(ActiveVisitor));
					}

					// Runs after cards and services are stored, copying the visitor's data back to
					// its reservation guest.
					HotelGuestRepository.UpdateReservationGuestDataFromActiveVisitorData(request.ActiveVisitorId);
					avMark.MarkAffectedControllers();
					SaveTraceMessage(ServiceIds.HotelService_AddEditHotelReservationGuest, TraceAction.UPDATE, typeof(HotelReservationGuest), av.Id, "Edited hotel reservation guest", ServiceTraceTypes.FAILED, av.TimeIn, av.TimeOut);
				}

				// This general trace is written in addition to the per-guest and per-visitor
				// traces above.
				SaveTraceMessage(ServiceIds.HotelService_AddEditHotelReservationGuest, TraceAction.UPDATE, typeof(HotelReservation), 0, "Added / edited  hotel guest");
				return r;
			}
		}

		/// <summary>
		/// Deletes a reservation guest after deleting its cards. An id that matches no guest
		/// changes nothing and writes no trace.
		/// </summary>
		[HttpPost]
		[Route("apps/hotel/removehotelreservationguest")]
		public HotelReservationResponse RemoveHotelReservationGuest(HotelReservationRequest request) {
			using(LockManager.Locker.WriteLock()) {
				HotelReservationResponse r = new HotelReservationResponse();
				if(request.ReservationGuestId == 0) {
					r.Status = -8;
					r.Message = "Hotel guest Id cannot be set to 0";
				}
				HotelReservationGuest hrg=HotelReservationRepository.GetHotelReservationGuestById(request.ReservationGuestId);
				if(hrg != null) {
					List<HotelReservationGuestCards> hrgc = HotelReservationRepository.GetGuestCardsForReservationUser(hrg.Id);
					foreach(HotelReservationGuestCards hgc in hrgc) {
						HotelReservationRepository.RemoveHotelReservationGuestCardById(hgc.Id);
					}
					HotelReservationRepository.RemoveHotelReservationGuestById(hrg.Id);
					SaveTraceMessage(ServiceIds.HotelService_RemoveHotelReservationGuest, TraceAction.DELETE, typeof(HotelReservationGuest), hrg.Id);
				}
				return r;
			}
		}

		/// <summary>
		/// Turns a reservation guest into an active visitor. Checks: id given (-2), guest found
		/// (-4), not yet linked to a visitor (-5), room chosen (-6). The new visitor copies the
		/// guest's personal data, cards and services, and the guest stores the visitor's Id, which
		/// is what the -5 check reads on any later attempt.
		/// </summary>
		[HttpPost]
		[Route("apps/hotel/checkinreservationguest")]
		public HotelReservationResponse CheckInReservationGuest(HotelReservationRequest request) {
			using(LockManager.Locker.WriteLock()) {
				HotelReservationResponse r = new HotelReservationResponse();
				if(request.ReservationGuestId == 0) {
					r.Status = -2;
					r.Message = "Reservation guest ID cannot be 0";
					return r;
				}
				HotelReservationGuest hg = HotelReservationRepository.GetHotelReservationGuestById(request.ReservationGuestId);
				if(hg == null) {
					r.Status = -4;
					r.Message = "Reservation guest was not found";
					return r;
				}
				if(hg.ActiveVisitorId > 0) {
					r.Status = -5;
					r.Message = "The selected guest is already checked in or checked out";
					return r;
				}
				if(hg.HotelRoomId == 0) {
					r.Status = -6;
					r.Message = "Hotel room must be selected to successfully check-in";
					return r;
				}
				hg.GuestCards = HotelReservationRepository.GetGuestCardsForReservationUser(hg.Id);
				hg.GuestAdditionalServices = HotelReservationRepository.GetGuestServicesForReservationUser(hg.Id);
				DateTime actionTime = DateTime.Now;
				// TimeIn is the later of now and the planned arrival: checking in at noon for a
				// planned arrival at two in the afternoon stores two o'clock, while checking in at
				// four stores four. Card stays empty with type NOTSET; the guest's cards are
				// attached as additional cards below.
				ActiveVisitor av = new ActiveVisitor() {
					Firstname = hg.Firstname,
					Lastname = hg.Lastname,
					Document = hg.Document,
					DocumentNumber = hg.DocumentNumber,
					Address = hg.Address,
					City = hg.City,
					PostCode = hg.PostalCode,
					Country = hg.Country,
					Company = hg.Company,
					Comments = hg.Comment,
					Card = "",
					TimeIn = actionTime>hg.TimeIn?actionTime:hg.TimeIn,
					TimeOut = hg.TimeOut,
					PresentStatus = true,
					VisitorType = ActiveVisitorType.HOTEL,
					Email = hg.Email,
					Phone = hg.Phone,
					GuestRoomId = hg.HotelRoomId,
					CardType = UserIDType.NOTSET,
					LastChange = actionTime,
					ReservationId = hg.ReservationId
				};
				ActiveVisitorMap.Insert(av);
				foreach(HotelReservationGuestCards card in hg.GuestCards) {
					ActiveVisitorsAdditionalCards newCard = new ActiveVisitorsAdditionalCards() {
						ActiveVisitorId = av.Id,
						CardType = card.CardType,
						Card = card.Card
					};
					ActiveVisitorsAdditionalCardsMap.Insert(newCard);
					av.GuestAddititonalCards.Add(newCard);
				}
				foreach(HotelReservationGuestService service in hg.GuestAdditionalServices) {
					ActiveVisitorService newService = new ActiveVisitorService() { ActiveVisitorId = av.Id, Type = service.Type, ObjectId = service.ObjectId };
					HotelGuestRepository.AddActiveVisitorService(newService);
					av.GuestAdditionalServices.Add(newService);
				}
				// The guest link is stored before the reservation's status is recomputed by the
				// repository.
				hg.ActiveVisitorId = av.Id;
				HotelReservationGuestMap.Update(hg);
				if(hg.ReservationId > 0) {
					HotelReservation hr = HotelReservationRepository.GetHotelReservationById(hg.ReservationId);
					if(hr != null) {
						hr.Status = HotelReservationRepository.GetHotelReservationStatus(hr.Id);
						HotelReservationMap.Update(hr);
					}
				}
				Application.Services.ChangedControllerMarkers.ActiveVisitorsControllerMarker avMarkers = new Application.Services.ChangedControllerMarkers.ActiveVisitorsControllerMarker(av,actionTime);
				avMarkers.MarkAffectedControllers();
				SaveTraceMessage(ServiceIds.HotelService_CheckInReservationGuest, TraceAction.INSERT, typeof(ActiveVisitor), av.Id, "Checked in reservation guest with id: "+hg.Id.ToString(),ServiceTraceTypes.PASSED,av.TimeIn,av.TimeOut);
				return r;
			}
		}

		/// <summary>
		/// Ends a stay by setting PresentStatus to false; the visitor row stays in place, which
		/// lets ReverseReservationGuestState undo it. The reservation's status is then recomputed.
		/// ActiveVisitorId 0 gives -7, and an unknown id throws because av is used without a check.
		/// </summary>
		[HttpPost]
		[Route("apps/hotel/checkoutreservationguest")]
		public HotelReservationResponse CheckOutReservationGuest(HotelReservationRequest request) {
			using(LockManager.Locker.WriteLock()) {
				HotelReservationResponse r = new HotelReservationResponse();
				if(request.ActiveVisitorId == 0) {
					r.Status = -7;
					r.Message = "ActiveVisitorId not present";
					return r;
				}
				DateTime actionTime = DateTime.Now;
				ActiveVisitor av = AddonFrontDeskRepository.GetActiveVisitor(request.ActiveVisitorId);
				Application.Services.ChangedControllerMarkers.ActiveVisitorsControllerMarker avMark = new Application.Services.ChangedControllerMarkers.ActiveVisitorsControllerMarker(av, actionTime);
				av.PresentStatus = false;
				ActiveVisitorMap.Update(av);
				if(av.ReservationId > 0) {
					HotelReservation hr = HotelReservationRepository.GetHotelReservationById(av.ReservationId);
					if(hr != null) {
						hr.Status = HotelReservationRepository.GetHotelReservationStatus(hr.Id);
						HotelReservationMap.Update(hr);
					}
				}
				avMark.MarkAffectedControllers();
				SaveTraceMessage(ServiceIds.HotelService_CheckOutReservationGuest, TraceAction.UPDATE, typeof(ActiveVisitor), av.Id, "", ServiceTraceTypes.PASSED, av.TimeIn, av.TimeOut);
				return r;
			}
		}

		/// <summary>
		/// Undoes the last step for a visitor. A present visitor is treated as a check-in to undo:
		/// its reservation guest is unlinked (ActiveVisitorId 0, so CheckInReservationGuest accepts
		/// it again) and the visitor is removed, traced as a delete. A visitor no longer present is
		/// treated as a check-out to undo and set present again, traced as an update.
		/// </summary>
		[HttpPost]
		[Route("apps/hotel/revertreservationgueststate")]
		public HotelReservationResponse ReverseReservationGuestState(HotelReservationRequest request) {

			using(LockManager.Locker.WriteLock()) {
				HotelReservationResponse r = new HotelReservationResponse();
				if(request.ActiveVisitorId == 0) {
					r.Status = -7;
					r.Message = "ActiveVisitorId not present";
					return r;
				}
				DateTime actionTime = DateTime.Now;
				ActiveVisitor av = AddonFrontDeskRepository.GetActiveVisitor(request.ActiveVisitorId);
				Application.Services.ChangedControllerMarkers.ActiveVisitorsControllerMarker avMark = new Application.Services.ChangedControllerMarkers.ActiveVisitorsControllerMarker(av, actionTime);
				// The reservation id is read before the visitor may be removed, so the status can
				// still be recomputed afterwards.
				int reservationId = av.ReservationId;
				TraceAction action = TraceAction.DELETE;
				if(av.PresentStatus) {
					// A present visitor must have a reservation guest linked to it, since hg is
					// used without a null check; a present visitor without one ends in an
					// exception.
					HotelReservationGuest hg = HotelReservationRepository.GetReservationGuestByActiveVisitorId(av.Id);
					hg.ActiveVisitorId = 0;
					HotelReservationGuestMap.Update(hg);
					HotelGuestRepository.RemoveHotelVisitor(av);
				} else {
					av.PresentStatus = true;
					action = TraceAction.UPDATE;
					ActiveVisitorMap.Update(av);
				}
				if(reservationId > 0) {
					HotelReservation hr = HotelReservationRepository.GetHotelReservationById(reservationId);
					if(hr != null) {
						hr.Status = HotelReservationRepository.GetHotelReservationStatus(reservationId);
						HotelReservationMap.Update(hr);
					}
				}

				avMark.MarkAffectedControllers();
				SaveTraceMessage(ServiceIds.HotelService_ReverseReservationGuestState, action, typeof(ActiveVisitor), av.Id, null);
				return r;
			}
			
		}

		/// <summary>
		/// Lists every place the repository marks as an additional hotel service as a PLACE service
		/// with the place Id as ObjectId; guest services are later matched on this Type and
		/// ObjectId pair. Only a plain read lock is taken.
		/// </summary>
		[HttpPost]
		[Route("apps/hotel/gethoteladditionalservices")]
		public HotelReservationResponse GetHotelAdditionalServices() {
			using(LockManager.Locker.ReadLock()) {
				HotelReservationResponse r = new HotelReservationResponse();
				List<Place> p = HotelRoomRepository.GetHotelAdditionalServicePlaces();
				foreach(Place place in p) {
					r.HotelAdditionalServices.Add(new Models.HotelAdditionalService() { Name = place.Name, Type = Fentevo.FentevoLib.Definitions.HotelAdditionalServiceType.PLACE, ObjectId = place.Id });
				}
				return r;
			}
		}

		/// <summary>
		/// Builds table data for one report type. DateFrom and DateTo are nullable and cast
		/// directly, so the reservation-based types need them set, as casting a null value throws
		/// InvalidOperationException. A type without a case, such as ROOM_STATUS, leaves
		/// DisplayData as created and traces with a null type.
		/// </summary>
		[HttpPost]
		[Route("Apps/Hotel/GetHotelReportData")]
		public HotelReportResponse GetHotelReportData(HotelReportFilters request) {
			using(LockManager.Locker.UpgradableReadLock()) {
				HotelReportResponse r = new HotelReportResponse();
				List<HotelReservation> reservations = new List<HotelReservation>();
				List<HotelRoom> rooms = new List<HotelRoom>();
				Type reportSourceData = null;
				switch(request.ReportType) {
					case HotelReportType.VISITORS: {
							r.DisplayData = HotelReportsRepository.GetActiveAndReservationGuestDataForPeriod(request);
							reportSourceData = typeof(Application.Reports.Hotel.HotelVisitorsReport);
							break;
						}
					case HotelReportType.RESERVATIONS: {
							DateTime from = (DateTime)request.DateFrom;
							DateTime to = (DateTime)request.DateTo;
							reservations = HotelReservationRepository.GetHotelReservations(from, to);
							// NumberOfRooms counts the reservation's actual room rows rather than
							// the NumberOfRooms value stored on it.
							foreach(HotelReservation reservation in reservations) {
								ReportDisplayData rdd = new ReportDisplayData() {
									ReservationType = (int)reservation.GuestType,
									ReservationName = reservation.Firstname,
									TimeIn = reservation.TimeIn,
									TimeOut = reservation.TimeOut,
									NumberOfRooms = reservation.ReservedRooms.Count,
									NumberOfAdults = reservation.NumberOfAdults,
									NumberOfChildren = reservation.NumberOfChildren

								};
								r.DisplayData.Add(rdd);
							}
							reportSourceData = typeof(Application.Reports.Hotel.HotelReservationsReport);
							break;
						}
					case HotelReportType.RESERVATIONS_BY_ROOM: {
							DateTime from = (DateTime)request.DateFrom;
							DateTime to = (DateTime)request.DateTo;
							reservations = HotelReservationRepository.GetHotelReservations(from, to);
							rooms = HotelRoomRepository.GetAllHotelRooms();
							foreach(HotelReservation reservation in reservations) {
								foreach(HotelReservationRoom hrr in reservation.ReservedRooms) {
									HotelRoom hr = rooms.FirstOrDefault(ar => ar.Id == hrr.RoomId);
									// A reserved room with no matching room row is labelled with
									// the translated error text instead of being dropped.
									string roomName = hr != null ? hr.Name : TranslationManager.Translate("mm_error", "Error");
									ReportDisplayData rdd = new ReportDisplayData() {
										RoomName = roomName,
										ReservationType = (int)reservation.GuestType,
										ReservationName = reservation.Firstname,
										TimeIn = reservation.TimeIn,
										TimeOut = reservation.TimeOut
									};
									r.DisplayData.Add(rdd);
								}
							}
							reportSourceData = typeof(Application.Reports.Hotel.HotelRoomsByReservations);
							break;
						}
					case HotelReportType.ROOM_BY_RESERVATIONS: {
							DateTime from = (DateTime)request.DateFrom;
							// This report always covers DateFrom plus eight days; DateTo is not
							// read.
							DateTime to = from.AddDays(8);
							reservations = HotelReservationRepository.GetHotelReservations(from, to);
							foreach(HotelReservation reservation in reservations) {
								foreach(HotelReservationRoom hrr in reservation.ReservedRooms) {
									ReportDisplayData rdd = new ReportDisplayData() {
										ReservationName = reservation.Firstname,
										TimeIn = reservation.TimeIn,
										TimeOut = reservation.TimeOut,
										RoomId = hrr.RoomId
									};
									r.DisplayData.Add(rdd);
								}
							}
							// Rows are ordered by room and then by arrival.
							r.DisplayData = r.DisplayData.OrderBy(dd => dd.RoomId).ThenBy(dd => dd.TimeIn).ToList();
							reportSourceData = typeof(Application.Reports.Hotel.HotelReservationsByRooms);
							break;
						}
				}
				SaveTraceMessage(ServiceIds.HotelService_GetHotelReportData, TraceAction.READ, reportSourceData, 0);
				return r;
			}
		}

		/// <summary>
		/// Generates a report file of the requested type and returns its name and URL. Filename
		/// converts the platform separator to '/', so "sub\report.pdf" on Windows becomes
		/// "sub/report.pdf", while url joins the reports folder, the session directory and the
		/// unconverted name. A type without a case leaves fileName empty and traces with a null
		/// type.
		/// </summary>
		[HttpPost]
		[Route("Apps/Hotel/GenerateHotelReport")]
		public HotelReportResponse GenerateHotelReport(HotelReportFilters request) {
			using(LockManager.Locker.UpgradableReadLock()) {
				HotelReportResponse r = new HotelReportResponse();
				string fileName = string.Empty;
				Type tt = null;
				switch(request.ReportType) {
					case HotelReportType.VISITORS: {
							Application.Reports.Hotel.HotelVisitorsReport report = new Application.Reports.Hotel.HotelVisitorsReport(ReportCreator);
							fileName = report.GenerateReport(request);
							tt = typeof(Application.Reports.Hotel.HotelVisitorsReport);
							break;
						}
					case HotelReportType.ROOM_STATUS: {
							Application.Reports.Hotel.RoomStatusReport report = new Application.Reports.Hotel.RoomStatusReport(ReportCreator);
							fileName = report.Generate(request);
							tt = typeof(Application.Reports.Hotel.RoomStatusReport);
							break;
						}
					case HotelReportType.RESERVATIONS: {
							Application.Reports.Hotel.HotelReservationsReport report = new Application.Reports.Hotel.HotelReservationsReport(ReportCreator);
							fileName = report.GenerateReport(request);
							tt = typeof(Application.Reports.Hotel.HotelReservationsReport);
							break;
						}
					case HotelReportType.RESERVATIONS_BY_ROOM: {
							Application.Reports.Hotel.HotelRoomsByReservations report = new Application.Reports.Hotel.HotelRoomsByReservations(ReportCreator);
							fileName = report.GenerateReport(request);
							tt = typeof(Application.Reports.Hotel.HotelRoomsByReservations);
							break;
						}
					case HotelReportType.ROOM_BY_RESERVATIONS: {
							Application.Reports.Hotel.HotelReservationsByRooms report = new Application.Reports.Hotel.HotelReservationsByRooms(ReportCreator);
							fileName = report.GenerateReport(request);
							tt = typeof(Application.Reports.Hotel.HotelReservationsByRooms);
							break;
						}
				}
				SaveTraceMessage(ServiceIds.HotelService_GenerateHotelReport, TraceAction.INSERT, tt, 0, "Generated report: "+fileName);
				r.Filename = fileName.Replace(Path.DirectorySeparatorChar, '/');
				r.url = CodeksConfigManager.GeneratedReportsFolder+sessionData.DirectoryName+fileName;
				r.Message = "ReportGenerated";
				r.Status = 0;
				return r;
			}
		}

		/// <summary>
		/// Provisions or updates the hardware of one hotel room or common location. With
		/// ControllerId set, the existing controller is updated: address, embedded line, location
		/// name cascade, common places, permanent cards and the group's accesses. Otherwise a new
		/// kit is installed: controllers are probed on the line, then the line, controller,
		/// parameters, place, hotel room, readers, access group and permanent cards are created.
		/// Both paths flag controllers for a table send, and the controller is re-initialised after
		/// the write lock has been left.
		/// </summary>
		[HttpPost]
		[Route("apps/hotel/addupdatehotelhardware")]
		public async Task<HotelHardwareResponse> AddUpdateHotelHardware(HotelHardwareRequest request) {

			HotelHardwareResponse result = new HotelHardwareResponse();

			// Declared outside the lock so the await at the end can re-initialise whichever
			// controller was updated or created.
			Controller controller = null;
			using(LockManager.Locker.WriteLock()) {
				List<int> existingPlaces = new List<int>();
				List<int> placesToRemove = new List<int>();
				List<int> placesToAdd = new List<int>();
				if(request.ControllerId>0) {
					// The controller must exist; its parameters are read without a null check.
					controller = HardwareRepository.GetController(request.ControllerId);
					string currentAddress = controller.Parameters.FirstOrDefault(pa => pa.Keyword == "Address")?.Value;
					// The address parameter is compared as text and written only when it differs.
					if(currentAddress != request.ControllerAddress.ToString()) {
						HardwareRepository.UpdateControllerParameter(controller.Id,"Address",request.ControllerAddress.ToString());
					}
					// A non-blank line address with embedded communication either updates the Host
					// of the given line or, without a line id, creates a TCP line and moves the
					// controller onto it through Parent. CommunicationLineAddress must not be
					// null, as it is trimmed before the test.
					if(request.IsEmbeadedCommunication && !string.IsNullOrEmpty(request.CommunicationLineAddress.Trim())) {
						if(request.CommunicationLineId > 0) {
							List<string> Keywords = new List<string>();
							Keywords.Add("Host");
							List<string> Values = new List<string>();
							Values.Add(request.CommunicationLineAddress);
							HardwareRepository.UpdateCommunicationParameters(request.CommunicationLineId, Keywords, Values);

						} else {
							Communication line = HardwareRepository.AddCommunicationLine("TcpIp " + request.CommunicationLineAddress, CommType.TCPIP);
							List<string> Keywords = new List<string>();
							Keywords.Add("Protocol");
							Keywords.Add("Host");
							Keywords.Add("HasEmbeadedCommunication");
							List<string> Values = new List<string>();
							Values.Add("V9");
							Values.Add(request.CommunicationLineAddress);
							Values.Add("true");
							HardwareRepository.UpdateCommunicationParameters(line.Id, Keywords, Values);
							request.CommunicationLineId = line.Id;
							controller.Parent = line.Id;
							FentevoObjectCollection<Controller>.Save(controller);

						}
					}

					// The place id comes from the controller's "Place" parameter; a missing or
					// non-numeric value yields 0.
					int.TryParse(controller.Parameters.FirstOrDefault(p => p.Keyword == "Place")?.Value, out int PlaceId);
					Place placeName = PlacesRepository.GetPlace(PlaceId);
					// Renaming cascades: each sub-place that has a reader, taken in name order,
					// and that reader become "<name> <reader number>", and the linked hotel room,
					// if found, takes the new name too. For location "Suite" and reader number 2,
					// both become "Suite 2".
					if(request.LocationName != placeName.Name) {
						placeName.Name = request.LocationName;
						PlacesRepository.UpdatePlace(placeName);
						foreach(int subPlaceId in placeName.Places.OrderBy(pn => pn.Name).Select(pn => pn.Id)) {
							Place subPlace = PlacesRepository.GetPlace(subPlaceId);
							Reader rdr = HardwareRepository.GetReader(subPlace.ConnectedReader);
							if(rdr != null) {
								int readerNumber = rdr.ReaderNumber;
								rdr.Name = request.LocationName + " " + readerNumber.ToString();
								HardwareRepository.UpdateReader(rdr);
								subPlace.Name = request.LocationName + " " + readerNumber.ToString();
								PlacesRepository.UpdatePlace(subPlace);
							}
						}
						HotelRoom hr = HotelRoomRepository.GetHotelRoomById(placeName.HotelRoomId);
						if(hr != null) {
							hr.Name = request.LocationName;
							HotelRoomRepository.SaveHotelRoomDescription(hr);
						}
					}
					PlacesRepository.GetStructuredPlaces();
					// Common places are diffed against CommonPlaceIds: links no longer requested
					// are removed and listed in placesToRemove, kept ones go to existingPlaces,
					// and new ones are linked and listed in placesToAdd. All three lists later
					// decide which controllers are flagged for a table send.
					List<HotelRoomAdditionalPlace> existingCommonPlaces = HotelRoomRepository.GetCommonPlacesForHotelRoom(placeName.HotelRoomId);
					foreach(HotelRoomAdditionalPlace hrap in existingCommonPlaces) {
						if(!request.CommonPlaceIds.Contains(hrap.AdditionalPlaceId)) {
							HotelRoomRepository.RemoveHotelCommonRoom(hrap);
							placesToRemove.Add(hrap.AdditionalPlaceId);
						} else existingPlaces.Add(hrap.AdditionalPlaceId);
					}
					foreach(int submitedPlace in request.CommonPlaceIds) {
						if(!existingPlaces.Contains(submitedPlace)) {
							HotelRoomRepository.AddCommonPlaceToHotelRoom(placeName.HotelRoomId, submitedPlace);
							placesToAdd.Add(submitedPlace);
						}
					}
					// The room's permanent access group is found by the name "HotelRoomGroup" plus
					// the place id, the same name the create branch below and
					// GetHotelRoomPermanentAccesses use.
					AccessesCollection group = AccessGroupsRepository.GetAccessCollectionsByName("HotelRoomGroup" + placeName.Id).FirstOrDefault();
					// Id of the group's current revision, or 0 when there is no group or no
					// current revision.
					int revision = group != null ? (AccessRevisionsRepository.GetCurrentByGroupId(group.Id, DateTime.Now)?.Id ?? 0) : 0;
					if(group != null) {
						List<User> currentAdditionalCards = UsersRepository.GetUsersForGroup(group.Id, DateTime.Now);
						List<int> savedIds = currentAdditionalCards.Select(cac => cac.Id).ToList();
						List<int> clientCardIds = request.GuestCards.Select(gc => gc.GuestCardId).Distinct().ToList();
						int guestCardId = 1;
						// Users in the group that the client no longer lists are detached: a user
						// in no other group is cleared and deleted, and its card record, if
						// present, is set back to an available hotel-guest card, while a user in
						// other groups just loses this group. Users the client still lists are
						// kept, and their numeric Firstname feeds the next sequence number.
						foreach(User u in currentAdditionalCards) {
							if(!clientCardIds.Contains(u.Id)) {
								List<AccessesCollection> userGroups = AccessGroupsRepository.GetAccessCollectionsByUserId(u.Id, u.Card, DateTime.Now);
								if(userGroups.Count == 0 ||(userGroups.Count == 1 && userGroups[0].Id == group.Id)) {
									UsersRepository.Update(u, new List<int>());
									UsersRepository.Delete(u.Id);
									if(UsersRepository.IsUserCardAlreadyPresent(u.Card)) {
										UsersRepository.ChangeUserCardType(u.Card, UserCardType.HOTELGUEST, AssignedStatus.AVAILABLE);
									}
								} else {
									List<int> newGroupIds = userGroups.Select(ug => ug.Id).Distinct().ToList();
									newGroupIds.Remove(group.Id);
									UsersRepository.Update(u, newGroupIds);
								}
							} else {
								// A Firstname that is not a number parses as 0 and does not raise
								// the count.
								int.TryParse(u.Firstname, out int SeqNumber);
								if(SeqNumber > guestCardId) guestCardId = SeqNumber;
							}
						}
						// The next number is one past the highest kept number, with a floor of 1:
						// kept users numbered "1" and "3" make new cards start at 4, and no kept
						// users make them start at 2.
						guestCardId = guestCardId + 1;
						// GuestCardId 0 marks a card the client added; blank values are skipped. A
						// card number with no user becomes a new user named "Access" plus the
						// location, numbered in sequence and placed in this group only; a card
						// owned by an existing user adds this group to that user's groups as of
						// its current revision date.
						foreach(GuestCard gc in request.GuestCards.Where(guestCrd => guestCrd.GuestCardId == 0)) {
							if(string.IsNullOrEmpty(gc.Card)) {
								continue;
							}
							User check = UsersRepository.FindByCardNumber(gc.Card);
							if(check == null) {
								User u = new User {
									Lastname = "Access" + request.LocationName,
									Firstname = guestCardId.ToString(),
									Card = gc.Card,
									UseKeypad = gc.CardType == GuestCardTypes.VRKEYPAD,
									CardType = UserCardType.HOTELGUEST
								};
								UsersRepository.Add(u,new List<int>() { group.Id });
								if(UsersRepository.IsUserCardAlreadyPresent(u.Card)) {
									UsersRepository.ChangeUserCardType(u.Card, UserCardType.HOTELGUEST, AssignedStatus.PRESENT);
								}
								guestCardId++;
							} else {
								AccessRevision userRevision = AccessRevisionsRepository.GetCurrentByUserId(check.Id, DateTime.Now);
								List<AccessesCollection> oldGroups = AccessGroupsRepository.GetAccessCollectionsByUserId(check.Id, gc.Card, userRevision.RevisionDate);
								List<AccessesCollection> newGroups = oldGroups.ToList();
								newGroups.Add(group);
								UsersRepository.Update(check, newGroups.Select(ng => ng.Id).ToList());
							}
						}
					}
					// Accesses of the group on passages of removed common places are deleted; with
					// no group the list is empty and nothing is deleted.
					List<Access> currentGroupAccesses = group != null ? AccessGroupsRepository.GetAccessesForGroup(group.Id, DateTime.Now) : new List<Access>();
					foreach(int place in placesToRemove) {
						Place p = PlacesRepository.GetPlace(place);
						foreach(Place passage in p.Places.Where(pl => pl.Type == PlaceTypes.Passage).ToList()) {
							List<Access> accessesToRemove = currentGroupAccesses.Where(cga => cga.PlaceId == passage.Id).ToList();
							foreach(Access remove in accessesToRemove) {
								currentGroupAccesses.Remove(remove);
								AccessGroupsRepository.DeleteAccess(remove);
							}
						}
					}
					// "HotelRoomTimetable" must already exist, because Id is read from
					// FirstOrDefault without a check; the create branch below makes it when
					// missing.
					int timetableId = TimetablesRepository.All().FirstOrDefault(tt => tt.Name == "HotelRoomTimetable").Id;
					foreach(int place in placesToAdd) {
						// Without a group no accesses are added for new common places, although
						// their links were stored above.
						if(group == null) break;
						Place p = PlacesRepository.GetPlace(place);
						// Each passage under a newly linked common place gets an access for this
						// group at the current revision.
						foreach(Place passage in p.Places.Where(pl => pl.Type == PlaceTypes.Passage)) {
							Access newAccess = new Access() {
								AccessGroup = group.Id,
								AccessRevisionId = revision,
								Action = 1,
								TimetableId = timetableId,
								PlaceId = passage.Id
							};
							AccessGroupsRepository.AddAccess(newAccess);
						}
					}
					
				} else {

					int kitIndex = request.HotelKitId;
					// The kit is looked up by HotelKitId in the fixed kit list; an unknown id
					// creates nothing, leaves the response unchanged and skips re-initialisation
					// because controller stays null, though a trace is still written.
					HardwareKits? kit = PelmeRiaKits.FentevoHotelKits.FirstOrDefault(jhk => jhk.Id == kitIndex);
					if(kit != null) {

						// A kit counts as having protocol devices when any kit device's descriptor
						// names a SOFT controller type.
						bool hasProtocolDevices = false;
						if(kit.KitDevices!=null) {
							foreach(HardwareKitDevice hkd in kit.KitDevices) {
								if(hkd.ComNameDesc != null && hkd.ComNameDesc.ControllerType == ControllerType.SOFT) {
									hasProtocolDevices = true;
									break;
								}
							}
						}


						List<PelmeRiaDiscoveryController> devices = new List<PelmeRiaDiscoveryController>();
						PelmeRiaDiscoveryCommunicationLine findControllersCommLine = new PelmeRiaDiscoveryCommunicationLine();
						findControllersCommLine.Transport = CommType.TCPIP;
						findControllersCommLine.IP = request.CommunicationLineAddress;
						findControllersCommLine.Port = 1001;
						findControllersCommLine.Timeout = 500;
						// The controller address is cast to byte, which in C#'s default unchecked
						// context wraps values above 255, so 256 becomes 0.
						findControllersCommLine.Address = (byte)request.ControllerAddress;
						findControllersCommLine.Protocol = CommunicationProtocol.FENTEVO;
						// With protocol devices the line is scanned on the V9_SEC bus and must
						// report at least as many SOFT devices as the kit lists; a kit of two
						// devices with one found gives -3. The found devices are kept for the
						// reader addresses below.
						if(hasProtocolDevices) {
							findControllersCommLine.Bus = CommunicationBus.V9_SEC;
							devices = HardwareManager.Instance.FENVIRO.FindControllers(findControllersCommLine);
							if(devices.Count(d => d.Type == ControllerType.SOFT) < kit.KitDevices.Count) {
								result.Status = -3;
								result.Message = "No protocol readers found on controller !";
								return result;
							}
						} else {
							// Without protocol devices any controller answering on the FENTEVO bus
							// is enough; none gives -5, and the devices list stays empty.
							findControllersCommLine.Bus = CommunicationBus.FENTEVO;
							List<PelmeRiaDiscoveryController> mainDevice = HardwareManager.Instance.FENVIRO.FindControllers(findControllersCommLine);
							if(mainDevice.Count == 0) {
								result.Status = -5;
								result.Message = "Controller not found on defined line";
								return result;
							}
						}
						// With embedded communication a new TCP line is created only if no
						// existing line has the same Host; a duplicate gives -1. Without embedded
						// communication, the CommunicationLineId sent by the client is used as is.
						if(request.IsEmbeadedCommunication && !string.IsNullOrEmpty(request.CommunicationLineAddress.Trim())) {
							if(!string.IsNullOrEmpty(request.CommunicationLineAddress.Trim()) && isCommunicationLineAvailable(request.CommunicationLineAddress)) {
								Communication line = HardwareRepository.AddCommunicationLine("TcpIp " + request.CommunicationLineAddress, CommType.TCPIP);
								List<string> Keywords = new List<string>();
								Keywords.Add("Protocol");
								Keywords.Add("Host");
								Keywords.Add("HasEmbeadedCommunication");
								Keywords.Add("Port");
								List<string> Values = new List<string>();
								Values.Add("V9");
								Values.Add(request.CommunicationLineAddress);
								Values.Add("true");
								Values.Add("1001");
								HardwareRepository.UpdateCommunicationParameters(line.Id, Keywords, Values);
								request.CommunicationLineId = line.Id;
							} else {
								result.Message = "CommunicationLine address is empty or already exists !";
								result.Status = -1;
								return result;
							}
						}
						// FentevoV8 is used when the kit has no master controller.
						ControllerType type = ControllerType.FentevoV8;
						if(kit.MasterCtrl != null) {
							type = kit.MasterCtrl.ComNameDesc.ControllerType;
						}
						List<ControllerParameter> controllerParameters = new List<ControllerParameter>();
						// The controller is created with an empty parameter list, then the
						// defaults for its type are fetched by its new Id and edited as parallel
						// keyword and value lists.
						controller = HardwareRepository.AddController(request.CommunicationLineId, kit.Name, type, controllerParameters);
						List<ControllerParameter> defaultParams = HardwareDefaultsRepository.GetDefaultControllerParameters(controller.Id, type,false);
						List<string> keywords = defaultParams.Select(dp => dp.Keyword).ToList();
						List<string> values = defaultParams.Select(dp => dp.Value).ToList();

						// The place is added before the hotel room and the parameters because both
						// need its Id.
						Place p = new Place();
						p.Name = request.LocationName;
						p.Type = PlaceTypes.Room;
						p.isHotelRoom = true;
						p.HotelKitId = kitIndex;
						p.IsCommonHotelLocation = request.IsCommonAccess;
						PlacesRepository.Add(p);
						int hotelRoomId = 0;
						// Common-access locations get no HotelRoom, so HotelRoomId stays 0; the
						// removal endpoints use exactly this to decide between deleting a room and
						// detaching a common location.
						if(!request.IsCommonAccess) {
							HotelRoom hr = new HotelRoom() {
								Name = request.LocationName,
								PlaceId = p.Id
							};
							HotelRoomRepository.SaveHotelRoomDescription(hr);
							hotelRoomId = hr.Id;
							// Common places are linked to the new room and also added to
							// placesToAdd so their controllers are flagged for a table send at the
							// end.
							foreach(int commonPlace in request.CommonPlaceIds) {
								placesToAdd.Add(commonPlace);
								HotelRoomRepository.AddCommonPlaceToHotelRoom(hotelRoomId, commonPlace);
							}
						}
						p.HotelRoomId = hotelRoomId;
						p.HotelRoomName = request.LocationName;
						PlacesRepository.UpdatePlace(p);
						// The defaults must contain "Address": IndexOf returns -1 otherwise and
						// the indexer throws. "Place" is overwritten if present and appended if
						// not.
						int AddressIndex = keywords.IndexOf("Address");
						values[AddressIndex] = request.ControllerAddress.ToString();
						int PlaceIndex = keywords.IndexOf("Place");
						if(PlaceIndex >= 0) {
							values[PlaceIndex] = p.Id.ToString();
						} else {
							keywords.Add("Place");
							values.Add(p.Id.ToString());
						}
						// Only a stand-alone Mipro FentevoV8 master gets these extra parameters.
						if(kit.MasterCtrl!=null && kit.MasterCtrl.ComNameDesc.CommercialType == CnCaseType.StandAlone && kit.MasterCtrl.ComNameDesc.CommercialFamily == CnCommercialFamilies.Mipro && kit.MasterCtrl.ComNameDesc.ControllerType == ControllerType.FentevoV8) {
							keywords.Add("DeviceSubtype");
							values.Add("2");
							keywords.Add("TimeLastCard");
							values.Add("1");
							keywords.Add("TimeEnergyFor");
							values.Add("4");
						}
						// All parameters, the defaults plus the edits above, are written in one
						// call.
						HardwareRepository.UpdateControllerParameters(controller.Id, keywords, values, false,controllerParameters);
						List<ConnectedPassage> passagesToConnect = new List<ConnectedPassage>();
						// The number of reader slots comes from the master descriptor when the kit
						// has one, otherwise from the repository for the created controller.
						int MaxReaders = kit.MasterCtrl!=null?kit.MasterCtrl.ComNameDesc.MaxReaders: HardwareRepository.GetControllerMaxReaders(controller);
						// One passage is prepared per reader slot, numbered from 1. A slot listed
						// in the kit's devices becomes a SOFT reader with Bluetooth, its address
						// and Bluetooth name taken from the first SOFT device found in the scan,
						// or 1 if none was found; other slots become STANDARD readers, and for
						// kit1 and kit2 slot 1 also gets Bluetooth named after the controller
						// address. For location "Suite", slot 2 is named "Suite - 2".
						for(int i = 1;i <= MaxReaders;i++) {
							ConnectedPassage pass = new ConnectedPassage();
							if(kit.KitDevices != null && kit.KitDevices.Where(kd => kd.ReaderNo == i).ToList().Count > 0) {
								HardwareKitDevice readerToAdd = kit.KitDevices.Where(kd => kd.ReaderNo == i).FirstOrDefault();
								pass.PassageAdd = true;
								pass.ReaderNumber = i;
								pass.ReaderType = ReaderType.SOFT;
								pass.ReaderDirection = ReaderDirection.BOTH;
								pass.ReaderDoor = i;
								pass.ReaderInput = -1;
								pass.ReaderName = request.LocationName + " - " + i;
								pass.PassageName = request.LocationName + " - " + i;
								int controllerAddress = 1;
								if(devices != null) {
									PelmeRiaDiscoveryController protoDev = devices.Where(d => d.Type == ControllerType.SOFT).FirstOrDefault();
									controllerAddress = protoDev != null ? protoDev.Address : 1;
								}
								pass.hasBluetooth = true;
								pass.BluetoothDeviceName = "FentevoBT" + controllerAddress;
								pass.ReaderAddress = controllerAddress;
							} else {
								pass.PassageAdd = true;
								pass.ReaderNumber = i;
								pass.ReaderType = ReaderType.STANDARD;
								pass.ReaderDirection = ReaderDirection.BOTH;
								pass.ReaderDoor = i;
								pass.ReaderInput = -1;
								pass.ReaderName = request.LocationName + " - " + i;
								pass.PassageName = request.LocationName + " - " + i;
								if((kit == PelmeRiaKits.kit1 || kit == PelmeRiaKits.kit2) && i == 1) {
									pass.hasBluetooth = true;
									pass.BluetoothDeviceName = "FentevoBT" + request.ControllerAddress;
								}
							}
							passagesToConnect.Add(pass);
						}
						// Readers and passages are connected before the access group is filled,
						// since the accesses below are made for the passages found under the new
						// place.
						HardwareController.ConnectReadersWithPassages(controller, passagesToConnect);

						DateTime currentTime = DateTime.Now;
						// The group's name ties it to the place, so the update branch and the
						// lookup of permanent accesses can find it again by name.
						AccessesCollection groupAccess = AccessGroupsRepository.Add("HotelRoomGroup" + p.Id.ToString(), AccessCollectionType.ACCESSGROUP, 0, 0);
						int revision = AccessRevisionsRepository.GetCurrentByGroupId(groupAccess.Id, currentTime)?.Id ?? 0;
						// Accesses and the timetable are set up only when the new group has a
						// current revision; the permanent cards below are added either way.
						if(revision > 0) {
							int timetableId = 0;
							// The shared "HotelRoomTimetable" and "HotelRoomInterval" are looked
							// up by name and created only when missing, so all rooms reuse one
							// timetable.
							Timetable AccessTimetable = TimetablesRepository.All().FirstOrDefault(tt => tt.Name == "HotelRoomTimetable");
							if(AccessTimetable == null) {
								int intervalId = 0;
								var alwaysAccess = TimetablesRepository.GetAllIntervals().FirstOrDefault(i => i.Name == "HotelRoomInterval");
								if(alwaysAccess == null) {
									Interval hotelAlwaysAccess = new Interval() {
										StartMin = 0,
										StopMin = 0,
										Name = "HotelRoomInterval",
										Memo = "HotelRoomInterval",
										Monday = true,
										Tuesday = true,
										Wednesday = true,
										Thursday = true,
										Friday = true,
										Saturday = true,
										Sunday = true,
										Holiday = true,
										IntervalTypeId = 8
									};
									intervalId = TimetablesRepository.CreateInterval(0, hotelAlwaysAccess);
								} else {
									intervalId = alwaysAccess.Id;
								}
								Timetable accessTimetable = new Timetable {
									Name = "HotelRoomTimetable",
									Memo = "HotelRoomTimetable"
								};
								timetableId = TimetablesRepository.Save(accessTimetable);
								TimetablesRepository.AddIntervalToTimetable(timetableId, intervalId);
							} else {
								timetableId = AccessTimetable.Id;
							}
							PlacesRepository.GetStructuredPlaces();
							Place newPlace = PlacesRepository.GetPlace(p.Id);
							// Each passage of the new place and of every requested common place
							// gets an access for the group at the current revision.
							foreach(Place subPlace in newPlace.Places.Where(pl => pl.Type == PlaceTypes.Passage)) {
								Access newAccess = new Access() {
									AccessGroup = groupAccess.Id,
									AccessRevisionId = revision,
									Action = 1,
									TimetableId = timetableId,
									PlaceId = subPlace.Id
								};
								AccessGroupsRepository.AddAccess(newAccess);
							}
							if(request.CommonPlaceIds.Count>0) {
								foreach(int commonPlaceId in request.CommonPlaceIds) {
									
									Place plc = PlacesRepository.GetPlace(commonPlaceId);
									foreach(Place subplace in plc.Places.Where(spl => spl.Type == PlaceTypes.Passage)) {
										Access newAccess = new Access() {
											AccessGroup = groupAccess.Id,
											AccessRevisionId = revision,
											Action = 1,
											TimetableId = timetableId,
											PlaceId = subplace.Id
										};
										AccessGroupsRepository.AddAccess(newAccess);
									}
								}
							}
						}
						// Permanent cards of a new room are numbered from 1 in request order;
						// blank values are skipped, and cards owned by an existing user just gain
						// the new group.
						int guestCardId = 1;
						foreach(GuestCard gc in request.GuestCards) {
							if(string.IsNullOrEmpty(gc.Card)) {
								continue;
							}
							User check = UsersRepository.FindByCardNumber(gc.Card);
							if(check == null) {
								User u = new User {
									Lastname = "Access" + request.LocationName,
									Firstname = guestCardId.ToString(),
									Card = gc.Card,
									UseKeypad = gc.CardType == GuestCardTypes.VRKEYPAD,
									CardType = UserCardType.HOTELGUEST
								};
								UsersRepository.Add(u, new List<int>() { groupAccess.Id });
								if(UsersRepository.IsUserCardAlreadyPresent(u.Card)) {
									UsersRepository.ChangeUserCardType(u.Card, UserCardType.HOTELGUEST, AssignedStatus.PRESENT);
								}
								guestCardId++;
							} else {
								AccessRevision userRevision = AccessRevisionsRepository.GetCurrentByUserId(check.Id, DateTime.Now);
								List<AccessesCollection> oldGroups = AccessGroupsRepository.GetAccessCollectionsByUserId(check.Id, gc.Card, userRevision.RevisionDate);
								List<AccessesCollection> newGroups = oldGroups.ToList();
								newGroups.Add(groupAccess);
								UsersRepository.Update(check, newGroups.Select(ng => ng.Id).ToList());
							}
						}
					}
				}
				// The controller is saved only when NeedTableSend actually changes, avoiding a
				// write when it is already set.
				if(controller != null) {
					if(!controller.NeedTableSend) {
						controller.NeedTableSend = true;
						FentevoObjectCollection<Controller>.Save(controller);
					}
				}
				// Union removes duplicate place ids, so each is looked up once; places without a
				// controller and controllers already flagged are skipped.
				foreach(int placeId in existingPlaces.Union(placesToRemove).Union(placesToAdd)) {
					Controller commonController = HardwareRepository.GetControllerForPlace(placeId);
					if(commonController == null) {
						continue;
					}
					if(commonController.NeedTableSend) {
						continue;
					}
					commonController.NeedTableSend = true;
					FentevoObjectCollection<Controller>.Save(commonController);
				}

				PlacesRepository.GetStructuredPlaces();
				SaveTraceMessage(ServiceIds.HotelService_AddUpdateHotelHardware, TraceAction.INSERT, typeof(Communication), 0, "Hotel kit hardware added");
			}
			// Re-initialisation runs after the lock is released and only when a controller was
			// found or created.
			if(controller!=null) await HardwareManager.Instance.InitController(controller.Id);
			return result;
		}

		/// <summary>
		/// Removes one controller with its place and, where needed, its communication line. A place
		/// with a HotelRoomId deletes that room, a common location is detached from all rooms
		/// instead, and the place is then removed. The line is deleted only when its
		/// HasEmbeadedCommunication parameter is exactly "true", and the controller id is
		/// re-initialised after the lock is left.
		/// </summary>
		[HttpPost]
		[Route("apps/hotel/removehotelcontrollerandroom")]
		public async Task<HotelHardwareResponse> RemoveHotelRoomAndHardware(HotelHardwareRequest request) {
			HotelHardwareResponse result = new HotelHardwareResponse();
			using(LockManager.Locker.WriteLock()) {
				// The controller must exist; its parameters are read without a check.
				Controller controllerToRemove = HardwareRepository.GetController(request.ControllerId);
				int.TryParse(controllerToRemove.Parameters.FirstOrDefault(p => p.Keyword == "Place")?.Value,out int PlaceId);
				if(PlaceId>0) {
					Place room = PlacesRepository.GetPlace(PlaceId);
					if(room.HotelRoomId>0) {
						HotelRoomRepository.DeleteHotelRoom(room.HotelRoomId);
					} 
					else if(room.IsCommonHotelLocation) {
						HotelRoomRepository.RemoveCommonRoomFromHotelRooms(room.Id);
					}
					PlacesRepository.RemovePlace(room);
				}
				HardwareRepository.DeleteController(controllerToRemove.Id);
				// Parent is read from the in-memory controller after the delete, so the line can
				// still be found.
				List<CommunicationParameter> commLineParams = HardwareRepository.ReadCommunicationParameters(controllerToRemove.Parent);
				bool hasEmbeadedComm = false;
				CommunicationParameter param = commLineParams.Where(cl => cl.Keyword == "HasEmbeadedCommunication").FirstOrDefault();
				if(param != null) hasEmbeadedComm = param.Value == "true";
				if(hasEmbeadedComm) {
					HardwareRepository.DeleteCommunicationLine(controllerToRemove.Parent);
				}
				result.Message = "HOTEL ROOM REMOVED";
				SaveTraceMessage(ServiceIds.HotelService_RemoveHotelRoomAndHardware, TraceAction.DELETE, typeof(Controller), request.ControllerId, "Hotel kit removed");
			}
			await HardwareManager.Instance.InitController(request.ControllerId);
			return result;
		}

		/// <summary>
		/// Removes a communication line and, for every controller on it, the controller's place and
		/// its hotel room or common-location links. A line id of 0 or less returns an empty
		/// response without taking the lock. A trace is written per controller that had a place and
		/// once for the line, and the line is re-initialised after the lock is left.
		/// </summary>
		[HttpPost]
		[Route("apps/hotel/removehotelcommunicationline")]
		public async Task<HotelHardwareResponse> RemoveHotelCommunicationLine(HotelHardwareRequest request) {
			HotelHardwareResponse result = new HotelHardwareResponse();
			if(request.CommunicationLineId<=0) return result;
			using(LockManager.Locker.WriteLock()) {
				List<Controller> controllersOnLine = HardwareRepository.GetAllControllersOnCommunication(request.CommunicationLineId);
				if(controllersOnLine.Count > 0) {
					foreach(Controller cont in controllersOnLine) {
						Controller controllerToRemove = HardwareRepository.GetController(cont.Id);
						int.TryParse(controllerToRemove.Parameters.FirstOrDefault(p => p.Keyword == "Place")?.Value,out int PlaceId);
						if(PlaceId>0) {
							Place room = PlacesRepository.GetPlace(PlaceId);
							if(room.HotelRoomId > 0) {
								HotelRoomRepository.DeleteHotelRoom(room.HotelRoomId);
							} else if(room.IsCommonHotelLocation) {
								HotelRoomRepository.RemoveCommonRoomFromHotelRooms(room.Id);
							}
							PlacesRepository.RemovePlace(room);

							SaveTraceMessage(ServiceIds.HotelService_RemoveHotelCommunicationLine, TraceAction.DELETE, typeof(Controller), cont.Id, "Hotel kit and room removed");

						}
					}
					result.Message = "COMMUNICATION LINE REMOVED";
				}
				HardwareRepository.DeleteCommunicationLine(request.CommunicationLineId);
				SaveTraceMessage(ServiceIds.HotelService_RemoveHotelCommunicationLine, TraceAction.DELETE, typeof(Communication), request.CommunicationLineId, "Removed communication line and all hotel kits on in");
			}
			await HardwareManager.Instance.InitCommunication(request.CommunicationLineId);
			return result;
		}

		/// <summary>
		/// Lists the room's permanent cards as GuestCards: GuestCardId is the user's Id, which
		/// AddUpdateHotelHardware uses to tell kept cards from new ones (0), the type follows
		/// UseKeypad, and RoomId is the place id. A place without the group returns an empty list;
		/// the place itself must exist.
		/// </summary>
		[HttpPost]
		[Route("apps/hotel/gethotelroompermanenetaccesses")]
		public HotelHardwareResponse GetHotelRoomPermanentAccesses(HotelHardwareRequest request) {
			using(LockManager.Locker.UpgradableReadLock()) {
				HotelHardwareResponse result = new HotelHardwareResponse();
				Place p = PlacesRepository.GetPlace(request.PlaceId);
				AccessesCollection group = AccessGroupsRepository.GetAccessCollectionsByName("HotelRoomGroup" + p.Id).FirstOrDefault();
				if(group!=null) {
					List<User> currentAdditionalCards = UsersRepository.GetUsersForGroup(group.Id, DateTime.Now);
					foreach(User u in currentAdditionalCards) {
						GuestCard gc = new GuestCard() {
							GuestCardId = u.Id,
							CardType = u.UseKeypad?GuestCardTypes.VRKEYPAD:GuestCardTypes.CARD,
							Card = u.Card,
							RoomId = p.Id
						};
						result.GuestCards.Add(gc);
					}
					
				}
				SaveTraceMessage(ServiceIds.HotelService_GetHotelRoomPermanentAccesses, TraceAction.READ, typeof(User), 0, "Got permanent users for hotel room");
				return result;
			}
		}

		/// <summary>
		/// Checks whether one card is in use by a visitor active today. Only the first card in
		/// GuestCards is looked at, and only stored cards of type CARD are compared. With no card
		/// given Status is -14; a match returns the holder, the reservation name (empty if none)
		/// and the reservation; otherwise a "not in use" message is returned with Status unchanged.
		/// </summary>
		[HttpPost]
		[Route("apps/hotel/findcardownerifactive")]
		public HotelReservationResponse FindCardOwnerIfActive(HotelReservationRequest request) {
			using(LockManager.Locker.UpgradableReadLock()) {
				HotelReservationResponse r = new HotelReservationResponse();
				if(request.GuestCards == null || request.GuestCards.Count==0) {
					r.ClientMessage = new List<MessageToTranslate>() { new MessageToTranslate("No card entered for check",true) };
					r.Status = -14;
					return r;
				}
				// Today's window runs from midnight to the next midnight.
				DateTime from = DateTime.Today;
				DateTime to = from.AddDays(1);
				List<ActiveVisitor> avisitors = HotelGuestRepository.GetActiveVisitorsForPeriod(from, to,false);
				string cardToFind = request.GuestCards[0].Card;
				foreach(ActiveVisitor av in avisitors) {
					List<ActiveVisitorsAdditionalCards> guestCards = HotelGuestRepository.GetAllCardsForGuest(av.Id);
					if(guestCards.Where(avc => avc.CardType == Fentevo.Domain.GuestCardTypes.CARD).Select(avc => avc.Card).Contains(cardToFind)){
						HotelReservation hr = HotelReservationRepository.GetHotelReservationById(av.ReservationId);
						r.ClientMessage = new List<MessageToTranslate>();
						r.AddMessagePart(new MessageToTranslate("mm_card",false));
						r.AddMessagePart(new MessageToTranslate(cardToFind,true));
						r.AddMessagePart(new MessageToTranslate("csm_is_already_used_by",false));
						r.AddMessagePart(new MessageToTranslate(av.LastAndFirstName + ", ", true));
						r.AddMessagePart(new MessageToTranslate(TranslationManager.Translate("hotel_reservation_name", "Reservation name", GetUsersLanguage()).ToLower(),true));
						r.AddMessagePart(new MessageToTranslate(": "+hr?.Firstname,true));
						r.SingleReservation = hr;
						return r;
					}
				}
				r.ClientMessage = new List<MessageToTranslate>();
				r.AddMessagePart(new MessageToTranslate("mm_card",false));
				r.AddMessagePart(new MessageToTranslate(cardToFind,true));
				r.AddMessagePart(new MessageToTranslate(TranslationManager.Translate("csm_not_in_use", "Not in use", GetUsersLanguage()).ToLower(),true));
				return r;
			}
		}

		/// <summary>
		/// Sets the protocol address of one SOFT reader, stored as its "Tag" parameter. The value
		/// must be unique among the other SOFT readers of the same controller: with readers 1 and 2
		/// tagged "3" and "5", setting reader 1 to "5" gives -4 while "3" is accepted. A missing
		/// controller gives -2; a ReaderNumber of 0 or a number with no SOFT reader changes
		/// nothing, but the controller is still re-initialised.
		/// </summary>
		[HttpPost]
		[Route("apps/hotel/setreaderprotocoladdress")]
		public async Task<HotelHardwareResponse> SetReaderProtocolAddress(HotelHardwareRequest request) {
			HotelHardwareResponse result = new HotelHardwareResponse();
			using(LockManager.Locker.WriteLock()) {
				Controller controller = HardwareRepository.GetControllerById(request.ControllerId);
				if(controller == null) {
					result.Status = -2;
					result.Message = "Controller with id: " + request.ControllerId + " was not found";
					return result;
				}
				if(request.ReaderNumber>0) {
					var readers = controller.Readers.Where(rdr => rdr.Type == PelmeRia.ReaderType.SOFT).ToList();
					if(readers.Count > 0) {
						var reader = readers.FirstOrDefault(r => r.ReaderNumber==request.ReaderNumber);
						if(reader != null) {
							List<string> existingAddresses = readers.Where(reader => reader.ReaderNumber != request.ReaderNumber).SelectMany(reader => reader.Parameters).Where(rdrparams => rdrparams.Keyword.Equals("Tag")).Select(rdrparams => rdrparams.Value).ToList();
							if(existingAddresses.Contains(request.Address)) {
								result.Status = -4;
								result.Message = "hw_protocol_reader_address_in_use";
								// The message is a translation key, so Translated is false.
								result.Translated = false;
								return result;
							}
							HardwareRepository.UpdateReaderParameter(reader.Id, "Tag", request.Address);
							if(!controller.NeedTableSend) {
								controller.NeedTableSend = true;
								FentevoObjectCollection<Controller>.Save(controller);
							}
							SaveTraceMessage(ServiceIds.HotelService_SetReaderProtocolAddress, TraceAction.UPDATE, typeof(Reader), reader.Id, "Set protocol reader address to "+request.Address);
						}
					}
				}
			}
			await HardwareManager.Instance.InitController(request.ControllerId);
			return result;
		}
		#endregion

		#region Private Methods
		/// <summary>
		/// Returns false and the holder's name when card is used by a visitor active in the period
		/// or by a reservation guest booked in it, searching visitors first and reservation guests
		/// second. Cards already held by actV or hGuest are exempt by value, not by holder: if actV
		/// holds "A" and another visitor also holds "A", the card still counts as available. With
		/// both exemption arguments null nothing is exempt.
		/// </summary>
		private bool isCardAvailableInPeriod(string card, DateTime from, DateTime to, ActiveVisitor actV, HotelReservationGuest hGuest, out string name) {
			using(LockManager.Locker.ReadLock()) {
				name = "";
				List<string> exceptionCards = new List<string>();
				if(actV != null) {
					List<ActiveVisitorsAdditionalCards> visitorsCards = HotelGuestRepository.GetAllCardsForGuest(actV.Id);
					if(visitorsCards.Count > 0) {
						exceptionCards.AddRange(visitorsCards.Select(avc => avc.Card).ToList());
					}
				}
				if(hGuest != null) {
					List<HotelReservationGuestCards> hrCards = HotelReservationRepository.GetGuestCardsForReservationUser(hGuest.Id);
					if(hrCards.Count > 0) {
						exceptionCards.AddRange(hrCards.Select(rgc => rgc.Card).ToList());
					}
				}
				List<ActiveVisitorsAdditionalCards> cardsToCheck = new List<ActiveVisitorsAdditionalCards>();
				List<ActiveVisitor> activeGuestsOnDates = HotelGuestRepository.GetActiveVisitorsForPeriod(from, to,false);
				foreach(ActiveVisitor av in activeGuestsOnDates) {
					List<ActiveVisitorsAdditionalCards> avAdCards = HotelGuestRepository.GetAllCardsForGuest(av.Id);
					cardsToCheck.AddRange(avAdCards);
				}
				// The first clash found wins; the holder's name is looked up from the matching
				// visitor.
				foreach(ActiveVisitorsAdditionalCards avc in cardsToCheck) {
					if(avc.Card == card) {
						if(!exceptionCards.Contains(avc.Card)) {
							ActiveVisitor aVis = AddonFrontDeskRepository.GetActiveVisitor(avc.ActiveVisitorId);
							name = aVis.LastAndFirstName;
							return false;
						}
					}
				}
				List<HotelReservationGuestCards> reservationGuestCardsToCheck = new List<HotelReservationGuestCards>();
				List<HotelReservationGuest> hotelGuestsInPeriod = HotelReservationRepository.GetHotelReservationGuestsForPeriod(from, to);
				foreach(HotelReservationGuest reservationGuest in hotelGuestsInPeriod) {
					List<HotelReservationGuestCards> resCards = HotelReservationRepository.GetGuestCardsForReservationUser(reservationGuest.Id);
					reservationGuestCardsToCheck.AddRange(resCards);
				}
				foreach(HotelReservationGuestCards resCard in reservationGuestCardsToCheck) {
					if(resCard.Card == card) {
						if(!exceptionCards.Contains(resCard.Card)) {
							HotelReservationGuest hr = HotelReservationRepository.GetHotelReservationGuestById(resCard.HotelReservationGuestId);
							name = hr.LastAndFirstName;
							return false;
						}
					}
				}

				return true;
			}
		}

		/// <summary>
		/// A line counts as taken when any communication's "Host" parameter equals the address
		/// exactly: the comparison is case-sensitive and untrimmed, so "host-a " and "host-a" are
		/// treated as different lines.
		/// </summary>
		private bool isCommunicationLineAvailable(string communicationLineAddress) {
			foreach(Communication c in HardwareRepository.GetAllCommunications()) {
				if(c.Parameters.FirstOrDefault(p => p.Keyword == "Host")?.Value == communicationLineAddress) return false;
			}
			return true;
		}
		#endregion
	}
}
