/*
 * Reads, creates and changes time-attendance corrections, each a header row with a list of detail
 * rows, and applies or reverts their effect on hardware events. The two read methods run one query
 * for the headers and a second query with the same FROM/WHERE text for their details, then attach
 * each detail to its header through a dictionary keyed by correction Id. Both fill the CanApprove,
 * CanReject and CanCancel flags: GetTaCorrections computes them in C# for one user, and
 * GetPendingTaCorrections computes them in SQL for a manager. Approve and Cancel first save the
 * new status, then walk the details in event-time order to insert, delete or ignore hardware
 * events, so the detail rows keep the links that let a cancel undo an approval.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using Fentevo.DAL;
using Fentevo.Domain;
using Fentevo.Domain.TA;
using Fentevo.DomainMaps;
using Fentevo.FentevoLib.Logger;
using Fentevo.Application.TA.DataTypes;

namespace Fentevo.Application.Repositories.TA;

public class TaCorrectionsRepository
{
    /// <summary>
    /// Shared by all calls; used to log a correction whose processor Id matches no user.
    /// </summary>
    private static IMessageLog log = MessageLogFactory.GetMessageLogger();

    /// <summary>
    /// Only approved corrections are returned, each wrapped as a TaCorrectionInfo, in the StartDay
    /// and Id order of GetTaCorrections.
    /// </summary>
    public static List<TaCorrectionInfo> GetTaCorrectionInfos(int userId, DateTime dateFrom, DateTime dateTo)
    {
        return GetTaCorrections(userId, dateFrom, dateTo, AnnounceStatus.Approved)
            .Select(tac => new TaCorrectionInfo(tac))
            .ToList();
    }

    /// <summary>
    /// An empty or null statuses array means no status filter; an unknown user or a reversed date
    /// range returns an empty list without querying.
    /// </summary>
    public static List<TaCorrection> GetTaCorrections(int userId, DateTime dateFrom, DateTime dateTo,
        params AnnounceStatus[] statuses)
    {
        User user = UsersRepository.GetUser(userId);
        if (user == null) return new List<TaCorrection>();
        if (dateFrom > dateTo) return new List<TaCorrection>();

        // The upper bound is exclusive and uses the day after dateTo, so a dateTo of the 5th at
        // 14:00 becomes the 6th at midnight and the whole 5th is included; dateFrom is cut to
        // midnight the same way.
        string dbFilters = string.Join("\n", new string[]
        {
            "FROM TaCorrections c",
            "JOIN TaCorrectionDetails cd",
            "    ON cd.TaCorrectionId = c.Id",
            "WHERE c.UserId = " + DBManager.DbParamChar + "userId",
            "AND c.StartDay >= " + DBManager.DbParamChar + "dateFrom",
            "AND c.StartDay < " + DBManager.DbParamChar + "dateTo",
        });

        // Appended to the shared filter text before either query is built, so headers and details
        // are both limited to these statuses.
        if (statuses?.Length > 0)
            dbFilters += "\nAND c.Status IN (" + string.Join(", ", statuses.Cast<int>()) + ")";

        List<DbMapParameter> parameters = new List<DbMapParameter>
        {
            new DbMapParameter() { Name = "userId", ParamType = DbType.Int32, Value = user.Id },
            new DbMapParameter() { Name = "dateFrom", ParamType = DBManager.DbDateType, Value = dateFrom.Date },
            new DbMapParameter() { Name = "dateTo", ParamType = DBManager.DbDateType, Value = dateTo.Date.AddDays(1) }
        };

        // The join to TaCorrectionDetails gives one row per detail; DISTINCT folds them back to
        // one row per correction, which keeps the dictionary Add below from meeting a repeated Id.
        string sqlSelect = string.Join("\n", new string[]
        {
            "SELECT DISTINCT " + TaCorrectionMap.SelectPropertiesWithAlias("c"),
            dbFilters,
            "ORDER BY c.StartDay, c.Id",
        });

        List<TaCorrection> taCorrections = TaCorrectionMap.SelectAllCustom(sqlSelect, parameters);

        // Reuses the same filters and parameters, so only details of the corrections just read
        // come back.
        string sqlSelectDetails = string.Join("\n", new string[]
        {
            "SELECT DISTINCT " + TaCorrectionDetailMap.SelectPropertiesWithAlias("cd"),
            dbFilters,
            "ORDER BY cd.EventTime, cd.Id",
        });

        List<TaCorrectionDetail> taCorrectionDetails = TaCorrectionDetailMap.SelectAllCustom(sqlSelectDetails, parameters);

        // Corrections whose StartDay falls before the day after the editing lock can no longer be
        // approved, or cancelled once approved.
        DateTime dateLocked = TASettings.EditingLockMonth.Date.AddDays(1);
        // A requested correction can be cancelled only if it starts on or after today plus the
        // configured number of days.
        DateTime dateCanceled = DateTime.Today.AddDays(TASettings.TaCorrectionsDaysInAdvanceToCancel);
        Dictionary<int, TaCorrection> taCorrectionsDict = new Dictionary<int, TaCorrection>();
        foreach (TaCorrection tac in taCorrections)
        {
            taCorrectionsDict.Add(tac.Id, tac);
            tac.Lastname = user.Lastname;
            tac.Firstname = user.Firstname;

            // Statuses other than Requested and Approved keep the flags as the map returned them.
            switch (tac.Status)
            {
                case AnnounceStatus.Requested:
                    // Approval and rejection here need the user's own ProcessOwnTaCorrections
                    // setting; only approval also needs the correction to start after the lock.
                    tac.CanApprove = user.ProcessOwnTaCorrections && tac.StartDay >= dateLocked;
                    tac.CanReject = user.ProcessOwnTaCorrections;
                    tac.CanCancel = tac.StartDay >= dateCanceled;
                    break;
                case AnnounceStatus.Approved:
                    tac.CanCancel = user.ProcessOwnTaCorrections && tac.StartDay >= dateLocked;
                    break;
                default:
                    break;
            }

            // A missing requesting user leaves both requester names null without logging, unlike
            // the processor case below.
            if (tac.RequestedBy.HasValue)
            {
                User requestedByUser = UsersRepository.GetUser(tac.RequestedBy.Value);
                tac.RequestedLastname = requestedByUser?.Lastname;
                tac.RequestedFirstname = requestedByUser?.Firstname;
            }

            if (tac.ProcessedBy.HasValue)
            {
                User processedByUser = UsersRepository.GetUser(tac.ProcessedBy.Value);
                if (processedByUser != null)
                {
                    tac.ProcessedLastname = processedByUser.Lastname;
                    tac.ProcessedFirstname = processedByUser.Firstname;
                }
                else
                {
                    // The processor names stay unset here, and the correction is still returned.
                    log.LogMessage(Message.error, $"TA correction with id {tac.Id} has unknown confirmer user with id {tac.ProcessedBy.Value}", "", "GetTaCorrections");
                }
            }
        }

        // Details arrive ordered by EventTime and Id, so each correction's Details list ends up in
        // that order.
        foreach (TaCorrectionDetail taCorrectionDetail in taCorrectionDetails)
        {
            if (taCorrectionsDict.TryGetValue(taCorrectionDetail.TaCorrectionId, out TaCorrection tac))
                tac.Details.Add(taCorrectionDetail);

            // The place name is looked up once per detail, even for a repeated PlaceId, and stays
            // null when the place is not found.
            if (taCorrectionDetail.PlaceId.HasValue)
                taCorrectionDetail.PlaceName = PlacesRepository.GetPlace(taCorrectionDetail.PlaceId.Value)?.GetFullName();
        }

        return taCorrections;
    }

    /// <summary>
    /// Lists the corrections a manager may see, with the names and action flags worked out in the
    /// query itself.
    /// </summary>
    public static List<TaCorrection> GetPendingTaCorrections(int managerId, TaCorrectionFilters filters)
    {
        DateTime today = DateTime.Today;

        DateTime dateLocked = TASettings.EditingLockMonth.Date.AddDays(1);
        DateTime dateCanceled = today.AddDays(TASettings.TaCorrectionsDaysInAdvanceToCancel);

        // Missing filter bounds become MinValue and MaxValue so the range conditions in SQL always
        // apply; set upper bounds move to the next midnight and are exclusive.
        DateTime startDayFrom = filters.StartDayFrom ?? DateTime.MinValue;
        DateTime startDayTo = filters.StartDayTo?.Date.AddDays(1) ?? DateTime.MaxValue;

        DateTime requestedFrom = filters.RequestedFrom ?? DateTime.MinValue;
        DateTime requestedTo = filters.RequestedTo?.Date.AddDays(1) ?? DateTime.MaxValue;

        // A correction is visible if the manager holds the ManageHardwareTA right for all
        // departments (ObjectId 0) or for the user's department, or is the correction's user,
        // third addressee or requester; rows of deleted users are dropped by the inner join.
        string dbFilters = string.Join("\n", new string[]
        {
            "FROM TaCorrections c",
            "JOIN TaCorrectionDetails cd",
            "    ON cd.TaCorrectionId = c.Id",
            "JOIN Users u",
            "    ON u.Deleted = 0",
            "    AND u.Id = c.UserId",
            "LEFT JOIN Users ur",
            "    ON ur.Id = c.RequestedBy",
            "LEFT JOIN Users up",
            "    ON up.Id = c.ProcessedBy",
            "LEFT JOIN UserRights rr",
            "    ON rr.ObjectType = " + (int)AdminRight.ObjectTypeEnum.ManageHardwareTA + "",
            "    AND rr.ObjectId IN (0, u.DepartmentId)",
            "    AND rr.UserId = " + DBManager.DbParamChar + "managerId",
            "    AND rr.Deleted = 0",
            "LEFT JOIN UserRights rp",
            "    ON rp.ObjectType = " + (int)AdminRight.ObjectTypeEnum.ProcessTaCorrections + "",
            "    AND rp.ObjectId IN (0, u.DepartmentId)",
            "    AND rp.UserId = " + DBManager.DbParamChar + "managerId",
            "    AND rp.Deleted = 0",
            "WHERE (rr.Id IS NOT NULL OR " + DBManager.DbParamChar + "managerId IN (c.UserId, c.ThirdAddresseeId, c.RequestedBy))",
            "AND c.StartDay >= " + DBManager.DbParamChar + "startDayFrom",
            "AND c.StartDay < " + DBManager.DbParamChar + "startDayTo",
            "AND c.RequestedAt >= " + DBManager.DbParamChar + "requestedFrom",
            "AND c.RequestedAt < " + DBManager.DbParamChar + "requestedTo",
        });

        // dateLocked and dateCanceled are not used in the WHERE text but in the CASE flags of the
        // main SELECT below.
        List<DbMapParameter> parameters = new List<DbMapParameter>
        {
            new DbMapParameter() { Name = "managerId", ParamType = DbType.Int32, Value = managerId },
            new DbMapParameter() { Name = "dateLocked", ParamType = DBManager.DbDateType, Value = dateLocked },
            new DbMapParameter() { Name = "dateCanceled", ParamType = DBManager.DbDateType, Value = dateCanceled },
            new DbMapParameter() { Name = "startDayFrom", ParamType = DBManager.DbDateType, Value = startDayFrom },
            new DbMapParameter() { Name = "startDayTo", ParamType = DBManager.DbDateType, Value = startDayTo },
            new DbMapParameter() { Name = "requestedFrom", ParamType = DBManager.DbDateType, Value = requestedFrom },
            new DbMapParameter() { Name = "requestedTo", ParamType = DBManager.DbDateType, Value = requestedTo },
        };

        // Each optional filter adds one condition and, where it needs one, one matching parameter;
        // the two must be added together so every placeholder has a value.
        if (filters.Id.HasValue)
        {
            dbFilters += "\nAND c.Id = " + DBManager.DbParamChar + "id";
            parameters.Add(new DbMapParameter() { Name = "id", ParamType = DbType.Int32, Value = filters.Id });
        }

        if (!string.IsNullOrEmpty(filters.User))
        {
            dbFilters += "\nAND " + DBManager.dbHelper.CreateConcat("u.Lastname", "u.Firstname") + " LIKE " + DBManager.DbParamChar + "user";
            // Whitespace in the search text turns into wildcards, so "smith john" becomes
            // "%smith%john%" and matches the joined last and first names with anything between the
            // words.
            parameters.Add(new DbMapParameter() { Name = "user", ParamType = DbType.String, Value = "%" + string.Join("%", filters.User.Split()) + "%" });
        }

        if (!string.IsNullOrEmpty(filters.RequestedUser))
        {
            dbFilters += "\nAND " + DBManager.dbHelper.CreateConcat("ur.Lastname", "ur.Firstname") + " LIKE " + DBManager.DbParamChar + "requestedUser";
            parameters.Add(new DbMapParameter() { Name = "requestedUser", ParamType = DbType.String, Value = "%" + string.Join("%", filters.RequestedUser.Split()) + "%" });
        }

        if (!string.IsNullOrEmpty(filters.ProcessedUser))
        {
            dbFilters += "\nAND " + DBManager.dbHelper.CreateConcat("up.Lastname", "up.Firstname") + " LIKE " + DBManager.DbParamChar + "processedUser";
            parameters.Add(new DbMapParameter() { Name = "processedUser", ParamType = DbType.String, Value = "%" + string.Join("%", filters.ProcessedUser.Split()) + "%" });
        }

        // Comment searches keep the text as typed, including spaces, with wildcards only at both
        // ends.
        if (!string.IsNullOrEmpty(filters.RequestedComment))
        {
            dbFilters += "\nAND c.RequestedComment LIKE " + DBManager.DbParamChar + "requestedComment";
            parameters.Add(new DbMapParameter() { Name = "requestedComment", ParamType = DbType.String, Value = "%" + filters.RequestedComment + "%" });
        }

        if (!string.IsNullOrEmpty(filters.ProcessedComment))
        {
            dbFilters += "\nAND c.ProcessedComment LIKE " + DBManager.DbParamChar + "processedComment";
            parameters.Add(new DbMapParameter() { Name = "processedComment", ParamType = DbType.String, Value = "%" + filters.ProcessedComment + "%" });
        }

        if (!string.IsNullOrEmpty(filters.Recipients))
        {
            // The recipients searched depend on status: still-requested corrections match against
            // the request's recipients, all others against the processing recipients.
            dbFilters += "\nAND CASE c.Status WHEN " + (int)AnnounceStatus.Requested + " THEN c.RequestedRecipients ELSE c.ProcessedRecipients END LIKE " + DBManager.DbParamChar + "recipients";
            parameters.Add(new DbMapParameter() { Name = "recipients", ParamType = DbType.String, Value = "%" + filters.Recipients + "%" });
        }

        // Filters on the status numbers of the chosen actions; an empty or null list leaves every
        // status in.
        if (filters.Actions?.Count > 0)
            dbFilters += "\nAND c.Status IN (" + string.Join(", ", from a in filters.Actions select (int)a) + ")";

        List<TaCorrection> taCorrections = new List<TaCorrection>();
        using (FentevoCommand cmd = DBManager.dbHelper.CreateCommand())
        {
            // The three CASE columns are evaluated in order and the first matching branch wins;
            // for example a requested correction of the manager's own user that starts after the
            // lock gets CanApprove from that user's ProcessOwnTaCorrections.
            cmd.CommandText = string.Join("\n", new string[]
            {
                "SELECT DISTINCT " + TaCorrectionMap.SelectPropertiesWithAlias("c") + ",",
                "    u.Lastname,",
                "    u.Firstname,",
                "    ur.Lastname AS RLastname,",
                "    ur.Firstname AS RFirstname,",
                "    up.Lastname AS PLastname,",
                "    up.Firstname AS PFirstname,",
                "    CASE",
                "        WHEN c.Status <> " + (int)AnnounceStatus.Requested + " THEN 0",
                "        WHEN c.StartDay < " + DBManager.DbParamChar + "dateLocked THEN 0",
                "        WHEN c.UserId = " + DBManager.DbParamChar + "managerId THEN u.ProcessOwnTaCorrections",
                "        WHEN c.ThirdAddresseeId = " + DBManager.DbParamChar + "managerId THEN 1",
                "        WHEN rp.Id IS NOT NULL THEN 1",
                "        ELSE 0",
                "    END AS CanApprove,",
                "    CASE",
                "        WHEN c.Status <> " + (int)AnnounceStatus.Requested + " THEN 0",
                "        WHEN c.UserId = " + DBManager.DbParamChar + "managerId THEN u.ProcessOwnTaCorrections",
                "        WHEN c.ThirdAddresseeId = " + DBManager.DbParamChar + "managerId THEN 1",
                "        WHEN rp.Id IS NOT NULL THEN 1",
                "        ELSE 0",
                "    END AS CanReject,",
                "    CASE c.Status",
                "        WHEN " + (int)AnnounceStatus.Requested + " THEN CASE",
                "            WHEN c.StartDay < " + DBManager.DbParamChar + "dateCanceled THEN 0",
                "            WHEN c.UserId = " + DBManager.DbParamChar + "managerId THEN 1",
                "            WHEN c.RequestedBy = " + DBManager.DbParamChar + "managerId THEN 1",
                "            ELSE 0",
                "        END",
                "        WHEN " + (int)AnnounceStatus.Approved + " THEN CASE",
                "            WHEN c.StartDay < " + DBManager.DbParamChar + "dateLocked THEN 0",
                "            WHEN c.UserId = " + DBManager.DbParamChar + "managerId THEN u.ProcessOwnTaCorrections",
                "            WHEN c.ThirdAddresseeId = " + DBManager.DbParamChar + "managerId THEN 1",
                "            WHEN rp.Id IS NOT NULL THEN 1",
                "            ELSE 0",
                "        END",
                "        ELSE 0",
                "    END AS CanCancel",
                dbFilters,
                "ORDER BY u.Lastname, u.Firstname, c.StartDay, c.Id",
            });
            // Parameters are added to the command by hand here because this query is read by hand
            // rather than through a map.
            foreach (DbMapParameter parameter in parameters)
                cmd.AddParameter(parameter.Name, parameter.ParamType, parameter.Value);

            using (DbDataReader reader = cmd.ExecuteReader())
            {
                // Columns are read by position: 0 to 12 as the correction's own columns and 13 to
                // 21 as the names and flags added above, so the map's select list and the extra
                // columns must stay in this order.
                while (reader.HasRows && reader.Read())
                {
                    TaCorrection tac = new TaCorrection();
                    tac.Id = reader.GetInt32(0);
                    tac.UserId = reader.IsDBNull(1) ? 0 : reader.GetInt32(1);
                    tac.ThirdAddresseeId = reader.IsDBNull(2) ? (int?)null : reader.GetInt32(2);
                    tac.StartDay = reader.IsDBNull(3) ? DateTime.MinValue : reader.GetDateTime(3);
                    // A null status becomes the zero value of AnnounceStatus.
                    tac.Status = reader.IsDBNull(4) ? 0 : (AnnounceStatus)reader.GetInt32(4);
                    tac.RequestedBy = reader.IsDBNull(5) ? (int?)null : reader.GetInt32(5);
                    tac.RequestedAt = reader.IsDBNull(6) ? DateTime.MinValue : reader.GetDateTime(6);
                    tac.RequestedComment = reader.IsDBNull(7) ? string.Empty : reader.GetString(7);
                    tac.RequestedRecipients = reader.IsDBNull(8) ? string.Empty : reader.GetString(8);
                    tac.ProcessedBy = reader.IsDBNull(9) ? (int?)null : reader.GetInt32(9);
                    tac.ProcessedAt = reader.IsDBNull(10) ? DateTime.MinValue : reader.GetDateTime(10);
                    tac.ProcessedComment = reader.IsDBNull(11) ? string.Empty : reader.GetString(11);
                    tac.ProcessedRecipients = reader.IsDBNull(12) ? string.Empty : reader.GetString(12);
                    tac.Lastname = reader.IsDBNull(13) ? string.Empty : reader.GetString(13);
                    tac.Firstname = reader.IsDBNull(14) ? string.Empty : reader.GetString(14);
                    tac.RequestedLastname = reader.IsDBNull(15) ? string.Empty : reader.GetString(15);
                    tac.RequestedFirstname = reader.IsDBNull(16) ? string.Empty : reader.GetString(16);
                    tac.ProcessedLastname = reader.IsDBNull(17) ? string.Empty : reader.GetString(17);
                    tac.ProcessedFirstname = reader.IsDBNull(18) ? string.Empty : reader.GetString(18);
                    // The CASE result is converted with Convert.ToBoolean so any numeric or bit
                    // value works; null counts as false.
                    tac.CanApprove = !reader.IsDBNull(19) && Convert.ToBoolean(reader.GetValue(19));
                    tac.CanReject = !reader.IsDBNull(20) && Convert.ToBoolean(reader.GetValue(20));
                    tac.CanCancel = !reader.IsDBNull(21) && Convert.ToBoolean(reader.GetValue(21));
                    taCorrections.Add(tac);
                }
            }
        }

        // ToDictionary throws on a repeated Id, which DISTINCT in the main query prevents.
        Dictionary<int, TaCorrection> taCorrectionsDict = taCorrections.ToDictionary(c => c.Id, c => c);
        // Runs the same joins and filters again, including the manager's visibility rule, so
        // details line up with the headers read above.
        string sqlSelectDetails = string.Join("\n", new string[]
        {
            "SELECT DISTINCT " + TaCorrectionDetailMap.SelectPropertiesWithAlias("cd"),
            dbFilters,
            "ORDER BY cd.EventTime, cd.Id",
        });

        List<TaCorrectionDetail> taCorrectionDetails = TaCorrectionDetailMap.SelectAllCustom(sqlSelectDetails, parameters);
        foreach (TaCorrectionDetail taCorrectionDetail in taCorrectionDetails)
        {
            if (taCorrectionsDict.TryGetValue(taCorrectionDetail.TaCorrectionId, out TaCorrection tac))
                tac.Details.Add(taCorrectionDetail);

            if (taCorrectionDetail.PlaceId.HasValue)
                taCorrectionDetail.PlaceName = PlacesRepository.GetPlace(taCorrectionDetail.PlaceId.Value)?.GetFullName();
        }

        return taCorrections;
    }

    /// <summary>
    /// The status is saved first; each detail is then applied in event-time order, and every
    /// inserted event shares one receivedAt time.
    /// </summary>
    public static void Approve(TaCorrection taCorrection)
    {
        taCorrection.Status = AnnounceStatus.Approved;
        Update(taCorrection);

        DateTime receivedAt = DateTime.Now;
        foreach (TaCorrectionDetail detail in taCorrection.Details.OrderBy(cd => cd.EventTime).ThenBy(cd => cd.Id))
        {
            switch (detail.Action)
            {
                case TaCorrectionDetailAction.Insert:
                    // The event always belongs to the correction's user; the card of the detail is
                    // used only when its owner is that same user, otherwise the user's own card is
                    // used.
                    User taUser = UsersRepository.GetUser(taCorrection.UserId);
                    User hardwareUser = taUser;
                    if (!string.IsNullOrEmpty(detail.CardNumber))
                    {
                        hardwareUser = UsersRepository.FindByCardNumber(detail.CardNumber);
                        if (hardwareUser?.Id != taCorrection.UserId)
                            hardwareUser = taUser;
                    }

                    Place place = PlacesRepository.GetPlace(detail.PlaceId ?? 0);
                    if (place is null)
                    {
                        place = new Place();
                        place.Name = PelmeRia.EventSource.TA.ToString();
                        place.isTimeAttendance = true;
                        place.RegionId = RegionsRepository.GetCurrentByUserId(taUser.Id, detail.EventTime);
                    }

                    // Offset and DST delta are taken for the event time in the place's zone and
                    // stored with the event, marked by HasTZOffset.
                    TimeZoneInfo timeZone = TimeZonesRepository.GetTimeZoneInfo(place);
                    HardwareEvent hardwareEvent = new HardwareEvent(receivedAt)
                    {
                        UserId = taUser.Id,
                        Username = taUser.Firstname,
                        UserLastname = taUser.Lastname,
                        UserToken = hardwareUser.Card,
                        UserTokenType = hardwareUser.GetIDType(),
                        Department = DepartmentsRepository.GetName(taUser.DepartmentId),
                        PlaceId = place.Id,
                        PlaceName = place.GetFullName(),
                        ControllerId = 0,
                        Reader = 0,
                        Button = detail.KeyCode,
                        EventId = 3,
                        EventTime = detail.EventTime,
                        EventSource = PelmeRia.EventSource.TA,
                        HasTZOffset = true,
                        UTCOffset = PelmeRia.FentevoEvent.GetUTCOffset(timeZone, detail.EventTime),
                        DSTDelta = PelmeRia.FentevoEvent.GetDSTDelta(timeZone, detail.EventTime),
                        IPAddress = taCorrection.ProcessedIPAddress,
                    };
                    // The Original fields start equal to the current ones, so the event begins
                    // with no recorded edits.
                    hardwareEvent.OriginalButton = hardwareEvent.Button;
                    hardwareEvent.OriginalEventId = hardwareEvent.EventId;
                    hardwareEvent.OriginalEventTime = hardwareEvent.EventTime;
                    hardwareEvent.OriginalUserToken = hardwareEvent.UserToken;
                    hardwareEvent.OriginalControllerId = hardwareEvent.ControllerId;
                    hardwareEvent.OriginalReader = hardwareEvent.Reader;
                    HardwareEventsRepository.Insert(hardwareEvent);

                    // Saving the new event's Id on the detail is what lets Cancel find and delete
                    // this event later.
                    detail.NewHardwareEventId = hardwareEvent.Id;
                    UpdateDetail(detail);
                    break;
                // A change hides the old event from time attendance and then inserts the
                // replacement through the Insert branch.
                case TaCorrectionDetailAction.Change:
                    if (detail.OldHardwareEventId != null)
                        HardwareEventsRepository.IgnoreInTA(detail.OldHardwareEventId.Value, true);
                    goto case TaCorrectionDetailAction.Insert;
                // A delete only hides the old event; the hardware event row itself stays.
                case TaCorrectionDetailAction.Delete:
                    if (detail.OldHardwareEventId != null)
                        HardwareEventsRepository.IgnoreInTA(detail.OldHardwareEventId.Value, true);
                    break;
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// Only the status changes; no hardware events are touched, since a requested correction has
    /// not been applied yet.
    /// </summary>
    public static void Reject(TaCorrection taCorrection)
    {
        taCorrection.Status = AnnounceStatus.Rejected;
        Update(taCorrection);
    }

    /// <summary>
    /// Reverses what Approve did, detail by detail in the same order, after saving the Canceled
    /// status.
    /// </summary>
    public static void Cancel(TaCorrection taCorrection)
    {
        taCorrection.Status = AnnounceStatus.Canceled;
        Update(taCorrection);

        foreach (TaCorrectionDetail detail in taCorrection.Details.OrderBy(cd => cd.EventTime).ThenBy(cd => cd.Id))
        {
            switch (detail.Action)
            {
                case TaCorrectionDetailAction.Insert:
                    // The link on the detail is cleared and saved before the event is deleted, so
                    // the detail never keeps pointing at a removed event; a detail without a link
                    // is skipped.
                    if (detail.NewHardwareEventId != null)
                    {
                        int newHardwareEventId = detail.NewHardwareEventId.Value;
                        detail.NewHardwareEventId = null;
                        UpdateDetail(detail);
                        HardwareEventsRepository.Delete(newHardwareEventId);
                    }
                    break;
                // Shows the old event in time attendance again, then falls through to remove the
                // replacement event.
                case TaCorrectionDetailAction.Change:
                    if (detail.OldHardwareEventId != null)
                        HardwareEventsRepository.IgnoreInTA(detail.OldHardwareEventId.Value, false);
                    goto case TaCorrectionDetailAction.Insert;
                case TaCorrectionDetailAction.Delete:
                    if (detail.OldHardwareEventId != null)
                        HardwareEventsRepository.IgnoreInTA(detail.OldHardwareEventId.Value, false);
                    break;
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// Returns null when the header is missing; otherwise adds its details ordered by EventTime and
    /// Id.
    /// </summary>
    public static TaCorrection Select(int id)
    {
        TaCorrection taCorrection = TaCorrectionMap.Select(id);
        if (taCorrection is null) return null;

        string dbFilters = string.Join("\n", new string[]
        {
            "WHERE TaCorrectionId = " + DBManager.DbParamChar + "taCorrectionId",
            "ORDER BY EventTime, Id",
        });

        List<DbMapParameter> parameters = new List<DbMapParameter>
        {
            new DbMapParameter() { Name = "taCorrectionId", ParamType = DbType.Int32, Value = id },
        };
        List<TaCorrectionDetail> taCorrectionDetails = TaCorrectionDetailMap.SelectAllWhere(dbFilters, parameters);
        taCorrection.Details.AddRange(taCorrectionDetails);

        return taCorrection;
    }

    /// <summary>
    /// Details are inserted after the header, in event-time order, each tied to the header's Id.
    /// </summary>
    public static int Insert(TaCorrection taCorrection)
    {
        int id = TaCorrectionMap.Insert(taCorrection);
        foreach (TaCorrectionDetail detail in taCorrection.Details.OrderBy(cd => cd.EventTime).ThenBy(cd => cd.Id))
        {
            detail.TaCorrectionId = taCorrection.Id;
            TaCorrectionDetailMap.Insert(detail);
        }

        return id;
    }

    public static int Update(TaCorrection taCorrection)
    {
        return TaCorrectionMap.Update(taCorrection);
    }

    /// <summary>
    /// Finds the correction details whose approval created the given hardware event.
    /// </summary>
    public static List<TaCorrectionDetail> SelectDetails(HardwareEvent hardwareEvent)
    {
        string dbFilters = string.Join("\n", new string[]
        {
            "WHERE NewHardwareEventId = " + DBManager.DbParamChar + "hardwareEventId",
            "ORDER BY EventTime, Id",
        });

        List<DbMapParameter> parameters = new List<DbMapParameter>
        {
            new DbMapParameter() { Name = "hardwareEventId", ParamType = DbType.Int32, Value = hardwareEvent.Id },
        };
        List<TaCorrectionDetail> taCorrectionDetails = TaCorrectionDetailMap.SelectAllWhere(dbFilters, parameters);

        return taCorrectionDetails;
    }

    /// <summary>
    /// Saves one detail row; Approve and Cancel use it to store or clear the link to a created
    /// hardware event.
    /// </summary>
    public static int UpdateDetail(TaCorrectionDetail taCorrectionDetail)
    {
        return TaCorrectionDetailMap.Update(taCorrectionDetail);
    }
}
