using Fentevo.Rest.Services.Apps.ScreenKeypads;
using System.Threading.Tasks;

namespace Fentevo.Rest
{
    public partial class Access
    {

        /// <summary>
        /// Get screen keypads
        /// </summary>
        /// <returns></returns>
        public async Task<ScreenKeypadResponse> GetScreenKeypads(ScreenKeypadRequest request)
        {
            // These calls do not await: the service runs synchronously and its result is returned
            // as an already completed task.
            var service = new ScreenKeypadsService();
            return service.GetScreenKeypads(request);
        }

        /// <summary>
        /// Get popup menu for given keypad controller and button.
        /// </summary>
        /// <returns></returns>
        public async Task<ScreenKeypadResponse> GetPopupMenu(ScreenKeypadRequest request)
        {
            // The same request type carries the keypad controller and button for the popup menu
            // lookup.
            var service = new ScreenKeypadsService();
            return service.GetPopupMenu(request);
        }

        /// <summary>
        /// Get controller commands.
        /// </summary>
        /// <returns></returns>
        public async Task<ScreenKeypadResponse> GetKeypadControllerCommands(ScreenKeypadRequest request)
        {
            var service = new ScreenKeypadsService();
            return service.GetKeypadControllerCommands(request);
        }
    }
}
