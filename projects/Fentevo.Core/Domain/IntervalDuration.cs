/*
 * Pairs an Interval with in and out times, keeping the event times beside adjustable copies, and
 * starts lateness and excess at zero.
 */
using System;

namespace Fentevo.Domain;

public class IntervalDuration
{
// PROPERTIES

    public Interval Interval { get; set; }
    public DateTime EventInTime { get; set; }
    public DateTime EventOutTime { get; set; }
    public DateTime InTime { get; set; }
    public DateTime OutTime { get; set; }
    public int Lateness { get; set; }
    public int Excess { get; set; }

// CONSTRUCTORS

    public IntervalDuration(Interval interval, DateTime inTime, DateTime outTime)
    {
        this.Interval = interval;
        EventInTime = inTime;
        // An out time before the in time is raised to the in time, so the span is never negative:
        // in 09:00 with out 08:30 gives out 09:00.
        EventOutTime = inTime > outTime ? inTime : outTime;
        InTime = EventInTime;
        OutTime = EventOutTime;
        Lateness = 0;
        Excess = 0;
    }
}
