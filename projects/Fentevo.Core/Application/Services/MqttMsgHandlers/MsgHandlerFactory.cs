/*
 * Declares an internal class with no members of its own.
 */
using Fentevo.Application.Managers;
using Fentevo.FentevoLib.Logger;
using Fentevo.Listeners;
using Fentevo.Models.Cloud;
using System.Security.Cryptography.X509Certificates;

namespace Fentevo.Application.Services.MqttMsgHandlers
{
    class MsgHandlerFactory
    {

    }
}
