/*
 * Declares the web contract for holidays: list, add, delete and update, each bound to a fixed POST
 * route under /access/holidays/ with bare XML bodies from XmlSerializer. The add, delete and
 * update calls take the same HolidaysServiceRequest, and the route decides which action applies to
 * it.
 */
using System;
using System.ServiceModel;
using Fentevo.Rest.Shared.Responses;

namespace Fentevo.Rest.Services.Holidays
{
    [ServiceContract]
    internal interface IHolidaysService
    {
        /// <summary>
        /// Takes no body parameter, so the listing ignores whatever the client posts.
        /// </summary>
        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [System.ServiceModel.Web.WebInvoke(UriTemplate = "/access/holidays/all", ResponseFormat = System.ServiceModel.Web.WebMessageFormat.Xml,
            BodyStyle = System.ServiceModel.Web.WebMessageBodyStyle.Bare, RequestFormat = System.ServiceModel.Web.WebMessageFormat.Xml)]
        HolidaysServiceResponse GetHolidays();

        
        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [System.ServiceModel.Web.WebInvoke(UriTemplate = "/access/holidays/add", ResponseFormat = System.ServiceModel.Web.WebMessageFormat.Xml,
            BodyStyle = System.ServiceModel.Web.WebMessageBodyStyle.Bare, RequestFormat = System.ServiceModel.Web.WebMessageFormat.Xml)]
        HolidaysServiceResponse AddHoliday(HolidaysServiceRequest request);

        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [System.ServiceModel.Web.WebInvoke(UriTemplate = "/access/holidays/delete", ResponseFormat = System.ServiceModel.Web.WebMessageFormat.Xml,
            BodyStyle = System.ServiceModel.Web.WebMessageBodyStyle.Bare, RequestFormat = System.ServiceModel.Web.WebMessageFormat.Xml)]
        HolidaysServiceResponse DeleteHoliday(HolidaysServiceRequest request);

        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [System.ServiceModel.Web.WebInvoke(UriTemplate = "/access/holidays/update", ResponseFormat = System.ServiceModel.Web.WebMessageFormat.Xml,
            BodyStyle = System.ServiceModel.Web.WebMessageBodyStyle.Bare, RequestFormat = System.ServiceModel.Web.WebMessageFormat.Xml)]
        HolidaysServiceResponse UpdateHoliday(HolidaysServiceRequest request);
    }
}
