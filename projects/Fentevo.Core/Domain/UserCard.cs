/*
 * Holds a user's card or credential, declared for a mobile-enabled table, and loads with a filter
 * that drops mobile cards lacking an activation. Beyond the stored fields it derives masked,
 * truncated and descriptive forms of the card number and maps the card's flags to one
 * identification type. The constructor turns load filtering on and starts the key status as
 * Undefined, stamped with the current time.
 */
using System;
using System.Xml.Serialization;
using System.Text.Json.Serialization;
using Fentevo.DomainMapper;
using PelmeRia;
using System.Linq;

namespace Fentevo.Domain
{
    [XmlRoot("usercard")]
    [DBTable(UsedInMobile = true)]
    public class UserCard : FentevoObject
    {
        /// <summary>
        /// Non-mobile cards always pass; a mobile card passes only when some ActivatedMobileCard
        /// has MobileCard equal to this Card, found by a linear scan of the Dict values.
        /// </summary>
        public override bool OnLoadFilter()
        {
            if (!MobileCard)
                return true;

            // Called before Dict is read, because the lookup below depends on that collection.
            FentevoObjectCollection<ActivatedMobileCard>.Require();
            return FentevoObjectCollection<ActivatedMobileCard>.Dict.Values.FirstOrDefault(acm => acm.MobileCard == this.Card) != null;
        }

        public UserCard()
        {
            // Switches on the flag that pairs with the OnLoadFilter override above.
            EnableOnLoadFiltering = true;
            LostCard = false;
            Card3ProKeyStatus = UserCardKeyStatus.Undefined;
            // DateTime.Now is local time, so comparisons with this stamp need local times as well.
            Card3ProKeyStatusChangedAt = DateTime.Now;
        }

        [XmlAttribute("userid"), Property]
        public Int32 UserId { get; set; }

        [XmlAttribute("card"), Property]
        public String Card { get; set; }

        public String CardProtected
        {
            get
            {
                // Null or empty Card passes through unchanged; a keypad code, or a card whose
                // number equals its Pin, shows as six asterisks; any other number is returned in
                // full, so Card "1234" with Pin "1234" gives "******".
                if (String.IsNullOrEmpty(Card))
                {
                    return Card;
                }
                else if (UseKeypad)
                {
                    return "******";
                }
                else if (Card == Pin)
                {
                    return "******";
                }
                else
                    return Card;
            }
        }

        /// <summary>
        /// Has an XML attribute but no Property attribute, so it is not declared as a column.
        /// </summary>
        [XmlAttribute]
        public String CardEncrypted { get; set; }

        [XmlIgnoreElement]
        public String CardTruncated
        {
            get
            {
                UInt64 cardNumber;
                // Card must parse as UInt64, otherwise the result is null; the cast to UInt32
                // keeps only the low 32 bits in the default unchecked context, so 4294967297 gives
                // "1" and 4294967296 gives "0".
                if (UInt64.TryParse(Card, out cardNumber))
                {
                    return ((UInt32)(cardNumber)).ToString();
                }
                else
                    return null;
            }
        }

        [XmlAttribute("pin"), Property]
        public String Pin { get; set; }

        [XmlAttribute("usekeypad"), Property]
        public bool UseKeypad { get; set; }

        [XmlAttribute("status"), Property]
        public UserCardStatus Status { get; set; }

        [XmlAttribute("validfrom"), Property]
        public DateTime ValidFrom { get; set; }

        [XmlAttribute("validtill"), Property]
        public DateTime ValidTill { get; set; }

        [XmlAttribute("accessgroupid"), Property]
        public Int32 AccessGroupId { get; set; }

        [XmlAttribute("lostcard"), Property]
        public bool LostCard { get; set; }

        [XmlAttribute("mobilecard"), Property]
        public bool MobileCard { get; set; }

        [XmlIgnoreElement, Property]
        public Int32 UserReferenceId { get; set; }

        [XmlAttribute, Property]
        public UserCardKeyStatus Card3ProKeyStatus { get; set; }

        [XmlAttribute, Property]
        public DateTime Card3ProKeyStatusChangedAt { get; set; }

        [XmlAttribute("cardtype"), Property]
        public UserCardType CardType { get; set; }

        [XmlAttribute, Property]
        public String CardDescription { get; set; }

        [XmlAttribute, Property]
        public int HolderId { get; set; }

        [XmlAttribute, Property]
        public CardHolderType HolderType { get; set; }

        [XmlAttribute, Property]
        public AssignedStatus AssignedStatus { get; set; }

        [XmlAttribute, Property]
        public UserIDType CardMediaType { get; set; }

        [XmlAttribute, Property]
        public string VehicleRegistrationPlate { get; set; }

        [XmlAttribute, Property]
        public bool IsPassCard { get; set; }

        [XmlAttribute, Property]
        public string CardToken { get; set; }

        [XmlAttribute, Property(Length = 2048)]
        public string PublicKey { get; set; }

        /// <summary>
        /// Shallow copy that keeps the same Id and every field value.
        /// </summary>
        public UserCard Clone()
        {
            return (UserCard)this.MemberwiseClone();
        }

        [XmlIgnoreElement, JsonIgnore]
        public String LongDescription
        {
            get
            {
                // A keypad code shows as the bare Card; otherwise a null CardDescription still
                // concatenates, so Card "1234" gives " - 1234".
                if (UseKeypad)
                {
                    return Card;
                }
                else
                {
                    return CardDescription + " - " + Card;
                }                   

            }
        }

        [XmlIgnoreElement, JsonIgnore]
        public String CardIcon
        {
            get
            {
                if(UseKeypad)
                    return "pin.png";
                else
                    return "card.png";
            }
        }

        
        /// <summary>
        /// Tests run in fixed priority: keypad, then mobile or pass card (both MifareUltralyte),
        /// then a VehicleRegistrationPlate card type, and only then the stored CardMediaType;
        /// UseKeypad and MobileCard both true gives KeypadPIN.
        /// </summary>
        public UserIDType GetIDType()
        {
            if (UseKeypad)
                return UserIDType.KeypadPIN;

            if (MobileCard)
                return UserIDType.MifareUltralyte;

            if (IsPassCard)
                return UserIDType.MifareUltralyte;

            switch (this.CardType)
            {
                case UserCardType.VehicleRegistrationPlate:
                    return UserIDType.VehicleRegistrationPlate;
            }
            return CardMediaType;
        }

    }
}
