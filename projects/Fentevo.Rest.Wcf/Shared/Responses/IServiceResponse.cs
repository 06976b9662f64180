/*
 * Declares the status, message, translation flag and client message list that implementing
 * response classes all expose.
 */
using Fentevo.Domain.Helpers.GlobalResources;
using System.Collections.Generic;
using System.ServiceModel;

namespace Fentevo.Rest.Shared.Responses
{
    /// <summary>
    /// Common ServiceResponse members
    /// </summary>
    public interface IServiceResponse
    {
        int Status { get; set; }

        string Message { get; set; }

        bool Translated { get; set; }

        List<MessageToTranslate> ClientMessage { get; set; }
    }
}
