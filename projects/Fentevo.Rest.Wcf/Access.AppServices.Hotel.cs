/*
 * Returns hotel stay types by passing the request to a new HotelService.
 */
using Fentevo.Rest.Services.Apps.Hotel;
using System.Threading.Tasks;

namespace Fentevo.Rest
{
    public partial class Access
    {
        /// <summary>
        ///  Get the hotel stay types
        /// </summary>
        /// <returns></returns>
        public async Task<HotelServiceResponse> GetHotelStayTypes(HotelGetStayTypesRequest request)
        {
            var hotelService = new HotelService();
            // This method is async but awaits nothing, so the call runs synchronously and any
            // result or exception is carried by the returned task.
            return hotelService.GetHotelStayTypes(request);
        }

    }
}
