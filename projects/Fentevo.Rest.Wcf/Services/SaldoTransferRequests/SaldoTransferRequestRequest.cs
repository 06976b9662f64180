namespace Fentevo.Rest.Services.SaldoTransferRequests
{
    using System.Xml.Serialization;
    using Fentevo.Domain.TA;

    /// <summary>
    /// Contains items used in the request of saldo transfer request service.
    /// </summary>
    [XmlRoot("SaldoTransferRequestRequest")]
    public class SaldoTransferRequestRequest
    {
        /// <summary>
        /// Gets/sets the id of the saldo transfer request.
        /// </summary>
        [XmlElement]
        public int Id { get; set; }

        /// <summary>
        /// Gets/sets the id of the user.
        /// </summary>
        [XmlElement]
        public int UserId { get; set; }

        /// <summary>
        /// Gets/sets the month for SaldoTransferRequest.
        /// </summary>
        [XmlElement]
        public int Month { get; set; }

        /// <summary>
        /// Gets/sets the year for SaldoTransferRequest.
        /// </summary>
        [XmlElement]
        public int Year { get; set; }

        /// <summary>
        /// Gets/sets the Requested Minutes to Transfer for SaldoTransferRequest.
        /// </summary>
        [XmlElement]
        public int RequestedTransfer { get; set; }

        /// <summary>
        /// Gets/sets the Minutes Approved to Transfer for SaldoTransferRequest.
        /// </summary>
        [XmlElement]
        public int ApprovedTransfer { get; set; }

        /// <summary>
        /// Gets/sets the status of SaldoTransferRequest.
        /// </summary>
        [XmlElement]
        public SaldoTransferRequestStatus Status { get; set; }

        /// <summary>
        /// Gets/sets the comment of the request.
        /// </summary>
        [XmlElement]
        public string RequestComment { get; set; }

        /// <summary>
        /// Gets/sets the comment from the processor of the request.
        /// </summary>
        [XmlElement]
        public string ProcessComment { get; set; }

        /// <summary>
        /// Gets/sets the id for the filter.
        /// </summary>
        [XmlElement]
        public int? FilterId { get; set; }

        /// <summary>
        /// Gets/sets the UserName for the filter.
        /// </summary>
        [XmlElement]
        public string FilterUser { get; set; }

        /// <summary>
        /// Gets/sets the month for the filter.
        /// </summary>
        [XmlElement]
        public int? FilterMonth { get; set; }

        /// <summary>
        /// Gets/sets the year for the filter.
        /// </summary>
        [XmlElement]
        public int? FilterYear { get; set; }

        /// <summary>
        /// Gets/sets the status for the filter.
        /// </summary>
        [XmlElement]
        public SaldoTransferRequestStatus? FilterStatus { get; set; }

        /// <summary>
        /// Gets/sets the request comment for the filter.
        /// </summary>
        [XmlElement]
        public string FilterRequestComment { get; set; }

        /// <summary>
        /// Gets/sets the process comment for the filter.
        /// </summary>
        [XmlElement]
        public string FilterProcessComment { get; set; }

        /// <summary>
        /// Gets/sets the processed user name for the filter.
        /// </summary>
        [XmlElement]
        public string FilterPUser { get; set; }
    }
}
