/*
 * Keeps a hotel guest's access cards, door state, guest status and reservation status in step as
 * the guest checks in and out through the tag readers. UpdateAllGuestActiveVisitorCards compares
 * the cards the caller asks for with the cards the readers already hold and with the stored card
 * rows. It deletes stale rows, saves new ones and sends the final list to the controllers.
 * EntryProcedure and ExitProcedure wrap the visitor entry and exit calls with door opening and
 * closing and domotic events, and ExitProcedure uses SetGuestStatus to classify the departure.
 * CompleteReservation closes every guest and reserved room of a reservation at once, then
 * recomputes the reservation's status.
 */
using GemBox.Spreadsheet;
using Fentevo.DAL;
using Fentevo.Domain;
using Fentevo.Domain.Shared;
using Fentevo.FentevoLib;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Translations;
using Fentevo.Models;
using Fentevo.Application.Reports;
using PelmeRia;
using System.Data.Common;

namespace Fentevo.Application.Repositories.Hotel;

public partial class HotelGuestRepository
{
    /// <summary>
    /// Returns false and fills message at the first failure: a controller tag-count check, a reader
    /// card owned by someone else, or a failed push to the controllers. Card lists are reconciled
    /// only by CardNumber. Any card either requested in additionalCards or known to the readers is
    /// kept, and any other stored row is deleted.
    /// </summary>
    public static bool UpdateAllGuestActiveVisitorCards(HotelReservationGuest guest, ActiveVisitor activeVisitor, List<ActiveVisitorsAdditionalCards> additionalCards, out string message)
    {
        message = string.Empty;
        // Each controller address from the "Address" parameters must pass its tag-count check
        // before anything is read or written, and the message comes from that check.
        List<ControllerParameter> controllerParameters = ControllerParametersRepository.GetByKeywords([
            "Address",
        ]);
        foreach (ControllerParameter cp in controllerParameters)
        {
            if (!RadPullUnitRepository.CheckTagsCountForAllController(cp.Value, out message)) return false;
        }

        // With no "Tag" reader parameters the reader side is skipped: hotelCards stays empty, only
        // additionalCards decides what is kept, and nothing is sent to the controllers at the end.
        List<ReaderParameter> readerParameters = ReaderParametersRepository.GetByKeywords(["Tag"]);
        List<HotelCard> hotelCards;

        if (readerParameters.Count == 0)
        {
            hotelCards = new List<HotelCard>();
        }
        else
        {
            hotelCards = HotelCardRepository.GetAllCardsForReaders(readerParameters.Select(x => x.Value).ToList(), CardType.Default);
            // Every card found on the readers must belong to this reservation or to this active
            // visitor, otherwise nothing is changed.
            if (hotelCards.Any(x => x.UserId != activeVisitor.ReservationId &&
                                    x.UserId != activeVisitor.Id))
            {
                message = Translate("mm_error");
                return false;
            }
            // Remove cards not in use that are assigned to the reservation
            var cardsToRemove = hotelCards.Where(x => !x.isInUse && x.UserId == activeVisitor.ReservationId);
            // These cards are deleted from the reader database but stay in hotelCards, so their
            // identifiers still go into cardNumbers below.
            foreach (HotelCard card in cardsToRemove)
            {
                new RadPullDb().DeleteCard(card.Identifier);
            }
        }
        List<long> cardNumbers = hotelCards.Select(x => x.Identifier).ToList();

        // The copy holds the same objects as additionalCards, so the ActiveVisitorId and Id set
        // below also change the caller's objects.
        List<ActiveVisitorsAdditionalCards> additionalCardsToAdd = new List<ActiveVisitorsAdditionalCards>(additionalCards);

        List<ActiveVisitorsAdditionalCards> dbAdditionalCards = ActiveVisitorsAdditionalCardsRepository.GetActiveVisitorAdditionalCards(activeVisitor.Id);

        // A stored row survives when its number is requested or known to the readers, and then it
        // is struck from the add list so that it is not saved twice.
        foreach (ActiveVisitorsAdditionalCards card in dbAdditionalCards)
        {
            if (!additionalCards.Select(x => x.CardNumber).Contains(card.CardNumber) && !cardNumbers.Contains(card.CardNumber))
            {
                ActiveVisitorsAdditionalCardsRepository.Delete(card);
            }
            else
            {
                // If the number came only from the readers, FirstOrDefault yields null and Remove
                // just returns false.
                additionalCardsToAdd.Remove(additionalCardsToAdd.FirstOrDefault(x => x.CardNumber == card.CardNumber));
            }
        }
        foreach (ActiveVisitorsAdditionalCards card in additionalCardsToAdd)
        {
            card.ActiveVisitorId = activeVisitor.Id;
            card.Id = 0;
            ActiveVisitorsAdditionalCardsRepository.Save(card);
        }

        List<HotelReservationGuestCards> guestCards = HotelReservationGuestCardsRepository.GetReservationGuestsCardsByGuestId(guest.Id);
        // Guest card rows are built only from the requested additional cards. Reader card numbers
        // only protect existing rows from deletion and never create new ones.
        List<HotelReservationGuestCards> guestCardsToAdd = additionalCards.Select(x => new HotelReservationGuestCards { CardNumber = x.CardNumber }).ToList();
        foreach (HotelReservationGuestCards card in guestCards)
        {
            if (!additionalCards.Select(x => x.CardNumber).Contains(card.CardNumber) && !cardNumbers.Contains(card.CardNumber))
            {
                HotelReservationGuestCardsRepository.Delete(card);
            }
            else
            {
                guestCardsToAdd.Remove(guestCardsToAdd.FirstOrDefault(x => x.CardNumber == card.CardNumber));
            }
        }
        foreach (HotelReservationGuestCards card in guestCardsToAdd)
        {
            card.ReservationGuestId = guest.Id;
            card.Id = 0;
            HotelReservationGuestCardsRepository.Save(card);
        }

        // The controllers are updated last, so a false return here comes after all the card rows
        // above have already been deleted and saved.
        if (readerParameters.Count > 0)
        {
            if (!SignalRManager.UpdateCardsForUser(activeVisitor.ReservationId, cardNumbers, activeVisitor.Id))
            {
                message = Translate("m_internal_error");
                return false;
            }
        }

        return true;
    }


    /// <summary>
    /// Returns the new ActiveVisitor, or null when a step fails. Of these failures, only the
    /// door-open failure records anything on the guest: it saves the status DeniedPermission. The
    /// visitor-entry and visitor-list failures return null without touching the guest.
    /// </summary>
    public static ActiveVisitor EntryProcedure(HotelReservationGuest guest, string tagNumber, DateTime entryTime, IHotelGuest is_guest, bool additionalGuest = false)
    {
        UserRepository.SetAndCacheGuestUsernameAndPassword(guest.ActiveVisitorId, guest, out string username, out string password);

        if (!DoorManager.OpenDoorsPermanently(entryTime))
        {
            guest.Status = GuestReservationStatuses.DeniedPermission;
            HotelReservationGuestRepository.Save(ref guest);
            return null;
        }

        // The entry is recorded under HOTEL_VISITOR_ID, which is the id that
        // GetAllActiveHotelVisitors filters on when onlyGuests is set.
        if (!Visitor.EntryTotalLocalFromKeyboard(tagNumber, entryTime, out ActiveVisitor activeVisitor, out _, ActiveVisitorRepository.HOTEL_VISITOR_ID))
        {
            return null;
        }

        if (!VisitorListRepository.VisitorEnterNotInListFromLocation(activeVisitor))
        {
            return null;
        }

        // Both check-in events fire, one after the other, only after the visitor has entered
        // successfully.
        DoDomotic(DomoticManager.Event.CheckInHotel);
        DoDomotic(DomoticManager.Event.HotelGuestCheckin);

        return activeVisitor;
    }

    /// <summary>
    /// Doors are closed for the whole exit and then reopened in the finally block, so they reopen
    /// even if a step throws. If closing fails, the method returns at once and nothing is changed.
    /// </summary>
    public static void ExitProcedure(HotelReservationGuest guest, ActiveVisitor activeVisitor, bool showResult = true)
    {
        if (activeVisitor == null || activeVisitor.Id <= 0) return;

        if (!DoorManager.CloseDoorsPermanently(DateTime.Now)) return;

        try
        {
            //Remove visitor from access groups on controllers
            Visitor.ExitTotalLocal(false, showResult, activeVisitor.Id);

            // SetGuestStatus already saves the guest, and the leader branch saves it a second time
            // after editing the rooms.
            SetGuestStatus(guest, activeVisitor);
            if (guest.LeaderThisVisit != null) // remove from access groups cloud access as well
            {
                // Only rooms whose Id equals the visitor's GuestRoomId are removed from the
                // leader's room list.
                guest.LeaderThisVisit.Rooms.RemoveAll(x => x.Id == activeVisitor.GuestRoomId);
                guest.UpdatedFrom = APIEndPoints.PMSControllerEntryExitEndPoint;
                HotelReservationGuestRepository.Save(ref guest);

                UserRepository.CheckIfGuestShouldBeDeleted(guest.ActiveVisitorId);
            }

            activeVisitor.IsActive = false;
            ActiveVisitorRepository.Save(activeVisitor);

            HotelReservationRepository.SetReservationStatus(guest.ReservationId);

            DoDomotic(DomoticManager.Event.CheckOutHotel);
            DoDomotic(DomoticManager.Event.HotelGuestCheckout);

            // The visitor-user cache is rebuilt only for staying and standard guests.
            if (guest.GuestType == GuestType.StayingGuest || guest.GuestType == GuestType.StandardGuest) UserRepository.CacheAllActiveVisitorsAsUsers();
        }
        finally
        {
            DoorManager.OpenDoorsPermanently(DateTime.Now);
        }
    }

    /// <summary>
    /// Every event is triggered with the fixed second argument 0.
    /// </summary>
    private static void DoDomotic(DomoticManager.Event eventType)
    {
        //Check for active visitors domotic
        DomoticManager.DoDomoticTriggersForEvent(eventType, 0);
    }

    /// <summary>
    /// Sets LeftEarly, LeftLate or LeftOnTime by comparing the visitor's TimeOut with a reference
    /// day, then clears CheckedIn, stamps TimeOut and saves the guest.
    /// </summary>
    private static void SetGuestStatus(HotelReservationGuest guest, ActiveVisitor activeVisitor)
    {
        // ParseExact throws if HotelEndHour plus " 00:00" does not match FDateAndTimeFormat
        // exactly.
        DateTime dateLastEndHour = DateTime.ParseExact(SystemParameters.Instance["HotelEndHour"] + " 00:00", SystemFormats.FDateAndTimeFormat,
            System.Globalization.CultureInfo.CreateSpecificCulture(SystemFormats.CSCultureName));
        DateTime dateToday = DateTime.Now;
        // When the parsed value is MinValue, dateToday keeps the current time of day. In that case
        // a TimeOut earlier today still counts as LeftEarly.
        if (dateLastEndHour != DateTime.MinValue) // EndHour is set => if hasn't came yet, check out on last night
        {
            dateToday = new DateTime(dateToday.Year, dateToday.Month, dateToday.Day);
            if (dateToday > dateLastEndHour) // yesterday's EndHour, should be no check out
            {
                dateToday = dateToday.AddDays(-1); // it's still in the "day" of the previous date
            }
        }

        // Example with an end hour set: today's midnight is later than the parsed value, so the
        // reference becomes yesterday's midnight. A TimeOut before that gives LeftEarly, a TimeOut
        // dated today or later gives LeftLate, and one dated yesterday gives LeftOnTime.
        if (activeVisitor.TimeOut < dateToday)
        {
            guest.Status = GuestReservationStatuses.LeftEarly;
        }
        else if (activeVisitor.TimeOut.Date > dateToday)
        {
            guest.Status = GuestReservationStatuses.LeftLate;
        }
        else
        {
            guest.Status = GuestReservationStatuses.LeftOnTime;
        }

        guest.CheckedIn = false;
        guest.TimeOut = DateTime.Now;

        HotelReservationGuestRepository.Save(ref guest);
    }

    public static List<ActiveVisitor> GetAllActiveHotelVisitors(bool onlyGuests = false)
    {
        List<ActiveVisitor> activeVisitors = onlyGuests ?
            ActiveVisitorRepository.GetAllForVisitorIds([ActiveVisitorRepository.HOTEL_VISITOR_ID]) :
            ActiveVisitorRepository.GetAll();
        // Visitors with ReservationId 0 are dropped, so only reservation-linked visitors are
        // returned.
        return activeVisitors.Where(a => a.ReservationId != 0).ToList();
    }

    /// <summary>
    /// Unlike ExitProcedure, this does not touch the doors and fires no domotic events. The
    /// reservation is only read for its Id.
    /// </summary>
    public static void CompleteReservation(ref HotelReservation reservation, List<HotelReservationGuest> guests, DateTime? checkOutTime = null)
    {
        if (!checkOutTime.HasValue) checkOutTime = DateTime.Now;

        // Visitors and auth users are loaded once, before the loop, and every guest is matched
        // against these lists.
        List<ActiveVisitor> activeVisitors = GetAllActiveHotelVisitors();
        List<User> authUsers = UserRepository.GetAllAuthUsers();

        //Check out staying guests
        foreach (HotelReservationGuest guest in guests)
        {
            // Guests without an active visitor are still marked Completed and saved. Only the exit
            // and deactivation steps are skipped for them.
            ActiveVisitor activeVisitor = activeVisitors.Find(x => x.Id == guest.ActiveVisitorId);
            if (activeVisitor != null)
            {
                //Remove visitor from access groups on controllers on guest exit
                Visitor.ExitTotalLocal(false, activeVisitorId: activeVisitor.Id);
                activeVisitor.IsActive = false;
                ActiveVisitorRepository.Save(activeVisitor);
            }
            guest.Status = GuestReservationStatuses.Completed;
            guest.CheckedIn = false;
            guest.TimeOut = checkOutTime.Value;
            guest.GuestRoomId = 0;
            guest.UpdatedFrom = APIEndPoints.PMSControllerEntryExitEndPoint;
            // A foreach variable cannot be passed by ref, so the guest is copied to a local
            // variable for Save(ref). The room copy below exists for the same reason.
            HotelReservationGuest savedGuest = guest;
            HotelReservationGuestRepository.Save(ref savedGuest);
            HotelGuestRepository.DeleteGuestAuthUser(savedGuest, Translate("ht_reservation_split"), authUsers);
        }

        //Update HotelReservationRoom records
        List<HotelReservationRoom> reservedRooms = HotelReservationRoomRepository.GetReservationReservedRooms(reservation.Id);
        // Every reserved room of the reservation gets Completed and the same checkOutTime as its
        // guests.
        foreach (HotelReservationRoom room in reservedRooms)
        {
            room.Status = GuestReservationStatuses.Completed;
            room.TimeOut = checkOutTime.Value;
            HotelReservationRoom savedRoom = room;
            HotelReservationRoomRepository.Save(ref savedRoom);
        }

        //Set status for reservation
        HotelReservationRepository.SetReservationStatus(reservation.Id);
    }
}
