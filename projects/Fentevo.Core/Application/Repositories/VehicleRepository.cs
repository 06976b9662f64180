/*
 * Manages Vehicle records through FentevoObjectCollection and maps VehiclesRequest data onto them.
 * GetAll can optionally fill each vehicle's LastUserName with the name of the user on its most
 * recent travel order. Add, Update and Delete work on single vehicles and look them up by id.
 */
using Fentevo.DAL;
using Fentevo.DomainMaps;
using Fentevo.Rest.Shared.TravelOrders;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Fentevo.Domain;
using Fentevo.DomainMapper;

namespace Fentevo.Application.Repositories
{
	public static class VehicleRepository
	{
		public static List<Vehicle> GetAll( bool includeLastUser )
		{
			List<Vehicle> list = FentevoObjectCollection<Vehicle>.GetAll();

			// Without includeLastUser, the collection is returned as is and no extra queries run.
			if ( !includeLastUser )
			{
				return list;
			}

			// lastUser for Vehicle
			foreach ( Vehicle current in list )
			{
				// One query runs per vehicle. It joins the vehicle's travel orders to destinations
				// that ended before now and to the ordering user, sorted by newest DateEnd first.
				string lastVehicleDriver = $@"
                    SELECT u.* FROM TravelOrders t
                    LEFT JOIN TravelOrderDestinations td ON t.Id = td.TravelOrderId AND td.DateEnd < :DateEnd
                    LEFT JOIN Users u ON t.UserId = u.Id
                    WHERE t.VehicleId = :VehicleId
                    ORDER BY td.DateEnd DESC";
				List<DbMapParameter> paramsLastUser = new List<DbMapParameter>()
				{
					new DbMapParameter(){Name = "VehicleId", ParamType = DbType.Int32, Value = current.Id},
					new DbMapParameter(){ Name = "DateEnd", ParamType = DbType.DateTime, Value = DateTime.Now },
				};
				// The call is given 1 and 0, and only the first returned row is used.
				var last = UserMap.SlicedSelectAllCustom( lastVehicleDriver, paramsLastUser, 1, 0 );
				// When no row comes back, LastUserName is set to null.
				current.LastUserName = last.FirstOrDefault()?.LastAndFirstName;
			}
			return list;
		}

		public static Vehicle Get( int id )
		{
			return FentevoObjectCollection<Vehicle>.GetIfSet( id );
		}
		/// <summary>
		/// The request's Id is not used, so a new vehicle is always built. The value Save returns
		/// is passed back to the caller.
		/// </summary>
		public static int Add( VehiclesRequest request )
		{
			Vehicle vehicle = new Vehicle
			{
				Name = request.Name,
				RegistrationPlate = request.RegistrationPlate,
				LastMileage = request.LastMileage,
				RegistrationDate = request.RegistrationDate,
				ServiceDate = request.ServiceDate,
			};
			int resultId = 0;
			resultId = FentevoObjectCollection<Vehicle>.Save( vehicle );
			return resultId;
		}
		public static int UpdateSave( Vehicle w )
		{
			int result = 0;
			result = FentevoObjectCollection<Vehicle>.Save( w );
			return result;
		}
		/// <summary>
		/// An id with no stored vehicle does nothing.
		/// </summary>
		public static void Delete( int id )
		{
			Vehicle vehicle = FentevoObjectCollection<Vehicle>.GetIfSet( id );
			if ( vehicle != null )
			{
				FentevoObjectCollection<Vehicle>.Delete( vehicle );
			}
		}
		/// <summary>
		/// An unknown request.Id is ignored with no error. Otherwise the five editable fields are
		/// overwritten and saved.
		/// </summary>
		public static void Update( VehiclesRequest request )
		{
			Vehicle vehicle = FentevoObjectCollection<Vehicle>.GetIfSet( request.Id );
			if ( vehicle != null )
			{
				vehicle.Name = request.Name;
				vehicle.RegistrationPlate = request.RegistrationPlate;
				vehicle.LastMileage = request.LastMileage;
				vehicle.RegistrationDate = request.RegistrationDate;
				vehicle.ServiceDate = request.ServiceDate;
				FentevoObjectCollection<Vehicle>.Save( vehicle );
			}
		}
	}
}
