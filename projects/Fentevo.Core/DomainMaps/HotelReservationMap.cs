/*
 * Maps HotelReservation objects to and from one database table through static methods. Each method
 * builds its SQL text from fragments stored once by SetSQLs, then runs it on a command from
 * DBManager.dbHelper. SetSQLs must run before any other method, since every statement is assembled
 * from those static strings, which are empty until then. Insert and Update bind the object's
 * fields through AddParameters. Reads turn each row into an object with MapFromReader, which reads
 * columns by position, so column order matters. Queries filtered by caller SQL bind DbMapParameter
 * lists, each passed through PrepareParameter before being added.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data;
using System.Transactions;
using log4net;
using Fentevo.DAL;
using Fentevo.Domain;


namespace Fentevo.DomainMaps {
public class HotelReservationMap {
	/// <summary>
	/// These fragments are static, so one set is shared by every caller in the process.
	/// InsertProperties is appended directly after the quoted table name with no separator, so it
	/// must bring its own leading space, column list and values part.
	/// </summary>
	protected static string InsertProperties = string.Empty;
	public static string SelectProperties { get; private set; } = string.Empty;
	protected static string UpdateProperties = string.Empty;
	/// <summary>
	/// Appended with no space before it, so it must begin with its own whitespace and keyword, and
	/// it must use the parameter name par_Id that Update, Select and Delete bind.
	/// </summary>
	protected static string PrimaryKeyWhereClause = string.Empty;
	protected static string TableName = string.Empty;

	/// <summary>
	/// Overwrites all five fragments at once with no checks; a later call changes the SQL used by
	/// every method from then on.
	/// </summary>
	public static void SetSQLs(string insert, string select, string update, string primaryKeyWhereClause, string tableName) {
		InsertProperties = insert;
		SelectProperties = select;
		UpdateProperties = update;
		PrimaryKeyWhereClause = primaryKeyWhereClause;
		TableName = tableName;
	}

	/// <summary>
	/// Prefixes each column by replacing every comma-space separator. For example, with
	/// SelectProperties "Id, TimeIn, TimeOut" and alias "r", the result is "r.Id, r.TimeIn,
	/// r.TimeOut". A separator written as a bare comma would leave the following column unprefixed.
	/// </summary>
	public static string SelectPropertiesWithAlias(string alias){
		string result = alias + "." + SelectProperties.Replace(", ", ", " + alias + ".");
		return result;
	}

	/// <summary>
	/// Binds the p1 to p19 parameters from AddParameters but no Id parameter, so InsertProperties
	/// must not refer to Id. Returns the key produced by ExecuteInsert.
	/// </summary>
	public static int Insert(HotelReservation objHotelReservation) {
		string sql = "INSERT INTO " + DAL.DBManager.IQC + TableName + DAL.DBManager.IQC + InsertProperties;
		using (FentevoCommand dbCommand = DAL.DBManager.dbHelper.CreateCommand()) {
			dbCommand.CommandText = sql;
			AddParameters(dbCommand, objHotelReservation);
			// Writes the new key back onto the caller's own object before returning it.
			objHotelReservation.Id = DBManager.dbHelper.ExecuteInsert(dbCommand, typeof(HotelReservation));
		}
		return objHotelReservation.Id;
	}

	/// <summary>
	/// Returns the number of affected rows, which is 0 when no row has the object's Id.
	/// UpdateProperties must use the same p-prefixed names that AddParameters binds.
	/// </summary>
	public static int Update(HotelReservation objHotelReservation) {
		string sql = "UPDATE " + DAL.DBManager.IQC + TableName + DAL.DBManager.IQC + " SET " + UpdateProperties + PrimaryKeyWhereClause;
		using (FentevoCommand dbCommand = DAL.DBManager.dbHelper.CreateCommand()) {
			dbCommand.CommandText = sql;
			// The key is bound as par_Id, the name PrimaryKeyWhereClause must use; the remaining
			// fields are added after it by AddParameters.
			DbParameter parameter = dbCommand.CreateParameter();
			parameter.DbType = DbType.Int32;
			parameter.ParameterName = "par_Id";
			parameter.Value = objHotelReservation.Id;
			dbCommand.Parameters.Add(parameter);
			AddParameters(dbCommand, objHotelReservation);
			return dbCommand.ExecuteNonQuery();
		}
	}

	/// <summary>
	/// Returns null when no row matches the id, and otherwise the mapped first row.
	/// </summary>
	public static HotelReservation? Select(int id) {
		string sql = "SELECT " + SelectProperties + " FROM " + DAL.DBManager.IQC + TableName + DAL.DBManager.IQC + PrimaryKeyWhereClause;

		using (FentevoCommand dbCommand = DAL.DBManager.dbHelper.CreateCommand()) {
			dbCommand.CommandText = sql;
			DbParameter parameter = dbCommand.CreateParameter();
			parameter.DbType = DbType.Int32;
			parameter.ParameterName = "par_Id";
			parameter.Value = id;
			dbCommand.Parameters.Add(parameter);

			// This placeholder is either replaced by MapFromReader or thrown away when null is
			// returned.
			HotelReservation objSelectedHotelReservation = new HotelReservation();

			using (DbDataReader dbReader = dbCommand.ExecuteReader(CommandBehavior.SingleRow)) {
				if (dbReader.HasRows && dbReader.Read()) {
					objSelectedHotelReservation = MapFromReader(dbReader);
				}
				else {
					return null;
				}
			}

			return objSelectedHotelReservation;
		}
	}

	/// <summary>
	/// Calls the two-argument overload with both arguments null, so it returns every row of the
	/// table unfiltered.
	/// </summary>
	public static List<HotelReservation> SelectAll() => SelectAll(null, null);

	/// <summary>
	/// cacheWhereClause is appended after one space, without PrepareWhereClause (unlike the Where
	/// methods), so it must carry its own WHERE keyword. dbParams are bound only when the list is
	/// non-null and non-empty.
	/// </summary>
	public static List<HotelReservation> SelectAll(string? cacheWhereClause = null, List<DbMapParameter>? dbParams=null) {
		List<HotelReservation> listOfObjects;
		
		string sql = "SELECT " + SelectProperties + " FROM " + DAL.DBManager.IQC + TableName + DAL.DBManager.IQC;

		if (cacheWhereClause != null) {
			sql = sql + " " + cacheWhereClause;
		}

		using (FentevoCommand dbCommand = DAL.DBManager.dbHelper.CreateCommand()) {
			// Fer proporcionar els parametres
			if (dbParams != null && dbParams.Count > 0) {
				foreach(DbMapParameter param in dbParams) {
					DbParameter parameter = dbCommand.CreateParameter();
					parameter.ParameterName = param.Name;
					parameter.DbType = param.ParamType;
					parameter.Value = param.Value; 
					// PrepareParameter takes the parameter by ref, so the object added next is
					// whatever the helper left in the variable.
					DAL.DBManager.dbHelper.PrepareParameter(ref parameter);
					dbCommand.Parameters.Add(parameter);
				}
			}
	
			dbCommand.CommandText = sql;
			
			listOfObjects = new List<HotelReservation>();
			
			using (DbDataReader dbReader = dbCommand.ExecuteReader()) {
				// Each row read becomes a new object. With no rows, the empty list is returned
				// rather than null.
				while (dbReader.HasRows && dbReader.Read()) {
					listOfObjects.Add(MapFromReader(dbReader));
				}
			}
		}
		
		return listOfObjects;
	}

	/// <summary>
	/// Delegates with limit and offset both 0.
	/// </summary>
	public static List<HotelReservation> SelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams) => SlicedSelectAllWhere(sqlWhere, dbParams, 0 ,0);
	public static List<HotelReservation> SlicedSelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams, int limit, int offset) {
		List<HotelReservation> listOfObjects;

		// The caller's clause is passed through PrepareWhereClause first and then joined to the
		// table name with a single space, so it must include its own WHERE keyword.
		sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);

		string sql = "SELECT " + SelectProperties + " FROM " + DAL.DBManager.IQC + TableName + DAL.DBManager.IQC + " " + sqlWhere;
		// The helper appends the limit and offset to the finished statement, so any ORDER BY must
		// already sit inside sqlWhere.
		sql = DBManager.dbHelper.AddOffsetLimitClauses(sql, limit, offset);
		using (FentevoCommand dbCommand = DAL.DBManager.dbHelper.CreateCommand()) {
			dbCommand.CommandText = sql;

			// Proporcionar els parametres
			if (dbParams != null && dbParams.Count > 0) {
				foreach(DbMapParameter param in dbParams) {
					DbParameter parameter = dbCommand.CreateParameter();
					parameter.ParameterName = param.Name;
					parameter.DbType = param.ParamType;
					parameter.Value = param.Value; 
					DAL.DBManager.dbHelper.PrepareParameter(ref parameter);
					dbCommand.Parameters.Add(parameter);
				}
			}
			
			listOfObjects = new List<HotelReservation>();
			
			using (DbDataReader dbReader = dbCommand.ExecuteReader()) {
				while (dbReader.HasRows && dbReader.Read()) {
					listOfObjects.Add(MapFromReader(dbReader));
				}
			}
			
		}
		
		return listOfObjects;
	}

	/// <summary>
	/// Delegates with limit and offset both 0. The caller supplies the whole statement, but
	/// MapFromReader still reads columns 0 to 19 by position. The selected columns must therefore
	/// follow that order, for example by using SelectProperties or SelectPropertiesWithAlias.
	/// </summary>
	public static List<HotelReservation> SelectAllCustom(string sql, List<DbMapParameter> dbParams) => SlicedSelectAllCustom(sql, dbParams, 0 ,0);
	public static List<HotelReservation> SlicedSelectAllCustom(string sql, List<DbMapParameter> dbParams, int limit, int offset) {
		List<HotelReservation> listOfObjects;

		// Here PrepareWhereClause is applied to the entire statement, not just a where clause.
		sql = DBManager.dbHelper.PrepareWhereClause(sql);
		sql = DBManager.dbHelper.AddOffsetLimitClauses(sql, limit, offset);

		using (FentevoCommand dbCommand = DAL.DBManager.dbHelper.CreateCommand()) {
			dbCommand.CommandText = sql;

			// Proporcionar els parametres
			if (dbParams != null && dbParams.Count > 0) {
				foreach(DbMapParameter param in dbParams) {
					DbParameter parameter = dbCommand.CreateParameter();
					parameter.ParameterName = param.Name;
					parameter.DbType = param.ParamType;
					parameter.Value = param.Value; 
					DAL.DBManager.dbHelper.PrepareParameter(ref parameter);
					dbCommand.Parameters.Add(parameter);
				}
			}
			
			listOfObjects = new List<HotelReservation>();
			
			using (DbDataReader dbReader = dbCommand.ExecuteReader()) {
				while (dbReader.HasRows && dbReader.Read()) {
					listOfObjects.Add(MapFromReader(dbReader));
				}
			}
			
		}
		
		return listOfObjects;
	}

	/// <summary>
	/// Requests at most one row (limit 1, offset 0) and returns it, or null if none match. Unless
	/// sqlWhere includes an ORDER BY, the database decides which matching row comes first.
	/// </summary>
	public static HotelReservation? SelectOneWhere(string sqlWhere, List<DbMapParameter> dbParams) {
		List<HotelReservation> listOfObjects = SlicedSelectAllWhere(sqlWhere, dbParams, 1, 0);
		if (listOfObjects != null && listOfObjects.Count>0) {
			return listOfObjects[0];
		} else {
			return null;
		}
	}
	
	/// <summary>
	/// Uses the same table name and where-clause handling as SlicedSelectAllWhere, but selects
	/// count(*).
	/// </summary>
	public static int Count(string sqlWhere, List<DbMapParameter> dbParams) {
		int result;
		
		sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
		
		string sql = "SELECT count(*) FROM " + DAL.DBManager.IQC + TableName + DAL.DBManager.IQC + " "+ sqlWhere;
		using (FentevoCommand dbCommand = DAL.DBManager.dbHelper.CreateCommand()) {
			dbCommand.CommandText = sql;

			if (dbParams != null && dbParams.Count > 0) {
				foreach(DbMapParameter param in dbParams) {
					DbParameter parameter = dbCommand.CreateParameter();
					parameter.ParameterName = param.Name;
					parameter.DbType = param.ParamType;
					parameter.Value = param.Value; 
					DAL.DBManager.dbHelper.PrepareParameter(ref parameter);
					dbCommand.Parameters.Add(parameter);
				}
			}
			
			// count(*) always yields a value, 0 when nothing matches. Convert.ToInt32 accepts
			// whichever numeric type the provider returns for it.
			result = Convert.ToInt32(dbCommand.ExecuteScalar());
		}

		return result;
	}

	/// <summary>
	/// Deletes by the object's Id only; the object itself is left unchanged. Returns the affected
	/// row count, 0 if the row was already gone.
	/// </summary>
	public static int Delete(HotelReservation objHotelReservation) {
		string sql = "DELETE FROM " + DAL.DBManager.IQC + TableName + DAL.DBManager.IQC + PrimaryKeyWhereClause;
		using (FentevoCommand dbCommand = DAL.DBManager.dbHelper.CreateCommand()) {
			dbCommand.CommandText = sql;
			
			DbParameter parameter = dbCommand.CreateParameter();
			parameter.DbType = DbType.Int32;
			parameter.ParameterName = "par_Id";
			parameter.Value = objHotelReservation.Id;
			dbCommand.Parameters.Add(parameter);
			
			return dbCommand.ExecuteNonQuery();
		}
	}

	/// <summary>
	/// If sqlWhere ends up empty, the statement has no filter and removes every row in the table.
	/// Returns the number of rows deleted.
	/// </summary>
	public static int DeleteAllWhere(string sqlWhere, List<DbMapParameter> dbParams) {
		int result;
		
		sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);

		string sql = "DELETE FROM " + DAL.DBManager.IQC + TableName + DAL.DBManager.IQC + " "+ sqlWhere;
		using (FentevoCommand dbCommand = DAL.DBManager.dbHelper.CreateCommand()) {
			dbCommand.CommandText = sql;
			
			if (dbParams != null && dbParams.Count > 0) {
				foreach(DbMapParameter param in dbParams) {
					DbParameter parameter = dbCommand.CreateParameter();
					parameter.ParameterName = param.Name;
					parameter.DbType = param.ParamType;
					parameter.Value = param.Value; 
					DAL.DBManager.dbHelper.PrepareParameter(ref parameter);
					dbCommand.Parameters.Add(parameter);
				}
			}
			
			// ExecuteNonQuery already returns an int, so the conversion leaves the value as it is.
			result = Convert.ToInt32(dbCommand.ExecuteNonQuery());
		}

		return result;
	}

	/// <summary>
	/// Reads columns 0 to 19 by ordinal, in the order SelectProperties must list them. A NULL
	/// column is skipped, so that property keeps the value a new HotelReservation starts with.
	/// </summary>
	public static HotelReservation MapFromReader(DbDataReader dbReader) {
		HotelReservation objHotelReservation = new HotelReservation();
		
if (!dbReader.IsDBNull(0)) objHotelReservation.Id = dbReader.GetInt32(0);
if (!dbReader.IsDBNull(1)) objHotelReservation.TimeIn = dbReader.GetDateTime(1);
if (!dbReader.IsDBNull(2)) objHotelReservation.TimeOut = dbReader.GetDateTime(2);
// The stored integer is cast straight to the enum, so a number with no named member is still
// accepted as is.
if (!dbReader.IsDBNull(3)) objHotelReservation.GuestType = (ReservationGuestType)dbReader.GetInt32(3);
if (!dbReader.IsDBNull(4)) objHotelReservation.Firstname = dbReader.GetString(4);
if (!dbReader.IsDBNull(5)) objHotelReservation.Lastname = dbReader.GetString(5);
if (!dbReader.IsDBNull(6)) objHotelReservation.NumberOfRooms = dbReader.GetInt32(6);
if (!dbReader.IsDBNull(7)) objHotelReservation.NumberOfAdults = dbReader.GetInt32(7);
if (!dbReader.IsDBNull(8)) objHotelReservation.NumberOfChildren = dbReader.GetInt32(8);
if (!dbReader.IsDBNull(9)) objHotelReservation.City = dbReader.GetString(9);
if (!dbReader.IsDBNull(10)) objHotelReservation.HotelRoomId = dbReader.GetInt32(10);
if (!dbReader.IsDBNull(11)) objHotelReservation.Comment = dbReader.GetString(11);
// Status uses the same unchecked integer-to-enum cast as GuestType.
if (!dbReader.IsDBNull(12)) objHotelReservation.Status = (ReservationStatus)dbReader.GetInt32(12);
if (!dbReader.IsDBNull(13)) objHotelReservation.PlaceId = dbReader.GetInt32(13);
if (!dbReader.IsDBNull(14)) objHotelReservation.RequestedBy = dbReader.GetInt32(14);
if (!dbReader.IsDBNull(15)) objHotelReservation.ForUserId = dbReader.GetInt32(15);
if (!dbReader.IsDBNull(16)) objHotelReservation.ProcessedBy = dbReader.GetInt32(16);
if (!dbReader.IsDBNull(17)) objHotelReservation.LastSendingTime = dbReader.GetDateTime(17);
if (!dbReader.IsDBNull(18)) objHotelReservation.SendCounter = dbReader.GetInt32(18);
if (!dbReader.IsDBNull(19)) objHotelReservation.GroupReasonId = dbReader.GetInt32(19);
		
		return objHotelReservation;
	}

	/// <summary>
	/// Binds 19 fields, p1_TimeIn to p19_GroupReasonId, and never Id. Insert and Update depend on
	/// InsertProperties and UpdateProperties using exactly these names. Date fields take
	/// DBManager.DbDateType and the rest take an explicit DbType; each parameter passes through
	/// PrepareParameter before being added.
	/// </summary>
	public static void AddParameters(FentevoCommand command, HotelReservation objHotelReservation) {
DbParameter par0 = command.CreateParameter();
par0.ParameterName = "p1_TimeIn";
par0.DbType = DBManager.DbDateType;
par0.Value = objHotelReservation.TimeIn;
DAL.DBManager.dbHelper.PrepareParameter(ref par0);
command.Parameters.Add(par0);
DbParameter par1 = command.CreateParameter();
par1.ParameterName = "p2_TimeOut";
par1.DbType = DBManager.DbDateType;
par1.Value = objHotelReservation.TimeOut;
DAL.DBManager.dbHelper.PrepareParameter(ref par1);
command.Parameters.Add(par1);
DbParameter par2 = command.CreateParameter();
par2.ParameterName = "p3_GuestType";
par2.DbType = DbType.Int32;
// The enum value itself is assigned while DbType is set to Int32; Status below is handled the same
// way.
par2.Value = objHotelReservation.GuestType;
DAL.DBManager.dbHelper.PrepareParameter(ref par2);
command.Parameters.Add(par2);
DbParameter par3 = command.CreateParameter();
par3.ParameterName = "p4_Firstname";
par3.DbType = DbType.String;
// A null string is sent as DBNull.Value, so the column is written as NULL. City and Comment follow
// the same pattern.
if(objHotelReservation.Firstname != null)
par3.Value = objHotelReservation.Firstname;
else
par3.Value = DBNull.Value;
DAL.DBManager.dbHelper.PrepareParameter(ref par3);
command.Parameters.Add(par3);
DbParameter par4 = command.CreateParameter();
par4.ParameterName = "p5_Lastname";
par4.DbType = DbType.String;
if(objHotelReservation.Lastname != null)
par4.Value = objHotelReservation.Lastname;
else
par4.Value = DBNull.Value;
DAL.DBManager.dbHelper.PrepareParameter(ref par4);
command.Parameters.Add(par4);
DbParameter par5 = command.CreateParameter();
par5.ParameterName = "p6_NumberOfRooms";
par5.DbType = DbType.Int32;
par5.Value = objHotelReservation.NumberOfRooms;
DAL.DBManager.dbHelper.PrepareParameter(ref par5);
command.Parameters.Add(par5);
DbParameter par6 = command.CreateParameter();
par6.ParameterName = "p7_NumberOfAdults";
par6.DbType = DbType.Int32;
par6.Value = objHotelReservation.NumberOfAdults;
DAL.DBManager.dbHelper.PrepareParameter(ref par6);
command.Parameters.Add(par6);
DbParameter par7 = command.CreateParameter();
par7.ParameterName = "p8_NumberOfChildren";
par7.DbType = DbType.Int32;
par7.Value = objHotelReservation.NumberOfChildren;
DAL.DBManager.dbHelper.PrepareParameter(ref par7);
command.Parameters.Add(par7);
DbParameter par8 = command.CreateParameter();
par8.ParameterName = "p9_City";
par8.DbType = DbType.String;
if(objHotelReservation.City != null)
par8.Value = objHotelReservation.City;
else
par8.Value = DBNull.Value;
DAL.DBManager.dbHelper.PrepareParameter(ref par8);
command.Parameters.Add(par8);
DbParameter par9 = command.CreateParameter();
par9.ParameterName = "p10_HotelRoomId";
par9.DbType = DbType.Int32;
par9.Value = objHotelReservation.HotelRoomId;
DAL.DBManager.dbHelper.PrepareParameter(ref par9);
command.Parameters.Add(par9);
DbParameter par10 = command.CreateParameter();
par10.ParameterName = "p11_Comment";
par10.DbType = DbType.String;
if(objHotelReservation.Comment != null)
par10.Value = objHotelReservation.Comment;
else
par10.Value = DBNull.Value;
DAL.DBManager.dbHelper.PrepareParameter(ref par10);
command.Parameters.Add(par10);
DbParameter par11 = command.CreateParameter();
par11.ParameterName = "p12_Status";
par11.DbType = DbType.Int32;
par11.Value = objHotelReservation.Status;
DAL.DBManager.dbHelper.PrepareParameter(ref par11);
command.Parameters.Add(par11);
DbParameter par12 = command.CreateParameter();
par12.ParameterName = "p13_PlaceId";
par12.DbType = DbType.Int32;
par12.Value = objHotelReservation.PlaceId;
DAL.DBManager.dbHelper.PrepareParameter(ref par12);
command.Parameters.Add(par12);
DbParameter par13 = command.CreateParameter();
par13.ParameterName = "p14_RequestedBy";
par13.DbType = DbType.Int32;
par13.Value = objHotelReservation.RequestedBy;
DAL.DBManager.dbHelper.PrepareParameter(ref par13);
command.Parameters.Add(par13);
DbParameter par14 = command.CreateParameter();
par14.ParameterName = "p15_ForUserId";
par14.DbType = DbType.Int32;
par14.Value = objHotelReservation.ForUserId;
DAL.DBManager.dbHelper.PrepareParameter(ref par14);
command.Parameters.Add(par14);
DbParameter par15 = command.CreateParameter();
par15.ParameterName = "p16_ProcessedBy";
par15.DbType = DbType.Int32;
par15.Value = objHotelReservation.ProcessedBy;
DAL.DBManager.dbHelper.PrepareParameter(ref par15);
command.Parameters.Add(par15);
DbParameter par16 = command.CreateParameter();
// LastSendingTime is bound with the shared date type like TimeIn and TimeOut, and its value is
// assigned directly with no DBNull substitution.
par16.ParameterName = "p17_LastSendingTime";
par16.DbType = DBManager.DbDateType;
par16.Value = objHotelReservation.LastSendingTime;
DAL.DBManager.dbHelper.PrepareParameter(ref par16);
command.Parameters.Add(par16);
DbParameter par17 = command.CreateParameter();
par17.ParameterName = "p18_SendCounter";
par17.DbType = DbType.Int32;
par17.Value = objHotelReservation.SendCounter;
DAL.DBManager.dbHelper.PrepareParameter(ref par17);
command.Parameters.Add(par17);
DbParameter par18 = command.CreateParameter();
par18.ParameterName = "p19_GroupReasonId";
par18.DbType = DbType.Int32;
par18.Value = objHotelReservation.GroupReasonId;
DAL.DBManager.dbHelper.PrepareParameter(ref par18);
command.Parameters.Add(par18);
	}
}
}
