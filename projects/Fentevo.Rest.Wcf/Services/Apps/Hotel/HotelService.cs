/*
 * Runs the hotel front desk: guest card lookups, room descriptions and availability, checked-in
 * visitors (ActiveVisitor records, one per room of a group stay), reservations with their rooms,
 * guests, cards and extra services, the check-in, check-out and reversal steps between them, and
 * report data and files. Each public method runs inside the shared LockManager lock, a write lock
 * for changes and a read or upgradable read lock for queries, and most of them finish with
 * SaveTraceMessage. A change to a visitor builds an ActiveVisitorsControllerMarker before the edit
 * and calls MarkAffectedControllers after it, so the controllers serving the rooms concerned are
 * flagged. Card clashes are checked through isCardAvailableInPeriod, and refusals come back as a
 * negative Status with a Message or translatable ClientMessage parts. A reservation guest becomes
 * an ActiveVisitor at check-in, and the reservation status is recomputed after each check-in,
 * check-out or reversal.
 */
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.Application.Repositories.Hotel;
using Fentevo.Application.Services.ChangedControllerMarkers;
using Fentevo.Domain;
using Fentevo.DomainMapper;
using Fentevo.DomainMaps;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Translations;
using Fentevo.Rest.Services.Users;
using Fentevo.Rest.Shared.Responses;
using PelmeRia;
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Linq;
using System.Web.UI.WebControls;
using static Fentevo.Domain.Interval;

namespace Fentevo.Rest.Services.Apps.Hotel
{
    /// <summary>
    /// /// Service for managing Hotel Reservations App
    /// </summary>
    public partial class HotelService : ServiceBase, IHotelService
    {

        // General data and requests

        /// <summary>
        /// Get all cards for permanent guest cards that are available for the hotel
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public UsersServiceResponse GetAvailibleHotelGuestCards(HotelReservationRequest request)
        {
            // Upgradable read lock: concurrent readers are allowed and writers are excluded.
            using (LockManager.Locker.UpgradableReadLock())
            {
                // The query window is the request's TimeIn and TimeOut. The room queries below use
                // ValidFrom and ValidTo instead.
                UsersServiceResponse result = new UsersServiceResponse();
                result.UserCards = HotelGuestRepository.GetAvailableCardsForGuestForPeriod(request.TimeIn, request.TimeOut);

                // Object id 0 is traced because the read covers many cards, not one record.
                SaveTraceMessage(ServiceIds.HOTEL_GET_AVAILABLE_GUEST_CARDS, TraceAction.READ, typeof(User), 0, "Got availible hotel guest cards");

                return result;
            }
        }

        /// <summary>
        /// Lists the hotel's permanent cards. The request is accepted for a uniform signature, but
        /// no field of it is read.
        /// </summary>
        public UsersServiceResponse GetAvailablePermanentCards(HotelReservationRequest request)
        {
            using (LockManager.Locker.UpgradableReadLock())
            {
                UsersServiceResponse result = new UsersServiceResponse();
                // The repository call takes no period, so the result does not depend on the
                // request.
                result.UserCards = HotelGuestRepository.GetAvailiblePermanentCards();

                SaveTraceMessage(ServiceIds.HOTEL_GET_AVAILABLE_PERMANENT_CARDS, TraceAction.READ, typeof(UserCard), 0, "Got available hotel permanent cards");

                return result;
            }
        }

        /// <summary>
        /// Get all guest cards
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public HotelGeneralResponse GetAllHotelGuestCards(HotelGeneralRequest request)
        {
            // Returns an empty response; only the trace is written.
            using (LockManager.Locker.UpgradableReadLock())
            {
                HotelGeneralResponse response = new HotelGeneralResponse();

                // This trace reuses HOTEL_GET_AVAILABLE_GUEST_CARDS, so in the trace it differs
                // from GetAvailibleHotelGuestCards only by its message text.
                SaveTraceMessage(ServiceIds.HOTEL_GET_AVAILABLE_GUEST_CARDS, TraceAction.READ, typeof(User), 0, "Got all hotel guest cards");

                return response;
            }
        }

        /// <summary>
        /// Get single active hotel guest group - used for editing
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public HotelGuestResponse GetActiveHotelGuest(HotelGuestRequest request)
        {
            using (LockManager.Locker.UpgradableReadLock())
            {
                HotelGuestResponse response = new HotelGuestResponse();

                // Returns every visitor in the same group reservation as the given one, which
                // means one record per room.
                ActiveVisitor sample = HotelGuestRepository.GetActiveHotelGuestById(request.ActiveVisitorId);
                // sample is read without a null check, so ActiveVisitorId must name an existing
                // visitor. The group id taken from it then selects all the visitor records of that
                // stay.
                response.HotelVisitors = HotelGuestRepository.GetHotelUsersForGroupReservationId(sample.GuestGroupResevationId);

                // The trace carries object id 0, not the requested visitor id.
                SaveTraceMessage(ServiceIds.HOTEL_GET_ACTIVE_GUEST, TraceAction.READ, typeof(ActiveVisitor), 0, "Got active hotel guests");

                return response;
            }
        }

        /// <summary>
        /// Generate random access code for hotel guest
        /// </summary>
        /// <returns></returns>
        public HotelGuestResponse GenerateHotelAccessCode()
        {
            using (LockManager.Locker.UpgradableReadLock())
            {
                HotelGuestResponse response = new HotelGuestResponse();

                // A generated code that does not parse as an int is returned as 0.
                int.TryParse(HotelGuestRepository.GenerateAccessCodeForGuest(), out int accessCode);

                response.HotelAccessCode = accessCode;

                // This overload is called without an object id or message text, so only the
                // service id, action and type are recorded.
                SaveTraceMessage(ServiceIds.HOTEL_GENERATE_GUEST_ACCESS_CODE, TraceAction.READ, typeof(ActiveVisitor));


                return response;
            }
        }


        // Tab Housekeeping - Rooms

        /// <summary>
        /// Save  room description and categories
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public HotelRoomResponse SaveRoomDescription(HotelRoomRequest request)
        {
            // The response is built before the lock is taken. Every refusal returns it with only
            // Status and Message set.
            HotelRoomResponse response = new HotelRoomResponse();

            // A write lock is needed because both the HotelRoom record and the place's HotelRoomId
            // link can change.
            using (LockManager.Locker.WriteLock())
            {
                // Editing room descriptions requires the licence with numbers 8, 6.
                if (!CodeksConfigManager.haveLicense(8, 6))
                {
                    response.Status = -1;
                    response.Message = "Invalid license";

                    return response;
                }

                // The checks run in a fixed order: licence (-1), then place exists (-2), then
                // place is a Room (-3). Nothing is written before all three pass.
                Place p = PlacesRepository.GetPlace(request.PlaceId);

                if (p == null)
                {
                    response.Status = -2;
                    response.Message = "Request doesn't contain information about connected place";
                    return response;
                }

                if (p.Type != PlaceTypes.Room)
                {
                    response.Status = -3;
                    response.Message = "Hotel room can only be connected to place type Room";
                    return response;
                }


                // One HotelRoom per place: an existing record is updated, and otherwise a new one
                // is made for the place.
                HotelRoom hr = HotelRoomRepository.GetHotelRoomFromPlaceId(request.PlaceId);

                if (hr == null)
                {
                    // A new record carries only PlaceId at this point. SaveHotelRoomDescription
                    // must fill hr.Id, because the access-group update and the place link below
                    // both read it.
                    hr = new HotelRoom()
                    {
                        PlaceId = request.PlaceId
                    };
                }

                // Every descriptive field is overwritten from the request, so a field left empty
                // in the request clears the stored value rather than keeping it.
                hr.Name = request.Name;
                hr.Description = request.Description;
                hr.CategoryId = request.Category;
                hr.Clasification = request.Clasification;
                hr.NumberOfBeds = request.NumberOfBeds;
                hr.RoomNumber = request.RoomNumber;

                HotelRoomRepository.SaveHotelRoomDescription(hr);

                // Runs after the save so that a newly created room already has its id when its
                // access groups are written.
                HotelRoomRepository.UpdateRoomAccessGroups(hr.Id, request.GroupIds);

                // The place is linked to the room only the first time, and the link is never
                // replaced.
                if (p.HotelRoomId == 0)
                {
                    p.HotelRoomId = hr.Id;
                    PlacesRepository.UpdatePlace(p);
                }

                // The trace records the room id, which for a new room exists only after the save
                // above.
                SaveTraceMessage(ServiceIds.HOTEL_SAVE_ROOM_DESCRIPTION, TraceAction.MODIFY, typeof(HotelRoom), hr.Id, "Saved room description");
            }
            return response;
        }

        /// <summary>
        /// Get hotel room description data
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public HotelRoomResponse GetHotelRoomDescription(HotelRoomRequest request)
        {
            using (LockManager.Locker.UpgradableReadLock())
            {
                HotelRoomResponse response = new HotelRoomResponse();

                // A RoomId of zero or less returns an empty response and writes no trace.
                if (request.RoomId > 0)
                {
                    // hr is used without a null check, so an unknown RoomId throws.
                    HotelRoom hr = HotelRoomRepository.GetHotelRoomById(request.RoomId);
                    // The room's access groups are loaded separately and attached to the returned
                    // object, so the response carries both the description and its groups.
                    hr.RoomGroups = HotelRoomRepository.GetAccessGroupsForRoom(hr.Id);

                    response.SingleRoomDescription = hr;

                    SaveTraceMessage(ServiceIds.HOTEL_GET_ROOM_DESCRIPTION, TraceAction.READ, typeof(HotelRoom), hr.Id, "Got room description");

                }

                return response;
            }
        }

        public HotelRoomResponse GetAllHotelRooms(HotelRoomRequest request)
        {
            using (LockManager.Locker.UpgradableReadLock())
            {
                HotelRoomResponse response = new HotelRoomResponse();

                // The structured list is returned as is. The request is not read.
                List<HotelRoom> hotelRooms = HotelRoomRepository.GetAllHotelRoomsStructured();
                response.RoomDescription = hotelRooms;

                SaveTraceMessage(ServiceIds.HOTEL_GET_ALL_ROOMS, TraceAction.READ, typeof(HotelRoom), 0, "Got all hotel rooms");

                return response;
            }
        }

        /// <summary>
        /// Get hotel room statuses for reports
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public HotelRoomResponse GetHotelRoomStatuses(HotelRoomRequest request)
        {
            using (LockManager.Locker.UpgradableReadLock())
            {
                HotelRoomResponse response = new HotelRoomResponse();

                response.RoomStatuses = new List<RoomStatus>();

                // Only ValidFrom is passed, so the statuses describe that single day. ValidTo is
                // not used here.
                response.RoomStatuses = HotelReportsRepository.GetHotelRoomStatusForDay(request.ValidFrom);

                SaveTraceMessage(ServiceIds.HOTEL_GET_ROOM_STATUSES, TraceAction.READ, typeof(HotelRoom), 0, "Got hotel room statuses");

                return response;
            }
        }

        public HotelRoomResponse GetAvailibleRoomsForPeriod(HotelRoomRequest request)
        {
            using (LockManager.Locker.UpgradableReadLock())
            {
                HotelRoomResponse response = new HotelRoomResponse();

                response.RoomStatuses = new List<RoomStatus>();

                // Both lists are loaded once before the loop, so each room is matched against them
                // in memory. Only checked-in visitors count here; reservations are not consulted.
                var allRooms = HotelRoomRepository.GetAllHotelRooms();
                var guests = HotelGuestRepository.GetAllActiveGuests();

                foreach (var hr in allRooms)
                {
                    // A visitor belongs to a room when its GuestRoomId equals the HotelRoom id.
                    var roomAV = guests.Where(av => av.GuestRoomId == hr.Id).ToList();

                    // Each room starts as Available and is downgraded only by an overlapping stay
                    // found below.
                    RoomStatus rs = new RoomStatus()
                    {
                        HotelRoomId = hr.Id,
                        CurrentRoomStatus = HotelRoomStatus.Available
                    };

                    foreach (var av in roomAV)
                    {

                        DateTime timeIn = av.TimeIn;
                        DateTime timeOut = av.TimeOut;

                        // Overlap test, including the ends of the range. A stay marks the room
                        // Reserved if it starts in the range, ends in the range, or spans the
                        // whole range. For example, a 1–5 stay against a 3–4 query matches on the
                        // third clause.
                        if (
                            (request.ValidFrom <= timeIn && timeIn <= request.ValidTo) ||
                            (request.ValidFrom <= timeOut && timeOut <= request.ValidTo) ||
                            (timeIn < request.ValidFrom && request.ValidTo < timeOut))
                        {
                            // Room is booked
                            rs.CurrentRoomStatus = HotelRoomStatus.Reserved;

                            break;
                        }
                    }

                    // Every room is added to the result, so the caller gets one status per room,
                    // free or not.
                    response.RoomStatuses.Add(rs);
                }

                // The period is passed as extra trace arguments as well as in the message text.
                SaveTraceMessage(ServiceIds.HOTEL_GET_AVAILABLE_ROOMS, TraceAction.READ, typeof(HotelRoom), 0,
                        "Got available rooms for period from " + request.ValidFrom.ToShortDateString() + " to " + request.ValidTo.ToShortDateString(),
                        ServiceTraceTypes.None, request.ValidFrom, request.ValidTo);

                return response;
            }
        }

        public HotelRoomResponse GetAvailibleRoomsForReservation(HotelRoomRequest request)
        {

            using (LockManager.Locker.UpgradableReadLock())
            {
                HotelRoomResponse response = new HotelRoomResponse();

                response.RoomStatuses = new List<RoomStatus>();


                var allRooms = HotelRoomRepository.GetAllHotelRooms();
                var guests = HotelGuestRepository.GetAllActiveGuests();
                // Reservations overlapping the queried period are fetched once and then scanned
                // for every room.
                var reservations = HotelReservationRepository.GetActiveHotelReservationsForPeriod(request.ValidFrom, request.ValidTo);

                foreach (var hr in allRooms)
                {
                    RoomStatus rs = new RoomStatus()
                    {
                        HotelRoomId = hr.Id,
                        CurrentRoomStatus = HotelRoomStatus.Available
                    };

                    // Reservations on the room block it unless they are the reservation being
                    // edited. The loop stops at the first match.
                    foreach (var res in reservations)
                    {
                        // isReserved lets the outer loop stop at the first reservation that really
                        // blocks this room.
                        bool isReserved = false;

                        foreach (var rr in res.ReservedRooms)
                        {
                            if (rr.RoomId == hr.Id)
                            {
                                // The reservation being edited does not block its own rooms. With
                                // ReservationId 0 for a new reservation, any reservation holding
                                // the room blocks it, as long as stored reservation ids are
                                // positive.
                                if (request.ReservationId != res.Id)
                                {
                                    rs.CurrentRoomStatus = HotelRoomStatus.Reserved;
                                    isReserved = true;
                                }
                                // The inner break ends the scan of this reservation's rooms once
                                // the room is found, whether or not it blocked.
                                break;
                            }
                        }
                        if (isReserved) break;
                    }

                    // Checked-in visitors are consulted only when no reservation already blocked
                    // the room. Visitors belonging to the edited reservation are ignored.
                    if (rs.CurrentRoomStatus == HotelRoomStatus.Available)
                    {
                        var roomAV = guests.Where(av => av.GuestRoomId == hr.Id).ToList();

                        foreach (var av in roomAV)
                        {

                            DateTime timeIn = av.TimeIn;
                            DateTime timeOut = av.TimeOut;

                            // With ReservationId 0 every overlapping visitor blocks the room. With
                            // ReservationId 7, a visitor whose ReservationId is 7 is skipped, and
                            // a visitor from any other reservation still blocks.
                            if (
                                ((request.ValidFrom <= timeIn && timeIn <= request.ValidTo) ||
                                (request.ValidFrom <= timeOut && timeOut <= request.ValidTo) ||
                                (timeIn < request.ValidFrom && request.ValidTo < timeOut)) && (request.ReservationId == 0 || request.ReservationId != av.ReservationId)
                                )
                            {
                                // Room is booked
                                rs.CurrentRoomStatus = HotelRoomStatus.Reserved;

                                break;
                            }
                        }
                    }


                    response.RoomStatuses.Add(rs);
                }

                // The trace object is the reservation being edited, which is 0 for a new one.
                SaveTraceMessage(ServiceIds.HOTEL_GET_AVAILABLE_ROOMS_FOR_RESERVATION, TraceAction.READ, typeof(HotelReservation), request.ReservationId,
                    "Got available rooms for reservation from " + request.ValidFrom.ToShortDateString() + " to " + request.ValidTo.ToShortDateString(),
                    ServiceTraceTypes.None, request.ValidFrom, request.ValidTo);

                return response;
            }
        }


        // Tabs Hotel Guests

        /// <summary>
        /// Get all hotel guests that are marked as "Present"
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public HotelGuestResponse GetAllActiveHotelGuests(HotelGuestRequest request)
        {
            using (LockManager.Locker.UpgradableReadLock())
            {
                HotelGuestResponse response = new HotelGuestResponse();
                // The request is not read; all visitors the repository treats as active are
                // returned.
                response.HotelVisitors = HotelGuestRepository.GetAllActiveGuests();

                SaveTraceMessage(ServiceIds.HOTEL_GET_ALL_ACTIVE_HOTEL_GUESTS, TraceAction.READ, typeof(ActiveVisitor), 0, "Got all active hotel guests");

                return response;
            }
        }

        /// <summary>
        /// Get all hotel guests for period (DateTimeIn <= TimeIn <= DateTimeOut)
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public HotelGuestResponse GetHotelGuestsForPeriod(HotelGuestRequest request)
        {
            using (LockManager.Locker.UpgradableReadLock())
            {
                HotelGuestResponse response = new HotelGuestResponse();
                // SingleRecordPerGroupReservation is passed straight to the repository. The
                // internal card checks in this service call the same method with false.
                response.HotelVisitors = HotelGuestRepository.GetActiveVisitorsForPeriod(request.ValidFrom, request.ValidTo, request.SingleRecordPerGroupReservation);

                SaveTraceMessage(ServiceIds.HOTEL_GET_ACTIVE_BY_PERIOD, TraceAction.READ, typeof(ActiveVisitor), 0, "Got active hotel guests");

                return response;
            }
        }

        /// <summary>
        /// Add new hotel guest
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public HotelGuestResponse AddHotelGuest(HotelGuestRequest request)
        {
            HotelGuestResponse response = new HotelGuestResponse();

            using (LockManager.Locker.WriteLock())
            {
                // All cards are checked before anything is written, so a clash leaves no visitor
                // or card records behind.
                foreach (var gc in request.GuestCards)
                {
                    if (gc.Card == null) continue; // Auto-generated, no check needed

                    // Both owner arguments are null, so a card held by any visitor or reservation
                    // guest in the period is a clash.
                    if (!isCardAvailableInPeriod(gc.Card, request.ValidFrom, request.ValidTo, null, null, out string name))
                    {
                        // Status -2 comes with a ClientMessage built from four parts: a key, the
                        // card number, a key and the holder's name.
                        response.Status = -2;
                        response.ClientMessage = new List<MessageToTranslate>();

                        response.AddMessagePart(new MessageToTranslate("mm_card", false));
                        response.AddMessagePart(new MessageToTranslate(gc.Card, true));
                        response.AddMessagePart(new MessageToTranslate("csm_is_already_used_by", false));
                        response.AddMessagePart(new MessageToTranslate(name, true));

                        return response;
                    }
                }

                // One group id ties together the visitor records for every room of this guest.
                int guestGroupId = HotelGuestRepository.GetNextGuestGroupId();
                // addedId stays 0 until the first visitor is inserted. It then holds that first id
                // for the trace and the e-mail.
                int addedId = 0;

                response.Message = "";

                // The room check runs after the card check, so a request with a clashing card and
                // no rooms reports the card.
                if (request.HotelRoomIds.Count == 0)
                {
                    response.Status = -4;
                    response.Message = TranslationManager.Translate("hotel_no_hotel_rooms_selected", "No hotel rooms selected", GetUsersLanguage());
                    return response;

                }
                else
                {
                    // roomNames is filled by the repository through ref with the clashing rooms,
                    // and is shown after ": " in the message.
                    string roomNames = string.Empty;

                    // The group id is passed so that the availability check can ignore this
                    // group's own stays.
                    if (!HotelRoomRepository.AreRoomsAvailableInPeriod(request.HotelRoomIds, request.ValidFrom, request.ValidTo, guestGroupId, ref roomNames))
                    {
                        response.Status = -5;
                        response.Message = TranslationManager.Translate("hotel_unavailable_rooms_in_selected_period", "Unavailable rooms in selected period", GetUsersLanguage())
                                                + ": " + roomNames;
                        return response;
                    }
                }

                // One timestamp serves as LastChange for all records of this call and as the
                // reference time for each controller marker.
                DateTime now = DateTime.Now;

                // One ActiveVisitor is written per room. The first inserted id identifies the
                // guest in the trace and in the e-mail.
                foreach (var roomId in request.HotelRoomIds)
                {
                    // A new visitor gets name, contact, notes and the stay times. Fields such as
                    // address and document are not set at creation; EditHotelGuest fills them
                    // later.
                    ActiveVisitor addedHotelGuest = new ActiveVisitor
                    {
                        PresentStatus = true,
                        Firstname = request.Firstname,
                        Lastname = request.Lastname,
                        Email = request.Email,
                        Phone = request.Phone,
                        Comments = request.Notes,
                        TimeIn = request.ValidFrom,
                        TimeOut = request.ValidTo,
                        VisitorType = ActiveVisitorType.DayGuestForFree,
                        GuestGroupResevationId = guestGroupId,
                        GuestRoomId = roomId,
                        LastChange = now
                    };

                    // Insert must fill addedHotelGuest.Id, because the card records and addedId
                    // below use it.
                    ActiveVisitorMap.Insert(addedHotelGuest);
                    if (addedId == 0) addedId = addedHotelGuest.Id;

                    // Cards are tied to rooms by RoomId. A card whose RoomId matches no requested
                    // room passes the check above but is never stored.
                    foreach (var gc in request.GuestCards.Where(gc => gc.RoomId == roomId))
                    {
                        // Empty card numbers are skipped. Auto cards get a generated virtual card
                        // regardless of the number sent.
                        if (gc.Card != "")
                        {
                            // Get card by type
                            string selectedCard = "";
                            // Keypad and Card store the number as entered. Auto ignores the sent
                            // number and stores a generated virtual card. A type not listed keeps
                            // selectedCard empty.
                            switch (gc.CardType)
                            {
                                case GuestCardTypes.Keypad:
                                case GuestCardTypes.Card:
                                    selectedCard = gc.Card;
                                    break;
                                case GuestCardTypes.Auto:
                                    selectedCard = HotelGuestRepository.GenerateHotelGuestVirtualCard();
                                    break;
                            }

                            ActiveVisitorsAdditionalCards newCard = new ActiveVisitorsAdditionalCards()
                            {
                                ActiveVisitorId = addedHotelGuest.Id,
                                CardType = gc.CardType,
                                Card = selectedCard
                            };

                            // The additional-card row links the card to this room's visitor, so
                            // each room's visitor holds only its own cards.
                            ActiveVisitorsAdditionalCardsMap.Insert(newCard);
                        }
                    }

                    // Marking all controllers affected as changed
                    var avConMarker = new ActiveVisitorsControllerMarker(addedHotelGuest, now);
                    // Controllers serving the guest's rooms are marked so that the new cards reach
                    // them.
                    avConMarker.MarkAffectedControllers();
                }

                response.Message = "Guest has been successfully added";

                // The trace identifies the guest by the first inserted visitor id.
                SaveTraceMessage(ServiceIds.HOTEL_ADD_GUEST, TraceAction.ADD, typeof(ActiveVisitor), addedId, "Guest has been successfully added");

                // The sending mode is read from configuration on each call.
                string sendMail = CodeksConfigManager.HotelEmailSendingMode;

                // The e-mail is sent only in "Manual" mode when the request asks for it.
                if (sendMail.Equals("Manual") && request.ManualSendMail && addedId > 0)
                {
                    // Only the first visitor's id is passed, so one e-mail is built for the whole
                    // multi-room stay.
                    HotelGuestRepository.BuildGuestCodeEmail(addedId, typeof(ActiveVisitor));
                }

                return response;
            }
        }

        /// <summary>
        /// Edit new hotel guest
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public HotelGuestResponse EditHotelGuest(HotelGuestRequest request)
        {
            HotelGuestResponse response = new HotelGuestResponse();

            using (LockManager.Locker.WriteLock())
            {
                // A missing ActiveVisitorId skips all work and returns -3 with a message.
                if (request.ActiveVisitorId > 0)
                {
                    // editedVisitor is read without a null check, so the id must belong to an
                    // existing visitor.
                    var editedVisitor = AddonFrontDeskRepository.GetActiveVisitor(request.ActiveVisitorId);

                    // Get all Rooms for selected guest. If one stays - Edit, if removed - delete, if added - create new one

                    var newRooms = request.HotelRoomIds;   // From the request
                    // Edits apply to the whole group: rooms that are kept are updated, dropped
                    // rooms lose their visitor, and new rooms get one.
                    var guestGroupId = editedVisitor.GuestGroupResevationId;
                    var activeVisitors = HotelGuestRepository.GetHotelUsersForGroupReservationId(guestGroupId);
                    // The old room ids are taken before any change. The loop after the update pass
                    // compares the requested rooms against this snapshot to find the new ones.
                    var activeVisitorRooms = activeVisitors.Select(asocV => asocV.GuestRoomId).ToList();         // Old ones

                    if (newRooms.Count == 0)
                    {
                        response.Status = -4;
                        response.Message = TranslationManager.Translate("hotel_no_hotel_rooms_selected", "No hotel rooms selected", GetUsersLanguage());
                        return response;
                    }
                    else
                    {
                        string roomNames = string.Empty;

                        // The group's own reservation id is passed so that its current stays do
                        // not block the rooms it already holds.
                        if (!HotelRoomRepository.AreRoomsAvailableInPeriod(request.HotelRoomIds, request.ValidFrom, request.ValidTo, editedVisitor.GuestGroupResevationId, ref roomNames))
                        {
                            response.Status = -5;
                            response.Message = TranslationManager.Translate("hotel_unavailable_rooms_in_selected_period", "Unavailable rooms in selected period", GetUsersLanguage())
                                                        + ": " + roomNames;
                            return response;
                        }
                    }

                    DateTime now = DateTime.Now;

                    // Each existing visitor is either updated (room still requested) or removed
                    // (room dropped). New rooms are handled after this loop.
                    foreach (var visitor in activeVisitors)
                    {
                        // The marker is built before the changes, with the visitor's prior state,
                        // so controllers for both the old and the new rooms get marked.
                        var visitorsControllerMarker = new ActiveVisitorsControllerMarker(visitor, now);

                        if (newRooms.Contains(visitor.GuestRoomId))
                        {
                            // just update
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
                            // The visitor's own Card field is overwritten from request.Card,
                            // separately from the additional cards handled below.
                            visitor.Card = request.Card;
                            visitor.TimeIn = request.ValidFrom;
                            visitor.TimeOut = request.ValidTo;
                            // All kept visitors of the group receive the same fields and times, so
                            // the group stays uniform.
                            visitor.LastChange = now;
                            // A stay whose end has already passed is saved as no longer present.
                            visitor.PresentStatus = request.ValidTo > now;

                            // Cards handling
                            var lastCardSet = visitor.GuestAddititonalCards.ToList();

                            // Cards are matched by card number; one missing from the request is
                            // deleted.
                            var newCards = request.GuestCards.Where(gc => gc.RoomId == visitor.GuestRoomId).ToList();

                            // Cards are matched by number only. A kept number keeps its existing
                            // record and type, even if the request sends a different CardType.
                            var idsForNewCards = newCards.Select(nc => nc.Card).ToList();

                            // lastCardSet is a ToList copy, so removing from
                            // visitor.GuestAddititonalCards inside this loop does not break the
                            // enumeration.
                            foreach (var card in lastCardSet)
                            {
                                if (!idsForNewCards.Contains(card.Card))
                                {
                                    // remove card
                                    HotelGuestRepository.RemoveActiveVisitorAdditionalCardById(card.Id);
                                    // The card is also removed from the in-memory list, so
                                    // ActiveVisitorMap.Update below sees the current set.
                                    visitor.GuestAddititonalCards.Remove(card);
                                }
                            }

                            // Taken from the snapshot made before the removals, so a card that was
                            // just removed is not re-added in this pass.
                            var newLastCardIds = lastCardSet.Select(cc => cc.Card).ToList();

                            //Adding cards with checking
                            foreach (var gc in newCards)
                            {
                                // Only numbers the visitor did not hold before are added. For
                                // example, old cards A and B with requested B and C delete A, keep
                                // B and add C.
                                if (!newLastCardIds.Contains(gc.Card))
                                {
                                    // Empty numbers are skipped whatever the card type. This is
                                    // because gc.Card cannot be both "" and null, so the second
                                    // part of the condition is always true.
                                    if (gc.Card == "" && (gc.CardType != GuestCardTypes.Auto || gc.Card != null))
                                        continue;

                                    // Get card by type
                                    string selectedCard = "";
                                    // Same card choice as in AddHotelGuest: the entered number for
                                    // Keypad and Card, and a generated virtual card for Auto.
                                    switch (gc.CardType)
                                    {
                                        case GuestCardTypes.Keypad:
                                        case GuestCardTypes.Card:
                                            selectedCard = gc.Card;
                                            break;
                                        case GuestCardTypes.Auto:
                                            selectedCard = HotelGuestRepository.GenerateHotelGuestVirtualCard();
                                            break;
                                    }

                                    // The visitor is passed as owner so that its existing cards do
                                    // not conflict with themselves. A conflict returns with
                                    // earlier rooms already saved.
                                    if (!isCardAvailableInPeriod(selectedCard, request.ValidFrom, request.ValidTo, visitor, null, out string name))
                                    {
                                        response.Status = -2;
                                        response.ClientMessage = new List<MessageToTranslate>();

                                        response.AddMessagePart(new MessageToTranslate("mm_card", false));
                                        response.AddMessagePart(new MessageToTranslate(selectedCard, true));
                                        response.AddMessagePart(new MessageToTranslate("csm_is_already_used_by", false));
                                        response.AddMessagePart(new MessageToTranslate(name, true));

                                        return response;
                                    }

                                    ActiveVisitorsAdditionalCards newCard = new ActiveVisitorsAdditionalCards()
                                    {
                                        ActiveVisitorId = visitor.Id,
                                        CardType = gc.CardType,
                                        Card = selectedCard
                                    };

                                    ActiveVisitorsAdditionalCardsMap.Insert(newCard);
                                    // The new card is added to the visitor's list as well as
                                    // inserted, which keeps the in-memory object in step with the
                                    // database.
                                    visitor.GuestAddititonalCards.Add(newCard);

                                }
                            }

                            // Written once per kept visitor, after all of its card changes.
                            ActiveVisitorMap.Update(visitor);
                        }
                        else
                        {
                            // A visitor in a room no longer requested is removed, and the marker
                            // below still refreshes its controllers.
                            HotelGuestRepository.RemoveHotelVisitor(visitor);
                        }

                        // Runs for both kept and removed visitors. Each marker was built from that
                        // visitor's state before this iteration changed it.
                        visitorsControllerMarker.MarkAffectedControllers();

                    }

                    // check whether there is new rooms - just add it!

                    foreach (var placeId in newRooms)
                    {
                        // A room is new when no visitor of the group held it before the edit.
                        if (!activeVisitorRooms.Contains(placeId))
                        {
                            // its a new room
                            ActiveVisitor addedHotelGuest = new ActiveVisitor
                            {
                                PresentStatus = true,
                                Firstname = request.Firstname,
                                Lastname = request.Lastname,
                                Email = request.Email,
                                Phone = request.Phone,
                                TimeIn = request.ValidFrom,
                                TimeOut = request.ValidTo,
                                VisitorType = ActiveVisitorType.DayGuestForFree,
                                GuestGroupResevationId = guestGroupId,
                                GuestRoomId = placeId,
                                LastChange = now
                            };

                            // As in AddHotelGuest, the insert must fill the Id that the cards
                            // below refer to.
                            ActiveVisitorMap.Insert(addedHotelGuest);

                            var avConMarker = new ActiveVisitorsControllerMarker(addedHotelGuest, now);

                            foreach (var gc in request.GuestCards.Where(gc => gc.RoomId == placeId))
                            {
                                // Only an empty string skips a card. A null number goes on to the
                                // type switch.
                                if (gc.Card != "")
                                {
                                    // Get card by type
                                    string selectedCard = "";
                                    switch (gc.CardType)
                                    {
                                        case GuestCardTypes.Keypad:
                                        case GuestCardTypes.Card:
                                            selectedCard = gc.Card;
                                            break;
                                        case GuestCardTypes.Auto:
                                            selectedCard = HotelGuestRepository.GenerateHotelGuestVirtualCard();
                                            break;
                                    }

                                    // A brand-new room's visitor has no existing cards, so no
                                    // owner is passed.
                                    if (!isCardAvailableInPeriod(selectedCard, request.ValidFrom, request.ValidTo, null, null, out string name))
                                    {
                                        response.Status = -2;
                                        response.ClientMessage = new List<MessageToTranslate>();

                                        response.AddMessagePart(new MessageToTranslate("mm_card", false));
                                        response.AddMessagePart(new MessageToTranslate(selectedCard, true));
                                        response.AddMessagePart(new MessageToTranslate("csm_is_already_used_by", false));
                                        response.AddMessagePart(new MessageToTranslate(name, true));

                                        return response;
                                    }

                                    ActiveVisitorsAdditionalCards newCard = new ActiveVisitorsAdditionalCards()
                                    {
                                        ActiveVisitorId = addedHotelGuest.Id,
                                        CardType = gc.CardType,
                                        Card = selectedCard
                                    };

                                    ActiveVisitorsAdditionalCardsMap.Insert(newCard);
                                }
                            }

                            // The marker for a new room runs after its cards are inserted.
                            avConMarker.MarkAffectedControllers();
                        }
                    }

                    string sendMail = CodeksConfigManager.HotelEmailSendingMode;

                    // The e-mail is built for the originally edited visitor's id only, not for
                    // visitors created for new rooms.
                    if (sendMail.Equals("Manual") && request.ManualSendMail && editedVisitor.Id > 0)
                    {
                        HotelGuestRepository.BuildGuestCodeEmail(editedVisitor.Id, typeof(ActiveVisitor));
                    }

                    // A card clash returns before this point, so the trace and success message are
                    // written only when every room went through.
                    SaveTraceMessage(ServiceIds.HOTEL_EDIT_GUEST, TraceAction.MODIFY, typeof(ActiveVisitor), editedVisitor.Id, "Guest has been successfully edited");

                    response.Message = "Guest has been successfully edited";
                }
                else
                {
                    response.Status = -3;
                    response.Message = "Request did not contain VisitorId.";
                }
            }

            return response;
        }

        /// <summary>
        /// Remove group of hotel guests 
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public HotelGuestResponse DeleteHotelGuest(HotelGuestRequest request)
        {
            HotelGuestResponse response = new HotelGuestResponse();

            using (LockManager.Locker.WriteLock())
            {
                // The whole group reservation of the given visitor is removed. An unknown id only
                // writes the trace.
                ActiveVisitor visitor = HotelGuestRepository.GetActiveHotelGuestById(request.ActiveVisitorId);

                if (visitor != null)
                {
                    // All visitors sharing the group reservation id are removed, one record per
                    // room.
                    var activeVisitors = HotelGuestRepository.GetHotelUsersForGroupReservationId(visitor.GuestGroupResevationId);

                    DateTime now = DateTime.Now;

                    foreach (var av in activeVisitors)
                    {
                        // The marker is created before RemoveHotelVisitor, from the visitor as it
                        // still exists, so its controllers can be marked after the removal.
                        var visitorsControllerMarker = new ActiveVisitorsControllerMarker(av, now);

                        HotelGuestRepository.RemoveHotelVisitor(av);

                        visitorsControllerMarker.MarkAffectedControllers();

                        // The message is set inside the loop, so it stays unset when the group has
                        // no visitors.
                        response.Message = "Guest successfully removed";
                    }
                }

                // The trace is written even when no visitor was found, with the requested id and
                // TraceAction.MODIFY.
                SaveTraceMessage(ServiceIds.HOTEL_DELETE_GUEST, TraceAction.MODIFY, typeof(ActiveVisitor), request.ActiveVisitorId, "Guest has been successfully deleted");
            }

            return response;
        }

        /// <summary>
        /// Remove single hotel guest
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public HotelGuestResponse RemoveHotelGuest(HotelGuestRequest request)
        {
            HotelGuestResponse response = new HotelGuestResponse();

            using (LockManager.Locker.WriteLock())
            {
                // GetVisitor returns a list; an empty list means no visitor was found and no
                // checkout runs.
                List<ActiveVisitor> visitor = AddonFrontDeskRepository.GetVisitor(request.ActiveVisitorId);

                if (visitor.Count > 0)
                {
                    DateTime now = DateTime.Now;


                    // HotelGuestCheckout is called once per returned record, always with the same
                    // request id.
                    foreach (var av in visitor)
                    {
                        HotelGuestRepository.HotelGuestCheckout(request.ActiveVisitorId);
                    }

                    response.Message = "Hotel guest has been successfully removed !";
                }

                // The refreshed list of active guests is returned in every case, so the client can
                // redraw without another call.
                response.HotelVisitors = HotelGuestRepository.GetAllActiveGuests();

                SaveTraceMessage(ServiceIds.HOTEL_REMOVE_GUEST, TraceAction.MODIFY, typeof(ActiveVisitor), request.ActiveVisitorId, "Hotel guest was removed");
            }

            return response;
        }


        // Tab Hotel Reservations

        /// <summary>
        /// Get all hotel reservations 
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public HotelReservationResponse GetHotelReservations(HotelReservationRequest request)
        {
            using (LockManager.Locker.UpgradableReadLock())
            {
                HotelReservationResponse response = new HotelReservationResponse();

                DateTime from = request.TimeIn;
                DateTime to = request.TimeOut;

                // The reservation list is bounded by the request's TimeIn and TimeOut, passed
                // unchanged.
                response.HotelReservations = HotelReservationRepository.GetHotelReservations(from, to);

                SaveTraceMessage(ServiceIds.HOTEL_LIST_RESERVATIONS, TraceAction.READ, typeof(HotelReservation), 0, "Got all hotel reservations");

                return response;
            }
        }

        /// <summary>
        /// Get single reservation + all active visitors that belong to it
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public HotelReservationResponse GetReservation(HotelReservationRequest request)
        {
            using (LockManager.Locker.UpgradableReadLock())
            {
                HotelReservationResponse response = new HotelReservationResponse();

                // The reservation and its checked-in visitors are read separately. A missing
                // reservation leaves SingleReservation null with no error status.
                response.SingleReservation = HotelReservationRepository.GetHotelReservationById(request.ReservationId);
                response.SingleReservationActiveVisitors = HotelReservationRepository.GetHotelReservationActiveVisitors(request.ReservationId);

                SaveTraceMessage(ServiceIds.HOTEL_GET_RESERVATION, TraceAction.READ, typeof(HotelReservation), request.ReservationId, "Got single hotel reservation");

                return response;
            }
        }

        /// <summary>
        /// Get reservations by room to display on booking calendar
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public HotelReservationResponse GetReservationsForDisplay(HotelReservationRequest request)
        {
            using (LockManager.Locker.UpgradableReadLock())
            {
                HotelReservationResponse response = new HotelReservationResponse();

                // Get Timeframe reservations
                DateTime from = request.TimeIn;
                DateTime to = request.TimeOut;

                // The room list is used twice: to seed one entry per room and to turn reserved
                // room ids into names.
                var hotelRooms = HotelRoomRepository.GetAllHotelRooms();

                // Each room has one entry keyed by room id. Rooms with no reservations are still
                // listed, with empty details.
                var hotelReservationRoomDict = new Dictionary<int, HotelReservationRooms>();

                foreach (var hotelRoom in hotelRooms)
                {
                    var hrr = new HotelReservationRooms()
                    {
                        HotelRoomId = hotelRoom.Id,
                        RoomName = hotelRoom.Name,
                        HotelReservationDetails = new List<HotelReservationDetail>() // Initialize an empty list for details
                    };
                    // Dictionary.Add throws if the room list holds the same id twice, so room ids
                    // are expected to be unique.
                    hotelReservationRoomDict.Add(hotelRoom.Id, hrr);
                }

                var hotelReservations = HotelReservationRepository.GetHotelReservations(from, to);

                foreach (var reservation in hotelReservations)
                {
                    List<string> roomNames = new List<string>();
                    // Room names are collected once per reservation so that the same text can go
                    // on every room it reserves.
                    foreach (var hrr in reservation.ReservedRooms)
                    {
                        var hRoom = hotelRooms.FirstOrDefault(hRoom => hRoom.Id == hrr.RoomId);

                        if (hRoom != null)
                        {
                            roomNames.Add(hRoom.Name);
                        }
                    }

                    // Each detail lists every room of its reservation, joined with ", ". Rooms
                    // unknown to the room list are left out of that text.
                    string RoomsString = roomNames.Count > 0 ? string.Join(", ", roomNames) : "";

                    // One detail is made per reserved room. For example, a reservation of rooms A
                    // and B adds a detail under A and one under B, both with Rooms "A, B".
                    foreach (var hotelResRoom in reservation.ReservedRooms)
                    {

                        HotelReservationDetail detail = new HotelReservationDetail()
                        {
                            ReservationId = reservation.Id,
                            TimeIn = reservation.TimeIn,
                            TimeOut = reservation.TimeOut,
                            FirstName = reservation.Firstname,
                            LastName = reservation.Lastname,
                            Rooms = RoomsString,
                        };

                        // Rooms that are missing from GetAllHotelRooms are skipped.
                        if (hotelReservationRoomDict.TryGetValue(hotelResRoom.RoomId, out var roomEntry))
                            roomEntry.HotelReservationDetails.Add(detail);
                    }
                }

                // The response receives every room entry, including rooms that gathered no
                // details.
                foreach (var roomDetail in hotelReservationRoomDict)
                {
                    response.HotelReservationRooms.Add(roomDetail.Value);
                }

                SaveTraceMessage(ServiceIds.HOTEL_GET_RESERVATION_DISPLAY_DATA, TraceAction.READ, typeof(HotelReservation), 0, "Got reservations to display");

                return response;
            }
        }

        /// <summary>
        /// Add new hotel reservation w/o guests
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public HotelReservationResponse AddHotelReservation(HotelReservationRequest request)
        {
            using (LockManager.Locker.WriteLock())
            {
                HotelReservationResponse response = new HotelReservationResponse();

                // See if rooms are free
                if (!CheckRooms(response, request))
                {
                    return response;
                }

                // Only the header fields are copied from the request; Status is set separately
                // below.
                HotelReservation hotelReservation = new HotelReservation();

                hotelReservation.TimeIn = request.TimeIn;
                hotelReservation.TimeOut = request.TimeOut;
                hotelReservation.GuestType = request.GuestType;
                hotelReservation.Firstname = request.Firstname;
                hotelReservation.Lastname = request.Lastname;
                hotelReservation.NumberOfRooms = request.NumberOfRooms;
                hotelReservation.NumberOfAdults = request.NumberOfAdults;
                hotelReservation.NumberOfChildren = request.NumberOfChildren;
                // New reservations start as Created, and only Created ones can be deleted.
                hotelReservation.Status = ReservationStatus.Created;

                // Insert must fill hotelReservation.Id, which links the room rows and guests
                // below.
                HotelReservationMap.Insert(hotelReservation);

                // One room row is written per requested id. CheckRooms has already checked that
                // their count equals NumberOfRooms.
                foreach (var roomId in request.ReservedRoomId)
                {
                    HotelReservationRoom newReservationRoom = new HotelReservationRoom()
                    {
                        ReservationId = hotelReservation.Id,
                        RoomId = roomId
                    };

                    HotelReservationRoomMap.Insert(newReservationRoom);
                }


                // Guests are inserted as received, with only their ReservationId set. Their cards
                // are not checked for clashes here.
                foreach (var guest in request.ReservationGuests)
                {
                    guest.ReservationId = hotelReservation.Id;
                    HotelReservationGuestMap.Insert(guest);
                }

                // The inserted reservation, with its new id, is returned so that the client can
                // add guests to it next.
                response.SingleReservation = hotelReservation;

                SaveTraceMessage(ServiceIds.HOTEL_ADD_RESERVATION, TraceAction.ADD, typeof(HotelReservation), hotelReservation.Id, "Added hotel reservation");

                return response;
            }
        }

        /// <summary>
        /// Edit reservation - changes to all included visitors checked-in
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public HotelReservationResponse EditHotelReservation(HotelReservationRequest request)
        {
            using (LockManager.Locker.WriteLock())
            {
                HotelReservationResponse response = new HotelReservationResponse();


                if (request.ReservationId > 0)
                {
                    var hotelReservation = HotelReservationRepository.GetHotelReservationById(request.ReservationId);

                    if (hotelReservation != null)
                    {
                        //See if rooms are free
                        if (!CheckRooms(response, request, hotelReservation.Id))
                        {
                            return response;
                        }

                        // The card check uses the new TimeIn and TimeOut, so stretching the stay
                        // into a period where another guest holds one of its cards is refused with
                        // -12.
                        if (!CheckReservationGuestAccesses(response, request, hotelReservation.Id))
                        {
                            return response;
                        }

                        // Arrival cannot move once any guest has checked in; departure may still
                        // change.
                        if (hotelReservation.TimeIn != request.TimeIn)
                        {
                            // All refusals, from the room check to this arrival rule, happen
                            // before any write, so a refused edit leaves the reservation
                            // unchanged.
                            var checkedInGuests = HotelReservationRepository.GetHotelReservationActiveVisitors(hotelReservation.Id);
                            if (checkedInGuests.Count > 0)
                            {
                                response.Status = -13;
                                response.Message = TranslationManager.Translate("hotel_arrival_cannot_change_reservation_has_active_visitors",
                                                            "The time of arrival cannot be changed because the reservation contains checked-in guests",
                                                            GetUsersLanguage());

                                return response;
                            }
                        }


                        bool timeModified = false;
                        // The comparison must happen before the fields are overwritten below;
                        // afterwards old and new values would be equal.
                        if (hotelReservation.TimeIn != request.TimeIn || hotelReservation.TimeOut != request.TimeOut)
                        {
                            timeModified = true;
                        }

                        hotelReservation.TimeIn = request.TimeIn;
                        hotelReservation.TimeOut = request.TimeOut;
                        hotelReservation.GuestType = request.GuestType;
                        hotelReservation.Firstname = request.Firstname;
                        hotelReservation.Lastname = request.Lastname;
                        hotelReservation.NumberOfRooms = request.NumberOfRooms;
                        hotelReservation.NumberOfAdults = request.NumberOfAdults;
                        // Status and the reservation's guests are not changed by this header
                        // update.
                        hotelReservation.NumberOfChildren = request.NumberOfChildren;

                        // The header is saved before the room rows change, so the rows are
                        // rewritten for an already updated reservation.
                        HotelReservationMap.Update(hotelReservation);

                        // Remove rooms that are not in the list anymore
                        var existingRooms = HotelReservationRepository.GetReservationRooms(hotelReservation.Id);
                        // Rows for rooms that were dropped are deleted first. The list is then
                        // reloaded so that only rooms still missing are inserted, with no
                        // duplicate rows.
                        foreach (var exRoom in existingRooms)
                        {
                            if (!request.ReservedRoomId.Contains(exRoom.RoomId))
                            {
                                HotelReservationRoomMap.Delete(exRoom);
                            }
                        }

                        // See if rooms are already connected to reservation, to avoid double entries - active and not active
                        existingRooms = HotelReservationRepository.GetReservationRooms(hotelReservation.Id);
                        List<int> existingRoomIds = existingRooms.Select(er => er.RoomId).Distinct().ToList();

                        foreach (var roomId in request.ReservedRoomId)
                        {
                            // Add new rooms
                            if (!existingRoomIds.Contains(roomId))
                            {
                                HotelReservationRoom newReservationRoom = new HotelReservationRoom()
                                {
                                    ReservationId = hotelReservation.Id,
                                    RoomId = roomId
                                };

                                // Rows are inserted only for rooms that are still missing after
                                // the reload, so repeating the same list creates no duplicate
                                // rows.
                                HotelReservationRoomMap.Insert(newReservationRoom);
                            }
                        }

                        if (timeModified)
                        {
                            // Guest times follow the reservation only when arrival or departure
                            // changed.
                            HotelReservationRepository.UpdateHotelReservationGuestsData(hotelReservation.Id, request.TimeIn, request.TimeOut);
                        }

                        response.SingleReservation = hotelReservation;
                        // Success sets a Message but leaves Status at its default.
                        response.Message = "Hotel reservation successfully edited !";

                        SaveTraceMessage(ServiceIds.HOTEL_EDIT_RESERVATION, TraceAction.MODIFY, typeof(HotelReservation), hotelReservation.Id, "Edited hotel reservation");
                    }
                    else
                    {
                        response.Status = -3;
                        response.Message = "Reservation not found in database";
                    }
                }
                else
                {
                    response.Status = -2;
                    response.Message = "Reservation ID was not set";
                }

                return response;
            }
        }

        /// <summary>
        /// reservationId 0 means a new reservation, so every existing booking on the room
        /// conflicts. An edit ignores its own bookings.
        /// </summary>
        private bool CheckRooms(HotelReservationResponse response, HotelReservationRequest request, int reservationId = 0)
        {
            // For example, NumberOfRooms 2 with 3 selected room ids fails.
            if (request.NumberOfRooms != request.ReservedRoomId.Count)
            {
                // Status -11 stops the check before any room query is made.
                response.Status = -11;
                response.Message = TranslationManager.Translate("hotel_number_of_rooms_mismatch", "The number of rooms selected does not match the number of rooms on the reservation", GetUsersLanguage());
                return false;
            }

            foreach (var hotelRoomSelected in request.ReservedRoomId)
            {
                // Each selected room is queried for bookings overlapping the requested TimeIn to
                // TimeOut.
                var hotelReservationsOnRooms = HotelReservationRepository.GetReservationsOnRoom(hotelRoomSelected, request.TimeIn, request.TimeOut);

                // need to handle where reservationId == request ReservationId; remaining gueste wont count as reservation
                foreach (var hrr in hotelReservationsOnRooms)
                {
                    // For example, when editing reservation 5, rows with ReservationId 5 are
                    // ignored and a row from reservation 6 refuses the request. For a new
                    // reservation (id 0), any row refuses it.
                    if (hrr.ReservationId != reservationId)
                    {
                        // Room is already reserved
                        HotelRoom room = HotelRoomRepository.GetHotelRoomById(hrr.RoomId);

                        response.Status = -10;
                        // Only the first conflicting room is named, because the method returns at
                        // once.
                        response.Message = TranslationManager.Translate("hotel_unavailable_rooms_in_selected_period", "Unavailable rooms in selected period", GetUsersLanguage()) + ": " + room.Name;

                        return false;
                    }

                }

            }

            return true;
        }

        /// <summary>
        /// Gathers every card of the reservation's checked-in and booked guests. It fails if any
        /// other visitor or reservation guest in the new period holds one of them.
        /// </summary>
        private bool CheckReservationGuestAccesses(HotelReservationResponse response, HotelReservationRequest request, int reservationId = 0)
        {
            // The reservation's own cards are collected, and the ids of its own visitors and
            // guests are kept so that the scans below skip them.
            List<string> reservationCards = new List<string>();
            List<int> activeGuestReservationIds = new List<int>();
            List<int> resGuestIds = new List<int>();

            var reservation = HotelReservationRepository.GetHotelReservationById(reservationId);

            var activeGuests = HotelReservationRepository.GetHotelReservationActiveVisitors(reservationId);
            var resGuests = HotelReservationRepository.GetReservationGuests(reservationId);

            // Cards of the reservation's checked-in visitors are gathered first.
            foreach (var ag in activeGuests)
            {
                var avCards = HotelGuestRepository.GetAllCardsForGuest(ag.Id);
                reservationCards.AddRange(avCards.Select(vc => vc.Card).ToList());
            }

            // Then the cards of its booked guests are added, so a number is protected whether it
            // sits on a visitor or on a guest record.
            foreach (var rg in resGuests)
            {
                var rgCards = HotelReservationRepository.GetGuestCardsForReservationUser(rg.Id);
                reservationCards.AddRange(rgCards.Select(gc => gc.Card).ToList());
            }

            activeGuestReservationIds.AddRange(activeGuests.Select(av => av.Id).ToList());
            resGuestIds.AddRange(resGuests.Select(rg => rg.Id).ToList());

            // check cards for other guests in period
            var allActiveGuests = HotelGuestRepository.GetActiveVisitorsForPeriod(request.TimeIn, request.TimeOut, false);

            foreach (var av in allActiveGuests)
            {
                // The reservation's own visitors are skipped so that they cannot clash with their
                // own cards.
                if (activeGuestReservationIds.Contains(av.Id))
                    continue;

                var avCards = HotelGuestRepository.GetAllCardsForGuest(av.Id);

                foreach (var card in avCards)
                {
                    if (reservationCards.Contains(card.Card))
                    {
                        // The holder shown is "<reservation name> - <guest name>". A visitor
                        // without a reservation gives a null resForGuest and an empty first part.
                        HotelReservation resForGuest = HotelReservationRepository.GetHotelReservationById(av.ReservationId);

                        response.Status = -12;
                        response.ClientMessage = new List<MessageToTranslate>();

                        response.AddMessagePart(new MessageToTranslate("mm_card", false));
                        response.AddMessagePart(new MessageToTranslate(card.Card, true));
                        response.AddMessagePart(new MessageToTranslate("csm_is_already_used_by", false));
                        response.AddMessagePart(new MessageToTranslate(resForGuest?.Firstname + " - " + av.LastAndFirstName, true));

                        return false;
                    }
                }
            }

            // Booked but not yet checked-in guests of other reservations in the new period are
            // checked as well.
            var resGuestsInPeriod = HotelReservationRepository.GetHotelReservationGuestsForPeriod(request.TimeIn, request.TimeOut);

            foreach (var rg in resGuestsInPeriod)
            {
                // The reservation's own guests are skipped in the same way as its visitors above.
                if (resGuestIds.Contains(rg.Id))
                    continue;

                var rgCards = HotelReservationRepository.GetGuestCardsForReservationUser(rg.Id);

                foreach (var card in rgCards)
                {
                    if (reservationCards.Contains(card.Card))
                    {
                        HotelReservation resForGuest = HotelReservationRepository.GetHotelReservationById(rg.ReservationId);

                        response.Status = -12;
                        response.ClientMessage = new List<MessageToTranslate>();

                        response.AddMessagePart(new MessageToTranslate("mm_card", false));
                        response.AddMessagePart(new MessageToTranslate(card.Card, true));
                        response.AddMessagePart(new MessageToTranslate("csm_is_already_used_by", false));
                        response.AddMessagePart(new MessageToTranslate(resForGuest?.Firstname + " - " + rg.LastAndFirstName, true));

                        return false;
                    }
                }
            }

            // No clash in either list lets the edit continue.
            return true;
        }

        /// <summary>
        /// Delete whole hotel reservation
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public HotelReservationResponse DeleteHotelReservation(HotelReservationRequest request)
        {
            using (LockManager.Locker.WriteLock())
            {
                HotelReservationResponse response = new HotelReservationResponse();

                // hr is read without a null check, so ReservationId must belong to an existing
                // reservation.
                HotelReservation hr = HotelReservationRepository.GetHotelReservationById(request.ReservationId);

                // Only reservations still in Created status can be deleted.
                if (hr.Status == ReservationStatus.Created)
                {
                    HotelReservationRepository.DeleteHotelReservation(request.ReservationId);

                    // Guests are read after the reservation delete and then removed with their
                    // cards and services one by one.
                    var resGuests = HotelReservationRepository.GetReservationGuests(request.ReservationId);

                    // Each guest's cards and services are removed before the guest record itself.
                    foreach (var resGuest in resGuests)
                    {
                        foreach (var cards in resGuest.GuestCards)
                        {
                            HotelReservationRepository.RemoveHotelReservationGuestCardById(cards.Id);
                        }

                        foreach (var gs in resGuest.GuestAdditionalServices)
                        {
                            HotelReservationRepository.RemoveHotelReservationGuestServiceById(gs.Id);
                        }

                        HotelReservationRepository.RemoveHotelReservationGuestById(resGuest.Id);
                    }

                    // The trace is written only when the delete went ahead.
                    SaveTraceMessage(ServiceIds.HOTEL_REMOVE_RESERVATION, TraceAction.DELETE, typeof(HotelReservation), request.ReservationId);
                }
                else
                {
                    // Any status other than Created refuses with -9.
                    response.Status = -9;
                    response.Message = TranslationManager.Translate("hotel_active_reservation_cannot_be_deleted", "A reservation with active guests cannot be deleted !", GetUsersLanguage());
                }

                return response;
            }
        }

        /// <summary>
        /// Add or Edit hotel guest for reservation
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public HotelReservationResponse AddEditHotelReservationGuest(HotelReservationRequest request)
        {
            using (LockManager.Locker.WriteLock())
            {
                HotelReservationResponse response = new HotelReservationResponse();

                // A zero ReservationId is refused before any guest is touched.
                if (request.ReservationId == 0)
                {
                    response.Status = -2;
                    response.Message = "Reservation ID was not set";

                    return response;
                }
                else
                {

                    // Each guest is saved before its cards are checked. A card conflict therefore
                    // returns with that guest already saved but its cards unchanged.
                    foreach (var guest in request.ReservationGuests)
                    {
                        bool isAdded = false;
                        HotelReservationGuest hrg;

                        // The trace action follows the branch: MODIFY for an existing guest and
                        // ADD for a new one.
                        var traceType = TraceAction.MODIFY;

                        if (guest.Id > 0)
                        {
                            //edit
                           hrg = HotelReservationRepository.GetHotelReservationGuestById(guest.Id);
                        }
                        else
                        {
                            // A new guest is tied to the request's ReservationId, whatever
                            // ReservationId the guest object in the request carries.
                            hrg = new HotelReservationGuest()
                            {
                                ReservationId = request.ReservationId
                            };

                            isAdded = true;

                            traceType = TraceAction.ADD;
                        }


                        // All guest fields are overwritten from the request, including
                        // HotelRoomId, which CheckInReservationGuest later requires to be
                        // non-zero.
                        hrg.TimeIn = guest.TimeIn;
                        hrg.TimeOut = guest.TimeOut;
                        hrg.Firstname = guest.Firstname;
                        hrg.Lastname = guest.Lastname;
                        hrg.Company = guest.Company;
                        hrg.Email = guest.Email;
                        hrg.Phone = guest.Phone;
                        hrg.Address = guest.Address;
                        hrg.City = guest.City;
                        hrg.PostalCode = guest.PostalCode;
                        hrg.Country = guest.Country;
                        hrg.Document = guest.Document;
                        hrg.DocumentNumber = guest.DocumentNumber;
                        hrg.Comment = guest.Comment;
                        hrg.HotelRoomId = guest.HotelRoomId;

                        // Saving must fill hrg.Id for a new guest, because the card and service
                        // records below use it.
                        HotelReservationRepository.SaveHotelReservationGuest(hrg);

                        var addedId = hrg.Id;

                        // Empty numbers are skipped in the check. A null number is checked as it
                        // stands, while a null Auto card is replaced by a generated one only
                        // further down.
                        foreach (var card in guest.GuestCards)
                        {
                            if (card.Card != "")
                            {
                                // The guest is passed as owner, so its stored cards do not
                                // conflict with themselves.
                                if (!isCardAvailableInPeriod(card.Card, guest.TimeIn, guest.TimeOut, null, hrg, out string name))
                                {
                                    response.Status = -2;
                                    response.ClientMessage = new List<MessageToTranslate>();

                                    response.AddMessagePart(new MessageToTranslate("mm_card", false));
                                    response.AddMessagePart(new MessageToTranslate(card.Card, true));
                                    response.AddMessagePart(new MessageToTranslate("csm_is_already_used_by", false));
                                    response.AddMessagePart(new MessageToTranslate(name, true));

                                    return response;
                                }
                            }

                        }

                        List<int> cardsToRemoveIds = new List<int>();
                        List<int> guestServsToRemoveIds = new List<int>();
                        // For a new guest existingServices stays empty, so every requested service
                        // is treated as new below.
                        List<HotelReservationGuestService> existingServices = new List<HotelReservationGuestService>();


                        // Removal sets are worked out only for existing guests. They are applied
                        // after the additions, so a card kept by number is not deleted.
                        if (!isAdded)
                        {
                            var requestCardNumbers = guest.GuestCards.Select(cards => cards.Card).ToList();
                            var existingCards = HotelReservationRepository.GetGuestCardsForReservationUser(addedId);

                            foreach (var existingCard in existingCards)
                            {
                                if (!requestCardNumbers.Contains(existingCard.Card))
                                {
                                    cardsToRemoveIds.Add(existingCard.Id);
                                }
                            }

                            // Services are identified by their Type and ObjectId pair, not by
                            // record id.
                            existingServices = HotelReservationRepository.GetGuestServicesForReservationUser(addedId);

                            foreach (var existingService in existingServices)
                            {
                                // An existing service with no request entry of the same Type and
                                // ObjectId is queued for removal.
                                var currentService = guest.GuestAdditionalServices
                                                            .FirstOrDefault(gas => gas.Type == existingService.Type
                                                                                    && gas.ObjectId == existingService.ObjectId);

                                if (currentService == null)
                                {
                                    guestServsToRemoveIds.Add(existingService.Id);
                                }
                            }
                        }

                        foreach (var card in guest.GuestCards)
                        {
                            // New Card! when Id == 0
                            // Not here Card.Card == "" to cover the guest without card scenario
                            if (card.Id == 0)
                            {
                                // A new auto card sent with a null number gets a generated virtual
                                // card, and an empty number means no card. Cards with an id are
                                // treated as existing and are left as they are.
                                if (card.CardType == GuestCardTypes.Auto && card.Card == null)
                                {
                                    // The generated number is written back into the request card
                                    // before the record is built from it.
                                    card.Card = HotelGuestRepository.GenerateHotelGuestVirtualCard();
                                }
                                else if (card.Card == "")
                                {
                                    continue;
                                }
                                HotelReservationGuestCards newGuestCard = new HotelReservationGuestCards
                                {
                                    HotelReservationGuestId = addedId,
                                    CardType = card.CardType,
                                    Card = card.Card
                                };

                                // Only cards with Id 0 are written. Cards sent with an id are left
                                // as they are, and an id-carrying card missing by number from the
                                // request was queued for removal above.
                                HotelReservationRepository.AddHotelReservationGuestCard(newGuestCard);
                            }

                        }

                        foreach (var service in guest.GuestAdditionalServices)
                        {
                            var existingService = existingServices
                                                        .FirstOrDefault(gas => gas.Type == service.Type
                                                                                && gas.ObjectId == service.ObjectId);

                            // A requested service is added only when no stored service has the
                            // same Type and ObjectId, so resending the list adds nothing twice.
                            if (existingService == null)
                            {
                                // This is new service - add
                                HotelReservationGuestService newGuestService = new HotelReservationGuestService
                                {
                                    ReservationGuestId = addedId,
                                    Type = service.Type,
                                    ObjectId = service.ObjectId
                                };

                                HotelReservationRepository.AddHotelReservationGuestService(newGuestService);

                            }
                        }

                        // Removals run last, after all additions for this guest.
                        foreach (var cardId in cardsToRemoveIds)
                        {
                            HotelReservationRepository.RemoveHotelReservationGuestCardById(cardId);
                        }

                        foreach (var guestServId in guestServsToRemoveIds)
                        {
                            HotelReservationRepository.RemoveHotelReservationGuestServiceById(guestServId);
                        }

                        string sendMail = CodeksConfigManager.HotelEmailSendingMode;

                        // E-mail is handled per guest inside the loop and passes the
                        // HotelReservationGuest type.
                        if (sendMail.Equals("Manual") && request.ManualSendMail && addedId > 0)
                        {
                            HotelGuestRepository.BuildGuestCodeEmail(addedId, typeof(HotelReservationGuest));
                        }

                        // One trace per guest, typed as a duration with the guest's own times.
                        SaveTraceMessage(ServiceIds.HOTEL_ADD_EDIT_RESERVATION_GUEST, traceType, typeof(HotelReservationGuest), hrg.Id,
                                        "Edited hotel reservation guest", ServiceTraceTypes.Duration, hrg.TimeIn, hrg.TimeOut);
                    }

                    // When a checked-in visitor is also given, it is updated from the
                    // request-level fields, and the reservation guest is then synced from it.
                    if (request.ActiveVisitorId > 0)
                    {
                        DateTime now = DateTime.Now;

                        // The visitor is read without a null check, so the id must belong to an
                        // existing visitor.
                        var visitor = AddonFrontDeskRepository.GetActiveVisitor(request.ActiveVisitorId);

                        // The marker captures the visitor before the update, so the old and new
                        // controller sets are both refreshed.
                        var controllerMarker = new ActiveVisitorsControllerMarker(visitor, now);

                        // These values come from the request's top-level fields, not from any
                        // entry in ReservationGuests.
                        visitor.Firstname = request.Firstname;
                        visitor.Lastname = request.Lastname;
                        visitor.Company = request.Company;
                        visitor.Email = request.Email;
                        visitor.Phone = request.Phone;
                        visitor.Address = request.Address;
                        visitor.City = request.City;
                        visitor.PostCode = request.PostCode;
                        visitor.Country = request.Country;
                        visitor.TimeIn = request.TimeIn;
                        visitor.TimeOut = request.TimeOut;
                        visitor.Document = request.Document;
                        visitor.DocumentNumber = request.DocumentNumber;
                        visitor.LastChange = now;
                        visitor.Comments = request.Comment;

                        // The visitor's own fields are saved before its cards and services change.
                        ActiveVisitorMap.Update(visitor);

                        // additional cards  
                        var lastCardSet = visitor.GuestAddititonalCards;
                        // lastCardSet and lastServiceSet refer to the visitor's own lists, not to
                        // copies.
                        var lastServiceSet = visitor.GuestAdditionalServices;

                        var newCards = request.GuestCards;
                        var newServices = request.GuestAdditionalServices;

                        // Cards are compared by number, as in EditHotelGuest.
                        var newCardNumbers = newCards.Select(nc => nc.Card).ToList();

                        // Because the sets above are the live lists, removals are only collected
                        // here and applied after the loops; removing during enumeration would
                        // throw.
                        var cardsToRemove = new List<ActiveVisitorsAdditionalCards>();

                        var servicesToRemove = new List<ActiveVisitorService>();

                        foreach (var card in lastCardSet)
                        {
                            if (!newCardNumbers.Contains(card.Card))
                            {
                                cardsToRemove.Add(card);
                            }
                        }

                        // A stored service with no request entry of the same Type and ObjectId is
                        // queued for removal.
                        foreach (var avs in lastServiceSet)
                        {
                            var matchFromRequest = newServices.FirstOrDefault(nas => nas.Type == avs.Type
                                                                                    && nas.ObjectId == avs.ObjectId);

                            if (matchFromRequest == null)
                            {
                                servicesToRemove.Add(avs);
                            }
                        }


                        // Read before the additions below, while the removals are only collected,
                        // so replacement cards are checked against the old set.
                        var newLastCardIds = lastCardSet.Select(cc => cc.Card).ToList();

                        //Adding cards with checking
                        foreach (var gc in newCards)
                        {
                            if (!newLastCardIds.Contains(gc.Card))
                            {
                                if (gc.Card == "" && (gc.CardType != GuestCardTypes.Auto || gc.Card != null))
                                    continue;

                                // Get card by type
                                string selectedCard = "";
                                switch (gc.CardType)
                                {
                                    case GuestCardTypes.Keypad:
                                    case GuestCardTypes.Card:
                                        selectedCard = gc.Card;
                                        break;
                                    case GuestCardTypes.Auto:
                                        selectedCard = HotelGuestRepository.GenerateHotelGuestVirtualCard();
                                        break;
                                }

                                // The visitor is passed as owner, so its current cards do not
                                // clash with themselves.
                                if (!isCardAvailableInPeriod(selectedCard, request.TimeIn, request.TimeOut, visitor, null, out string name))
                                {
                                    response.Status = -2;
                                    response.ClientMessage = new List<MessageToTranslate>();

                                    response.AddMessagePart(new MessageToTranslate("mm_card", false));
                                    response.AddMessagePart(new MessageToTranslate(selectedCard, true));
                                    response.AddMessagePart(new MessageToTranslate("csm_is_already_used_by", false));
                                    response.AddMessagePart(new MessageToTranslate(name, true));

                                    return response;
                                }

                                ActiveVisitorsAdditionalCards newCard = new ActiveVisitorsAdditionalCards()
                                {
                                    ActiveVisitorId = visitor.Id,
                                    CardType = gc.CardType,
                                    Card = selectedCard
                                };

                                ActiveVisitorsAdditionalCardsMap.Insert(newCard);
                                // The live list grows here, but newLastCardIds was taken before,
                                // so later entries in this loop are still compared against the old
                                // numbers.
                                visitor.GuestAddititonalCards.Add(newCard);
                            }
                        }

                        foreach (var avs in newServices)
                        {
                            var matchFromLastSet
                                = lastServiceSet.FirstOrDefault(cs => cs.Type == avs.Type
                                                                        && cs.ObjectId == avs.ObjectId);

                            // Adding to the visitor's list here means a later duplicate entry in
                            // newServices finds this new service and is not added again.
                            if (matchFromLastSet == null)
                            {
                                // This is new service - add
                                var newService = new ActiveVisitorService
                                { ActiveVisitorId = visitor.Id, Type = avs.Type, ObjectId = avs.ObjectId };

                                HotelGuestRepository.AddActiveVisitorService(newService);

                                visitor.GuestAdditionalServices.Add(newService);
                            }
                        }


                        // Queued card removals are applied only now, when no loop is enumerating
                        // the visitor's lists.
                        foreach (var avCard in cardsToRemove)
                        {
                            HotelGuestRepository.RemoveActiveVisitorAdditionalCardById(avCard.Id);
                            visitor.GuestAddititonalCards.Remove(avCard);
                        }

                        foreach (var avService in servicesToRemove)
                        {
                            HotelGuestRepository.RemoveActiveVisitorServiceById(avService.Id);
                            visitor.GuestAdditionalServices.Remove(avService);
                        }

                        string sendMail = CodeksConfigManager.HotelEmailSendingMode;

                        if (sendMail.Equals("Manual") && request.ManualSendMail && request.ActiveVisitorId > 0)
                        {
                            HotelGuestRepository.BuildGuestCodeEmail(request.ActiveVisitorId, typeof(ActiveVisitor));
                        }

                        // The reservation guest is synced from the visitor after the visitor and
                        // its cards are saved, so it receives the final state.
                        HotelGuestRepository.UpdateReservationGuestDataFromActiveVisitorData(request.ActiveVisitorId);

                        // The marker built before the update now marks controllers for both the
                        // old and the new state.
                        controllerMarker.MarkAffectedControllers();

                        // The trace is typed as HotelReservationGuest but carries the visitor's id
                        // and times.
                        SaveTraceMessage(ServiceIds.HOTEL_ADD_EDIT_RESERVATION_GUEST, TraceAction.MODIFY, typeof(HotelReservationGuest), visitor.Id,
                                        "Edited hotel reservation guest", ServiceTraceTypes.Duration, visitor.TimeIn, visitor.TimeOut);
                    }


                    // A closing trace with object id 0 is written once per call, after any
                    // per-guest traces.
                    SaveTraceMessage(ServiceIds.HOTEL_ADD_EDIT_RESERVATION_GUEST, TraceAction.MODIFY, typeof(HotelReservation), 0,
                                        "Added / edited  hotel guest");

                    return response;
                }
            }
        }

        /// <summary>
        /// Remove single hotel reservation guest
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public HotelReservationResponse RemoveHotelReservationGuest(HotelReservationRequest request)
        {
            using (LockManager.Locker.WriteLock())
            {
                HotelReservationResponse response = new HotelReservationResponse();

                // A zero id sets an error status but does not return early; the lookup then
                // normally finds no guest and nothing is removed.
                if (request.ReservationGuestId == 0)
                {
                    response.Status = -8;
                    response.Message = "Hotel guest Id cannot be set to 0";
                }

                HotelReservationGuest guestToRemove = HotelReservationRepository.GetHotelReservationGuestById(request.ReservationGuestId);

                if (guestToRemove != null)
                {
                    // Only the guest's cards are removed with it here; its services are not
                    // touched.
                    var guestCardsToDelete = HotelReservationRepository.GetGuestCardsForReservationUser(guestToRemove.Id);

                    foreach (var card in guestCardsToDelete)
                    {
                        HotelReservationRepository.RemoveHotelReservationGuestCardById(card.Id);
                    }

                    HotelReservationRepository.RemoveHotelReservationGuestById(guestToRemove.Id);

                    // The trace is written only when a guest was actually found and removed.
                    SaveTraceMessage(ServiceIds.HOTEL_REMOVE_RESERVATION_GUEST, TraceAction.DELETE, typeof(HotelReservationGuest), guestToRemove.Id);
                }

                return response;
            }
        }

        /// <summary>
        /// Check in reservation guest
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public HotelReservationResponse CheckInReservationGuest(HotelReservationRequest request)
        {
            using (LockManager.Locker.WriteLock())
            {
                HotelReservationResponse response = new HotelReservationResponse();

                if (request.ReservationGuestId == 0)
                {
                    response.Status = -2;
                    response.Message = "Reservation guest ID cannot be 0";

                    return response;
                }

                HotelReservationGuest guest = HotelReservationRepository.GetHotelReservationGuestById(request.ReservationGuestId);

                if (guest == null)
                {
                    response.Status = -4;
                    response.Message = "Reservation guest was not found";
                    return response;
                }

                // Each reservation guest can be checked in only once; a non-zero ActiveVisitorId
                // blocks any repeat.
                if (guest.ActiveVisitorId > 0)
                {
                    response.Status = -5;
                    response.Message = "The selected guest is already checked in or checked out";
                    return response;
                }

                // A guest without a room is refused, because the visitor record needs a
                // GuestRoomId.
                if (guest.HotelRoomId == 0)
                {
                    response.Status = -6;
                    response.Message = "Hotel room must be selected to successfully check-in";
                    return response;
                }

                // Cards and services are reloaded from the repository, so the copy below uses
                // stored data rather than whatever the guest object already held.
                guest.GuestCards = HotelReservationRepository.GetGuestCardsForReservationUser(guest.Id);
                guest.GuestAdditionalServices = HotelReservationRepository.GetGuestServicesForReservationUser(guest.Id);


                // For example, with a planned arrival at 14:00, a check-in at 16:00 starts the
                // stay at 16:00 and a check-in at 10:00 starts it at 14:00. Card stays empty
                // because access comes through the copied additional cards.
                DateTime now = DateTime.Now;
                
                // The stay starts at the later of the current time and the planned arrival, so an
                // early check-in keeps the booked start.
                var activeVisitor = new ActiveVisitor()
                {
                    Firstname = guest.Firstname,
                    Lastname = guest.Lastname,
                    Document = guest.Document,
                    DocumentNumber = guest.DocumentNumber,
                    Address = guest.Address,
                    City = guest.City,
                    PostCode = guest.PostalCode,
                    Country = guest.Country,
                    Company = guest.Company,
                    Comments = guest.Comment,
                    Card = "",
                    TimeIn = now > guest.TimeIn ? now : guest.TimeIn,
                    TimeOut = guest.TimeOut,
                    PresentStatus = true,
                    VisitorType = ActiveVisitorType.DayGuestForFree,
                    Email = guest.Email,
                    Phone = guest.Phone,
                    GuestRoomId = guest.HotelRoomId,
                    CardType = UserIDType.NONE,
                    LastChange = now,
                    ReservationId = guest.ReservationId
                };

                // Insert must fill activeVisitor.Id, which the copied cards and services and the
                // back-link below use.
                ActiveVisitorMap.Insert(activeVisitor);

                // Each stored guest card becomes a new visitor card with the same type and number,
                // and is also added to the in-memory visitor for the marker below.
                foreach (var card in guest.GuestCards)
                {
                    ActiveVisitorsAdditionalCards newvc = new ActiveVisitorsAdditionalCards()
                    {
                        ActiveVisitorId = activeVisitor.Id,
                        CardType = card.CardType,
                        Card = card.Card
                    };

                    ActiveVisitorsAdditionalCardsMap.Insert(newvc);

                    activeVisitor.GuestAddititonalCards.Add(newvc);
                }

                // Services are copied the same way, keeping Type and ObjectId.
                foreach (var avs in guest.GuestAdditionalServices)
                {
                    var newAVS = new ActiveVisitorService
                    { ActiveVisitorId = activeVisitor.Id, Type = avs.Type, ObjectId = avs.ObjectId };

                    HotelGuestRepository.AddActiveVisitorService(newAVS);

                    activeVisitor.GuestAdditionalServices.Add(newAVS);
                }

                // The guest is linked back to the visitor id that the insert created, which
                // enables the one-time check above.
                guest.ActiveVisitorId = activeVisitor.Id;
                // Saving the link is what makes a second check-in of this guest fail with -5.
                HotelReservationGuestMap.Update(guest);


                // Updating reservation status if whole group is checked in and/or checked out
                if (guest.ReservationId > 0)
                {
                    HotelReservation hr = HotelReservationRepository.GetHotelReservationById(guest.ReservationId);

                    if (hr != null)
                    {
                        // The reservation status is recomputed from all its guests after each
                        // check-in, check-out or reversal.
                        hr.Status = HotelReservationRepository.GetHotelReservationStatus(hr.Id);

                        HotelReservationMap.Update(hr);
                    }
                }

                // Marking all controllers affected as changed
                var avConMarker = new ActiveVisitorsControllerMarker(activeVisitor, now);
                // The marker is built after the cards and services are attached, from the visitor
                // as it now stands.
                avConMarker.MarkAffectedControllers();

                // The trace carries the visitor's effective stay times, not the guest's planned
                // ones.
                SaveTraceMessage(ServiceIds.HOTEL_CHECK_IN_RESERVATION_GUEST, TraceAction.ADD, typeof(ActiveVisitor),
                                activeVisitor.Id, "Checked in reservation guest with id: " + guest.Id,
                                ServiceTraceTypes.None, activeVisitor.TimeIn, activeVisitor.TimeOut);

                return response;
            }
        }


        /// <summary>
        /// Check out reservation guest
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public HotelReservationResponse CheckOutReservationGuest(HotelReservationRequest request)
        {
            using (LockManager.Locker.WriteLock())
            {
                HotelReservationResponse response = new HotelReservationResponse();

                if (request.ActiveVisitorId == 0)
                {
                    response.Status = -7;
                    response.Message = "ActiveVisitorId not present";
                    return response;
                }

                DateTime now = DateTime.Now;

                // Check-out only sets the visitor as not present; records and cards are kept so
                // the action can be reversed.
                var av = AddonFrontDeskRepository.GetActiveVisitor(request.ActiveVisitorId);
                // The marker is built before PresentStatus changes, from the visitor as it stood
                // at check-in.
                var controllerCollector = new ActiveVisitorsControllerMarker(av, now);

                av.PresentStatus = false;
                // Only the presence flag is written; times and cards are left as they are.
                ActiveVisitorMap.Update(av);

                // Updating reservation status if whole group is checked in and/or checked out
                if (av.ReservationId > 0)
                {
                    HotelReservation hr = HotelReservationRepository.GetHotelReservationById(av.ReservationId);

                    if (hr != null)
                    {
                        hr.Status = HotelReservationRepository.GetHotelReservationStatus(hr.Id);

                        HotelReservationMap.Update(hr);
                    }
                }

                // Controllers are marked after the status refresh so that the visitor's removed
                // presence reaches them.
                controllerCollector.MarkAffectedControllers();

                // The trace message is empty; the action and times carry the information.
                SaveTraceMessage(ServiceIds.HOTEL_CHECK_OUT_RESERVATION_GUEST, TraceAction.MODIFY, typeof(ActiveVisitor),
                            av.Id, "", ServiceTraceTypes.None, av.TimeIn, av.TimeOut);

                return response;
            }
        }


        /// <summary>
        /// Reverse reservation guest state - checkin or checkout
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public HotelReservationResponse ReverseReservationGuestState(HotelReservationRequest request)
        {
            using (LockManager.Locker.WriteLock())
            {
                HotelReservationResponse response = new HotelReservationResponse();

                if (request.ActiveVisitorId == 0)
                {
                    response.Status = -7;
                    response.Message = "ActiveVisitorId not present";
                    return response;
                }

                DateTime now = DateTime.Now;

                var av = AddonFrontDeskRepository.GetActiveVisitor(request.ActiveVisitorId);

                // The marker is built before either branch changes or deletes the visitor.
                var controllerCollector = new ActiveVisitorsControllerMarker(av, now);

                // The reservation id is saved before the visitor may be deleted, so the status
                // refresh below can still find the reservation.
                var reservationId = av.ReservationId;
                // The trace action starts as DELETE for the undo of a check-in, and is switched to
                // MODIFY when a check-out is undone.
                TraceAction traceAction = TraceAction.DELETE;

                // Reversing a present visitor undoes the check-in: the visitor is deleted and the
                // reservation guest unlinked so it can check in again. Reversing a checked-out
                // visitor marks it present again.
                if (av.PresentStatus)
                {
                    var reservationGuest = HotelReservationRepository.GetReservationGuestByActiveVisitorId(av.Id);

                    if (reservationGuest != null)
                    {
                        // Clearing ActiveVisitorId lifts the one-time guard in
                        // CheckInReservationGuest, so the same guest can be checked in again.
                        reservationGuest.ActiveVisitorId = 0;
                        HotelReservationGuestMap.Update(reservationGuest);
                    }

                    HotelGuestRepository.RemoveHotelVisitor(av);
                }
                else
                {
                    // Undoing a check-out reuses the same record, with its times and cards kept.
                    av.PresentStatus = true;
                    traceAction = TraceAction.MODIFY;

                    ActiveVisitorMap.Update(av);
                }

                // Updating reservation status if whole group is checked in and/or checked out
                if (reservationId > 0)
                {
                    HotelReservation hr = HotelReservationRepository.GetHotelReservationById(reservationId);

                    if (hr != null)
                    {
                        // The status is recomputed from the remaining guests after either kind of
                        // reversal.
                        hr.Status = HotelReservationRepository.GetHotelReservationStatus(reservationId);

                        HotelReservationMap.Update(hr);
                    }
                }

                controllerCollector.MarkAffectedControllers();

                SaveTraceMessage(ServiceIds.HOTEL_REVERT_RESERVATION_STATE, traceAction, typeof(ActiveVisitor), av.Id);

                return response;
            }
        }

        // Additional configs

        /// <summary>
        /// Get all hotel additional services 
        /// </summary>
        /// <returns></returns>
        public HotelReservationResponse GetHotelAdditionalServices()
        {
            // This method uses a plain read lock, unlike the upgradable read locks of the other
            // queries. It writes no trace.
            using (LockManager.Locker.ReadLock())
            {
                HotelReservationResponse response = new HotelReservationResponse();

                // The places offered as extra services come from the hotel room repository.
                var places = HotelRoomRepository.GetHotelAdditionalServicePlaces();

                foreach (var p in places)
                {
                    // Each place becomes a ConnectedPlace service with the place id as ObjectId.
                    // These Type and ObjectId pairs are what guest services are matched on when
                    // they are edited.
                    response.HotelAdditionalServices.Add(new HotelAdditionalService()
                    {
                        Name = p.Name,
                        Type = HotelAdditionalServiceType.ConnectedPlace,
                        ObjectId = p.Id
                    });
                }

                return response;
            }
        }

        // Reports

        /// <summary>
        /// Get Hotel Report Data
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public HotelReportResponse GetHotelReportData(HotelReportFilters request)
        {
            using (LockManager.Locker.UpgradableReadLock())
            {
                HotelReportResponse response = new HotelReportResponse();

                List<HotelReservation> reservations = new List<HotelReservation>();
                List<HotelRoom> hotelRooms = new List<HotelRoom>();

                // reportType is only used to label the trace; it stays null for a report type with
                // no case here.
                Type reportType = null;

                switch (request.ReportType)
                {
                    case HotelReportType.HotelVisitors:

                        // The visitors report takes the whole filter object, so its date handling
                        // is left to the repository.
                        response.DisplayData = HotelReportsRepository.GetActiveAndReservationGuestDataForPeriod(request);
                        reportType = typeof(Application.Reports.Hotel.HotelVisitorsReport);

                        break;

                    case HotelReportType.ReservationsList:

                        // DateFrom and DateTo must be set for these report types; .Value throws on
                        // null.
                        reservations = HotelReservationRepository.GetHotelReservations(request.DateFrom.Value, request.DateTo.Value);

                        foreach (var res in reservations)
                        {
                            // NumberOfRooms is the count of reserved room rows, not the
                            // reservation's stored NumberOfRooms field.
                            ReportDisplayData rdd = new ReportDisplayData()
                            {
                                ReservationType = (int)res.GuestType,
                                ReservationName = res.Firstname,
                                TimeIn = res.TimeIn,
                                TimeOut = res.TimeOut,
                                NumberOfRooms = res.ReservedRooms.Count,
                                NumberOfAdults = res.NumberOfAdults,
                                NumberOfChildren = res.NumberOfChildren
                            };

                            response.DisplayData.Add(rdd);
                        }

                        reportType = typeof(Application.Reports.Hotel.HotelReservationsReport);

                        break;

                    case HotelReportType.RoomsByReservation:

                        // One display row is made for each reserved room of each reservation in
                        // the period.
                        reservations = HotelReservationRepository.GetHotelReservations(request.DateFrom.Value, request.DateTo.Value);

                        hotelRooms = HotelRoomRepository.GetAllHotelRooms();

                        foreach (var res in reservations)
                        {
                            foreach (var hrr in res.ReservedRooms)
                            {
                                HotelRoom room = hotelRooms.FirstOrDefault(ar => ar.Id == hrr.RoomId);

                                // A room id missing from the room list shows the translated error
                                // text instead of a name.
                                string roomName = room != null ? room.Name : TranslationManager.Translate("mm_error", "Error");

                                ReportDisplayData rdd = new ReportDisplayData()
                                {
                                    RoomName = roomName,
                                    ReservationType = (int)res.GuestType,
                                    ReservationName = res.Firstname,
                                    TimeIn = res.TimeIn,
                                    TimeOut = res.TimeOut
                                };

                                response.DisplayData.Add(rdd);
                            }
                        }

                        reportType = typeof(Application.Reports.Hotel.HotelRoomsByReservations);

                        break;

                    case HotelReportType.ReservationsByRooms:

                        DateTime from = request.DateFrom.Value;
                        // This report always covers eight days from DateFrom and ignores DateTo.
                        DateTime to = from.AddDays(8);


                        // For example, a DateFrom at midnight on day 1 fetches reservations up to
                        // midnight on day 9.
                        reservations = HotelReservationRepository.GetHotelReservations(from, to);

                        foreach (var res in reservations)
                        {
                            foreach (var rList in res.ReservedRooms)
                            {
                                // Rows carry the room id rather than a name; the report groups by
                                // that id.
                                ReportDisplayData rdd = new ReportDisplayData()
                                {
                                    ReservationName = res.Firstname,
                                    TimeIn = res.TimeIn,
                                    TimeOut = res.TimeOut,
                                    RoomId = rList.RoomId
                                };

                                response.DisplayData.Add(rdd);
                            }
                        }

                        // Sorted by room and then by arrival, so each room's bookings read in
                        // order.
                        response.DisplayData = response.DisplayData.OrderBy(dd => dd.RoomId)
                                                                .ThenBy(dd => dd.TimeIn)
                                                                .ToList();

                        reportType = typeof(Application.Reports.Hotel.HotelReservationsByRooms);

                        break;
                }

                // A report type without a case here, such as RoomStatus, returns empty DisplayData
                // and traces a null type.
                SaveTraceMessage(ServiceIds.HOTEL_GET_REPORT_DATA, TraceAction.READ, reportType);

                return response;
            }
        }

        /// <summary>
        /// Generate Hotel Report
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public HotelReportResponse GenerateHotelReport(HotelReportFilters request)
        {
            using (LockManager.Locker.UpgradableReadLock())
            {
                HotelReportResponse response = new HotelReportResponse();

                string generatedReportFile = string.Empty;
                Type reportType = null;

                // Each case builds its report class with ReportCreator and keeps the generated
                // file path. RoomStatus calls Generate, and the other types call GenerateReport.
                switch (request.ReportType)
                {
                    case HotelReportType.HotelVisitors:

                        Application.Reports.Hotel.HotelVisitorsReport activeGuestsReport
                            = new Application.Reports.Hotel.HotelVisitorsReport(ReportCreator);

                        generatedReportFile = activeGuestsReport.GenerateReport(request);

                        reportType = typeof(Application.Reports.Hotel.HotelVisitorsReport);

                        break;

                    case HotelReportType.RoomStatus:

                        Application.Reports.Hotel.RoomStatusReport roomStatusReport
                            = new Application.Reports.Hotel.RoomStatusReport(ReportCreator);

                        generatedReportFile = roomStatusReport.Generate(request);

                        reportType = typeof(Application.Reports.Hotel.RoomStatusReport);

                        break;

                    case HotelReportType.ReservationsList:

                        Application.Reports.Hotel.HotelReservationsReport reservationsReport
                            = new Application.Reports.Hotel.HotelReservationsReport(ReportCreator);

                        generatedReportFile = reservationsReport.GenerateReport(request);

                        reportType = typeof(Application.Reports.Hotel.HotelReservationsReport);

                        break;

                    case HotelReportType.RoomsByReservation:

                        Application.Reports.Hotel.HotelRoomsByReservations roomsByReservationsReport
                            = new Application.Reports.Hotel.HotelRoomsByReservations(ReportCreator);

                        generatedReportFile = roomsByReservationsReport.GenerateReport(request);

                        reportType = typeof(Application.Reports.Hotel.HotelRoomsByReservations);

                        break;

                    case HotelReportType.ReservationsByRooms:

                        Application.Reports.Hotel.HotelReservationsByRooms reservationsByRoomsReport
                            = new Application.Reports.Hotel.HotelReservationsByRooms(ReportCreator);

                        generatedReportFile = reservationsByRoomsReport.GenerateReport(request);

                        reportType = typeof(Application.Reports.Hotel.HotelReservationsByRooms);
                        break;
                }

                // The trace carries the generated path, which stays empty when no case matched.
                SaveTraceMessage(ServiceIds.HOTEL_GENERATE_REPORT, TraceAction.ADD, reportType, 0, "Generated report: " + generatedReportFile);

                // The path is returned with forward slashes for the client. The URL joins the
                // reports folder with the raw path.
                response.Filename = generatedReportFile.Replace(System.IO.Path.DirectorySeparatorChar, '/');
                response.url = CodeksConfigManager.GeneratedReportsFolder + generatedReportFile;

                response.Message = "ReportGenerated";
                // Status 0 and "ReportGenerated" are set in every case, including one where no
                // report type matched and the path is empty.
                response.Status = 0;

                return response;
            }

        }

    }


}
