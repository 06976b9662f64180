using System;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.ServiceModel.Web;

namespace Fentevo.Rest.Services.AddonModules.FrontDesk
{
    /// <summary>
    /// Most operations use XmlSerializerFormat with XML bodies. GetFDGroupVisitReasons is the
    /// exception and replies in JSON.
    /// </summary>
    [ServiceContract]
    interface IAddonFrontDeskService
    {
        /// <summary>
        /// Creates a new visitor.
        /// </summary>
        /// <param name="request">Service request object, containing the parameters for the action.</param>
        /// <returns>Service response object.</returns>
        [XmlSerializerFormat, OperationContract(Action = "POST"), WebInvoke(UriTemplate = "/addons/frontdesk/addvisitor")]
        AddonFrontDeskAddVisitorResponse AddVisitor(AddonFrontDeskAddVisitorRequest request);

        /// <summary>
        /// Updates the information of a visitor.
        /// </summary>
        /// <param name="request">Service request object, containing the parameters for the action.</param>
        /// <returns>Service response object.</returns>
        [XmlSerializerFormat, OperationContract(Action = "POST"), WebInvoke(UriTemplate = "/addons/frontdesk/updatevisitor")]
        AddonFrontDeskAddVisitorResponse UpdateVisitor(AddonFrontDeskAddVisitorRequest request);

        /// <summary>
        /// Returns a list of all active visitors.
        /// </summary>
        /// <returns>Service response obect.</returns>
        [XmlSerializerFormat, OperationContract(Action = "POST"), WebInvoke(UriTemplate = "/addons/frontdesk/getactivevisitors")]
        AddonFrontDeskActiveVisitorsResponse GetActiveVisitors();

        /// <summary>
        /// Returns a list of frequent visitors.
        /// </summary>
        /// <param name="request">Service request object, containing the parameters for the action.</param>
        /// <returns>Service response object.</returns>
        [XmlSerializerFormat, OperationContract(Action = "POST"), WebInvoke(UriTemplate = "/addons/frontdesk/getfrequentvisitors")]
        AddonFrontDeskFrequentVisitorsResponse GetFrequentVisitors(AddonFrontDeskFrequentVisitorsRequest request);

        /// <summary>
        /// Returns a list of events of a visitor.
        /// </summary>
        /// <param name="request">Service request object, containing the parameters for the action.</param>
        /// <returns>Service response object.</returns>
        [XmlSerializerFormat, OperationContract(Action = "POST"), WebInvoke(UriTemplate = "/addons/frontdesk/getvisitorevents")]
        AddonFrontDeskEventsResponse GetVisitorEvents(AddonFrontDeskEventsRequest request);

        /// <summary>
        /// Returns a list of all cards that a visitor can be assigned to.
        /// </summary>
        /// <returns>Service response object.</returns>
        [XmlSerializerFormat, OperationContract(Action = "POST"), WebInvoke(UriTemplate = "/addons/frontdesk/getvisitorcards")]
        AddonFrontDeskCardsResponse GetVisitorCards();

        /// <summary>
        /// Returns a list of all accesses that a visitor can be assigned to.
        /// </summary>
        /// <returns>Service response object.</returns>
        [XmlSerializerFormat, OperationContract(Action = "POST"), WebInvoke(UriTemplate = "/addons/frontdesk/getvisitoraccesses")]
        AddonFrontDeskAccessesResponse GetVisitorAccesses();

        /// <summary>
        /// Returns a list of all cards that a visitor's card can be replaced by.
        /// </summary>
        /// <returns>Service response object.</returns>
        [XmlSerializerFormat, OperationContract(Action = "POST"), WebInvoke(UriTemplate = "/addons/frontdesk/getreplacementcards")]
        AddonFrontDeskCardsResponse GetReplacementCards();

        /// <summary>
        /// Lets a visitor leave the building.
        /// </summary>
        /// <param name="request">Service request object, containing the parameters for the action.</param>
        /// <returns>Service response object.</returns>
        [XmlSerializerFormat, OperationContract(Action = "POST"), WebInvoke(UriTemplate = "/addons/frontdesk/visitorleave")]
        AddonFrontDeskActiveVisitorsResponse VisitorLeave(AddonFrontDeskVisitorLeaveRequest request);

        /// <summary>
        /// Copies visitor accesses.
        /// </summary>
        /// <param name="request">Service request object, containing the parameters for the action.</param>
        /// <returns>Service response object.</returns>
        [XmlSerializerFormat, OperationContract(Action = "POST"), WebInvoke(UriTemplate = "/addons/frontdesk/copyuseraccess")]
        AddonFrontDeskAddVisitorResponse CopyUserAccess(AddonFrontDeskAddVisitorRequest request);

        /// <summary>
        /// Reuses the add-visitor request and response types.
        /// </summary>
        [XmlSerializerFormat, OperationContract(Action = "POST"), WebInvoke(UriTemplate = "/addons/frontdesk/setuservaliddate")]
        AddonFrontDeskAddVisitorResponse SetUserValidDate(AddonFrontDeskAddVisitorRequest request);

        /// <summary>
        /// The visitor announce operations share one request type and one response type.
        /// </summary>
        [XmlSerializerFormat, OperationContract(Action = "POST"), WebInvoke(UriTemplate = "/addons/frontdesk/getvisitorannouncedata")]
        AddonFrontDeskVisitorAnnounceResponses GetVisitorAnnounceData(AddonFrontDeskVisitorAnnounceRequest request);

        [XmlSerializerFormat, OperationContract(Action = "POST"), WebInvoke(UriTemplate = "/addons/frontdesk/announcevisitorarrival")]
        AddonFrontDeskVisitorAnnounceResponses AnnounceVisitorArrival(AddonFrontDeskVisitorAnnounceRequest request);

        [XmlSerializerFormat, OperationContract(Action = "POST"), WebInvoke(UriTemplate = "/addons/frontdesk/getvisitorarrivaldata")]
        AddonFrontDeskVisitorAnnounceResponses GetVisitorArrivalData(AddonFrontDeskVisitorAnnounceRequest request);

        [XmlSerializerFormat, OperationContract(Action = "POST"), WebInvoke(UriTemplate = "/addons/frontdesk/updatevisitorarrivalannounce")]
        AddonFrontDeskVisitorAnnounceResponses UpdateVisitorArrivalAnnounce(AddonFrontDeskVisitorAnnounceRequest request);

        [XmlSerializerFormat, OperationContract(Action = "POST"), WebInvoke(UriTemplate = "/addons/frontdesk/processvisitorannounce")]
        AddonFrontDeskVisitorAnnounceResponses ProcessVisitorAnnounce(AddonFrontDeskVisitorAnnounceRequest request);

        [XmlSerializerFormat, OperationContract(Action = "POST"), WebInvoke(UriTemplate = "/addons/frontdesk/getconfirmedvisitorannounces")]
        AddonFrontDeskVisitorAnnounceResponses GetConfirmedVisitorAnnounces(AddonFrontDeskVisitorAnnounceRequest request);

        /// <summary>
        /// Reuses the add-visitor request and response types for group visits.
        /// </summary>
        [XmlSerializerFormat, OperationContract(Action = "POST"), WebInvoke(UriTemplate = "/addons/frontdesk/addgroupvisitor")]
        AddonFrontDeskAddVisitorResponse AddGroupVisitor(AddonFrontDeskAddVisitorRequest request);

        /// <summary>
        /// Reuses the add-visitor request and response types.
        /// </summary>
        [XmlSerializerFormat, OperationContract(Action = "POST"), WebInvoke(UriTemplate = "/addons/frontdesk/groupvisitornotarriving")]
        AddonFrontDeskAddVisitorResponse GroupVisitorNotArriving(AddonFrontDeskAddVisitorRequest request);


        /// <summary>
        /// Unlike the rest of this contract, this one uses the default serializer with a JSON
        /// response under a differently cased route.
        /// </summary>
        [OperationContract(Action = "POST"), WebInvoke(UriTemplate = "/FrontDesk/GetFDGroupVisitReasons", ResponseFormat = WebMessageFormat.Json)]
        AddonFrontDeskVisitorAnnounceResponses GetFDGroupVisitReasons();
    }
}
