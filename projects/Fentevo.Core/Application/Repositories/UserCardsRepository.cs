using Fentevo.Domain;
using Fentevo.DomainMapper;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Fentevo.Application.Repositories
{
    /// <summary>
    /// The additional cards of users (UserCard). A card is active when its status is Active, it is
    /// not lost and today lies in its validity (an unset date does not limit it).
    /// </summary>
    public class UserCardsRepository
    {
        private static List<UserCard> All() => FentevoObjectCollection<UserCard>.GetAll();

        private static bool IsActive(UserCard card)
        {
            var now = DateTime.Now;
            return card.Status == UserCardStatus.Active && !card.LostCard
                && (card.ValidFrom == DateTime.MinValue || card.ValidFrom <= now)
                && (card.ValidTill == DateTime.MinValue || card.ValidTill >= now);
        }

        public static UserCard GetById(int id) => FentevoObjectCollection<UserCard>.GetIfSet(id);

        public static List<UserCard> GetByUserId(int userId) => All().Where(c => c.UserId == userId).ToList();

        public static List<UserCard> GetActiveByUserId(int userId) => All().Where(c => c.UserId == userId && IsActive(c)).ToList();

        public static List<UserCard> GetByAccessCollectionId(int accessGroupId) => All().Where(c => c.AccessGroupId == accessGroupId).ToList();

        public static UserCard GetByToken(string token)
            => string.IsNullOrEmpty(token) ? null : All().FirstOrDefault(c => c.CardToken == token);

        /// <summary>The first card with this number, active ones first.</summary>
        public static UserCard GetFirstByCard(string card)
            => string.IsNullOrEmpty(card) ? null : All().Where(c => c.Card == card).OrderByDescending(IsActive).FirstOrDefault();

        public static bool Exists(string card) => !string.IsNullOrEmpty(card) && All().Any(c => c.Card == card);

        /// <summary>The active mobile card that an MQTT client logs in with (its number is the client id).</summary>
        public static UserCard FindByMqttId(string mqttId)
            => string.IsNullOrEmpty(mqttId) ? null : All().FirstOrDefault(c => c.MobileCard && c.Card == mqttId && IsActive(c));

        public static UserCard FindByVehicleRegistrationPlate(string plate)
        {
            if (string.IsNullOrWhiteSpace(plate)) return null;
            return All().FirstOrDefault(c => IsActive(c) && c.VehicleRegistrationPlate != null && c.VehicleRegistrationPlate.EqualsLicencePlate(plate));
        }

        /// <summary>A card number that no card and no user has yet: one above the highest numeric one.</summary>
        public static string GetUnusedCardNumber()
        {
            var numbers = All().Select(c => c.Card).Concat(FentevoObjectCollection<User>.GetAll().Select(u => u.Card))
                .Select(s => long.TryParse(s, out long n) ? n : 0).DefaultIfEmpty(0);
            return (numbers.Max() + 1).ToString();
        }

        public static int Save(UserCard card) => FentevoObjectCollection<UserCard>.Save(card);

        /// <summary>Saves the cards as the user's.</summary>
        public static void Save(int userId, List<UserCard> cards)
        {
            foreach (var card in cards)
            {
                card.UserId = userId;
                Save(card);
            }
        }

        /// <summary>Deletes the user's cards with these ids (cards of other users are left alone).</summary>
        public static void Delete(int userId, List<int> cardIds)
        {
            foreach (var card in GetByUserId(userId).Where(c => cardIds.Contains(c.Id)).ToList())
                FentevoObjectCollection<UserCard>.Delete(card);
        }

        public static void DeleteByUserId(int userId)
        {
            foreach (var card in GetByUserId(userId)) FentevoObjectCollection<UserCard>.Delete(card);
        }
    }

    /// <summary>
    /// Licence plates match whatever their spacing, dashes and letter case ("LJ 12-345" is "lj12345").
    /// </summary>
    public static class LicencePlateExtensions
    {
        public static bool EqualsLicencePlate(this string plate, string other)
        {
            static string Normal(string s) => new string((s ?? "").Where(char.IsLetterOrDigit).ToArray()).ToUpperInvariant();
            return Normal(plate) == Normal(other);
        }
    }
}
