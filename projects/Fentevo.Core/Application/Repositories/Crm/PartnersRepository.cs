/*
 * Static repository for partners. Simple operations go through FentevoObjectCollection<Partner>.
 * The paged grid query goes through PartnerMap, using the DataTables search helper with a fixed
 * sort order.
 */
using Fentevo.Domain;
using System.Collections.Generic;
using Fentevo.DomainMapper;
using Fentevo.Domain.Crm;
using Fentevo.DomainMaps;
using Fentevo.FentevoLib.Definitions;
using Fentevo.DAL;
using System;

namespace Fentevo.Application.Repositories.Crm
{
    /// <summary>
    /// Manages the collection of Fentevo Partners for Partners
    /// </summary>
    public class PartnersRepository
    {
        public static int Save(Partner partner)
        {
            return FentevoObjectCollection<Partner>.Save(partner);
        }

        public static Partner Get(int id)
        {
            return FentevoObjectCollection<Partner>.GetIfSet(id);
        }

        public static void Delete(Partner partner)
        {
            FentevoObjectCollection<Partner>.Delete(partner);
        }

        public static List<Partner> GetAll()
        {
            return FentevoObjectCollection<Partner>.GetAll();
        }

        /// <summary>
        /// Count all the records, not just those returned in the paged array.
        /// </summary>
        /// <returns></returns>
        public static int Count()
        {
            return FentevoObjectCollection<Partner>.Count();
        }

        public static List<Partner> GetPaged(int iDisplayStart, int iDisplayLength, DataTablesColumn[] columns, DataTablesOrder[] order, DataTablesSearch search, out int recordsTotal, out int totalMatching)
        {
            string strConditions = "WHERE Deleted = 0";

            // Define columns that can be searched and order by
            var columnDictionary = new Dictionary<string, string>();
            // Builds an identity mapping from every selectable property name to itself, so any
            // mapped column can be searched by its own name; Dictionary.Add throws if a trimmed
            // name appears twice.
            foreach(string column in PartnerMap.SelectProperties.Split(',')) { 
                columnDictionary.Add(column.Trim(), column.Trim()); 
            }

            var searchableColumns = new List<string>()
            {
                "FullName", "ShortName", "CompanySeat"
            };

            List<DbMapParameter> searchParams = new List<DbMapParameter>();
            // The WHERE text starts with the Deleted filter and the helper appends the search
            // clause, putting its bound values into searchParams.
            strConditions += DBManager.GetWhereStringFromDatatablesRequest(columns, search, searchableColumns, columnDictionary, searchParams);

            // The order is fixed, with Id as the last key so rows that tie on name and seat keep a
            // stable order across pages. The leading newline keeps it apart from the condition
            // text.
            string strOrderBy = "\nORDER BY FullName, CompanySeat, Id";

            // Counts all non-deleted partners with no search applied, while totalMatching uses the
            // full search condition.
            recordsTotal = PartnerMap.Count("WHERE Deleted = 0", null);
            totalMatching = PartnerMap.Count(strConditions, searchParams);
            // Receives length, then start, the same argument order as the other sliced selects.
            List<Partner> partners = PartnerMap.SlicedSelectAllWhere(strConditions + strOrderBy, searchParams, iDisplayLength, iDisplayStart);

            return partners;
        }
    }
}
