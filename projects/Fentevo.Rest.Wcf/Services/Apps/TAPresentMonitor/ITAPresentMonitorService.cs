using Fentevo.Rest.Shared.Responses;
using Fentevo.Rest.Shared.Requests;
using Fentevo.FentevoLib;
using System;
using System.Web;
using Fentevo.DAL;
using Fentevo.DomainMapper;
using Fentevo.Models;
using Fentevo.Domain;
using Fentevo.FentevoLibEX;
using Fentevo.DomainMaps;
using System.ServiceModel.Activation;

namespace Fentevo.Rest.Services.Apps.TAPresentMonitor
{
    #region ITAPresentMonitorService

    /// <summary>
    /// Definers the contract for request/response services, who handle the TAPresentMonitors.
    /// </summary>
    [System.ServiceModel.ServiceContract]
    interface ITAPresentMonitorService
    {
        /// <summary>
        /// Required when you need to get present list.
        /// </summary>
        [System.ServiceModel.XmlSerializerFormat]
        [System.ServiceModel.OperationContract(Action = "POST")]
        [System.ServiceModel.Web.WebInvoke(UriTemplate = "/apps/tapresentmonitor/gettapresentlist",
            ResponseFormat = System.ServiceModel.Web.WebMessageFormat.Xml,
            BodyStyle = System.ServiceModel.Web.WebMessageBodyStyle.Bare,
            RequestFormat = System.ServiceModel.Web.WebMessageFormat.Xml)]
        TAPresentMonitorResponse GetTAPresentList(TAPresentMonitorRequest request);
    }
    #endregion
}
