/*
 * Declares a WCF REST contract with two asynchronous operations, one to read and one to write a
 * purse card, both exchanging a shared request and response type as XML over POST.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Web;
using System.Threading.Tasks;

namespace Fentevo.Rest.Services.Apps.EPurseSetCard
{
    [ServiceContract]
    internal interface IAppEPurseSetCardService
    {
        /// <summary>
        /// XmlSerializerFormat makes WCF use XmlSerializer instead of the data contract serializer,
        /// and the Bare body style means the posted XML root is the request object itself, with no
        /// wrapper element.
        /// </summary>
        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/apps/epursesetcard/readpursecard",
                   ResponseFormat = WebMessageFormat.Xml,
                   BodyStyle = WebMessageBodyStyle.Bare,
                   RequestFormat = WebMessageFormat.Xml)]
        Task<AppEPurseSetCardServiceResponse> ReadPurseCard(AppEPurseSetCardServiceRequest request);

        /// <summary>
        /// Uses the same serializer, body style and formats as ReadPurseCard, so one XML payload
        /// shape serves both endpoints.
        /// </summary>
        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/apps/epursesetcard/writepursecard",
                   ResponseFormat = WebMessageFormat.Xml,
                   BodyStyle = WebMessageBodyStyle.Bare,
                   RequestFormat = WebMessageFormat.Xml)]
        Task<AppEPurseSetCardServiceResponse> WritePurseCard(AppEPurseSetCardServiceRequest request);
    }    
}
