/*
 * Holds one user's running attendance state for a day: first entry, latest entry, exit, the
 * current in/out pair and the interval tied to each. Callers pass hardware events to SetDayEntry,
 * SetDayExit, SetPairEntry, SetPairExit and SetPairError. These set IsPresent and IsInHouse, and
 * the Button property reads those flags to choose which interval gives its value. Each Interval
 * and Statistic is kept as an id plus an object, and the Set methods update both together. In this
 * class only those methods and CopyFrom assign the objects, so Button needs them set first.
 */
using System;
using System.Xml.Serialization;
using Fentevo.DomainMapper;

namespace Fentevo.Domain.TA
{
    [XmlRoot("tauserstatus")]
	[DBTable(Table = "TAUserStatuses")]
	public class TAUserStatus : FentevoObject
	{
		/// <summary>
		/// Leaves every field at its default, with IsFirstEvent false and DateTime fields at
		/// MinValue, which the Set methods treat as an unset StartDay.
		/// </summary>
		public TAUserStatus() { }

		/// <summary>
		/// Sets only the owner and the temp flag; IsFirstEvent still starts false, so SetDayEntry
		/// writes the first-entry fields only after a caller sets it to true.
		/// </summary>
		public TAUserStatus(int userId, bool isTemp)
		{
			this.userId = userId;
			this.isTemp = isTemp;
		}



		[PropertyAttribute, XmlAttribute("userid")]
		public int userId { get; set; }
		[PropertyAttribute, XmlAttribute("dayentry")]
		public DateTime DayEntry { get; set; }
		[PropertyAttribute, XmlAttribute("daylastentry")]
		public DateTime DayLastEntry { get; set; }
		[PropertyAttribute, XmlAttribute("dayentrytext")]
		public string DayEntryText { get; set; }
		[PropertyAttribute, XmlAttribute("isdayentryerror")]
		public bool isDayEntryError { get; set; }
		[PropertyAttribute, XmlAttribute("dayentryevent")]
		public DateTime DayEntryEvent { get; set; }
		[XmlAttribute("statisticid"), PropertyAttribute]
		public int StatisticId { get; set; }

		[XmlIgnoreIgnore]
		public Statistic Statistic { get; private set; }

		/// <summary>
		/// A null statistic stores -1 as StatisticId, while every interval setter stores 0 for
		/// null, so a check for no link must use the value that matches the field.
		/// </summary>
		public void SetStatistic(Statistic newStatistic)
		{
			StatisticId = newStatistic?.Id ?? -1;
			Statistic = newStatistic;
		}

		[PropertyAttribute, XmlAttribute("dayeexit")]
		public DateTime DayExit { get; set; }
		[PropertyAttribute, XmlAttribute("isexiterror")]
		public bool isExitError { get; set; }
		[PropertyAttribute, XmlAttribute("dayexittext")]
		public string DayExitText { get; set; }
		[PropertyAttribute, XmlAttribute("dayeexitevent")]
		public DateTime DayExitEvent { get; set; }
		[PropertyAttribute, XmlAttribute("lastuserevent")]
		public DateTime LastUserEvent { get; set; }
		[PropertyAttribute, XmlAttribute("isfirstevent")]
		public bool IsFirstEvent { get; set; }
		[PropertyAttribute, XmlAttribute("ispresent")]
		public bool IsPresent { get; set; }
		[PropertyAttribute, XmlAttribute("isinhouse")]
		public bool IsInHouse { get; set; }

		/// <summary>
		/// Current interval: the entry's while in house, the pair's during a pair entry, the exit's
		/// after leaving; SetPairExit puts it back to DayLastEntryInterval.
		/// </summary>
		[PropertyAttribute(Column = "Interval", BelongsTo = "Fentevo.Domain.Interval", ReservedKeyword = true), XmlIgnoreElement]
		public int IntervalId { get; set; }

		[XmlIgnoreIgnore]
		public Interval Interval { get; private set; }

		public void SetInterval(Interval newInterval)
		{
			IntervalId = newInterval?.Id ?? 0;
			Interval = newInterval;
		}

		[PropertyAttribute, XmlAttribute]
		public DateTime InTime { get; set; }


		[PropertyAttribute(Column = "DayEntryInterval", BelongsTo = "Fentevo.Domain.Interval"), XmlAttribute]
		public int DayEntryIntervalId { get; set; }

		[XmlIgnoreIgnore]
		public Interval DayEntryInterval { get; private set; }

		[PropertyAttribute(Column = "DayExitInterval", BelongsTo = "Fentevo.Domain.Interval"), XmlAttribute]
		public int DayExitIntervalId { get; set; }

		[XmlIgnoreIgnore]
		public Interval DayExitInterval { get; private set; }


		public void SetDayEntryInterval(Interval newInterval)
		{
			DayEntryIntervalId = newInterval?.Id ?? 0;
			DayEntryInterval = newInterval;
		}

		public void SetDayExitInterval(Interval newInterval)
		{
			DayExitIntervalId = newInterval?.Id ?? 0;
			DayExitInterval = newInterval;
		}


		[PropertyAttribute, XmlAttribute]
		public int DayEntryPlaceId { get; set; }
		[PropertyAttribute, XmlAttribute]
		public int DayExitPlaceId { get; set; }

		[PropertyAttribute, XmlAttribute]
		public bool isInMultiDay { get; set; }


		[PropertyAttribute, XmlAttribute]
		public bool isInNightShift { get; set; }

		[PropertyAttribute, XmlAttribute]
		public DateTime PairInTime { get; set; }
		[PropertyAttribute, XmlAttribute]
		public DateTime PairOutTime { get; set; }
		[PropertyAttribute, XmlAttribute]
		public DateTime PairEntryEvent { get; set; }
		[PropertyAttribute, XmlAttribute]
		public DateTime PairExitEvent { get; set; }
		[PropertyAttribute, XmlAttribute]
		public string PairEventText { get; set; }

		[PropertyAttribute(Column = "PairInterval", BelongsTo = "Fentevo.Domain.Interval"), XmlAttribute]
		public int PairIntervalId { get; set; }

		[XmlIgnoreIgnore]
		public Interval PairInterval { get; private set; }


		public void SetPairInterval(Interval newInterval)
		{
			PairIntervalId = newInterval?.Id ?? 0;
			PairInterval = newInterval;
		}


		[PropertyAttribute, XmlIgnoreElement]
		public int PairStatisticId { get; set; }
		[PropertyAttribute, XmlAttribute]
		public int PairEntryPlaceId { get; set; }
		[PropertyAttribute, XmlAttribute]
		public int PairExitPlaceId { get; set; }
		[PropertyAttribute, XmlAttribute]
		public bool isTemp { get; set; }
		[PropertyAttribute, XmlAttribute]
		public int DayEntryAccessId { get; set; }
		[PropertyAttribute, XmlAttribute]
		public int DayQuotaPlaceId { get; set; }
		[PropertyAttribute, XmlAttribute]
		public bool IsDaySumCondition { get; set; } // did day summary condition


		[PropertyAttribute, XmlAttribute]
		public string DayEntryCardNumber { get; set; }
		[PropertyAttribute, XmlAttribute]
		public string DayExitCardNumber { get; set; }

		[PropertyAttribute, XmlAttribute]
		public string DayLastEntryCardNumber { get; set; }

		[PropertyAttribute, XmlAttribute]
		public DateTime DayLastEntryEvent { get; set; }

		[PropertyAttribute, XmlAttribute]
		public int DayLastEntryPlaceId { get; set; }

		[PropertyAttribute, XmlAttribute]
		public int DayLastEntryAccessId { get; set; }

		[PropertyAttribute(Column = "DayLastEntryInterval", BelongsTo = "Fentevo.Domain.Interval"), XmlAttribute]
		public int DayLastEntryIntervalId { get; set; }

		[XmlIgnoreIgnore]
		public Interval DayLastEntryInterval { get; private set; }


		public void SetDayLastEntryInterval(Interval newInterval)
		{
			DayLastEntryIntervalId = newInterval?.Id ?? 0;
			DayLastEntryInterval = newInterval;
		}


		[PropertyAttribute, XmlAttribute]
		public string DayLastEntryText { get; set; }

		[PropertyAttribute, XmlAttribute]
		public bool isDayLastEntryError { get; set; }

		[PropertyAttribute(Column = "PermitInterval", BelongsTo = "Fentevo.Domain.Interval"), XmlAttribute]
		public int PermitIntervalId { get; set; }

		[XmlIgnoreIgnore]
		public Interval PermitInterval { get; private set; }


		public void SetPermitInterval(Interval newInterval)
		{
			PermitIntervalId = newInterval?.Id ?? 0;
			PermitInterval = newInterval;
		}

		[PropertyAttribute, XmlAttribute]
		public DateTime StartDay { get; set; }

		[PropertyAttribute(Column = "OvertimeAnnounceInterval", BelongsTo = "Fentevo.Domain.Interval"), XmlAttribute]
		public int OvertimeAnnounceIntervalId { get; set; }

		[XmlIgnoreIgnore]
		public Interval OvertimeAnnounceInterval { get; private set; }

		public void SetOvertimeAnnounceInterval(Interval newInterval)
		{
			OvertimeAnnounceIntervalId = newInterval?.Id ?? 0;
			OvertimeAnnounceInterval = newInterval;
		}

		/// <summary>
		/// Picks the interval by state: not present uses DayExitInterval, present and in house uses
		/// DayLastEntryInterval, present but out on a pair uses PairInterval. Example: after
		/// SetPairEntry, IsPresent is true and IsInHouse false, so PairInterval is used. The chosen
		/// interval must be non-null because GetButton reads it directly.
		/// </summary>
		[XmlIgnoreIgnore]
		public int Button
		{
			get
			{
				if (!IsPresent) return GetButton(DayExitInterval);
				else if (IsInHouse) return GetButton(DayLastEntryInterval);
				else return GetButton(PairInterval);
			}
		}

		/// <summary>
		/// Permit is checked before OvertimeAnnounce, so an interval with both flags takes
		/// PermitInterval's button; whichever interval it defers to must already be set through its
		/// setter.
		/// </summary>
		private int GetButton(Interval interval)
		{
			if (interval.Permit) return PermitInterval.Button;
			if (interval.OvertimeAnnounce) return OvertimeAnnounceInterval.Button;
			return interval.Button;
		}

		/// <summary>
		/// Copies every day-state field, ids and linked objects alike, but not userId, isTemp or
		/// base members, so the target keeps its own identity. Interval and Statistic references
		/// are shared with the source, not cloned.
		/// </summary>
		public void CopyFrom(TAUserStatus status)
		{
			DayEntry = status.DayEntry;
			DayLastEntry = status.DayLastEntry;
			DayEntryText = status.DayEntryText;
			isDayEntryError = status.isDayEntryError;
			DayEntryEvent = status.DayEntryEvent;
			StatisticId = status.StatisticId;
			Statistic = status.Statistic;
			DayExit = status.DayExit;
			isExitError = status.isExitError;
			DayExitText = status.DayExitText;
			DayExitEvent = status.DayExitEvent;
			LastUserEvent = status.LastUserEvent;
			IsFirstEvent = status.IsFirstEvent;
			IsPresent = status.IsPresent;
			IsInHouse = status.IsInHouse;
			IntervalId = status.IntervalId;
			Interval = status.Interval;
			InTime = status.InTime;
			DayEntryIntervalId = status.DayEntryIntervalId;
			DayEntryInterval = status.DayEntryInterval;
			DayExitIntervalId = status.DayExitIntervalId;
			DayExitInterval = status.DayExitInterval;
			DayEntryPlaceId = status.DayEntryPlaceId;
			DayExitPlaceId = status.DayExitPlaceId;
			isInMultiDay = status.isInMultiDay;
			isInNightShift = status.isInNightShift;
			PairInTime = status.PairInTime;
			PairOutTime = status.PairOutTime;
			PairEntryEvent = status.PairEntryEvent;
			PairExitEvent = status.PairExitEvent;
			PairEventText = status.PairEventText;
			PairIntervalId = status.PairIntervalId;
			PairInterval = status.PairInterval;
			PairStatisticId = status.PairStatisticId;
			PairEntryPlaceId = status.PairEntryPlaceId;
			PairExitPlaceId = status.PairExitPlaceId;
			DayEntryAccessId = status.DayEntryAccessId;
			DayQuotaPlaceId = status.DayQuotaPlaceId;
			IsDaySumCondition = status.IsDaySumCondition;
			DayEntryCardNumber = status.DayEntryCardNumber;
			DayExitCardNumber = status.DayExitCardNumber;
			DayLastEntryCardNumber = status.DayLastEntryCardNumber;
			DayLastEntryEvent = status.DayLastEntryEvent;
			DayLastEntryPlaceId = status.DayLastEntryPlaceId;
			DayLastEntryAccessId = status.DayLastEntryAccessId;
			DayLastEntryIntervalId = status.DayLastEntryIntervalId;
			DayLastEntryInterval = status.DayLastEntryInterval;
			DayLastEntryText = status.DayLastEntryText;
			isDayLastEntryError = status.isDayLastEntryError;
			PermitIntervalId = status.PermitIntervalId;
			PermitInterval = status.PermitInterval;
			OvertimeAnnounceIntervalId = status.OvertimeAnnounceIntervalId;
			OvertimeAnnounceInterval = status.OvertimeAnnounceInterval;
			StartDay = status.StartDay;
		}

		/// <summary>
		/// Records an entry event. The first-entry fields change only while IsFirstEvent is true,
		/// while the last-entry fields and current interval are overwritten on each call. Example:
		/// an entry at 08:00 with IsFirstEvent true, an exit, then an entry at 13:00 leaves
		/// DayEntry at 08:00 and sets DayLastEntry and InTime to 13:00.
		/// </summary>
		public void SetDayEntry(HardwareEvent hardwareEvent, Interval interval, Statistic statistic, DateTime startDay, DateTime inTime, string text,
			bool isError, bool isMultiDay, bool isNightShift)
		{
			// StartDay is taken only by the first call that finds it at MinValue; every later call
			// of any Set method keeps it.
			if (StartDay == DateTime.MinValue)
				StartDay = startDay;

			if (IsFirstEvent)
			{
				SetDayEntryInterval(interval);
				DayEntry = inTime;
				DayEntryEvent = hardwareEvent.EventTime;
				DayEntryPlaceId = hardwareEvent.PlaceId;
				DayEntryCardNumber = hardwareEvent.UserToken;
				DayEntryText = text;
				isDayEntryError = isError;
			}
			// Cleared after the first-entry block so that later entries touch only the last-entry
			// fields.
			IsFirstEvent = false;
			IsPresent = true;
			IsInHouse = true;
			isInMultiDay = isMultiDay;
			isInNightShift = isNightShift;
			SetStatistic(statistic);
			SetInterval(interval);
			InTime = DayLastEntry = inTime;
			SetDayLastEntryInterval(interval);
			DayLastEntryEvent = hardwareEvent.EventTime;
			DayLastEntryPlaceId = hardwareEvent.PlaceId;
			DayLastEntryCardNumber = hardwareEvent.UserToken;
			DayLastEntryText = text;
			isDayLastEntryError = isError;
			// The user is back inside, so the exit fields are reset: the exit interval becomes a
			// fresh Interval rather than null, the place id -1, the card null and the text empty.
			SetDayExitInterval(new Interval());
			DayExit = DateTime.MinValue;
			DayExitEvent = DateTime.MinValue;
			DayExitPlaceId = -1;
			DayExitCardNumber = null;
			DayExitText = string.Empty;
			isExitError = false;
			LastUserEvent = hardwareEvent.EventTime;
		}

		/// <summary>
		/// Marks the user gone: both presence flags and the multi-day and night-shift flags are
		/// cleared, and the current interval and InTime switch to the exit's. Entry and last-entry
		/// fields stay as they are, and IsFirstEvent stays false, so a later SetDayEntry keeps
		/// DayEntry.
		/// </summary>
		public void SetDayExit(HardwareEvent hardwareEvent, Interval interval, Statistic statistic, DateTime startDay, DateTime outTime, string text, bool isError)
		{
			if (StartDay == DateTime.MinValue)
				StartDay = startDay;

			IsFirstEvent = false;
			IsPresent = false;
			IsInHouse = false;
			isInMultiDay = false;
			isInNightShift = false;
			SetStatistic(statistic);
			SetInterval(interval);
			InTime = outTime;
			SetDayExitInterval(interval);
			DayExit = outTime;
			DayExitEvent = hardwareEvent.EventTime;
			DayExitPlaceId = hardwareEvent.PlaceId;
			DayExitCardNumber = hardwareEvent.UserToken;
			DayExitText = text;
			isExitError = isError;
			LastUserEvent = hardwareEvent.EventTime;
		}

		/// <summary>
		/// Starts a pair within the day: present but not in house, so Button reads PairInterval.
		/// The pair's exit fields are reset to MinValue and -1 until SetPairExit or SetPairError
		/// fills them. The statistic is left unchanged.
		/// </summary>
		public void SetPairEntry(HardwareEvent hardwareEvent, Interval interval, DateTime startDay, DateTime inTime)
		{
			if (StartDay == DateTime.MinValue)
				StartDay = startDay;

			IsPresent = true;
			IsInHouse = false;
			SetInterval(interval);
			InTime = inTime;
			SetPairInterval(interval);
			PairInTime = inTime;
			PairEntryEvent = hardwareEvent.EventTime;
			PairEntryPlaceId = hardwareEvent.PlaceId;
			PairOutTime = DateTime.MinValue;
			PairExitEvent = DateTime.MinValue;
			PairExitPlaceId = -1;
			LastUserEvent = hardwareEvent.EventTime;
			// DayQuotaPlaceId is taken from the first pair entry under a SumDurationsPerLocation
			// interval and then kept, because only a value of 0 or less counts as unset.
			if (interval.MaxDurationModifier == MaxDurationModifierType.SumDurationsPerLocation
				&& DayQuotaPlaceId <= 0)
				DayQuotaPlaceId = hardwareEvent.PlaceId;
		}

		/// <summary>
		/// Closes a pair and returns the user to in house. The current interval and InTime are
		/// restored from DayLastEntryInterval and DayLastEntry, not from the arguments, while the
		/// pair fields take the given times. Both pair place ids come from this exit event's
		/// PlaceId.
		/// </summary>
		public void SetPairExit(HardwareEvent hardwareEvent, Interval interval, DateTime startDay, DateTime inTime, DateTime eventInTime,
			DateTime outTime, DateTime eventOutTime)
		{
			if (StartDay == DateTime.MinValue)
				StartDay = startDay;

			IsPresent = true;
			IsInHouse = true;
			SetInterval(DayLastEntryInterval);
			InTime = DayLastEntry;
			SetPairInterval(interval);
			PairInTime = inTime;
			PairEntryEvent = eventInTime;
			PairEntryPlaceId = hardwareEvent.PlaceId;
			PairOutTime = outTime;
			PairExitEvent = eventOutTime;
			PairExitPlaceId = hardwareEvent.PlaceId;
			LastUserEvent = hardwareEvent.EventTime;
		}

		/// <summary>
		/// Writes only the pair fields and LastUserEvent; the presence flags, current interval and
		/// InTime stay unchanged. Both pair event times are this event's EventTime, while inTime
		/// and outTime come from the caller.
		/// </summary>
		public void SetPairError(HardwareEvent hardwareEvent, Interval interval, DateTime startDay, DateTime inTime, DateTime outTime)
		{
			if (StartDay == DateTime.MinValue)
				StartDay = startDay;

			SetPairInterval(interval);
			PairInTime = inTime;
			PairEntryEvent = hardwareEvent.EventTime;
			PairEntryPlaceId = hardwareEvent.PlaceId;
			PairOutTime = outTime;
			PairExitEvent = hardwareEvent.EventTime;
			PairExitPlaceId = hardwareEvent.PlaceId;
			LastUserEvent = hardwareEvent.EventTime;
		}

	}
}
