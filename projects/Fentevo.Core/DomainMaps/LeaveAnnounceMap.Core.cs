/*
 * Maps LeaveAnnounce entities to and from rows of one table. It builds SQL text from static
 * fragments and runs each statement through a command from DBManager.dbHelper. SetSQLs must run
 * before any other method, because until then every fragment is an empty string and the statements
 * lack their table name, column lists and key filter. Writes bind the entity's fields through
 * AddParameters, and every read turns rows into entities through MapFromReader, which reads
 * columns by position. Key-based statements bind the Id separately as par_Id. The fragments are
 * static, so each caller in the process shares the last values passed to SetSQLs.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Fentevo.DAL;
using Fentevo.Domain;
using Fentevo.Domain.TA;
using Fentevo.DomainMapper;

namespace Fentevo.DomainMaps;

public class LeaveAnnounceMap
{
/// <summary>
/// Appended directly after the closing quote of the table name with no separator in between, so it
/// must start with its own spacing and name the p1_ to p19_ parameters that AddParameters binds.
/// </summary>
protected static string InsertProperties = string.Empty;
/// <summary>
/// Column list joined by ", ". Its order must match the ordinals 0 to 19 that MapFromReader reads,
/// and SelectPropertiesWithAlias relies on the ", " separator to prefix each column.
/// </summary>
public static string SelectProperties { get; private set; } = string.Empty;
/// <summary>
/// Placed after " SET " and followed immediately by PrimaryKeyWhereClause, so it must leave its own
/// trailing space or separator.
/// </summary>
protected static string UpdateProperties = string.Empty;
/// <summary>
/// Appended with no separator in Update, Select and Delete, which bind only the Id, under the name
/// par_Id, for this clause.
/// </summary>
protected static string PrimaryKeyWhereClause = string.Empty;
/// <summary>
/// Always wrapped on both sides by DBManager.IQC when the statements are built.
/// </summary>
protected static string TableName = string.Empty;

/// <summary>
/// Replaces all five fragments together without validation. Because they are static, the new values
/// apply to every later statement from any caller.
/// </summary>
public static void SetSQLs(string insert, string select, string update, string primaryKeyWhereClause, string tableName)
{
        InsertProperties = insert;
        SelectProperties = select;
        UpdateProperties = update;
        PrimaryKeyWhereClause = primaryKeyWhereClause;
        TableName = tableName;
}

/// <summary>
/// Prefixes the first column and every column after a ", " separator. Example: alias "a" with "Id,
/// Deleted, UserId" gives "a.Id, a.Deleted, a.UserId". A list joined by "," without a space would
/// get only its first column prefixed.
/// </summary>
public static string SelectPropertiesWithAlias(string alias)
{
    string allProperties = alias + "." + SelectProperties.Replace(", ", ", "+alias+".");
    return allProperties;
}

/// <summary>
/// Binds the entity's fields, lets ExecuteInsert run the statement and supply the new key, then
/// writes that key back into the entity before returning it, so the caller's object holds its Id
/// afterwards.
/// </summary>
public static int Insert(LeaveAnnounce objLeaveAnnounce)
{
    string csqlCode = "INSERT INTO "+DBManager.IQC+TableName+DBManager.IQC+InsertProperties;
    using (var objCommand = DBManager.dbHelper.CreateCommand())
    {
        objCommand.CommandText = csqlCode;
        AddParameters(objCommand, objLeaveAnnounce);
        objLeaveAnnounce.Id = DBManager.dbHelper.ExecuteInsert(objCommand, typeof(LeaveAnnounce));
    }
    return objLeaveAnnounce.Id;
}

/// <summary>
/// Adds par_Id before the entity parameters, then binds the nineteen field parameters. The row is
/// located by the entity's current Id, and every bound field is written.
/// </summary>
public static int Update(LeaveAnnounce objLeaveAnnounce)
{
    string csqlCode = "UPDATE "+DBManager.IQC+TableName+DBManager.IQC+" SET "+UpdateProperties+PrimaryKeyWhereClause;
    using (var objCommand = DBManager.dbHelper.CreateCommand())
    {
            objCommand.CommandText = csqlCode;
            DbParameter objParam = objCommand.CreateParameter();
            objParam.DbType = DbType.Int32;
            objParam.ParameterName = "par_Id";
            objParam.Value = objLeaveAnnounce.Id;
            objCommand.Parameters.Add(objParam);
            AddParameters(objCommand, objLeaveAnnounce);
            return objCommand.ExecuteNonQuery();
    }
}

/// <summary>
/// Returns null when no row matches the Id. SingleRow tells the provider that at most one row is
/// wanted.
/// </summary>
public static LeaveAnnounce? Select(int id)
{
    string csqlCode = "SELECT "+SelectProperties+" FROM "+DBManager.IQC+TableName+DBManager.IQC+PrimaryKeyWhereClause;
    using (var objCommand = DBManager.dbHelper.CreateCommand())
    {
        objCommand.CommandText = csqlCode;
        DbParameter objParam = objCommand.CreateParameter();
        objParam.DbType = DbType.Int32;
        objParam.ParameterName = "par_Id";
        objParam.Value = id;
        objCommand.Parameters.Add(objParam);

        // This placeholder is either replaced by the mapped row or discarded when the method
        // returns null.
        var objLeaveAnnounce = new LeaveAnnounce();
        using (DbDataReader objReader = objCommand.ExecuteReader(CommandBehavior.SingleRow))
        {
            // Returning from inside the using blocks still disposes the reader and the command
            // before the null reaches the caller.
            if(objReader.HasRows && objReader.Read())
                objLeaveAnnounce = MapFromReader(objReader);
            else
                return null;
        }
        return objLeaveAnnounce;
    }
}

/// <summary>
/// Equivalent to calling the full overload with no extra clause and no parameters.
/// </summary>
public static List<LeaveAnnounce>? SelectAll(bool includeDeleted)
{
        return SelectAll(includeDeleted, null);
}

/// <summary>
/// The caller's clause must carry its own "where" keyword, because the Deleted filter adds "where"
/// only when that clause is blank. Example: with clause "where UserId=…" and includeDeleted false,
/// the SQL ends "where UserId=… and Deleted=" followed by DbParamChar and "deleted". A
/// whitespace-only clause is still appended, and the filter then adds " where".
/// </summary>
public static List<LeaveAnnounce>? SelectAll(bool includeDeleted, string? cacheWhereClause = null, List<DbMapParameter>? dbParams = null)
{
    string csqlCode = "SELECT "+SelectProperties+" FROM "+DBManager.IQC+TableName+DBManager.IQC;
    // The caller's clause is appended before the Deleted filter, which is joined to it with "and".
    if(cacheWhereClause != null)
        csqlCode += " "+cacheWhereClause;
    using (var objCommand = DBManager.dbHelper.CreateCommand())
    {
        // Excluding deleted rows binds a parameter named "deleted" with the value false. The SQL
        // refers to it with DBManager.DbParamChar in front.
        if(!includeDeleted)
                {
                    csqlCode += (string.IsNullOrWhiteSpace(cacheWhereClause) ? " where" : " and") + " Deleted="+DBManager.DbParamChar+"deleted";
                    DbParameter objParam = objCommand.CreateParameter();
                    objParam.ParameterName = "deleted";
                    objParam.DbType = DbType.Boolean;
                    objParam.Value = false;
                    DBManager.dbHelper.PrepareParameter(ref objParam);
                    objCommand.Parameters.Add(objParam);
                }
                // Bound in list order under the given names, which must match the placeholders
                // used in cacheWhereClause.
                if (dbParams != null && dbParams.Count>0)
                {
                    foreach (DbMapParameter p in dbParams)
                    {
                        var param = objCommand.CreateParameter();
                        param.ParameterName = p.Name;
                        param.DbType = p.ParamType;
                        param.Value = p.Value;
                        DBManager.dbHelper.PrepareParameter(ref param);
                        objCommand.Parameters.Add(param);
                    }
                }
        objCommand.CommandText = csqlCode;
        // Always an empty list rather than null when no rows match.
        List<LeaveAnnounce> lstAnnounces = new List<LeaveAnnounce>();
        using (DbDataReader objReader = objCommand.ExecuteReader())
        {
            while(objReader.HasRows && objReader.Read())
                lstAnnounces.Add(MapFromReader(objReader));
        }
        return lstAnnounces;
    }
}

/// <summary>
/// Forwards limit 0 and offset 0. What zero means is decided by AddOffsetLimitClauses.
/// </summary>
public static List<LeaveAnnounce>? SelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams)
{
    return SlicedSelectAllWhere(sqlWhere, dbParams, 0, 0);
}

/// <summary>
/// The where text is first passed through PrepareWhereClause and then joined after the table name
/// with one space. Limit and offset are applied to the finished statement, so they act on the
/// filtered rows.
/// </summary>
public static List<LeaveAnnounce>? SlicedSelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams, int limit, int offset)
{
    sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
    string csqlCode = "SELECT "+SelectProperties+" FROM "+DBManager.IQC+TableName+DBManager.IQC+" "+sqlWhere;
    csqlCode = DBManager.dbHelper.AddOffsetLimitClauses(csqlCode, limit, offset);
    using (var objCommand = DBManager.dbHelper.CreateCommand())
    {
        objCommand.CommandText = csqlCode;
        if (dbParams != null && dbParams.Count>0)
        {
            foreach (DbMapParameter p in dbParams)
            {
                var param = objCommand.CreateParameter();
                param.ParameterName = p.Name;
                param.DbType = p.ParamType;
                param.Value = p.Value;
                DBManager.dbHelper.PrepareParameter(ref param);
                objCommand.Parameters.Add(param);
            }
        }
        // No matching rows give an empty list, not null.
        List<LeaveAnnounce> lstLeaveAnnounces = new List<LeaveAnnounce>();
        using (DbDataReader objReader = objCommand.ExecuteReader())
        {
            while(objReader.HasRows && objReader.Read())
                lstLeaveAnnounces.Add(MapFromReader(objReader));
        }
        return lstLeaveAnnounces;
    }
}

/// <summary>
/// Forwards limit 0 and offset 0, as SelectAllWhere does.
/// </summary>
public static List<LeaveAnnounce>? SelectAllCustom(string sql, List<DbMapParameter> dbParams)
{
    return SlicedSelectAllCustom(sql, dbParams, 0, 0);
}

/// <summary>
/// Takes a whole statement rather than a where clause. It must return columns in SelectProperties
/// order, because MapFromReader reads each row by position.
/// </summary>
public static List<LeaveAnnounce>? SlicedSelectAllCustom(string sql, List<DbMapParameter> dbParams, int limit, int offset)
{
    string csqlCode = sql;
    csqlCode = DBManager.dbHelper.PrepareWhereClause(csqlCode);
    csqlCode = DBManager.dbHelper.AddOffsetLimitClauses(csqlCode, limit, offset);
    using (var objCommand = DBManager.dbHelper.CreateCommand())
    {
        objCommand.CommandText = csqlCode;
        if (dbParams != null && dbParams.Count>0)
        {
            foreach (DbMapParameter p in dbParams)
            {
                var param = objCommand.CreateParameter();
                param.ParameterName = p.Name;
                param.DbType = p.ParamType;
                param.Value = p.Value;
                DBManager.dbHelper.PrepareParameter(ref param);
                objCommand.Parameters.Add(param);
            }
        }
        List<LeaveAnnounce> lstLeaveAnnounces = new List<LeaveAnnounce>();
        using (DbDataReader objReader = objCommand.ExecuteReader())
        {
            while(objReader.HasRows && objReader.Read())
                lstLeaveAnnounces.Add(MapFromReader(objReader));
        }
        return lstLeaveAnnounces;
    }
}

/// <summary>
/// Requests limit 1, offset 0 and returns the first entity, or null when the list is null or empty.
/// </summary>
public static LeaveAnnounce? SelectOneWhere(string sqlWhere, List<DbMapParameter> dbParams)
{
    List<LeaveAnnounce>? lstLeaveAnnounces = SlicedSelectAllWhere(sqlWhere, dbParams, 1, 0);
    if(lstLeaveAnnounces!=null && lstLeaveAnnounces.Count>0)
        return lstLeaveAnnounces[0];
    else return null;
}

/// <summary>
/// Counts rows matching the prepared where text. Convert.ToInt32 turns a null scalar into 0.
/// </summary>
public static int Count(string sqlWhere, List<DbMapParameter> dbParams)
{
    sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
    string csqlCode = "SELECT count(*) FROM "+DBManager.IQC+TableName+DBManager.IQC+" "+sqlWhere;
    using (var objCommand = DBManager.dbHelper.CreateCommand())
    {
        objCommand.CommandText = csqlCode;
        if (dbParams != null && dbParams.Count>0)
        {
            foreach (DbMapParameter p in dbParams)
            {
                DbParameter param = objCommand.CreateParameter();
                param.ParameterName = p.Name;
                param.DbType = p.ParamType;
                param.Value = p.Value;
                DBManager.dbHelper.PrepareParameter(ref param);
                objCommand.Parameters.Add(param);
            }
        }
        int lReturn = Convert.ToInt32( objCommand.ExecuteScalar() );
        return lReturn;
    }
}

/// <summary>
/// Removes the row physically by the entity's Id rather than setting its Deleted flag. No other
/// field of the entity is used.
/// </summary>
public static int Delete(LeaveAnnounce objLeaveAnnounce)
{
    string csqlCode = "DELETE FROM "+DBManager.IQC+TableName+DBManager.IQC+PrimaryKeyWhereClause;
    using (var objCommand = DBManager.dbHelper.CreateCommand())
    {
        objCommand.CommandText = csqlCode;
        DbParameter objParam = objCommand.CreateParameter();
        objParam.DbType = DbType.Int32;
        objParam.ParameterName = "par_Id";
        objParam.Value = objLeaveAnnounce.Id;
        objCommand.Parameters.Add(objParam);
        return objCommand.ExecuteNonQuery();
    }
}

/// <summary>
/// Deletes every row matching the prepared where text and returns the converted ExecuteNonQuery
/// result.
/// </summary>
public static int DeleteAllWhere(string sqlWhere, List<DbMapParameter> dbParams)
{
    sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
    string csqlCode = "DELETE FROM "+DBManager.IQC+TableName+DBManager.IQC+" "+sqlWhere;
    using (var objCommand = DBManager.dbHelper.CreateCommand())
    {
        objCommand.CommandText = csqlCode;
        if (dbParams != null && dbParams.Count>0)
        {
            foreach (DbMapParameter p in dbParams)
            {
                var param = objCommand.CreateParameter();
                param.ParameterName = p.Name;
                param.DbType = p.ParamType;
                param.Value = p.Value;
                DBManager.dbHelper.PrepareParameter(ref param);
                objCommand.Parameters.Add(param);
            }
        }
        int lReturn = Convert.ToInt32(objCommand.ExecuteNonQuery( ));
        return lReturn;
    }
}


/// <summary>
/// Reads columns by ordinal 0 to 19. A NULL column leaves that property at the value a new
/// LeaveAnnounce has. The two flags go through Convert.ToBoolean, so numeric 0 or 1 columns map as
/// well as boolean ones. Status is cast from the stored integer, so a column value of 2 becomes
/// (AnnounceStatus)2.
/// </summary>
public static LeaveAnnounce MapFromReader(DbDataReader dbReader)
{
    LeaveAnnounce objLeaveAnnounce = new LeaveAnnounce();
    if(!dbReader.IsDBNull(0)) objLeaveAnnounce.Id = dbReader.GetInt32(0);
    if(!dbReader.IsDBNull(1)) objLeaveAnnounce.Deleted = Convert.ToBoolean(dbReader.GetValue(1));
    if(!dbReader.IsDBNull(2)) objLeaveAnnounce.UserId = dbReader.GetInt32(2);
    if(!dbReader.IsDBNull(3)) objLeaveAnnounce.DateFrom = dbReader.GetDateTime(3);
    if(!dbReader.IsDBNull(4)) objLeaveAnnounce.DateTo = dbReader.GetDateTime(4);
    if(!dbReader.IsDBNull(5)) objLeaveAnnounce.DateRequested = dbReader.GetDateTime(5);
    if(!dbReader.IsDBNull(6)) objLeaveAnnounce.DateProcesed = dbReader.GetDateTime(6);
    if(!dbReader.IsDBNull(7)) objLeaveAnnounce.ProcessedBy = dbReader.GetInt32(7);
    if(!dbReader.IsDBNull(8)) objLeaveAnnounce.Status = (AnnounceStatus)dbReader.GetInt32(8);
    if(!dbReader.IsDBNull(9)) objLeaveAnnounce.Notes = dbReader.GetString(9);
    if(!dbReader.IsDBNull(10)) objLeaveAnnounce.PermitComment = dbReader.GetString(10);
    if(!dbReader.IsDBNull(11)) objLeaveAnnounce.StatisticId = dbReader.GetInt32(11);
    if(!dbReader.IsDBNull(12)) objLeaveAnnounce.ThirdAddresseeId = dbReader.GetInt32(12);
    if(!dbReader.IsDBNull(13)) objLeaveAnnounce.RequestedBy = dbReader.GetInt32(13);
    if(!dbReader.IsDBNull(14)) objLeaveAnnounce.Recipients = dbReader.GetString(14);
    if(!dbReader.IsDBNull(15)) objLeaveAnnounce.ReplacementId = dbReader.GetInt32(15);
    if(!dbReader.IsDBNull(16)) objLeaveAnnounce.IgnoreInTA = Convert.ToBoolean(dbReader.GetValue(16));
    if(!dbReader.IsDBNull(17)) objLeaveAnnounce.MiddleAddresseeId = dbReader.GetInt32(17);
    if(!dbReader.IsDBNull(18)) objLeaveAnnounce.IcsGuid = dbReader.GetString(18);
    if(!dbReader.IsDBNull(19)) objLeaveAnnounce.IcsSequence = dbReader.GetInt32(19);
    return objLeaveAnnounce;
}

/// <summary>
/// Binds nineteen fields as p1_Deleted to p19_IcsSequence, each run through PrepareParameter before
/// it is added. The Id is left out: Update binds it as par_Id, and Insert receives it from
/// ExecuteInsert. Flag and date fields use the DBManager DbBoolType and DbDateType rather than
/// fixed DbType values.
/// </summary>
public static void AddParameters(FentevoCommand command, LeaveAnnounce objLeaveAnnounce)
{
    DbParameter param1 = command.CreateParameter();
    param1.ParameterName = "p1_Deleted";
    param1.DbType = DBManager.DbBoolType;
    param1.Value = objLeaveAnnounce.Deleted;
    DBManager.dbHelper.PrepareParameter(ref param1);
    command.Parameters.Add(param1);

    DbParameter param2 = command.CreateParameter();
    param2.ParameterName = "p2_UserId";
    param2.DbType = DbType.Int32;
    param2.Value = objLeaveAnnounce.UserId;
    DBManager.dbHelper.PrepareParameter(ref param2);
    command.Parameters.Add(param2);

    DbParameter param3 = command.CreateParameter();
    param3.ParameterName = "p3_DateFrom";
    param3.DbType = DBManager.DbDateType;
    param3.Value = objLeaveAnnounce.DateFrom;
    DBManager.dbHelper.PrepareParameter(ref param3);
    command.Parameters.Add(param3);

    DbParameter param4 = command.CreateParameter();
    param4.ParameterName = "p4_DateTo";
    param4.DbType = DBManager.DbDateType;
    param4.Value = objLeaveAnnounce.DateTo;
    DBManager.dbHelper.PrepareParameter(ref param4);
    command.Parameters.Add(param4);

    DbParameter param5 = command.CreateParameter();
    param5.ParameterName = "p5_DateRequested";
    param5.DbType = DBManager.DbDateType;
    param5.Value = objLeaveAnnounce.DateRequested;
    DBManager.dbHelper.PrepareParameter(ref param5);
    command.Parameters.Add(param5);

    DbParameter param6 = command.CreateParameter();
    param6.ParameterName = "p6_DateProcesed";
    param6.DbType = DBManager.DbDateType;
    param6.Value = objLeaveAnnounce.DateProcesed;
    DBManager.dbHelper.PrepareParameter(ref param6);
    command.Parameters.Add(param6);

    DbParameter param7 = command.CreateParameter();
    param7.ParameterName = "p7_ProcessedBy";
    param7.DbType = DbType.Int32;
    param7.Value = objLeaveAnnounce.ProcessedBy;
    DBManager.dbHelper.PrepareParameter(ref param7);
    command.Parameters.Add(param7);

    DbParameter param8 = command.CreateParameter();
    param8.ParameterName = "p8_Status";
    param8.DbType = DbType.Int32;
    // The enum value itself is assigned while the parameter is typed Int32.
    param8.Value = objLeaveAnnounce.Status;
    DBManager.dbHelper.PrepareParameter(ref param8);
    command.Parameters.Add(param8);

    DbParameter param9 = command.CreateParameter();
    param9.ParameterName = "p9_Notes";
    param9.DbType = DbType.String;
    // Null strings are bound as DBNull.Value so the column receives SQL NULL. The same applies to
    // PermitComment, Recipients and IcsGuid below.
    if(objLeaveAnnounce.Notes!=null)
        param9.Value = objLeaveAnnounce.Notes;
    else
        param9.Value = DBNull.Value;
    DBManager.dbHelper.PrepareParameter(ref param9);
    command.Parameters.Add(param9);

    DbParameter param10 = command.CreateParameter();
    param10.ParameterName = "p10_PermitComment";
    param10.DbType = DbType.String;
    if(objLeaveAnnounce.PermitComment!=null)
        param10.Value = objLeaveAnnounce.PermitComment;
    else
        param10.Value = DBNull.Value;
    DBManager.dbHelper.PrepareParameter(ref param10);
    command.Parameters.Add(param10);

    DbParameter param11 = command.CreateParameter();
    param11.ParameterName = "p11_StatisticId";
    param11.DbType = DbType.Int32;
    param11.Value = objLeaveAnnounce.StatisticId;
    DBManager.dbHelper.PrepareParameter(ref param11);
    command.Parameters.Add(param11);

    DbParameter param12 = command.CreateParameter();
    param12.ParameterName = "p12_ThirdAddresseeId";
    param12.DbType = DbType.Int32;
    param12.Value = objLeaveAnnounce.ThirdAddresseeId;
    DBManager.dbHelper.PrepareParameter(ref param12);
    command.Parameters.Add(param12);

    DbParameter param13 = command.CreateParameter();
    param13.ParameterName = "p13_RequestedBy";
    param13.DbType = DbType.Int32;
    param13.Value = objLeaveAnnounce.RequestedBy;
    DBManager.dbHelper.PrepareParameter(ref param13);
    command.Parameters.Add(param13);

    DbParameter param14 = command.CreateParameter();
    param14.ParameterName = "p14_Recipients";
    param14.DbType = DbType.String;
    if(objLeaveAnnounce.Recipients!=null)
        param14.Value = objLeaveAnnounce.Recipients;
    else
        param14.Value = DBNull.Value;
    DBManager.dbHelper.PrepareParameter(ref param14);
    command.Parameters.Add(param14);

    DbParameter param15 = command.CreateParameter();
    param15.ParameterName = "p15_ReplacementId";
    param15.DbType = DbType.Int32;
    param15.Value = objLeaveAnnounce.ReplacementId;
    DBManager.dbHelper.PrepareParameter(ref param15);
    command.Parameters.Add(param15);

    DbParameter param16 = command.CreateParameter();
    param16.ParameterName = "p16_IgnoreInTA";
    param16.DbType = DBManager.DbBoolType;
    param16.Value = objLeaveAnnounce.IgnoreInTA;
    DBManager.dbHelper.PrepareParameter(ref param16);
    command.Parameters.Add(param16);

    DbParameter param17 = command.CreateParameter();
    param17.ParameterName = "p17_MiddleAddresseeId";
    param17.DbType = DbType.Int32;
    param17.Value = objLeaveAnnounce.MiddleAddresseeId;
    DBManager.dbHelper.PrepareParameter(ref param17);
    command.Parameters.Add(param17);

    DbParameter param18 = command.CreateParameter();
    param18.ParameterName = "p18_IcsGuid";
    param18.DbType = DbType.String;
    if(objLeaveAnnounce.IcsGuid!=null)
        param18.Value = objLeaveAnnounce.IcsGuid;
    else
        param18.Value = DBNull.Value;
    DBManager.dbHelper.PrepareParameter(ref param18);
    command.Parameters.Add(param18);

    DbParameter param19 = command.CreateParameter();
    param19.ParameterName = "p19_IcsSequence";
    param19.DbType = DbType.Int32;
    // IcsSequence is nullable here. A missing value is bound as DBNull.Value, so the column is
    // stored as NULL.
    if(objLeaveAnnounce.IcsSequence.HasValue)
        param19.Value = objLeaveAnnounce.IcsSequence;
    else
        param19.Value = DBNull.Value;
    DBManager.dbHelper.PrepareParameter(ref param19);
    command.Parameters.Add(param19);
}
}
