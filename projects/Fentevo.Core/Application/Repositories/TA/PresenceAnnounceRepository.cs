/*
 * Loads, filters and stores presence announce records, and works out whether each one may be
 * approved, rejected or cancelled. Date-range queries all go through the list-based
 * GetPresenceAnnounces, which builds a WHERE clause for PresenceAnnounceMap; the single-user and
 * Info overloads only fix its flags or wrap its results in PresenceAnnounceInfo.
 * GetUsersPresenceAnnounces sets the action flags in C# for a user's own announces.
 * GetPendingUsersPresenceAnnounces sets the same kind of flags in SQL for a manager's view and
 * reads the rows by column position. Both of these take the lock date and cancel deadline from
 * TASettings and DateTime.Today on every call.
 */
using Fentevo.Application.TA;
using Fentevo.Application.TA.DataTypes;
using Fentevo.DAL;
using Fentevo.Domain;
using Fentevo.Domain.TA;
using Fentevo.DomainMaps;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Fentevo.Application.Repositories.TA
{
	/// <summary>
	/// Has only static members and keeps no state of its own, so calls can come in any order.
	/// </summary>
	public class PresenceAnnounceRepository
	{
		/// <summary>
		/// Keeps ignored announces and drops pending ones. The single-user GetPresenceAnnounces
		/// below drops both.
		/// </summary>
		public static List<PresenceAnnounceInfo> GetPresenceAnnounceInfos(int userId, DateTime dateFrom, DateTime dateTo)
		{
			List<PresenceAnnounceInfo> list = GetPresenceAnnounceInfos(new List<int> { userId }, dateFrom, dateTo, includePending: false, includeIgnored: true);

			return list;
		}

		public static List<PresenceAnnounceInfo> GetPresenceAnnounceInfos(List<int> userIds, DateTime dateFrom, DateTime dateTo, bool includePending, bool includeIgnored = true)
		{
			List<PresenceAnnounceInfo> list = GetPresenceAnnounces(userIds, dateFrom, dateTo, includePending, includeIgnored)
				.Select(a => new PresenceAnnounceInfo(a)).ToList();

			return list;
		}

		/// <summary>
		/// Unlike the single-user Info overload, this one leaves out announces flagged IgnoreInTA.
		/// </summary>
		public static List<PresenceAnnounce> GetPresenceAnnounces(int userId, DateTime dateFrom, DateTime dateTo)
		{
			List<PresenceAnnounce> list = GetPresenceAnnounces(new List<int> { userId }, dateFrom, dateTo, includePending: false, includeIgnored: false);

			return list;
		}

		/// <summary>
		/// Returns announces that overlap the given days, ordered by start, end, then Id.
		/// </summary>
		public static List<PresenceAnnounce> GetPresenceAnnounces(List<int> userIds, DateTime dateFrom, DateTime dateTo, bool includePending, bool includeIgnored)
		{
			// An empty id list would give "IN ()", which is invalid SQL, so it returns an empty
			// list before any query is built.
			if (userIds.Count == 0)
				return new List<PresenceAnnounce>();

			// A reversed range can match nothing, so it returns before touching the database.
			if (dateFrom > dateTo)
				return new List<PresenceAnnounce>();

			// Pending is the only status that can be added here, so statuses not in this list are
			// never returned.
			List<AnnounceStatus> statuses = new List<AnnounceStatus>
			{
				AnnounceStatus.Accepted,
				AnnounceStatus.Modified,
				AnnounceStatus.CanceledApproved
			};

			if (includePending)
				statuses.Add(AnnounceStatus.Pending);

			// The user ids and status codes are integers written straight into the SQL text. The
			// two dates are sent as parameters.
			string selectClause = string.Join("\n", new string[]
			{
				"WHERE UserId IN (" + string.Join<int>(", ", userIds) + ")",
				"AND DateFrom < " + DBManager.DbParamChar + "dateTo",
				"AND DateTo >= " + DBManager.DbParamChar + "dateFrom",
				"AND Status IN (" + string.Join(", ", statuses.Cast<int>()) + ")",
				includeIgnored ? string.Empty : "AND IgnoreInTA <> 1",
				"ORDER BY DateFrom, DateTo, Id"
			});

			// The end is moved to the start of the next day, and the query uses strict "<", so the
			// whole last day counts. For days D1..D2 this sends D1 and D2+1, and an announce
			// starting late on D2 still matches. Times are cut off both dates first.
			List<DbMapParameter> dbParams = new List<DbMapParameter>
			{
				new DbMapParameter { Name = "dateFrom", ParamType = DBManager.DbDateType, Value = dateFrom.Date },
				new DbMapParameter { Name = "dateTo", ParamType = DBManager.DbDateType, Value = dateTo.Date.AddDays(1) }
			};

			List<PresenceAnnounce> announces = PresenceAnnounceMap.SelectAllWhere(selectClause, dbParams);

			return announces;
		}

		/// <summary>
		/// Loads the user's announces requested within the past year, newest first, and sets the
		/// names and action flags that the map does not fill.
		/// </summary>
		public static List<PresenceAnnounce> GetUsersPresenceAnnounces(User user)
		{
			DateTime today = DateTime.Today;
			// An announce is only approvable if it starts after the editing lock date. If that
			// date is L, DateFrom must be L+1 or later.
			DateTime dateLocked = TASettings.EditingLockMonth.Date.AddDays(1);
			// This is the cancel deadline. With a setting of 3, only announces starting three or
			// more days from today can be cancelled.
			DateTime dateCanceled = today.AddDays(TASettings.PresenceAnnouncesDaysInAdvanceToCancel);
			string selectClause = string.Join("\n", new string[]
			{
				"WHERE UserId = " + DBManager.DbParamChar + "userId",
				"AND DateRequested >= " + DBManager.DbParamChar + "dateRequested",
				"ORDER BY DateFrom DESC, DateTo DESC, Id DESC"
			});

			List<DbMapParameter> dbParams = new List<DbMapParameter>
			{
				new DbMapParameter { Name = "userId", ParamType = DbType.Int32, Value = user.Id },
				new DbMapParameter { Name = "dateRequested", ParamType = DBManager.DbDateType, Value = today.AddYears(-1) }
			};

			List<PresenceAnnounce> announces = PresenceAnnounceMap.SelectAllWhere(selectClause, dbParams);

			// The query joins no user table, so the names are copied from the passed user.
			foreach (PresenceAnnounce announce in announces)
			{
				announce.Firstname = user.Firstname;
				announce.Lastname = user.Lastname;

				// Any status not listed here leaves the three flags as the map loaded them.
				switch (announce.Status)
				{
					case AnnounceStatus.Pending:
					case AnnounceStatus.Modified:
						announce.CanApprove = user.ProcessOwnPresence && (announce.DateFrom >= dateLocked);
						announce.CanReject = user.ProcessOwnPresence;
						announce.CanCancel = announce.DateFrom >= dateCanceled;
						break;

					// An accepted announce can only be cancelled when the setting allows it, and
					// then only before the same deadline.
					case AnnounceStatus.Accepted:
						if (TASettings.PresenceAnnouncesCancelApprovedRequests)
							announce.CanCancel = announce.DateFrom >= dateCanceled;
						break;
				}
			}

			return announces;
		}

		/// <summary>
		/// Builds the manager's list in one SQL statement. It covers announces the manager owns,
		/// requested, is third addressee of, or can see through a department or global right. Every
		/// filter that is null or empty matches all rows.
		/// </summary>
		public static List<PresenceAnnounce> GetPendingUsersPresenceAnnounces(int managerId, int? filterId, string filterUser,
			DateTime? filterDateRequestedFrom, DateTime? filterDateRequestedTo, DateTime? filterDateFrom, DateTime? filterDateTo, string filterType,
			string filterComment, string filterNotes, string filterPUser, string filterRecipients, List<AnnounceStatus> filterActions)
		{
			DateTime today = DateTime.Today;
			DateTime dateLocked = TASettings.EditingLockMonth.Date.AddDays(1);
			DateTime dateCanceled = today.AddDays(TASettings.PresenceAnnouncesDaysInAdvanceToCancel);
			DateTime? dateFrom = filterDateFrom;
			DateTime? dateTo = filterDateTo;
			DateTime? dateRequestedFrom = filterDateRequestedFrom;
			DateTime? dateRequestedTo = filterDateRequestedTo;

			// This check keeps AddDays(1) from going past DateTime.MaxValue, which would throw.
			// The end is moved one day forward so that it is exclusive.
			if ((filterDateTo != null) && (filterDateTo < DateTime.MaxValue.AddDays(-1)))
			{
				dateTo = filterDateTo.Value.AddDays(1);
			}
			if ((filterDateRequestedTo != null) && (filterDateRequestedTo < DateTime.MaxValue.AddDays(-1)))
			{
				dateRequestedTo = filterDateRequestedTo.Value.Date.AddDays(1);
			}
			List<AnnounceStatus> pendingStatuses = new List<AnnounceStatus>
			{
				AnnounceStatus.Pending,
				AnnounceStatus.Modified
			};
			// This is a copy, so adding Accepted for cancelling does not change the approve/reject
			// status list.
			List<AnnounceStatus> cancelStatuses = pendingStatuses.ToList();

			if (TASettings.PresenceAnnouncesCancelApprovedRequests)
				cancelStatuses.Add(AnnounceStatus.Accepted);

			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
				// The SELECT list order must match the ordinals read below. DISTINCT merges the
				// extra rows that appear when both a global (ObjectId 0) and a department right
				// match. In each CASE the first true branch wins, so the date and status checks
				// come before any right check.
				string commandText = string.Join("\n", new string[]
				{
					"SELECT DISTINCT a.Id, a.UserId, u.Firstname, u.Lastname, a.DateFrom, a.DateTo, a.StatisticId, a.AnnounceComment, a.Notes, a.Status, a.DateRequested, a.RequestedBy, ur.Firstname AS RFirstname, ur.Lastname AS RLastname, a.DateProcesed, a.ProcessedBy, up.Firstname AS PFirstname, up.Lastname AS PLastname, a.Recipients, a.IgnoreInTA,",
					"    CASE",
					"        WHEN a.DateFrom < " + DBManager.DbParamChar + "dateLocked THEN 0",
					"        WHEN a.Status NOT IN (" + string.Join(", ", pendingStatuses.Cast<int>()) + ") THEN 0",
					"        WHEN a.UserId = " + DBManager.DbParamChar + "managerId THEN u.ProcessOwnPresence",
					"        WHEN a.ThirdAddresseeId = " + DBManager.DbParamChar + "managerId THEN 1",
					"        WHEN rp.Id IS NOT NULL THEN 1",
					"        ELSE 0",
					"    END AS CanApprove,",
					"    CASE",
					"        WHEN a.Status NOT IN (" + string.Join(", ", pendingStatuses.Cast<int>()) + ") THEN 0",
					"        WHEN a.UserId = " + DBManager.DbParamChar + "managerId THEN u.ProcessOwnPresence",
					"        WHEN a.ThirdAddresseeId = " + DBManager.DbParamChar + "managerId THEN 1",
					"        WHEN rp.Id IS NOT NULL THEN 1",
					"        ELSE 0",
					"    END AS CanReject,",
					"    CASE",
					"        WHEN a.DateFrom < " + DBManager.DbParamChar + "dateCanceled THEN 0",
					"        WHEN a.Status NOT IN (" + string.Join(", ", cancelStatuses.Cast<int>()) + ") THEN 0",
					"        WHEN a.UserId = " + DBManager.DbParamChar + "managerId THEN 1",
					"        WHEN a.RequestedBy = " + DBManager.DbParamChar + "managerId THEN 1",
					"        ELSE 0",
					"    END AS CanCancel",

					"FROM PresenceAnnounces a",
					"JOIN Users u ON u.Deleted = 0 AND u.Id = a.UserId",
					"LEFT JOIN Users ur ON ur.Id = a.RequestedBy",
					"LEFT JOIN Users up ON up.Id = a.ProcessedBy",
					"LEFT JOIN UserRights rr ON rr.Deleted = 0 AND rr.ObjectType = 47" +
						" AND (rr.ObjectId = 0 OR rr.ObjectId = u.DepartmentId)" +
						" AND rr.UserId = " + DBManager.DbParamChar + "managerId",
					"LEFT JOIN UserRights rp ON rp.Deleted = 0 AND rp.ObjectType = 49" +
						" AND (rp.ObjectId = 0 OR rp.ObjectId = u.DepartmentId)" +
						" AND rp.UserId = " + DBManager.DbParamChar + "managerId",
					"LEFT JOIN " + DomainConfig.IQC + "Statistics" + DomainConfig.IQC + " s ON s.Id = a.StatisticId",

					"WHERE (a.UserId = " + DBManager.DbParamChar + "managerId" +
						" OR a.RequestedBy = " + DBManager.DbParamChar + "managerId" +
						" OR a.ThirdAddresseeId = " + DBManager.DbParamChar + "managerId" +
						" OR rr.Id IS NOT NULL)",
					"AND (a.Id = " + DBManager.DbParamChar + "id OR " + DBManager.DbParamChar + "id IS NULL)",
					"AND (u.Firstname LIKE " + DBManager.DbParamChar + "firstname" +
						" OR u.Lastname LIKE " + DBManager.DbParamChar + "firstname" +
						" OR u.Firstname LIKE " + DBManager.DbParamChar + "lastname" +
						" OR u.Lastname LIKE " + DBManager.DbParamChar + "lastname)",
					"AND (up.Firstname LIKE " + DBManager.DbParamChar + "pFirstname" +
						" OR up.Lastname LIKE " + DBManager.DbParamChar + "pFirstname" +
						" OR up.Firstname LIKE " + DBManager.DbParamChar + "pLastname" +
						" OR up.Lastname LIKE " + DBManager.DbParamChar + "pLastname" +
						" OR (up.Firstname IS NULL AND " + DBManager.DbParamChar + "pFirstname = '%%')" +
						" OR (up.Lastname IS NULL AND " + DBManager.DbParamChar + "pLastname = '%%'))",
					"AND (a.DateRequested >= " + DBManager.DbParamChar + "dateRequestedFrom OR " + DBManager.DbParamChar + "dateRequestedFrom IS NULL)",
					"AND (a.DateRequested < " + DBManager.DbParamChar + "dateRequestedTo OR " + DBManager.DbParamChar + "dateRequestedTo IS NULL)",
					"AND (a.DateFrom >= " + DBManager.DbParamChar + "dateFrom OR a.DateTo >= " + DBManager.DbParamChar + "dateFrom OR " + DBManager.DbParamChar + "dateFrom IS NULL)",
					"AND (a.DateFrom < " + DBManager.DbParamChar + "dateTo OR a.DateTo < " + DBManager.DbParamChar + "dateTo OR " + DBManager.DbParamChar + "dateTo IS NULL)",
					"AND (s.Name LIKE " + DBManager.DbParamChar + "type OR (s.Name IS NULL AND " + DBManager.DbParamChar + "type = '%%') OR s.Description LIKE " + DBManager.DbParamChar + "type OR (s.Description IS NULL AND " + DBManager.DbParamChar + "type = '%%'))",
					"AND (a.AnnounceComment LIKE " + DBManager.DbParamChar + "par_comment OR (a.AnnounceComment IS NULL AND " + DBManager.DbParamChar + "par_comment = '%%'))",
					"AND (a.Notes LIKE " + DBManager.DbParamChar + "notes OR (a.Notes IS NULL AND " + DBManager.DbParamChar + "notes = '%%'))",
					"AND (a.Recipients LIKE " + DBManager.DbParamChar + "recipients OR (a.Recipients IS NULL AND " + DBManager.DbParamChar + "recipients = '%%'))",
					(filterActions?.Count > 0) ? "AND a.Status IN (" + string.Join(", ", filterActions.Cast<int>()) + ")" : string.Empty,
					"ORDER BY ur.Lastname, ur.Firstname, a.DateFrom, a.DateTo"
				});
				// The query text is passed through PrepareWhereClause before it is set on the
				// command.
				command.CommandText = DBManager.dbHelper.PrepareWhereClause(commandText);
				command.AddParameter("managerId", DbType.Int32, managerId);
				command.AddParameter("id", DbType.Int32, filterId);
				// Splitting with a null separator splits on whitespace. For "Ann Lee", firstname
				// is "%Ann%" and lastname is "%Lee%", and each is tested against both name
				// columns, so word order does not matter. One word fills both parameters, and an
				// empty filter gives "%%".
				command.AddParameter("firstname", DbType.String, "%" + ((filterUser ?? string.Empty).Split((char[])null).FirstOrDefault() ?? string.Empty) + "%");
				command.AddParameter("lastname", DbType.String, "%" + ((filterUser ?? string.Empty).Split((char[])null).LastOrDefault() ?? string.Empty) + "%");
				// Unprocessed announces have no processed-by user. With an empty filter the "=
				// '%%'" branches let them through, while any filter text leaves them out.
				command.AddParameter("pFirstname", DbType.String, "%" + ((filterPUser ?? string.Empty).Split((char[])null).FirstOrDefault() ?? string.Empty) + "%");
				command.AddParameter("pLastname", DbType.String, "%" + ((filterPUser ?? string.Empty).Split((char[])null).LastOrDefault() ?? string.Empty) + "%");
				command.AddParameter("dateLocked", DBManager.DbDateType, dateLocked);
				command.AddParameter("dateCanceled", DBManager.DbDateType, dateCanceled);
				command.AddParameter("dateRequestedFrom", DBManager.DbDateType, dateRequestedFrom);
				command.AddParameter("dateRequestedTo", DBManager.DbDateType, dateRequestedTo);
				command.AddParameter("dateFrom", DBManager.DbDateType, dateFrom);
				command.AddParameter("dateTo", DBManager.DbDateType, dateTo);
				command.AddParameter("type", DbType.String, "%" + (filterType ?? string.Empty) + "%");
				command.AddParameter("par_comment", DbType.String, "%" + (filterComment ?? string.Empty) + "%");
				command.AddParameter("notes", DbType.String, "%" + (filterNotes ?? string.Empty) + "%");
				command.AddParameter("recipients", DbType.String, "%" + (filterRecipients ?? string.Empty) + "%");

				// Rows are read in a loop, so an empty result returns an empty list.
				using (System.Data.Common.DbDataReader reader = command.ExecuteReader())
				{
					List<PresenceAnnounce> announces = new List<PresenceAnnounce>();

					while (reader.HasRows && reader.Read())
					{
						// Columns are read by position and must follow the SELECT order above. A
						// NULL becomes 0, an empty string or DateTime.MinValue.
						int id = reader.IsDBNull(0) ? 0 : reader.GetInt32(0);
						int userId = reader.IsDBNull(1) ? 0 : reader.GetInt32(1);
						string firstName = reader.IsDBNull(2) ? string.Empty : reader.GetString(2);
						string lastName = reader.IsDBNull(3) ? string.Empty : reader.GetString(3);
						DateTime dateF = reader.IsDBNull(4) ? DateTime.MinValue : reader.GetDateTime(4);
						DateTime dateT = reader.IsDBNull(5) ? DateTime.MinValue : reader.GetDateTime(5);
						int statisticId = reader.IsDBNull(6) ? 0 : reader.GetInt32(6);
						string comment = reader.IsDBNull(7) ? string.Empty : reader.GetString(7);
						string notes = reader.IsDBNull(8) ? string.Empty : reader.GetString(8);
						AnnounceStatus status = (AnnounceStatus)(reader.IsDBNull(9) ? 0 : reader.GetInt32(9));
						DateTime dateRequested = reader.IsDBNull(10) ? DateTime.MinValue : reader.GetDateTime(10);
						int requestedBy = reader.IsDBNull(11) ? 0 : reader.GetInt32(11);
						string rFirstName = reader.IsDBNull(12) ? string.Empty : reader.GetString(12);
						string rLastName = reader.IsDBNull(13) ? string.Empty : reader.GetString(13);
						DateTime dateProcesed = reader.IsDBNull(14) ? DateTime.MinValue : reader.GetDateTime(14);
						int processedBy = reader.IsDBNull(15) ? 0 : reader.GetInt32(15);
						string pFirstName = reader.IsDBNull(16) ? string.Empty : reader.GetString(16);
						string pLastName = reader.IsDBNull(17) ? string.Empty : reader.GetString(17);
						string recipients = reader.IsDBNull(18) ? string.Empty : reader.GetString(18);
						// Convert.ToBoolean takes both the integer results of CASE and a boolean
						// column value, and any non-zero number counts as true.
						bool ignoreInTA = !reader.IsDBNull(19) && Convert.ToBoolean(reader.GetValue(19));
						bool canApprove = !reader.IsDBNull(20) && Convert.ToBoolean(reader.GetValue(20));
						bool canReject = !reader.IsDBNull(21) && Convert.ToBoolean(reader.GetValue(21));
						bool canCancel = !reader.IsDBNull(22) && Convert.ToBoolean(reader.GetValue(22));

						announces.Add(new PresenceAnnounce
						{
							Id = id,
							UserId = userId,
							Firstname = firstName,
							Lastname = lastName,
							DateFrom = dateF,
							DateTo = dateT,
							StatisticId = statisticId,
							AnnounceComment = comment,
							Notes = notes,
							Status = status,
							DateRequested = dateRequested,
							RequestedBy = requestedBy,
							RFirstname = rFirstName,
							RLastname = rLastName,
							DateProcesed = dateProcesed,
							ProcessedBy = processedBy,
							PFirstname = pFirstName,
							PLastname = pLastName,
							Recipients = recipients,
							IgnoreInTA = ignoreInTA,
							CanApprove = canApprove,
							CanReject = canReject,
							CanCancel = canCancel
						});
					}

					return announces;
				}
			}
		}

		/// <summary>
		/// Hands the lookup of one announce by id straight to PresenceAnnounceMap.
		/// </summary>
		public static PresenceAnnounce Select(int id)
		{
			return PresenceAnnounceMap.Select(id);
		}

		/// <summary>
		/// Returns whatever integer PresenceAnnounceMap.Insert returns.
		/// </summary>
		public static int Insert(PresenceAnnounce presenceAnnounce)
		{
			return PresenceAnnounceMap.Insert(presenceAnnounce);
		}

		/// <summary>
		/// Returns whatever integer PresenceAnnounceMap.Update returns.
		/// </summary>
		public static int Update(PresenceAnnounce presenceAnnounce)
		{
			return PresenceAnnounceMap.Update(presenceAnnounce);
		}
	}
}
