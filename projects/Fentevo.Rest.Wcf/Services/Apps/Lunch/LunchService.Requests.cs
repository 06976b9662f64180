/*
 * Defines the request and response shapes for the lunch and hotel service operations. Each shape
 * is a plain property bag, marked for XmlSerializer (XmlRoot, XmlAttribute, XmlElement), for data
 * contract serialization (DataContract, DataMember), or for both. Where a data contract needs a
 * DateTime, it is carried as a string through a paired property: the getter formats it with the
 * "s" sortable pattern and the setter reads it back with DateTime.Parse. Most responses derive
 * from ServiceResponseBase, expose integer status constants, and create their lists in the
 * constructor so a new response starts with empty lists instead of null.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using Fentevo.Application.Repositories.Hotel;
using Fentevo.Domain;
using Fentevo.Domain.Lunch;
using Fentevo.FentevoLib.Definitions;
using Fentevo.Rest.Shared.Responses;

namespace Fentevo.Rest.Services.Apps.Lunch
{
    /// <summary>
    /// XmlRoot without a name makes the root element take the class name, LunchDaysRequest.
    /// </summary>
    [XmlRoot]
    public class LunchDaysRequest
    {
        /// <summary>
        /// XmlAttribute without a name keeps the property name exactly, so the attribute is spelled
        /// startDate with a lowercase s, unlike PlaceId.
        /// </summary>
        [XmlAttribute]
        public DateTime startDate { get; set; }
    
        [XmlAttribute]
        public int PlaceId { get; set; }
    };
}

namespace Fentevo.Rest.Services.Apps.Lunch
{
    /// <summary>
    /// Every member is an XML attribute, so a guest is sent as one flat element. Any int or bool
    /// attribute left out of the request stays 0 or false.
    /// </summary>
    [XmlRoot]
    public class LunchGuestsRequest
    {
        [XmlAttribute]
        public int GuestId { get; set; }

        [XmlAttribute]
        public string Firstname { get; set; }

        [XmlAttribute]
        public string Lastname { get; set; }

        [XmlAttribute]
        public string Company { get; set; }

        [XmlAttribute]
        public int PlaceId { get; set; }

        [XmlAttribute]
        public int IntervalId { get; set; }

        [XmlAttribute]
        public int ScheduleId { get; set; }

        [XmlAttribute]
        public int MenuId { get; set; }

        /// <summary>
        /// If the attribute is missing, the value stays default(DateTime), which is
        /// DateTime.MinValue.
        /// </summary>
        [XmlAttribute]
        public DateTime GuestDate { get; set; }

        [XmlAttribute]
        public bool IsFrontDeskVisitor { get; set; }
    }
}

namespace Fentevo.Rest.Services.Apps.Lunch { 


    /// <summary>
    /// The explicit root and attribute names are the wire names. Clients must send
    /// lunch_location_intervals_request with a placeid attribute, not the C# class and property
    /// names.
    /// </summary>
    [XmlRoot("lunch_location_intervals_request")]
    public class LunchGetLocationIntervalsRequest {
        [XmlAttribute("placeid")]
        public int PlaceId { get; set; }
    }


}

namespace Fentevo.Rest.Services.Apps.Lunch
{
    /// <summary>
    /// UserId and VisitorId are separate attributes. A request may carry either one, and the one
    /// not sent is 0.
    /// </summary>
    [XmlRoot]
    public class LunchGetMenuesRequest
    {
        [XmlAttribute]
        public int UserId { get; set; }
        [XmlAttribute]
        public int VisitorId { get; set; }
        
        [XmlAttribute]
        public int PlaceId { get; set; }
        
        [XmlAttribute]
        public DateTime DateFrom { get; set; }
        
        [XmlAttribute]
        public DateTime DateTo { get; set; }
        
    }
}

namespace Fentevo.Rest.Services.Apps.Lunch
{
    /// <summary>
    /// There is no XmlRoot here, and XmlSerializer then falls back to the class name,
    /// LunchGetSchedulesRequest, for the root element.
    /// </summary>
    public class LunchGetSchedulesRequest
    {
        [XmlAttribute]
        public int PlaceId { get; set; }
        
        [XmlAttribute]
        public int IntervalId { get; set; }
        
    }
}

namespace Fentevo.Rest.Services.Apps.Lunch
{
    [XmlRoot]
    public class LunchGetUserLastOrderRequest
    {
        [XmlAttribute]
        public int UserId { get; set; }
    }
}

namespace Fentevo.Rest.Services.Apps.Lunch
{
    /// <summary>
    /// Only the root is renamed. PlaceId has no explicit name, so its attribute keeps the spelling
    /// PlaceId.
    /// </summary>
    [XmlRoot("lunch_location_settings_request")]
    public class LunchLocationSettingsRequest
    {
        
        [XmlAttribute]
        public int PlaceId { get; set; }
        
    }
}

namespace Fentevo.Rest.Services.Apps.Lunch
{
    /// <summary>
    /// As a data contract, only the members marked DataMember are serialized, each under its
    /// property name.
    /// </summary>
    [DataContract]
    public class LunchMealsStatusRequest
    {
        /// <summary>
        /// This DateTime is serialized directly by the data contract serializer, not through a
        /// string proxy like the dates in LunchMenuOrderRequest.
        /// </summary>
        [DataMember]
        public DateTime Date { get; set; }
        [DataMember]
        public int PlaceId { get; set; }
        [DataMember]
        public int IntervalId { get; set; }
    }
}

namespace Fentevo.Rest.Services.Apps.Lunch
{
    /// <summary>
    /// Carries both XML and data contract attributes, so the two serializers see different member
    /// sets. Date appears only in the XML form, and in the data contract form DateFrom and DateTo
    /// travel as strings.
    /// </summary>
    [XmlRoot]
    [DataContract]
    public class LunchMenuOrderRequest
    {
        
        [XmlAttribute]
        [DataMember]
        public int UserId { get; set; }
        
        /// <summary>
        /// Date has no DataMember, so a data contract client cannot set it. It stays
        /// DateTime.MinValue unless XML is used.
        /// </summary>
        [XmlAttribute]
        public DateTime Date { get; set; }
        
        [XmlAttribute]
        [DataMember]
        public int MenuId { get; set; }
        
        [XmlAttribute]
        [DataMember]
        public int PlaceId { get; set; }
        
        [XmlAttribute]
        [DataMember]
        public int IntervalId { get; set; }
        
        [XmlAttribute]
        [DataMember]
        public int ScheduleId { get; set; }

        /// <summary>
        /// IgnoreDataMember keeps the raw DateTime out of the data contract. DateFromJSON carries
        /// the value under the same name instead.
        /// </summary>
        [XmlAttribute]
        [IgnoreDataMember]
        public DateTime DateFrom { get; set; }

        [DataMember(Name = "DateFrom")]
        public string DateFromJSON
        {
            // The "s" pattern writes the date and time to whole seconds with no offset. A value
            // holding 250 milliseconds therefore comes back with 0 milliseconds after a round
            // trip.
            get { return DateFrom.ToString("s"); }
            // DateTime.Parse throws on null or unreadable text. Unlike HotelReportRequest, this
            // property has no way to express a missing date.
            set { DateFrom = DateTime.Parse(value); }
        }

        [XmlAttribute]
        [IgnoreDataMember]
        public DateTime DateTo { get; set; }
        
        [DataMember(Name="DateTo")]
        public string DateToJSON
        {
            // Same format as DateFromJSON, so both ends of the range lose their fractional seconds
            // in the same way.
            get { return DateTo.ToString("s"); }
            set { DateTo = DateTime.Parse(value); }
        }

        [DataMember]
        public int OperationType { get; set; }

        /// <summary>
        /// The enum is serialized by the data contract serializer under the name ChangeType.
        /// </summary>
        [DataMember]
        public LunchOrderChangeType ChangeType { get; set; }

        [DataMember]
        public int LunchMenuTypeId { get; set; }

        [DataMember]
        public int LunchMenuPosition { get; set; }

        /// <summary>
        /// XmlElement on a list writes each id as its own repeated UserIds element directly under
        /// the root, with no wrapping element. In the data contract it is a normal array member.
        /// </summary>
        [XmlElement]
        [DataMember]
        public List<int> UserIds { get; set; }

        [XmlAttribute]
        [DataMember]
        public bool ChangeAllIntervals { get; set; }
    }
}

namespace Fentevo.Rest.Services.Apps.Lunch
{
    /// <summary>
    /// The constructor creates ServedLunches, so a request with no served entries holds an empty
    /// list instead of null.
    /// </summary>
    public class LunchMenuServedRequest
    {
        public LunchMenuServedRequest()
        {
            ServedLunches = new List<LunchMenuServedData>();
        }

        /// <summary>
        /// Each served entry becomes a repeated ServedLunches element with its data in attributes.
        /// </summary>
        [XmlElement]
        public List<LunchMenuServedData> ServedLunches { get; set; }
    }
}

namespace Fentevo.Rest.Services.Apps.Lunch {


    public class LunchMenuServedData
    {
        /// <summary>
        /// Int64 keeps the full range of the id. The other ids in the entry are int.
        /// </summary>
        [XmlAttribute]
        public Int64 CacheId { get; set; }

        [XmlAttribute]
        public DateTime TimeServed { get; set; }

        [XmlAttribute]
        public int UserId { get; set; }

        [XmlAttribute]
        public int MenuId { get; set; }

        [XmlAttribute]
        public int PlaceId { get; set; }

        [XmlAttribute]
        public int IntervalId { get; set; }
        
        /// <summary>
        /// Card is free text taken as given, and can be absent (null) when no card attribute is
        /// sent.
        /// </summary>
        [XmlAttribute]
        public string Card { get; set; }

        [XmlAttribute]
        public int VisitorId { get; set; }
        
    }
}

namespace Fentevo.Rest.Services.Apps.Lunch {

    /// <summary>
    /// There are no serialization attributes, so XmlSerializer writes both members as child
    /// elements. DefaultMeals is never created here and may be null.
    /// </summary>
    public class LunchUserDefaultMealsRequest
    {
        public int UserId { get; set; }
        
        public List<LunchUserDefaultMeal> DefaultMeals { get; set; }
    }
}

namespace Fentevo.Rest.Services.Apps.Lunch
{
    /// <summary>
    /// The date handling matches LunchMenuOrderRequest: the DateTime properties are ignored, and
    /// string proxies in "s" format take their names.
    /// </summary>
    [DataContract]
    public class LunchUserSelectedMealsRequest
    {
        [DataMember]
        public List<int> UserIds { get; set; }

        [DataMember]
        public int PlaceId { get; set; }

        [DataMember]
        public int IntervalId { get; set; }

        [IgnoreDataMember]
        public DateTime DateFrom { get; set; }
        [DataMember(Name = "DateFrom")]
        public string DateFromJson
        {
            // Formats to whole seconds with no offset. The setter below throws if the client sends
            // null or text that cannot be parsed.
            get { return DateFrom.ToString("s"); }
            set { DateFrom = DateTime.Parse(value); }
        }

        [IgnoreDataMember]
        public DateTime DateTo { get; set; }
        [DataMember(Name = "DateTo")]
        public string DateToJson
        {
            get { return DateTo.ToString("s"); }
            set { DateTo = DateTime.Parse(value); }
        }
        
        /// <summary>
        /// A VisitorId is sent even when UserIds is used, and it is 0 if the client leaves it out.
        /// </summary>
        [DataMember]
        public int VisitorId { get; set; }
    }
}

namespace Fentevo.Rest.Services.Apps.Lunch
{
    /// <summary>
    /// The date lists hold strings, not DateTime, so their text format is fixed by whatever code
    /// fills them.
    /// </summary>
    [XmlRoot]
    public class LunchDaysResponse : ServiceResponseBase
    {

        /// <summary>
        /// A negative status constant, kept separate from positive values.
        /// </summary>
        public const int NotLunchLocation = -1;

        public LunchDaysResponse()
        {
            StringDates = new List<string>();
            HolidayDates = new List<string>();
        }

        /// <summary>
        /// XmlArray wraps the items in one StringDates element, with each date as a string child
        /// element.
        /// </summary>
        [XmlArray]
        public List<string> StringDates { get; set; }

        [XmlArray]
        public List<string> HolidayDates { get; set; }
    }
}

namespace Fentevo.Rest.Services.Apps.Lunch {

    [XmlRoot]
    public class LunchGuestsResponse :ServiceResponseBase
    
    {
        /// <summary>
        /// The positive codes 1 to 5 are distinct within this class. Each names one reason a guest
        /// request was refused.
        /// </summary>
        public const int VisitorNotSelected = 1;
        public const int NotEnoughVisitorInformation = 2;
        public const int MealNotSelected = 3;
        public const int VisitorNotFound = 4;
        public const int NotCurrentUsersVisitor = 5;

        public LunchGuestsResponse()
        {
            this.meals = new List<LunchUserSelectedMeal>();
            this.guests = new List<Visitor>();
        }

        /// <summary>
        /// The property names are lowercase, and XmlSerializer writes them as given, so the
        /// elements are meals and guests.
        /// </summary>
        public List<LunchUserSelectedMeal> meals { get; set; }

        public List<Visitor> guests { get; set; }
    }
}

namespace Fentevo.Rest.Services.Apps.Lunch
{
    public class LunchGetMenuesResponse : ServiceResponseBase
    {
        public LunchGetMenuesResponse()
        {
            Menus = new List<LunchMenu>();
        }

        public List<LunchMenu> Menus { get; set; }
        
    }
}

namespace Fentevo.Rest.Services.Apps.Lunch
{
    /// <summary>
    /// The constructor creates OrderedMenuIds, so a failed request still returns an empty list.
    /// </summary>
    public class LunchGetOrderedMenuIdsResponse : ServiceResponseBase
    {
        public LunchGetOrderedMenuIdsResponse()
        {
            OrderedMenuIds = new   List<LunchGetOrderedMenuIdData>();
        }

        /// <summary>
        /// The codes run from 1 to 4 and then from -5 to -7. Each value is distinct within this
        /// class.
        /// </summary>
        public const int InvalidRequest = 1;
        public const int LunchForIntervalAlreadyServed = 2;
        public const int CodeksOffline = 3;
        public const int CannotOrderLunchDueToDayLimit = 4;
        public const int UserDoesntHaveEditRight = -5;
        public const int StatusCannotOrderOnSelectedDay = -6;
        public const int StatusCannotOrderInLockedPeriod = -7;
        
        public List<LunchGetOrderedMenuIdData> OrderedMenuIds { get; set; }
    }

    public class LunchGetOrderedMenuIdData
    {
        // Empty CTor needed for XMLSerialization
        public LunchGetOrderedMenuIdData()
        {
           
        }

        /// <summary>
        /// The status argument is stored as LunchStatus. The remaining arguments map one to one
        /// onto the properties of the same names.
        /// </summary>
        public LunchGetOrderedMenuIdData(int menuId, int menuGroupId, DateTime date, int scheduleId, int intervalId, int status)
        {
            MenuId = menuId;
            MenuGroupId = menuGroupId;
            Date = date;
            ScheduleId = scheduleId;
            IntervalId = intervalId;
            LunchStatus = status;
        }

        public int MenuId { get; set; }
        public int MenuGroupId { get; set; }
        public DateTime Date { get; set; }
        public int ScheduleId { get; set; }
        public int IntervalId { get; set; }
        public int LunchStatus { get; set; }
    }
}

namespace Fentevo.Rest.Services.Apps.Lunch
{
    public class LunchGetSchedulesResponse : ServiceResponseBase
    {
        public LunchGetSchedulesResponse()
        {
            Schedules = new List<LunchSchedule>();
        }


        public List<LunchSchedule> Schedules { get; set; }
    }
}

namespace Fentevo.Rest.Services.Apps.Lunch
{
    /// <summary>
    /// Does not derive from ServiceResponseBase, so it carries only the three ids as attributes,
    /// with no base response members.
    /// </summary>
    [XmlRoot]
    public class LunchGetUserLastOrderResponse
    {
        [XmlAttribute]
        public int PlaceId { get; set; }

        [XmlAttribute]
        public int IntervalId { get; set; }

        [XmlAttribute]
        public int ScheduleId { get; set; }
    }
}

namespace Fentevo.Rest.Services.Apps.Lunch
{
    /// <summary>
    /// All three lists are created up front, so a place with no settings, menu types or groups
    /// serializes empty lists.
    /// </summary>
    public class LunchLocationSettingsResponse : ServiceResponseBase
    {
        public LunchLocationSettingsResponse()
        {
            Settings = new List<Setting>();
            MenuTypes = new List<LunchMenuType>();
            MenuGrouping=new List<LunchMenuGroup>();
        }

        public List<Setting> Settings { get; set; }
        public List<LunchMenuType> MenuTypes { get; set; }
        public List<LunchMenuGroup> MenuGrouping { get; set; }
    }
}

namespace Fentevo.Rest.Services.Apps.Lunch
{
    public class LunchMealsStatusResponse : ServiceResponseBase
    {
        public LunchMealsStatusResponse()
        {
            MealStatuses = new List<LunchMealStatus>();
        }

        public List<LunchMealStatus> MealStatuses { get; set; }
    }
    

    /// <summary>
    /// Counts one meal: how many were ordered and how many were used.
    /// </summary>
    [XmlRoot]
    public class LunchMealStatus
    {
        /// <summary>
        /// Sets both counts to 0 explicitly, the same value int already defaults to.
        /// </summary>
        public LunchMealStatus()
        {
            UsedMeals = 0;
            OrderedMeals = 0;
        }

        [XmlAttribute]
        public int MealId { get; set; }
        [XmlAttribute]
        public int UsedMeals { get; set; }
        [XmlAttribute]
        public int OrderedMeals { get; set; }
    }
}

namespace Fentevo.Rest.Services.Apps.Lunch
{
    /// <summary>
    /// SavedIds holds long values, matching the Int64 CacheId type in LunchMenuServedData.
    /// </summary>
    public class LunchMenuServedResponse : ServiceResponseBase
    {
        public LunchMenuServedResponse()
        {
            SavedIds = new List<long>();
        }
        public List<long> SavedIds { get; set; }
    }
}

namespace Fentevo.Rest.Services.Apps.Lunch
{
    

    /// <summary>
    /// Several properties share their names with their element types. The constructor creates all
    /// six lists so none is null.
    /// </summary>
    public class LunchUserDefaultMealsResponse : ServiceResponseBase
    {
        public LunchUserDefaultMealsResponse()
        {
            LunchUserDefaultMeal = new List<LunchUserDefaultMeal>();
            Place = new List<Domain.Place>();
            Interval = new List<Interval>();
            MenuGroup = new List<LunchMenuGroup>();
            MenuType = new List<LunchMenuType>();
            Schedule = new List<LunchSchedule>();
        }

        /// <summary>
        /// The fully qualified type sits beside a property of the same name. Place on the next line
        /// is qualified with Domain the same way.
        /// </summary>
        public List<Domain.Lunch.LunchUserDefaultMeal> LunchUserDefaultMeal { get; set; }
        public List<Domain.Place> Place { get; set; }
        public List<Interval> Interval  { get; set; }
        public List<LunchMenuGroup> MenuGroup  { get; set; }
        public List<LunchMenuType> MenuType { get; set; }
        public List<LunchSchedule> Schedule { get; set; }
    }


}

namespace Fentevo.Rest.Services.Apps.Lunch
{
    [DataContract]
    public class LunchUserSelectedMealsResponse : ServiceResponseBase
    {
        /// <summary>
        /// Negative result codes for an empty user selection and for users the caller has no right
        /// to see.
        /// </summary>
        public const int ResultNoUsersSelected = -1;
        public const int ResultNoRightForUsers = -2;

        /// <summary>
        /// Every list exposed as a DataMember starts empty, so an error response still serializes
        /// six empty arrays.
        /// </summary>
        public LunchUserSelectedMealsResponse()
        {
            Users = new List<MinimalUser>();
            Places = new List<Place>();
            Intervals = new List<Interval>();
            Schedules = new List<LunchSchedule>();
            Meals = new List<LunchUserSelectedMeal>();
            Menus = new List<LunchMenu>();
        }

        [DataMember]
        public List<MinimalUser> Users { get; set; }

        [DataMember]
        public List<Place> Places { get; set; }

        [DataMember]
        public List<Interval> Intervals { get; set; }

        [DataMember]
        public List<LunchSchedule> Schedules { get; set; }

        [DataMember]
        public List<LunchUserSelectedMeal> Meals { get; set; }

        [DataMember]
        public List<LunchMenu> Menus { get; set; }
    }
}

namespace Fentevo.Rest.Services.Apps.Lunch
{
    /// <summary>
    /// Marked for both serializers. Users is written as repeated XML elements and as a data
    /// contract array.
    /// </summary>
    [XmlRoot]
    [DataContract]
    public class LunchUsersResponse : ServiceResponseBase
    {
        public LunchUsersResponse()
        {
            this.Users = new List<MinimalUser>();
        }

        
        [XmlElement]
        [DataMember]
        public List<MinimalUser> Users { get; set; }
    }
}

namespace Fentevo.Rest.Services.Apps.Hotel
{

    /// <summary>
    /// Has no members, so it serializes as an empty root element.
    /// </summary>
    [XmlRoot]
    public class HotelGeneralRequest
    {
    }
}

namespace Fentevo.Rest.Services.Apps.Hotel
{

    [XmlRoot]
    public class HotelGeneralResponse
    {
        /// <summary>
        /// Each User is written as a repeated hotelCard element. No constructor creates the list,
        /// so it may be null.
        /// </summary>
        [XmlElement("hotelCard")]
        public List<User> HotelCards { get; set; }
    }
}

namespace Fentevo.Rest.Services.Apps.Hotel
{

    /// <summary>
    /// A large attribute-only request. Any int, bool, enum or DateTime attribute that is left out
    /// keeps its default, for example DateTime.MinValue for BirthDate, ValidFrom and ValidTo.
    /// </summary>
    [XmlRoot]
    public class HotelGuestRequest
    {
        [XmlAttribute]
        public int VisitorId { get; set; }

        [XmlAttribute]
        public int ActiveVisitorId { get; set; }

        [XmlAttribute]
        public string Firstname { get; set; }

        [XmlAttribute]
        public string Lastname { get; set; }

        [XmlAttribute]
        public string Company { get; set; }

        [XmlAttribute]
        public string Email { get; set; }

        [XmlAttribute]
        public string Notes { get; set; }

        [XmlAttribute]
        public string Phone { get; set; }

        [XmlAttribute]
        public DateTime BirthDate { get; set; }

        [XmlAttribute]
        public string Address { get; set; }

        [XmlAttribute]
        public string City { get; set; }

        [XmlAttribute]
        public string PostCode { get; set; }

        [XmlAttribute]
        public string Country { get; set; }

        [XmlAttribute]
        public string DocumentNumber { get; set; }

        /// <summary>
        /// As an XML attribute, the enum is written and read by its member name.
        /// </summary>
        [XmlAttribute]
        public DocumentType Document { get; set; }

        [XmlAttribute]
        public string Card { get; set; }

        [XmlAttribute]
        public DateTime ValidFrom { get; set; }

        [XmlAttribute]
        public DateTime ValidTo { get; set; }

        [XmlAttribute]
        public bool ManualSendMail { get; set; }

        [XmlAttribute]
        public bool SingleRecordPerGroupReservation { get; set; }

        /// <summary>
        /// GuestCards and HotelRoomIds are written as repeated child elements. Nothing here creates
        /// them, so they can be null.
        /// </summary>
        [XmlElement]
        public List<GuestCard> GuestCards { get; set; }

        [XmlElement]
        public List<int> HotelRoomIds { get; set; }
    }

    /// <summary>
    /// The same card shape appears in HotelGuestRequest, HotelHardwareRequest and
    /// HotelHardwareResponse, with its data in attributes.
    /// </summary>
    public class GuestCard
    {
        [XmlAttribute]
        public int GuestCardId { get; set; }

        [XmlAttribute]
        public int RoomId { get; set; }

        [XmlAttribute]
        public string Card { get; set; }

        /// <summary>
        /// Like Document in the guest request, the card type enum is written by its member name.
        /// </summary>
        [XmlAttribute]
        public GuestCardTypes CardType { get; set; }
    }
}

namespace Fentevo.Rest.Services.Apps.Hotel
{

    [XmlRoot]
    public class HotelGuestResponse : ServiceResponseBase
    {
        public const int StatusCardAllreadyInUse = -2;
        public const int StatusVisitorIdNotPresent = -3;
        public const int StatusCouldntGenerateCode = -4;
        public const int StatusNoHotelRoomsSelected = -4;
        public const int StatusRoomsNotAvailable = -5;

        /// <summary>
        /// These fields are set only by the code that builds the response. Reference-typed elements
        /// that are left null are simply not written.
        /// </summary>
        [XmlElement]
        public Visitor SingleVisitor { get; set; }

        [XmlElement]
        public ActiveVisitor SingleActiveVisitor { get; set; }

        [XmlElement]
        public List<ActiveVisitor> HotelVisitors { get; set; }

        /// <summary>
        /// An int element is always written, so an access code that was never set appears as 0.
        /// </summary>
        [XmlElement]
        public int HotelAccessCode { get; set; }
    }
}

namespace Fentevo.Rest.Services.Apps.Hotel
{
    /// <summary>
    /// Every member carries both XmlAttribute or XmlElement and DataMember, so XML and data
    /// contract clients see the same fields.
    /// </summary>
    [XmlRoot]
    [DataContract]
    public class HotelHardwareRequest
    {
        [XmlAttribute]
        [DataMember]
        public int PlaceId { get; set; }

        [XmlAttribute]
        [DataMember]
        public string LocationName { get; set; }

        [XmlAttribute]
        [DataMember]
        public int ControllerId { get; set; }

        /// <summary>
        /// Pass for identify key
        /// </summary>
        [XmlAttribute]
        [DataMember]
        public int HotelKitId { get; set; }

         /// <summary>
        /// Attached on controller reader, dif for each reader
        /// </summary>
        [XmlAttribute]
        [DataMember]
        public int ReaderNumber { get; set; }

        /// <summary>
        /// Unique for serial or tcp commline, will be stored for changes.
        /// </summary>
        [XmlAttribute]
        [DataMember]
        public int CommunicationLineId { get; set; }

        /// <summary>
        /// Address of controller on commline, AddressCode is unique on commlinId.
        /// </summary>
        [XmlAttribute]
        [DataMember]
        public int ControllerAddress { get; set; }

        /// <summary>
        /// The two flags are independent booleans that default to false when they are not sent.
        /// </summary>
        [XmlAttribute]
        [DataMember]
        public bool IsCommonAccess { get; set; }

        [XmlAttribute]
        [DataMember]
        public bool IsEmbeadedCommunication { get; set; }

        [XmlAttribute]
        [DataMember]
        public String CommunicationLineAddress { get; set; }

        [XmlAttribute]
        [DataMember]
        public string Address { get; set; }
        
        /// <summary>
        /// The fully qualified generic list is the same type used elsewhere in this namespace. Both
        /// lists are written as repeated XML elements and may be null.
        /// </summary>
        [XmlElement]
        [DataMember]
        public System.Collections.Generic.List<GuestCard> GuestCards { get; set; }

        [XmlElement]
        [DataMember]
        public System.Collections.Generic.List<int> CommonPlaceIds { get; set; }
     };
}

namespace Fentevo.Rest.Services.Apps.Hotel
{
    [XmlRoot]
    public class HotelHardwareResponse : ServiceResponseBase
    {
        /// <summary>
        /// Negative status codes from -1 to -5, each distinct within this class.
        /// </summary>
        public const int StatusCommLineEmptyOrAlreadyPresent = -1;
        public const int NoControllerForSelectedId = -2;
        public const int NoProtocolReadersOnController = -3;
        public const int StatusProtocolAddressInUse = -4;
        public const int StatusControllerNotFound = -5;
        

        /// <summary>
        /// Only GuestCards is created here, so a response always holds a list, possibly an empty
        /// one.
        /// </summary>
        public HotelHardwareResponse()
        {
            GuestCards = new List<GuestCard>();
        }

        [XmlElement]
        public List<GuestCard> GuestCards { get; set; }
    }
}

namespace Fentevo.Rest.Services.Apps.Hotel
{
    /// <summary>
    /// Unlike the lunch requests, the dates here are nullable, so a client can leave either end of
    /// the range open.
    /// </summary>
    [DataContract]
    public class HotelReportRequest
    {
        [IgnoreDataMember]
        public DateTime? DateFrom { get; set; }
        [DataMember(Name = "DateFrom")]
        public string DateFromJSON
        {
            // A missing date is written as null rather than as a formatted DateTime.MinValue, and
            // a present date uses the "s" pattern to whole seconds.
            get { return DateFrom.HasValue ? DateFrom.Value.ToString("s") : null; }
            // A null value leaves DateFrom unset, matching what the getter writes for it.
            set { DateFrom = value == null ? (DateTime?)null : DateTime.Parse(value); }
        }

        [IgnoreDataMember]
        public DateTime? DateTo { get; set; }
        [DataMember(Name = "DateTo")]
        public string DateToJSON
        {
            get { return DateTo.HasValue ? DateTo.Value.ToString("s") : null; }
            // Same rule as DateFromJSON: a null value leaves DateTo unset.
            set { DateTo = value == null ? (DateTime?)null : DateTime.Parse(value); }
        }

        /// <summary>
        /// Three independent filters, each defaulting to false when it is not sent.
        /// </summary>
        [DataMember]
        public bool ShowArrivingGuests { get; set; }
        [DataMember]
        public bool ShowCurrentGuests { get; set; }
        [DataMember]
        public bool ShowDepartingGuests { get; set; }

        [DataMember]
        public bool SaveReport { get; set; }
    }
}

namespace Fentevo.Rest.Services.Apps.Hotel
{

    /// <summary>
    /// The constructor creates DisplayData. Filename and url are strings that stay null unless they
    /// are set.
    /// </summary>
    [DataContract]
    public class HotelReportResponse : ServiceResponseBase
    {
        public HotelReportResponse()
        {
            DisplayData = new List<ReportDisplayData>();
        }

        [DataMember]
        public List<ReportDisplayData> DisplayData { get; set; }
        
        [DataMember]
        public string Filename { get; set; }

        /// <summary>
        /// The lowercase name is used unchanged as the data member name url.
        /// </summary>
        [DataMember]
        public string url { get; set; }
    }
}
