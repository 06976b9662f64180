using System;
using Fentevo.DomainMapper;
using System.Collections.Generic;
using System.Xml.Serialization;
using Fentevo.Application.TA;
using Fentevo.Domain.TA;

namespace Fentevo.Application.TA.DataTypes
{
    /// <summary>
    /// Attendance totals for one user over DateFrom..DateTo. The element names, odd spellings
    /// included, are the XML contract, so renaming one breaks readers.
    /// </summary>
    [XmlRoot("userattendancedata")]
    public class UserAttendanceData
    {
        public static string statisticIconsFolder;

        /// <summary>
        /// Only these three members start non-null. WorkIntervals, UserSaldoData, HourFundSums and
        /// the TADaily lists stay null until assigned, and XmlSerializer then leaves them out.
        /// </summary>
        public UserAttendanceData()
        {
            StatisticSums = new List<UserStatisticSum>();
            TimeCutSums = new List<UserTimeCutSum>();
            UserDrivesSummary = new UserDrivesSummary();
        }

        [XmlAttribute("userid")]
        public int UserId { get; set; }


        [XmlElement("user")]
        public Fentevo.Domain.User User { get; set; }

        [XmlElement("datefrom")]
        public DateTime DateFrom { get; set; }


        [XmlElement("dateto")]
        public DateTime DateTo { get; set; }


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


        [XmlElement("splittime")]
        public int SplitTime { get; set; }


        [XmlElement("lunchcount")]
        public int LunchCount { get; set; }


        [XmlElement("lunch2count")]
        public int Lunch2Count { get; set; }


        [XmlElement("lunch2minutes")]
        public int Lunch2Minutes { get; set; }

        /// <summary>
        /// The two app lunch counters are kept for processing only and never reach the XML.
        /// </summary>
        [XmlIgnore]
        public int LunchAppOrdered { get; set; }
        [XmlIgnore]
        public int LunchAppServed { get; set; }

        [XmlElement("drivecount")]
        public int DriveCount { get; set; }


        [XmlElement]
        public int DriveDaysCount { get; set; }

        [XmlElement]
        public UserDrivesSummary UserDrivesSummary { get; set; }

        [XmlElement("periodleavecount")]
        public int PeriodLeaveCount { get; set; }

        [XmlElement("periodleave")]
        public int PeriodLeave { get; set; }


        [XmlElement("periodoldleavecount")]
        public int PeriodOldLeaveCount { get; set; }


        [XmlElement("periodoldleave")]
        public int PeriodOldLeave { get; set; }


        [XmlElement]
        public int PeriodPreviousLeaveCount { get; set; }


        [XmlElement]
        public int PeriodPreviousLeave { get; set; }


        [XmlElement("useryeardata")]
        public UserYearData UserYearData { get; set; }


        /// <summary>
        /// XmlElement on a list writes each item as a repeated "statisticsums" element with no
        /// wrapper. The XmlArray members at the end get a wrapper element instead.
        /// </summary>
        [XmlElement("statisticsums")]
        public List<UserStatisticSum> StatisticSums { get; set; }


        [XmlElement("workintervals")]
        public List<Worktime> WorkIntervals { get; set; }


        [XmlElement("usersaldodata")]
        public List<UserSaldo> UserSaldoData { get; set; }


        [XmlElement("timecutsums")]
        public List<UserTimeCutSum> TimeCutSums { get; set; }



        /// <summary>
        /// Looks up by StatisticId only, so the first sum for that statistic is found whatever its
        /// document. If none exists, a zeroed sum with document id 0 and no document is appended,
        /// and its index is always Count - 1.
        /// </summary>
        public int GetStatisticSumIndex(Fentevo.Domain.Statistic stat)
        {
            int index = StatisticSums.FindIndex(statSum => statSum.StatisticId == stat.Id);
            if (index == -1)
            {
                var userStatSum = new UserStatisticSum(stat, 0, null);
                StatisticSums.Add(userStatSum);
                index = StatisticSums.IndexOf(userStatSum);
            }
            return index;
        }
        /// <summary>
        /// Matches on both StatisticId and the stored entry's document id. On a miss, the passed
        /// instance itself is added rather than a copy, so later changes through the caller's
        /// reference change the list entry.
        /// </summary>
        public UserStatisticSum GetStatisticSum(UserStatisticSum statisticSum)
        {
            var statSum = StatisticSums.Find(x => x.StatisticId == statisticSum.StatisticId && x.EBolDocument?.GetUserDocumentId() == statisticSum.UserDocumentId);

            if (statSum == null)
            {
                 statSum = statisticSum;                
                 StatisticSums.Add(statSum);
            }

            return statSum;
        }

        /// <summary>
        /// Same find-or-append pattern as statistics: a missing time cut is added with sum and
        /// count 0 and Color unset.
        /// </summary>
        public int GetTimeCutSumIndex(Fentevo.Domain.Interval timeCut)
        {
            int index = TimeCutSums.FindIndex(timeCutSum => timeCutSum.TimeCutId == timeCut.Id);
            if (index == -1)
            {
                var userTimeCutSum = new UserTimeCutSum();
                userTimeCutSum.TimeCutId = timeCut.Id;
                userTimeCutSum.Name = timeCut.Name;
                userTimeCutSum.TimeCutSum = 0;
                userTimeCutSum.TimeCutCount = 0;
                TimeCutSums.Add(userTimeCutSum);
                index = TimeCutSums.IndexOf(userTimeCutSum);
            }
            return index;
        }

        /// <summary>
        /// Never returns null. On a miss it returns a fresh empty sum that is not added, so
        /// anything written to it is lost.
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

        [XmlElement("confirmedbyuser")]
        public string ConfirmedByUser { get; set; }

        [XmlElement]
        public bool GlobalMonthlyPlusLimitSet { get; set; }
        [XmlElement]
        public bool GlobalTotalPlusLimitSet { get; set; }

        [XmlElement]
        public int DirectOvertime { get; set; }

        [XmlElement]
        public List<UserHourFundSum> HourFundSums { get; set; }

        [XmlElement]
        public int TransferCutOff { get; set; }

        [XmlElement]
        public int SumOfSurplusHours { get; set; }
        [XmlElement]
        public int SumOfDeficitHours { get; set; }

        [XmlArray]
        public List<Fentevo.Domain.TA.TADailySumSetting> TADailySumSettings { get; set; }

        [XmlArray]
        public List<Fentevo.Domain.TA.TADailySumPeriod> TADailySumPeriods { get; set; }

        [XmlArray]
        public List<Fentevo.Domain.TA.TADailySum> TADailySums { get; set; }
    }
}
