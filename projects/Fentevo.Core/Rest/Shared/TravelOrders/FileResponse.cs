/*
 * Reply carrying a file as a name and its content held in a string; it reports success until a
 * handler overwrites Status and Message.
 */
using System.Runtime.Serialization;
using Fentevo.Rest.Shared.Responses;

namespace Fentevo.Rest.Shared.TravelOrders
{
    [DataContract]
    public class FileResponse : ServiceResponseBase, IServiceResponse
    {
        public FileResponse()
        {
            this.Status = ResponseStatuses.Success;
            this.Message = ResponseMessages.Success;
        }

        [DataMember]
        public string FileContent { set; get; }
        [DataMember]
        public string FileName { set; get; }
    }
}
