/*
 * Reads, saves and deletes sensor views through ServiceViewsRepository, holding the shared
 * LockManager read lock while reading and the write lock while changing. None of these endpoints
 * checks a licence or session, and no status or message is set on any response.
 */
using Fentevo.Application;
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.Domain;
using Fentevo.FentevoLib.Definitions;
using Fentevo.Rest.Shared;
using Fentevo.Rest.Shared.Responses;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;

namespace Fentevo.Rest.Services.SensorViews
{
    [ApiController]
	[Route("access/sensorviews")]
    public class SensorViewController : Fentevo.Rest.Controllers.FentevoWebApiControllerBase
    {        		
		public SensorViewController(IHttpContextAccessor httpContextAccessor): base(typeof(SensorViewController), httpContextAccessor)
		{
		}

		[HttpPost]
		[Route("read")]
		public SensorViewsServiceResponse ReadSensorViews(SensorViewsServiceRequest request)
		{
			using (LockManager.Locker.ReadLock())
			{
				var response = new SensorViewsServiceResponse();

				// Id 0 returns every view; any other Id adds the single view read for it to the
				// response's list.
				if (request.Id == 0)
					response.SensorViews = ServiceViewsRepository.ReadSensorViews();
				else
					response.SensorViews.Add(ServiceViewsRepository.ReadSensorView(request.Id));
				return response;
			}
		}
		[HttpPost]
		[Route("saveview")]
		public SensorViewsServiceResponse SaveSensorView(SensorViewsServiceRequest request)
		{
			using (LockManager.Locker.WriteLock())
			{
				var response = new SensorViewsServiceResponse();

				// The request must hold at least one view, since only the first is indexed and
				// saved; an empty list throws before the repository is called.
				ServiceViewsRepository.SaveSensorView(request.SensorViews[0]);

				return response;
			}
		}

		[HttpPost]
		[Route("deleteview")]
		public SensorViewsServiceResponse DeleteSensorView(SensorViewsServiceRequest request)
		{
			using (LockManager.Locker.WriteLock())
			{
				var response = new SensorViewsServiceResponse();

				// Same rule as saving: only the first view in the request is deleted.
				ServiceViewsRepository.DeleteSensorView(request.SensorViews[0]);

				return response;
			}
		}
	}
}
