/*
 * Ties an Interval to an in/out time span and to lateness and excess minutes. The constructor sets
 * EventInTime/EventOutTime and InTime/OutTime to the same two arguments, and all four stay
 * separately settable afterwards. IsLate sums up the resulting state.
 */
using Fentevo.Domain;
using System;

namespace Fentevo.Application.TA.DataTypes
{
    public class IntervalDuration
    {
        public Interval Interval { get; set; }

        public DateTime EventInTime { get; set; }
        public DateTime EventOutTime { get; set; }
        public DateTime InTime { get; set; }
        public DateTime OutTime { get; set; }

        public int Lateness { get; set; }
        public int Excess { get; set; }

        public bool IsLate
        {
            get
            {
                // Same as Interval.AlwaysLate || Lateness > 0 || Excess > 0. For example,
                // AlwaysLate false, Lateness 0 and Excess 5 gives true. Interval must be non-null
                // when this is read.
                return !(!Interval.AlwaysLate && Lateness <= 0) || Excess > 0;
            }
        }

        public IntervalDuration(Interval interval, DateTime inTime, DateTime outTime)
        {
            this.Interval = interval;
            this.EventInTime = inTime;
            this.EventOutTime = outTime;
            this.InTime = inTime; 
            this.OutTime = outTime;
            this.Lateness = 0;
            this.Excess = 0;
        }
    }


}
