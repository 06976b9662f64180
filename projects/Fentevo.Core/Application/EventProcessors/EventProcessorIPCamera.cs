/*
 * Attaches a camera snapshot to live events at places that have a camera URL, downloading it
 * through EventImagesRepository with the place's credentials; the synchronous Process does
 * nothing.
 */
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.FentevoLib.Logger;
using System.Threading.Tasks;

namespace Fentevo.Application.EventProcessors
{
    public class EventProcessorIPCamera : EventProcessorBase<EventProcessorIPCamera>
    {
        public override async Task<bool> TryProcessAsync(EventContext ec)
        {
            // A disabled processor still reports true, as does every other path through this
            // method.
            if (!Enabled)
                return true;

            if (ec.Event.IsLiveEvent)
            {
                var cameraUrl = ec.Place.CameraUrl;
                if (cameraUrl != null && cameraUrl != string.Empty)
                {
                    string cameraUsername = string.Empty;
                    string cameraPassword = string.Empty;

                    // Missing credentials are passed as empty strings instead of null.
                    if (ec.Place.CameraUsername != null)
                        cameraUsername = ec.Place.CameraUsername;

                    if (ec.Place.CameraPassword != null)
                        cameraPassword = ec.Place.CameraPassword;
                    
                    await EventImagesRepository.DownloadAndSaveAsync(cameraUrl, ec.Event, cameraUsername, cameraPassword, true);
                }
            }

            return true;
        }

        public override void Process(EventContext ec)
        {
        }
    }
}
