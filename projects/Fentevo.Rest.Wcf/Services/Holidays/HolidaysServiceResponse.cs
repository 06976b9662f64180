using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Fentevo.Application;
using Fentevo.Domain;
using Fentevo.Rest.Shared.Responses;

namespace Fentevo.Rest.Services.Holidays
{
    /// <summary>
    /// Response object.
    /// 
    /// There are no changes made to this object after Web Service evocation.
    /// </summary>
    [XmlRoot]
    public class HolidaysServiceResponse : ServiceResponseBase, IServiceResponse
    {
        /// <summary>
        /// Same value as AdminsServiceResponse.InsufficientRights, so clients can handle a denied
        /// request the same way in both services.
        /// </summary>
        public const int InsufficientRights = -1;
        /// <summary>
        /// Returned by DeleteHoliday when regions still use the holiday; the region names are in
        /// ClientMessage.
        /// </summary>
        public const int HolidayUsedInRegion = -2;

        public HolidaysServiceResponse() : base()
        {
            // Every response starts as Success, and only failures overwrite it.
            this.Status = (int)StatusCode.Success;
            this.Message = "Success";
        }

        /// <summary>
        /// The ID of the new holiday. Present in <see cref="IHolidaysService.AddHoliday">AddHoliday</see> method.
        /// </summary>
        [XmlElement("id")]
        public int Id { get; set; }

        /// <summary>
        /// Array of available holidays. Present in <see cref="IHolidaysService.GetHolidays">GetHolidays</see> method.
        /// </summary>
        [XmlElement("item")]
        public List<Holiday> Holidays { get; set; }

    }
}
