using Fentevo.Application.Services;
using Fentevo.Domain;
using Fentevo.Rest.Shared.Responses;
using Fentevo.Rest.Shared.Requests;

namespace Fentevo.Rest.Services.Counters
{
    #region ICountersService

    /// <summary>
    /// Definers the contract for request/response services, who manage COUNTERS.
    /// </summary>
    [System.ServiceModel.ServiceContract]
    interface ICountersService
    {
        /// <summary>
        /// Returns all the COUNTERS.
        /// </summary>
        [System.ServiceModel.XmlSerializerFormat]
        [System.ServiceModel.OperationContract(Action = "POST")]
        [System.ServiceModel.Web.WebInvoke(UriTemplate = "/access/counters/all", 
            ResponseFormat = System.ServiceModel.Web.WebMessageFormat.Xml,
            BodyStyle = System.ServiceModel.Web.WebMessageBodyStyle.Bare,
            RequestFormat = System.ServiceModel.Web.WebMessageFormat.Xml)]
        CountersServiceResponse GetCounters();

        /// <summary>
        /// Adds a COUNTER.
        /// </summary>
        [System.ServiceModel.XmlSerializerFormat]
        [System.ServiceModel.OperationContract(Action = "POST")]
        [System.ServiceModel.Web.WebInvoke(UriTemplate = "/access/counters/add",
            ResponseFormat = System.ServiceModel.Web.WebMessageFormat.Xml,
            BodyStyle = System.ServiceModel.Web.WebMessageBodyStyle.Bare,
            RequestFormat = System.ServiceModel.Web.WebMessageFormat.Xml)]
        CountersServiceResponse AddCounter(CountersServiceRequest request);

        /// <summary>
        /// Deletes a COUNTER.
        /// </summary>
        [System.ServiceModel.XmlSerializerFormat]
        [System.ServiceModel.OperationContract(Action = "POST")]
        [System.ServiceModel.Web.WebInvoke(UriTemplate = "/access/counters/delete",
            ResponseFormat = System.ServiceModel.Web.WebMessageFormat.Xml,
            BodyStyle = System.ServiceModel.Web.WebMessageBodyStyle.Bare,
            RequestFormat = System.ServiceModel.Web.WebMessageFormat.Xml)]
        CountersServiceResponse DeleteCounter(CountersServiceRequest request);

        /// <summary>
        /// Updates a COUNTER.
        /// </summary>
        [System.ServiceModel.XmlSerializerFormat]
        [System.ServiceModel.OperationContract(Action = "POST")]
        [System.ServiceModel.Web.WebInvoke(UriTemplate = "/access/counters/update",
            ResponseFormat = System.ServiceModel.Web.WebMessageFormat.Xml,
            BodyStyle = System.ServiceModel.Web.WebMessageBodyStyle.Bare,
            RequestFormat = System.ServiceModel.Web.WebMessageFormat.Xml)]
        CountersServiceResponse UpdateCounter(CountersServiceRequest request);

        /// <summary>
        /// Required when setting a counter value for a location from third application.
        /// </summary>
        [System.ServiceModel.OperationContract(Action = "POST")]
        [System.ServiceModel.Web.WebInvoke(UriTemplate = "/CounterService/SetCountersValue",
            ResponseFormat = System.ServiceModel.Web.WebMessageFormat.Json)]
        CountersServiceResponse SetCountersValue(CountersServiceRequest request);

        /// <summary>
        /// Required when setting counter values for a location from third application.
        /// </summary>
        [System.ServiceModel.OperationContract(Action = "POST")]
        [System.ServiceModel.Web.WebInvoke(UriTemplate = "/CounterService/SetPlaceCounterValues",
            ResponseFormat = System.ServiceModel.Web.WebMessageFormat.Json)]
        CountersServiceResponse SetPlaceCounterValues(CountersServiceRequest request);

        /// <summary>
        /// Resets all parking place counters of given parking and authorization point counters of linked places.
        /// </summary>
        [System.ServiceModel.XmlSerializerFormat]
        [System.ServiceModel.OperationContract(Action = "POST")]
        [System.ServiceModel.Web.WebInvoke(UriTemplate = "/access/counters/resetparkingcounters",
            ResponseFormat = System.ServiceModel.Web.WebMessageFormat.Xml,
            BodyStyle = System.ServiceModel.Web.WebMessageBodyStyle.Bare,
            RequestFormat = System.ServiceModel.Web.WebMessageFormat.Xml)]
        CountersServiceResponse ResetParkingCounters(CountersServiceRequest request);

        /// <summary>
        /// Required when need to get location counters.
        /// </summary>
        [System.ServiceModel.OperationContract(Action = "POST")]
        [System.ServiceModel.Web.WebInvoke(UriTemplate = "/CounterService/GetLocationCounters",
            ResponseFormat = System.ServiceModel.Web.WebMessageFormat.Json)]
        CountersServiceResponse GetLocationCounters();

        /// <summary>
        /// Required when need to get counter's on change conditions.
        /// </summary>
        [System.ServiceModel.OperationContract(Action = "POST")]
        [System.ServiceModel.Web.WebInvoke(UriTemplate = "/CounterService/GetCounterOnChangeConditions",
            ResponseFormat = System.ServiceModel.Web.WebMessageFormat.Json)]
        CountersServiceResponse GetCounterOnChangeConditions(CountersServiceRequest request);

        /// <summary>
        /// Required when need to get counter's on change condition actions.
        /// </summary>
        [System.ServiceModel.OperationContract(Action = "POST")]
        [System.ServiceModel.Web.WebInvoke(UriTemplate = "/CounterService/GetCounterChangeConditionActions",
            ResponseFormat = System.ServiceModel.Web.WebMessageFormat.Json)]
        CountersServiceResponse GetCounterChangeConditionActions(CountersServiceRequest request);

        /// <summary>
        /// Required when need to add/update a counter's on change condition.
        /// </summary>
        [System.ServiceModel.OperationContract(Action = "POST")]
        [System.ServiceModel.Web.WebInvoke(UriTemplate = "/CounterService/AddUpdateCounterOnChangeCondition",
            ResponseFormat = System.ServiceModel.Web.WebMessageFormat.Json)]
        CountersServiceResponse AddUpdateCounterOnChangeCondition(CountersServiceRequest request);

        /// <summary>
        /// Required when need to get available counter conditions by location.
        /// </summary>
        [System.ServiceModel.OperationContract(Action = "POST")]
        [System.ServiceModel.Web.WebInvoke(UriTemplate = "/CounterService/GetPlaceCounterConditions",
            ResponseFormat = System.ServiceModel.Web.WebMessageFormat.Json)]
        CountersServiceResponse GetPlaceCounterConditions(CountersServiceRequest request);

        /// <summary>
        /// Required when need to save selected conditions for specified counter.
        /// </summary>
        [System.ServiceModel.OperationContract(Action = "POST")]
        [System.ServiceModel.Web.WebInvoke(UriTemplate = "/CounterService/SavePlaceCounterConditions",
            ResponseFormat = System.ServiceModel.Web.WebMessageFormat.Json)]
        CountersServiceResponse SavePlaceCounterConditions(CountersServiceRequest request);
    }

    #endregion
}
