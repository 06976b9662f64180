/*
 * XML response that carries interval types and interval modifiers. Each list entry is written as a
 * repeated element with no wrapper, so the interval types appear as sibling "item" elements.
 */
using Fentevo.Domain;
using Fentevo.Rest.Shared.Responses;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Fentevo.Rest.Services.Timetables
{
    [XmlRoot("intervaltypes_response")]
    public class IntervalTypesServiceResponse : ServiceResponseBase, IServiceResponse
    {
        /// <summary>
        /// Starts in the success state: status 0 and not translated.
        /// </summary>
        public IntervalTypesServiceResponse()
        {
            Status = 0;
            Message = "Success";
            Translated = false;
        }

        [XmlElement("item")]
        public List<IntervalType> IntervalTypes { get; set; }

        [XmlElement("intervalsmodifiers")]
        public List<IntervalModifier> Modifier { get; set; }
    }
}
