/*
 * Declares the HTTP GET and upload endpoints of a WCF web contract. GET requests are routed by
 * path depth onto operations that return a Stream, so the implementer writes the raw response body
 * itself. The three upload operations take the request body as a Stream. Paths of one to six
 * segments each have their own template. A path of seven or more segments therefore matches no GET
 * operation in this contract.
 */
using System.IO;
using System.ServiceModel;
using System.ServiceModel.Web;

namespace Fentevo.Rest.Services.Http {
    [ServiceContract]
    public interface IHttpServerService {
        /// <summary>
        /// The empty template matches the service base address itself. Action only sets the SOAP
        /// action string; the HTTP verb comes from the WebGet attribute.
        /// </summary>
        [OperationContract(Action = "GET")]
        [WebGet(UriTemplate = "")]
        Stream HttpServer();

        /// <summary>
        /// UriTemplate matching prefers literal segments over variables. So PlaceCamera/7 reaches
        /// this operation with placeId "7", not the two-segment folder file server.
        /// </summary>
        [OperationContract(Action = "GET")]
        [WebGet(UriTemplate = "PlaceCamera/{placeId}")]
        Stream HttpGetImageFromPlace(string placeId);

        [OperationContract(Action = "GET")]
        [WebGet(UriTemplate = "{documentName}")]
        Stream HttpFileServer(string documentName);

        [OperationContract(Action = "GET")]
        [WebGet(UriTemplate = "/{folderName}/{documentName}")]
        Stream HttpFolderFileServer(string folderName, string documentName);

        [OperationContract(Action = "GET")]
        [WebGet(UriTemplate = "/{folderName}/{subfolderName}/{documentName}")]
        Stream HttpFolderFolderFileServer(string folderName, string subfolderName, string documentName);

        [OperationContract(Action = "GET")]
        [WebGet(UriTemplate = "/{folderName}/{subfolderName}/{subfolderName1}/{documentName}")]
        Stream HttpFolderFolderFolderFileServer(string folderName, string subfolderName, string subfolderName1, string documentName);

        [OperationContract(Action = "GET")]
        [WebGet(UriTemplate = "/{folderName}/{subfolderName}/{subfolderName1}/{subfolderName2}/{documentName}")]
        Stream HttpFolderFolderFolderFolderFileServer(string folderName, string subfolderName, string subfolderName1, string subfolderName2, string documentName);

        [OperationContract(Action = "GET")]
        [WebGet(UriTemplate = "/{folderName}/{subfolderName}/{subfolderName1}/{subfolderName2}/{subfolderName3}/{documentName}")]
        Stream HttpFolderFolderFolderFolderFolderFileServer(string folderName, string subfolderName, string subfolderName1, string subfolderName2, string subfolderName3, string documentName);

        /// <summary>
        /// WebInvoke with no Method set answers POST. Path segments bind to the string parameters,
        /// and the body Stream must be the last parameter and the only body-bound one.
        /// </summary>
        [OperationContract()]
        [WebInvoke(UriTemplate = "FileUpload/{folderName}/{fileName}")]
        void HttpUploadFile(string folderName, string fileName, Stream fileContents);

        [OperationContract()]
        [WebInvoke(UriTemplate = "JsonFileUpload/{fileName}")]
        void HttpUploadJsonFile(string fileName, Stream fileContents);

        /// <summary>
        /// The x and y values arrive as path text and are passed through as strings, not numbers.
        /// </summary>
        [OperationContract()]
        [WebInvoke(UriTemplate = "ImageUpload/{folderName}/{fileName}/{x}/{y}")]
        void HttpUploadImage(string folderName, string fileName, string x, string y, Stream fileContents);
    }
}
