using Fentevo.Rest.Shared.Responses;
using Fentevo.Domain;


namespace Fentevo.Rest.Services.Apps.ScreenKeypads
{
    #region IScreenKeypadsService

    /// <summary>
    /// Definers the contract for request/response services, who handle the ScreenKeypads.
    /// </summary>
    [System.ServiceModel.ServiceContract]
    interface IScreenKeypadsService
    {

        /// <summary>
        /// Required when you need all the Screen Keypads.
        /// </summary>
        [System.ServiceModel.XmlSerializerFormat]
        [System.ServiceModel.OperationContract(Action = "POST")]
        [System.ServiceModel.Web.WebInvoke(UriTemplate = "/apps/screenkeypads/getall",
            ResponseFormat = System.ServiceModel.Web.WebMessageFormat.Xml,
            BodyStyle = System.ServiceModel.Web.WebMessageBodyStyle.Bare,
            RequestFormat = System.ServiceModel.Web.WebMessageFormat.Xml)]
        ScreenKeypadsServiceResponse GetAllScreenKeypads();

        /// <summary>
        /// Required when you need a Screen Keypad.
        /// </summary>
        [System.ServiceModel.XmlSerializerFormat]
        [System.ServiceModel.OperationContract(Action = "POST")]
        [System.ServiceModel.Web.WebInvoke(UriTemplate = "/apps/screenkeypads/get",
            ResponseFormat = System.ServiceModel.Web.WebMessageFormat.Xml,
            BodyStyle = System.ServiceModel.Web.WebMessageBodyStyle.Bare,
            RequestFormat = System.ServiceModel.Web.WebMessageFormat.Xml)]
        ScreenKeypadsServiceResponse GetScreenKeypad(ScreenKeypadsServiceRequest request);

        /// <summary>
        /// Required when you need to save a new Screen Keypad.
        /// </summary>
        [System.ServiceModel.XmlSerializerFormat]
        [System.ServiceModel.OperationContract(Action = "POST")]
        [System.ServiceModel.Web.WebInvoke(UriTemplate = "/apps/screenkeypads/save",
            ResponseFormat = System.ServiceModel.Web.WebMessageFormat.Xml,
            BodyStyle = System.ServiceModel.Web.WebMessageBodyStyle.Bare,
            RequestFormat = System.ServiceModel.Web.WebMessageFormat.Xml)]
        ScreenKeypadsServiceResponse SaveScreenKeypad(ScreenKeypadsServiceRequest request);

        /// <summary>
        /// Required when you need to delete a Screen Keypad.
        /// </summary>
        [System.ServiceModel.XmlSerializerFormat]
        [System.ServiceModel.OperationContract(Action = "POST")]
        [System.ServiceModel.Web.WebInvoke(UriTemplate = "/apps/screenkeypads/delete",
            ResponseFormat = System.ServiceModel.Web.WebMessageFormat.Xml,
            BodyStyle = System.ServiceModel.Web.WebMessageBodyStyle.Bare,
            RequestFormat = System.ServiceModel.Web.WebMessageFormat.Xml)]
        ScreenKeypadsServiceResponse DeleteScreenKeypad(ScreenKeypadsServiceRequest request);

        /// <summary>
        /// Required when you need to export a Screen Keypad.
        /// </summary>
        [System.ServiceModel.XmlSerializerFormat]
        [System.ServiceModel.OperationContract(Action = "POST")]
        [System.ServiceModel.Web.WebInvoke(UriTemplate = "/apps/screenkeypads/export",
            ResponseFormat = System.ServiceModel.Web.WebMessageFormat.Xml,
            BodyStyle = System.ServiceModel.Web.WebMessageBodyStyle.Bare,
            RequestFormat = System.ServiceModel.Web.WebMessageFormat.Xml)]
        System.IO.Stream ExportScreenKeypad(ScreenKeypadsServiceRequest request);

        /// <summary>
        /// Required when you need to import a Screen Keypad.
        /// </summary>
        [System.ServiceModel.XmlSerializerFormat]
        [System.ServiceModel.OperationContract(Action = "POST")]
        [System.ServiceModel.Web.WebInvoke(UriTemplate = "/apps/screenkeypads/import",
            ResponseFormat = System.ServiceModel.Web.WebMessageFormat.Xml,
            BodyStyle = System.ServiceModel.Web.WebMessageBodyStyle.Bare,
            RequestFormat = System.ServiceModel.Web.WebMessageFormat.Xml)]
        ScreenKeypadsServiceResponse ImportScreenKeypad(System.IO.Stream stream);
    }
    #endregion
}
