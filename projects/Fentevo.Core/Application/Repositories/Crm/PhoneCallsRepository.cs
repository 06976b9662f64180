/*
 * Static repository for phone calls, built entirely on PhoneCallMap. It provides lookup by call id
 * within a time window, a paged DataTables grid that joins contacts, partners and users, per-task
 * and per-user listings, and listings of ongoing calls. Save always inserts and Update rewrites an
 * existing row, so the caller picks between them.
 */
using System.Collections.Generic;
using Fentevo.DAL;
using Fentevo.Domain.Crm;
using Fentevo.DomainMaps;
using Fentevo.Domain;
using System;
using Fentevo.FentevoLib.Definitions;
using System.Linq;

namespace Fentevo.Application.Repositories.Crm
{
    /// <summary>
    /// Manages the collection of Fentevo Phone Calls
    /// </summary>
    public class PhoneCallsRepository
    {
        public static int Count()
        {
            // The map receives an empty condition, so the count has no Deleted filter.
            return PhoneCallMap.Count(string.Empty, null);
        }
        public static PhoneCall Get(int id)
        {
            return PhoneCallMap.Select(id);
        }

        /// <summary>
        /// Naloži zapis klica glede na njegov ID in informacijo iz centrale o času njegovega prejema.
        /// </summary>
        /// <param name="callId"></param>
        /// <returns></returns>
        public static PhoneCall GetByCallId(long callId, DateTime callTime)
        {
            // The search window is one day before callTime up to callTime itself. For example,
            // with callTime at 10:00, a call matches if it started ringing after 10:00 on the
            // previous day and no later than 10:00 on that day.
            DateTime  callTimeMinusOneDay = callTime.AddDays(-1);
            DateTime callTimePlusOneDay = callTime.AddDays(1);

            // Matching on CallId alone is not enough, so the ringing-start window narrows the
            // lookup to calls near the reported time.
            string strConditions = "WHERE CallId = :callId"
                + " AND RingingStart > :ringStartMin AND RingingStart <= :callTime";

            List<DbMapParameter> cParams = new List<DbMapParameter>() {
                new DbMapParameter() { Name = "callId", ParamType = System.Data.DbType.Int64, Value = callId },
                new DbMapParameter() { Name = "ringStartMin", ParamType = System.Data.DbType.DateTime, Value = callTimeMinusOneDay}, // Datum iz centrale je datum konca klica, ki se običajno začne dan, mesec ali leto prej
                new DbMapParameter() { Name = "callTime", ParamType = System.Data.DbType.DateTime, Value = callTime},
            };

            return PhoneCallMap.SelectOneWhere(strConditions, cParams);
        }

        public static List<PhoneCall> GetPaged(int iDisplayStart, int iDisplayLength, DataTablesColumn[] columns, DataTablesOrder[] order, DataTablesSearch search, out int recordsTotal, out int totalMatching)
        {
            string strSelect = "SELECT " + PhoneCallMap.SelectPropertiesWithAlias("c");
            string strFromTables = " FROM PhoneCalls c";
            // The joins chain call → contact → partner, plus the calling user. All are LEFT joins,
            // and the WHERE tests only c.Deleted, so calls without a contact or user still appear.
            string strJoinTables = " LEFT JOIN PartnerContacts pc ON pc.Id = c.PartnerContactId";
            strJoinTables += "\n LEFT JOIN Partners p ON p.Id = pc.PartnerId";
            strJoinTables += "\n LEFT JOIN Users u ON u.Id = c.UserId";
            string strConditions = " WHERE c.Deleted = 0";
            // Keys are the column names the DataTables client sends, and values are the aliased
            // SQL columns used for searching and sorting.
            Dictionary<string, string> columnDictionary = new Dictionary<string, string>()
            {
                {"Id","c.Id"},
                {"CallStart","c.CallStart"},
                {"CallType","c.CallType"},
                {"Notes","c.Notes"},
                {"WorkTaskId","c.WorkTaskId"},
                {"PartnerContactNumber","c.PartnerContactNumber"},
                {"PartnerContact.LastName","pc.LastName"},
                {"PartnerContact.FirstName","pc.FirstName"},
                {"Partner.FullName","p.FullName"},
                {"User.LastName","u.Lastname"},
                {"User.FirstName","u.Firstname"},
            };
            List<string> searchableColumns = new List<string>()
            {
                "pc.LastName", "pc.FirstName", "pc.Phone", "pc.PhoneMobile", "pc.PhonePersonal",
                "p.FullName", "p.ShortName", "p.CompanySeat", 
                "c.Notes", "u.Lastname", "u.Firstname"
            };
            List<DbMapParameter> searchParams = new List<DbMapParameter>();
            // Appends the search clause and fills searchParams; the count and the sliced select
            // must share this list.
            strConditions += DBManager.GetWhereStringFromDatatablesRequest(columns, search, searchableColumns, columnDictionary, searchParams);

            // May rewrite strSelect through ref, so the select string is only final after this
            // call.
            string strOrderBy = DBManager.GetOrderStringFromDatatablesRequest(columns, order, columnDictionary, ref strSelect);

            // The total comes from Count() above, so it ignores both the search and the Deleted
            // flag.
            recordsTotal = PhoneCallsRepository.Count(); // Trenutno vseh klicev v bazi
            // The leading " c" supplies the alias that the joins and conditions refer to.
            totalMatching = PhoneCallMap.Count(" c" + strJoinTables + strConditions, searchParams);

            List<PhoneCall> calls = PhoneCallMap.SlicedSelectAllCustom(
                strSelect + strFromTables + strJoinTables + strConditions + strOrderBy, searchParams, iDisplayLength, iDisplayStart);
            // Fills the display name after slicing, with one user lookup per returned row. The
            // null-conditional leaves the name null when no user is found.
            calls.ForEach(call => call.UserLastAndFirstName = UsersRepository.GetUser(call.UserId)?.LastAndFirstName);

            return calls;
        }

        /// <summary>
        /// Časovno obratni getter klicev glede na delovno nalogo. Vključuje tudi tekoče potekajoče klice.
        /// </summary>
        /// <param name="taskId"></param>
        /// <param name="displayLength"></param>
        /// <returns></returns>
        public static List<PhoneCall> GetPagedForWorkTask(int taskId, int displayStart, int displayLength)
        {
            // The condition text carries its own ORDER BY: newest CallStart first, with Id
            // breaking ties so paging stays stable.
            string condition = "WHERE WorkTaskId = " + taskId.ToString() + " ORDER BY CallStart DESC, Id";
            return PhoneCallMap.SlicedSelectAllWhere(condition, null, displayLength, displayStart);
        }

        /// <summary>
        /// Getter, ki dobi vse trenutno tekoče klice prek centrale.
        /// </summary>
        /// <returns></returns>
        public static List<PhoneCall> GetActive()
        {
            // The flag is bound as a parameter, using DbParamChar and DbBoolType so that the
            // boolean's prefix and type suit the database in use.
            string condition = "WHERE Ongoing = " + DBManager.DbParamChar + "isOngoing";
            List<DbMapParameter> dbParams = new List<DbMapParameter>() {
                new DbMapParameter(){ Name = "isOngoing", ParamType = DBManager.DbBoolType, Value = true },
            };
            return PhoneCallMap.SelectAllWhere(condition, dbParams);
        }

        /// <summary>
        /// Getter, ki dohvati klice glede na ID uporabnika kot "telefonista" (klicatelj).
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="ongoingOnly"></param>
        /// <returns></returns>
        public static List<PhoneCall> GetForUser(int userId, bool ongoingOnly)
        {
            // The ongoing branch loads every ongoing call and filters by user in memory. The other
            // branch filters by UserId in SQL and returns the user's calls whether finished or
            // not.
            if (ongoingOnly)
            {
                string condition = "WHERE Ongoing = " + DBManager.DbParamChar + "isOngoing";
                List<DbMapParameter> dbParams = new List<DbMapParameter>() {
                    new DbMapParameter(){ Name = "isOngoing", ParamType = DBManager.DbBoolType, Value = true },
                };
                return PhoneCallMap.SelectAllWhere(condition, dbParams).Where(c => c.UserId == userId).ToList(); 
            }
            else
            {
                string condition = "WHERE UserId = " + userId.ToString();
                return PhoneCallMap.SelectAllWhere(condition, null);
            }
        }

        /// <summary>
        /// Funkcija shrani klic v bazo.
        /// </summary>
        /// <param name="call"></param>
        /// <returns></returns>
        public static int Save(PhoneCall call)
        {
            // Always inserts, even when the call already has an Id; use Update for existing rows.
            return PhoneCallMap.Insert(call);
        }

        /// <summary>
        /// Funkcija posodobi obstoječ zapis klica.
        /// </summary>
        /// <param name="call"></param>
        /// <returns></returns>
        public static int Update(PhoneCall call)
        {
            return PhoneCallMap.Update(call);
        }
    }
}
