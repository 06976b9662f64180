/*
 * XML reply for hotel guest calls, carrying a single visitor, a single active visitor, a list of
 * hotel visitors and an access code; the constants are its failure Status values.
 */
using System.Xml.Serialization;
using System.Collections.Generic;
using Fentevo.Domain;
using Fentevo.Models;
using Fentevo.FentevoLib;
using Fentevo.Rest.Shared.Responses;
using Fentevo.DomainMapper;


namespace Fentevo.Rest.Services.Apps.Hotel
{

  [XmlRoot]
    public class HotelGuestResponse : ServiceResponseBase
    {
        public const int StatusCardAllreadyInUse  = -2;
        public const int StatusVisitorIdNotPresent = -3;
        public const int StatusCouldntGenerateCode = -4;
        public const int StatusNoHotelRoomsSelected = -4;
        public const int StatusRoomsNotAvailable = -5;

        public HotelGuestResponse() { }

        [XmlElement]
        public Visitor SingleVisitor { get; set; }

        [XmlElement]
        public ActiveVisitor SingleActiveVisitor { get; set; }

        /// <summary>
        /// HotelVisitors entries appear as repeated elements under the root, with no wrapper.
        /// </summary>
        [XmlElement]
        public List<ActiveVisitor> HotelVisitors { get; set; }

        [XmlElement]
        public int HotelAccessCode { get; set; }
    }

}
