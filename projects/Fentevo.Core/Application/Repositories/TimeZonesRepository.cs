/*
 * Resolves the TimeZoneInfo for a controller, a place, a user or a time zone id by following
 * reader, place and region links down to a region's TimeZoneId. Whenever a link is missing or
 * regions are disabled, it falls back to CodeksConfigManager.DefaultTimeZone. Every resolving path
 * ends in GetTimeZoneInfo(int), the one place that turns a stored time zone into a TimeZoneInfo.
 * The remaining methods pass time zone objects straight to the shared FentevoObjectCollection
 * store.
 */
using Fentevo.Application.Managers;
using Fentevo.Domain;
using Fentevo.DomainMapper;

namespace Fentevo.Application.Repositories
{
    public class TimeZonesRepository
    {
        public static List<Fentevo.Domain.TimeZone> GetAll()
        {
            return FentevoObjectCollection<Fentevo.Domain.TimeZone>.GetAll();
        }
        public static Fentevo.Domain.TimeZone Get(int id)
        {
            return FentevoObjectCollection<Fentevo.Domain.TimeZone>.GetIfSet(id);
        }
    /// <summary>
    /// Readers are tried in order, and the first one whose place and region both resolve decides
    /// the zone. Readers lacking either are skipped, and a controller with no readers gets the
    /// default.
    /// </summary>
    public static TimeZoneInfo GetTimeZoneInfo(Controller controller)
    {
      foreach (var controllerReader in controller.Readers)
      {
        var p = PlacesRepository.GetPlace(controllerReader.ConnectedPlace);
        if (p == null)
          continue;
        var r = RegionsRepository.Get(p.RegionId);
        if (r == null)
          continue;
        return GetTimeZoneInfo(r.TimeZoneId);
      }
      return CodeksConfigManager.DefaultTimeZone;
    }

    public static TimeZoneInfo GetTimeZoneInfo(Place place)
    {
      if (place == null) return CodeksConfigManager.DefaultTimeZone;
            var r = RegionsRepository.Get(place.RegionId);
      if (r == null) return CodeksConfigManager.DefaultTimeZone;
      return GetTimeZoneInfo(r.TimeZoneId);
    }
    /// <summary>
    /// Unlike the place and controller overloads, this one checks EnableRegions before any region
    /// lookup. When regions are off it returns the default without touching RegionsRepository.
    /// </summary>
    public static TimeZoneInfo GetTimeZoneInfo(User user, DateTime revisionDate)
    {
      if (!CodeksConfigManager.EnableRegions)
        return CodeksConfigManager.DefaultTimeZone;
            var r = RegionsRepository.Get(RegionsRepository.GetCurrentByUserId(user.Id, revisionDate));
      if (r == null)
        return CodeksConfigManager.DefaultTimeZone;
      return GetTimeZoneInfo(r.TimeZoneId);
    }

    /// <summary>
    /// A time zone id with no stored record gives the default rather than null, so callers of every
    /// overload always receive a usable TimeZoneInfo.
    /// </summary>
    public static TimeZoneInfo GetTimeZoneInfo(int id)
    {
      if (!CodeksConfigManager.EnableRegions)
        return CodeksConfigManager.DefaultTimeZone;

      var timeZone = Get(id) ;
      if (timeZone == null)
        return CodeksConfigManager.DefaultTimeZone;

      return timeZone.GetTimeZoneInfo();
    }

        public static int Save(Fentevo.Domain.TimeZone timeZone)
        {
            return FentevoObjectCollection<Fentevo.Domain.TimeZone>.Save(timeZone);
        }
        /// <summary>
        /// The Id is read after Delete and handed back to the caller as the result.
        /// </summary>
        public static int Delete(Fentevo.Domain.TimeZone timeZone)
        {
            FentevoObjectCollection<Fentevo.Domain.TimeZone>.Delete(timeZone);
            return timeZone.Id;
        }
    }
}
