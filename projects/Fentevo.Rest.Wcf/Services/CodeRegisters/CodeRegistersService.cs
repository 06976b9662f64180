using System;
using System.Web;
using Fentevo.DAL;
using Fentevo.Models;
using Fentevo.Domain;
using Fentevo.Rest.Shared.Responses;
using Fentevo.DomainMapper;
using Fentevo.DomainMaps;
using Fentevo.Domain.CodeRegisters;
using System.ServiceModel.Activation;

namespace Fentevo.Rest.Services.CodeRegisters
{
    /// <summary>
    /// Contract for the delivery-type code list. All three operations are POST with JSON responses.
    /// None of them sets a request format or body style, so WCF's defaults for WebInvoke apply.
    /// GetDeliveryType takes a bare int parameter, and with the default body style that id travels
    /// in the request body rather than in the URI, since the template has no placeholder for it.
    /// Keep the parameter name id stable, because clients bind to it by name. Save returns the same
    /// response type as Get, so callers read the stored record, or the outcome, from one shape.
    /// </summary>
    [System.ServiceModel.ServiceContract]
    interface IDeliveryTypeService
    {
        /// <summary>
        /// Required when need all the deliveries.
        /// </summary>
        [System.ServiceModel.OperationContract(Action = "POST")]
        [System.ServiceModel.Web.WebInvoke(UriTemplate = "/CodeRegisters/DeliveryTypeService/GetAll",
            ResponseFormat = System.ServiceModel.Web.WebMessageFormat.Json)]
        DeliveryTypeServiceResponse GetAllDeliveryTypes();

        /// <summary>
        /// Required when need to get a delivery.
        /// </summary>
        [System.ServiceModel.OperationContract(Action = "POST")]
        [System.ServiceModel.Web.WebInvoke(UriTemplate = "/CodeRegisters/DeliveryTypeService/Get",
            ResponseFormat = System.ServiceModel.Web.WebMessageFormat.Json)]
        DeliveryTypeServiceResponse GetDeliveryType(int id);

        /// <summary>
        /// Required when need to save a delivery.
        /// </summary>
        [System.ServiceModel.OperationContract(Action = "POST")]
        [System.ServiceModel.Web.WebInvoke(UriTemplate = "/CodeRegisters/DeliveryTypeService/Save",
            ResponseFormat = System.ServiceModel.Web.WebMessageFormat.Json)]
        DeliveryTypeServiceResponse SaveDeliveryType(DeliveryType DeliveryType);
    }

    /// <summary>
    /// Contract for the partner contact-type code list. It follows the same GetAll, Get and Save
    /// pattern and the same JSON-over-POST rules as the delivery, partner and payment type
    /// contracts. Renaming the id parameter or the Save argument breaks clients that send them by
    /// name. The routes are case-sensitive as written under /CodeRegisters.
    /// </summary>
    [System.ServiceModel.ServiceContract]
    interface IPartnerContactTypeService
    {
        /// <summary>
        /// Required when need all the partnerContactTypes.
        /// </summary>
        [System.ServiceModel.OperationContract(Action = "POST")]
        [System.ServiceModel.Web.WebInvoke(UriTemplate = "/CodeRegisters/PartnerContactTypeService/GetAll",
            ResponseFormat = System.ServiceModel.Web.WebMessageFormat.Json)]
        PartnerContactTypeServiceResponse GetAllPartnerContactTypes();

        /// <summary>
        /// Required when need to get a partnerContactType.
        /// </summary>
        [System.ServiceModel.OperationContract(Action = "POST")]
        [System.ServiceModel.Web.WebInvoke(UriTemplate = "/CodeRegisters/PartnerContactTypeService/Get",
            ResponseFormat = System.ServiceModel.Web.WebMessageFormat.Json)]
        PartnerContactTypeServiceResponse GetPartnerContactType(int id);

        /// <summary>
        /// Required when need to save a partnerContactType.
        /// </summary>
        [System.ServiceModel.OperationContract(Action = "POST")]
        [System.ServiceModel.Web.WebInvoke(UriTemplate = "/CodeRegisters/PartnerContactTypeService/Save",
            ResponseFormat = System.ServiceModel.Web.WebMessageFormat.Json)]
        PartnerContactTypeServiceResponse SavePartnerContactType(PartnerContactType PartnerContactType);
    }

    /// <summary>
    /// Contract for the partner-type code list, shaped like the other code-register contracts.
    /// Unlike its siblings, the Save argument here is lower-case partnerType. Since body members
    /// are matched by name, a client must send this exact casing, and aligning it with the others
    /// would change the wire contract.
    /// </summary>
    [System.ServiceModel.ServiceContract]
    interface IPartnerTypeService
    {
        /// <summary>
        /// Required when need all the partnerTypes.
        /// </summary>
        [System.ServiceModel.OperationContract(Action = "POST")]
        [System.ServiceModel.Web.WebInvoke(UriTemplate = "/CodeRegisters/PartnerTypeService/GetAll",
            ResponseFormat = System.ServiceModel.Web.WebMessageFormat.Json)]
        PartnerTypeServiceResponse GetAllPartnerTypes();

        /// <summary>
        /// Required when need to get a partnerType.
        /// </summary>
        [System.ServiceModel.OperationContract(Action = "POST")]
        [System.ServiceModel.Web.WebInvoke(UriTemplate = "/CodeRegisters/PartnerTypeService/Get",
            ResponseFormat = System.ServiceModel.Web.WebMessageFormat.Json)]
        PartnerTypeServiceResponse GetPartnerType(int id);

        /// <summary>
        /// Required when need to save a partnerType.
        /// </summary>
        [System.ServiceModel.OperationContract(Action = "POST")]
        [System.ServiceModel.Web.WebInvoke(UriTemplate = "/CodeRegisters/PartnerTypeService/Save",
            ResponseFormat = System.ServiceModel.Web.WebMessageFormat.Json)]
        PartnerTypeServiceResponse SavePartnerType(PartnerType partnerType);
    }

    /// <summary>
    /// Contract for the payment-type code list, using the same JSON POST operations and an int id
    /// lookup as the other registers.
    /// </summary>
    [System.ServiceModel.ServiceContract]
    interface IPaymentTypeService
    {
        /// <summary>
        /// Required when need all the paymentTypes.
        /// </summary>
        [System.ServiceModel.OperationContract(Action = "POST")]
        [System.ServiceModel.Web.WebInvoke(UriTemplate = "/CodeRegisters/PaymentTypeService/GetAll",
            ResponseFormat = System.ServiceModel.Web.WebMessageFormat.Json)]
        PaymentTypeServiceResponse GetAllPaymentTypes();

        /// <summary>
        /// Required when need to get a paymentType.
        /// </summary>
        [System.ServiceModel.OperationContract(Action = "POST")]
        [System.ServiceModel.Web.WebInvoke(UriTemplate = "/CodeRegisters/PaymentTypeService/Get",
            ResponseFormat = System.ServiceModel.Web.WebMessageFormat.Json)]
        PaymentTypeServiceResponse GetPaymentType(int id);

        /// <summary>
        /// Required when need to save a paymentType.
        /// </summary>
        [System.ServiceModel.OperationContract(Action = "POST")]
        [System.ServiceModel.Web.WebInvoke(UriTemplate = "/CodeRegisters/PaymentTypeService/Save",
            ResponseFormat = System.ServiceModel.Web.WebMessageFormat.Json)]
        PaymentTypeServiceResponse SavePaymentType(PaymentType PaymentType);
    }
}
