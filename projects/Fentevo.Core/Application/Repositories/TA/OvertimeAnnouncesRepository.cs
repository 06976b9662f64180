/*
 * Reads and writes overtime announcement records, and for each record it works out which actions
 * (approve, reject, cancel) the viewer may take. The list queries all narrow to the shared
 * GetOvertimeAnnounces overload, which filters by status, the ignore flag and the used flag, and
 * binds the date range as whole-day parameters. GetUsersOvertimeAnnounces and
 * GetPendingOvertimeAnnounces both read TASettings to set the Can* flags: the editing lock month,
 * the days of notice needed to cancel, and whether approved requests may be cancelled. Each
 * applies its own rules. Select, Insert and Update pass straight through to OvertimeAnnounceMap.
 */
using Fentevo.DAL;
using Fentevo.Domain;
using Fentevo.Domain.TA;
using Fentevo.DomainMaps;
using Fentevo.Application.TA.DataTypes;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Fentevo.Application.TA;

namespace Fentevo.Application.Repositories.TA
{
	/// <summary>
	/// Holds no state; every member is static, so calls can be made in any order.
	/// </summary>
	public class OvertimeAnnouncesRepository
	{
		/// <summary>
		/// Takes one user, leaves out pending records and keeps ignored ones; used records are kept
		/// because the overload below always passes includeUsed as true.
		/// </summary>
		public static List<OvertimeAnnounceInfo> GetOvertimeAnnounceInfos(int userId, DateTime dateFrom, DateTime dateTo)
		{
			return GetOvertimeAnnounceInfos(new List<int> { userId }, dateFrom, dateTo, false, true);
		}

		/// <summary>
		/// Wraps each record in an OvertimeAnnounceInfo; the used flag is fixed to true here, so
		/// only pending and ignored records can be filtered out.
		/// </summary>
		public static List<OvertimeAnnounceInfo> GetOvertimeAnnounceInfos(List<int> userIds, DateTime dateFrom, DateTime dateTo, bool includePending, bool includeIgnored)
		{
			return GetOvertimeAnnounces(userIds, dateFrom, dateTo, includePending, includeIgnored, true).Select(p => new OvertimeAnnounceInfo(p)).ToList();
		}

		/// <summary>
		/// Takes one user and leaves out both pending and ignored records; only the used filter is
		/// left to the caller.
		/// </summary>
		public static List<OvertimeAnnounce> GetOvertimeAnnounces(int userId, DateTime dateFrom, DateTime dateTo, bool includeUsed)
		{
			return GetOvertimeAnnounces(new List<int> { userId }, dateFrom, dateTo, false, false, includeUsed);
		}

		/// <summary>
		/// Returns records whose time span overlaps the given days, ordered by start, end and id.
		/// </summary>
		public static List<OvertimeAnnounce> GetOvertimeAnnounces(List<int> userIds, DateTime dateFrom, DateTime dateTo, bool includePending, bool includeIgnored = true, bool includeUsed = true)
		{
			// An empty id list or a reversed range returns an empty list at once, without building
			// or running a query.
			if ((userIds.Count == 0) || (dateFrom > dateTo))
			{
				return new List<OvertimeAnnounce>();
			}

			// Approved and the two approved-then-changed statuses are always included; Pending is
			// added only on request.
			List<AnnounceStatus> statuses = new List<AnnounceStatus>
			{
				AnnounceStatus.Approved,
				AnnounceStatus.RejectedApproved,
				AnnounceStatus.CancelledApproved,
			};
			if (includePending)
			{
				statuses.Add(AnnounceStatus.Pending);
			}

			// User ids and status values are written into the SQL as integers, while the dates are
			// bound as parameters. Each disabled flag filter becomes an empty line, which leaves
			// the clause valid. The overlap test is FromTime < end and ToTime > start.
			string query = string.Join("\n",
				"WHERE UserId IN (" + string.Join(", ", userIds) + ")",
				"AND FromTime < " + DBManager.DbParamChar + "dateTo",
				"AND ToTime > " + DBManager.DbParamChar + "dateFrom",
				"AND Status IN (" + string.Join(", ", statuses.Cast<int>()) + ")",
				includeIgnored ? string.Empty : "AND IgnoreInTA <> 1",
				includeUsed ? string.Empty : "AND Used <> 1",
				"ORDER BY FromTime, ToTime, Id");

			List<DbMapParameter> parameters = new List<DbMapParameter>
			{
				new DbMapParameter
				{
					// The start is cut back to midnight and the end moves to the next midnight, so
					// the whole last day counts. For example, dateFrom = dateTo = day D matches
					// any record that overlaps D 00:00 to D+1 00:00.
					Name = "dateFrom",
					ParamType = DBManager.DbDateType,
					Value = dateFrom.Date,
				},
				new DbMapParameter
				{
					Name = "dateTo",
					ParamType = DBManager.DbDateType,
					Value = dateTo.Date.AddDays(1),
				},
			};

			var result = OvertimeAnnounceMap.SelectAllWhere(query, parameters);
			return result;
		}

		/// <summary>
		/// Loads this user's records that start from one month before today onward, newest first,
		/// skipping status -2. It then fills in names and the allowed actions for the user viewing
		/// their own requests.
		/// </summary>
		public static List<OvertimeAnnounce> GetUsersOvertimeAnnounces(User user)
		{
			DateTime now = DateTime.Today;
			// The first day after the lock month date; pending records that start earlier can't be
			// approved.
			DateTime firstLockDate = TASettings.EditingLockMonth.Date.AddDays(1);
			// Cancelling needs notice: with the setting at 3, a record must start at least three
			// days after today.
			DateTime firstAllowedDateToCancel = now.AddDays(TASettings.OvertimeAnnouncesDaysInAdvanceToCancel);

			string query = string.Join("\n",
				"WHERE UserId = " + DBManager.DbParamChar + "userId",
				"AND FromTime >= " + DBManager.DbParamChar + "fromTime",
				"AND Status != -2",
				"ORDER BY FromTime DESC, ToTime DESC, Id DESC");

			var parameters = new List<DbMapParameter>
			{
				new DbMapParameter { Name = "userId", ParamType = DbType.Int32, Value = user.Id },
				new DbMapParameter { Name = "fromTime", ParamType = DBManager.DbDateType, Value = now.AddMonths(-1) },
			};

			// When the lock date is today, the reference time moves forward a day before the lock
			// check. Only the out value firstAllowedDate is used from that call, as a second
			// cutoff below.
			DateTime now2 = DateTime.Now;
			if (TASettings.EditingLockMonth.Date == now2.Date)
			{
				now2 = now2.AddDays(1);
			}
			TAUtils.IsEditingLocked(user.Id, TASettings.EditingLockMonth, now2, out DateTime firstAllowedDate);

			var result = OvertimeAnnounceMap.SelectAllWhere(query, parameters);
			// sets the state of further allowed actions
			foreach (var p in result)
			{
				p.Firstname = user.Firstname;
				p.Lastname = user.Lastname;
				// Looks up one user per record and takes RequestedBy.Value, so every loaded record
				// is expected to have a requester.
				User requestedUser = UsersRepository.GetUser(p.RequestedBy.Value);
				p.RequestedFirstname = requestedUser.Firstname;
				p.RequestedLastname = requestedUser.Lastname;

				// Only Pending and Approved records get flags here; other statuses keep whatever
				// values the map produced.
				switch (p.Status)
				{
					case AnnounceStatus.Pending:
						// A pending record can be approved only if it starts on or after
						// firstLockDate and not before firstAllowedDate. It can always be
						// rejected. Only its requester can cancel it, and only with enough notice.
						p.CanApprove = p.FromTime.Date >= firstLockDate.Date;
						p.CanReject = true;
						p.CanCancel = (user.Id == p.RequestedBy) && (p.FromTime.Date >= firstAllowedDateToCancel.Date);
						if (p.FromTime.Date < firstAllowedDate.Date)
						{
							p.CanApprove = false;
						}
						break;

					case AnnounceStatus.Approved:
						// Approved records can be cancelled only when the setting allows it; both
						// flags are then cleared for records that start before firstAllowedDate.
						if (TASettings.OvertimeAnnouncesCancelApprovedRequests)
						{
							p.CanCancel = (user.Id == p.RequestedBy) && (p.FromTime.Date >= firstAllowedDateToCancel.Date);
						}
						if (p.FromTime.Date < firstAllowedDate.Date)
						{
							p.CanApprove = false;
							p.CanCancel = false;
						}
						break;
				}
			}

			return result;
		}

		/// <summary>
		/// Lists records the manager may see: their own, those they requested, or those covered by
		/// a matching UserRights row. Every other filter is optional, because a null value or an
		/// empty '%%' pattern matches all rows. Statuses are limited only when filterActions has
		/// entries.
		/// </summary>
		public static List<OvertimeAnnounce> GetPendingOvertimeAnnounces(int managerId, int? filterId, string filterUser, DateTime? filterDateRequested, DateTime? filterDateFrom, DateTime? filterDateTo, int? filterTimeFrom, int? filterTimeTo, int? filterDuration, string filterType, string filterRequestedComment, string filterProcessedComment, string filterNotes, string filterAnnouncedBy, string filterRecipients, List<AnnounceStatus> filterActions)
		{
			// The date window covers the single day from filterDateFrom to the next midnight. A
			// record matches if its start or end is on or after that day and its start or end is
			// before the next day.
			DateTime? filterDateTo2 = null;
			if (filterDateFrom.HasValue)
			{
				filterDateTo2 = filterDateFrom.Value.AddDays(1.0);
			}
			// The requested-at filter works the same way: one calendar day, starting at
			// filterDateRequested.
			DateTime? filterDateRequestedTo = null;
			if (filterDateRequested.HasValue)
			{
				filterDateRequestedTo = filterDateRequested.Value.AddDays(1.0);
			}
			using (FentevoCommand cmd = DBManager.dbHelper.CreateCommand())
			{
				// The rights join accepts the manager's undeleted rights of either overtime object
				// type for all departments (ObjectId 0) or for the user's own department. DISTINCT
				// removes the duplicate rows that several matching rights would produce. Columns
				// that may be NULL match only when their filter pattern is '%%'.
				cmd.CommandText = DBManager.dbHelper.PrepareWhereClause(string.Join("\n", "SELECT DISTINCT p.Id, p.UserId, u.Firstname, u.Lastname, p.FromTime, p.ToTime, p.KeyCode, p.RequestedComment, p.ProcessedComment ,p.Status, p.RequestedAt, p.RequestedBy, ur.Firstname AS RFirstname, ur.Lastname AS RLastname, p.ProcessedAt, p.ProcessedBy, up.Firstname AS PFirstname, up.Lastname AS PLastname, p.RequestedRecipients, p.Duration, u.ProcessOwnOvertimes, p.IgnoreInTA", "FROM OvertimeAnnounces p", "JOIN Users u ON u.Deleted = 0 AND u.Id = p.UserId", "LEFT JOIN Users ur ON ur.Id = p.RequestedBy", "LEFT JOIN Users up ON up.Id = p.ProcessedBy", "LEFT JOIN UserRights rr ON rr.Deleted = 0", "AND rr.UserId = " + DBManager.DbParamChar + "managerId", "AND rr.ObjectType IN (" + AdminRight.ObjectTypeEnum.OvertimeAnnounces.ToString("d") + ", " + AdminRight.ObjectTypeEnum.OvertimeAnnouncesProcessing.ToString("d") + ")", "AND rr.ObjectId IN (0, u.DepartmentId)", "LEFT JOIN KeypadButtons b ON b.KeyCode = p.KeyCode", string.Concat("WHERE (p.UserId = ", DBManager.DbParamChar.ToString(), "managerId OR p.RequestedBy = ", DBManager.DbParamChar.ToString(), "managerId OR rr.Id IS NOT NULL)"), string.Concat("AND (p.id = ", DBManager.DbParamChar.ToString(), "id OR ", DBManager.DbParamChar.ToString(), "id IS NULL)"), string.Concat("AND (u.Firstname LIKE ", DBManager.DbParamChar.ToString(), "firstname OR u.Lastname LIKE ", DBManager.DbParamChar.ToString(), "firstname OR u.Firstname LIKE ", DBManager.DbParamChar.ToString(), "lastname OR u.Lastname LIKE ", DBManager.DbParamChar.ToString(), "lastname)"), string.Concat("AND (ur.Firstname LIKE ", DBManager.DbParamChar.ToString(), "rFirstname OR ur.Lastname LIKE ", DBManager.DbParamChar.ToString(), "rFirstname OR ur.Firstname LIKE ", DBManager.DbParamChar.ToString(), "rLastname OR ur.Lastname LIKE ", DBManager.DbParamChar.ToString(), "rLastname OR (ur.Firstname IS NULL AND ", DBManager.DbParamChar.ToString(), "rFirstname = '%%') OR (ur.Lastname IS NULL AND ", DBManager.DbParamChar.ToString(), "rLastname = '%%'))"), string.Concat("AND (p.RequestedAt >= ", DBManager.DbParamChar.ToString(), "dateRequestedFrom OR ", DBManager.DbParamChar.ToString(), "dateRequestedFrom IS NULL)"), string.Concat("AND (p.RequestedAt < ", DBManager.DbParamChar.ToString(), "dateRequestedTo OR ", DBManager.DbParamChar.ToString(), "dateRequestedTo IS NULL)"), string.Concat("AND (p.FromTime >= ", DBManager.DbParamChar.ToString(), "dateFrom OR p.ToTime >= ", DBManager.DbParamChar.ToString(), "dateFrom OR ", DBManager.DbParamChar.ToString(), "dateFrom IS NULL)"), string.Concat("AND (p.FromTime < ", DBManager.DbParamChar.ToString(), "dateTo OR p.ToTime < ", DBManager.DbParamChar.ToString(), "dateTo OR ", DBManager.DbParamChar.ToString(), "dateTo IS NULL)"), string.Concat("AND (p.Duration >= ", DBManager.DbParamChar.ToString(), "maxDuration OR ", DBManager.DbParamChar.ToString(), "maxDuration IS NULL)"), string.Concat("AND (b.KeyCode LIKE ", DBManager.DbParamChar.ToString(), "type OR b.ButtonText LIKE ", DBManager.DbParamChar.ToString(), "type OR (b.ButtonText IS NULL AND ", DBManager.DbParamChar.ToString(), "type = '%%'))"), string.Concat("AND (p.RequestedComment LIKE ", DBManager.DbParamChar.ToString(), "requestedCommentFilter OR (p.RequestedComment IS NULL AND ", DBManager.DbParamChar.ToString(), "requestedCommentFilter = '%%'))"), string.Concat("AND (p.ProcessedComment LIKE ", DBManager.DbParamChar.ToString(), "processedCommentFilter OR (p.ProcessedComment IS NULL AND ", DBManager.DbParamChar.ToString(), "processedCommentFilter = '%%'))"), string.Concat("AND (p.RequestedRecipients LIKE ", DBManager.DbParamChar.ToString(), "recipients OR (p.RequestedRecipients IS NULL AND ", DBManager.DbParamChar.ToString(), "recipients = '%%'))"), (filterActions?.Count > 0) ? ("AND p.Status IN (" + string.Join(", ", filterActions.Cast<int>()) + ")") : string.Empty, "ORDER BY ur.Firstname, ur.Lastname, p.FromTime, p.ToTime"));
				cmd.AddParameter("managerId", DbType.Int32, managerId);
				cmd.AddParameter("id", DbType.Int32, filterId);
				// The user filter is split on whitespace, and its first and last words match
				// either name column. For example, "x y" gives "%x%" and "%y%", while a single
				// word is used for both.
				cmd.AddParameter("firstname", DbType.String, "%" + (filterUser ?? string.Empty).Split().FirstOrDefault() + "%");
				cmd.AddParameter("lastname", DbType.String, "%" + (filterUser ?? string.Empty).Split().LastOrDefault() + "%");
				cmd.AddParameter("rFirstname", DbType.String, "%" + (filterAnnouncedBy ?? string.Empty).Split().FirstOrDefault() + "%");
				cmd.AddParameter("rLastname", DbType.String, "%" + (filterAnnouncedBy ?? string.Empty).Split().LastOrDefault() + "%");
				cmd.AddParameter("dateRequestedFrom", DBManager.DbDateType, filterDateRequested);
				cmd.AddParameter("dateRequestedTo", DBManager.DbDateType, filterDateRequestedTo);
				cmd.AddParameter("dateFrom", DBManager.DbDateType, filterDateFrom);
				cmd.AddParameter("dateTo", DBManager.DbDateType, filterDateTo2);
				// The type text is matched against both the keypad key code and the button text.
				cmd.AddParameter("type", DbType.String, "%" + (filterType ?? string.Empty) + "%");
				cmd.AddParameter("requestedCommentFilter", DbType.String, "%" + (filterRequestedComment ?? string.Empty) + "%");
				cmd.AddParameter("processedCommentFilter", DbType.String, "%" + (filterProcessedComment ?? string.Empty) + "%");
				cmd.AddParameter("recipients", DbType.String, "%" + (filterRecipients ?? string.Empty) + "%");
				// Despite its name, this acts as a lower bound: rows pass only when Duration is at
				// least filterDuration.
				cmd.AddParameter("maxDuration", DbType.Int32, filterDuration);
				using (var reader = cmd.ExecuteReader())
				{
					List<OvertimeAnnounce> list = new List<OvertimeAnnounce>();
					while (reader.HasRows && reader.Read())
					{
						// These ordinals must follow the SELECT column order. NULLs become 0 (null
						// for the requesting and processing users), an empty string or default(DateTime).
						int id = reader.IsDBNull(0) ? 0 : reader.GetInt32(0);
						int userId = reader.IsDBNull(1) ? 0 : reader.GetInt32(1);
						string firstname = reader.IsDBNull(2) ? string.Empty : reader.GetString(2);
						string lastname = reader.IsDBNull(3) ? string.Empty : reader.GetString(3);
						DateTime timeFromDate = reader.IsDBNull(4) ? default(DateTime) : reader.GetDateTime(4);
						DateTime timeToDate = reader.IsDBNull(5) ? default(DateTime) : reader.GetDateTime(5);
						int keyCode = reader.IsDBNull(6) ? 0 : reader.GetInt32(6);
						string requestedComment = reader.IsDBNull(7) ? string.Empty : reader.GetString(7);
						string processedComment = reader.IsDBNull(8) ? string.Empty : reader.GetString(8);
						AnnounceStatus status = (AnnounceStatus)(reader.IsDBNull(9) ? 0 : reader.GetInt32(9));
						DateTime requestedAt = reader.IsDBNull(10) ? default(DateTime) : reader.GetDateTime(10);
						int? requestedBy = reader.IsDBNull(11) ? (int?)null : reader.GetInt32(11);
						string requestedFirstname = reader.IsDBNull(12) ? string.Empty : reader.GetString(12);
						string requestedLastname = reader.IsDBNull(13) ? string.Empty : reader.GetString(13);
						DateTime processedAt = reader.IsDBNull(14) ? default(DateTime) : reader.GetDateTime(14);
						int? processedBy = reader.IsDBNull(15) ? (int?)null : reader.GetInt32(15);
						string processedFirstname = reader.IsDBNull(16) ? string.Empty : reader.GetString(16);
						string processedLastname = reader.IsDBNull(17) ? string.Empty : reader.GetString(17);
						string recipients = reader.IsDBNull(18) ? string.Empty : reader.GetString(18);
						int duration = reader.IsDBNull(19) ? 0 : reader.GetInt32(19);
						// Convert.ToBoolean accepts both bit and numeric column values; NULL is
						// read as false.
						bool processOwnOvertimes = !reader.IsDBNull(20) && Convert.ToBoolean(reader.GetValue(20));
						bool ignoreInTA = !reader.IsDBNull(21) && Convert.ToBoolean(reader.GetValue(21));
						bool canCancel = false;
						bool canApprove = false;
						bool canReject = false;
						// Reject and approve apply only to pending records, and only when the
						// viewer is the owner or is the requester while the owner may process
						// their own overtimes. Approve also needs a start date after the lock
						// month date, which matches the firstLockDate test used above.
						if ((userId == managerId || (requestedBy == managerId && processOwnOvertimes)) && status == AnnounceStatus.Pending)
						{
							canReject = true;
							if (timeFromDate.Date > TASettings.EditingLockMonth.Date)
							{
								canApprove = true;
							}
						}
						// Only the requester can cancel, and only when the start is at least the
						// configured number of days from today. Pending records always qualify.
						// Approved records qualify only when the setting allows it and the start
						// is after the lock month date.
						if (requestedBy == managerId && timeFromDate >= DateTime.Today.AddDays(TASettings.OvertimeAnnouncesDaysInAdvanceToCancel))
						{
							switch (status)
							{
								case AnnounceStatus.Pending:
								case AnnounceStatus.Approved when (TASettings.OvertimeAnnouncesCancelApprovedRequests && timeFromDate.Date > TASettings.EditingLockMonth.Date):
									canCancel = true;
									break;
								default:
									canCancel = false;
									break;
							}
						}
						// The flags computed above go straight into the entity; nothing else
						// changes them afterward.
						list.Add(new OvertimeAnnounce
						{
							Id = id,
							UserId = userId,
							Firstname = firstname,
							Lastname = lastname,
							Duration = duration,
							FromTime = timeFromDate,
							ToTime = timeToDate,
							KeyCode = keyCode,
							RequestedComment = requestedComment,
							ProcessedComment = processedComment,
							Status = status,
							RequestedAt = requestedAt,
							RequestedBy = requestedBy,
							RequestedFirstname = requestedFirstname,
							RequestedLastname = requestedLastname,
							ProcessedAt = processedAt,
							ProcessedBy = processedBy,
							ProcessedFirstname = processedFirstname,
							ProcessedLastname = processedLastname,
							RequestedRecipients = recipients,
							IgnoreInTA = ignoreInTA,
							CanApprove = canApprove,
							CanReject = canReject,
							CanCancel = canCancel
						});
					}
					return list;
				}
			}
		}

		/// <summary>
		/// Passes straight through to the map; no action flags or names are filled in.
		/// </summary>
		public static OvertimeAnnounce Select(int id)
		{
			return OvertimeAnnounceMap.Select(id);
		}

		/// <summary>
		/// Returns the map's integer result unchanged.
		/// </summary>
		public static int Insert(OvertimeAnnounce overtimeAnnounce)
		{
			return OvertimeAnnounceMap.Insert(overtimeAnnounce);
		}

		/// <summary>
		/// Returns the map's integer result unchanged.
		/// </summary>
		public static int Update(OvertimeAnnounce overtimeAnnounce)
		{
			return OvertimeAnnounceMap.Update(overtimeAnnounce);
		}
	}
}
