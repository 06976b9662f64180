/*
 * Declares the settable contract for a service response: an integer status, a message, a
 * translated flag and a list of client messages.
 */
using System.Collections.Generic;

namespace Fentevo.Rest.Shared.Responses
{
    public interface IServiceResponse
    {
        int Status { get; set; }
        string Message { get; set; }
        bool Translated { get; set; }
        List<MessageToTranslate> ClientMessage { get; set; }

    }
}
