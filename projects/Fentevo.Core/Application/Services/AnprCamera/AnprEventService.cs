/*
 * Looks up the ANPR event handler for a place once, when the service is built, and passes each
 * incoming camera event stream to it. If no handler was found, each event is logged as fatal and
 * dropped.
 */
using Fentevo.Application.Managers;
using Fentevo.FentevoLib.Logger;

namespace Fentevo.Application.Services.AnprCamera
{
    public class AnprEventService
    {
        private readonly IMessageLog log = MessageLogFactory.GetMessageLogger(typeof(HardwareManager), "");
        private IAnprEventHandler? anprEventHandler;

        /// <summary>
        /// The handler is fixed here, so the placeCode later passed to ProcessAnprEventAsync only
        /// goes into the log message and is forwarded to that handler.
        /// </summary>
        public AnprEventService(string? placeCode)
        {
            anprEventHandler = HardwareManager.Instance.GetAnprHandlerForPlace(placeCode);
        }

        public async Task ProcessAnprEventAsync(string placeCode, string remoteIP, Stream eventContents)
        {
            if (anprEventHandler == null)
            {
                log.LogMessage(Message.Fatal, $"Missing Anpr handler for place {placeCode}, request from: {remoteIP}", "", "ProcessAnprEventAsync", null, -1);
                return;
            }

            await anprEventHandler.ProcessAnprEventAsync(placeCode, remoteIP, eventContents);
        }

    }
}
