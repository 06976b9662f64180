namespace Fentevo.Rest.Services.SaldoTransferRequests
{
    using System.Collections.Generic;
    using System.Xml.Serialization;
    using Fentevo.Domain.TA;
    using Fentevo.Rest.Shared.Responses;

    /// <summary>
    /// Contains items used in the return for saldo transfer request service.
    /// </summary>
    [XmlRoot]
    public class SaldoTransferRequestResponse : ServiceResponseBase, IServiceResponse
    {
        /// <summary>
        /// Status success.
        /// </summary>
        public const int StatusSuccess = 0;

        /// <summary>
        /// Status invalid session.
        /// </summary>
        public const int StatusInvalidSession = -1;

        /// <summary>
        /// User is not manager of department, session rejected.
        /// </summary>
        public const int StatusUserNotManager = -2;

        /// <summary>
        /// User tries to process the request with invalid processing status action.
        /// </summary>
        public const int StatusInvalidProcessingAction = -3;

        /// <summary>
        /// User tries to process the request with invalid saldo transfer request id.
        /// </summary>
        public const int StatusInvalidSaldoTransferRequestId = -4;

        /// <summary>
        /// User tries to process the request, but the request has already expired.
        /// </summary>
        public const int StatusAlreadyEpired = -5;

        /// <summary>
        /// User tries to process the request, but the request has already been processed.
        /// </summary>
        public const int StatusAlreadyProcessed = -6;

        /// <summary>
        /// User tries to process the request with invalid month and year.
        /// </summary>
        public const int StatusInvalidPeriod = -7;

        /// <summary>
        /// Gets/sets the saldo transfer request collection.
        /// </summary>
        [XmlElement]
        public List<SaldoTransferRequest> SaldoTransferRequest { get; set; }
    }
}
