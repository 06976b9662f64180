/*
 * Collects one user's time-attendance results for a date range and serializes them to XML under
 * userattendancedata. Other code fills most members, which are plain totals and counts. The
 * constructor creates the lists of statistic sums and time-cut sums, and lookup helpers grow them
 * on demand by adding a zero entry when none exists, so callers can fetch an index and add to it
 * directly. Members marked XmlIgnore, such as the worktimes navigator and the lunch app counts,
 * exist only in memory.
 */
using XmlIgnoreAttribute = System.Xml.Serialization.XmlIgnoreAttribute;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Fentevo.Domain;
using Fentevo.Domain.TA;

namespace Fentevo.Application.TA.DataTypes
{
    [XmlRoot("userattendancedata")]
    public partial class UserAttendanceData
    {

        /// <summary>
        /// Only these three are created here; WorkIntervals, UserSaldoData, HourFundSums,
        /// TADailySums and TADailySumSettings stay null until assigned, so code that reads them
        /// must check for null.
        /// </summary>
        public UserAttendanceData()
        {
            StatisticSums = new List<UserStatisticSum>();
            TimeCutSums = new List<UserTimeCutSum>();
            this.UserDrivesSummary = new UserDrivesSummary();
        }

        /// <summary>
        /// Not serialized, so it is null after an XML round trip.
        /// </summary>
        [XmlIgnore]
        public TAWorktimesNavigator WorktimesNavigator { get; set; }

        [XmlAttribute("userid")]
        public int UserId { get; set; }

        [XmlElement("user")]
        public User User { get; set; }

        [XmlElement("datefrom")]
        public DateTime DateFrom { get; set; }

        [XmlElement("dateto")]
        public DateTime DateTo { get; set; }


        /*****************
         * WORKINTERVALS *
         *****************/

        #region WORKINTERVALS

        /* standardni cas */

        [XmlElement("periodsum")]
        public int periodSum { get; set; }

        [XmlElement("periodworkobligatioin")]
        public int periodWorkobligation { get; set; }


        [XmlElement("periodworkobligatioincount")]
        public int periodWorkobligationCount { get; set; }


        [XmlElement("selectedPeriodWorkObligation")]
        public int selectedPeriodWorkObligation { get; set; }

        [XmlElement]
        public int PeriodComparativeWorkObligation { get; set; }

        [XmlElement]
        public int PeriodComparativeWorkObligationCount { get; set; }

        [XmlElement]
        public int SelectedPeriodComparativeWorkObligation { get; set; }

        #endregion

        /*********
        * PLUSI *
        *********/
        #region PLUSI

        [XmlElement("periodOvertime")]
        public int periodOvertime { get; set; }

        [XmlElement("periodStimulation")]
        public int periodStimulation { get; set; }

        [XmlElement("periodPlus")]
        public int periodPlus { get; set; }

        [XmlElement]
        public int PeriodComparativePlus { get; set; }

        [XmlElement("periodSaldo")]
        public int periodSaldo { get; set; }

        [XmlElement]
        public int PeriodComparativeSaldo { get; set; }

        #endregion

        [XmlElement("splittime")]
        public int SplitTime { get; set; }

        [XmlElement("lunchcount")]
        public int LunchCount { get; set; }

        [XmlElement("lunch2count")]
        public int Lunch2Count { get; set; }

        [XmlElement("lunch2minutes")]
        public int Lunch2Minutes { get; set; }

        /// <summary>
        /// This count and LunchAppServed below are marked XmlIgnore and stay zero after
        /// deserialization.
        /// </summary>
        [XmlIgnore]
        public int LunchAppOrdered { get; set; }

        [XmlIgnore]
        public int LunchAppServed { get; set; }


        /**********
         * VOZILA *
         **********/
        #region VOZILA

        [XmlElement("drivecount")]
        public int DriveCount { get; set; }


        [XmlElement]
        public int DriveDaysCount { get; set; }


        [XmlElement]
        public UserDrivesSummary UserDrivesSummary { get; set; }

        #endregion

        /* Oddane prijave za odsotnost */
        #region ODDANE_PRIJAVE

        [XmlElement("periodleavecount")]
        public int PeriodLeaveCount { get; set; }

        #endregion

        /* Odsotnost */
        #region ODSOTNOST

        [XmlElement("periodleave")]
        public int PeriodLeave { get; set; }

        #endregion

        [XmlElement("periodoldleavecount")]
        public int PeriodOldLeaveCount { get; set; }

        [XmlElement("periodoldleave")]
        public int PeriodOldLeave { get; set; }

        /**********
        * LETNIK *
        **********/
        #region LETNIK

        [XmlElement("useryeardata")]
        public UserYearData UserYearData { get; set; }

        #endregion

        /******************
         * USER STAT SUMS *
         ******************/
        #region USER_STAT_SUMS

        [XmlElement("statisticsums")]
        public List<UserStatisticSum> StatisticSums { get; set; }

        /// <summary>
        /// XmlElement on a list writes each item as its own workintervals element with no wrapper,
        /// unlike TADailySums below, which uses XmlArray.
        /// </summary>
        [XmlElement("workintervals")]
        public List<Worktime> WorkIntervals { get; set; }

        [XmlElement("usersaldodata")]
        public List<UserSaldo> UserSaldoData { get; set; }

        [XmlElement("timecutsums")]
        public List<UserTimeCutSum> TimeCutSums { get; set; }

        /// <summary>
        /// Looks up the first sum with the statistic's Id and ignores the user document id, so a
        /// document-bound entry for that statistic also matches. When none exists, it appends a
        /// zero sum with no document and returns its index, which is Count - 1 after the add; with
        /// three sums and no match it returns 3.
        /// </summary>
        public int GetStatisticSumIndex(Statistic stat)
        {
            int num = StatisticSums.FindIndex((UserStatisticSum statSum) => statSum.StatisticId == stat.Id);
            if (num == -1)
            {
                UserStatisticSum item = new UserStatisticSum(stat, 0, null);
                StatisticSums.Add(item);
                // UserStatisticSum does not override equality, so IndexOf compares by reference
                // and finds the item just added.
                num = StatisticSums.IndexOf(item);
            }
            return num;
        }

        /// <summary>
        /// Matches on statistic id plus user document id, and reads the latter from the stored
        /// entry's EBolDocument; an entry without EBolDocument yields null there and never matches.
        /// On a miss the argument object itself, not a copy, is appended and returned, so the
        /// caller's later changes show in the list.
        /// </summary>
        public UserStatisticSum GetStatisticSum(UserStatisticSum statisticSum)
        {
            UserStatisticSum foundStatSum = StatisticSums.Find(x => x.StatisticId == statisticSum.StatisticId && x.EBolDocument?.GetUserDocumentId() == statisticSum.UserDocumentId);
            if (foundStatSum == null)
            {
                foundStatSum = statisticSum;
                StatisticSums.Add(foundStatSum);
            }
            return foundStatSum;
        }

        /// <summary>
        /// Follows the same find-or-add pattern as GetStatisticSumIndex, keyed on the interval's
        /// Id; a new entry takes the interval's name, with sum and count at zero.
        /// </summary>
        public int GetTimeCutSumIndex(Interval timeCut)
        {
            int num = TimeCutSums.FindIndex((UserTimeCutSum timeCutSum) => timeCutSum.TimeCutId == timeCut.Id);
            if (num == -1)
            {
                UserTimeCutSum item = new UserTimeCutSum();
                item.TimeCutId = timeCut.Id;
                item.Name = timeCut.Name;
                item.TimeCutSum = 0;
                item.TimeCutCount = 0;
                TimeCutSums.Add(item);
                num = TimeCutSums.IndexOf(item);
            }
            return num;
        }

        /// <summary>
        /// Returns the first sum whose Name equals statName exactly. With no match it returns a
        /// fresh empty UserStatisticSum that is not added to StatisticSums, so values written to it
        /// are lost.
        /// </summary>
        public UserStatisticSum GetStatisticSumByStatName(string statName)
        {
            for (int i = 0; i < StatisticSums.Count; i++)
            {
                if (StatisticSums[i].Name == statName)
                {
                    return StatisticSums[i];
                }
            }
            return new UserStatisticSum();
        }

        #endregion

        #region USER_UREJANJE_CAS

        [XmlElement("confirmedbyuser")]
        public string ConfirmedByUser { get; set; }

        #endregion

        #region PRENOSI

        [XmlElement]
        public bool GlobalMonthlyPlusLimitSet { get; set; }

        [XmlElement]
        public bool GlobalTotalPlusLimitSet { get; set; }

        [XmlElement]
        public int DirectOvertime { get; set; }

        #endregion

        [XmlElement]
        public List<UserHourFundSum> HourFundSums { get; set; }

        [XmlElement]
        public int TransferCutOff { get; set; }

        [XmlElement]
        public int SumOfSurplusHours { get; set; }

        [XmlElement]
        public int SumOfDeficitHours { get; set; }

        /// <summary>
        /// XmlArray wraps all items in a single TADailySums element, unlike the XmlElement lists
        /// above, which repeat without a wrapper.
        /// </summary>
        [XmlArray]
        public List<TADailySum> TADailySums { get; set; }

        [XmlArray]
        public List<TADailySumSetting> TADailySumSettings { get; set; }
    }
}
