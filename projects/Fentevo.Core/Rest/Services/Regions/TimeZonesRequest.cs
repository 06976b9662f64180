namespace Fentevo.Rest.Services.Regions
{
    using System.Runtime.Serialization;

    /// <summary>
    /// Message describes API request for GetTimeZones and SaveTimeZone
    /// </summary>
    [DataContract]
    public class TimeZonesRequest
    {
        #region Properties

        /// <summary>
        /// Gets or sets Id
        /// </summary>
        [DataMember]
        public int Id { get; set; }

        /// <summary>
        /// Gets or sets Name
        /// </summary>
        [DataMember]
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets UTCOffset
        /// </summary>
        [DataMember]
        public int UTCOffset { get; set; }

        /// <summary>
        /// Gets or sets DSTDelta
        /// </summary>
        [DataMember]
        public int DSTDelta { get; set; }

        /// <summary>
        /// Gets or sets DSTStartMonth
        /// </summary>
        [DataMember]
        public int DSTStartMonth { get; set; }

        /// <summary>
        /// Gets or sets DSTStartWeek
        /// </summary>
        [DataMember]
        public int DSTStartWeek { get; set; }

        /// <summary>
        /// Gets or sets DSTStartDay
        /// </summary>
        [DataMember]
        public int DSTStartDay { get; set; }

        /// <summary>
        /// Gets or sets DSTStartTime
        /// </summary>
        [DataMember]
        public int DSTStartTime { get; set; }

        /// <summary>
        /// Gets or sets DSTEndMonth
        /// </summary>
        [DataMember]
        public int DSTEndMonth { get; set; }

        /// <summary>
        /// Gets or sets DSTEndWeek
        /// </summary>
        [DataMember]
        public int DSTEndWeek { get; set; }

        /// <summary>
        /// Gets or sets DSTEndDay
        /// </summary>
        [DataMember]
        public int DSTEndDay { get; set; }

        /// <summary>
        /// Gets or sets DSTEndTime
        /// </summary>
        [DataMember]
        public int DSTEndTime { get; set; }

        #endregion
    }
}
