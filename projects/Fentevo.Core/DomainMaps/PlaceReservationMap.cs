/*
 * Reads and writes PlaceReservation objects as rows of one database table, building each SQL
 * statement by joining text fragments held in static fields with the table name wrapped in
 * DBManager.IQC on both sides. SetSQLs has to run before any other call, because every fragment
 * starts as an empty string. Each CRUD method gets a command from DBManager.dbHelper, binds
 * parameters (the "par_Id" key, the six field parameters from AddParameters, or a caller's
 * DbMapParameter list), runs it, and turns result rows into objects through MapFromReader. The
 * sliced methods hand limit and offset to the helper, and the unsliced where-style calls pass 0
 * for both.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Fentevo.DAL;
using Fentevo.Domain.AddonReservations;
namespace Fentevo.DomainMaps {
  public class PlaceReservationMap
  {
    #region Properties
    /// <summary>
    /// These fragments are static, so one SetSQLs call sets them for every caller in the process,
    /// and a later call replaces all five at once.
    /// </summary>
    static protected string InsertProperties = string.Empty;
    /// <summary>
    /// Columns are read back by position in MapFromReader, so this list must name Id, userId,
    /// locationId, reservationStart, reservationEnd, reservedOn and reservationState in that order.
    /// </summary>
    static public string SelectProperties { get; private set; } = string.Empty;
    static protected string UpdateProperties = string.Empty;
    static protected string PrimaryKeyWhereClause = string.Empty;
    static protected string TableName = string.Empty;
    #endregion Properties
    /// <summary>
    /// Every fragment is joined to its neighbours with no separator added. InsertProperties follows
    /// the quoted table name directly, and PrimaryKeyWhereClause follows the table name or
    /// UpdateProperties directly, so any spaces must be part of the fragments themselves.
    /// </summary>
    static public void SetSQLs(string insert, string select, string update, string primaryKeyWhereClause, string tableName) {
      PlaceReservationMap.InsertProperties = insert;
      PlaceReservationMap.SelectProperties = select;
      PlaceReservationMap.UpdateProperties = update;
      PlaceReservationMap.PrimaryKeyWhereClause = primaryKeyWhereClause;
      PlaceReservationMap.TableName = tableName;
    } // SetSQLs

    #region Public Static Methods
    /// <summary>
    /// Prefixes the first column and every column that follows a ", " separator. For example, "Id,
    /// userId" with alias "r" gives "r.Id, r.userId". A comma with no space after it is not
    /// followed by a prefix.
    /// </summary>
    static public string SelectPropertiesWithAlias(string alias) {
      string properties = @alias + "." + PlaceReservationMap.SelectProperties.Replace(", ", ", " + @alias + ".");
      return properties;
    }
    #region CRUD
    /// <summary>
    /// Only the six AddParameters values are bound, so InsertProperties must refer to p1_userId
    /// through p6_reservationState. The key returned by ExecuteInsert is written back onto the
    /// passed object before it is returned.
    /// </summary>
    static public int Insert(PlaceReservation objPlaceReservation) {
      string sql = "INSERT INTO " +
                   DBManager.IQC + PlaceReservationMap.TableName + DBManager.IQC +
                   PlaceReservationMap.InsertProperties;
      //Create new connection
      using (FentevoCommand command = DBManager.dbHelper.CreateCommand()) {
        command.CommandText = sql;
        PlaceReservationMap.AddParameters(command, objPlaceReservation);
        objPlaceReservation.Id = DBManager.dbHelper.ExecuteInsert(command, typeof(PlaceReservation));
      } //end using

      return objPlaceReservation.Id;
    } // Insert

    /// <summary>
    /// Binds par_Id and then the six field parameters. It returns the number of rows affected,
    /// which is 0 when no row has that Id.
    /// </summary>
    static public int Update(PlaceReservation objPlaceReservation) {
      string sql = "UPDATE " + DBManager.IQC + PlaceReservationMap.TableName + DBManager.IQC +
                   " SET " + PlaceReservationMap.UpdateProperties + PlaceReservationMap.PrimaryKeyWhereClause;
      //Create new connection
      using (FentevoCommand command = DBManager.dbHelper.CreateCommand()) {
        command.CommandText = sql;

        DbParameter param_Id = command.CreateParameter();
        param_Id.DbType = DbType.Int32;
        param_Id.ParameterName = "par_Id";
        param_Id.Value = objPlaceReservation.Id;
        command.Parameters.Add(param_Id);

        PlaceReservationMap.AddParameters(command, objPlaceReservation);
        return command.ExecuteNonQuery();
      } //end using
    }

    /// <summary>
    /// Binds the id as par_Id for PrimaryKeyWhereClause. CommandBehavior.SingleRow asks the
    /// provider for at most one row.
    /// </summary>
    static public PlaceReservation Select(int id) {
      string sql = "SELECT " + PlaceReservationMap.SelectProperties +
                    " FROM " + DBManager.IQC + PlaceReservationMap.TableName + DBManager.IQC +
                    PlaceReservationMap.PrimaryKeyWhereClause;
      //Create new connection

      using (FentevoCommand command = DBManager.dbHelper.CreateCommand()) {
        command.CommandText = sql;

        DbParameter param_Id = command.CreateParameter();
        param_Id.DbType = DbType.Int32;
        param_Id.ParameterName = "par_Id";
        param_Id.Value = id;
        command.Parameters.Add(param_Id);

        PlaceReservation objPlaceReservationToReturn = new PlaceReservation();
        using (DbDataReader dbDataReader = command.ExecuteReader(CommandBehavior.SingleRow)) {
          // When there is no row, the method returns null and the empty object made above is
          // dropped.
          if (dbDataReader.HasRows && dbDataReader.Read())
            objPlaceReservationToReturn = PlaceReservationMap.MapFromReader(dbDataReader);
          else
            return null;
        } //end using

        return objPlaceReservationToReturn;
      } //end using
    } // Select

    /// <summary>
    /// A call with no arguments binds to this overload rather than the one with optional
    /// parameters. It passes nulls, so the result is every row with no extra clause.
    /// </summary>
    static public List<PlaceReservation> SelectAll() {
      return PlaceReservationMap.SelectAll(null, null);
    }

    /// <summary>
    /// cacheWhereClause is appended as written after one space. Unlike the where-style methods, it
    /// is not passed through PrepareWhereClause and no limit or offset is added.
    /// </summary>
    static public List<PlaceReservation> SelectAll(string cacheWhereClause = null, List<DbMapParameter> dbParams = null) {
      string sql = "SELECT " + PlaceReservationMap.SelectProperties +
                   " FROM " + DBManager.IQC + PlaceReservationMap.TableName + DBManager.IQC;
      if(cacheWhereClause != null)
        sql += " " + cacheWhereClause;

      using (FentevoCommand command = DBManager.dbHelper.CreateCommand()) {
        if(dbParams != null && dbParams.Count > 0) {
          foreach(DbMapParameter param in dbParams) {
            DbParameter dbparam = command.CreateParameter();
            dbparam.ParameterName = param.Name;
            dbparam.DbType = param.ParamType;
            dbparam.Value = param.Value;

            DBManager.dbHelper.PrepareParameter(ref dbparam);
            command.Parameters.Add(dbparam);
          } //end foreach
        }

        command.CommandText = sql;
        List<PlaceReservation> listToReturn = new List<PlaceReservation>();
        using (DbDataReader dbDataReader = command.ExecuteReader()) {
          // Each row read is mapped by position into a new object, and an empty result gives an
          // empty list rather than null.
          while (dbDataReader.HasRows && dbDataReader.Read()) {
            listToReturn.Add(PlaceReservationMap.MapFromReader(dbDataReader));
          }
        } //end using

        return listToReturn;
      } //end using
    } // SelectAll

    /// <summary>
    /// Delegates with limit and offset both 0. What 0 means is left to AddOffsetLimitClauses.
    /// </summary>
    static public List<PlaceReservation>SelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams) {
      return SlicedSelectAllWhere(sqlWhere, dbParams, 0, 0);
    }

    static public List<PlaceReservation> SlicedSelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams, int limit, int offset) {
      // The caller's clause is normalised by the helper before it is joined to the SELECT.
      sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
      string sql = "SELECT " + PlaceReservationMap.SelectProperties +
                   " FROM " + DBManager.IQC + PlaceReservationMap.TableName + DBManager.IQC +
                   " " + sqlWhere;
      // The slice is applied to the whole statement after the where clause has been added.
      sql = DBManager.dbHelper.AddOffsetLimitClauses(sql, limit, offset);
      //Create new connection
      using(FentevoCommand command = DBManager.dbHelper.CreateCommand()) {
        command.CommandText = sql;

        if(dbParams != null && dbParams.Count > 0) {
          foreach(DbMapParameter param in dbParams) {
            DbParameter dbparam = command.CreateParameter();
            dbparam.ParameterName = param.Name;
            dbparam.DbType = param.ParamType;
            dbparam.Value = param.Value;

            // Passed by ref, so the object added to the command is whatever the helper leaves in
            // dbparam.
            DBManager.dbHelper.PrepareParameter(ref dbparam);
            command.Parameters.Add(dbparam);
          } //end foreach
        }

        List<PlaceReservation> listToReturn = new List<PlaceReservation>();
        using(DbDataReader dbDataReader = command.ExecuteReader()) {
          while(dbDataReader.HasRows && dbDataReader.Read()) {
            listToReturn.Add(PlaceReservationMap.MapFromReader(dbDataReader));
          }
        } //end using

        return listToReturn;
      } //end using
    }

    static public List<PlaceReservation> SelectAllCustom(string sql, List<DbMapParameter> dbParams) {
      return SlicedSelectAllCustom(sql, dbParams, 0, 0);
    }

    /// <summary>
    /// The caller supplies the whole statement. Its column list must follow MapFromReader's ordinal
    /// order, because rows are read by position. PrepareWhereClause runs on the full text here, not
    /// just on a where clause.
    /// </summary>
    static public List<PlaceReservation> SlicedSelectAllCustom(string sql, List<DbMapParameter> dbParams, int limit, int offset) {
      sql = DBManager.dbHelper.PrepareWhereClause(sql);
      sql = DBManager.dbHelper.AddOffsetLimitClauses(sql, limit, offset);
      //Create new connection
      using (FentevoCommand command = DBManager.dbHelper.CreateCommand()) {
        command.CommandText = sql;

        if (dbParams != null && dbParams.Count > 0) {
          foreach (DbMapParameter param in dbParams) {
            DbParameter dbparam = command.CreateParameter();
            dbparam.ParameterName = param.Name;
            dbparam.DbType = param.ParamType;
            dbparam.Value = param.Value;

            DBManager.dbHelper.PrepareParameter(ref dbparam);
            command.Parameters.Add(dbparam);
          } //end foreach
        }

        List<PlaceReservation> listToReturn = new List<PlaceReservation>();
        using (DbDataReader dbDataReader = command.ExecuteReader()) {
          while (dbDataReader.HasRows && dbDataReader.Read()) {
            listToReturn.Add(PlaceReservationMap.MapFromReader(dbDataReader));
          }
        } //end using

        return listToReturn;
      } //end using
    }

    /// <summary>
    /// Requests a slice of one row at offset 0 and returns that row, or null when the slice is
    /// empty.
    /// </summary>
    static public PlaceReservation SelectOneWhere(string sqlWhere, List<DbMapParameter> dbParams) {
      List<PlaceReservation> pomList = SlicedSelectAllWhere(sqlWhere, dbParams, 1, 0);
      if(pomList != null && pomList.Count > 0)
        return pomList[0];
      return null;
    }

    /// <summary>
    /// Uses the same clause preparation and parameter binding as SlicedSelectAllWhere but runs
    /// count(*) with no slice.
    /// </summary>
    static public int Count(string sqlWhere, List<DbMapParameter> dbParams) {
      sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
      string sql = "SELECT count(*) FROM " + DBManager.IQC + PlaceReservationMap.TableName + DBManager.IQC +
                   " " + sqlWhere;
      //Create new connection
      using (FentevoCommand command = DBManager.dbHelper.CreateCommand()) {
        command.CommandText = sql;

        if(dbParams != null && dbParams.Count > 0) {
          foreach(DbMapParameter param in dbParams) {
            DbParameter dbparam = command.CreateParameter();
            dbparam.ParameterName = param.Name;
            dbparam.DbType = param.ParamType;
            dbparam.Value = param.Value;

            DBManager.dbHelper.PrepareParameter(ref dbparam);
            command.Parameters.Add(dbparam);
          } //end foreach
        }

        // Convert.ToInt32 accepts whichever numeric type the provider returns for count(*), such
        // as a 64-bit value, as long as it fits in an int.
        int intToReturn = Convert.ToInt32(command.ExecuteScalar());
        return intToReturn;
      } //end using
    } // Count

    /// <summary>
    /// Only objPlaceReservation.Id is read, as par_Id, and the method returns the number of rows
    /// removed.
    /// </summary>
    static public int Delete(PlaceReservation objPlaceReservation) {
      string sql = "DELETE FROM " + DBManager.IQC + PlaceReservationMap.TableName + DBManager.IQC +
                   PlaceReservationMap.PrimaryKeyWhereClause;
      //Create new connection
      using (FentevoCommand command = DBManager.dbHelper.CreateCommand()) {
        command.CommandText = sql;

        DbParameter param_Id = command.CreateParameter();
        param_Id.DbType = DbType.Int32;
        param_Id.ParameterName = "par_Id";
        param_Id.Value = objPlaceReservation.Id;
        command.Parameters.Add(param_Id);
        return command.ExecuteNonQuery();
      } //end using
    } // Delete

    /// <summary>
    /// Returns the number of rows deleted by the prepared clause, with the caller's parameters
    /// bound as in the select methods.
    /// </summary>
    static public int DeleteAllWhere(string sqlWhere, List<DbMapParameter> dbParams) {
      sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
      string sql = "DELETE FROM " + DBManager.IQC + PlaceReservationMap.TableName + DBManager.IQC +
                   " " + sqlWhere;
      //Create new connection
      using (FentevoCommand command = DBManager.dbHelper.CreateCommand()) {
        command.CommandText = sql;

        if(dbParams != null && dbParams.Count > 0) {
          foreach(DbMapParameter param in dbParams) {
            DbParameter dbparam = command.CreateParameter();
            dbparam.ParameterName = param.Name;
            dbparam.DbType = param.ParamType;
            dbparam.Value = param.Value;

            DBManager.dbHelper.PrepareParameter(ref dbparam);
            command.Parameters.Add(dbparam);
          } //end foreach
        }

        int intToReturn = Convert.ToInt32(command.ExecuteNonQuery());
        return intToReturn;
      } //end using
    } // DeleteAllWhere
    #endregion CRUD
    #endregion Public Static Methods

    #region Create Objects Methods
    /// <summary>
    /// Shared by Insert and Update, so the names p1_userId through p6_reservationState must match
    /// those used in InsertProperties and UpdateProperties. Each parameter passes through
    /// PrepareParameter by ref before it is added, and the three date fields use
    /// DBManager.DbDateType instead of a fixed DbType.
    /// </summary>
    static public void AddParameters(FentevoCommand command, PlaceReservation objPlaceReservation) {
      DbParameter param_userId = command.CreateParameter();
      param_userId.ParameterName = "p1_userId";
      param_userId.DbType = DbType.Int32;
      param_userId.Value = objPlaceReservation.userId;
      DBManager.dbHelper.PrepareParameter(ref param_userId);
      command.Parameters.Add(param_userId);

      DbParameter param_locationId = command.CreateParameter();
      param_locationId.ParameterName = "p2_locationId";
      param_locationId.DbType = DbType.Int32;
      param_locationId.Value = objPlaceReservation.locationId;
      DBManager.dbHelper.PrepareParameter(ref param_locationId);
      command.Parameters.Add(param_locationId);

      DbParameter param_reservationStart = command.CreateParameter();
      param_reservationStart.ParameterName = "p3_reservationStart";
      param_reservationStart.DbType = DBManager.DbDateType;
      param_reservationStart.Value = objPlaceReservation.reservationStart;
      DBManager.dbHelper.PrepareParameter(ref param_reservationStart);
      command.Parameters.Add(param_reservationStart);

      DbParameter param_reservationEnd = command.CreateParameter();
      param_reservationEnd.ParameterName = "p4_reservationEnd";
      param_reservationEnd.DbType = DBManager.DbDateType;
      param_reservationEnd.Value = objPlaceReservation.reservationEnd;
      DBManager.dbHelper.PrepareParameter(ref param_reservationEnd);
      command.Parameters.Add(param_reservationEnd);

      DbParameter param_reservedOn = command.CreateParameter();
      param_reservedOn.ParameterName = "p5_reservedOn";
      param_reservedOn.DbType = DBManager.DbDateType;
      param_reservedOn.Value = objPlaceReservation.reservedOn;
      DBManager.dbHelper.PrepareParameter(ref param_reservedOn);
      command.Parameters.Add(param_reservedOn);

      DbParameter param_reservationState = command.CreateParameter();
      param_reservationState.ParameterName = "p6_reservationState";
      param_reservationState.DbType = DbType.Int32;
      // The enum value is bound with DbType.Int32, and MapFromReader casts the stored integer back
      // to the enum.
      param_reservationState.Value = objPlaceReservation.reservationState;
      DBManager.dbHelper.PrepareParameter(ref param_reservationState);
      command.Parameters.Add(param_reservationState);
    } // AddParameters

    /// <summary>
    /// Reads columns 0 to 6 by position. A column that is NULL is skipped, so its property keeps
    /// the value set by new PlaceReservation().
    /// </summary>
    static public PlaceReservation MapFromReader(DbDataReader dbReader) {
      PlaceReservation objPlaceReservationToReturn = new PlaceReservation();

      if(!dbReader.IsDBNull(0)) objPlaceReservationToReturn.Id = dbReader.GetInt32(0);
      if(!dbReader.IsDBNull(1)) objPlaceReservationToReturn.userId = dbReader.GetInt32(1);
      if(!dbReader.IsDBNull(2)) objPlaceReservationToReturn.locationId = dbReader.GetInt32(2);
      if(!dbReader.IsDBNull(3)) objPlaceReservationToReturn.reservationStart = dbReader.GetDateTime(3);
      if(!dbReader.IsDBNull(4)) objPlaceReservationToReturn.reservationEnd = dbReader.GetDateTime(4);
      if(!dbReader.IsDBNull(5)) objPlaceReservationToReturn.reservedOn = dbReader.GetDateTime(5);
      // A C# cast from int to an enum does not check the value, so an integer with no named member
      // still becomes a ReservationState without an error.
      if(!dbReader.IsDBNull(6)) objPlaceReservationToReturn.reservationState = (PlaceReservation.ReservationState)dbReader.GetInt32(6);

      return objPlaceReservationToReturn;
    } // MapFromReader
    #endregion Create Objects Methods
  } //end class
} // end namespace
