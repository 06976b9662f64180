/*
 * Receives ANPR camera events for a place code and passes them, with the caller's IP, to an
 * AnprEventService created for that place. Arrival is logged first. Any exception is logged and
 * swallowed.
 */
using System.Net.Sockets;
using System.Threading.Tasks;
using System;
using System.ServiceModel.Activation;
using System.ServiceModel;
using System.IO;
using Fentevo.Application.Services.AnprCamera;
using Fentevo.Rest.Shared.Responses;
using Fentevo.Application.Repositories;
using Fentevo.Rest.Shared.Requests;
using Fentevo.Application.Managers;
using Fentevo.Domain;
using Fentevo.DomainMapper;
using Fentevo.FentevoLib.Definitions;
using Fentevo.DAL;
using Fentevo.Application.Repositories.Crm;
using Fentevo.Domain.Crm;
using Fentevo.FentevoLib.Translations;
using Fentevo.FentevoLib.Utils;
using Fentevo.FentevoLib.Logger;

namespace Fentevo.Rest.Services.AnprCamera
{
    class AnprCameraService : ServiceBase, IAnprCameraService
    {
        private IMessageLog log = MessageLogFactory.GetMessageLogger();

        /// <summary>
        /// The base class is constructed with false here, unlike the parameterless base call used
        /// by other services.
        /// </summary>
        public AnprCameraService()
            :base(false)
        {
        }

        public async Task ProcessAnprEventAsync(string placeCode, Stream eventContents)
        {
            try
            {
                var remoteIP = GetRemoteIP();
                log.LogMessage(Message.S1004, "Anpr event - PlaceCode " + placeCode + ", remoteIP: " + remoteIP, "", "RegisterEvent");

                // A new event service is created for every event, scoped to its place code.
                var anprService = new AnprEventService(placeCode);
                await anprService.ProcessAnprEventAsync(placeCode, remoteIP, eventContents);
            }
            catch (Exception e)
            {
                log.LogMessage(Message.C1002, "Unexpected error processing Anpr camera event", "", "RegisterEvent", e, -1);
            }
        }
    }
}
