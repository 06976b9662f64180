/*
 * Reads, saves and deletes sensor views through the repository. Reads run inside the shared read
 * lock and writes inside the write lock, and each call returns a response whose list holds any
 * views read.
 */
using System.ServiceModel;
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.Rest.Services.SensorViews;

namespace Fentevo.Rest.Services.SensorViews
{
    public class SensorViewsService : ServiceBase, ISensorViewsService
  {
    public SensorViewsServiceResponse ReadSensorViews(SensorViewsServiceRequest request)
    {
      using (LockManager.Locker.ReadLock()) {
      SensorViewsServiceResponse response = new SensorViewsServiceResponse();

      // Id 0 returns every view; any other id adds that single view to the empty list the response
      // constructor created.
      if (request.Id == 0)
        response.SensorViews = ServiceViewsRepository.ReadSensorViews();
      else
        response.SensorViews.Add(ServiceViewsRepository.ReadSensorView(request.Id));

      return response;
      }
    }

    public SensorViewsServiceResponse SaveSensorView(SensorViewsServiceRequest request)
    {
      using (LockManager.Locker.WriteLock()) {
      SensorViewsServiceResponse response = new SensorViewsServiceResponse();

      // The request must carry at least one view, and only the first is saved.
      ServiceViewsRepository.SaveSensorView(request.SensorViews[0]);

      return response;
      }
    }
    public SensorViewsServiceResponse DeleteSensorView(SensorViewsServiceRequest request)
    {
      using (LockManager.Locker.WriteLock()) {
      SensorViewsServiceResponse response = new SensorViewsServiceResponse();

      // As with the save, only the first view in the request is deleted.
      ServiceViewsRepository.DeleteSensorView(request.SensorViews[0]);

      return response;
      }
    }
  }
}
