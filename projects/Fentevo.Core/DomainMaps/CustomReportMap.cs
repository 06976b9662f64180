/*
 * Reads and writes CustomReport records in one database table through static methods that build
 * SQL text and run it on commands from DBManager.dbHelper. The SQL fragments (insert text, column
 * list, SET list, primary-key clause, table name) are static fields shared by every method, and
 * they stay empty until SetSQLs is called, so SetSQLs must run before any query. Insert and Update
 * bind the object's fields through AddParameters. The read methods bind the caller's
 * DbMapParameter lists and turn each row into an object with MapFromReader, which reads columns by
 * position. Select, Update and Delete bind the id under the name par_Id for the primary-key
 * clause.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Text.RegularExpressions;

using Fentevo.DAL;
using Fentevo.DomainMapper;
using Fentevo.Domain.TA;


namespace Fentevo.DomainMaps 
{
	public class CustomReportMap 
	{
		/// <summary>
		/// Appended straight after the table name and the DBManager.IQC text around it, with no
		/// space added, so it must carry its own leading text.
		/// </summary>
		protected static string InsertProperties = string.Empty;
		/// <summary>
		/// MapFromReader reads by ordinal, so this list must name Id, Deleted, Name, OwnerId,
		/// ReportType, ReportDefinition, TemplateFile and TemplateName in that order; the public
		/// getter lets other code reuse it.
		/// </summary>
		public static string SelectProperties { get; private set; } = string.Empty;
		protected static string UpdateProperties = string.Empty;
		/// <summary>
		/// Appended with no space added in Update, Select and Delete, so it must begin with its own
		/// separator.
		/// </summary>
		protected static string PrimaryKeyWhereClause = string.Empty;
		protected static string TableName = string.Empty;

		/// <summary>
		/// Replaces all five fragments at once; every later call by any caller uses the new text.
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
		/// Prefixes the first column and every column after a ", " separator, e.g. "Id, Deleted,
		/// Name" with alias "r" gives "r.Id, r.Deleted, r.Name"; columns joined by a bare comma get
		/// no prefix.
		/// </summary>
		public static string SelectPropertiesWithAlias(string alias) {
			var selectPropertiesWithAlias = alias + "." + SelectProperties.Replace(", ", ", " + alias + ".");
			return selectPropertiesWithAlias;
		}

		public static int Insert(CustomReport objCustomReport) 
		  {
			// AddParameters binds p1 to p7; the id that ExecuteInsert returns is written back onto
			// the passed object and also returned.
			string sql = "INSERT INTO " + DBManager.IQC + TableName + DBManager.IQC + InsertProperties;
			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
				command.CommandText = sql;
				AddParameters(command, objCustomReport);
				objCustomReport.Id = DBManager.dbHelper.ExecuteInsert(command, typeof(CustomReport));
			}
			return objCustomReport.Id;
		}

		public static int Update(CustomReport objCustomReport) 
		{
			// par_Id goes in before the field parameters; the result is the affected-row count
			// from ExecuteNonQuery.
			string sql = "UPDATE " + DBManager.IQC + TableName + DBManager.IQC + " SET " + UpdateProperties + PrimaryKeyWhereClause;
			using (FentevoCommand command = DBManager.dbHelper.CreateCommand()) 
			{
				command.CommandText = sql;
				var parId = command.CreateParameter();
				parId.DbType = DbType.Int32;
				parId.ParameterName = "par_Id";
				parId.Value = objCustomReport.Id;
				command.Parameters.Add(parId);
				AddParameters(command, objCustomReport);

				return command.ExecuteNonQuery();
			}
		}

		public static CustomReport Select(int id) 
		{
			// SingleRow behaviour asks the provider for at most one row; with no match the method
			// returns null, and the placeholder object created first is discarded.
			string sql = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC + PrimaryKeyWhereClause;
			using (FentevoCommand command = DBManager.dbHelper.CreateCommand()) 
			{
				command.CommandText = sql;
				var parId = command.CreateParameter();
				parId.DbType = DbType.Int32;
				parId.ParameterName = "par_Id";
				parId.Value = id;
				command.Parameters.Add(parId);
				CustomReport obj = new CustomReport();
				using (DbDataReader dbReader = command.ExecuteReader(CommandBehavior.SingleRow)) 
				{
					if (dbReader.HasRows && dbReader.Read()) obj = MapFromReader(dbReader);
					else return null;
				}

				return obj;
			}
		}

		public static List<CustomReport> SelectAll(bool includeDeleted)
		{
			return SelectAll(includeDeleted, null, null);
		}

		/// <summary>
		/// cacheWhereClause is appended as given after a single space, before any Deleted filter.
		/// </summary>
		public static List<CustomReport> SelectAll(bool includeDeleted, string cacheWhereClause=null, List<DbMapParameter> dbParams = null)
		{
			string sql = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC;
			if (cacheWhereClause != null) sql = sql + " " + cacheWhereClause;
			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
				if (!includeDeleted)
				{
					// Adds " and" when the clause already holds the whole word "where" in any
					// case, otherwise " where"; e.g. "WHERE OwnerId=5" becomes "... WHERE
					// OwnerId=5 and Deleted=" plus DbParamChar plus "deleted", bound to false.
					sql += (cacheWhereClause != null && Regex.IsMatch(cacheWhereClause, @"\bwhere\b", RegexOptions.IgnoreCase) ? " and" : " where") + " Deleted=" + DBManager.DbParamChar +"deleted";

					var parDeleted = command.CreateParameter();
					parDeleted.ParameterName = "deleted";
					parDeleted.DbType = DbType.Boolean;
					parDeleted.Value = false;
					DBManager.dbHelper.PrepareParameter(ref parDeleted);
					command.Parameters.Add(parDeleted);
				}

				// Each DbMapParameter becomes a command parameter; a null Value is sent as DBNull.
				if (dbParams != null && dbParams.Count > 0)
				{
					foreach (DbMapParameter p in dbParams)
					{
						var par = command.CreateParameter();
						par.ParameterName = p.Name;
						par.DbType = p.ParamType;
						if (p.Value == null) par.Value = System.DBNull.Value;
						else par.Value = p.Value;

						DBManager.dbHelper.PrepareParameter(ref par);
						command.Parameters.Add(par);
					}
				}

				// Set only here because the Deleted filter above may still extend the text.
				command.CommandText = sql;
				var objs = new List<CustomReport>();
				using (DbDataReader dbReader = command.ExecuteReader())
				{
					while (dbReader.HasRows && dbReader.Read())
						objs.Add(MapFromReader(dbReader));
				}
				return objs;
			}
		}

		public static List<CustomReport> SelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams)
		{
			// Passes 0 for both limit and offset to the sliced form.
			return SlicedSelectAllWhere(sqlWhere, dbParams, 0, 0);
		}

		/// <summary>
		/// The clause goes through PrepareWhereClause and is appended after a space;
		/// AddOffsetLimitClauses then receives the complete statement.
		/// </summary>
		public static List<CustomReport> SlicedSelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams, int limit, int offset)
		{
			sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
			string sql = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;

			// Add Offset and Limit clauses
			sql = DBManager.dbHelper.AddOffsetLimitClauses(sql, limit, offset);

			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
				command.CommandText = sql;

				if (dbParams != null && dbParams.Count > 0)
				{
					foreach (DbMapParameter p in dbParams)
					{
						var par = command.CreateParameter();
						par.ParameterName = p.Name;
						par.DbType = p.ParamType;
						if (p.Value == null) par.Value = System.DBNull.Value;
						else par.Value = p.Value;
						DBManager.dbHelper.PrepareParameter(ref par);
						command.Parameters.Add(par);
					}
				}

				var objs = new List<CustomReport>();
				using (DbDataReader dbReader = command.ExecuteReader())
				{
					while (dbReader.HasRows && dbReader.Read())
						objs.Add(MapFromReader(dbReader));
				}
				return objs;
			}
		}

		public static List<CustomReport> SelectAllCustom(string sql, List<DbMapParameter> dbParams)
		{
			return SlicedSelectAllCustom(sql, dbParams, 0, 0);
		}

		/// <summary>
		/// The caller supplies the whole statement, which still goes through PrepareWhereClause and
		/// AddOffsetLimitClauses; its columns must come in the order MapFromReader expects.
		/// </summary>
		public static List<CustomReport> SlicedSelectAllCustom(string sql, List<DbMapParameter> dbParams, int limit, int offset)
		{
			sql = DBManager.dbHelper.PrepareWhereClause(sql);

			// Add Offset and Limit clauses
			sql = DBManager.dbHelper.AddOffsetLimitClauses(sql, limit, offset);

			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
				command.CommandText = sql;

				if (dbParams != null && dbParams.Count > 0)
				{
					foreach (DbMapParameter p in dbParams)
					{
						var par = command.CreateParameter();
						par.ParameterName = p.Name;
						par.DbType = p.ParamType;
						if (p.Value == null) par.Value = System.DBNull.Value;
						else par.Value = p.Value;
						DBManager.dbHelper.PrepareParameter(ref par);
						command.Parameters.Add(par);
					}
				}

				var objs = new List<CustomReport>();
				using (DbDataReader dbReader = command.ExecuteReader())
				{
					while (dbReader.HasRows && dbReader.Read())
						objs.Add(MapFromReader(dbReader));
				}
				return objs;
			}
		}

		/// <summary>
		/// Requests limit 1 at offset 0 and returns the first object, or null when nothing matches.
		/// </summary>
		public static CustomReport SelectOneWhere(string sqlWhere, List<DbMapParameter> dbParams)
		{
			var objs = SlicedSelectAllWhere(sqlWhere, dbParams, 1, 0);
			if (objs != null && objs.Count > 0) return objs[0];
			else return null;
		}

		/// <summary>
		/// Adds no Deleted filter, so deleted rows are counted unless sqlWhere excludes them; the
		/// scalar is converted with Convert.ToInt32.
		/// </summary>
		public static int Count(string sqlWhere, List<DbMapParameter> dbParams = null)
		{
			sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
			string sql = "SELECT count(*) FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;
			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
				command.CommandText = sql;

				if (dbParams != null && dbParams.Count > 0)
				{
					foreach (DbMapParameter p in dbParams)
					{
						var par = command.CreateParameter();
						par.ParameterName = p.Name;
						par.DbType = p.ParamType;
						if (p.Value == null) par.Value = System.DBNull.Value;
						else par.Value = p.Value;
						DBManager.dbHelper.PrepareParameter(ref par);
						command.Parameters.Add(par);
					}
				}

				int result = Convert.ToInt32(command.ExecuteScalar());
				return result;
			}
		}

		public static int Delete(CustomReport objCustomReport) 
		  {
			// Removes the row outright by Id rather than setting Deleted; returns the affected-row
			// count.
			string sql = "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC + PrimaryKeyWhereClause;
			using (FentevoCommand command = DBManager.dbHelper.CreateCommand()) 
			{
				command.CommandText = sql;
				var parId = command.CreateParameter();
				parId.DbType = DbType.Int32;
				parId.ParameterName = "par_Id";
				parId.Value = objCustomReport.Id;
				command.Parameters.Add(parId);
				return command.ExecuteNonQuery();
			}
		}

		/// <summary>
		/// Removes every row the prepared clause matches and returns the affected-row count.
		/// </summary>
		public static int DeleteAllWhere(string sqlWhere, List<DbMapParameter> dbParams)
		{
			sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
			string sql = "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;

			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
				command.CommandText = sql;

				if (dbParams != null && dbParams.Count > 0)
				{
					foreach (DbMapParameter p in dbParams)
					{
						var par = command.CreateParameter();
						par.ParameterName = p.Name;
						par.DbType = p.ParamType;
						if (p.Value == null) par.Value = System.DBNull.Value;
						else par.Value = p.Value;
						DBManager.dbHelper.PrepareParameter(ref par);
						command.Parameters.Add(par);
					}
				}

				int result = Convert.ToInt32(command.ExecuteNonQuery());
				return result;
			}
		}

		/// <summary>
		/// Reads columns 0 to 7 by position; a NULL column leaves that property at the value a new
		/// CustomReport has.
		/// </summary>
		public static CustomReport MapFromReader(System.Data.Common.DbDataReader dbReader)
		{
			CustomReport obj = new CustomReport();
			if (!dbReader.IsDBNull(0)) obj.Id = dbReader.GetInt32(0);
			// Convert.ToBoolean on the raw value accepts both a boolean column and a numeric one.
			if (!dbReader.IsDBNull(1)) obj.Deleted = Convert.ToBoolean(dbReader.GetValue(1));
			if (!dbReader.IsDBNull(2)) obj.Name = dbReader.GetString(2);
			if (!dbReader.IsDBNull(3)) obj.OwnerId = dbReader.GetInt32(3);
			// The stored integer is cast straight to ReporGeneratorType.
			if (!dbReader.IsDBNull(4)) obj.ReportType = (ReporGeneratorType)dbReader.GetInt32(4);
			if (!dbReader.IsDBNull(5)) obj.ReportDefinition = dbReader.GetString(5);
			// The column value is cast to byte[], so the column must come back as binary data.
			if (!dbReader.IsDBNull(6)) obj.TemplateFile = ((byte[])dbReader[6]);
			if (!dbReader.IsDBNull(7)) obj.TemplateName = dbReader.GetString(7);
			return obj;
		}

		/// <summary>
		/// Binds the seven non-key fields under the names p1_Deleted to p7_TemplateName; Id is not
		/// bound here, which is why Update adds par_Id itself.
		/// </summary>
		public static void AddParameters(FentevoCommand command, CustomReport objCustomReport) 
		{
			var parDeleted = command.CreateParameter();
			parDeleted.ParameterName = "p1_Deleted";
			// Uses DBManager.DbBoolType instead of DbType.Boolean, so the type sent for Deleted
			// follows DBManager.
			parDeleted.DbType = DBManager.DbBoolType;
			parDeleted.Value = objCustomReport.Deleted;
			DBManager.dbHelper.PrepareParameter(ref parDeleted);
			command.Parameters.Add(parDeleted);

			var parName = command.CreateParameter();
			parName.ParameterName = "p2_Name";
			parName.DbType = DbType.String;
			if (objCustomReport.Name != null) parName.Value = objCustomReport.Name;
			else parName.Value = System.DBNull.Value;
			DBManager.dbHelper.PrepareParameter(ref parName);
			command.Parameters.Add(parName);

			var parOwnerId = command.CreateParameter();
			parOwnerId.ParameterName = "p3_OwnerId";
			parOwnerId.DbType = DbType.Int32;
			parOwnerId.Value = objCustomReport.OwnerId;
			DBManager.dbHelper.PrepareParameter(ref parOwnerId);
			command.Parameters.Add(parOwnerId);

			var parReportType = command.CreateParameter();
			parReportType.ParameterName = "p4_ReportType";
			parReportType.DbType = DbType.Int32;
			// The enum value is assigned with DbType.Int32.
			parReportType.Value = objCustomReport.ReportType;
			DBManager.dbHelper.PrepareParameter(ref parReportType);
			command.Parameters.Add(parReportType);

			var parReportDefinition = command.CreateParameter();
			parReportDefinition.ParameterName = "p5_ReportDefinition";
			parReportDefinition.DbType = DbType.String;
			if (objCustomReport.ReportDefinition != null) parReportDefinition.Value = objCustomReport.ReportDefinition;
			else parReportDefinition.Value = System.DBNull.Value;
			DBManager.dbHelper.PrepareParameter(ref parReportDefinition);
			command.Parameters.Add(parReportDefinition);

			var parTemplateFile = command.CreateParameter();
			parTemplateFile.ParameterName = "p6_TemplateFile";
			// A null TemplateFile is sent as DBNull, like the null strings above and below.
			parTemplateFile.DbType = DbType.Binary;
			if (objCustomReport.TemplateFile != null) parTemplateFile.Value = objCustomReport.TemplateFile;
			else parTemplateFile.Value = System.DBNull.Value;
			DBManager.dbHelper.PrepareParameter(ref parTemplateFile);
			command.Parameters.Add(parTemplateFile);

			var parTemplateName = command.CreateParameter();
			parTemplateName.ParameterName = "p7_TemplateName";
			parTemplateName.DbType = DbType.String;
			if (objCustomReport.TemplateName != null) parTemplateName.Value = objCustomReport.TemplateName;
			else parTemplateName.Value = System.DBNull.Value;
			DBManager.dbHelper.PrepareParameter(ref parTemplateName);
			command.Parameters.Add(parTemplateName);
		}
	}
}
