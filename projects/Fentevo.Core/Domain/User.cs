/*
 * Defines the full user record: identity, card and PIN data, login details, permission flags and
 * the state of the last event. It is written to XML as an item element, and its stored columns are
 * marked with mapping attributes. Every constructor runs SetOnCreate, so a new user starts with an
 * empty card and an Undefined key status. Several properties are computed from others:
 * CardProtected and ProtectedPassword mask secrets with asterisks, and the name properties join
 * names or look them up. CopyToUser moves field values onto another User and resets the key status
 * when the card changes, while ToUserCard, with GetIDType, turns the user's own card fields into a
 * UserCard.
 */
using Fentevo.DomainMapper;
using PelmeRia;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Text.Json.Serialization;
using System.Xml.Serialization;

namespace Fentevo.Domain
{
    [DBTable(UsedInMobile = true)]
    [XmlRoot("item")]
    public class User : DiffableFentevoObject
    {
        /// <summary>
        /// These hold the names of the three foreign-key properties, spelled like the DepartmentId,
        /// SubunitId and CompanyId properties.
        /// </summary>
        public static string FK_DEPARTMENT = "DepartmentId";
        public static string FK_SUBUNIT = "SubunitId";
        public static string FK_COMPANY = "CompanyId";

        /// <summary>
        /// Each instance gets its own ObjectLocker when it is created, and the locker is kept out
        /// of XML; Clone shares it with the copy.
        /// </summary>
        [XmlIgnoreElement] public ObjectLocker Locker = new ObjectLocker();

        /// <summary>
        /// Initializers run before constructor bodies, so every new user is active until it is set
        /// otherwise.
        /// </summary>
        [XmlAttribute]
        [Property]
        public bool Active { get; set; } = true;

        /// <summary>
        /// All three constructors call SetOnCreate before they set their own values.
        /// </summary>
        public User()
        {
            SetOnCreate();
        }

        public User(int id)
        {
            SetOnCreate();
            Id = id;
        }

        /// <summary>
        /// The parameter order is firstname, lastname, card; the card given here replaces the empty
        /// one that SetOnCreate sets.
        /// </summary>
        public User(string firstname, string lastname, string card)
        {
            SetOnCreate();

            Lastname = lastname;
            Firstname = firstname;
            Card = card;
        }

        /// <summary>
        /// Card starts as an empty string rather than null, so HasCard returns false and
        /// CardProtected yields an empty string. The CardProtected setter discards its value, so
        /// that property always follows Card. The key status starts as Undefined, stamped with the
        /// local DateTime.Now.
        /// </summary>
        private void SetOnCreate()
        {
            Card = string.Empty;
            CardProtected = string.Empty;

            Blocked = false;
            LostCard = false;

            Card3ProKeyStatus = UserCardKeyStatus.Undefined;
            Card3ProKeyStatusChangedAt = DateTime.Now;
        }

        [DiffableProperty]
        [Property]
        [XmlAttribute("lastname")]
        public string Lastname { get; set; }

        /// <summary>
        /// Firstname is written to XML as "name", not as "firstname".
        /// </summary>
        [DiffableProperty]
        [Property]
        [XmlAttribute("name")]
        public string Firstname { get; set; }

        [Property]
        [XmlAttribute("memo")]
        public string Memo { get; set; }

        [Property]
        [XmlAttribute("picture")]
        public string Picture { get; set; }

        [DiffableProperty]
        [Property]
        [XmlAttribute("company")]
        public int CompanyId { get; set; }

        [DiffableProperty]
        [Property(Index = "IX_Users_DepartmentId")]
        [XmlAttribute("department")]
        public int DepartmentId { get; set; }

        /// <summary>
        /// LeaveDays has no [Property] attribute, unlike its neighbours, and CopyToUser does not
        /// copy it.
        /// </summary>
        [DiffableProperty]
        [XmlAttribute("leavedays")]
        public int LeaveDays { get; set; }

        [DiffableProperty]
        [Property]
        [XmlAttribute("subunit")]
        public int SubunitId { get; set; }

        [DiffableProperty]
        [Property]
        [XmlAttribute("externalid")]
        public string ExternalId { get; set; }

        [DiffableProperty]
        [Property]
        [XmlAttribute("exportid")]
        public string ExportId { get; set; }

        [DiffableProperty]
        [Property]
        [XmlAttribute("card")]
        public string Card { get; set; }

        /// <summary>
        /// With a non-empty Card and either Pin equal to Card or UseKeypad set, returns one
        /// asterisk per character, so Card "1234" with UseKeypad gives "****". Otherwise it returns
        /// Card itself, null or empty included. The setter discards its value, so reading XML never
        /// changes Card through this attribute.
        /// </summary>
        [XmlAttribute("cardprotected")]
        [Property]
        public string CardProtected
        {
            get
            {
                if (!String.IsNullOrEmpty(Card) && (Pin == Card || UseKeypad)) return new string('*', Card.Length);
                else return Card;
            }
            
            set
            {
            }
        }

        
        /// <summary>
        /// Parses Card as an unsigned 64-bit number and keeps only its low 32 bits: "4294967297"
        /// (2^32 + 1) gives "1", while "123" stays "123". A null, empty, non-numeric or
        /// out-of-range card gives null.
        /// </summary>
        [XmlIgnoreElement]
        public string CardTruncated
        {
            get
            {
                ulong cardValue;
                if (ulong.TryParse(this.Card, out cardValue))
                {
                    return ((uint)cardValue).ToString();
                }
                return null;
            }
        }

        /// <summary>
        /// Only a null or empty card counts as no card; a card made of spaces counts as present.
        /// </summary>
        public Boolean HasCard()
        {
            return !String.IsNullOrEmpty(Card);
        }

        [DiffableProperty]
        [Property]
        [XmlAttribute("pin")]
        public string Pin { get; set; }

        [DiffableProperty]
        [Property]
        [XmlAttribute("personalid")]
        public string PersonalId { get; set; }

        /// <summary>
        /// Each access group becomes a repeated accessGroup element; the list has no [Property],
        /// and CopyToUser leaves it untouched.
        /// </summary>
        [XmlElement("accessGroup")]
        public List<AccessesCollection> AccessGroupsList { get; set; }

        /// <summary>
        /// Code is stored with an index named codeindex.
        /// </summary>
        [DiffableProperty]
        [Property(Index = "codeindex")]
        [XmlAttribute("code")]
        public string Code { get; set; }

        [DiffableProperty]
        [Property]
        [XmlAttribute("validtill")]
        public DateTime ValidTill { get; set; }
        
        [DiffableProperty]
        [Property]
        [XmlAttribute("usekeypad")]
        public bool UseKeypad { get; set; }

        [DiffableProperty]
        [Property(Default="0")]
        [XmlAttribute("follow")]
        public bool Follow { get; set; }

        [DiffableProperty]
        [Property(Default="0")]
        [XmlAttribute("hide")]
        public bool Hide { get; set; }

        [DiffableProperty]
        [Property(Default="0")]
        [XmlAttribute("master")]
        public bool Master { get; set; }

        [DiffableProperty]
        [Property(Default="0")]
        [XmlAttribute("linkcode")]
        public int LinkCode { get; set; }

        [DiffableProperty]
        [Property(Default="0")]
        [XmlAttribute("blocked")]
        public bool Blocked { get; set; }

        [DiffableProperty]
        [XmlAttribute("dynamicaccess")]
        [Property(Default="0")]
        public int DynamicAccess { set; get; }

        /// <summary>
        /// LastEventId is kept out of XML, while the other last-event fields below are XML
        /// attributes.
        /// </summary>
        [XmlIgnoreElement]
        [Property(Default = "0")]
        public int LastEventId { get; set; }

        [XmlAttribute("lasteventtype")]
        [Property(Default="0")]
        public int LastEventType { get; set; }
        
        [XmlAttribute("lasteventplaceid")]
        [Property(Default = "0")]
        public int LastEventPlaceId { get; set; }
        
        [XmlAttribute("lasteventtime")]
        [Property]
        public DateTime LastEventTime { get; set; }

        [DiffableProperty]
        [Property(Default="0")]
        [XmlAttribute("istimeattendance")]
        public bool IsTimeAttendance { get; set; }

        [DiffableProperty]
        [Property(Default="0")]
        [XmlAttribute("isloginallowed")]
        public bool IsLoginAllowed { get; set; }

        [DiffableProperty]
        [Property]
        [XmlAttribute("username")]
        public string Username { get; set; }

        /// <summary>
        /// Password never appears in XML directly; XML sees it only through ProtectedPassword.
        /// </summary>
        [XmlIgnoreElement]
        [Property]
        public string Password { get; set; }

        /// <summary>
        /// With isExport set, XML gets the clear password. Otherwise a null or empty password gives
        /// a null attribute, which is omitted, and any other password becomes asterisks of the same
        /// length, so "secret" gives "******". The setter copies whatever it receives into
        /// Password, whether masked or not.
        /// </summary>
        [XmlAttribute("password")]
        public string ProtectedPassword
        {
            get
            {
                if (isExport) return Password;
                else if (Password == null || Password == "") return null;
                else return new string('*', Password.Length);
            }
            set
            {
                Password = value;
            }
        }

        [DiffableProperty]
        [XmlAttribute("language")]
        [Property]
        public string Language { get; set; }

        [DiffableProperty]
        [XmlAttribute("email")]
        [Property]
        public string Email { get; set; }

        [DiffableProperty]
        [XmlAttribute("cardtype")]
        [Property]
        public UserCardType CardType { get; set; }

        private DateTime dbTAStartDate { get; set; }
        
        /// <summary>
        /// Both the getter and the setter drop the time of day, so a start date set with a time is
        /// kept as midnight of that day.
        /// </summary>
        [XmlAttribute("tastartdate")]
        [Property]
        public DateTime TAStartDate
        {
            get { return dbTAStartDate.Date; }
            set { dbTAStartDate = value.Date; }
        }

        [XmlAttribute("calendarid")]
        [Property]
        public int CalendarId { get; set; }

        [Property]
        [XmlAttribute("validfrom")]
        public DateTime ValidFrom { get; set; }

        [Property]
        [XmlAttribute("lostcard")]
        public bool LostCard { get; set; }

        [XmlAttribute("mobilecard")]
        [Property]
        public bool MobileCard { get; set; }

        [DiffableProperty]
        [XmlAttribute("editownta")]
        [Property]
        public bool EditOwnTA { get; set; }

        [DiffableProperty]
        [XmlAttribute("editownyeardata")]
        [Property]
        public bool EditOwnYearData { get; set; }

        [DiffableProperty]
        [XmlAttribute("processownabsences")]
        [Property]
        public bool ProcessOwnAbsences { get; set; }

        [DiffableProperty]
        [XmlAttribute("processownpermits")]
        [Property]
        public bool ProcessOwnPermits { get; set; }

        [XmlAttribute("customfield1")]
        [Property]
        public string CustomField1 { get; set; }
        [XmlAttribute("customfield2")]
        [Property]
        public string CustomField2 { get; set; }
        [XmlAttribute("customfield3")]
        [Property]
        public string CustomField3 { get; set; }

        [DiffableProperty]
        [Property(Default = "1")]
        [XmlAttribute("viewowntimeandattendance")]
        public bool ViewOwnTimeAndAttendance { get; set; }

        [DiffableProperty]
        [Property]
        [XmlAttribute]
        public bool AllowPlaceReservations { get; set; }

        [DiffableProperty]
        [Property]
        [XmlAttribute]
        public bool AllowGuests { get; set; }

        /// <summary>
        /// Id of the reference card holder.
        /// </summary>
        [XmlAttribute]
        [Property]
        public int UserReferenceId { get; set; }

        [DiffableProperty]
        [Property]
        [XmlAttribute]
        public bool IsAlternativeActionActive { get; set; }

        [DiffableProperty]
        [Property]
        [XmlAttribute]
        public bool PaysForLunch { get; set; }

        /// <summary>
        /// SetOnCreate resets this to Undefined with the current time, and so does CopyToUser when
        /// the card changes.
        /// </summary>
        [XmlAttribute]
        [Property]
        public UserCardKeyStatus Card3ProKeyStatus { get; set; }

        [XmlAttribute]
        [Property]
        public DateTime Card3ProKeyStatusChangedAt { get; set; }

        [XmlAttribute]
        [Property]
        public bool FDAnnounceVisitors { get; set; }

        [XmlAttribute]
        [Property]
        public bool FDProccessOwnVisitorAnnounces { get; set; }

        [XmlAttribute]
        [Property]
        public bool EditOwnUserEditableStatistics { get; set; }

        [XmlAttribute]
        [Property]
        public bool AutomaticLunchOrdering { get; set; }

        [XmlAttribute]
        [Property]
        public string VehicleRegistrationPlate { get; set; }

        [XmlAttribute]
        [Property]
        public bool ProcessOwnPresence { get; set; }

        /// <summary>
        /// Indicates that the user is able to create/modify/delete all other users. (CRM Only)
        /// </summary>
        [XmlAttribute]
        [Property]
        public bool CRMFullAccess { get; set; }

        /// <summary>
        /// Time for last change of data for this user.
        /// </summary>
        [XmlAttribute]
        [Property]
        public DateTime LastChange { get; set; }

        [XmlAttribute]
        [Property]
        public bool ProcessOwnTaCorrections { get; set; }

        [XmlAttribute]
        [Property]
        public bool ProcessOwnOvertimes { get; set; }

        /// <summary>
        /// Rights, UserCard and FingerTemplate are repeated XML elements with no [Property]. No
        /// constructor creates these lists, so they stay null until set, and CopyToUser does not
        /// copy them.
        /// </summary>
        [XmlElement("right")]
        public List<UserRight> Rights { get; set; }

        [XmlElement("usercard")]
        public List<UserCard> UserCard { get; set; }

        [XmlElement("fingertemplate")]
        public List<FingerTemplate> FingerTemplate { get; set; }

        [XmlAttribute]
        [Property]
        public int WorkplaceId { get; set; }

        [XmlAttribute]
        [Property]
        public bool IsWorkSchedulable { get; set; }

        [XmlAttribute]
        [Property]
        public bool ApproveOwnTA { get; set; }
 
        /// <summary>
        /// CopyToUser copies neither DriveRoute nor DriveRouteData.
        /// </summary>
        [XmlElement]
        public DriveRouteSet DriveRoute { get; set; }

        [XmlElement]
        public List<DriveRouteData> DriveRouteData { get; set; }

        /// <summary>
        /// Switches ProtectedPassword between the clear password and asterisks; it is neither
        /// copied by CopyToUser nor written to XML.
        /// </summary>
        [XmlIgnoreElement]
        public bool isExport { get; set; }

        /// <summary>
        /// Gives, for example, "Novak Jan [42]", or " [42]" when both names are empty.
        /// </summary>
        public override string ToString()
        {
            return this.LastAndFirstName + " [" + Id.ToString() + "]";
        }

        /// <summary>
        /// Joins the last name and then the first name with one space, leaving out a null or empty
        /// part. "Novak" and "Jan" give "Novak Jan", "Jan" alone gives "Jan", and two empty parts
        /// give an empty string. The setter discards its value.
        /// </summary>
        public string LastAndFirstName { get 
        {
            bool b_lastname  = (!String.IsNullOrEmpty(Lastname));
            bool b_firstname = (!String.IsNullOrEmpty(Firstname));
            
            if (b_lastname && b_firstname) 
            {
                return Lastname + " " + Firstname;
            }
            else if (b_lastname && !b_firstname)
            {
                return Lastname;
            }
            else if (!b_lastname && b_firstname)
            {
                return Firstname;
            }
            else
            {
                return String.Empty;
            }
        }
        set
        {
        }
        }

        /// <summary>
        /// The name of the user's department (empty when it has none); for reports. The setter
        /// ignores its value, as LastAndFirstName's does.
        /// </summary>
        [XmlIgnoreElement]
        [JsonIgnore]
        public string DepartmentName
        {
            // A department found with a null Name also yields the empty string, through the ??
            // operator.
            get { return FentevoObjectCollection<Department>.GetIfSet(DepartmentId)?.Name ?? String.Empty; }
            set { }
        }

        /// <summary>
        /// The name of the user's subunit (empty when it has none); for reports, like DepartmentName.
        /// </summary>
        [XmlIgnoreElement]
        [JsonIgnore]
        public string SubunitName
        {
            get { return FentevoObjectCollection<Subunit>.GetIfSet(SubunitId)?.Name ?? String.Empty; }
            set { }
        }


        /// <summary>
        /// Adds the personal id in brackets when there is one, as in "Novak Jan (A17)"; with no
        /// personal id the result equals LastAndFirstName.
        /// </summary>
        public string PersonalName
        {
            get
            {
                if (String.IsNullOrEmpty(PersonalId)) return LastAndFirstName;
                else return LastAndFirstName + " (" + PersonalId + ")";
            }
        }

        /// <summary>
        /// MemberwiseClone makes a shallow copy: the copy shares the lists, DriveRoute and the
        /// Locker with the original.
        /// </summary>
        public User Clone()
        {
            return (User)this.MemberwiseClone();
        }

        /// <summary>
        /// Writes this user's values onto the given user and always returns true. The ref parameter
        /// is never reassigned, so the caller's reference is unchanged. LeaveDays,
        /// AccessGroupsList, Rights, UserCard, FingerTemplate, DriveRoute, DriveRouteData and
        /// isExport are not copied. A null user throws on the first access.
        /// </summary>
        public bool CopyToUser(bool overwriteStatuses, ref User user)
        {
            // Pokud se zmenila karta generujeme zmenu stavu na bodovce
            if (user.Card != this.Card)
            {
                // The card comparison runs before Card is overwritten below; placed after the
                // copy, it would never see a change. With overwriteStatuses false, a target card
                // "100" and a source card "200" leave the target Undefined and stamped with now.
                // With it true, the source's status and timestamp replace that reset.
                user.Card3ProKeyStatus = UserCardKeyStatus.Undefined;
                user.Card3ProKeyStatusChangedAt = DateTime.Now;
            }

            // Id is copied too, so the target takes on this user's identity.
            user.Id      = this.Id;
            user.Firstname = this.Firstname;
            user.Lastname  = this.Lastname;

            user.Memo = this.Memo;
            user.Picture = this.Picture;
            user.CompanyId = this.CompanyId;
            user.DepartmentId = this.DepartmentId;
            user.SubunitId = this.SubunitId;
            user.ExternalId = this.ExternalId;
            user.ExportId = this.ExportId;
            user.Card = this.Card;
            user.PersonalId = this.PersonalId;
            user.Code = this.Code;
            user.Follow = this.Follow;
            user.Hide = this.Hide;
            user.Master = this.Master;
            user.IsAlternativeActionActive = this.IsAlternativeActionActive;
            user.LinkCode = this.LinkCode;
            user.Blocked = this.Blocked;
            // Dynamic access, the last-event fields and the key status are copied only when asked
            // for; otherwise the target keeps its own values or the reset made above.
            if (overwriteStatuses)
            {
                user.DynamicAccess = this.DynamicAccess;
                user.LastEventId = this.LastEventId;
                user.LastEventType = this.LastEventType;
                user.LastEventPlaceId = this.LastEventPlaceId;
                
                user.LastEventTime = this.LastEventTime;
                
                user.Card3ProKeyStatus = this.Card3ProKeyStatus;
                user.Card3ProKeyStatusChangedAt = this.Card3ProKeyStatusChangedAt;
            }
            user.IsTimeAttendance = this.IsTimeAttendance;
            user.IsLoginAllowed = this.IsLoginAllowed;
            user.Username = this.Username;
            user.Password = this.Password;
            user.Language = this.Language;
            user.Email = this.Email;
            user.CardType = this.CardType;
            user.TAStartDate = this.TAStartDate;
            user.CalendarId = this.CalendarId;
            user.UseKeypad = this.UseKeypad;
            user.ValidFrom = this.ValidFrom;
            user.ValidTill = this.ValidTill;
            user.Pin = this.Pin;
            user.LostCard = this.LostCard;
            user.MobileCard = this.MobileCard;
            user.EditOwnTA = this.EditOwnTA;
            user.EditOwnYearData = this.EditOwnYearData;
            user.ProcessOwnAbsences = this.ProcessOwnAbsences;
            user.ProcessOwnPermits = this.ProcessOwnPermits;
            user.ProcessOwnOvertimes = this.ProcessOwnOvertimes;
            user.CustomField1 = this.CustomField1;
            user.CustomField2 = this.CustomField2;
            user.CustomField3 = this.CustomField3;
            user.ViewOwnTimeAndAttendance = this.ViewOwnTimeAndAttendance;
            user.AllowPlaceReservations   = this.AllowPlaceReservations;
            user.AllowGuests              = this.AllowGuests;
            user.PaysForLunch             = this.PaysForLunch;
            
            user.FDAnnounceVisitors = this.FDAnnounceVisitors;
            user.FDProccessOwnVisitorAnnounces = this.FDProccessOwnVisitorAnnounces;

            user.UserReferenceId = this.UserReferenceId;
            user.EditOwnUserEditableStatistics = this.EditOwnUserEditableStatistics;

            user.ApproveOwnTA = this.ApproveOwnTA;
            user.AutomaticLunchOrdering = this.AutomaticLunchOrdering;

            user.VehicleRegistrationPlate = this.VehicleRegistrationPlate;

            user.ProcessOwnPresence = this.ProcessOwnPresence;

            user.CRMFullAccess = this.CRMFullAccess;

            user.LastChange = this.LastChange;
            user.ProcessOwnTaCorrections = this.ProcessOwnTaCorrections;
            user.ProcessOwnOvertimes = this.ProcessOwnOvertimes;
            user.Active = this.Active;
            user.WorkplaceId = this.WorkplaceId;
            user.IsWorkSchedulable = this.IsWorkSchedulable;

            return true;
        }
        /// <summary>
        /// Builds a new UserCard from the user's card fields, with these fixed values: Status
        /// Active, AccessGroupId 0, MobileCard false, an empty description, HolderId 0, holder type
        /// User and assignment Primary. CardMediaType comes from GetIDType.
        /// </summary>
        public UserCard ToUserCard()
        {
            UserCard card = new UserCard
            {
                UserId = this.Id,
                Card = this.Card,
                Pin = this.Pin,
                UseKeypad = this.UseKeypad,
                Status = UserCardStatus.Active,
                ValidFrom = this.ValidFrom,
                ValidTill = this.ValidTill,
                AccessGroupId = 0,
                LostCard = this.LostCard,
                MobileCard = false,
                UserReferenceId = this.UserReferenceId,

                Card3ProKeyStatus = this.Card3ProKeyStatus,
                Card3ProKeyStatusChangedAt = this.Card3ProKeyStatusChangedAt,

                CardType = this.CardType,
                CardDescription = String.Empty,
                HolderId = 0,
                HolderType = CardHolderType.User,
                AssignedStatus = AssignedStatus.Primary,

                CardMediaType = this.GetIDType()
            };
            return card;
        }

        /// <summary>
        /// Checks UseKeypad first, then MobileCard, then CardType, so a user with both UseKeypad
        /// and MobileCard set gets KeypadPIN. A CardType other than Card or
        /// VehicleRegistrationPlate falls out of the switch and gets CardNumber.
        /// </summary>
        public UserIDType GetIDType()
        {
            if (UseKeypad) return UserIDType.KeypadPIN;
            else if (MobileCard) return UserIDType.MobilePhone;
            else
            {
                switch (this.CardType)
                {
                    case UserCardType.Card:
                        {
                            return UserIDType.CardNumber;
                        }

                    case UserCardType.VehicleRegistrationPlate:
                        {
                            return UserIDType.CarNumberPlate; //SPZ
                        }
                }
            }
            return UserIDType.CardNumber;
        }
    }
}
