/*
 * Builds a fixed in-memory table of hour-calculation settings, one StatCalcSettings record per
 * StatCalcType. Each record holds a description text, inclusion flags for lunch, drive, leave, old
 * leave, previous leave and statistics, and a mode plus a minus flag for both sum and saldo. The
 * StatCalcSettingsList constructor fills the table through init, and the two GetSettingsByType
 * overloads then look up a record by enum value or by its integer id. Lookups hand back the stored
 * instance itself, so a caller that changes the returned settings changes the table for every
 * later lookup on the same list.
 */
using System;
using System.Collections.Generic;
using Fentevo.Domain;

namespace Fentevo.Domain
{
    /// <summary>
    /// One row of the table: a plain class with public fields and no validation, so any combination
    /// of flags and modes can be stored.
    /// </summary>
    public class StatCalcSettings
	{
		/// <summary>
		/// Type is the key used by both lookups; GetId derives the integer key from it.
		/// </summary>
		public StatCalcType Type;
		public String Description;
		/// <summary>
		/// The Count flags are only set in this file, never read. Across the twenty records in
		/// init, CountDrive is false in four and CountLunch in three.
		/// </summary>
		public bool CountLunch;
        public bool CountDrive;
		public bool CountLeave;
		public bool CountOldLeave;
        public bool CountPreviousLeave;
        public bool CountStatistic;
        /// <summary>
        /// Set in pairs with SumMinus, SaldoMode and SaldoMinus. In init, every record except
        /// WORK_HOURS_MINUS_STAT_YES_DRIVE_YES gives SumMode and SaldoMode the same value.
        /// </summary>
        public StatHoursCountType SumMode;
		public bool SumMinus;
		public StatHoursCountType SaldoMode;
		public bool SaldoMinus;
        /// <summary>
        /// Casts the enum to Int32, giving its underlying value, which the integer overload of
        /// GetSettingsByType compares against.
        /// </summary>
        public int GetId()
        {
            return (Int32)this.Type;
        }
	}

	/// <summary>
	/// Owns the settings table; each instance builds its own records in init.
	/// </summary>
	public class StatCalcSettingsList
	{
		/// <summary>
		/// A public field: replacing it bypasses init, and a null list makes both lookups throw
		/// NullReferenceException in their foreach.
		/// </summary>
		public List<StatCalcSettings> StatCalcSettingsArray;

		public StatCalcSettingsList()
		{
			init();
		}

		/// <summary>
		/// Scans in list order and assigns the first record whose Type matches to Settings, then
		/// returns true. On no match it returns false and leaves Settings as the caller passed it,
		/// so callers must test the result before using Settings.
		/// </summary>
		public bool GetSettingsByType(StatCalcType SearchType, ref StatCalcSettings Settings)
		{
			foreach (StatCalcSettings item in StatCalcSettingsArray)
			{
				if (item.Type == SearchType)
				{
					Settings = item;
					return true;
				}
			}

			return false;
		} //GetSettingsByType

            /// <summary>
            /// Runs the same scan keyed by GetId, for callers holding the numeric value. An id that
            /// no record's Type casts to returns false. Example: asking for
            /// (int)StatCalcType.WORK_HOURS_YES finds the second record.
            /// </summary>
            public bool GetSettingsByType(int SearchId, ref StatCalcSettings Settings)
            {
                foreach (StatCalcSettings item in StatCalcSettingsArray)
                {
                    if (item.GetId() == SearchId)
                    {
                        Settings = item;
                        return true;
                    }
                }

                return false;
            } //GetSettingsByType

            /// <summary>
            /// Public and callable again: each call replaces StatCalcSettingsArray with a new list,
            /// discarding any records or edits made since. It then adds twenty records in a fixed
            /// order.
            /// </summary>
            public void init()
            {
                StatCalcSettingsArray = new List<StatCalcSettings>();
                // rec is reused for each record, but a new StatCalcSettings is created before each
                // set of assignments. Without that step, the assignments would edit the record
                // already added, and the list would hold one object twenty times.
                StatCalcSettings rec;

                #region rec
                // Counts nothing but statistics: lunch, drive and every leave flag are false, and
                // both modes are None. CountPreviousLeave stays false here and in every later
                // record.
                rec = new StatCalcSettings();
                rec.Type = StatCalcType.WORK_HOURS_NO;
                rec.Description = "jsc_no";
                rec.CountLeave = false;
                rec.CountOldLeave = false;
                rec.CountPreviousLeave = false;
                rec.CountDrive = false;
                rec.CountLunch = false;
                rec.CountStatistic = true;
                rec.SumMode = StatHoursCountType.None;
                rec.SumMinus = false;
                rec.SaldoMode = StatHoursCountType.None;
                rec.SaldoMinus = false;
                this.StatCalcSettingsArray.Add(rec);
                #endregion rec

                #region rec
                // Baseline for several later records: drive, lunch and statistics are counted, sum
                // and saldo are both Real, and neither minus flag is set.
                rec = new StatCalcSettings();
                rec.Type = StatCalcType.WORK_HOURS_YES;
                rec.Description = "jsc_real_hours";
                rec.CountLeave = false;
                rec.CountOldLeave = false;
                rec.CountPreviousLeave = false;
                rec.CountDrive = true;
                rec.CountLunch = true;
                rec.CountStatistic = true;
                rec.SumMode = StatHoursCountType.Real;
                rec.SumMinus = false;
                rec.SaldoMode = StatHoursCountType.Real;
                rec.SaldoMinus = false;
                this.StatCalcSettingsArray.Add(rec);
                #endregion rec

                #region rec
                // Same values as WORK_HOURS_YES except that CountStatistic is false. Only this
                // record and WORK_HOURS_NO_NO_COUNT turn statistics off.
                rec = new StatCalcSettings();
                rec.Type = StatCalcType.WORK_HOURS_YES_NO_COUNT;
                rec.Description = "jsc_Real_hours_and_not_count_statistic";
                rec.CountLeave = false;
                rec.CountOldLeave = false;
                rec.CountPreviousLeave = false;
                rec.CountDrive = true;
                rec.CountLunch = true;
                rec.CountStatistic = false;
                rec.SumMode = StatHoursCountType.Real;
                rec.SumMinus = false;
                rec.SaldoMode = StatHoursCountType.Real;
                rec.SaldoMinus = false;
                this.StatCalcSettingsArray.Add(rec);
                #endregion rec

                #region rec
                // Like WORK_HOURS_YES, but both modes are WorkObligation instead of Real.
                rec = new StatCalcSettings();
                rec.Type = StatCalcType.WORK_HOURS_MUST;
                rec.Description = "jsc_Work_obligation";
                rec.CountLeave = false;
                rec.CountOldLeave = false;
                rec.CountPreviousLeave = false;
                rec.CountDrive = true;
                rec.CountLunch = true;
                rec.CountStatistic = true;
                rec.SumMode = StatHoursCountType.WorkObligation;
                rec.SumMinus = false;
                rec.SaldoMode = StatHoursCountType.WorkObligation;
                rec.SaldoMinus = false;
                this.StatCalcSettingsArray.Add(rec);
                #endregion rec

                #region rec
                // Like WORK_HOURS_YES, with both modes set to RealPlusWorkObligation.
                // WORK_HOURS_HOLIDAY, WORK_HOURS_OLD_HOLIDAY and WORK_HOURS_HOUR_WO_MUST reuse
                // this mode pair.
                rec = new StatCalcSettings();
                rec.Type = StatCalcType.WORK_HOURS_MUST_PLUS;
                rec.Description = "jsc_Work_obligation_and_real_hours";
                rec.CountLeave = false;
                rec.CountOldLeave = false;
                rec.CountPreviousLeave = false;
                rec.CountDrive = true;
                rec.CountLunch = true;
                rec.CountStatistic = true;
                rec.SumMode = StatHoursCountType.RealPlusWorkObligation;
                rec.SumMinus = false;
                rec.SaldoMode = StatHoursCountType.RealPlusWorkObligation;
                rec.SaldoMinus = false;
                this.StatCalcSettingsArray.Add(rec);
                #endregion rec

                #region rec
                // Like WORK_HOURS_YES, with both modes set to WorkObligationPlusSaldo; this is the
                // only record using that mode.
                rec = new StatCalcSettings();
                rec.Type = StatCalcType.WORK_HOURS_MUST_SALDO;
                rec.Description = "jsc_Work_obligation_and_saldo";
                rec.CountLeave = false;
                rec.CountOldLeave = false;
                rec.CountPreviousLeave = false;
                rec.CountDrive = true;
                rec.CountLunch = true;
                rec.CountStatistic = true;
                rec.SumMode = StatHoursCountType.WorkObligationPlusSaldo;
                rec.SumMinus = false;
                rec.SaldoMode = StatHoursCountType.WorkObligationPlusSaldo;
                rec.SaldoMinus = false;
                this.StatCalcSettingsArray.Add(rec);
                #endregion rec

                #region rec
                // Same as WORK_HOURS_MUST_PLUS plus CountLeave true. This record and
                // WORK_HOURS_HOLIDAY_ONLY_WO are the only ones that count leave.
                rec = new StatCalcSettings();
                rec.Type = StatCalcType.WORK_HOURS_HOLIDAY;
                rec.Description = "jsc_Leave";
                rec.CountLeave = true;
                rec.CountOldLeave = false;
                rec.CountPreviousLeave = false;
                rec.CountDrive = true;
                rec.CountLunch = true;
                rec.CountStatistic = true;
                rec.SumMode = StatHoursCountType.RealPlusWorkObligation;
                rec.SumMinus = false;
                rec.SaldoMode = StatHoursCountType.RealPlusWorkObligation;
                rec.SaldoMinus = false;
                this.StatCalcSettingsArray.Add(rec);
                #endregion rec

                #region rec
                // Same as WORK_HOURS_MUST_PLUS but with CountOldLeave true. Old leave is counted
                // only here and in WORK_HOURS_OLD_HOLIDAY_ONLY_WO.
                rec = new StatCalcSettings();
                rec.Type = StatCalcType.WORK_HOURS_OLD_HOLIDAY;
                rec.Description = "jsc_Old_leave";
                rec.CountLeave = false;
                rec.CountOldLeave = true;
                rec.CountPreviousLeave = false;
                rec.CountDrive = true;
                rec.CountLunch = true;
                rec.CountStatistic = true;
                rec.SumMode = StatHoursCountType.RealPlusWorkObligation;
                rec.SumMinus = false;
                rec.SaldoMode = StatHoursCountType.RealPlusWorkObligation;
                rec.SaldoMinus = false;
                this.StatCalcSettingsArray.Add(rec);
                #endregion rec

                #region rec
                // Counts drive, lunch and statistics, with both modes set to
                // RealAtMostWorkObligation. The two ONLY_WO holiday records repeat these values
                // and each adds one leave flag.
                rec = new StatCalcSettings();
                rec.Type = StatCalcType.WORK_HOURS_MUST_MAX;
                rec.Description = "jsc_work_obligation_MAX";
                rec.CountLeave = false;
                rec.CountOldLeave = false;
                rec.CountPreviousLeave = false;
                rec.CountDrive = true;
                rec.CountLunch = true;
                rec.CountStatistic = true;
                rec.SumMode = StatHoursCountType.RealAtMostWorkObligation;
                rec.SumMinus = false;
                rec.SaldoMode = StatHoursCountType.RealAtMostWorkObligation;
                rec.SaldoMinus = false;
                this.StatCalcSettingsArray.Add(rec);
                #endregion rec

                #region rec
                // Modes are None, as in WORK_HOURS_NO, yet drive and lunch are counted and
                // statistics are not: the reverse of WORK_HOURS_NO on all three flags.
                rec = new StatCalcSettings();
                rec.Type = StatCalcType.WORK_HOURS_NO_NO_COUNT;
                rec.Description = "jsc_No_and_no_count_statistic";
                rec.CountLeave = false;
                rec.CountOldLeave = false;
                rec.CountPreviousLeave = false;
                rec.CountDrive = true;
                rec.CountLunch = true;
                rec.CountStatistic = false;
                rec.SumMode = StatHoursCountType.None;
                rec.SumMinus = false;
                rec.SaldoMode = StatHoursCountType.None;
                rec.SaldoMinus = false;
                this.StatCalcSettingsArray.Add(rec);
                #endregion rec

                #region rec
                // Like WORK_HOURS_YES, with both modes set to FixedHours.
                rec = new StatCalcSettings();
                rec.Type = StatCalcType.WORK_HOURS_FIX_HOUR;
                rec.Description = "jsc_fix_hours";
                rec.CountLeave = false;
                rec.CountOldLeave = false;
                rec.CountPreviousLeave = false;
                rec.CountDrive = true;
                rec.CountLunch = true;
                rec.CountStatistic = true;
                rec.SumMode = StatHoursCountType.FixedHours;
                rec.SumMinus = false;
                rec.SaldoMode = StatHoursCountType.FixedHours;
                rec.SaldoMinus = false;
                this.StatCalcSettingsArray.Add(rec);
                #endregion rec

                #region rec
                // Both modes are FixedAndRealHours and both minus flags are true; this is the only
                // record with SumMinus true.
                rec = new StatCalcSettings();
                rec.Type = StatCalcType.WORK_HOURS_MINUS_FIX_HOUR;
                rec.Description = "jsc_Minus_Fix_hours";
                rec.CountLeave = false;
                rec.CountOldLeave = false;
                rec.CountPreviousLeave = false;
                rec.CountDrive = true;
                rec.CountLunch = true;
                rec.CountStatistic = true;
                rec.SumMode = StatHoursCountType.FixedAndRealHours;
                rec.SumMinus = true;
                rec.SaldoMode = StatHoursCountType.FixedAndRealHours;
                rec.SaldoMinus = true;
                this.StatCalcSettingsArray.Add(rec);
                #endregion rec

                #region rec
                // Every field except Type and Description matches WORK_HOURS_MUST_PLUS, so the two
                // types yield identical settings from either lookup.
                rec = new StatCalcSettings();
                rec.Type = StatCalcType.WORK_HOURS_HOUR_WO_MUST;
                rec.Description = "jsc_real_hours_and_work_obligation";
                rec.CountLeave = false;
                rec.CountOldLeave = false;
                rec.CountPreviousLeave = false;
                rec.CountDrive = true;
                rec.CountLunch = true;
                rec.CountStatistic = true;
                rec.SumMode = StatHoursCountType.RealPlusWorkObligation;
                rec.SumMinus = false;
                rec.SaldoMode = StatHoursCountType.RealPlusWorkObligation;
                rec.SaldoMinus = false;
                this.StatCalcSettingsArray.Add(rec);
                #endregion rec

                #region rec
                // WORK_HOURS_MUST_MAX values plus CountLeave true.
                rec = new StatCalcSettings();
                rec.Type = StatCalcType.WORK_HOURS_HOLIDAY_ONLY_WO;
                rec.Description = "jsc_holiday_only_work_obligation";
                rec.CountLeave = true;
                rec.CountOldLeave = false;
                rec.CountPreviousLeave = false;
                rec.CountDrive = true;
                rec.CountLunch = true;
                rec.CountStatistic = true;
                rec.SumMode = StatHoursCountType.RealAtMostWorkObligation;
                rec.SumMinus = false;
                rec.SaldoMode = StatHoursCountType.RealAtMostWorkObligation;
                rec.SaldoMinus = false;
                this.StatCalcSettingsArray.Add(rec);
                #endregion rec

                #region rec
                // WORK_HOURS_MUST_MAX values plus CountOldLeave true.
                rec = new StatCalcSettings();
                rec.Type = StatCalcType.WORK_HOURS_OLD_HOLIDAY_ONLY_WO;
                rec.Description = "jsc_Old_holiday_only_work_obligation";
                rec.CountLeave = false;
                rec.CountOldLeave = true;
                rec.CountPreviousLeave = false;
                rec.CountDrive = true;
                rec.CountLunch = true;
                rec.CountStatistic = true;
                rec.SumMode = StatHoursCountType.RealAtMostWorkObligation;
                rec.SumMinus = false;
                rec.SaldoMode = StatHoursCountType.RealAtMostWorkObligation;
                rec.SaldoMinus = false;
                this.StatCalcSettingsArray.Add(rec);
                #endregion rec

                #region rec
                // Modes are None, with lunch and statistics counted but drive not; this record
                // differs from WORK_HOURS_NO only in CountLunch.
                rec = new StatCalcSettings();
                rec.Type = StatCalcType.WORK_HOURS_NO_STAT_YES_NO_DRIVE;
                rec.Description = "jsc_use_overtime_hours";
                rec.CountLeave = false;
                rec.CountOldLeave = false;
                rec.CountPreviousLeave = false;
                rec.CountDrive = false;
                rec.CountLunch = true;
                rec.CountStatistic = true;
                rec.SumMode = StatHoursCountType.None;
                rec.SumMinus = false;
                rec.SaldoMode = StatHoursCountType.None;
                rec.SaldoMinus = false;
                this.StatCalcSettingsArray.Add(rec);
                #endregion rec

                #region rec
                // The only record whose sum and saldo differ: SumMode is None without minus, but
                // SaldoMode is Real with SaldoMinus true.
                rec = new StatCalcSettings();
                rec.Type = StatCalcType.WORK_HOURS_MINUS_STAT_YES_DRIVE_YES;
                rec.Description = "jsc_No_cnt_Stat_minus_Saldo_cnt_Drive";
                rec.CountLeave = false;
                rec.CountOldLeave = false;
                rec.CountPreviousLeave = false;
                rec.CountDrive = true;
                rec.CountLunch = true;
                rec.CountStatistic = true;
                rec.SumMode = StatHoursCountType.None;
                rec.SumMinus = false;
                rec.SaldoMode = StatHoursCountType.Real;
                rec.SaldoMinus = true;
                this.StatCalcSettingsArray.Add(rec);
                #endregion rec

                #region rec
                // Flags match WORK_HOURS_NO, with drive and lunch off and statistics on, but both
                // modes are Real.
                rec = new StatCalcSettings();
                rec.Type = StatCalcType.WORK_HOURS_HOME_WORK;
                rec.Description = "jsc_Work_from_home";
                rec.CountLeave = false;
                rec.CountOldLeave = false;
                rec.CountPreviousLeave = false;
                rec.CountDrive = false;
                rec.CountLunch = false;
                rec.CountStatistic = true;
                rec.SumMode = StatHoursCountType.Real;
                rec.SumMinus = false;
                rec.SaldoMode = StatHoursCountType.Real;
                rec.SaldoMinus = false;
                this.StatCalcSettingsArray.Add(rec);
                #endregion rec

                #region rec
                // WORK_HOURS_YES with CountDrive false.
                rec = new StatCalcSettings();
                rec.Type = StatCalcType.WORK_HOURS_YES_NO_DRIVE;
                rec.Description = "jsc_real_hours_no_drive";
                rec.CountLeave = false;
                rec.CountOldLeave = false;
                rec.CountPreviousLeave = false;
                rec.CountDrive = false;
                rec.CountLunch = true;
                rec.CountStatistic = true;
                rec.SumMode = StatHoursCountType.Real;
                rec.SumMinus = false;
                rec.SaldoMode = StatHoursCountType.Real;
                rec.SaldoMinus = false;
                this.StatCalcSettingsArray.Add(rec);
                #endregion rec

                #region rec
                // WORK_HOURS_YES with CountLunch false. As the last record, it is also the last
                // one a lookup scan reaches.
                rec = new StatCalcSettings();
                rec.Type = StatCalcType.WORK_HOURS_YES_NO_LUNCH;
                rec.Description = "jsc_Real_hours_no_lunch";
                rec.CountLeave = false;
                rec.CountOldLeave = false;
                rec.CountPreviousLeave = false;
                rec.CountDrive = true;
                rec.CountLunch = false;
                rec.CountStatistic = true;
                rec.SumMode = StatHoursCountType.Real;
                rec.SumMinus = false;
                rec.SaldoMode = StatHoursCountType.Real;
                rec.SaldoMinus = false;
                this.StatCalcSettingsArray.Add(rec);
                #endregion rec
            }
    }
}
