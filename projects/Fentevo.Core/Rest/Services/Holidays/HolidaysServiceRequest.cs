namespace Fentevo.Rest.Services.Holidays
{
    using System;
    using System.Collections.Generic;
    using System.Xml.Serialization;

    using Fentevo.Domain;
    using Fentevo.Rest.Shared.Responses;

    /// <summary>
    /// Message describes API request for holiday.
    /// </summary>
    [XmlRoot(ElementName = "holidays_request")]
    public class HolidaysServiceRequest
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="HolidaysServiceRequest"/> class.
        /// </summary>
        public HolidaysServiceRequest()
        {
        }

        /// <summary>
        /// Gets or sets HolidayId
        /// </summary>
        [XmlAttribute(AttributeName = "id")]
        public int HolidayId { get; set; }

        /// <summary>
        /// Gets or sets Name
        /// </summary>
        [XmlAttribute(AttributeName = "name")]
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets Date
        /// </summary>
        [XmlAttribute(AttributeName = "date")]
        public DateTime Date { get; set; }

        /// <summary>
        /// Gets or sets Recurring
        /// </summary>
        [XmlAttribute(AttributeName = "recurring")]
        public bool Recurring { get; set; }
    }

    /// <summary>
    /// Message describes API answer for holiday.
    /// </summary>
    [XmlRoot]
    public class HolidaysServiceResponse : ServiceResponseBase, IServiceResponse
    {
        #region Additional status code for this operations

        /// <summary>
        /// -1 here means insufficient rights for holiday operations; the numbers are only
        /// meaningful against this response.
        /// </summary>
        public const int InsufficientRights = -1;

        /// <summary>
        /// Reported when a holiday cannot be changed or removed because a region still refers to
        /// it.
        /// </summary>
        public const int HolidayUsedInRegion = -2;

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="HolidaysServiceResponse"/> class.
        /// </summary>
        public HolidaysServiceResponse()
        {
            // Starts as success; a handler that returns without touching the response reports
            // Status 0.
            Status = 0;
            Message = "Success";
        }

        /// <summary>
        /// Gets or sets Id
        /// </summary>
        [XmlElement(ElementName = "id", Type = typeof(int))]
        public int Id { get; set; }

        /// <summary>
        /// Gets or sets Holidays
        /// </summary>
        [XmlElement(ElementName = "item", Type = typeof(Holiday))]
        public List<Holiday> Holidays { get; set; }
    }
}
