using System;
using System.Xml.Serialization;

namespace Fentevo.Rest.Services.Holidays
{
    /// <summary>
    /// Request object.
    /// 
    /// To be valid request, it has to contain all the non-optional fields.
    /// </summary>
    [XmlRoot("holidays_request")]
    public class HolidaysServiceRequest
    {
        /* Optional fields */

        /// <summary>
        /// The holiday primary key. Present in <see cref="IHolidaysService.DeleteHoliday">DeleteHoliday</see> and <see cref="IHolidaysService.UpdateHoliday">UpdateHoliday</see> methods.
        /// </summary>
        [XmlAttribute("id")]
        public Int32 HolidayId { get; set; }

        /// <summary>
        /// Name of the new holiday. Present in <see cref="IHolidaysService.AddHoliday">AddHoliday</see> and <see cref="IHolidaysService.UpdateHoliday">UpdateHoliday</see> methods.
        /// </summary>
        [XmlAttribute("name")]
        public String Name { get; set; }

        /// <summary>
        /// Date of the new holiday. Present in <see cref="IHolidaysService.AddHoliday">AddHoliday</see> and <see cref="IHolidaysService.UpdateHoliday">UpdateHoliday</see> methods.
        /// </summary>
        [XmlAttribute("date")]
        public DateTime Date { get; set; }

        /// <summary>
        /// Does the holiday repeat yearly?. Present in <see cref="IHolidaysService.AddHoliday">AddHoliday</see> and <see cref="IHolidaysService.UpdateHoliday">UpdateHoliday</see> methods.
        /// </summary>
        [XmlAttribute("recurring")]
        public Boolean Recurring { get; set; }
    }
}
