/*
 * Holds the configuration of one interval: minute bounds, flags for each weekday and for holidays,
 * auto-entry and auto-exit modifiers with their times, lateness and savings-factor conditions,
 * display color and type. Values go in and out through XmlSerializer attributes, DataContract
 * members and the DomainMapper Property attributes. Not every member uses every channel: for
 * example, Position has no Property attribute and the season dates have no DataMember. A few
 * read-only properties derive flags from the modifier enums or the type. RgbColor and Type are
 * two-way views over the stored Color and IntervalTypeId, so writing either one changes the
 * underlying field.
 */
using System;
using System.Runtime.Serialization;
using System.Text.Json.Serialization;
using System.Xml.Serialization;
using Fentevo.Domain.TA;
using Fentevo.DomainMapper;

namespace Fentevo.Domain
{
    /// <summary>
    /// Представляет интервал
    /// </summary>
    [XmlRoot("interval")]
    [DataContract]
    [DBTable]
    public class Interval : FentevoObject
    {
        /// <summary>
        /// An instance built this way starts with every weekday and holiday flag false and every
        /// number zero, so it applies to no day until the flags are set.
        /// </summary>
        public Interval()
        {
            //Это важно для случаев, когда мы не явно задаем тип интервала. Например, через XML.
            Type = IntervalTypes.Undefined;
        }

        /// <summary>
        /// Builds a named interval enabled on all seven weekdays and on holidays; every other
        /// setting keeps its default of zero, false or null.
        /// </summary>
        public Interval(IntervalTypes type, string name, bool isSystem)
        {
            Type = type;
            Name = name;
            // Memo starts as a copy of the name, and Text reads and writes Memo, so later changing
            // Text leaves Name as it was.
            Memo = name;
            // The lowercase system property records whether the interval was created as a system
            // one.
            system = isSystem;

            Monday = true;
            Tuesday = true;
            Wednesday = true;
            Thursday = true;
            Friday = true;
            Saturday = true;
            Sunday = true;
            Holiday = true;
        }

        [XmlAttribute("start")]
        [DataMember]
        [Property]
        public int StartMin { get; set; }

        [XmlAttribute("stop")]
        [DataMember]
        [Property]
        public int StopMin { get; set; }

        [XmlAttribute("name")]
        [DataMember]
        [Property]
        public string Name { get; set; }

        [XmlAttribute("button")]
        [DataMember]
        [Property]
        public int Button { get; set; }

        [XmlAttribute("memo")]
        [DataMember]
        [Property]
        public string Memo { get; set; }

        /// <summary>
        /// Text is an alias of Memo and is kept out of JSON; both names read and write the same
        /// stored value.
        /// </summary>
        [XmlIgnoreIgnoreAttribute]
        [JsonIgnore]
        public string Text { get => Memo; set => Memo = value; }

        /// <summary>
        /// Parent has a Property mapping and JsonIgnore but no DataMember, so DataContract
        /// serialization leaves it out.
        /// </summary>
        [Property]
        [XmlIgnoreElementAttribute]
        [JsonIgnore]
        public int Parent { get; set; }

        [XmlAttribute("maxduration")]
        [DataMember]
        [Property(Default = "0")]
        public int MaxDuration { get; set; }

        [XmlAttribute("maxdurationmodifier")]
        [DataMember]
        [Property]
        public MaxDurationModifierType MaxDurationModifier { get; set; }

        [XmlAttribute("monday")]
        [DataMember]
        [Property]
        public bool Monday { get; set; }

        [XmlAttribute("tuesday")]
        [DataMember]
        [Property]
        public bool Tuesday { get; set; }

        [XmlAttribute("wednesday")]
        [DataMember]
        [Property]
        public bool Wednesday { get; set; }

        [XmlAttribute("thursday")]
        [DataMember]
        [Property]
        public bool Thursday { get; set; }

        [XmlAttribute("friday")]
        [DataMember]
        [Property]
        public bool Friday { get; set; }

        [XmlAttribute("saturday")]
        [DataMember]
        [Property]
        public bool Saturday { get; set; }

        [XmlAttribute("sunday")]
        [DataMember]
        [Property]
        public bool Sunday { get; set; }

        /// <summary>
        /// Определяет, действует ли интервал в праздничные дни.
        /// </summary>
        [XmlAttribute("holiday")]
        [DataMember]
        [Property]
        public bool Holiday { get; set; }

        [XmlAttribute("isTA")]
        [DataMember]
        [Property]
        public bool IsTA { get; set; }

        [XmlAttribute("startat")]
        [DataMember]
        [Property]
        public int StartAt { get; set; }

        [XmlAttribute("startatmodifier")]
        [DataMember]
        [Property]
        public StartAtModifierType StartAtModifier { get; set; }

        [XmlAttribute("stopat")]
        [DataMember]
        [Property]
        public int StopAt { get; set; }

        [XmlAttribute("stopatmodifier")]
        [DataMember]
        [Property]
        public StopAtModifierType StopAtModifier { get; set; }

        [XmlAttribute("autofrom")]
        [DataMember]
        [Property]
        public int AutoFrom { get; set; }

        [XmlAttribute("autoto")]
        [DataMember]
        [Property]
        public int AutoTo { get; set; }

        /// <summary>
        /// Связан он со свойством <see cref="AutoTo"/>.
        /// </summary>
        [XmlAttribute("autotomodifier")]
        [DataMember]
        [Property]
        public AutoToModifierType AutoToModifier { get; set; }

        /// <summary>
        /// Определяет, автоматически закрывается интервал, если подошло время окончания, но такая операция 
        /// не была введена, или нет.
        /// </summary>
        [XmlIgnoreIgnoreAttribute]
        [IgnoreDataMember]
        public bool IsAutoExit
        {
            // Computed on each read and not stored, since there is no Property attribute and the
            // property carries IgnoreDataMember. It is true only for the three AutoTo modifiers
            // that add an exit; any other value gives false.
            get
            {
                switch (AutoToModifier)
                {
                    case AutoToModifierType.AddExit:
                    case AutoToModifierType.AddExitWithFixedInterval:
                    case AutoToModifierType.AddExitWithFixedTime:
                        return true;
                }
                return false;
            }
        }

        [XmlAttribute("addentry")]
        [DataMember]
        [Property]
        public bool AddEntry { get; set; }

        [XmlAttribute("addexit")]
        [DataMember]
        [Property]
        public bool AddExit { get; set; }

        [XmlAttribute("useactualtime")]
        [DataMember]
        [Property]
        public bool UseActualTime { get; set; }

        /// <summary>
        /// Color is the stored value; RgbColor below has no Property attribute and is only a
        /// serialized hex view of this number.
        /// </summary>
        [XmlAttribute("color")]
        [DataMember]
        [Property]
        public int Color { get; set; }

        [XmlAttribute("rgbcolor")]
        [DataMember]
        public string RgbColor
        {
            get
            {
                // GetBytes returns the bytes in machine order, and reversing them on big-endian
                // hosts puts the least significant byte at index 0 on every platform.
                byte[] rgbByte = BitConverter.GetBytes(Color);
                if (!BitConverter.IsLittleEndian)
                    Array.Reverse(rgbByte);

                // Index 2 holds bits 16–23 and index 0 holds bits 0–7; the top byte of Color is
                // not used.
                byte b = rgbByte[2];
                byte g = rgbByte[1];
                byte r = rgbByte[0];

                // Emits the low three bytes as six uppercase hex digits, most significant first.
                // For example, Color 0x00123456 gives the bytes 56 34 12 00, so b=12, g=34, r=56
                // and the result is "123456".
                return b.ToString("X2") + g.ToString("X2") + r.ToString("X2");
            }
            set
            {
                // Parses the text as base 16, so "123456" sets Color to 0x123456 and the getter
                // gives back the same text; non-hex input makes Convert throw FormatException.
                Color = Convert.ToInt32(value, 16);
            }
        }

        /// <summary>
        /// IntervalTypeId is the stored form of Type; the Type property reads and writes this
        /// field.
        /// </summary>
        [XmlAttribute("intervaltypeid")]
        [DataMember]
        [Property]
        public int IntervalTypeId { get; set; }

        /// <summary>
        /// Представляет тип интервала.
        /// </summary>
        [XmlAttribute("type")]
        [DataMember]
        public IntervalTypes Type
        {
            // Type has no storage of its own and casts IntervalTypeId both ways. A number that
            // matches no named IntervalTypes member reads back as such an unnamed enum value
            // instead of failing.
            get => (IntervalTypes)IntervalTypeId;
            set => IntervalTypeId = (int)value;
        }

        [XmlAttribute("statisticid")]
        [DataMember]
        [Property]
        public int StatisticId { get; set; }

        [XmlAttribute("system")]
        [DataMember]
        [Property(ReservedKeyword = true)]
        public bool system { get; set; }

        /// <summary>
        /// Максимальное количество использований интервала. Если 0 - неограничено
        /// </summary>
        [XmlAttribute("maxcount")]
        [DataMember]
        [Property(Default = "0")]
        public int MaxCount { get; set; }

        /// <summary>
        /// Процент фактора экономии на основе данного интервала.
        /// </summary>
        [XmlAttribute("wopercent")]
        [DataMember]
        [Property]
        public float WoPercent { get; set; }

        /// <summary> 
        /// Начальная дата сезона, действующего на интервал.
        /// </summary>
        [XmlAttribute("seasonstartdate")]
        [Property]
        public DateTime SeasonStartDate { get; set; }

        /// <summary>
        /// Конечная дата сезона, действующего на интервал.
        /// </summary>
        [XmlAttribute("seasonenddate")]
        [Property]
        public DateTime SeasonEndDate { get; set; }

        [XmlAttribute("latenessinterval")]
        [DataMember]
        [Property]
        public int LatenessInterval { get; set; }

        [XmlAttribute("alwayslate")]
        [DataMember]
        [Property]
        public bool AlwaysLate { get; set; }

        /// <summary>
        /// Position has XML and DataContract mapping but, unlike its neighbours, no Property
        /// attribute.
        /// </summary>
        [XmlAttribute("position")]
        [DataMember]
        public int Position { get; set; }

        [XmlAttribute("addentryinterval")]
        [DataMember]
        [Property]
        public int AddEntryInterval { get; set; }

        [XmlAttribute("addexitinterval")]
        [DataMember]
        [Property]
        public int AddExitInterval { get; set; }

        [XmlAttribute("addentrytime")]
        [DataMember]
        [Property]
        public int AddEntryTime { get; set; }

        [XmlAttribute("addexittime")]
        [DataMember]
        [Property]
        public int AddExitTime { get; set; }

        [XmlAttribute("action")]
        [DataMember]
        [Property(Default = "0")]
        public int Action { get; set; }

        /// <summary>
        /// При предоставленом разрешении будет установлено отсутствие.
        /// </summary>
        [XmlAttribute("permit")]
        [DataMember]
        [Property]
        public bool Permit { get; set; }

        [XmlAttribute("repeatlate")]
        [DataMember]
        [Property]
        public bool RepeatLate { get; set; }

        /// <summary>
        /// Исключает прочие ворктаймы, если день является праздником.
        /// </summary>
        [XmlAttribute("holidayexclusive")]
        [DataMember]
        [Property]
        public bool HolidayExclusive { get; set; }

        [XmlAttribute("restday")]
        [DataMember]
        [Property]
        public bool Restday { get; set; }

        [XmlAttribute("restdayexclusive")]
        [DataMember]
        [Property]
        public bool RestdayExclusive { get; set; }

        [XmlAttribute("plusday")]
        [DataMember]
        [Property]
        public bool Plusday { get; set; }

        /// <summary>
        /// Value defines the autofrom action: none/combine/addentry
        /// </summary>
        [XmlAttribute("autofrommodifier")]
        [DataMember]
        [Property]
        public AutoFromModifierType AutoFromModifier { get; set; }

        /// <summary>
        /// Определяет, автоматически добавляется вход, или нет.
        /// </summary>
        [XmlIgnoreIgnoreAttribute]
        [IgnoreDataMember]
        public bool IsAutoEntry
        {
            get
            {
                // Returns true for Combine as well as for the two add-entry modifiers; every other
                // AutoFromModifier value gives false. Like IsAutoExit, it is computed on each read
                // and never serialized through DataContract.
                switch (AutoFromModifier)
                {
                    case AutoFromModifierType.Combine:
                    case AutoFromModifierType.AddEntry:
                    case AutoFromModifierType.AddEntryWithFixedTime:
                        return true;
                }

                return false;
            }

        }

        /// <summary>
        /// An XmlAttribute with no name uses the property name itself as the attribute name, and
        /// the other unnamed attributes below do the same.
        /// </summary>
        [XmlAttribute]
        [DataMember]
        [Property]
        public int MinDaySumCondition { get; set; }

        [XmlAttribute]
        [DataMember]
        [Property]
        public int MaxDaySumCondition { get; set; }

        [XmlIgnoreIgnoreAttribute]
        [JsonIgnore]
        public bool RecalculateDaySumCondition
        {
            get
            {
                // Returns true for the Combined, Day, EnterExit and Switch types, read through
                // Type and so from IntervalTypeId. Other types give false, including Undefined,
                // which the parameterless constructor sets.
                switch (Type)
                {
                    case IntervalTypes.Combined:
                    case IntervalTypes.Day:
                    case IntervalTypes.EnterExit:
                    case IntervalTypes.Switch:
                        return true;
                }

                return false;
            }
        }

        [XmlAttribute]
        [DataMember]
        [Property]
        public bool SplitTime { get; set; }

        [XmlAttribute]
        [DataMember]
        [Property]
        public bool StrictMode { get; set; }

        [XmlAttribute]
        [DataMember]
        [Property]
        public int DayOffset { get; set; }

        [XmlAttribute]
        [DataMember]
        [Property]
        public int MacroId { get; set; }

        /// <summary>
        /// Has XML and Property mapping but no DataMember, so DataContract serialization leaves it
        /// out.
        /// </summary>
        [XmlAttribute]
        [Property]
        public bool ShowDailyIntervalSummary { get; set; }


        [XmlAttribute]
        [DataMember]
        [Property]
        public bool AllowLatenessCount { get; set; }

        [XmlAttribute]
        [DataMember]
        [Property]
        public bool CloseOpenInterval { get; set; }

        [XmlAttribute]
        [DataMember]
        [Property]
        public bool AddEntryInsteadOfOverwrite { get; set; }

        [XmlAttribute]
        [DataMember]
        [Property]
        public int TimetableId { get; set; }

        [XmlAttribute]
        [DataMember]
        [Property]
        public int StatisticIdCondition { get; set; }

        [XmlAttribute]
        [DataMember]
        [Property]
        public bool OvertimeAnnounce { get; set; }

        [XmlAttribute]
        [DataMember]
        [Property]
        public bool WoPercentFromWO { get; set; }

        /// <summary>
        /// Определяет минуты, начиная с которых действует фактор экономии. Если 0, то не действует.
        /// </summary>
        [XmlAttribute]
        [DataMember]
        [Property]
        public int WoPercentStartCondition { get; set; }

        /// <summary>
        /// Определяет минуты, на которых заканчивает действие фактор экономии. Если 0 - не действует.
        /// </summary>
        [XmlAttribute]
        [DataMember]
        [Property]
        public int WoPercentStopCondition { get; set; }

        /// <summary>
        /// Length of the savings-factor window in minutes, wrapping past midnight and always in the
        /// range 1..1440. For start 1320 and stop 120: (120 - 1320 + 1439) % 1440 + 1 = 240. Equal
        /// start and stop give 1440, and a stop one past the start gives 1. Adding 1439 keeps the
        /// dividend non-negative while both bounds lie in 0..1439, because the C# % operator keeps
        /// the sign of the dividend.
        /// </summary>
        [XmlIgnoreIgnoreAttribute]
        [JsonIgnore]
        public int WoPercentConditionDuration => ((WoPercentStopCondition - WoPercentStartCondition) + 1439) % 1440 + 1;

        [XmlAttribute]
        [DataMember]
        [Property]
        public int EntryStartCondition { get; set; }

        [XmlAttribute]
        [DataMember]
        [Property]
        public int EntryStopCondition { get; set; }

        [XmlAttribute]
        [DataMember]
        [Property]
        public int ExitStartCondition { get; set; }

        [XmlAttribute]
        [DataMember]
        [Property]
        public int ExitStopCondition { get; set; }

        [XmlAttribute]
        [DataMember]
        [Property]
        public WoPercentType WoPercentType { get; set; }

        /// <summary>
        /// This nullable value is written as an XML element rather than an attribute, because
        /// XmlSerializer attributes cannot hold null; with IsNullable, a null is written as an
        /// element marked xsi:nil. The mapping declares it a foreign key to StatisticsGroup with a
        /// named index.
        /// </summary>
        [XmlElement(IsNullable = true)]
        [DataMember]
        [Property(ForeignKey = typeof(StatisticsGroup), Index = "IX_Intervals_StatisticsGroupId")]
        public int? StatisticsGroupId { get; set; }

        [XmlAttribute]
        [DataMember]
        [Property]
        public bool WorkSchedule { get; set; }

        /// <summary>
        /// MemberwiseClone copies every field, including inherited ones, without copying what
        /// reference fields point to. The properties declared here are values, strings and a
        /// nullable int, so editing the copy's settings leaves the source unchanged.
        /// </summary>
        public Interval Clone()
        {
            return (this.MemberwiseClone()) as Interval;
        }

        /// <summary>
        /// Shows the name with the inherited Id; for example, Name "Night" and Id 12 give "Night
        /// [12]".
        /// </summary>
        public override string ToString() => $"{Name} [{Id}]";
    }
}
