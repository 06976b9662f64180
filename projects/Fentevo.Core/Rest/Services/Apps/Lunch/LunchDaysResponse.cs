/*
 * Response listing dates as strings in StringDates and HolidayDates; the constructor creates both
 * lists empty, so neither is null on a newly built reply.
 */
using System.Xml.Serialization;
using System.Collections.Generic;

using Fentevo.Rest.Shared.Responses;

namespace Fentevo.Rest.Services.Apps.Lunch
{
    [XmlRoot]
    public class LunchDaysResponse : ServiceResponseBase
    {
        public const int NotLunchLocation = -1;

        public LunchDaysResponse()
        {
            StringDates = new List<string>();
            HolidayDates = new List<string>();
        }

        [XmlArray]
        public List<string> StringDates { get; set; }
        [XmlArray]
        public List<string> HolidayDates { get; set; }
    }
}
