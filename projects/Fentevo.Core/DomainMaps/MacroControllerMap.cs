/*
 * Reads and writes MacroController rows through static, hand-built SQL. SetSQLs must be called
 * first: every statement is assembled from the static SQL fragments, the table name quoted with
 * DBManager.IQC, and commands from DBManager.dbHelper, so until then those pieces are empty
 * strings. Queries return rows that MapFromReader turns into objects by column position. Insert
 * and Update share AddParameters for the seven non-key values, while Update, Select and Delete
 * also bind par_Id for the primary-key clause. Because all this state is static, one SetSQLs call
 * applies to every caller.
 */
using System;
using System.Collections.Generic;
using Fentevo.Domain;
using Fentevo.DAL;
using System.Data.Common;
using System.Data;

namespace Fentevo.DomainMaps
{
	public class MacroControllerMap
	{
		/// <summary>
		/// Appended directly after the quoted table name with no separator, so it has to carry its
		/// own column list and VALUES part, including any leading space.
		/// </summary>
		protected static string InsertProperties = string.Empty;
		protected static string UpdateProperties = string.Empty;
		/// <summary>
		/// Also appended with no separator, so it needs its own leading space. Update, Select and
		/// Delete bind a parameter named par_Id for it.
		/// </summary>
		protected static string PrimaryKeyWhereClause = string.Empty;
		protected static string TableName = string.Empty;
		/// <summary>
		/// Its column order must match the positions MapFromReader reads: Id, Deleted, Macro,
		/// Controller, McOrder, LocalId, Placed, EventTypeId.
		/// </summary>
		public static string SelectProperties { get; private set; } = string.Empty;

		/// <summary>
		/// Replaces all five fragments at once. Nothing locks them, so calling this while other
		/// calls run changes the SQL they build.
		/// </summary>
		public static void SetSQLs(string insert, string select, string update, string primaryKeyWhereClause, string tableName)
		{
			InsertProperties = insert;
			SelectProperties = select;
			UpdateProperties = update;
			PrimaryKeyWhereClause = primaryKeyWhereClause;
			TableName = tableName;
		}

		public static string SelectPropertiesWithAlias(string alias)
		{
			// Prefixes the first column and every column after ", ". For example, "Id, Deleted,
			// Macro" with alias "m" gives "m.Id, m.Deleted, m.Macro". Columns separated by a bare
			// comma would not get the alias.
			string selClause = $"{alias}.{SelectProperties.Replace(", ", $", {alias}.")}";
			return selClause;
		}

		public static int Insert(MacroController objMacroController)
		{
			string sqlInsert = $"INSERT INTO {DBManager.IQC}{TableName}{DBManager.IQC}{InsertProperties}";

			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
				command.CommandText = sqlInsert;
				AddParameters(command, objMacroController);

				// The value ExecuteInsert returns is stored on the object and returned as well, so
				// the caller's instance carries its Id afterwards.
				objMacroController.Id = DBManager.dbHelper.ExecuteInsert(command, typeof(MacroController));
			}
			return objMacroController.Id;
		}

		public static int Update(MacroController objMacroController)
		{
			string sqlUpdate = $"UPDATE {DBManager.IQC}{TableName}{DBManager.IQC} SET {UpdateProperties}{PrimaryKeyWhereClause}";

			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
				command.CommandText = sqlUpdate;

				// Update binds the key separately because AddParameters binds only the seven
				// non-key properties.
				DbParameter paramId = command.CreateParameter();
				paramId.DbType = DbType.Int32;
				paramId.ParameterName = "par_Id";
				paramId.Value = objMacroController.Id;
				command.Parameters.Add(paramId);

				AddParameters(command, objMacroController);

				// Returns the number of affected rows, which is 0 when no row has this Id.
				return command.ExecuteNonQuery();
			}
		}

		public static MacroController? Select(int id)
		{
			string sqlSelect = $"SELECT {SelectProperties} FROM {DBManager.IQC}{TableName}{DBManager.IQC}{PrimaryKeyWhereClause}";

			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
				command.CommandText = sqlSelect;

				DbParameter paramId = command.CreateParameter();
				paramId.DbType = DbType.Int32;
				paramId.ParameterName = "par_Id";
				paramId.Value = id;
				command.Parameters.Add(paramId);

				// This placeholder is either replaced by the mapped row or dropped when null is
				// returned.
				MacroController objMacroController = new MacroController();

				// SingleRow tells the provider that only the first row is wanted, so at most one
				// row is mapped.
				using (DbDataReader dbReader = command.ExecuteReader(CommandBehavior.SingleRow))
				{
					// No matching row gives null rather than an empty MacroController.
					if (dbReader.HasRows && dbReader.Read())
						objMacroController = MapFromReader(dbReader);
					else
						return null;
				}
				return objMacroController;
			}
		}

		public static List<MacroController> SelectAll(bool includeDeleted)
		{
			// Passes explicit nulls so that neither a caller clause nor any extra parameters are
			// added.
			return SelectAll(includeDeleted, null, null);
		}

		/// <summary>
		/// A non-null cacheWhereClause is appended after a space exactly as given, so it must begin
		/// with its own WHERE keyword. Any placeholders in it are filled from dbParams.
		/// </summary>
		public static List<MacroController> SelectAll(bool includeDeleted, string? cacheWhereClause = null, List<DbMapParameter>? dbParams = null)
		{
			string sqlSelect = $"SELECT " + SelectProperties + $" FROM {DBManager.IQC}{TableName}{DBManager.IQC}";
			if (cacheWhereClause != null)
				sqlSelect += $" {cacheWhereClause}";

			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
				// With includeDeleted false and no clause, the SQL ends in " where Deleted=" plus
				// DbParamChar and "deleted". A null, empty or whitespace-only clause takes the "
				// where" branch.
				if (!includeDeleted)
				{
					// The filter is appended after any cacheWhereClause, joined to it with "and".
					sqlSelect += (string.IsNullOrWhiteSpace(cacheWhereClause) ? " where" : " and") + $" Deleted={DBManager.DbParamChar}deleted";
					DbParameter paramDel = command.CreateParameter();
					paramDel.ParameterName = "deleted";
					paramDel.DbType = DbType.Boolean;
					paramDel.Value = false;
					DBManager.dbHelper.PrepareParameter(ref paramDel);
					command.Parameters.Add(paramDel);
				}

				// A null or empty list adds no parameters. Otherwise each entry is bound by its
				// own name and type.
				if (dbParams != null && dbParams.Count > 0)
				{
					foreach (DbMapParameter param in dbParams)
					{
						DbParameter dbParam = command.CreateParameter();
						dbParam.ParameterName = param.Name;
						dbParam.DbType = param.ParamType;
						dbParam.Value = param.Value;
						DBManager.dbHelper.PrepareParameter(ref dbParam);
						command.Parameters.Add(dbParam);
					}
				}

				// The text is assigned only here because the deleted filter above may still
				// lengthen sqlSelect.
				command.CommandText = sqlSelect;
				List<MacroController> collMacroController = new List<MacroController>();

				using (DbDataReader dbReader = command.ExecuteReader())
				{
					// An empty result leaves the list empty, so this method returns an empty list,
					// never null.
					while (dbReader.HasRows && dbReader.Read())
						collMacroController.Add(MapFromReader(dbReader));
				}
				return collMacroController;
			}
		}

		public static List<MacroController> SelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams)
		{
			// Passes 0 for both limit and offset and leaves what that means to
			// AddOffsetLimitClauses.
			return SlicedSelectAllWhere(sqlWhere, dbParams, 0, 0);
		}

		public static List<MacroController> SlicedSelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams, int limit, int offset)
		{
			// After PrepareWhereClause, the clause goes into the SQL text rather than being bound,
			// so values belong in dbParams.
			sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
			string sqlSelect = $"SELECT {SelectProperties}" + $" FROM {DBManager.IQC}{TableName}{DBManager.IQC}" +
				$" {sqlWhere}";
			// Paging is added to the whole finished statement, after the WHERE part.
			sqlSelect = DBManager.dbHelper.AddOffsetLimitClauses(sqlSelect, limit, offset);

			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
				command.CommandText = sqlSelect;

				if (dbParams != null && dbParams.Count > 0)
				{
					foreach (DbMapParameter param in dbParams)
					{
						DbParameter dbParam = command.CreateParameter();
						dbParam.ParameterName = param.Name;
						dbParam.DbType = param.ParamType;
						dbParam.Value = param.Value;
						DBManager.dbHelper.PrepareParameter(ref dbParam);
						command.Parameters.Add(dbParam);
					}
				}
				List<MacroController> collMacroController = new List<MacroController>();

				using (DbDataReader dbReader = command.ExecuteReader())
				{
					while (dbReader.HasRows && dbReader.Read())
						collMacroController.Add(MapFromReader(dbReader));
				}
				return collMacroController;
			}
		}

		/// <summary>
		/// ATTENTION: do not map ALL record columns, BUT CORRECT SUBSET !!!
		/// </summary>
		/// <param name="sql"></param>
		/// <param name="dbParams"></param>
		/// <returns></returns>
		public static List<MacroController> SelectAllCustom(string sql, List<DbMapParameter> dbParams)
		{
			return SlicedSelectAllCustom(sql, dbParams, 0, 0);
		}

		/// <summary>
		/// ATTENTION: do not map ALL record columns, BUT CORRECT SUBSET !!!
		/// </summary>
		/// <param name="sql"></param>
		/// <param name="dbParams"></param>
		/// <returns></returns>
		public static List<MacroController> SlicedSelectAllCustom(string sql, List<DbMapParameter> dbParams, int limit, int offset)
		{
			// The caller supplies the whole statement. Because MapFromReader reads columns 0 to 7
			// by position, the result must have at least eight columns in that order.
			string sqlSelect = sql;
			sqlSelect = DBManager.dbHelper.PrepareWhereClause(sqlSelect);
			sqlSelect = DBManager.dbHelper.AddOffsetLimitClauses(sqlSelect, limit, offset);

			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
				command.CommandText = sqlSelect;

				if (dbParams != null && dbParams.Count > 0)
				{
					foreach (DbMapParameter param in dbParams)
					{
						DbParameter dbParam = command.CreateParameter();
						dbParam.ParameterName = param.Name;
						dbParam.DbType = param.ParamType;
						dbParam.Value = param.Value;
						DBManager.dbHelper.PrepareParameter(ref dbParam);
						command.Parameters.Add(dbParam);
					}
				}
				List<MacroController> collMacroController = new List<MacroController>();

				using (DbDataReader dbReader = command.ExecuteReader())
				{
					while (dbReader.HasRows && dbReader.Read())
						collMacroController.Add(MapFromReader(dbReader));
				}
				return collMacroController;
			}
		}

		public static MacroController? SelectOneWhere(string sqlWhere, List<DbMapParameter> dbParams)
		{
			// Requests a limit of 1 and offset 0 and returns the first row or null. Which row
			// comes first depends on any ordering inside sqlWhere.
			var result = SlicedSelectAllWhere(sqlWhere, dbParams, 1, 0);
			if (result != null && result.Count > 0)
				return result[0];
			else
				return null;
		}

		public static int Count(string sqlWhere, List<DbMapParameter> dbParams)
		{
			sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
			string sqlCount = $"SELECT count(*) FROM {DBManager.IQC}{TableName}{DBManager.IQC}" +
				$" {sqlWhere}";

			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
				command.CommandText = sqlCount;

				if (dbParams != null && dbParams.Count > 0)
				{
					foreach (DbMapParameter param in dbParams)
					{
						DbParameter dbParam = command.CreateParameter();
						dbParam.ParameterName = param.Name;
						dbParam.DbType = param.ParamType;
						dbParam.Value = param.Value;
						DBManager.dbHelper.PrepareParameter(ref dbParam);
						command.Parameters.Add(dbParam);
					}
				}
				// Convert.ToInt32 accepts whatever numeric type the provider returns for count(*),
				// such as a 64-bit value.
				int count = Convert.ToInt32(command.ExecuteScalar());
				return count;
			}
		}

		public static int Delete(MacroController objMacroController)
		{
			// Removes the row outright instead of setting its Deleted flag. Only the object's Id
			// is used.
			string sqlDelete = $"DELETE FROM {DBManager.IQC}{TableName}{DBManager.IQC}{PrimaryKeyWhereClause}";

			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
				command.CommandText = sqlDelete;

				DbParameter paramId = command.CreateParameter();
				paramId.DbType = DbType.Int32;
				paramId.ParameterName = "par_Id";
				paramId.Value = objMacroController.Id;
				command.Parameters.Add(paramId);

				return command.ExecuteNonQuery();
			}
		}

		public static int DeleteAllWhere(string sqlWhere, List<DbMapParameter> dbParams)
		{
			// Returns the number of rows removed. The clause and dbParams are handled as in
			// SlicedSelectAllWhere.
			sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
			string sqlDelete = $"DELETE FROM {DBManager.IQC}{TableName}{DBManager.IQC}" +
				$" {sqlWhere}";

			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
				command.CommandText = sqlDelete;

				if (dbParams != null && dbParams.Count > 0)
				{
					foreach (DbMapParameter param in dbParams)
					{
						DbParameter dbParam = command.CreateParameter();
						dbParam.ParameterName = param.Name;
						dbParam.DbType = param.ParamType;
						dbParam.Value = param.Value;
						DBManager.dbHelper.PrepareParameter(ref dbParam);
						command.Parameters.Add(dbParam);
					}
				}
				int affected = Convert.ToInt32(command.ExecuteNonQuery());
				return affected;
			}
		}

		/// <summary>
		/// Reads by position, not by name. A NULL column leaves that property at MacroController's
		/// default value. Convert.ToBoolean on GetValue works whether the flag is stored as a
		/// boolean or as a number.
		/// </summary>
		public static MacroController MapFromReader(DbDataReader dbReader)
		{
			MacroController objMacroController = new MacroController();

			if (!dbReader.IsDBNull(0))
				objMacroController.Id = dbReader.GetInt32(0);
			if (!dbReader.IsDBNull(1))
				objMacroController.Deleted = Convert.ToBoolean(dbReader.GetValue(1));
			if (!dbReader.IsDBNull(2))
				objMacroController.Macro = dbReader.GetInt32(2);
			if (!dbReader.IsDBNull(3))
				objMacroController.Controller = dbReader.GetInt32(3);
			if (!dbReader.IsDBNull(4))
				objMacroController.McOrder = dbReader.GetInt32(4);
			if (!dbReader.IsDBNull(5))
				objMacroController.LocalId = dbReader.GetInt32(5);
			if (!dbReader.IsDBNull(6))
				objMacroController.Placed = Convert.ToBoolean(dbReader.GetValue(6));
			if (!dbReader.IsDBNull(7))
				objMacroController.EventTypeId = dbReader.GetInt32(7);

			return objMacroController;
		}

		public static void AddParameters(FentevoCommand command, MacroController objMacroController)
		{
			// The names p1_Deleted through p7_EventTypeId must match the placeholders in
			// InsertProperties and UpdateProperties. Id is never bound here, so an insert does not
			// send it. The boolean flags use DBManager.DbBoolType, while the integers use
			// DbType.Int32.
			DbParameter paramDeleted = command.CreateParameter();
			paramDeleted.ParameterName = "p1_Deleted";
			paramDeleted.DbType = DBManager.DbBoolType;
			paramDeleted.Value = objMacroController.Deleted;
			DBManager.dbHelper.PrepareParameter(ref paramDeleted);
			command.Parameters.Add(paramDeleted);

			DbParameter paramMacro = command.CreateParameter();
			paramMacro.ParameterName = "p2_Macro";
			paramMacro.DbType = DbType.Int32;
			paramMacro.Value = objMacroController.Macro;
			DBManager.dbHelper.PrepareParameter(ref paramMacro);
			command.Parameters.Add(paramMacro);

			DbParameter paramController = command.CreateParameter();
			paramController.ParameterName = "p3_Controller";
			paramController.DbType = DbType.Int32;
			paramController.Value = objMacroController.Controller;
			DBManager.dbHelper.PrepareParameter(ref paramController);
			command.Parameters.Add(paramController);

			DbParameter paramMcOrder = command.CreateParameter();
			paramMcOrder.ParameterName = "p4_McOrder";
			paramMcOrder.DbType = DbType.Int32;
			paramMcOrder.Value = objMacroController.McOrder;
			DBManager.dbHelper.PrepareParameter(ref paramMcOrder);
			command.Parameters.Add(paramMcOrder);

			DbParameter paramLocalId = command.CreateParameter();
			paramLocalId.ParameterName = "p5_LocalId";
			paramLocalId.DbType = DbType.Int32;
			paramLocalId.Value = objMacroController.LocalId;
			DBManager.dbHelper.PrepareParameter(ref paramLocalId);
			command.Parameters.Add(paramLocalId);

			DbParameter paramPlaced = command.CreateParameter();
			paramPlaced.ParameterName = "p6_Placed";
			paramPlaced.DbType = DBManager.DbBoolType;
			paramPlaced.Value = objMacroController.Placed;
			DBManager.dbHelper.PrepareParameter(ref paramPlaced);
			command.Parameters.Add(paramPlaced);

			DbParameter paramEventTypeId = command.CreateParameter();
			paramEventTypeId.ParameterName = "p7_EventTypeId";
			paramEventTypeId.DbType = DbType.Int32;
			paramEventTypeId.Value = objMacroController.EventTypeId;
			DBManager.dbHelper.PrepareParameter(ref paramEventTypeId);
			command.Parameters.Add(paramEventTypeId);

		}

	}
}
