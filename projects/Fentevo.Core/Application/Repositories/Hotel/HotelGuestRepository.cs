/*
 * Static queries and helpers for hotel guests, who are stored as active visitor rows read through
 * ActiveVisitorMap with hand-built WHERE fragments. Several lookups load each visitor's additional
 * cards and services in two extra queries per visitor. Other methods check a guest out, list
 * hotel-card users from the in-memory user collection and work out which places a guest may enter.
 * The rest turn guest cards into temporary User objects, draw unused numeric access codes, and
 * fill a settings-based template to mail a guest their codes with a generated attachment.
 */
using System.Data;
using System.Security.Cryptography;
using Fentevo.DAL;
using Fentevo.DomainMaps;
using Fentevo.Domain;
using Fentevo.DomainMapper;
using Fentevo.FentevoLib;
using Fentevo.Application.Managers;
using Fentevo.Listeners;
using Microsoft.Win32;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Translations;

namespace Fentevo.Application.Repositories.Hotel;

public partial class HotelGuestRepository
{
    /// <summary>
    /// Returns only present hotel guests sorted by last and then first name; unlike the other
    /// lookups it does not load cards or services.
    /// </summary>
    public static List<ActiveVisitor> GetAllActiveGuests()
    {
        var sqlWhere = $"WHERE PresentStatus = 1";
        sqlWhere += $" AND VisitorType = {(int)ActiveVisitorType.HotelGuest}";
        // The ORDER BY clause rides inside the WHERE fragment, so SelectAllWhere appends this text
        // as a whole.
        sqlWhere += " ORDER BY Lastname ASC, Firstname ASC";

        var result = ActiveVisitorMap.SelectAllWhere(sqlWhere);

        return result;
    }

    /// <summary>
    /// Finds visits that overlap the period: a visit counts when it starts before dateTo and ends
    /// after dateFrom. For example, a stay 10:00–12:00 matches a period 11:00–13:00, but a stay
    /// ending exactly at dateFrom does not. Neither visitor type nor present status is filtered.
    /// </summary>
    public static List<ActiveVisitor> GetActiveVisitorsForPeriod(DateTime dateFrom, DateTime dateTo,
        bool singleRecordPerGroupReservation)
    {
        var result = new List<ActiveVisitor>();

        // The dates are bound as named parameters prefixed with DbParamChar rather than formatted
        // into the SQL text.
        string sqlWhere = $"""
            WHERE TimeIn < {DBManager.DbParamChar}dateTo
            AND TimeOut > {DBManager.DbParamChar}dateFrom
            ORDER BY Lastname ASC, Firstname ASC
            """;

        var parameters = new List<DbMapParameter>
        {
            new DbMapParameter
            {
                Name = "dateTo",
                ParamType = DBManager.DbDateType,
                Value = dateTo
            },
            new DbMapParameter
            {
                Name = "dateFrom",
                ParamType = DBManager.DbDateType,
                Value = dateFrom
            }
        };

        var guests = ActiveVisitorMap.SelectAllWhere(sqlWhere, parameters);
        // Output is grouped by reservation id in first-seen order and by Id inside each group, so
        // the SQL name order only decides group order.
        var grIds = guests.Select(uf => uf.GuestGroupResevationId).Distinct().ToList();

        foreach (int grId in grIds)
        {
            var resVisitors = guests.Where(rv => rv.GuestGroupResevationId == grId).ToList();
            // Cannot be empty, since every id came from guests.
            if (resVisitors.Count <= 0)
            {
                continue;
            }

            // Lowest Id first, so a collapsed group is represented by its lowest-Id member.
            resVisitors = resVisitors.OrderBy(resVis => resVis.Id).ToList();

            // get additional cards and services for each res visitor
            foreach (var resVisitor in resVisitors)
            {
                resVisitor.GuestAddititonalCards =
                    ActiveVisitorsAdditionalCardsMap.SelectAllWhere("WHERE ActiveVisitorId = " + resVisitor.Id);
                resVisitor.GuestAdditionalServices =
                    ActiveVisitorServiceMap.SelectAllWhere("WHERE ActiveVisitorId = " + resVisitor.Id);
            }

            // Only positive group ids collapse. With the flag, group 7 with visitors 12 and 15
            // yields just 12, while visitors with id zero or below are all kept.
            if (singleRecordPerGroupReservation && grId > 0)
            {
                result.Add(resVisitors[0]);
            }
            else
            {
                result.AddRange(resVisitors);
            }
        }

        return result;
    }

    public static ActiveVisitor? GetActiveHotelGuestById(int activeVisitorId)
    {
        // Id is the key, so ORDER BY only matters if several rows match; SelectOneWhere yields
        // null when none do.
        var sqlWhere = $"WHERE Id = {activeVisitorId} AND VisitorType = {(int)ActiveVisitorType.HotelGuest} ORDER BY Id DESC";

        var result = ActiveVisitorMap.SelectOneWhere(sqlWhere);
        if (result != null)
        {
            result.GuestAddititonalCards =
                ActiveVisitorsAdditionalCardsMap.SelectAllWhere("WHERE ActiveVisitorId = " + result.Id);
            result.GuestAdditionalServices =
                ActiveVisitorServiceMap.SelectAllWhere("WHERE ActiveVisitorId = " + result.Id);
        }

        return result;
    }

    public static List<ActiveVisitor> GetHotelUsersForGroupReservationId(int groupReservationId)
    {
        // No PresentStatus filter, so group members who already left are included.
        var sqlWhere = $"WHERE GuestGroupResevationId = {groupReservationId} AND VisitorType = {(int)ActiveVisitorType.HotelGuest}";

        var result = ActiveVisitorMap.SelectAllWhere(sqlWhere);

        // get additional cards for each guest
        foreach (var g in result)
        {
            g.GuestAddititonalCards = ActiveVisitorsAdditionalCardsMap.SelectAllWhere("WHERE ActiveVisitorId = " + g.Id);
            g.GuestAdditionalServices = ActiveVisitorServiceMap.SelectAllWhere("WHERE ActiveVisitorId = " + g.Id);
        }

        return result;
    }

    /// <summary>
    /// An unknown id is ignored silently. Setting TimeOut to local now and clearing PresentStatus
    /// drops the guest from GetAllActiveGuests.
    /// </summary>
    public static void HotelGuestCheckout(int activeVisitorGuestId)
    {
        var guest = ActiveVisitorMap.Select(activeVisitorGuestId);
        if (guest == null)
        {
            return;
        }

        guest.TimeOut = DateTime.Now;
        guest.PresentStatus = false;
        ActiveVisitorMap.Update(guest);
    }

    /// <summary>
    /// Code users (UseKeypad true) and card users are split by UseKeypad; deleted users are left
    /// out of both lists.
    /// </summary>
    public static List<User> GetAvailibleHotelGuestCards()
    {
        var all = FentevoObjectCollection<User>.GetAll()
            .Where(u => u.CardType == UserCardType.HotelGuestCard && u.UseKeypad == false && !u.Deleted);
        return all.ToList();
    }

    public static List<ActiveVisitorsAdditionalCards> GetAllHotelGuestCards()
    {
        return ActiveVisitorsAdditionalCardsMap.SelectAll();
    }

    public static List<User> GetAvailibleHotelCodeUsers()
    {
        var all = FentevoObjectCollection<User>.GetAll()
            .Where(u => u.CardType == UserCardType.HotelGuestCard && u.UseKeypad == true && !u.Deleted);
        return all.ToList();
    }

    /// <summary>
    /// Collects the accesses a guest has now, restricted to the caller's placeIds. A room with
    /// access groups uses those groups' accesses at the current time. Otherwise the room's place,
    /// its subplaces and the subplaces of every common-pass place become bare Access objects
    /// carrying only PlaceId. Access-type additional services then add their groups. An unknown
    /// guest yields an empty list.
    /// </summary>
    public static List<Access> GetHotelGuestAccesses(int activeVisitorId, List<int> placeIds)
    {
        var result = new List<Access>();

        var guest = AddonFrontDeskRepository.GetActiveVisitor(activeVisitorId);
        if (guest != null)
        {
            var room = HotelRoomRepository.GetHotelRoomById(guest.GuestRoomId);
            if (room != null)
            {
                var accessGroups = HotelRoomRepository.GetAccessGroupsForRoom(room.Id);
                if (accessGroups.Count > 0)
                {
                    foreach (var group in accessGroups)
                    {
                        result.AddRange(AccessGroupsRepository.GetAccessesForGroup(group.AccessGroupId, DateTime.Now, placeIds));
                    }

                    result = result.Distinct().ToList();
                }
                else
                {
                    var room_place = PlacesRepository.GetPlace(room.PlaceId);
                    var roomPlaceIds = PlacesRepository.GetSubplacesIds(room_place);

                    if (room_place.CommonPasses != null && room_place.CommonPasses.Count > 0)
                    {
                        foreach (var cpass in room_place.CommonPasses)
                        {
                            var additionalPlace = PlacesRepository.GetPlace(cpass.AdditionalPlaceId);
                            var aPlaceIds = PlacesRepository.GetSubplacesIds(additionalPlace);
                            foreach (var ap in aPlaceIds)
                            {
                                // The Contains check keeps roomPlaceIds free of repeats when
                                // common-pass places overlap the room's own places.
                                if (!roomPlaceIds.Contains(ap))
                                {
                                    roomPlaceIds.Add(ap);
                                }
                            }
                        }
                    }

                    foreach (var placeId in roomPlaceIds)
                    {
                        // A place outside the caller's placeIds yields nothing, so an empty
                        // placeIds list gives no accesses from this branch.
                        if (placeIds.Contains(placeId))
                            result.Add(new Access() { PlaceId = placeId });
                    }
                }
            }

            // An access service's ObjectId names a place, and that place's
            // HotelAdditionalServiceGroupId names the access group; places with group 0 add
            // nothing.
            var additionalAccessServices = guest.GuestAdditionalServices.Where(gas => gas.Type == HotelAdditionalServiceType.Access).ToList();
            foreach (var as1 in additionalAccessServices)
            {
                var place = PlacesRepository.GetPlace(as1.ObjectId);
                if (place != null && place.HotelAdditionalServiceGroupId > 0)
                {
                    result.AddRange(AccessGroupsRepository.GetAccessesForGroup(place.HotelAdditionalServiceGroupId, DateTime.Now, placeIds));
                }
                result = result.Distinct().ToList();
            }

        }

        return result;
    }

    /// <summary>
    /// Ordered by Id ascending.
    /// </summary>
    public static List<ActiveVisitorsAdditionalCards> GetAllCardsForGuest(int activeVisitorId)
    {
        string sqlWhere = "WHERE ActiveVisitorId = " + activeVisitorId + " ORDER BY Id ASC";

        var result = ActiveVisitorsAdditionalCardsMap.SelectAllWhere(sqlWhere);
        return result;
    }

    /// <summary>
    /// Builds in-memory User objects for the cards of present guests, keyed by card record id; they
    /// are not saved. Ids continue after the highest existing user id: with a maximum of 40, the
    /// first guest's cards get 41 and the next guest's 42. Guests still marked present whose
    /// TimeOut has passed are skipped.
    /// </summary>
    public static Dictionary<int, User> GetActiveVisitorCardUsers()
    {
        var result = new Dictionary<int, User>();
        var visitors = GetAllActiveGuests();

        int userId = 1;
        var users = FentevoObjectCollection<User>.GetAll();

        if (users.Count > 0)
        {
            userId = users.Select(au => au.Id).Max() + 1;
        }

        var dateTimeNow = DateTime.Now;
        foreach (var visitor in visitors)
        {
            if (visitor.TimeOut < dateTimeNow)
            {
                continue;
            }

            var cards = GetAllCardsForGuest(visitor.Id);

            foreach (var card in cards)
            {
                // Code cards become keypad users, Mobile and BT01 cards become mobile cards, and
                // any other type stays a plain card.
                var user = new User()
                {
                    Id = userId,
                    Firstname = visitor.Firstname,
                    Lastname = visitor.Lastname,
                    Card = card.Card,
                    CardType = UserCardType.HotelGuestCard,
                    UseKeypad = card.CardType == GuestCardTypes.Code,
                    MobileCard = card.CardType is GuestCardTypes.Mobile or GuestCardTypes.BT01
                };

                result.Add(card.Id, user);
            }

            // Incremented per visitor rather than per card, so all cards of one guest share one
            // user id.
            userId++;
        }

        return result;
    }

    /// <summary>
    /// Draws random codes until UserCardsRepository reports one unused. Length comes from the
    /// hotelGuestCodeLength setting, default 4.
    /// </summary>
    public static string GenerateAccessCodeForGuest()
    {
        string result = "";

        int codeLength = SettingsRepository.GetValue("hotelGuestCodeLength", 4);

        // With length 4 the range is 1000 to 9999, so codes never start with zero.
        var minValue = (int)Math.Pow(10, codeLength - 1);
        var maxValue = (int)Math.Pow(10, codeLength) - 1;

        var dFormat = "D" + codeLength;
        do
        {
            // GetInt32's upper bound is exclusive, so length 4 yields 1000–9998. When the range
            // collapses, minValue itself is used.
            var code = maxValue > minValue ? RandomNumberGenerator.GetInt32(minValue, maxValue) : minValue;
            result = code.ToString(dFormat);
        } while (UserCardsRepository.Exists(result));

        return result;
    }

    /// <summary>
    /// Mails a guest their room codes. visitorType chooses whether GuestId refers to an active
    /// visitor or a reservation guest. Any other type leaves the name empty, roomId 0 and the
    /// recipient list empty. Returns early when the guest has no email.
    /// </summary>
    public static void BuildGuestCodeEmail(int GuestId, Type visitorType)
    {
        ActiveVisitor? ActiveVisitor = null;
        HotelReservationGuest? HotelReservationGuest = null;

        string name = "";
        int roomId = 0;
        DateTime timeIn = DateTime.MinValue;
        DateTime timeOut = DateTime.MinValue;
        List<string> emails = new List<string>();
        List<Tuple<int, List<string>>> roomsAndCardsTuples = new List<Tuple<int, List<string>>>();

        if (visitorType == typeof(ActiveVisitor))
        {
            ActiveVisitor = GetActiveHotelGuestById(GuestId);

            if (ActiveVisitor == null || string.IsNullOrEmpty(ActiveVisitor.Email))
                return;

            // A guest linked to a reservation is greeted with the reservation's first name,
            // otherwise with their own LastAndFirstName.
            if (ActiveVisitor.ReservationId > 0)
            {
                var reservation = HotelReservationRepository.GetHotelReservationById(ActiveVisitor.ReservationId);

                if (reservation != null)
                {
                    name = reservation.Firstname;
                }
            }
            else
            {
                name = ActiveVisitor.LastAndFirstName;
            }

            emails = new List<string>() { ActiveVisitor.Email };
            roomId = ActiveVisitor.GuestRoomId;
            timeIn = ActiveVisitor.TimeIn;
            timeOut = ActiveVisitor.TimeOut;


            // For a group reservation, each member's room is listed with that member's code cards,
            // not only the addressed guest's.
            if (ActiveVisitor.GuestGroupResevationId > 0)
            {
                var resGuests = GetHotelUsersForGroupReservationId(ActiveVisitor.GuestGroupResevationId);

                foreach (var guest in resGuests)
                {
                    var cards = GetAllCardsForGuest(guest.Id);
                    var gCardsLst = cards.Where(rc => rc.CardType == GuestCardTypes.Code).Select(rc => rc.Card).ToList();
                    roomsAndCardsTuples.Add(new Tuple<int, List<string>>(guest.GuestRoomId, gCardsLst));
                }
            }
            else
            {
                var cards = GetAllCardsForGuest(ActiveVisitor.Id);
                var gCardsLst = cards.Where(rc => rc.CardType == GuestCardTypes.Code).Select(rc => rc.Card).ToList();

                roomsAndCardsTuples.Add(new Tuple<int, List<string>>(roomId, gCardsLst));
            }

        }
        else if (visitorType == typeof(HotelReservationGuest))
        {
            HotelReservationGuest = HotelReservationRepository.GetHotelReservationGuestById(GuestId);
            var guestCards = HotelReservationRepository.GetGuestCardsForReservationUser(GuestId);

            if (string.IsNullOrEmpty(HotelReservationGuest.Email))
                return;

            var resParticipant = HotelReservationRepository.GetHotelReservationById(HotelReservationGuest.ReservationId);


            if (resParticipant != null)
            {
                name = resParticipant.Firstname;
            }

            var gCardsLst = guestCards.Where(rc => rc.CardType == GuestCardTypes.Code).Select(rc => rc.Card).ToList();
            // A reservation guest without a room gets no room line, though roomId stays 0 for the
            // file lookup below.
            if (HotelReservationGuest.HotelRoomId > 0)
            {
                roomsAndCardsTuples.Add(new Tuple<int, List<string>>(HotelReservationGuest.HotelRoomId, gCardsLst));
            }

            emails = new List<string>() { HotelReservationGuest.Email };
            roomId = HotelReservationGuest.HotelRoomId;
            timeIn = HotelReservationGuest.TimeIn;
            timeOut = HotelReservationGuest.TimeOut;


        }

        var room = HotelRoomRepository.GetHotelRoomById(roomId);


        string fileName, mailFrom, content;
        mailFrom = SettingsRepository.GetValue("mail_name", string.Empty);
        content = SettingsRepository.GetExtendedValue("hotelCodeMailContent", string.Empty);

        var roomsString = "";
        // Each room goes on its own line, for example "Room 12 - (1234, 5678)"; the bracket part
        // is omitted when the room has no code cards.
        foreach (var rAndC in roomsAndCardsTuples)
        {
            var room2 = HotelRoomRepository.GetHotelRoomById(rAndC.Item1);
            // Falls back to a translated generic room label in the default language when the room
            // is not found.
            var roomName = room2?.Name ?? TranslationManager.Translate("mm_room", "Room", CodeksConfigManager.codeksDefaultLanguage);
            roomsString +=
                Environment.NewLine + roomName + (rAndC.Item2.Count > 0 ? " - (" + string.Join(", ", rAndC.Item2) + ")" : "");
        }

        // Fills template placeholders %s1 to %s4 with name, arrival and departure dates in
        // dd.MM.yyyy, and the room list.
        content = content.Replace("%s1", name);
        content = content.Replace("%s2", timeIn.ToString("dd.MM.yyyy"));
        content = content.Replace("%s3", timeOut.ToString("dd.MM.yyyy"));
        content = content.Replace("%s4", roomsString);

        var sFileName = "";
        // Whichever guest object was not loaded stays null. The returned value is attached through
        // MailResource, while the name written back through sFileName fills %s5.
        fileName = GenerateHotelFile(ActiveVisitor, HotelReservationGuest, room, ref sFileName);
        content = content.Replace("%s5", sFileName);
        MailManager.Send(null, emails, mailFrom, content, false, [new MailResource(fileName)]);
    }


}
