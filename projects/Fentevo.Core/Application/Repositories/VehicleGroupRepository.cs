/*
 * Exposes static create, read, update and delete operations on vehicle groups, each passing
 * straight to the generic FentevoObjectCollection store.
 */
using Fentevo.Domain;
using Fentevo.DomainMapper;

using Newtonsoft.Json;

using System.Collections.Generic;

namespace Fentevo.Application.Repositories
{
	public class VehicleGroupRepository
	{
		public static List<VehicleGroup> GetAll()
		{
			return FentevoObjectCollection<VehicleGroup>.GetAll();
		}

		public static VehicleGroup Get(int id)
		{
			return FentevoObjectCollection<VehicleGroup>.GetIfSet(id);
		}

		/// <summary>
		/// Builds a new group holding only the name and returns the id that Save reports for it.
		/// </summary>
		public static int Add(string name)
		{
			VehicleGroup vehicleGroup = new()
			{
				Name = name
			};

			int vehicleGroupId = 0;

			vehicleGroupId = FentevoObjectCollection<VehicleGroup>.Save(vehicleGroup);

			return vehicleGroupId;
		}

		/// <summary>
		/// Saves a group the caller has already changed and returns Save's id.
		/// </summary>
		public static int UpdateSave(VehicleGroup group)
		{
			int savedId = 0;

			savedId = FentevoObjectCollection<VehicleGroup>.Save(group);

			return savedId;
		}

		/// <summary>
		/// An unknown id is ignored, because GetIfSet's result is checked for null before deleting.
		/// </summary>
		public static void Delete(int VehicleGroupId)
		{
			VehicleGroup vehicleGroupToDelete = FentevoObjectCollection<VehicleGroup>.GetIfSet(VehicleGroupId);
			if (vehicleGroupToDelete != null)
			{
				FentevoObjectCollection<VehicleGroup>.Delete(vehicleGroupToDelete);
			}
		}

		/// <summary>
		/// Like Delete, this silently does nothing when no group has this id; otherwise only the
		/// name changes before saving.
		/// </summary>
		public static void Update(int id, string name)
		{
			VehicleGroup updateVehicleGroup = FentevoObjectCollection<VehicleGroup>.GetIfSet(id);
			if (updateVehicleGroup != null)
			{
				updateVehicleGroup.Name = name;
				FentevoObjectCollection<VehicleGroup>.Save(updateVehicleGroup);
			}
		}
	}
}
