/*
 * Maps PhoneCall objects to and from rows of one database table using ADO.NET commands whose SQL
 * is built by string concatenation. The table name and the insert, select, update and primary-key
 * fragments live in static fields that SetSQLs must fill before any other method runs; until then
 * they are empty strings and every statement is incomplete. Each method builds a command from
 * DAL.DBManager.dbHelper, binds parameters and executes it. Row-returning methods hand each row to
 * MapFromReader, which reads columns by position. Insert and Update share AddParameters for every
 * column except Id, and Update, Select and Delete bind the key as par_Id. The fragments are
 * static, so one configuration serves every caller in the process.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Collections.Generic;
using Fentevo.Domain.Crm;
namespace Fentevo.DomainMaps
{
	
	public class PhoneCallMap
	{
		
		/// <summary>
		/// Appended directly after the quoted table name, so it carries its own leading spacing and
		/// everything after the table name; the parameters it names are bound by AddParameters.
		/// </summary>
		protected static String InsertProperties = String.Empty;
		
		/// <summary>
		/// Column list for every generated SELECT; its column order must match ordinals 0 to 16
		/// read by MapFromReader, or values land in the wrong properties or fail to convert.
		/// </summary>
		public static string SelectProperties
        {
			get;
			private set;
		} = String.Empty;
		
		/// <summary>
		/// Placed after " SET " and followed immediately by PrimaryKeyWhereClause, so it holds only
		/// the column assignments.
		/// </summary>
		protected static String UpdateProperties = String.Empty;
		
		/// <summary>
		/// Concatenated with no separating space in Update, Select and Delete, so it must start
		/// with its own whitespace; it filters on the parameter those methods bind as par_Id.
		/// </summary>
		protected static String PrimaryKeyWhereClause = String.Empty;
		
		/// <summary>
		/// Every statement wraps this name in DAL.DBManager.IQC on both sides.
		/// </summary>
		protected static String TableName = String.Empty;
		
		/// <summary>
		/// Overwrites all five fragments together; later calls replace the SQL for every caller at
		/// once.
		/// </summary>
		public static void SetSQLs(String insert, String select, String update, String primaryKeyWhereClause, String tableName) 
		{
			InsertProperties = insert;
			SelectProperties = select;
			UpdateProperties = update;
			PrimaryKeyWhereClause = primaryKeyWhereClause;
			TableName = tableName;
		}
		
		public static string SelectPropertiesWithAlias(string alias)
        {
			// Prefixes the first column and each column following ", " with the alias:
			// SelectProperties "Id, Deleted, State" with alias "p" gives "p.Id, p.Deleted,
			// p.State". Columns separated any other way, such as a comma with no space, keep no
			// prefix.
			string value = alias+"."+SelectProperties.Replace(", ", ", "+alias+".");
			return value;
		}
		
		public static int Insert(PhoneCall objPhoneCall)
		{
			// InsertProperties supplies everything after the table name, including the parameter
			// placeholders filled by AddParameters.
			String sql = "INSERT INTO " + DAL.DBManager.IQC + TableName + DAL.DBManager.IQC + InsertProperties;
			using (var command = DAL.DBManager.dbHelper.CreateCommand())
			{
				command.CommandText = sql;
				AddParameters(command, objPhoneCall);
				// The id returned by ExecuteInsert is written back onto the passed object, so the
				// caller's instance changes as well as receiving the return value.
				objPhoneCall.Id = DAL.DBManager.dbHelper.ExecuteInsert(command, typeof(PhoneCall));
			}
			return objPhoneCall.Id;
		}
		
		
		/// <summary>
		/// Returns the affected row count; 0 means no row carried objPhoneCall.Id.
		/// </summary>
		public static int Update(PhoneCall objPhoneCall)
		{
			String sql = "UPDATE " + DAL.DBManager.IQC + TableName + DAL.DBManager.IQC + " SET " + UpdateProperties + PrimaryKeyWhereClause;
			using (var command = DAL.DBManager.dbHelper.CreateCommand())
			{
				command.CommandText = sql;
				// parameter Id
				DbParameter parId = command.CreateParameter();
				parId.DbType = DbType.Int32;
		        parId.ParameterName = "par_Id";
		        parId.Value = objPhoneCall.Id;
		        command.Parameters.Add(parId);
				// Adds the p1 to p16 column parameters after par_Id, so the command holds
				// seventeen parameters in all.
				AddParameters(command, objPhoneCall);
				int rowsAffected = command.ExecuteNonQuery();
				return rowsAffected;
			}
		}
		
		
		public static PhoneCall Select(int id)
		{
			// PrimaryKeyWhereClause limits the query to the row whose key equals par_Id.
			String sql = "SELECT " + SelectProperties + " FROM " + DAL.DBManager.IQC + TableName + DAL.DBManager.IQC + PrimaryKeyWhereClause;
			using (var command = DAL.DBManager.dbHelper.CreateCommand())
			{
				command.CommandText = sql;
				// parameter Id
		        DbParameter parId = command.CreateParameter();
		        parId.DbType = DbType.Int32;
		        parId.ParameterName = "par_Id";
		        parId.Value = id;
		        command.Parameters.Add(parId);

		        //construct the object
		        PhoneCall objPhoneCall = new PhoneCall();
		        // SingleRow lets the provider stop after the first row, which suffices for a key
		        // lookup.
		        using (DbDataReader reader = command.ExecuteReader(CommandBehavior.SingleRow))
		        {
					// No matching row returns null rather than an empty object; the instance
					// created above is only kept when it is replaced by MapFromReader.
					if (reader.HasRows && reader.Read())
	                {
						objPhoneCall = MapFromReader(reader);
					}
					else return null;
				}
				return objPhoneCall;
			}
		}

		/// <summary>
		/// A call with one argument binds to this overload, which passes no clause and no
		/// parameters.
		/// </summary>
		public static List<PhoneCall> SelectAll(bool includeDeleted)
        {
			return SelectAll(includeDeleted, null, null);
		}

		/// <summary>
		/// When both cacheWhereClause and includeDeleted=false are given, " and Deleted=..." is
		/// appended after the caller's clause.
		/// </summary>
		public static List<PhoneCall> SelectAll(bool includeDeleted, string cacheWhereClause = null, List<DAL.DbMapParameter> dbParams = null)
		{
			// The caller's clause is appended verbatim after a space, before any Deleted filter is
			// added.
			String sql = "SELECT " + SelectProperties + " FROM " + DAL.DBManager.IQC + TableName + DAL.DBManager.IQC;
			if(cacheWhereClause != null) sql += " " + cacheWhereClause;
			using (var command = DAL.DBManager.dbHelper.CreateCommand())
			{
				if(!includeDeleted)
				{
					// Chooses " where" when the caller's clause is null or whitespace, else "
					// and"; a clause "where UserId=5" becomes "where UserId=5 and Deleted="
					// followed by DbParamChar and "deleted".
					sql += (string.IsNullOrWhiteSpace(cacheWhereClause) ? " where" : " and") + " Deleted=" + DAL.DBManager.DbParamChar + "deleted";
					// parameter deleted
					var parDeleted = command.CreateParameter();
					// Named without a prefix to match the placeholder written above; bound as
					// DbType.Boolean false, so only rows not flagged deleted match.
					parDeleted.ParameterName = "deleted";
					parDeleted.DbType = DbType.Boolean;
					parDeleted.Value = false;
					DAL.DBManager.dbHelper.PrepareParameter(ref parDeleted);
					command.Parameters.Add(parDeleted);
				}
				// Caller parameters are added after the deleted parameter and must match names
				// used in cacheWhereClause.
				if(dbParams != null && dbParams.Count > 0)
				{
					foreach(var param in dbParams)
					{
						var dbParam = command.CreateParameter();
						dbParam.ParameterName = param.Name;
						dbParam.DbType = param.ParamType;
						dbParam.Value = param.Value;
						DAL.DBManager.dbHelper.PrepareParameter(ref dbParam);
						command.Parameters.Add(dbParam);
					}
				}
		        // Construct the list
		        command.CommandText = sql;
		        
		        List<PhoneCall> retVal = new List<PhoneCall>();
		        using (DbDataReader reader = command.ExecuteReader())
		        {
					// An empty result produces an empty list, never null.
					while (reader.HasRows && reader.Read())
	                {
						// read objects 
						retVal.Add(MapFromReader(reader));
					}
				}
				return retVal;
			}
		}
		
		
		public static List<PhoneCall> SelectAllWhere(string sqlWhere, List<DAL.DbMapParameter> dbParams)
		{
			// Passes 0 for limit and offset; what zero means is decided by AddOffsetLimitClauses.
			return SlicedSelectAllWhere(sqlWhere, dbParams, 0, 0);
		}
		
		public static List<PhoneCall> SlicedSelectAllWhere(string sqlWhere, List<DAL.DbMapParameter> dbParams, int limit, int offset)
		{
			// The clause passes through PrepareWhereClause before being appended after a space, so
			// callers give the clause text and not a whole statement.
			sqlWhere = DAL.DBManager.dbHelper.PrepareWhereClause(sqlWhere);
			String sql = "SELECT " + SelectProperties + " FROM " + DAL.DBManager.IQC + TableName + DAL.DBManager.IQC + " " + sqlWhere;
			// Slicing is added to the finished statement, after the where clause.
			sql = DAL.DBManager.dbHelper.AddOffsetLimitClauses(sql, limit, offset);
			using (var command = DAL.DBManager.dbHelper.CreateCommand())
			{
				command.CommandText = sql;

				if(dbParams != null && dbParams.Count > 0)
				{
					foreach(DAL.DbMapParameter param in dbParams)
					{
						DbParameter dbParam = command.CreateParameter();
						dbParam.ParameterName = param.Name;
						dbParam.DbType = param.ParamType;
						dbParam.Value = param.Value;
						DAL.DBManager.dbHelper.PrepareParameter(ref dbParam);
						command.Parameters.Add(dbParam);
					}
				}
		        // Construct the list
		        List<PhoneCall> retVal = new List<PhoneCall>();
		        using (DbDataReader reader = command.ExecuteReader())
		        {
					while (reader.HasRows && reader.Read())
	                {
						// read objects 
						retVal.Add(MapFromReader(reader));
					}
				}
				return retVal;
			}
		}
		
		
		public static List<PhoneCall> SelectAllCustom(string sql, List<DAL.DbMapParameter> dbParams)
		{
			// Same zero limit and offset as SelectAllWhere, applied to a full caller-written
			// statement.
			return SlicedSelectAllCustom(sql, dbParams, 0, 0);
		}

		
		public static List<PhoneCall> SlicedSelectAllCustom(string sql, List<DAL.DbMapParameter> dbParams, int limit, int offset)
		{
			string customSQL = sql;
			// PrepareWhereClause runs over the whole custom statement, not just a where clause;
			// its columns must still follow the ordinal order MapFromReader expects.
			customSQL = DAL.DBManager.dbHelper.PrepareWhereClause(customSQL);
			customSQL = DAL.DBManager.dbHelper.AddOffsetLimitClauses(customSQL, limit, offset);
			using (var command = DAL.DBManager.dbHelper.CreateCommand())
			{
				command.CommandText = customSQL;
				// parameters
				if(dbParams != null && dbParams.Count > 0)
				{
					foreach(DAL.DbMapParameter param in dbParams)
					{
						DbParameter dbParam = command.CreateParameter();
						dbParam.ParameterName = param.Name;
						dbParam.DbType = param.ParamType;
						dbParam.Value = param.Value;
						DAL.DBManager.dbHelper.PrepareParameter(ref dbParam);
						command.Parameters.Add(dbParam);
					}
				}
		        // Construct the list
		        List<PhoneCall> retVal = new List<PhoneCall>();
		        using (DbDataReader reader = command.ExecuteReader())
		        {
					while (reader.HasRows && reader.Read())
	                {
						// read objects 
						retVal.Add(MapFromReader(reader));
					}
				}
				return retVal;
			}
		}
		
		
		public static PhoneCall SelectOneWhere(string sqlWhere, List<DAL.DbMapParameter> dbParams)
		{
			// Requests at most one row from offset 0 and returns it, or null when nothing matches.
			var objList = SlicedSelectAllWhere(sqlWhere, dbParams, 1, 0);
			if(objList != null && objList.Count > 0) return objList[0];
			else return null;
		}
		
		
		public static int Count(string sqlWhere, List<DAL.DbMapParameter> dbParams)
		{
			// The prepared clause is the only filter on the count.
			sqlWhere = DAL.DBManager.dbHelper.PrepareWhereClause(sqlWhere);
			string sql = "SELECT count(*) FROM " + DAL.DBManager.IQC + TableName + DAL.DBManager.IQC + " " + sqlWhere;
			using (var command = DAL.DBManager.dbHelper.CreateCommand())
			{
				command.CommandText = sql;

				if(dbParams != null && dbParams.Count > 0)
				{
					foreach(DAL.DbMapParameter param in dbParams)
					{
						DbParameter dbParam = command.CreateParameter();
						dbParam.ParameterName = param.Name;
						dbParam.DbType = param.ParamType;
						dbParam.Value = param.Value;
						DAL.DBManager.dbHelper.PrepareParameter(ref dbParam);
						command.Parameters.Add(dbParam);
					}
				}
				// Convert.ToInt32 accepts whatever numeric type the provider returns for count(*),
				// and throws OverflowException above Int32.MaxValue.
				int cnt = Convert.ToInt32(command.ExecuteScalar());
				return cnt;
			}
		}

		/// <summary>
		/// Removes the row outright by Id instead of setting the Deleted column; returns the number
		/// of rows removed, 0 when the Id is absent.
		/// </summary>
		public static int Delete(PhoneCall objPhoneCall)
		{
			String sql = "DELETE FROM " + DAL.DBManager.IQC + TableName + DAL.DBManager.IQC + PrimaryKeyWhereClause;
			using (var command = DAL.DBManager.dbHelper.CreateCommand())
			{
				command.CommandText = sql;
				// parameter Id
				DbParameter parId = command.CreateParameter();
				parId.DbType = DbType.Int32;
		        parId.ParameterName = "par_Id";
		        parId.Value = objPhoneCall.Id;
		        command.Parameters.Add(parId);
				int cnt = command.ExecuteNonQuery();
				return cnt;
			}
		}

        public static int DeleteAllWhere(String sqlWhere, List<DAL.DbMapParameter> dbParams)
        {
			// The prepared clause alone decides which rows are removed; the result is the affected
			// row count.
			sqlWhere = DAL.DBManager.dbHelper.PrepareWhereClause(sqlWhere);
			String sql = "DELETE FROM " + DAL.DBManager.IQC + TableName + DAL.DBManager.IQC + " " + sqlWhere;
			using (var command = DAL.DBManager.dbHelper.CreateCommand())
			{
				command.CommandText = sql;
				// parameters
				if(dbParams != null && dbParams.Count > 0)
				{
					foreach(DAL.DbMapParameter param in dbParams)
					{
						DbParameter dbParam = command.CreateParameter();
						dbParam.ParameterName = param.Name;
						dbParam.DbType = param.ParamType;
						dbParam.Value = param.Value;
						DAL.DBManager.dbHelper.PrepareParameter(ref dbParam);
						command.Parameters.Add(dbParam);
					}
				}
				int cnt = Convert.ToInt32(command.ExecuteNonQuery());
				return cnt;
			}
		}

        /// <summary>
        /// Reads columns by ordinal 0 to 16; any NULL column leaves that property at the default a
        /// new PhoneCall has. Deleted and Ongoing go through Convert.ToBoolean on the raw value, so
        /// numeric 0 or 1 columns convert as well as true booleans; State and CallType are cast
        /// from Int32 to their enums.
        /// </summary>
        public static PhoneCall MapFromReader(DbDataReader dbReader)
        {
            PhoneCall objPhoneCall = new PhoneCall();
            if(!dbReader.IsDBNull(0)) objPhoneCall.Id = dbReader.GetInt32(0);
			if(!dbReader.IsDBNull(1)) objPhoneCall.Deleted = Convert.ToBoolean(dbReader.GetValue(1));
			if(!dbReader.IsDBNull(2)) objPhoneCall.State = (Fentevo.FentevoLib.Definitions.DbRecordState)dbReader.GetInt32(2);
			if(!dbReader.IsDBNull(3)) objPhoneCall.CallStart = dbReader.GetDateTime(3);
			if(!dbReader.IsDBNull(4)) objPhoneCall.CallEnd = dbReader.GetDateTime(4);
			if(!dbReader.IsDBNull(5)) objPhoneCall.CallType = (Fentevo.FentevoLib.Definitions.PhoneCallTypes)dbReader.GetInt32(5);
			if(!dbReader.IsDBNull(6)) objPhoneCall.Ongoing = Convert.ToBoolean(dbReader.GetValue(6));
			if(!dbReader.IsDBNull(7)) objPhoneCall.PartnerContactNumber = dbReader.GetString(7);
			if(!dbReader.IsDBNull(8)) objPhoneCall.UserNumber = dbReader.GetString(8);
			if(!dbReader.IsDBNull(9)) objPhoneCall.PartnerContactId = dbReader.GetInt32(9);
			if(!dbReader.IsDBNull(10)) objPhoneCall.TemporaryPartner = dbReader.GetString(10);
			if(!dbReader.IsDBNull(11)) objPhoneCall.TemporaryPartnerContact = dbReader.GetString(11);
			if(!dbReader.IsDBNull(12)) objPhoneCall.UserId = dbReader.GetInt32(12);
			if(!dbReader.IsDBNull(13)) objPhoneCall.WorkTaskId = dbReader.GetInt32(13);
			if(!dbReader.IsDBNull(14)) objPhoneCall.Notes = dbReader.GetString(14);
			// CallId is read as a 64-bit integer, the only Int64 column.
			if(!dbReader.IsDBNull(15)) objPhoneCall.CallId = dbReader.GetInt64(15);
			if(!dbReader.IsDBNull(16)) objPhoneCall.RingingStart = dbReader.GetDateTime(16);
            return objPhoneCall;
        }

        /// <summary>
        /// Binds sixteen parameters named pN_Column, where N equals the column's ordinal in
        /// MapFromReader; Id is not bound here. Null strings become DBNull, and the three foreign
        /// ids become DBNull when zero or negative, so reading such a row back leaves those
        /// properties at their defaults.
        /// </summary>
        public static void AddParameters(DAL.FentevoCommand command, PhoneCall objPhoneCall)
        {
			// parameter Deleted
			DbParameter parDeleted = command.CreateParameter();
			parDeleted.ParameterName = "p1_Deleted";
			// Boolean and date parameters take their DbType from DAL.DBManager, so the
			// provider-specific choice is made there.
			parDeleted.DbType = DAL.DBManager.DbBoolType;
			parDeleted.Value = objPhoneCall.Deleted;
			DAL.DBManager.dbHelper.PrepareParameter(ref parDeleted);
			command.Parameters.Add(parDeleted);
			// parameter State
			DbParameter parState = command.CreateParameter();
			parState.ParameterName = "p2_State";
			parState.DbType = DbType.Int32;
			// The enum value is assigned directly with DbType Int32.
			parState.Value = objPhoneCall.State;
			DAL.DBManager.dbHelper.PrepareParameter(ref parState);
			command.Parameters.Add(parState);
			// parameter CallStart
			DbParameter parCallStart = command.CreateParameter();
			parCallStart.ParameterName = "p3_CallStart";
			parCallStart.DbType = DAL.DBManager.DbDateType;
			parCallStart.Value = objPhoneCall.CallStart;
			DAL.DBManager.dbHelper.PrepareParameter(ref parCallStart);
			command.Parameters.Add(parCallStart);
			// parameter CallEnd
			DbParameter parCallEnd = command.CreateParameter();
			parCallEnd.ParameterName = "p4_CallEnd";
			parCallEnd.DbType = DAL.DBManager.DbDateType;
			parCallEnd.Value = objPhoneCall.CallEnd;
			DAL.DBManager.dbHelper.PrepareParameter(ref parCallEnd);
			command.Parameters.Add(parCallEnd);
			// parameter CallType
			DbParameter parCallType = command.CreateParameter();
			parCallType.ParameterName = "p5_CallType";
			parCallType.DbType = DbType.Int32;
			parCallType.Value = objPhoneCall.CallType;
			DAL.DBManager.dbHelper.PrepareParameter(ref parCallType);
			command.Parameters.Add(parCallType);
			// parameter Ongoing
			DbParameter parOngoing = command.CreateParameter();
			parOngoing.ParameterName = "p6_Ongoing";
			parOngoing.DbType = DAL.DBManager.DbBoolType;
			parOngoing.Value = objPhoneCall.Ongoing;
			DAL.DBManager.dbHelper.PrepareParameter(ref parOngoing);
			command.Parameters.Add(parOngoing);
			// parameter PartnerContactNumber
			DbParameter parPartnerContactNumber = command.CreateParameter();
			parPartnerContactNumber.ParameterName = "p7_PartnerContactNumber";
			parPartnerContactNumber.DbType = DbType.String;
			if(objPhoneCall.PartnerContactNumber == null) parPartnerContactNumber.Value = DBNull.Value;
			else parPartnerContactNumber.Value = objPhoneCall.PartnerContactNumber;
			DAL.DBManager.dbHelper.PrepareParameter(ref parPartnerContactNumber);
			command.Parameters.Add(parPartnerContactNumber);
			// parameter UserNumber
			DbParameter parUserNumber = command.CreateParameter();
			parUserNumber.ParameterName = "p8_UserNumber";
			parUserNumber.DbType = DbType.String;
			if(objPhoneCall.UserNumber == null) parUserNumber.Value = DBNull.Value;
			else parUserNumber.Value = objPhoneCall.UserNumber;
			DAL.DBManager.dbHelper.PrepareParameter(ref parUserNumber);
			command.Parameters.Add(parUserNumber);
			// parameter PartnerContactId
			DbParameter parPartnerContactId = command.CreateParameter();
			parPartnerContactId.ParameterName = "p9_PartnerContactId";
			parPartnerContactId.DbType = DbType.Int32;
			// Zero or negative means no link: PartnerContactId 0 or -1 is stored as NULL, while 7
			// is stored as 7. UserId and WorkTaskId below follow the same rule.
			if(objPhoneCall.PartnerContactId <= 0) parPartnerContactId.Value = DBNull.Value;
			else parPartnerContactId.Value = objPhoneCall.PartnerContactId;
			DAL.DBManager.dbHelper.PrepareParameter(ref parPartnerContactId);
			command.Parameters.Add(parPartnerContactId);
			// parameter TemporaryPartner
			DbParameter parTemporaryPartner = command.CreateParameter();
			parTemporaryPartner.ParameterName = "p10_TemporaryPartner";
			parTemporaryPartner.DbType = DbType.String;
			if(objPhoneCall.TemporaryPartner == null) parTemporaryPartner.Value = DBNull.Value;
			else parTemporaryPartner.Value = objPhoneCall.TemporaryPartner;
			DAL.DBManager.dbHelper.PrepareParameter(ref parTemporaryPartner);
			command.Parameters.Add(parTemporaryPartner);
			// parameter TemporaryPartnerContact
			DbParameter parTemporaryPartnerContact = command.CreateParameter();
			parTemporaryPartnerContact.ParameterName = "p11_TemporaryPartnerContact";
			parTemporaryPartnerContact.DbType = DbType.String;
			if(objPhoneCall.TemporaryPartnerContact == null) parTemporaryPartnerContact.Value = DBNull.Value;
			else parTemporaryPartnerContact.Value = objPhoneCall.TemporaryPartnerContact;
			DAL.DBManager.dbHelper.PrepareParameter(ref parTemporaryPartnerContact);
			command.Parameters.Add(parTemporaryPartnerContact);
			// parameter UserId
			DbParameter parUserId = command.CreateParameter();
			parUserId.ParameterName = "p12_UserId";
			parUserId.DbType = DbType.Int32;
			if(objPhoneCall.UserId <= 0) parUserId.Value = DBNull.Value;
			else parUserId.Value = objPhoneCall.UserId;
			DAL.DBManager.dbHelper.PrepareParameter(ref parUserId);
			command.Parameters.Add(parUserId);
			// parameter WorkTaskId
			DbParameter parWorkTaskId = command.CreateParameter();
			parWorkTaskId.ParameterName = "p13_WorkTaskId";
			parWorkTaskId.DbType = DbType.Int32;
			if(objPhoneCall.WorkTaskId <= 0) parWorkTaskId.Value = DBNull.Value;
			else parWorkTaskId.Value = objPhoneCall.WorkTaskId;
			DAL.DBManager.dbHelper.PrepareParameter(ref parWorkTaskId);
			command.Parameters.Add(parWorkTaskId);
			// parameter Notes
			DbParameter parNotes = command.CreateParameter();
			parNotes.ParameterName = "p14_Notes";
			parNotes.DbType = DbType.String;
			if(objPhoneCall.Notes == null) parNotes.Value = DBNull.Value;
			else parNotes.Value = objPhoneCall.Notes;
			DAL.DBManager.dbHelper.PrepareParameter(ref parNotes);
			command.Parameters.Add(parNotes);
			// parameter CallId
			DbParameter parCallId = command.CreateParameter();
			parCallId.ParameterName = "p15_CallId";
			parCallId.DbType = DbType.Int64;
			// CallId is always bound as a value, including 0; unlike the ids above, it has no NULL
			// mapping.
			parCallId.Value = objPhoneCall.CallId;
			DAL.DBManager.dbHelper.PrepareParameter(ref parCallId);
			command.Parameters.Add(parCallId);
			// parameter RingingStart
			DbParameter parRingingStart = command.CreateParameter();
			parRingingStart.ParameterName = "p16_RingingStart";
			parRingingStart.DbType = DAL.DBManager.DbDateType;
			// RingingStart, like CallStart and CallEnd, is bound as a value with no NULL mapping
			// in this method.
			parRingingStart.Value = objPhoneCall.RingingStart;
			DAL.DBManager.dbHelper.PrepareParameter(ref parRingingStart);
			command.Parameters.Add(parRingingStart);
        }
	}
}
