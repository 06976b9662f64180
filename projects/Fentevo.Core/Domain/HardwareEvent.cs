/*
 * Models a hardware event record that is mapped to a database table and serialized to XML, JSON
 * and data contracts, alongside three small travel-related data classes. Stored fields such as
 * EventId, Button, UserId and UserToken feed computed display properties. On every read, these
 * look up EventType, KeypadButton or User objects in FentevoObjectCollection and translate labels
 * through TranslationManager; their setters ignore assigned values. UtcEventTime is EventTime
 * shifted back by UTCOffset plus DSTDelta minutes, and it anchors a 10-second live window. Within
 * that window, WaitProcessing blocks until ReleaseProcessing is called on the same instance.
 */
using System.Runtime.Serialization;
using System.Xml.Serialization;
using System.Text.Json.Serialization;
using Fentevo.DomainMapper;
using Fentevo.FentevoLib.Utils;
using Fentevo.FentevoLib.Translations;
using Fentevo.Domain.TA;
using PelmeRia;


namespace Fentevo.Domain
{

  /// <summary>
  /// Fentevo event received from Hardware.
  /// 
  /// Event holds information about the event that has occurred in the system, including the event type, the reader, the button code, and the time the event occurred. It also keeps reference to the hardware (hw) event.
  /// </summary>
  /// <remarks>Event corresponds to a record in the [HardwareEvents] table in DB. Whenever possible use a <see cref="XmlRootAttribute"/> in named "event".</remarks>
  /// 
  [XmlRoot( "event" )]
  [DBTable( UsedInMobile = true )]
  [DataContract]
  public class HardwareEvent
  {
    /// <summary>
    /// Persisted as the primary key and exposed in JSON under the name DT_RowId rather than Id.
    /// </summary>
    [XmlAttribute( "id" )]
    [PrimaryKey]
    [JsonPropertyName( "DT_RowId" )] 
    public int Id { get; set; }

    /// <summary>
    /// Indexed and written to XML, but left out of JSON output.
    /// </summary>
    [XmlAttribute( "controllerid" )]
    [JsonIgnore]
    [Property( Index = "IX_HardwareEvents_ControllerId" )]
    public int ControllerId { get; set; }

    [XmlAttribute( "eventid" )]
    [Property( Index = "IX_HardwareEvents_EventId" )]
    [DataMember]
    public int EventId { get; set; }

    /// <summary>
    /// Recomputed on each read by checking EventId against EventNumbers.TAEvents, so changing
    /// EventId changes the result immediately.
    /// </summary>
    [XmlIgnoreElement]
    [JsonIgnore]
    public bool IsTimeAttendance => EventNumbers.TAEvents.Contains( EventId );

    [XmlElement( "eventtype" )]
    [DataMember]
    public EventType EventType
    {
      get
      {
        // Looks up the EventType whose Code equals EventId; EventName checks this same lookup for
        // null, so a missing type yields null here.
        return FentevoObjectCollection<EventType>.GetOneByPropertyIfSet( "Code", EventId );
      }
      set
      {
      }
    }

    [XmlAttribute( "eventname" )]
    [DataMember]
    public string EventName
    {
      // The result depends on the event type. With no type for EventId 12, it returns "12". With a
      // translation keyword, it returns the translated keyword (falling back to Name) followed by
      // Append. With a null or empty keyword, it returns Name alone, without Append.
      get
      {
        EventType eventObj;
        if( (eventObj = FentevoObjectCollection<EventType>.GetOneByPropertyIfSet( "Code", EventId )) == null )
        {
          return EventId.ToString();
        }
        else
        {
          string name = eventObj.TranslationKeyword;
          if( name != null && name != "" )
          {
            name = TranslationManager.Translate( name, eventObj.Name );
            name += eventObj.Append;
          }
          else
          {
            name = eventObj.Name;
          }

          return name;
        }
      }
      set
      {
      }
    }

    [XmlAttribute( "eventnamekeyword" )]
    [DataMember]
    public string EventNameKeyword
    {
      // Unlike EventName, this never translates and never adds Append. It returns the raw keyword,
      // or Name when the keyword is null or empty, or the EventId digits when no type matches.
      get
      {
        var name = "";
        EventType eventObj;
        if( (eventObj = FentevoObjectCollection<EventType>.GetOneByPropertyIfSet( "Code", EventId )) == null )
        {
          name = EventId.ToString();
        }
        else
        {
          if( string.IsNullOrEmpty( eventObj.TranslationKeyword ) )
          {
            name = eventObj.Name;
          }
          else
          {
            name = eventObj.TranslationKeyword;
          }
        }

        return name;
      }
      set
      {
      }
    }

    /// <summary>
    /// Key code of the pressed button; ButtonText treats 0 as no button.
    /// </summary>
    [XmlAttribute( "key" )]
    [Property]
    [DataMember]
    public int Button { get; set; }

    [XmlAttribute( "buttontext" )]
    [DataMember]
    public string ButtonText
    {
      // Button 0 gives an empty string. A code with no matching KeypadButton gives its digits, for
      // example 5 gives "5". Otherwise it returns the button's own ToString.
      get
      {
        if( this.Button == 0 ) return string.Empty;

        var button = FentevoObjectCollection<KeypadButton>.GetOneByPropertyIfSet( "KeyCode", this.Button );

        if( button == null )
        {
          return this.Button.ToString();
        }

        return button.ToString();
      }
      set
      {
      }
    }

    [XmlAttribute( "reader" )]
    [Property]
    [DataMember]
    public int Reader { get; set; }

    /// <summary>
    /// Excluded from JSON, where JsonEventTime carries it instead; UtcEventTime derives the UTC
    /// instant from it.
    /// </summary>
    [XmlAttribute( "time" )]
    [Property( Index = "IX_HardwareEvents_EventTime" )]
    [JsonIgnore]
    public DateTime EventTime { get; set; }

    [JsonPropertyName("EventTime")]
    public string JsonEventTime
    {
      get
      { 
        // The "s" format yields yyyy-MM-ddTHH:mm:ss with no offset or fractional seconds, for
        // example 2024-03-05T14:07:09.
        return EventTime.ToString( "s" );
      }
      set
      {
      }
    }

    /// <summary>
    /// Raw token as read from the device; it is excluded from JSON, and UserTokenProtected gives
    /// the display form.
    /// </summary>
    [XmlAttribute( "usertokenunprotected" )]
    [Property]
    [JsonIgnore]
    public string UserToken { get; set; }

    [XmlIgnoreElement]
    [JsonIgnore]
    public User TokenUser { get; set; }

    [XmlAttribute( "usertoken" )]
    [Property]
    [DataMember( EmitDefaultValue = true )]
    public string UserTokenProtected
    {
      get
      {
        // Masking is checked first. It applies only when UserId resolves to a User and the token
        // is not empty, and the token equals the PIN, the user uses the keypad, or the token type
        // is KEYPAD. A finger token of a keypad user therefore shows asterisks, not the finger
        // label.
        if( UserId != 0 && User != null && UserToken != "" && (User.Pin == UserToken || User.UseKeypad == true || UserTokenType == UserIDType.KEYPAD) )
          return "******";

        if( UserTokenType == UserIDType.FINGER )
        {
          return TranslationManager.Translate( "mm_finger", "Finger" );
        }

        if( UserTokenType == UserIDType.VIRTUALCARD )
        {
          return TranslationManager.Translate( "mm_virtual_card", "Virtual card" );
        }

        if( UserTokenType == UserIDType.REGISTRATIONPLATE )
        {
          return TranslationManager.Translate( "mm_vehicle_registration_plate", "Vehicle registration plate" );
        }

        // Any other token type, including plain cards, falls through to the unmasked token.
        return UserToken;
      }
      set
      {

      }
    }

    [XmlAttribute( "userfollow" )]
    [Property]
    [DataMember]
    public bool UserFollow
    {
      get
      {
        // Without a resolvable user the flag reads false; assigned values are dropped by the empty
        // setter.
        if( UserId != 0 && User != null )
          return User.Follow;
        else
          return false;
      }
      set
      {
      }
    }

    [XmlAttribute( "usermaster" )]
    [Property]
    [JsonIgnore]
    public bool UserMaster
    {
      get
      {
        // Same resolution as UserFollow: false unless UserId is nonzero and a User with that id
        // exists.
        if( UserId != 0 && User != null )
          return User.Master;
        else
          return false;
      }
      set
      {
      }
    }

    [XmlAttribute( "username" )]
    [Property]
    [DataMember]
    public string Username { get; set; }

    [XmlAttribute( "userid" )]
    [DataMember]
    public int LookupUserId
    {
      // Reads the resolved user's Id, so a stored id with no matching User reads back as 0. For
      // example, setting 15 with no user 15 present leaves UserId at 15 but returns 0.
      get => (UserId != 0 && User != null) ? User.Id : 0;
      set => UserId = value;
    }

    /// <summary>
    /// Indexed and persisted, but hidden from XML and JSON; LookupUserId is the serialized view of
    /// it.
    /// </summary>
    [XmlIgnoreElement]
    [Property( Index = "IX_HardwareEvents_UserId" )]
    [JsonIgnore]
    public int UserId { get; set; }

    [XmlIgnoreElement]
    [JsonIgnore]
    public User User => FentevoObjectCollection<User>.GetIfSet( UserId );

    [XmlAttribute( "userpicturesource" )]
    [DataMember]
    public string LookupUserPicture
    {
      get
      {
        // Returns null rather than an empty string when no user resolves.
        if( UserId != 0 && User != null )
        {
          return User.Picture;
        }

        return null;
      }
      set
      {
      }
    }

    [XmlAttribute( "place" )]
    [Property]
    [DataMember(EmitDefaultValue = true)]
    public string PlaceName { get; set; }

    [XmlAttribute( "placeid" )]
    [Property( Index = "IX_HardwareEvents_PlaceId" )]
    [DataMember]
    public int PlaceId { get; set; }

    [XmlAttribute( "department" )]
    [Property]
    [DataMember]
    public string Department { get; set; }

    [XmlAttribute( "cameraimage" )]
    [Property]
    [DataMember]
    public string CameraImage { get; set; }

    [XmlAttribute( "cameraimagethumb" )]
    [Property]
    [DataMember]
    public string CameraImageThumb { get; set; }

    [Property]
    [JsonIgnore]
    public int AccessId { get; set; }

    [XmlIgnoreElement]
    [Property]
    [JsonIgnore]
    public bool Processed { get; set; }

    [XmlIgnoreElement]
    [Property]
    [JsonIgnore]
    public int OriginalControllerId { get; set; }

    [XmlIgnoreElement]
    [Property]
    [JsonIgnore]
    public int OriginalEventId { get; set; }

    [XmlIgnoreElement]
    [Property]
    [JsonIgnore]
    public int OriginalButton { get; set; }

    [XmlIgnoreElement]
    [Property]
    [JsonIgnore]
    public int OriginalReader { get; set; }

    /// <summary>
    /// This and the other Original* fields are mapped columns that are hidden from both XML and
    /// JSON.
    /// </summary>
    [XmlIgnoreElement]
    [Property]
    [JsonIgnore]
    public DateTime OriginalEventTime { get; set; }

    [XmlIgnoreElement]
    [Property]
    [JsonIgnore]
    public string OriginalUserToken { get; set; }

    [XmlAttribute( "requireconfirmation" )]
    [Property( Default = "0" )]
    [DataMember]
    public bool RequireConfirmation { get; set; }

    /// <summary>
    /// Column default is 1 while RequireConfirmation defaults to 0, so rows inserted without these
    /// values read as confirmed and not requiring confirmation.
    /// </summary>
    [XmlAttribute( "confirmed" )]
    [Property( Default = "1" )]
    [DataMember]
    public bool Confirmed { get; set; }

    [XmlAttribute( "confirmedby" )]
    [Property( Default = "0" )]
    [DataMember]
    public int ConfirmedByAdminId { get; set; }

    /// <summary>
    /// A null value means ConfirmedOn was never set; the getter then substitutes a fixed value.
    /// </summary>
    DateTime? dateConfirmedOn = null;

    [XmlAttribute( "confirmedon" )]
    [Property]
    [DataMember]
    public DateTime ConfirmedOn
    {
      // Values not later than DateTime.MinValue plus one day read back as a zero-tick UTC
      // DateTime. For example, setting 0001-01-01 12:00 does not pass the check, so the getter
      // returns tick 0 with Kind Utc.
      get => (dateConfirmedOn.HasValue && dateConfirmedOn > DateTime.MinValue.AddDays( 1 )) ? (DateTime)dateConfirmedOn : new DateTime( 0, DateTimeKind.Utc );
      set => dateConfirmedOn = value;
    }

    [XmlElement( "notes" )]
    [Property]
    [DataMember( EmitDefaultValue = true )]
    public string Notes { get; set; }

    [XmlAttribute( "ignoreinta" )]
    [Property( Default = "0" )]
    [DataMember]
    public bool IgnoreInTA { get; set; }

    /// <summary>
    /// Chooses the label that UserTokenProtected shows for finger, virtual card and registration
    /// plate tokens.
    /// </summary>
    [XmlAttribute( "usertokentype" )]
    [Property( Default = "0" )]
    [JsonIgnore]
    public UserIDType UserTokenType { get; set; }

    [XmlAttribute( "permitid" )]
    [Property( Default = "0" )]
    [DataMember]
    public int PermitId { get; set; }

    [XmlAttribute( "visitorid" )]
    [Property( Default = "0", Index = "IX_HardwareEvents_VisitorId" )]
    [DataMember]
    public int VisitorId { get; set; }

    [XmlAttribute( "eventsource" )]
    [Property( Default = "0" )]
    [DataMember]
    public EventSource EventSource { get; set; }

    [XmlAttribute( "ipaddress" )]
    [Property]
    [DataMember]
    public string IPAddress { get; set; }

    [XmlAttribute( "geolatitude" )]
    [Property]
    [DataMember]
    public double GeoLatitude { get; set; }

    [XmlAttribute( "geolongitude" )]
    [Property]
    [DataMember]
    public double GeoLongitude { get; set; }

    [XmlAttribute( "geoaltitude" )]
    [Property]
    [DataMember]
    public double GeoAltitude { get; set; }

    [XmlAttribute( "geoaccuracy" )]
    [Property]
    [DataMember]
    public double GeoAccuracy { get; set; }

    [XmlAttribute( "locationtag" )]
    [Property]
    [DataMember]
    public string LocationTag { get; set; }

    [XmlAttribute( "userlastname" )]
    [Property]
    [DataMember]
    public string UserLastname { get; set; }

    [XmlAttribute( "offlinecommandid" )]
    [Property( Default = "0" )]
    [DataMember]
    public int OfflineCommandId { get; set; }

    /// <summary>
    /// Attributes without a name serialize under the property name itself, here and in the
    /// following fields.
    /// </summary>
    [XmlAttribute]
    [Property( Default = "0" )]
    [DataMember]
    public bool HasTZOffset { get; set; }

    /// <summary>
    /// Minutes subtracted together with DSTDelta in UtcEventTime; HasTZOffset is not consulted
    /// there.
    /// </summary>
    [XmlAttribute]
    [Property( Default = "0" )]
    [DataMember]
    public int UTCOffset { get; set; }

    [XmlAttribute]
    [Property( Default = "0" )]
    [DataMember]
    public int DSTDelta { get; set; }

    [XmlAttribute]
    [Property( Default = "0" )]
    [DataMember]
    public int HwEventType { get; set; }

    [XmlAttribute]
    [Property( Default = "0" )]
    [DataMember]
    public IOSensorTypes IOSensorType { get; set; }

    [XmlAttribute]
    [Property( Default = "0" )]
    [DataMember]
    public double Temperature { get; set; }

    [XmlAttribute]
    [Property( Default = "0" )]
    [DataMember]
    public int Humidity { get; set; }

    [XmlAttribute]
    [Property( Default = "0" )]
    [DataMember]
    public int Presure { get; set; }

    [XmlAttribute]
    [Property( Default = "0" )]
    [DataMember]
    public bool NewIOState { get; set; }

    [XmlAttribute]
    [Property( Default = "0" )]
    [DataMember]
    public int IOPin { get; set; }

    /// <summary>
    /// Set by both non-default constructors and hidden from XML and JSON.
    /// </summary>
    [XmlIgnoreElement]
    [Property]
    [JsonIgnore]
    public DateTime FetchedTimestampUtc { get; set; }

    [XmlAttribute]
    [Property( Default = "0" )]
    [DataMember]
    public int AlarmNewState { get; set; }

    /// <summary>
    /// Nullable foreign key; XML sees it only through XmlOvertimeAnnounceId, because XML attributes
    /// cannot carry a null int.
    /// </summary>
    [XmlIgnoreAttributeAttribute]
    [Property( ForeignKey = typeof( OvertimeAnnounce ) )]
    [DataMember]
    public int? OvertimeAnnounceId { get; set; }

    [XmlAttribute("OvertimeAnnounceId")]
    [IgnoreDataMember]
    public int XmlOvertimeAnnounceId
    {
      get
      {
        // Maps null to 0 on write-out and 0 back to null on read-in. For example, XML value 0
        // clears the key, while 7 sets it to 7.
        return (OvertimeAnnounceId == null) ? 0 : (int)OvertimeAnnounceId;
      }
      set
      {
        if (value == 0)
          OvertimeAnnounceId = null;
        else
          OvertimeAnnounceId = value;
      }
    }

    [XmlAttribute( "eventpriorityatplaceid" )]
    [Property( Default = "0" )]
    [DataMember]

    public int EventPriorityAtPlaceId { get; set; }

    /// <summary>
    /// Has no Property or DataMember attribute, so it is not a mapped column or data-contract
    /// member, though XML and JSON still include it; the same applies to RequiresComment.
    /// </summary>
    [XmlAttribute( "eventpriority" )]
    public int EventPriority { get; set; }

    [XmlAttribute( "requirescomment" )]
    public bool RequiresComment { get; set; }

    [XmlIgnoreElement]
    [JsonIgnore]
    public DateTime UtcEventTime => EventTime.AddMinutes( -UTCOffset - DSTDelta );

    /// <summary>
    /// Duration in milliseconds after the event registration in which the event is considered "live"
    /// </summary>
    [XmlIgnoreElement]
    [JsonIgnore]
    public const int LiveEventTimeout = 10000;

    [XmlIgnoreElement]
    [JsonIgnore]
    double LiveEventOffset => DateTime.UtcNow.Subtract( UtcEventTime ).TotalMilliseconds;

    [XmlIgnoreElement]
    [JsonIgnore]
    public bool IsLiveEvent => LiveEventOffset < HardwareEvent.LiveEventTimeout;

    /// <summary>
    /// Null until WaitProcessing creates it, so ReleaseProcessing called earlier has nothing to
    /// release and does nothing.
    /// </summary>
    SemaphoreSlim ProcessingSemaphore;
    public readonly PelmeRia.FentevoEvent FentevoEvent;

    public async Task<bool> WaitProcessing()
    {
      // Future events are clamped to offset 0 and get the full window. An event 3000 ms old waits
      // up to 7000 ms; one 12000 ms old returns false without waiting.
      double timeoutRemaining = LiveEventTimeout - Math.Max( LiveEventOffset, 0 );

      if( timeoutRemaining <= 0 )
        return false;

      // A new semaphore with count 0 and maximum 1 is made on each call, so only a release after
      // this point wakes the waiter. A second release before the wait consumes the first exceeds
      // the maximum, and SemaphoreSlim throws SemaphoreFullException.
      ProcessingSemaphore = new SemaphoreSlim( 0, 1 );
      // Returns true if released within the remaining time and false on timeout; the cast
      // truncates any fractional milliseconds.
      return await ProcessingSemaphore.WaitAsync( (int)timeoutRemaining ).ConfigureAwait( false );
    }

    public void ReleaseProcessing()
    {
      ProcessingSemaphore?.Release();
    }

    public HardwareEvent() { }

    /// <summary>
    /// Create a HardwareEvent placeholder with <see cref="FetchedTimestampUtc"/> set to given time.
    /// </summary>
    public HardwareEvent( DateTime now ) => FetchedTimestampUtc = DateTimeUtils.RoundTimeToSeconds( now.ToUniversalTime() );

    /// <summary>
    /// Construct a HardwareEvent from a given PelmeRia.FentevoEvent
    /// </summary>
    public HardwareEvent( FentevoEvent fentevoEvent )
    {
      // FentevoEvent is readonly and is set only by this constructor. Other instances keep it
      // null.
      FentevoEvent = fentevoEvent;
      // Copies the source timestamp as given, unlike the DateTime constructor, which converts to
      // UTC and rounds to seconds.
      FetchedTimestampUtc = fentevoEvent.FetchedTimestampUtc;
    }

    /// <summary>
    /// This is a shallow copy, so the clone shares ProcessingSemaphore and FentevoEvent with the
    /// source. Releasing either one wakes the same waiter.
    /// </summary>
    public HardwareEvent Clone() => (HardwareEvent)MemberwiseClone();

    public override string ToString()
    {
      // Produces one comma-separated line, for example "EventTime = 2024-03-05T14:07:09, UserToken
      // = 123, ControllerId = 2, Reader = 1, Button = 0, EventId = 5".
      var componentList = new List<string>()
      {
        $"EventTime = {EventTime:s}",
        $"UserToken = {UserToken}",
        $"ControllerId = {ControllerId}",
        $"Reader = {Reader}",
        $"Button = {Button}",
        $"EventId = {EventId}",
      };

      // Only for EventId 76 are the sensor type, temperature and humidity appended.
      if( EventId == 76 )
      {
        componentList.AddRange( new[]
        {
          $"IOSensorType = {IOSensorType}",
          $"Temperature = {Temperature}",
          $"Humidity = {Humidity}",
        } );
      }

      string logComponents = string.Join( ", ", componentList );
      return logComponents;
    }
  }

  [DBTable]
  [DataContract]
  public class TravelExpenseType : FentevoObject
  {
    [Property]
    [DataMember]
    public string Name { get; set; }
  }

  [DBTable]
  [DataContract]
  public class TravelOrder
  {
    [PrimaryKey]
    [DataMember]
    public int Id { get; set; }

    [Property]
    [DataMember]
    public int? TravelOrderNumber { get; set; }

    [Property]
    [DataMember]
    public TravelOrderStates TravelOrderState { get; set; }

    /// <summary>
    /// Members without Property, here and below, travel in the data contract but are not mapped
    /// columns.
    /// </summary>
    [DataMember]
    public string TravelOrderStateName { get; set; }

    [Property]
    [DataMember]
    public int UserId { get; set; }

    [DataMember]
    public string EmployeeName { get; set; }

    [DataMember]
    public string EmployeeAddress { get; set; }

    [DataMember]
    public List<TravelOrderDestination> TravelOrderDestinations { get; set; }

    [DataMember]
    public List<TravelOrderExpense> TravelOrderExpenses { get; set; }

    [Property]
    [DataMember]
    public int? VehicleId { get; set; }

    [Property]
    [DataMember]
    public string Vehicle { get; set; }

    [Property]
    [DataMember]
    public TransportTypesEnum TransportTypeId { get; set; }

    [Property]
    [DataMember]
    public int? DistanceTraveled { get; set; }

    [Property]
    [DataMember]
    public int? InitialMileage { get; set; }

    [Property]
    [DataMember]
    public int? FinalMileage { get; set; }

    [Property]
    [DataMember]
    public decimal? Cost { get; set; }

    [Property]
    [DataMember]
    public decimal? GrantedAdvance { get; set; }

    [Property]
    [DataMember]
    public DateTime? GrantedAdvanceReceivedDate { get; set; }

    [DataMember]
    public DateTime FirstDate { get; set; }

    [DataMember]
    public string CombinedTravelPurposes { get; set; }

    [DataMember]
    public string LastAndFirstName { get; set; }

    [DataMember]
    public string Department { get; set; }
  }

  [DBTable]
  [DataContract]
  public class TravelPurpose : FentevoObject
  {
    [Property]
    [DataMember]
    public string Name { get; set; }
  }
}
