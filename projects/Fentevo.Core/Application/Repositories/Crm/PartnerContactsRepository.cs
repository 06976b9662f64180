/*
 * Static repository for partner contacts. Single-record save, get, delete, listing by partner and
 * unpaged listing go through FentevoObjectCollection<PartnerContact>. Listing that includes
 * deleted rows, and the paged grid query, go through PartnerContactMap. The paged query builds SQL
 * from a DataTables request by joining each contact to its partner. Phone lookup returns a contact
 * only when the number identifies exactly one.
 */
using Fentevo.Domain;
using System.Collections.Generic;
using System.Linq;
using Fentevo.DomainMapper;
using Fentevo.Domain.Crm;
using Fentevo.DomainMaps;
using Fentevo.FentevoLib.Definitions;
using Fentevo.DAL;

namespace Fentevo.Application.Repositories.Crm
{
    /// <summary>
    /// Manages the collection of Fentevo Partner Contacts. 
    /// </summary>
    public class PartnerContactsRepository
    {
        public static int Save(PartnerContact partnerContact)
        {
            return FentevoObjectCollection<PartnerContact>.Save(partnerContact);
        }

        public static PartnerContact Get(int id)
        {
            return FentevoObjectCollection<PartnerContact>.GetIfSet(id);
        }

        public static void Delete(PartnerContact partnerContact)
        {
            FentevoObjectCollection<PartnerContact>.Delete(partnerContact);
        }

        /// <summary>
        /// The two branches read from different sources: with includeDeleted the map selects every
        /// row, otherwise the object collection supplies the list.
        /// </summary>
        public static List<PartnerContact> GetAll(bool includeDeleted)
        {
            if (includeDeleted)
            {
                return PartnerContactMap.SelectAll(true);
            }
            else
            {
                return FentevoObjectCollection<PartnerContact>.GetAll();
            }

        }

        public static List<PartnerContact> GetPaged(int iDisplayStart, int iDisplayLength, DataTablesColumn[] columns, DataTablesOrder[] order, DataTablesSearch search, out int recordsTotal, out int totalMatching)
        {
            // The alias "pc" must match the alias used in the FROM clause, the column dictionary
            // and the searchable columns.
            string strSelect = "SELECT " + PartnerContactMap.SelectPropertiesWithAlias("pc");
            string strFromTables = " FROM PartnerContacts pc";
            string strJoinTables = " LEFT JOIN Partners p ON p.Id = pc.PartnerId";
            // The partner's Deleted flag is tested in WHERE, so a contact whose partner row is
            // missing gets NULL there and is dropped; only contacts of non-deleted partners match.
            string strConditions = " WHERE pc.Deleted = 0 AND p.Deleted = 0";
            // Maps the column names a DataTables request can send to aliased SQL columns;
            // "LastName" and "PartnerContact.LastName" both resolve to pc.LastName, so either
            // client naming works.
            Dictionary<string, string> columnDictionary = new Dictionary<string, string>()
            {
                {"Id","pc.Id"},
                {"LastName","pc.LastName"},
                {"FirstName","pc.FirstName"},
                {"Phone","pc.Phone"},
                {"PhoneMobile","pc.PhoneMobile"},
                {"PhonePersonal","pc.PhonePersonal"},
                {"PartnerContact.LastName","pc.LastName"},
                {"PartnerContact.FirstName","pc.FirstName"},
                {"Partner.Id","p.Id"},
                {"Partner.FullName","p.FullName"},
            };

            List<string> searchableColumns = new List<string>()
            {
                "pc.FirstName", "pc.Lastname", "pc.Email", "pc.Phone", "pc.PhoneMobile", "pc.PhonePersonal", "pc.Fax",
                "p.FullName", "p.ShortName", "p.CompanySeat",
            };

            List<DbMapParameter> searchParams = new List<DbMapParameter>();
            // The helper appends its search clause to the conditions and adds the values it binds
            // to searchParams, so the same list must go to both the count and the select below.
            strConditions += DBManager.GetWhereStringFromDatatablesRequest(columns, search, searchableColumns, columnDictionary, searchParams);

            // strSelect is passed by ref, so the helper may change the select list; the final
            // query must be built after this call.
            string strOrderBy = DBManager.GetOrderStringFromDatatablesRequest(columns, order, columnDictionary, ref strSelect);

            // The grand total counts every non-deleted contact, with no search and no partner
            // filter, so it can exceed totalMatching.
            recordsTotal = PartnerContactMap.Count(" WHERE Deleted = 0", null);
            // The fragment starts with the alias " pc" so that the joins and conditions, which
            // refer to pc, resolve in the count query.
            totalMatching = PartnerContactMap.Count(" pc" + strJoinTables + strConditions, searchParams);
            // Arguments go length first, then start; for example start 20 and length 10 return the
            // third page of ten rows.
            List<PartnerContact> partnerContacts = PartnerContactMap.SlicedSelectAllCustom(
                strSelect + strFromTables + strJoinTables + strConditions + strOrderBy, searchParams, iDisplayLength, iDisplayStart);

            return partnerContacts;
        }

        public static List<PartnerContact> GetForPartner(int partnerId)
        {
            List<PartnerContact> partnerContacts = FentevoObjectCollection<PartnerContact>.GetByPropertyIfSet("PartnerId", partnerId);
            return partnerContacts;
        }

        /// <summary>
        /// Возвращает найденную запись контакта по номеру телефона (поля телефонов "Phone" и "PhoneMobile"), если найдена одна запись контакта с соответствующим номером:
        /// </summary>
        /// <param name="phoneNumber"></param>
        /// <returns></returns>
        public static PartnerContact GetPartnerContactByPhoneNumber(string phoneNumber)
        {
            List<PartnerContact> phones = FentevoObjectCollection<PartnerContact>.GetByPropertyIfSet("Phone", phoneNumber);
            List<PartnerContact> mobiles = FentevoObjectCollection<PartnerContact>.GetByPropertyIfSet("PhoneMobile", phoneNumber);
            // Union merges both lists and drops items that PartnerContact's equality treats as
            // duplicates. Zero results return null, one result returns that contact, and two or
            // more return null, so an ambiguous number never picks a contact.
            List<PartnerContact> partnerContacts = Enumerable.ToList(Enumerable.Union(phones, mobiles));
            if (partnerContacts.Count == 0) { 
                return null; 
            }
            else if (partnerContacts.Count == 1) { 
                return partnerContacts[0]; 
            }
            else // более 1 найденной записи контакта по номеру телефона
            { 
                return null; 
            }
        }
    }
}
