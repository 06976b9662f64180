/*
 * Stores fingerprint templates per user, and for each template stores location rows per place that
 * carry the template number used there. Save adds a template only when the user has none of the
 * same type and finger, then clears any location rows under the new id. The free numbers for a
 * place are 1 to 9499 minus the numbers already used there, and GetNextFingerTemplateNumber takes
 * the lowest.
 */
using PelmeRia;
using Fentevo.FentevoLib.Definitions;

using Fentevo.Domain;
using Fentevo.DomainMapper;


namespace Fentevo.Application.Repositories
{
	public static class FingerTemplatesRepository
	{
		#region TEMPLATE

		public static List<Domain.FingerTemplate> GetByUserId(int userId)
		{
			var templates = FentevoObjectCollection<Domain.FingerTemplate>.GetByPropertyIfSet("UserId", userId);
			return templates;
		}

		/// <summary>
		/// Keeps templates with ValidFrom at or before now, and with ValidTill after now or equal
		/// to DateTime.MinValue, which counts as no end date.
		/// </summary>
		public static List<Domain.FingerTemplate> GetByUserId(int userId, FingerTemplateType templateType, DateTime now)
		{
			var templates = GetByUserId(userId)
							.FindAll(t => t.TemplateType == templateType
                                     && t.ValidFrom <= now
                                     && (t.ValidTill > now || t.ValidTill == DateTime.MinValue));

			return templates;
		}

		public static Domain.FingerTemplate GetByUserId(int userId, FingerTemplateType templateType, FingerNames fingerName)
		{
			var template = GetByUserId(userId)
						   .Find(t => t.TemplateType == templateType && t.Finger == fingerName);
			return template;
		}

        	public static int Save(Domain.FingerTemplate template)
		{
			// Skip if the template already exists in repository
			if (GetByUserId(template.UserId, template.TemplateType, template.Finger) == null)
			{
				var id = FentevoObjectCollection<Domain.FingerTemplate>.Save(template);
				// Removes any location rows already stored under the returned id, so the new
				// template starts with none.
				DeleteLocationsByTemplateId(id);
                return id;
			}
            // 0 means a template of that type and finger already existed and nothing was saved.
            return 0;
        }

		public static void Delete(Domain.FingerTemplate template)
		{
			FentevoObjectCollection<Domain.FingerTemplate>.Delete(template, true);
		}

		public static void DeleteByUserId(int userId)
		{
			var templates = GetByUserId(userId);
			// Deletes only the templates; their location rows are not touched here.
			FentevoObjectCollection<Domain.FingerTemplate>.Delete(templates, true);
		}		


		#endregion


		#region FINGER TEMPLATE LOCATIONS

		public static List<Domain.FingerTemplateLocation> GetLocationsByTemplateId(int templateId)
		{
			var locations = FentevoObjectCollection<Domain.FingerTemplateLocation>.GetByPropertyIfSet("FingerTemplateId", templateId);
			return locations;
		}

		public static Domain.FingerTemplateLocation GetLocationByTemplateId(int templateId, int placeId, bool sendAll)
		{
			// With sendAll set, this returns null without querying the store.
			if (sendAll)
				return null;

			var location = GetLocationsByTemplateId(templateId)
							 .Where(l => l.PlaceId == placeId)
							 .OrderByDescending(l => l.Id)
							 .FirstOrDefault();			
			return location;
		}

		public static List<Domain.FingerTemplateLocation> GetLocationsByPlaceId(int placeId)
		{
			var locations = FentevoObjectCollection<Domain.FingerTemplateLocation>.GetByPropertyIfSet("PlaceId", placeId);
			return locations;
		}

		public static void SaveLocation(Domain.FingerTemplateLocation location)
		{
			FentevoObjectCollection<Domain.FingerTemplateLocation>.Save(location);
		}

		public static void DeleteLocationsByTemplateId(int templateId)
		{
			var locations = GetLocationsByTemplateId(templateId);
			FentevoObjectCollection<Domain.FingerTemplateLocation>.Delete(locations, true);
		}

		public static void DeleteLocationsByPlaceId(int placeId)
		{
			var locations = GetLocationsByPlaceId(placeId);
			FentevoObjectCollection<Domain.FingerTemplateLocation>.Delete(locations, true);
		}

		public static void DeleteLocationsByPlaceId(int placeId, IEnumerable<int> templateIds)
		{
			var locations = GetLocationsByPlaceId(placeId).FindAll(l => templateIds.Contains(l.FingerTemplateId));
			FentevoObjectCollection<Domain.FingerTemplateLocation>.Delete(locations, true);
		}

		public static int GetNextFingerTemplateNumber(int placeId=0)
		{            
			// Stays -1 when all 9499 numbers at the place are taken.
			var retVal = -1;
			var freeNumbers = GetFreeTemplateNumbers(placeId);

			if (freeNumbers.Count > 0)
			{
				retVal = freeNumbers.First();
			}

			return retVal;
		}

		public static List<int> GetFreeTemplateNumbers(int placeId)
		{
			var occupied = DomainMapper.FentevoObjectCollection<Domain.FingerTemplateLocation>.GetByPropertyIfSet("PlaceId", placeId)
							.Where(l => l.FingerTemplateNumber > 0)
							.Select(l => l.FingerTemplateNumber)
							.ToList();

            // Except keeps the range in ascending order. Numbers of 0 or less were filtered out
            // above, and numbers above 9499 have no effect. Example: with occupied {1, 2, 4}, the
            // result starts 3, 5, 6, so the next number is 3.
            return Enumerable.Range(1, 9499).Except(occupied).ToList();
		}
		#endregion
	}
}
