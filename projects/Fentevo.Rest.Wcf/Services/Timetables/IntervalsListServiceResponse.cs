/*
 * Returns a list of intervals as XML under the root intervalsList_response. The constructor
 * presets a zero status and a "Success" message, and leaves the list null until it is assigned.
 */
using Fentevo.Domain;
using Fentevo.Rest.Shared.Responses;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Fentevo.Rest.Services.Timetables
{
    [XmlRoot("intervalsList_response")]
    public class IntervalsListServiceResponse : ServiceResponseBase, IServiceResponse
    {
        public IntervalsListServiceResponse()
        {
            this.Status = 0;
            this.Message = "Success";
        }

        /// <summary>
        /// Each interval is written as a repeated item element with no wrapper. When the list is
        /// null, no item elements are written at all.
        /// </summary>
        [XmlElement("item")]
        public List<Interval> Intervals { get; set; }

    }
}
