/*
 * A mutable holder that pairs a statistic with an interval start and stop, a continue flag and
 * running time and count totals.
 */
using System;
using Fentevo.Domain.TA;

namespace Fentevo.Application.Exports.TA
{
    class ZendeniaStatData
    {
        public Domain.Statistic Stat = null;
        public DateTime IntervalStart = DateTime.MinValue;
        public DateTime IntervalStop = DateTime.MinValue;
        public bool Continue = false;
        public int totalTime = 0;
        public int totalCount = 0;
    }

}
