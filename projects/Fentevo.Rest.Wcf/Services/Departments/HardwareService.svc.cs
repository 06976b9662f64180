/*
 * Declares the web contract for hardware management, covering communication lines, controllers and
 * readers. Through it they can be added, updated and deleted, their parameters read and written,
 * devices discovered, supported types listed, and fingerprint templates enrolled, saved and
 * deleted. Each method is bound to a fixed POST route under /access/hardware/ with no path
 * variables and uses XmlSerializer for its bodies. The add, update and delete calls and the
 * parameter writes return Task, so the host awaits them before it writes the response. Reads,
 * discovery, type lists and fingerprint calls complete synchronously. GetFingerImage and
 * CancelEnrollFinger take no argument, so which enrollment they act on is settled by the
 * implementation, not by the request.
 */
using System;
using System.ServiceModel;
using System.Threading.Tasks;
using Fentevo.Rest.Services.Hardware;
using Fentevo.Rest.Shared.Responses;

namespace Fentevo.Rest.Services.Departments
{
    [ServiceContract]
    internal interface IHardwareService
    {
        /// <summary>
        /// Takes no body parameter, so the response is built without any client input and a posted
        /// body is not bound to anything.
        /// </summary>
        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [System.ServiceModel.Web.WebInvoke(UriTemplate = "/access/hardware/all", ResponseFormat = System.ServiceModel.Web.WebMessageFormat.Xml,
            BodyStyle = System.ServiceModel.Web.WebMessageBodyStyle.Bare, RequestFormat = System.ServiceModel.Web.WebMessageFormat.Xml)]
        HardwareServiceResponse GetHardware();
        
        /// <summary>
        /// Returning Task&lt;HardwareServiceResponse&gt; makes this a task-based operation. The
        /// response is serialized only after the task completes, and an exception in the task
        /// reaches the client as an error reply instead of a HardwareServiceResponse body.
        /// </summary>
        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [System.ServiceModel.Web.WebInvoke(UriTemplate = "/access/hardware/addcommline", ResponseFormat = System.ServiceModel.Web.WebMessageFormat.Xml,
            BodyStyle = System.ServiceModel.Web.WebMessageBodyStyle.Bare, RequestFormat = System.ServiceModel.Web.WebMessageFormat.Xml)]
        Task<HardwareServiceResponse> AddCommunicationLine(HardwareServiceRequest request);

        /// <summary>
        /// Posts the same HardwareServiceRequest shape as add and update; only the route decides
        /// that this body is handled as a delete.
        /// </summary>
        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [System.ServiceModel.Web.WebInvoke(UriTemplate = "/access/hardware/deletecommline", ResponseFormat = System.ServiceModel.Web.WebMessageFormat.Xml,
            BodyStyle = System.ServiceModel.Web.WebMessageBodyStyle.Bare, RequestFormat = System.ServiceModel.Web.WebMessageFormat.Xml)]
        Task<HardwareServiceResponse> DeleteCommunicationLine(HardwareServiceRequest request);

        /// <summary>
        /// Task-based like add and delete, so the HTTP reply waits for the awaited work to finish.
        /// </summary>
        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [System.ServiceModel.Web.WebInvoke(UriTemplate = "/access/hardware/updatecommline", ResponseFormat = System.ServiceModel.Web.WebMessageFormat.Xml,
            BodyStyle = System.ServiceModel.Web.WebMessageBodyStyle.Bare, RequestFormat = System.ServiceModel.Web.WebMessageFormat.Xml)]
        Task<HardwareServiceResponse> UpdateCommunicationLine(HardwareServiceRequest request);

        /// <summary>
        /// Controllers follow the same add, delete and update pattern as communication lines: one
        /// shared request type, three routes and task-based results.
        /// </summary>
        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [System.ServiceModel.Web.WebInvoke(UriTemplate = "/access/hardware/addcontroller", ResponseFormat = System.ServiceModel.Web.WebMessageFormat.Xml,
            BodyStyle = System.ServiceModel.Web.WebMessageBodyStyle.Bare, RequestFormat = System.ServiceModel.Web.WebMessageFormat.Xml)]
        Task<HardwareServiceResponse> AddController(HardwareServiceRequest request);

        /// <summary>
        /// The delete route is the only thing that separates this call from add and update, since
        /// the body type is the same.
        /// </summary>
        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [System.ServiceModel.Web.WebInvoke(UriTemplate = "/access/hardware/deletecontroller", ResponseFormat = System.ServiceModel.Web.WebMessageFormat.Xml,
            BodyStyle = System.ServiceModel.Web.WebMessageBodyStyle.Bare, RequestFormat = System.ServiceModel.Web.WebMessageFormat.Xml)]
        Task<HardwareServiceResponse> DeleteController(HardwareServiceRequest request);

        /// <summary>
        /// Awaited by the host before the XML response is written.
        /// </summary>
        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [System.ServiceModel.Web.WebInvoke(UriTemplate = "/access/hardware/updatecontroller", ResponseFormat = System.ServiceModel.Web.WebMessageFormat.Xml,
            BodyStyle = System.ServiceModel.Web.WebMessageBodyStyle.Bare, RequestFormat = System.ServiceModel.Web.WebMessageFormat.Xml)]
        Task<HardwareServiceResponse> UpdateController(HardwareServiceRequest request);

        /// <summary>
        /// Synchronous, and it returns HardwareFingerprintResponse, the type used by the
        /// fingerprint calls, although it takes the general HardwareServiceRequest.
        /// </summary>
        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [System.ServiceModel.Web.WebInvoke(UriTemplate = "/access/hardware/getfingercontrollerdataonplace", ResponseFormat = System.ServiceModel.Web.WebMessageFormat.Xml,
            BodyStyle = System.ServiceModel.Web.WebMessageBodyStyle.Bare, RequestFormat = System.ServiceModel.Web.WebMessageFormat.Xml)]
        HardwareFingerprintResponse GetFingerControllerDataOnPlace(HardwareServiceRequest request);

        /// <summary>
        /// Declared to return ServiceResponseBase rather than HardwareServiceResponse, and
        /// XmlSerializer builds its mapping for the response from this declared type.
        /// </summary>
        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [System.ServiceModel.Web.WebInvoke(UriTemplate = "/access/hardware/tempcontrollerdisconnect", ResponseFormat = System.ServiceModel.Web.WebMessageFormat.Xml,
            BodyStyle = System.ServiceModel.Web.WebMessageBodyStyle.Bare, RequestFormat = System.ServiceModel.Web.WebMessageFormat.Xml)]
        ServiceResponseBase TempControllerDisconnect(HardwareServiceRequest request);

        /// <summary>
        /// Shares the ServiceResponseBase return type with the disconnect call and, like it, runs
        /// synchronously.
        /// </summary>
        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [System.ServiceModel.Web.WebInvoke(UriTemplate = "/access/hardware/reconnectcontroller", ResponseFormat = System.ServiceModel.Web.WebMessageFormat.Xml,
            BodyStyle = System.ServiceModel.Web.WebMessageBodyStyle.Bare, RequestFormat = System.ServiceModel.Web.WebMessageFormat.Xml)]
        ServiceResponseBase ReconnectController(HardwareServiceRequest request);

        /// <summary>
        /// Reader changes are task-based, matching the controller and communication-line changes.
        /// </summary>
        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [System.ServiceModel.Web.WebInvoke(UriTemplate = "/access/hardware/updatereader", ResponseFormat = System.ServiceModel.Web.WebMessageFormat.Xml,
            BodyStyle = System.ServiceModel.Web.WebMessageBodyStyle.Bare, RequestFormat = System.ServiceModel.Web.WebMessageFormat.Xml)]
        Task<HardwareServiceResponse> UpdateReader(HardwareServiceRequest request);

        /// <summary>
        /// The route deletereader, not the method name, is what clients call.
        /// </summary>
        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [System.ServiceModel.Web.WebInvoke(UriTemplate = "/access/hardware/deletereader", ResponseFormat = System.ServiceModel.Web.WebMessageFormat.Xml,
            BodyStyle = System.ServiceModel.Web.WebMessageBodyStyle.Bare, RequestFormat = System.ServiceModel.Web.WebMessageFormat.Xml)]
        Task<HardwareServiceResponse> DeleteReader (HardwareServiceRequest request);

        /// <summary>
        /// Adding a reader uses the same request type as updating or deleting one; the route alone
        /// chooses the action.
        /// </summary>
        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [System.ServiceModel.Web.WebInvoke(UriTemplate = "/access/hardware/addreader", ResponseFormat = System.ServiceModel.Web.WebMessageFormat.Xml,
            BodyStyle = System.ServiceModel.Web.WebMessageBodyStyle.Bare, RequestFormat = System.ServiceModel.Web.WebMessageFormat.Xml)]
        Task<HardwareServiceResponse> AddReader(HardwareServiceRequest request);

        /// <summary>
        /// Synchronous, so the HTTP request stays open until the implementation returns its result.
        /// </summary>
        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [System.ServiceModel.Web.WebInvoke(UriTemplate = "/access/hardware/freereaders", ResponseFormat = System.ServiceModel.Web.WebMessageFormat.Xml,
            BodyStyle = System.ServiceModel.Web.WebMessageBodyStyle.Bare, RequestFormat = System.ServiceModel.Web.WebMessageFormat.Xml)]
        HardwareServiceResponse GetFreeReaders(HardwareServiceRequest request);

        /// <summary>
        /// Parameter writes are task-based, while the matching read at readcommparameters is
        /// synchronous. Both take HardwareServiceRequest, so a client posts the same shape to each.
        /// </summary>
        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [System.ServiceModel.Web.WebInvoke(UriTemplate = "/access/hardware/updatecommparameters", ResponseFormat = System.ServiceModel.Web.WebMessageFormat.Xml,
            BodyStyle = System.ServiceModel.Web.WebMessageBodyStyle.Bare, RequestFormat = System.ServiceModel.Web.WebMessageFormat.Xml)]
        Task<HardwareServiceResponse> UpdateCommunicationParameters(HardwareServiceRequest request);
        
        /// <summary>
        /// The synchronous read counterpart of updatecommparameters.
        /// </summary>
        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [System.ServiceModel.Web.WebInvoke(UriTemplate = "/access/hardware/readcommparameters", ResponseFormat = System.ServiceModel.Web.WebMessageFormat.Xml,
            BodyStyle = System.ServiceModel.Web.WebMessageBodyStyle.Bare, RequestFormat = System.ServiceModel.Web.WebMessageFormat.Xml)]
        HardwareServiceResponse ReadCommunicationParameters(HardwareServiceRequest request);
        
        /// <summary>
        /// Controller parameters follow the same pattern as communication parameters: an awaited
        /// write and a synchronous read.
        /// </summary>
        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [System.ServiceModel.Web.WebInvoke(UriTemplate = "/access/hardware/updatecontrollerparameters", ResponseFormat = System.ServiceModel.Web.WebMessageFormat.Xml,
            BodyStyle = System.ServiceModel.Web.WebMessageBodyStyle.Bare, RequestFormat = System.ServiceModel.Web.WebMessageFormat.Xml)]
        Task<HardwareServiceResponse> UpdateControllerParameters(HardwareServiceRequest request);
        
        /// <summary>
        /// Returns HardwareServiceResponse directly, with no Task, so the calling thread is held
        /// for the whole read.
        /// </summary>
        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [System.ServiceModel.Web.WebInvoke(UriTemplate = "/access/hardware/readcontrollerparameters", ResponseFormat = System.ServiceModel.Web.WebMessageFormat.Xml,
            BodyStyle = System.ServiceModel.Web.WebMessageBodyStyle.Bare, RequestFormat = System.ServiceModel.Web.WebMessageFormat.Xml)]
        HardwareServiceResponse ReadControllerParameters(HardwareServiceRequest request);

        /// <summary>
        /// Reader parameter writes are awaited before the reply is sent.
        /// </summary>
        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [System.ServiceModel.Web.WebInvoke(UriTemplate = "/access/hardware/updatereaderparameters", ResponseFormat = System.ServiceModel.Web.WebMessageFormat.Xml,
            BodyStyle = System.ServiceModel.Web.WebMessageBodyStyle.Bare, RequestFormat = System.ServiceModel.Web.WebMessageFormat.Xml)]
        Task<HardwareServiceResponse> UpdateReaderParameters(HardwareServiceRequest request);
        
        /// <summary>
        /// The synchronous read paired with updatereaderparameters.
        /// </summary>
        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [System.ServiceModel.Web.WebInvoke(UriTemplate = "/access/hardware/readreaderparameters", ResponseFormat = System.ServiceModel.Web.WebMessageFormat.Xml,
            BodyStyle = System.ServiceModel.Web.WebMessageBodyStyle.Bare, RequestFormat = System.ServiceModel.Web.WebMessageFormat.Xml)]
        HardwareServiceResponse ReadReaderParameters(HardwareServiceRequest request);

        /// <summary>
        /// Discovery is synchronous: the HTTP request and its thread are held until the
        /// implementation finishes and returns.
        /// </summary>
        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [System.ServiceModel.Web.WebInvoke(UriTemplate = "/access/hardware/discovercommlines", ResponseFormat = System.ServiceModel.Web.WebMessageFormat.Xml, 
            BodyStyle = System.ServiceModel.Web.WebMessageBodyStyle.Bare, RequestFormat = System.ServiceModel.Web.WebMessageFormat.Xml)]
        HardwareServiceResponse DiscoverCommLines(HardwareServiceRequest request);
        
        /// <summary>
        /// Controller discovery has the same synchronous shape as communication-line discovery.
        /// </summary>
        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [System.ServiceModel.Web.WebInvoke(UriTemplate = "/access/hardware/discovercontrollers", ResponseFormat = System.ServiceModel.Web.WebMessageFormat.Xml,
            BodyStyle = System.ServiceModel.Web.WebMessageBodyStyle.Bare, RequestFormat = System.ServiceModel.Web.WebMessageFormat.Xml)]
        HardwareServiceResponse DiscoverControllers(HardwareServiceRequest request);
        
        /// <summary>
        /// Reader discovery also blocks the request until its result is ready.
        /// </summary>
        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [System.ServiceModel.Web.WebInvoke(UriTemplate = "/access/hardware/discoverreaders", ResponseFormat = System.ServiceModel.Web.WebMessageFormat.Xml,
            BodyStyle = System.ServiceModel.Web.WebMessageBodyStyle.Bare, RequestFormat = System.ServiceModel.Web.WebMessageFormat.Xml)]
        HardwareServiceResponse DiscoverReaders(HardwareServiceRequest request);
        
        /// <summary>
        /// Takes no parameter, so the controller-type list cannot vary with anything the client
        /// posts.
        /// </summary>
        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [System.ServiceModel.Web.WebInvoke(UriTemplate = "/access/hardware/getsupportedcontrollertypes", ResponseFormat = System.ServiceModel.Web.WebMessageFormat.Xml,
            BodyStyle = System.ServiceModel.Web.WebMessageBodyStyle.Bare, RequestFormat = System.ServiceModel.Web.WebMessageFormat.Xml)]
        HardwareServiceControllerTypesResponse GetSupportedControllersList();
        
        /// <summary>
        /// Unlike the controller-type list, this call accepts a request body, which is passed to
        /// the implementation.
        /// </summary>
        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [System.ServiceModel.Web.WebInvoke(UriTemplate = "/access/hardware/getsupportedreadertypes", ResponseFormat = System.ServiceModel.Web.WebMessageFormat.Xml,
            BodyStyle = System.ServiceModel.Web.WebMessageBodyStyle.Bare, RequestFormat = System.ServiceModel.Web.WebMessageFormat.Xml)]
        HardwareServiceReaderTypesResponse GetSupportedReadersList(HardwareServiceRequest request);
        
        /// <summary>
        /// Has its own response type, HardwareServiceDeviceDefaultParametersResponse, rather than
        /// the shared HardwareServiceResponse.
        /// </summary>
        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [System.ServiceModel.Web.WebInvoke(UriTemplate = "/access/hardware/getdevicedefaultparameterlist", ResponseFormat = System.ServiceModel.Web.WebMessageFormat.Xml,
            BodyStyle = System.ServiceModel.Web.WebMessageBodyStyle.Bare, RequestFormat = System.ServiceModel.Web.WebMessageFormat.Xml)]
        HardwareServiceDeviceDefaultParametersResponse GetDeviceDefaultParameterList(HardwareServiceRequest request);
        
        /// <summary>
        /// Clients post to getcustomcommunicationkey; the route and the method name differ.
        /// </summary>
        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [System.ServiceModel.Web.WebInvoke(UriTemplate = "/access/hardware/getcustomcommunicationkey", ResponseFormat = System.ServiceModel.Web.WebMessageFormat.Xml,
            BodyStyle = System.ServiceModel.Web.WebMessageBodyStyle.Bare, RequestFormat = System.ServiceModel.Web.WebMessageFormat.Xml)]
        HardwareServiceResponse GetCustomV9CommunicationKey(HardwareServiceRequest request);
        
        /// <summary>
        /// Sets no formats or body style, so the endpoint defaults apply. It takes no argument and
        /// returns a plain string rather than a response type.
        /// </summary>
        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [System.ServiceModel.Web.WebInvoke(UriTemplate = "/access/hardware/getfingerimage")]
        string GetFingerImage();
        
        /// <summary>
        /// Uses the endpoint's default formats and takes a HardwareFingerprintRequest rather than
        /// the general hardware request.
        /// </summary>
        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [System.ServiceModel.Web.WebInvoke(UriTemplate = "/access/hardware/startfingerenroll")]
        HardwareFingerprintResponse StartFingerEnroll(HardwareFingerprintRequest request);
        
        /// <summary>
        /// Same default formats and fingerprint request type as the enrollment start.
        /// </summary>
        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [System.ServiceModel.Web.WebInvoke(UriTemplate = "/access/hardware/savefingertemplate")]
        HardwareFingerprintResponse SaveFingerTemplate(HardwareFingerprintRequest request);
        
        /// <summary>
        /// Shares the fingerprint request and response types with the save call; only the route
        /// selects deletion.
        /// </summary>
        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [System.ServiceModel.Web.WebInvoke(UriTemplate = "/access/hardware/deletefingertemplate")]
        HardwareFingerprintResponse DeleteFingerTemplate(HardwareFingerprintRequest request);
        
        /// <summary>
        /// Takes no argument and returns nothing, so a caller gets an empty reply on success and
        /// learns of failure only through an error response.
        /// </summary>
        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [System.ServiceModel.Web.WebInvoke(UriTemplate = "/access/hardware/cancelenrollfinger")]
        void CancelEnrollFinger();
    }
}
