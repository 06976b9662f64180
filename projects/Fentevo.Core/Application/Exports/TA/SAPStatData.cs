/*
 * Holds one Statistic together with interval bounds, a start date and running time and count
 * totals; every field is public and starts at null, DateTime.MinValue or zero.
 */
using System;
using Fentevo.FentevoLib.Utils;
using Fentevo.Domain;

namespace Fentevo.Application.Exports.TA
{
    class SAPStatData
    {
        public Statistic
            Stat = null;
        public DateTime
            IntervalStart = DateTime.MinValue,
            IntervalStop = DateTime.MinValue;
        public int
            totalTime = 0,
            totalCount = 0;
        public DateTime
            StatStartDate = DateTime.MinValue;
    }
}
