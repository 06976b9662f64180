/*
 * Lists intervals in a response whose constructor starts with an empty list, so callers can add to
 * it without a null check.
 */
using Fentevo.Domain;
using Fentevo.Rest.Shared.Responses;
using System.Collections.Generic;

namespace Fentevo.Rest.Services.Timetables
{
    public class IntervalsListLunchServiceResponse : ServiceResponseBase, IServiceResponse
    {
        public IntervalsListLunchServiceResponse()
        {
            this.Intervals = new List<Interval>();
        }

        public List<Interval> Intervals { get; set; }
    }
}
