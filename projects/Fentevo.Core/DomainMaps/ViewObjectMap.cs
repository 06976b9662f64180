/*
 * Maps ViewObject instances to rows of one database table using static commands built from SQL
 * fragments held in shared static fields. SetSQLs must run first to store the column lists, the
 * primary-key clause and the table name; until then every fragment is an empty string and each
 * method builds incomplete SQL. Insert and Update bind the object's fields through AddParameters,
 * while Update, Select and Delete also bind the key as "par_Id". Every read path turns rows into
 * objects with MapFromReader, which reads columns by position, and the where-based methods bind
 * caller-supplied DbMapParameter lists.
 */
#pragma warning disable RECS0165
using System;
using System.Collections.Generic;
using System.Data;
using Fentevo.DAL;
using Fentevo.DomainMapper;
using Fentevo.Domain;
using System.Data.Common;

namespace Fentevo.DomainMaps
{
	public class ViewObjectMap
	{
		/// <summary>
		/// Appended straight after the quoted table name with no space or keyword added, so this
		/// fragment must supply everything that follows the table name in the INSERT statement,
		/// including its leading space.
		/// </summary>
		protected static String InsertProperties = String.Empty;
		/// <summary>
		/// Comma-space separated column list whose order must match the positions MapFromReader
		/// reads: 0 Id, 1 Deleted, 2 X, 3 Y, 4 ObjectId, 5 Parent, 6 Type, 7 Width, 8 Height, 9
		/// ColorHex.
		/// </summary>
		public static String SelectProperties { get; private set; } = String.Empty;
		/// <summary>
		/// Placed after " SET " and directly before PrimaryKeyWhereClause; the values it can refer
		/// to are the p1_Deleted to p9_ColorHex parameters that AddParameters binds, plus par_Id.
		/// </summary>
		protected static String UpdateProperties = String.Empty;
		/// <summary>
		/// Appended with no separating space by Update, Select and Delete, each of which binds the
		/// key value under the name "par_Id".
		/// </summary>
		protected static String PrimaryKeyWhereClause = String.Empty;
		protected static String TableName = String.Empty;
		
		/// <summary>
		/// Overwrites all five static fragments at once, so the change applies to every later call
		/// on this class.
		/// </summary>
		public static void SetSQLs(String insert, String select, String update, String primaryKeyWhereClause, string tableName)
		{
			InsertProperties = insert;
			SelectProperties = select;
			UpdateProperties = update;
			PrimaryKeyWhereClause = primaryKeyWhereClause;
			TableName = tableName;
		}
		
		/// <summary>
		/// Prefixes the first column and every column after ", ": with SelectProperties "Id,
		/// Deleted, X" and alias "v" the result is "v.Id, v.Deleted, v.X"; a column separated by
		/// "," without a following space gets no alias.
		/// </summary>
		public static String SelectPropertiesWithAlias(String alias)
		{
			String properties = alias + "." + SelectProperties.Replace(", ", ", " + alias + ".");

			return properties;
		}
		
		//Insert
		public static int Insert(ViewObject objViewObject)
		{
			String insertSql = "INSERT INTO " +
				DBManager.IQC + TableName + DBManager.IQC + 
				InsertProperties;
			
			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
				command.CommandText = insertSql;

				AddParameters(command, objViewObject);

				// The id returned by ExecuteInsert is written back to the caller's object before
				// it is returned, so the same instance can be passed to Update or Delete
				// afterwards.
				objViewObject.Id = DBManager.dbHelper.ExecuteInsert(command, typeof(ViewObject));

				return objViewObject.Id;
			}
		}
		
		//Update
		public static int Update(ViewObject objViewObject)
		{
			String updateSql = "UPDATE " +
				DBManager.IQC + TableName + DBManager.IQC +
				" SET " +
				UpdateProperties +
				PrimaryKeyWhereClause;

			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
				command.CommandText = updateSql;

				// The key parameter is added before the nine field parameters, so it comes first
				// in the command's parameter collection.
				DbParameter idParam = command.CreateParameter();
				idParam.DbType = DbType.Int32;
				idParam.ParameterName = "par_Id";
				idParam.Value = objViewObject.Id;
				command.Parameters.Add(idParam);

				AddParameters(command, objViewObject);

				// Returns the affected row count; 0 means no row matched the given Id.
				return command.ExecuteNonQuery();
			}
		}
		
		//Select
		public static ViewObject Select(int id)
		{
			String selectSql = "SELECT " +
				SelectProperties +
				" FROM " +
				DBManager.IQC + TableName + DBManager.IQC +
				PrimaryKeyWhereClause;
			
			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
				command.CommandText = selectSql;
				
				DbParameter idParam = command.CreateParameter();
				idParam.DbType = DbType.Int32;
				idParam.ParameterName = "par_Id";
				idParam.Value = id;
				command.Parameters.Add(idParam);
				
				// This placeholder is replaced when a row is found; if nothing matches, the method
				// returns null rather than an empty object.
				ViewObject objViewObject = new ViewObject();

				using (DbDataReader dbReader = command.ExecuteReader(CommandBehavior.SingleRow))
				{
					if (dbReader.HasRows && dbReader.Read())
						objViewObject = MapFromReader(dbReader);
					else
						return null;
				}

				return objViewObject;
			}
		}
		
		//SelectAll
		public static List<ViewObject> SelectAll(bool includeDeleted)
		{
			// Delegates with no extra clause and no extra parameters, so only the Deleted filter
			// can apply.
			return SelectAll(includeDeleted, null, null);			
		}

		public static List<ViewObject> SelectAll(bool includeDeleted, String cacheWhereClause = null, List<DbMapParameter> dbParams = null)
		{
			//Select SQL
			String selectSql = "SELECT " +
				SelectProperties +
				" FROM " + DBManager.IQC + TableName + DBManager.IQC;
		
			// The clause is appended verbatim after a space and must carry its own WHERE keyword,
			// because a non-blank clause makes the Deleted filter below join with " and". Example:
			// "where Parent=@p" with includeDeleted false gives "... where Parent=@p and Deleted="
			// followed by DbParamChar and "deleted".
			if (cacheWhereClause != null)
				selectSql += " " + cacheWhereClause;
				
			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{				
				if (!includeDeleted)
				{
					// With no cache clause (null or blank) the filter opens its own " where". The
					// parameter bound below is named "deleted" without the DbParamChar prefix that
					// the SQL text uses.
					selectSql += (string.IsNullOrWhiteSpace(cacheWhereClause) ? " where" : " and") + " Deleted=" + DBManager.DbParamChar + "deleted";
	
					DbParameter deletedParam = command.CreateParameter();
					deletedParam.ParameterName = "deleted";
					deletedParam.DbType = DbType.Boolean;
					deletedParam.Value = false;
					DBManager.dbHelper.PrepareParameter(ref deletedParam);
					command.Parameters.Add(deletedParam);
				}
				
				// Caller parameters are added after the "deleted" parameter, so caller SQL must
				// not reuse that name.
				if (dbParams != null && dbParams.Count > 0)
				{
					//Fill in parameters
					foreach (DbMapParameter dbParam in dbParams)
					{
						DbParameter param = command.CreateParameter();
						param.ParameterName = dbParam.Name;
						param.DbType = dbParam.ParamType;
						param.Value = dbParam.Value;
						DBManager.dbHelper.PrepareParameter(ref param);
						command.Parameters.Add(param);
					}
				}
				
				// CommandText is assigned only here because the Deleted filter above can still
				// extend the SQL after the command is created.
				command.CommandText = selectSql;
				
				List<ViewObject> objViewObjects = new List<ViewObject>();
				
				using (DbDataReader dbReader = command.ExecuteReader())
				{
					// No matching rows yields an empty list, never null.
					while (dbReader.HasRows && dbReader.Read())
						objViewObjects.Add(MapFromReader(dbReader));
						
					return objViewObjects;
				}
			}
		}


		//Select with Where
		public static List<ViewObject> SelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams)
		{
			// Delegates with limit and offset both 0 and leaves it to AddOffsetLimitClauses what
			// those values produce.
			return SlicedSelectAllWhere(sqlWhere, dbParams, 0, 0);
		}
		
		public static List<ViewObject> SlicedSelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams, int limit, int offset)
		{
			// The caller's text is spliced into the SQL after a single space, so values belong in
			// dbParams rather than in the string.
			sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
			
			//Select SQL
			String selectSql = "SELECT " +
				SelectProperties +
				" FROM " +
				DBManager.IQC + TableName + DBManager.IQC +
				" " + sqlWhere;
			
			selectSql = DBManager.dbHelper.AddOffsetLimitClauses(selectSql, limit, offset);

			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
				command.CommandText = selectSql;

				if (dbParams != null && dbParams.Count > 0)
				{

					//Fill in parameters
					foreach (DbMapParameter dbParam in dbParams)
					{
						DbParameter param = command.CreateParameter();
						param.ParameterName = dbParam.Name;
						param.DbType = dbParam.ParamType;
						param.Value = dbParam.Value;
						DBManager.dbHelper.PrepareParameter(ref param);
						command.Parameters.Add(param);
					}
				}

				//Loop the result
				List<ViewObject> objViewObjects = new List<ViewObject>();

				using (DbDataReader dbReader = command.ExecuteReader())
				{
					while (dbReader.HasRows && dbReader.Read())
						objViewObjects.Add(MapFromReader(dbReader));

					return objViewObjects;
				}
			}
		}

		//Select 
		public static List<ViewObject> SelectAllCustom(string sql, List<DbMapParameter> dbParams)
		{
			return SlicedSelectAllCustom(sql, dbParams, 0, 0);
		}

		public static List<ViewObject> SlicedSelectAllCustom(string sql, List<DbMapParameter> dbParams, int limit, int offset)
		{
			// The whole statement comes from the caller, but rows are still mapped by position, so
			// its select list must follow the column order MapFromReader expects.
			string selectSql = sql;
			
			selectSql = DBManager.dbHelper.PrepareWhereClause(selectSql);
			selectSql = DBManager.dbHelper.AddOffsetLimitClauses(selectSql, limit, offset);

			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
				command.CommandText = selectSql;

				if (dbParams != null && dbParams.Count > 0)
				{

					//Fill in parameters
					foreach (DbMapParameter dbParam in dbParams)
					{
						DbParameter param = command.CreateParameter();
						param.ParameterName = dbParam.Name;
						param.DbType = dbParam.ParamType;
						param.Value = dbParam.Value;
						DBManager.dbHelper.PrepareParameter(ref param);
						command.Parameters.Add(param);
					}
				}

				//Loop the result
				List<ViewObject> objViewObjects = new List<ViewObject>();

				using (DbDataReader dbReader = command.ExecuteReader())
				{
					while (dbReader.HasRows && dbReader.Read())
						objViewObjects.Add(MapFromReader(dbReader));

					return objViewObjects;
				}
			}
		}

		//Select One
		public static ViewObject SelectOneWhere(string sqlWhere, List<DbMapParameter> dbParams)
		{
			// Requests a slice with limit 1 and offset 0 and returns its first element, or null
			// when nothing matched.
			List<ViewObject> objViewObjects = SlicedSelectAllWhere(sqlWhere, dbParams, 1, 0);
		
			if (objViewObjects != null && objViewObjects.Count > 0)
				return objViewObjects[0];
			else
				return null;
		}
		
		public static int Count(string sqlWhere, List<DbMapParameter> dbParams)
		{
			sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
			
			//Select SQL
			String selectSql = "SELECT count(*) FROM " +
				DBManager.IQC + TableName + DBManager.IQC +
				" " + sqlWhere;

			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
				command.CommandText = selectSql;

				if (dbParams != null && dbParams.Count > 0)
				{
					//Fill in parameters
					foreach (DbMapParameter dbParam in dbParams)
					{
						DbParameter param = command.CreateParameter();
						param.ParameterName = dbParam.Name;
						param.DbType = dbParam.ParamType;
						param.Value = dbParam.Value;
						DBManager.dbHelper.PrepareParameter(ref param);
						command.Parameters.Add(param);
					}
				}
				
				// Convert.ToInt32 accepts whatever numeric type the provider returns for count(*),
				// such as a 64-bit integer, and converts it to int.
				int result = Convert.ToInt32(command.ExecuteScalar());
				
				return result;
			}
		}
		
		//Delete
		public static int Delete(ViewObject objViewObject)
		{
			// Removes the row outright instead of setting Deleted; only the object's Id is read.
			String deleteSql = "DELETE FROM " +
				DBManager.IQC + TableName + DBManager.IQC +
				PrimaryKeyWhereClause;
	
			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
				command.CommandText = deleteSql;
				
				DbParameter idParam = command.CreateParameter();
				idParam.DbType = DbType.Int32;
				idParam.ParameterName = "par_Id";
				idParam.Value = objViewObject.Id;
				command.Parameters.Add(idParam);
				
				return command.ExecuteNonQuery();
			}
		}

		//Deletes All items conforming to the parameter
		public static int DeleteAllWhere(string sqlWhere, List<DbMapParameter> dbParams)
		{
			sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
			
			String deleteSql = "DELETE FROM " +
				DBManager.IQC + TableName + DBManager.IQC +
				" " + sqlWhere;

			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
				command.CommandText = deleteSql;

				if (dbParams != null && dbParams.Count > 0)
				{
					//Fill in parameters
					foreach (DbMapParameter dbParam in dbParams)
					{
						DbParameter param = command.CreateParameter();
						param.ParameterName = dbParam.Name;
						param.DbType = dbParam.ParamType;
						param.Value = dbParam.Value;
						DBManager.dbHelper.PrepareParameter(ref param);
						command.Parameters.Add(param);
					}
				}

				// Returns the number of rows removed; 0 when the clause matched nothing.
				int result = Convert.ToInt32(command.ExecuteNonQuery());

				return result;
			}
		}

		//MapFromReader
		public static ViewObject MapFromReader(DbDataReader dbReader)
		{
			// Columns that are NULL are skipped, leaving the property at whatever value a new
			// ViewObject holds, so positions 0 to 9 must exist in every row passed here.
			ViewObject objViewObject = new ViewObject();
			if (!dbReader.IsDBNull(0))
				objViewObject.Id = dbReader.GetInt32(0);
			if (!dbReader.IsDBNull(1))
				objViewObject.Deleted = Convert.ToBoolean(dbReader.GetValue(1)); //Conversion needed to support MySql
			if (!dbReader.IsDBNull(2))
				objViewObject.X = dbReader.GetInt32(2);
			if (!dbReader.IsDBNull(3))
				objViewObject.Y = dbReader.GetInt32(3);
			if (!dbReader.IsDBNull(4))
				objViewObject.ObjectId = dbReader.GetInt32(4);
			if (!dbReader.IsDBNull(5))
				objViewObject.Parent = dbReader.GetInt32(5);
			if (!dbReader.IsDBNull(6))
				objViewObject.Type = (ViewObject.ViewObjectType)dbReader.GetInt32(6);
			if (!dbReader.IsDBNull(7))
				objViewObject.Width = dbReader.GetInt32(7);
			if (!dbReader.IsDBNull(8))
				objViewObject.Height = dbReader.GetInt32(8);
			if (!dbReader.IsDBNull(9))
				objViewObject.ColorHex = dbReader.GetString(9);
			return objViewObject;
		}
		
		//AddParameters
		public static void AddParameters(FentevoCommand command, ViewObject objViewObject)
		{
			// Binds nine parameters named p1_Deleted to p9_ColorHex, numbered in the same order as
			// the columns MapFromReader reads after Id; Deleted uses DBManager.DbBoolType instead
			// of DbType.Boolean.
			DbParameter deletedParam = command.CreateParameter();
			deletedParam.ParameterName = "p1_Deleted";
			deletedParam.DbType = DBManager.DbBoolType;
			deletedParam.Value = objViewObject.Deleted;
			DBManager.dbHelper.PrepareParameter(ref deletedParam);
			command.Parameters.Add(deletedParam);
			DbParameter xParam = command.CreateParameter();
			xParam.ParameterName = "p2_X";
			xParam.DbType = DbType.Int32;
			xParam.Value = objViewObject.X;
			DBManager.dbHelper.PrepareParameter(ref xParam);
			command.Parameters.Add(xParam);
			DbParameter yParam = command.CreateParameter();
			yParam.ParameterName = "p3_Y";
			yParam.DbType = DbType.Int32;
			yParam.Value = objViewObject.Y;
			DBManager.dbHelper.PrepareParameter(ref yParam);
			command.Parameters.Add(yParam);
			DbParameter objectIdParam = command.CreateParameter();
			objectIdParam.ParameterName = "p4_ObjectId";
			objectIdParam.DbType = DbType.Int32;
			objectIdParam.Value = objViewObject.ObjectId;
			DBManager.dbHelper.PrepareParameter(ref objectIdParam);
			command.Parameters.Add(objectIdParam);
			DbParameter parentParam = command.CreateParameter();
			parentParam.ParameterName = "p5_Parent";
			parentParam.DbType = DbType.Int32;
			parentParam.Value = objViewObject.Parent;
			DBManager.dbHelper.PrepareParameter(ref parentParam);
			command.Parameters.Add(parentParam);
			DbParameter typeParam = command.CreateParameter();
			typeParam.ParameterName = "p6_Type";
			typeParam.DbType = DbType.Int32;
			// The enum value itself is assigned, with DbType Int32 declaring it as an integer for
			// the provider.
			typeParam.Value = objViewObject.Type;
			DBManager.dbHelper.PrepareParameter(ref typeParam);
			command.Parameters.Add(typeParam);
			DbParameter widthParam = command.CreateParameter();
			widthParam.ParameterName = "p7_Width";
			widthParam.DbType = DbType.Int32;
			widthParam.Value = objViewObject.Width;
			DBManager.dbHelper.PrepareParameter(ref widthParam);
			command.Parameters.Add(widthParam);
			DbParameter heightParam = command.CreateParameter();
			heightParam.ParameterName = "p8_Height";
			heightParam.DbType = DbType.Int32;
			heightParam.Value = objViewObject.Height;
			DBManager.dbHelper.PrepareParameter(ref heightParam);
			command.Parameters.Add(heightParam);
			DbParameter colorHexParam = command.CreateParameter();
			colorHexParam.ParameterName = "p9_ColorHex";
			colorHexParam.DbType = DbType.String;
			// A null ColorHex is sent as DBNull.Value so the column is written as SQL NULL.
			if (objViewObject.ColorHex != null)
				colorHexParam.Value = objViewObject.ColorHex;
			else
                colorHexParam.Value = DBNull.Value;
			DBManager.dbHelper.PrepareParameter(ref colorHexParam);
			command.Parameters.Add(colorHexParam);
		}
	}
	
}
