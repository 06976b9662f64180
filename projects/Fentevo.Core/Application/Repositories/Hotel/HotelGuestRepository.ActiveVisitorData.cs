/*
 * Copies an active visitor's current details onto the matching hotel reservation guest, syncs that
 * guest's extra cards and services with the visitor's lists, and finds which active visitor held a
 * given extra card at a given moment. The sync reads the visitor, overwrites and saves the guest's
 * fields, and then handles cards and services the same way: it marks stale rows, inserts missing
 * ones, and deletes the marked rows last. Cards match on the card string alone. Services match on
 * the pair of type and object id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Fentevo.DAL;
using Fentevo.Domain;
using Fentevo.DomainMaps;

namespace Fentevo.Application.Repositories.Hotel
{
    public partial class HotelGuestRepository
    {
        /// <summary>
        /// Updates all reservatione details for this Reservation Guest using ActiveVistor
        /// </summary>
        /// <param name="ActiveVisitorId"></param>
        public static void UpdateReservationGuestDataFromActiveVisitorData(int ActiveVisitorId)
        {
            ActiveVisitor avp = AddonFrontDeskRepository.GetActiveVisitor(ActiveVisitorId);
            List<ActiveVisitorsAdditionalCards> AdditionalAvCards = avp.GuestAddititonalCards;
            List<ActiveVisitorService> AdditionalAvServices = avp.GuestAdditionalServices;

            // Only the card strings are compared below, so card type is ignored. A card whose type
            // changed but whose string did not is neither added nor removed.
            List<string> _AvCardStrings = AdditionalAvCards.Select(cc => cc.Card).ToList();

            HotelReservationGuest Rgp = HotelReservationRepository.GetReservationGuestByActiveVisitorId(ActiveVisitorId);
            Rgp.TimeIn = avp.TimeIn;
            Rgp.TimeOut = avp.TimeOut;
            Rgp.Firstname = avp.Firstname;
            Rgp.Lastname = avp.Lastname;
            Rgp.Company = avp.Company;
            Rgp.Email = avp.Email;
            Rgp.Phone = avp.Phone;
            Rgp.Address = avp.Address;
            Rgp.City = avp.City;
            Rgp.PostalCode = avp.PostCode;
            Rgp.Country = avp.Country;
            Rgp.Document = avp.Document;
            Rgp.DocumentNumber = avp.DocumentNumber;
            Rgp.Comment = avp.Comments;
            Rgp.HotelRoomId = avp.GuestRoomId;
            // The guest's fields are saved before the card and service sync, which only needs
            // Rgp.Id.
            Fentevo.DomainMaps.HotelReservationGuestMap.Update(Rgp);

            List<HotelReservationGuestCards> ReservationGuestCards = HotelReservationRepository.GetGuestCardsForReservationUser(Rgp.Id);
            List<string> _ReservationGuestCardStrings = ReservationGuestCards.Select(rgc => rgc.Card).ToList();

            // Example: the visitor has cards A and B and the guest has B and C. C is marked for
            // deletion, A is added, and B is left as it is.
            List<int> _ToDelete = new List<int>();
            foreach (HotelReservationGuestCards c in ReservationGuestCards)
            {
                if (!_AvCardStrings.Contains(c.Card))
                {
                    _ToDelete.Add(c.Id);
                }
            }

            foreach (ActiveVisitorsAdditionalCards ac in AdditionalAvCards)
            {
                // The check uses the list of strings read before any insert. If the visitor's list
                // holds the same missing card twice, both copies are inserted.
                if (!_ReservationGuestCardStrings.Contains(ac.Card))
                {
                    //Didn't exist -> Add
                    HotelReservationGuestCards newC = new HotelReservationGuestCards()
                    {
                        HotelReservationGuestId = Rgp.Id,
                        CardType = ac.CardType,
                        Card = ac.Card
                    };
                    HotelReservationRepository.AddHotelReservationGuestCard(newC);
                }
            }

            // Deletions run after insertions. Since the marked ids came from rows that existed
            // beforehand, a card added above is never removed here.
            foreach (int rgcId in _ToDelete)
            {
                HotelReservationRepository.RemoveHotelReservationGuestCardById(rgcId);
            }

            //Additional services
            List<int> _ToDeleteServices = new List<int>();
            List<HotelReservationGuestService> ReservationAdditionalServices = HotelReservationRepository.GetGuestServicesForReservationUser(Rgp.Id);
            foreach (HotelReservationGuestService hrgs in ReservationAdditionalServices)
            {
                // A stored service is kept only if some visitor service has both the same Type and
                // the same ObjectId. Other fields play no part in the match.
                ActiveVisitorService? avp_ = AdditionalAvServices.FirstOrDefault(cs => cs.Type == hrgs.Type && cs.ObjectId == hrgs.ObjectId);
                if (avp_ == null)
                {
                    //Remove as if does not exist in AV
                    _ToDeleteServices.Add(hrgs.Id);
                }
            }

            foreach (ActiveVisitorService avs in AdditionalAvServices)
            {
                HotelReservationGuestService? hrg_ = ReservationAdditionalServices.FirstOrDefault(rgs => rgs.Type == avs.Type && rgs.ObjectId == avs.ObjectId);
                if (hrg_ == null)
                {
                    // Only the guest id, Type and ObjectId are set on the new row.
                    HotelReservationGuestService newS = new HotelReservationGuestService()
                    {
                        ReservationGuestId = Rgp.Id,
                        Type = avs.Type,
                        ObjectId = avs.ObjectId
                    };
                    HotelReservationRepository.AddHotelReservationGuestService(newS);
                }
            }

            foreach (int rgsId in _ToDeleteServices)
            {
                HotelReservationRepository.RemoveHotelReservationGuestServiceById(rgsId);
            }
        }

        /// <summary>
        /// Try to find the correct Active Visitor (currenlty residing in the hotel) using the given card and time
        /// </summary>
        /// <param name="Card"></param>
        /// <param name="Time"></param>
        /// <returns>The correct Active Visitor or null if not found</returns>
        public static ActiveVisitor? GetActiveVisitorByAdditionalCard(string Card, DateTime Time)
        {
            // The placeholder is bound by the name "card" in _params. The time check is not part
            // of the query but is applied to each loaded visitor.
            string _sqlWhere = "WHERE Card =:card";  // TimeIn is read from ActiveVistor
            List<DbMapParameter> _params = new List<DbMapParameter>()
            {
                new DbMapParameter()
                {
                    Name = "card",
                    ParamType = System.Data.DbType.String,
                    Value = Card
                }
            };

            List<ActiveVisitorsAdditionalCards> avas = Fentevo.DomainMaps.ActiveVisitorsAdditionalCardsMap.SelectAllWhere(_sqlWhere, _params);

            // Try to find the guest that is currently in the hotel using this card
            if (avas != null && avas.Count > 0)
            {
                foreach (ActiveVisitorsAdditionalCards ava in avas)
                {
                    ActiveVisitor? av = AddonFrontDeskRepository.GetActiveVisitor(ava.ActiveVisitorId);
                    // Both bounds are inclusive, so a stay from 10:00 to 12:00 matches a Time of
                    // exactly 10:00 or 12:00. If several visitors qualify, the first card row in
                    // query order wins.
                    if (av != null && av.TimeIn <= Time && av.TimeOut >= Time)
                    {
                        return av;
                    }
                }
            }

            // Reached when no card row matches or when no linked visitor's stay covers Time.
            return null;
        }
    }
}
