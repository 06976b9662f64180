/*
 * Reads and writes UserCard rows through static methods that build SQL by joining fixed keywords
 * with five static fragments stored by SetSQLs. The table name is wrapped on both sides in
 * DBManager.IQC. Every method takes its command from DBManager.dbHelper, binds values as
 * DbParameters and disposes the command when it returns. Reads funnel through MapFromReader, which
 * maps columns by position, and Insert and Update both bind the row's fields through
 * AddParameters. SetSQLs must run before any other member, since every statement is assembled from
 * the fragments it stores, and those fragments are shared by all callers.
 */
using Fentevo.DAL;
using Fentevo.Domain;
using Fentevo.DomainMapper;
using PelmeRia;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
namespace Fentevo.DomainMaps{
/// <summary>
/// Stateless apart from the static SQL fragments, so every call in the process uses the same table
/// and column layout.
/// </summary>
public class UserCardMap   {
#region MEMBERS
    /// <summary>
    /// Appended straight after the quoted table name in Insert, so it must hold the whole column
    /// list and VALUES part, with placeholders named p1_Deleted through p24_PublicKey to match
    /// AddParameters.
    /// </summary>
    protected static string InsertProperties = string.Empty;
    /// <summary>
    /// Column list whose order must match the ordinals MapFromReader reads (0 for id up to 24 for
    /// PublicKey). It can be read from outside, but only SetSQLs can change it.
    /// </summary>
    static public string SelectProperties { get; private set; } = string.Empty;
    /// <summary>
    /// Placed between " SET " and PrimaryKeyWhereClause in Update, so its placeholders must use the
    /// same p1_ to p24_ names that AddParameters binds.
    /// </summary>
    protected static string UpdateProperties = string.Empty;
    /// <summary>
    /// Concatenated with no separating space in Update, Select and Delete, so it must begin with
    /// its own whitespace and refer to the par_Id parameter those methods add.
    /// </summary>
    protected static string PrimaryKeyWhereClause = string.Empty;
    /// <summary>
    /// Stored without quoting; every statement adds DBManager.IQC on both sides itself.
    /// </summary>
    protected static string TableName = string.Empty;

#endregion



#region SQLS
    /// <summary>
    /// Replaces all five fragments at once without locking. A statement built after this call uses
    /// the new values, while commands already built keep their old text.
    /// </summary>
    static public void SetSQLs(string insert, string select, string update, string primaryKeyWhereClause, string tableName) {
        InsertProperties = insert;
        SelectProperties = select;
        UpdateProperties = update;
        PrimaryKeyWhereClause = primaryKeyWhereClause;
        TableName = tableName;
    }
    /// <summary>
    /// Prefixes each column with the alias by prefixing the whole string once and then each ", "
    /// separator. For example, "id, Deleted, UserId" with alias "u" gives "u.id, u.Deleted,
    /// u.UserId". A separator written any other way, such as a bare comma, gets no prefix.
    /// </summary>
    static public string SelectPropertiesWithAlias(string alias) {
        string select = alias + "." + SelectProperties.Replace(", ", ", " + alias + ".");
        return select;
    }

#endregion



#region CRUD METHODS
    /// <summary>
    /// Binds only the 24 non-key fields, so no id parameter is sent. The id returned by
    /// ExecuteInsert is written back into the passed object, so the caller's instance holds the new
    /// key as well as the return value.
    /// </summary>
    static public int Insert(UserCard objUserCard) {
        string sql = "INSERT INTO " + DBManager.IQC + TableName + DBManager.IQC + InsertProperties;
        // The using block disposes the command after ExecuteInsert, whether it returns or throws.
        using(FentevoCommand command = DBManager.dbHelper.CreateCommand()) {
            command.CommandText = sql;
            AddParameters(command, objUserCard);
            objUserCard.Id = DBManager.dbHelper.ExecuteInsert(command, typeof(UserCard));
        }
        return objUserCard.Id;
    }
    /// <summary>
    /// Returns the row count from ExecuteNonQuery, which is zero when no row has the object's Id.
    /// par_Id is added before the 24 field parameters from AddParameters.
    /// </summary>
    static public int Update(UserCard objUserCard) {
        string sql = "UPDATE " + DBManager.IQC + TableName + DBManager.IQC + " SET " + UpdateProperties + PrimaryKeyWhereClause;
        using(FentevoCommand command = DBManager.dbHelper.CreateCommand()) {
            command.CommandText = sql;
            DbParameter paramId = command.CreateParameter();
            paramId.DbType = DbType.Int32;
            paramId.ParameterName = "par_Id";
            paramId.Value = objUserCard.Id;
            command.Parameters.Add(paramId);
            AddParameters(command, objUserCard);
            return command.ExecuteNonQuery();
        }
    }
    /// <summary>
    /// Looks up one row by key and returns null when none is found. The returned object is built by
    /// MapFromReader, not by the placeholder created before the read.
    /// </summary>
    static public UserCard Select(int id) {
        string sql = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC + PrimaryKeyWhereClause;
        using(FentevoCommand command = DBManager.dbHelper.CreateCommand()) {
            command.CommandText = sql;
            DbParameter paramId = command.CreateParameter();
            paramId.DbType = DbType.Int32;
            paramId.ParameterName = "par_Id";
            paramId.Value = id;
            command.Parameters.Add(paramId);
            UserCard objUserCard = new UserCard();
            // SingleRow tells the provider that at most one row is wanted, which suits a lookup by
            // primary key.
            using(DbDataReader reader = command.ExecuteReader(CommandBehavior.SingleRow)) {
                if(reader.HasRows && reader.Read()) {
                    objUserCard = MapFromReader(reader);
                } else {
                    // Returning from inside both using blocks still disposes the reader and then
                    // the command.
                    return null;
                }
            }
            return objUserCard;
        }
    }
    /// <summary>
    /// A one-argument call binds to this overload rather than the one with optional parameters. It
    /// passes no extra clause and no parameters, so the only filter is the Deleted check when
    /// includeDeleted is false.
    /// </summary>
    static public List<UserCard> SelectAll(bool includeDeleted) {
        return SelectAll(includeDeleted, null, null);
    }
    /// <summary>
    /// When both filters are given, the cache clause goes in first and the Deleted filter is
    /// appended after it, joined with "and" when the cache clause already starts with WHERE and
    /// with "where" otherwise.
    /// </summary>
    static public List<UserCard> SelectAll(bool includeDeleted, string cacheWhereClause = null, List<DbMapParameter> dbParams = null) {
        string sql = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC ;
        if(cacheWhereClause != null)
            sql = sql + " " + cacheWhereClause;
        using(FentevoCommand command = DBManager.dbHelper.CreateCommand()) {
            if(includeDeleted == false) {
                // The test trims leading whitespace and ignores case, so " WHERE UserId=@u" counts
                // as already having a WHERE. A null clause counts as having none.
                bool hasWhere = cacheWhereClause != null && cacheWhereClause.TrimStart().StartsWith("where", StringComparison.OrdinalIgnoreCase);
                // For example, with cacheWhereClause "where UserId=@u" and includeDeleted false,
                // the text ends "where UserId=@u and Deleted=" followed by DbParamChar and
                // "deleted".
                sql = sql + (hasWhere ? " and" : " where") + " Deleted=" + DBManager.DbParamChar + "deleted";
                DbParameter paramDeleted = command.CreateParameter();
                // The parameter is named without DbParamChar, even though the SQL text puts
                // DbParamChar before the placeholder.
                paramDeleted.ParameterName = "deleted";
                paramDeleted.DbType = DbType.Boolean;
                // Always false, so this branch keeps only rows whose Deleted column is false.
                paramDeleted.Value = false;
                DBManager.dbHelper.PrepareParameter(ref paramDeleted);
                command.Parameters.Add(paramDeleted);
            }
            // Caller parameters are added after the Deleted parameter, and their names must match
            // the placeholders written in cacheWhereClause.
            if(dbParams != null && dbParams.Count > 0) {
                foreach(var param in dbParams) {
                        DbParameter dbParam = command.CreateParameter();
                        dbParam.ParameterName = param.Name;
                        dbParam.DbType = param.ParamType;
                        dbParam.Value = param.Value;
                        DBManager.dbHelper.PrepareParameter(ref dbParam);
                        command.Parameters.Add(dbParam);
                }
            }
            // CommandText is set only here because sql is still being extended inside the
            // includeDeleted branch above.
            command.CommandText = sql;
            List<UserCard> resultList = new List<UserCard>();
            using(DbDataReader reader = command.ExecuteReader()) {
                // An empty result gives an empty list, never null.
                while(reader.HasRows && reader.Read()) {
                    resultList.Add(MapFromReader(reader));
                }
            }
            return resultList;
        }
    }
    /// <summary>
    /// Passes zero for both limit and offset. How zero is handled is up to AddOffsetLimitClauses.
    /// </summary>
    static public List<UserCard> SelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams) {
        return SlicedSelectAllWhere(sqlWhere, dbParams, 0, 0);
    }
    /// <summary>
    /// Returns the rows matching a caller-written clause, passed through PrepareWhereClause, with
    /// the limit and offset clauses from dbHelper applied to the whole statement.
    /// </summary>
    static public List<UserCard> SlicedSelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams, int limit, int offset) {
        sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
        // The prepared clause is joined after a single space, so it has to supply its own WHERE
        // keyword if it filters.
        string sql = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;
        // Limit and offset are applied after the WHERE text so that the helper wraps the finished
        // statement.
        sql = DBManager.dbHelper.AddOffsetLimitClauses(sql, limit, offset);
        using(FentevoCommand command = DBManager.dbHelper.CreateCommand()) {
            command.CommandText = sql;
            // The names in dbParams must match the placeholders written in sqlWhere. A null or
            // empty list adds nothing.
            if(dbParams != null && dbParams.Count > 0) {
                foreach(var param in dbParams) {
                        DbParameter dbParam = command.CreateParameter();
                        dbParam.ParameterName = param.Name;
                        dbParam.DbType = param.ParamType;
                        dbParam.Value = param.Value;
                        DBManager.dbHelper.PrepareParameter(ref dbParam);
                        command.Parameters.Add(dbParam);
                } 
            }
            List<UserCard> resultList = new List<UserCard>();
            using(DbDataReader reader = command.ExecuteReader()) {
                while(reader.HasRows && reader.Read()) {
                    resultList.Add(MapFromReader(reader));
                }
            }
            return resultList;
        }
    }
    static public List<UserCard> SelectAllCustom(string sql, List<DbMapParameter> dbParams) {
        return SlicedSelectAllCustom(sql, dbParams, 0, 0);
    }
    /// <summary>
    /// The caller writes the whole statement, and its select list must follow the column order of
    /// SelectProperties, because MapFromReader reads by position from 0 to 24.
    /// </summary>
    static public List<UserCard> SlicedSelectAllCustom(string sql, List<DbMapParameter> dbParams, int limit, int offset) {
        // PrepareWhereClause is applied to the full statement here, not just to a WHERE fragment.
        sql = DBManager.dbHelper.PrepareWhereClause(sql);
        sql = DBManager.dbHelper.AddOffsetLimitClauses(sql, limit, offset);
        using(FentevoCommand command = DBManager.dbHelper.CreateCommand()) {
            command.CommandText = sql;
            if(dbParams != null && dbParams.Count > 0) {
                foreach(var param in dbParams) {
                        DbParameter dbParam = command.CreateParameter();
                        dbParam.ParameterName = param.Name;
                        dbParam.DbType = param.ParamType;
                        dbParam.Value = param.Value;
                        DBManager.dbHelper.PrepareParameter(ref dbParam);
                        command.Parameters.Add(dbParam);
                } 
            }
            List<UserCard> resultList = new List<UserCard>();
            using(DbDataReader reader = command.ExecuteReader()) {
                while(reader.HasRows && reader.Read()) {
                    resultList.Add(MapFromReader(reader));
                }
            }
            return resultList;
        }
    }
    /// <summary>
    /// Asks for at most one row (limit 1, offset 0) and returns it, or null when nothing matches.
    /// Which row comes first depends on any ORDER BY in sqlWhere.
    /// </summary>
    static public UserCard SelectOneWhere(string sqlWhere, List<DbMapParameter> dbParams) {
        var result = SlicedSelectAllWhere(sqlWhere, dbParams, 1, 0);
        if(result != null && result.Count > 0)
            return result[0];
        return null;
    }

    /// <summary>
    /// Counts the rows matching the prepared clause, using the same parameter binding as the select
    /// methods.
    /// </summary>
    static public int Count(string sqlWhere, List<DbMapParameter> dbParams) {
        sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
        string sql = "SELECT count(*) FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;
        using(FentevoCommand command = DBManager.dbHelper.CreateCommand()) {
            command.CommandText = sql;
            if(dbParams != null && dbParams.Count > 0) {
                foreach(var param in dbParams) {
                        DbParameter dbParam = command.CreateParameter();
                        dbParam.ParameterName = param.Name;
                        dbParam.DbType = param.ParamType;
                        dbParam.Value = param.Value;
                        DBManager.dbHelper.PrepareParameter(ref dbParam);
                        command.Parameters.Add(dbParam);
                }
            } 
            // Convert.ToInt32 accepts whatever numeric type the provider returns for count(*). A
            // count above Int32.MaxValue throws OverflowException.
            int result = Convert.ToInt32(command.ExecuteScalar());
            return result;
        }
    }
    /// <summary>
    /// Removes the row outright by key, unlike the Deleted flag that SelectAll filters on. Only
    /// objUserCard.Id is read, and the result is the number of rows removed.
    /// </summary>
    static public int Delete(UserCard objUserCard) {
        string sql = "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC + PrimaryKeyWhereClause;
        using(FentevoCommand command = DBManager.dbHelper.CreateCommand()) {
            command.CommandText = sql;
            DbParameter paramId = command.CreateParameter();
            paramId.DbType = DbType.Int32;
            paramId.ParameterName = "par_Id";
            paramId.Value = objUserCard.Id;
            command.Parameters.Add(paramId);
            return command.ExecuteNonQuery();
        }
    }
    /// <summary>
    /// Deletes every row matching the prepared clause and returns the number of rows removed.
    /// </summary>
    static public int DeleteAllWhere(string sqlWhere, List<DbMapParameter> dbParams) {
        sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
        string sql = "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;
        using(FentevoCommand command = DBManager.dbHelper.CreateCommand()) {
            command.CommandText = sql;
            if(dbParams != null && dbParams.Count > 0) {
                foreach(var param in dbParams) {
                        DbParameter dbParam = command.CreateParameter();
                        dbParam.ParameterName = param.Name;
                        dbParam.DbType = param.ParamType;
                        dbParam.Value = param.Value;
                        DBManager.dbHelper.PrepareParameter(ref dbParam);
                        command.Parameters.Add(dbParam);
                } 
            }
            int result = Convert.ToInt32(command.ExecuteNonQuery());
            return result;
        }
    }


#endregion




#region UTILS
    /// <summary>
    /// Builds a UserCard from the reader's current row by column position, not by name, following
    /// the order in the comment below. Null columns are skipped, so those properties keep whatever
    /// value a new UserCard starts with.
    /// </summary>
    static public UserCard MapFromReader(DbDataReader dbReader) {
        UserCard objUserCard = new UserCard();
            // id,Deleted,UserId,Card,Pin,UseKeypad,Status,ValidFrom,ValidTill,AccessGroupId,LostCard,MobileCard,UserReferenceId,Card3ProKeyStatus,Card3ProKeyStatusChangedAt,CardType,CardDescription,HolderId,HolderType,AssignedStatus,CardMediaType,VehicleRegistrationPlate,IsPassCard,CardToken,PublicKey
        if(!dbReader.IsDBNull(0))
            objUserCard.Id = dbReader.GetInt32(0);
        // Booleans go through Convert.ToBoolean on the raw value, so both a bool and a numeric
        // column work. Any nonzero number maps to true.
        if(!dbReader.IsDBNull(1))
            objUserCard.Deleted = Convert.ToBoolean(dbReader.GetValue(1));
        if(!dbReader.IsDBNull(2))
            objUserCard.UserId = dbReader.GetInt32(2);
        if(!dbReader.IsDBNull(3))
            objUserCard.Card = dbReader.GetString(3);
        if(!dbReader.IsDBNull(4))
            objUserCard.Pin = dbReader.GetString(4);
        if(!dbReader.IsDBNull(5))
            objUserCard.UseKeypad = Convert.ToBoolean(dbReader.GetValue(5));
        // The cast from Int32 has no range check, so a stored number with no matching
        // UserCardStatus member is still assigned as is.
        if(!dbReader.IsDBNull(6))
            objUserCard.Status = (UserCardStatus)dbReader.GetInt32(6);
        // GetDateTime requires the provider to return a date type for this column. A column stored
        // as text would throw here.
        if(!dbReader.IsDBNull(7))
            objUserCard.ValidFrom = dbReader.GetDateTime(7);
        if(!dbReader.IsDBNull(8))
            objUserCard.ValidTill = dbReader.GetDateTime(8);
        if(!dbReader.IsDBNull(9))
            objUserCard.AccessGroupId = dbReader.GetInt32(9);
        if(!dbReader.IsDBNull(10))
            objUserCard.LostCard = Convert.ToBoolean(dbReader.GetValue(10));
        if(!dbReader.IsDBNull(11))
            objUserCard.MobileCard = Convert.ToBoolean(dbReader.GetValue(11));
        if(!dbReader.IsDBNull(12))
            objUserCard.UserReferenceId = dbReader.GetInt32(12);
        // The key status and the time it changed (column 14) are read separately, so either can be
        // null while the other is set.
        if(!dbReader.IsDBNull(13))
            objUserCard.Card3ProKeyStatus = (UserCardKeyStatus)dbReader.GetInt32(13);
        if(!dbReader.IsDBNull(14))
            objUserCard.Card3ProKeyStatusChangedAt = dbReader.GetDateTime(14);
        if(!dbReader.IsDBNull(15))
            objUserCard.CardType = (UserCardType)dbReader.GetInt32(15);
        if(!dbReader.IsDBNull(16))
            objUserCard.CardDescription = dbReader.GetString(16);
        if(!dbReader.IsDBNull(17))
            objUserCard.HolderId = dbReader.GetInt32(17);
        if(!dbReader.IsDBNull(18))
            objUserCard.HolderType = (CardHolderType)dbReader.GetInt32(18);
        if(!dbReader.IsDBNull(19))
            objUserCard.AssignedStatus = (AssignedStatus)dbReader.GetInt32(19);
        // Column 20 is read into CardMediaType as a UserIDType, even though the matching column is
        // named CardMediaType.
        if(!dbReader.IsDBNull(20))
            objUserCard.CardMediaType = (UserIDType)dbReader.GetInt32(20);
        if(!dbReader.IsDBNull(21))
            objUserCard.VehicleRegistrationPlate = dbReader.GetString(21);
        if(!dbReader.IsDBNull(22))
            objUserCard.IsPassCard = Convert.ToBoolean(dbReader.GetValue(22));
        if(!dbReader.IsDBNull(23))
            objUserCard.CardToken = dbReader.GetString(23);
        // PublicKey is the last column, index 24. Any column added after it must also be appended
        // to SelectProperties at the same position.
        if(!dbReader.IsDBNull(24))
            objUserCard.PublicKey = dbReader.GetString(24);
        return objUserCard;
    }

    /// <summary>
    /// Adds 24 parameters, p1_Deleted through p24_PublicKey, in column order, and both Insert and
    /// Update depend on them. String fields that are null are sent as DBNull.Value. Value fields
    /// are always bound as they are, and each parameter passes through PrepareParameter before it
    /// is added.
    /// </summary>
    static public void AddParameters(FentevoCommand command, UserCard objUserCard) {
            DbParameter paramp1_Deleted = command.CreateParameter();
            paramp1_Deleted.ParameterName = "p1_Deleted";
            // The DbType for booleans comes from DBManager.DbBoolType rather than a fixed DbType,
            // so the database-specific mapping is chosen there.
            paramp1_Deleted.DbType = DBManager.DbBoolType;
            paramp1_Deleted.Value = objUserCard.Deleted;
            DBManager.dbHelper.PrepareParameter(ref paramp1_Deleted);
            command.Parameters.Add(paramp1_Deleted);
            DbParameter paramp2_UserId = command.CreateParameter();
            paramp2_UserId.ParameterName = "p2_UserId";
            paramp2_UserId.DbType = DbType.Int32;
            paramp2_UserId.Value = objUserCard.UserId;
            DBManager.dbHelper.PrepareParameter(ref paramp2_UserId);
            command.Parameters.Add(paramp2_UserId);
            DbParameter paramp3_Card = command.CreateParameter();
            paramp3_Card.ParameterName = "p3_Card";
            paramp3_Card.DbType = DbType.String;
            // Sending DBNull.Value for a null string writes SQL NULL, and MapFromReader turns that
            // back into an unset property on read.
            if(objUserCard.Card!=null)
                paramp3_Card.Value = objUserCard.Card;
            else
                paramp3_Card.Value = DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref paramp3_Card);
            command.Parameters.Add(paramp3_Card);
            DbParameter paramp4_Pin = command.CreateParameter();
            paramp4_Pin.ParameterName = "p4_Pin";
            paramp4_Pin.DbType = DbType.String;
            if(objUserCard.Pin!=null)
                paramp4_Pin.Value = objUserCard.Pin;
            else
                paramp4_Pin.Value = DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref paramp4_Pin);
            command.Parameters.Add(paramp4_Pin);
            DbParameter paramp5_UseKeypad = command.CreateParameter();
            paramp5_UseKeypad.ParameterName = "p5_UseKeypad";
            paramp5_UseKeypad.DbType = DBManager.DbBoolType;
            paramp5_UseKeypad.Value = objUserCard.UseKeypad;
            DBManager.dbHelper.PrepareParameter(ref paramp5_UseKeypad);
            command.Parameters.Add(paramp5_UseKeypad);
            DbParameter paramp6_Status = command.CreateParameter();
            paramp6_Status.ParameterName = "p6_Status";
            paramp6_Status.DbType = DbType.Int32;
            // The enum value itself is stored with DbType.Int32, so the provider converts it to
            // its underlying number.
            paramp6_Status.Value = objUserCard.Status;
            DBManager.dbHelper.PrepareParameter(ref paramp6_Status);
            command.Parameters.Add(paramp6_Status);
            DbParameter paramp7_ValidFrom = command.CreateParameter();
            paramp7_ValidFrom.ParameterName = "p7_ValidFrom";
            // Date parameters take their DbType from DBManager.DbDateType, the same way booleans
            // use DbBoolType.
            paramp7_ValidFrom.DbType = DBManager.DbDateType;
            paramp7_ValidFrom.Value = objUserCard.ValidFrom;
            DBManager.dbHelper.PrepareParameter(ref paramp7_ValidFrom);
            command.Parameters.Add(paramp7_ValidFrom);
            DbParameter paramp8_ValidTill = command.CreateParameter();
            paramp8_ValidTill.ParameterName = "p8_ValidTill";
            paramp8_ValidTill.DbType = DBManager.DbDateType;
            paramp8_ValidTill.Value = objUserCard.ValidTill;
            DBManager.dbHelper.PrepareParameter(ref paramp8_ValidTill);
            command.Parameters.Add(paramp8_ValidTill);
            DbParameter paramp9_AccessGroupId = command.CreateParameter();
            paramp9_AccessGroupId.ParameterName = "p9_AccessGroupId";
            paramp9_AccessGroupId.DbType = DbType.Int32;
            paramp9_AccessGroupId.Value = objUserCard.AccessGroupId;
            DBManager.dbHelper.PrepareParameter(ref paramp9_AccessGroupId);
            command.Parameters.Add(paramp9_AccessGroupId);
            DbParameter paramp10_LostCard = command.CreateParameter();
            paramp10_LostCard.ParameterName = "p10_LostCard";
            paramp10_LostCard.DbType = DBManager.DbBoolType;
            paramp10_LostCard.Value = objUserCard.LostCard;
            DBManager.dbHelper.PrepareParameter(ref paramp10_LostCard);
            command.Parameters.Add(paramp10_LostCard);
            DbParameter paramp11_MobileCard = command.CreateParameter();
            paramp11_MobileCard.ParameterName = "p11_MobileCard";
            paramp11_MobileCard.DbType = DBManager.DbBoolType;
            paramp11_MobileCard.Value = objUserCard.MobileCard;
            DBManager.dbHelper.PrepareParameter(ref paramp11_MobileCard);
            command.Parameters.Add(paramp11_MobileCard);
            DbParameter paramp12_UserReferenceId = command.CreateParameter();
            paramp12_UserReferenceId.ParameterName = "p12_UserReferenceId";
            paramp12_UserReferenceId.DbType = DbType.Int32;
            paramp12_UserReferenceId.Value = objUserCard.UserReferenceId;
            DBManager.dbHelper.PrepareParameter(ref paramp12_UserReferenceId);
            command.Parameters.Add(paramp12_UserReferenceId);
            DbParameter paramp13_Card3ProKeyStatus = command.CreateParameter();
            paramp13_Card3ProKeyStatus.ParameterName = "p13_Card3ProKeyStatus";
            paramp13_Card3ProKeyStatus.DbType = DbType.Int32;
            // Card3ProKeyStatus and its change time (p14) are bound independently, so updating one
            // without the other leaves the two out of step.
            paramp13_Card3ProKeyStatus.Value = objUserCard.Card3ProKeyStatus;
            DBManager.dbHelper.PrepareParameter(ref paramp13_Card3ProKeyStatus);
            command.Parameters.Add(paramp13_Card3ProKeyStatus);
            DbParameter paramp14_Card3ProKeyStatusChangedAt = command.CreateParameter();
            paramp14_Card3ProKeyStatusChangedAt.ParameterName = "p14_Card3ProKeyStatusChangedAt";
            paramp14_Card3ProKeyStatusChangedAt.DbType = DBManager.DbDateType;
            paramp14_Card3ProKeyStatusChangedAt.Value = objUserCard.Card3ProKeyStatusChangedAt;
            DBManager.dbHelper.PrepareParameter(ref paramp14_Card3ProKeyStatusChangedAt);
            command.Parameters.Add(paramp14_Card3ProKeyStatusChangedAt);
            DbParameter paramp15_CardType = command.CreateParameter();
            paramp15_CardType.ParameterName = "p15_CardType";
            paramp15_CardType.DbType = DbType.Int32;
            // CardType, HolderType, AssignedStatus and CardMediaType follow the same rule: the
            // enum value is bound with DbType.Int32 and read back with a cast in MapFromReader.
            paramp15_CardType.Value = objUserCard.CardType;
            DBManager.dbHelper.PrepareParameter(ref paramp15_CardType);
            command.Parameters.Add(paramp15_CardType);
            DbParameter paramp16_CardDescription = command.CreateParameter();
            paramp16_CardDescription.ParameterName = "p16_CardDescription";
            paramp16_CardDescription.DbType = DbType.String;
            if(objUserCard.CardDescription!=null)
                paramp16_CardDescription.Value = objUserCard.CardDescription;
            else
                paramp16_CardDescription.Value = DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref paramp16_CardDescription);
            command.Parameters.Add(paramp16_CardDescription);
            DbParameter paramp17_HolderId = command.CreateParameter();
            paramp17_HolderId.ParameterName = "p17_HolderId";
            paramp17_HolderId.DbType = DbType.Int32;
            paramp17_HolderId.Value = objUserCard.HolderId;
            DBManager.dbHelper.PrepareParameter(ref paramp17_HolderId);
            command.Parameters.Add(paramp17_HolderId);
            DbParameter paramp18_HolderType = command.CreateParameter();
            paramp18_HolderType.ParameterName = "p18_HolderType";
            paramp18_HolderType.DbType = DbType.Int32;
            paramp18_HolderType.Value = objUserCard.HolderType;
            DBManager.dbHelper.PrepareParameter(ref paramp18_HolderType);
            command.Parameters.Add(paramp18_HolderType);
            DbParameter paramp19_AssignedStatus = command.CreateParameter();
            paramp19_AssignedStatus.ParameterName = "p19_AssignedStatus";
            paramp19_AssignedStatus.DbType = DbType.Int32;
            paramp19_AssignedStatus.Value = objUserCard.AssignedStatus;
            DBManager.dbHelper.PrepareParameter(ref paramp19_AssignedStatus);
            command.Parameters.Add(paramp19_AssignedStatus);
            DbParameter paramp20_CardMediaType = command.CreateParameter();
            paramp20_CardMediaType.ParameterName = "p20_CardMediaType";
            paramp20_CardMediaType.DbType = DbType.Int32;
            paramp20_CardMediaType.Value = objUserCard.CardMediaType;
            DBManager.dbHelper.PrepareParameter(ref paramp20_CardMediaType);
            command.Parameters.Add(paramp20_CardMediaType);
            DbParameter paramp21_VehicleRegistrationPlate = command.CreateParameter();
            paramp21_VehicleRegistrationPlate.ParameterName = "p21_VehicleRegistrationPlate";
            paramp21_VehicleRegistrationPlate.DbType = DbType.String;
            // VehicleRegistrationPlate, CardToken and PublicKey use the same null-to-DBNull rule
            // as Card and Pin.
            if(objUserCard.VehicleRegistrationPlate!=null)
                paramp21_VehicleRegistrationPlate.Value = objUserCard.VehicleRegistrationPlate;
            else
                paramp21_VehicleRegistrationPlate.Value = DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref paramp21_VehicleRegistrationPlate);
            command.Parameters.Add(paramp21_VehicleRegistrationPlate);
            DbParameter paramp22_IsPassCard = command.CreateParameter();
            paramp22_IsPassCard.ParameterName = "p22_IsPassCard";
            paramp22_IsPassCard.DbType = DBManager.DbBoolType;
            paramp22_IsPassCard.Value = objUserCard.IsPassCard;
            DBManager.dbHelper.PrepareParameter(ref paramp22_IsPassCard);
            command.Parameters.Add(paramp22_IsPassCard);
            DbParameter paramp23_CardToken = command.CreateParameter();
            paramp23_CardToken.ParameterName = "p23_CardToken";
            paramp23_CardToken.DbType = DbType.String;
            if(objUserCard.CardToken!=null)
                paramp23_CardToken.Value = objUserCard.CardToken;
            else
                paramp23_CardToken.Value = DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref paramp23_CardToken);
            command.Parameters.Add(paramp23_CardToken);
            DbParameter paramp24_PublicKey = command.CreateParameter();
            paramp24_PublicKey.ParameterName = "p24_PublicKey";
            paramp24_PublicKey.DbType = DbType.String;
            // This is the last parameter. A new column needs a p25 parameter here and a matching
            // placeholder in the insert and update fragments.
            if(objUserCard.PublicKey!=null)
                paramp24_PublicKey.Value = objUserCard.PublicKey;
            else
                paramp24_PublicKey.Value = DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref paramp24_PublicKey);
            command.Parameters.Add(paramp24_PublicKey);
    }

#endregion
}
}
