/*
 * Manages Workplace records through FentevoObjectCollection and maps WorkplacesRequest fields onto
 * them. Add always builds a new workplace. Update changes an existing one only if its id is found.
 * Delete does nothing for an unknown id.
 */
using Fentevo.DAL;
using Fentevo.DomainMaps;
using Fentevo.Rest.Shared.TravelOrders;
using System.Collections.Generic;
using Fentevo.Domain;
using Fentevo.DomainMapper;

namespace Fentevo.Application.Repositories
{
	public static class WorkplacesRepository
	{
		public static List<Workplace> GetAll()
		{
			// The collection is returned without any filtering, including on the ValidityFrom and
			// ValidityTo fields.
			List<Workplace> list = FentevoObjectCollection<Workplace>.GetAll();

			return list;
		}

		public static Workplace Get( int id )
		{
			return FentevoObjectCollection<Workplace>.GetIfSet( id );
		}

		/// <summary>
		/// The request's Id is ignored. The value Save returns is passed back to the caller.
		/// </summary>
		public static int Add( WorkplacesRequest request )
		{
			Workplace workplace = new Workplace
			{
				WorkplaceCode = request.WorkplaceCode,
				EscoCode = request.EscoCode,
				Title = request.Title,
				TariffClass = request.TariffClass,
				SalaryGradeMin = request.SalaryGradeMin,
				SalaryGradeMax = request.SalaryGradeMax,
				ValidityFrom = request.ValidityFrom,
				ValidityTo = request.ValidityTo,
			};
			int resultId = 0;
			resultId = FentevoObjectCollection<Workplace>.Save( workplace );
			return resultId;
		}
		/// <summary>
		/// The given instance is saved as is, with no field mapping.
		/// </summary>
		public static int UpdateSave( Workplace w )
		{
			int result = 0;
			result = FentevoObjectCollection<Workplace>.Save( w );
			return result;
		}

		public static void Delete( int id )
		{
			Workplace workplace = FentevoObjectCollection<Workplace>.GetIfSet( id );
			if ( workplace != null )
			{
				FentevoObjectCollection<Workplace>.Delete( workplace );
			}
		}

		/// <summary>
		/// An unknown request.Id is ignored with no error. Otherwise all eight editable fields are
		/// overwritten and saved.
		/// </summary>
		public static void Update( WorkplacesRequest request )
		{
			Workplace workplace = FentevoObjectCollection<Workplace>.GetIfSet( request.Id );
			if ( workplace != null )
			{
				workplace.WorkplaceCode = request.WorkplaceCode;
				workplace.EscoCode = request.EscoCode;
				workplace.Title = request.Title;
				workplace.TariffClass = request.TariffClass;
				workplace.SalaryGradeMin = request.SalaryGradeMin;
				workplace.SalaryGradeMax = request.SalaryGradeMax;
				workplace.ValidityFrom = request.ValidityFrom;
				workplace.ValidityTo = request.ValidityTo;
				FentevoObjectCollection<Workplace>.Save( workplace );
			}
		}
	}
}
