/*
 * Accepts camera events at anpr/{placeCode}/RegisterEvent: placeCode comes from the path, and the
 * request body arrives as a raw stream.
 */
using System.IO;
using System.Threading.Tasks;
using System.ServiceModel;
using System.ServiceModel.Web;

namespace Fentevo.Rest.Services.AnprCamera
{
    [ServiceContract]
    interface IAnprCameraService
    {
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "anpr/{placeCode}/RegisterEvent")]
        Task ProcessAnprEventAsync(string placeCode, Stream fileContents);
    }
}
