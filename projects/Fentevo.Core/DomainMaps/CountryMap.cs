using Fentevo.DAL;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Dynamic;
using Fentevo.Domain;
using Fentevo.DomainMapper;

namespace Fentevo.DomainMaps
{
	/// <summary>
	/// Static mapper for Country rows. SetSQLs must run before any other method, because every
	/// statement is built from the static fragments it sets.
	/// </summary>
	public class CountryMap
	{
		protected static string InsertProperties = string.Empty;
		public static string SelectProperties { get; private set; } = string.Empty;
		protected static string UpdateProperties = string.Empty;
		protected static string PrimaryKeyWhereClause = string.Empty;
		protected static string TableName = string.Empty;
		
		public static void SetSQLs(string insert, string select, string update, string primaryKeyWhereClause,
			string tableName)
		{
			InsertProperties = insert;
			SelectProperties = select;
			UpdateProperties = update;
			PrimaryKeyWhereClause = primaryKeyWhereClause;
			TableName = tableName;
		}
		
		
		

		/// <summary>
		/// Adds the alias before each column in a ", "-separated list. For example, alias "k" and
		/// "Id, Name, Code" give "k.Id, k.Name, k.Code".
		/// </summary>
		public static string SelectPropertiesWithAlias(string alias)
		{
			var sp = alias + "." + SelectProperties.Replace(", ", ", " + alias + ".");
			return sp;
		}

		public static int Insert(Country objCountry)
		{
			// InsertProperties follows the quoted table name directly. It needs its own leading
			// space and placeholders named p1_Deleted to p3_Code.
			var sqlInsert = "INSERT INTO " + DBManager.IQC + TableName + DBManager.IQC + InsertProperties;

			using (var command = DBManager.dbHelper.CreateCommand())
			{
				command.CommandText = sqlInsert;
				AddParameters(command, objCountry);

				// Writes the generated key back onto objCountry, and returns that same value.
				objCountry.Id = DBManager.dbHelper.ExecuteInsert(command, typeof(Country));
			}

			return objCountry.Id;
		}

		/// <summary>
		/// Update objekta u bazi na osnovu
		/// njegovog primarnog kljuca
		/// </summary>
		/// <param name="objCountry">Objekat</param>
		/// <returns>broj redova</returns>
		public static int Update(Country objCountry)
		{
			// The where fragment is joined with no separator and must begin with a space. It binds
			// par_Id.
			var sqlUpdate = "UPDATE " + DBManager.IQC + TableName + DBManager.IQC + " SET " + UpdateProperties + PrimaryKeyWhereClause;

			using (var command = DBManager.dbHelper.CreateCommand())
			{
				command.CommandText = sqlUpdate;
				var param = command.CreateParameter();
				param.DbType = DbType.Int32;
				param.ParameterName = "par_Id";
				param.Value = objCountry.Id;
				command.Parameters.Add(param);


				AddParameters(command, objCountry);

				// Zero affected rows means no Country row had this Id.
				var row = command.ExecuteNonQuery();
				return row;
			}
		}

		/// <summary>
		/// Vraca instancu objekta na osnovu datog primarnog kljuca
		/// </summary>
		/// <param name="id">Primarni kljuc</param>
		/// <returns>objekat</returns>
		public static Country Select(int id)
		{
			var sqlSelect = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC +
							PrimaryKeyWhereClause;

			using (var command = DBManager.dbHelper.CreateCommand())
			{
				command.CommandText = sqlSelect;
				var param = command.CreateParameter();
				param.DbType = DbType.Int32;
				param.ParameterName = "par_Id";
				param.Value = id;
				command.Parameters.Add(param);

				var objCountry = new Country();
				using (var dbReader = command.ExecuteReader(System.Data.CommandBehavior.SingleRow))
				{
					// Returns null when no row matches the key.
					if (dbReader.HasRows && dbReader.Read())
						objCountry = MapFromReader(dbReader);
					else
						return null;
				}
				return objCountry;
			}
		}

		/// <summary>
		/// Vraca listu instanci objekta u bazi
		/// </summary>
		/// <param name="includeDeleted">Uklucuju se i deaktivirani objekti ili ne</param>
		/// <returns>Lista objekata</returns>
		public static List<Country> SelectAll(bool includeDeleted)
		{
			return SelectAll(includeDeleted, null, null);
		}
		
		/// <summary>
		/// The soft-delete filter is added after cacheWhereClause, joined to it with "and".
		/// </summary>
		public static List<Country> SelectAll(bool includeDeleted, string cacheWhereClause = null, List<DbMapParameter> dbParams = null)
		{
			var sqlSelectAll = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC;
			if (cacheWhereClause != null)
				sqlSelectAll += " " + cacheWhereClause;

			using (var command = DBManager.dbHelper.CreateCommand())
			{
				if (includeDeleted == false)
				{
					
					sqlSelectAll += (string.IsNullOrWhiteSpace(cacheWhereClause) ? " where" : " and") + " Deleted=" + DBManager.DbParamChar + "deleted"; 
					var param = command.CreateParameter();
					param.ParameterName = "deleted";
					param.DbType = DbType.Boolean;
					param.Value = false;
					DBManager.dbHelper.PrepareParameter(ref param);
					command.Parameters.Add(param);
				}

				if (dbParams != null && dbParams.Count > 0)
				{
					foreach (var p in dbParams)
					{
						var param = command.CreateParameter();
						param.ParameterName = p.Name;
						param.DbType = p.ParamType;
						param.Value = p.Value;
						DBManager.dbHelper.PrepareParameter(ref param);
						command.Parameters.Add(param);
					}
				}

				command.CommandText = sqlSelectAll;
				
				List<Country> resultCountryList = new List<Country>();
				using (var dbReader = command.ExecuteReader())
				{
					// An empty result gives an empty list, never null.
					while (dbReader.HasRows && dbReader.Read())
					{
						resultCountryList.Add(MapFromReader(dbReader));
					}
				}
				return resultCountryList;
			}
		}

		/// <summary>
		/// Vraca listu instanci objekta u bazi
		/// </summary>
		/// <param name="sqlWhere">Where deo WHERE .. cause</param>
		/// <param name="dbParams">lista parametara (mogu se videti gore u metodi AddParameters</param>
		/// <returns>Lista objekata</returns>
		public static List<Country> SelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams)
		{
			return SlicedSelectAllWhere(sqlWhere, dbParams, 0, 0);
		}

		/// <summary>
		/// Vraca listu instanci objekta u bazi
		/// </summary>
		/// <param name="sqlWhere">Where deo WHERE .. cause</param>
		/// <param name="dbParams">lista parametara (mogu se videti gore u metodi AddParameters</param>
		/// <param name="limit">Limit upita</param>
		/// <param name="offset">Offset upita</param>
		/// <returns>Lista objekata</returns>
		public static List<Country> SlicedSelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams, int limit, int offset)
		{
			sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
			var sqlSlicedSelectAllWhere = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;
			// A limit and offset of 0 mean no paging, as SelectAllWhere calls it.
			sqlSlicedSelectAllWhere = DBManager.dbHelper.AddOffsetLimitClauses(sqlSlicedSelectAllWhere, limit, offset);

			using (var command = DBManager.dbHelper.CreateCommand())
			{
				command.CommandText = sqlSlicedSelectAllWhere;
				if (dbParams != null && dbParams.Count > 0)
				{
					foreach (var p in dbParams)
					{
						var param = command.CreateParameter();
						param.ParameterName = p.Name;
						param.DbType = p.ParamType;
						param.Value = p.Value;
						DBManager.dbHelper.PrepareParameter(ref param);
						command.Parameters.Add(param);
					}
				}

				var countryList = new List<Country>();
				using (var dbReader = command.ExecuteReader())
				{
					while (dbReader.HasRows && dbReader.Read())
					{
						countryList.Add(MapFromReader(dbReader));
					}
				}
				return countryList; 
			}
		}

		/// <summary>
		/// Vraca listu instanci objekta u bazi
		/// </summary>
		/// <param name="sql">Sql</param>
		/// <param name="dbParams">lista parametara (mogu se videti gore u metodi AddParameters</param>
		/// <returns>Lista objekata</returns>
		public static List<Country> SelectAllCustom(string sql, List<DbMapParameter> dbParams)
		{
			return SlicedSelectAllCustom(sql, dbParams, 0, 0);
		}

		/// <summary>
		/// The caller's full SQL must return columns in the order that MapFromReader reads them.
		/// </summary>
		public static List<Country> SlicedSelectAllCustom(string sql, List<DbMapParameter> dbParams, int limit, int offset)
		{
			var sqlSlicedSelectAllWhere = sql;
			sqlSlicedSelectAllWhere = DBManager.dbHelper.PrepareWhereClause(sqlSlicedSelectAllWhere);
			sqlSlicedSelectAllWhere = DBManager.dbHelper.AddOffsetLimitClauses(sqlSlicedSelectAllWhere, limit, offset);

			using (var command = DBManager.dbHelper.CreateCommand())
			{
				command.CommandText = sqlSlicedSelectAllWhere;
				if (dbParams != null && dbParams.Count > 0)
				{
					foreach (var p in dbParams)
					{
						var param = command.CreateParameter();
						param.ParameterName = p.Name;
						param.DbType = p.ParamType;
						param.Value = p.Value;
						DBManager.dbHelper.PrepareParameter(ref param);
						command.Parameters.Add(param);
					}
				}

				var countryList = new List<Country>();
				using (var dbReader = command.ExecuteReader())
				{
					while (dbReader.HasRows && dbReader.Read())
					{
						countryList.Add(MapFromReader(dbReader));
					}
				}
				return countryList; 
			}
		}

		/// <summary>
		/// Izdvaja jedan objekat na osnovu prosledjenih
		/// parametara. Metodu cesto koriste generatori
		/// za selekciju i insert objekata (insert v_.. into)
		/// </summary>
		/// <param name="sqlWhere">Where deo WHERE .. cause</param>
		/// <param name="dbParams">lista parametara (mogu se videti gore u metodi AddParameters</param>
		/// <returns>Vraca objekat do koga se selektuje</returns>
		public static Country SelectOneWhere(string sqlWhere, List<DbMapParameter> dbParams)
		{
			// Only the first row is fetched. If there is no ORDER BY, which row that is stays
			// undefined.
			var countrys = SlicedSelectAllWhere(sqlWhere, dbParams, 1, 0);
			if (countrys != null && countrys.Count > 0)
				return countrys[0]; 
			return null;
		}

		/// <summary>
		/// Vraca rekorde na osnovu prosledjenog where deo upita + parametre koji se prosledjuju
		/// </summary>
		/// <param name="sqlWhere">SQL Where deo upita</param>
		/// <param name="dbParams">Lista DbParams parametara</param>
		/// <returns>int</returns>
		public static int Count(string sqlWhere, List<DbMapParameter> dbParams)
		{
			sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
			var sqlCount = "SELECT count(*) FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;

			using (var command = DBManager.dbHelper.CreateCommand())
			{
				command.CommandText = sqlCount;
				if (dbParams != null && dbParams.Count > 0)
				{
					foreach (var p in dbParams)
					{
						var param = command.CreateParameter();
						param.ParameterName = p.Name;
						param.DbType = p.ParamType;
						param.Value = p.Value;
						DBManager.dbHelper.PrepareParameter(ref param);
						command.Parameters.Add(param);
					}
				}
				
				var res = Convert.ToInt32(command.ExecuteScalar());
				return res;
			}
		}

		/// <summary>
		/// Brisanje objekta u bazi na osnovu
		/// njegovog primarnog kljuca
		/// </summary>
		/// <param name="objCountry">Objekat</param>
		/// <returns>broj redova koji su modifikovani</returns>
		public static int Delete(Country objCountry)
		{
			// This is a hard delete. The Deleted flag stays unused for this path.
			var sqlDelete = "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC + PrimaryKeyWhereClause;

			using (var command = DBManager.dbHelper.CreateCommand())
			{
				command.CommandText = sqlDelete;
				var param = command.CreateParameter();
				param.DbType = DbType.Int32;
				param.ParameterName = "par_Id";
				param.Value = objCountry.Id;
				command.Parameters.Add(param);

				int count = command.ExecuteNonQuery();
				return count; 
			}
		}

		/// <summary>
		/// Brisanje objekata u bazi na osnovu
		/// whereClause parametra
		/// </summary>
		/// <param name="sqlWhere">Where deo WHERE .. cause</param>
		/// <returns>broj redova koji su modifikovani</returns>
		public static int DeleteAllWhere(string sqlWhere, List<DbMapParameter> dbParams)
		{
			// An empty where text can make this delete every Country row.
			sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
			var sqlDelete = "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;

			using (var command = DBManager.dbHelper.CreateCommand())
			{
				command.CommandText = sqlDelete;
				if (dbParams != null && dbParams.Count > 0)
				{
					foreach (var p in dbParams)
					{
						var param = command.CreateParameter();
						param.ParameterName = p.Name;
						param.DbType = p.ParamType;
						param.Value = p.Value;
						DBManager.dbHelper.PrepareParameter(ref param);
						command.Parameters.Add(param);
					}
				}

				int count = Convert.ToInt32(command.ExecuteNonQuery());
				return count; 
			}
		}

		#region Custom Methods - UserCode

		/// <summary>
		/// Reads by column position: Id, Deleted, Name, Code. NULL columns keep their default
		/// values.
		/// </summary>
		public static Country MapFromReader(DbDataReader dbReader)
		{
			var objCountry = new Country();
			if (!dbReader.IsDBNull(0)) objCountry.Id = dbReader.GetInt32(0);
			if (!dbReader.IsDBNull(1)) objCountry.Deleted = Convert.ToBoolean(dbReader.GetValue(1));
			if (!dbReader.IsDBNull(2)) objCountry.Name = dbReader.GetString(2);
			if (!dbReader.IsDBNull(3)) objCountry.Code = dbReader.GetString(3);
			return objCountry;
		}
		
		/// <summary>
		/// The parameter names must match the placeholders in the insert and update fragments. Null
		/// strings are sent as DBNull.Value.
		/// </summary>
		public static void AddParameters(FentevoCommand command, Country objCountry)
		{
			var param_DeleteP = command.CreateParameter();
			param_DeleteP.ParameterName = "p1_Deleted";
			param_DeleteP.DbType = DBManager.DbBoolType;
			param_DeleteP.Value = objCountry.Deleted;
			DBManager.dbHelper.PrepareParameter(ref param_DeleteP);
			command.Parameters.Add(param_DeleteP);
			var param_NameP = command.CreateParameter();
			param_NameP.ParameterName = "p2_Name";
			param_NameP.DbType = DbType.String;
			if (objCountry.Name != null)
				param_NameP.Value = objCountry.Name;
			else
				param_NameP.Value = DBNull.Value;
			DBManager.dbHelper.PrepareParameter(ref param_NameP);
			command.Parameters.Add(param_NameP);
			var param_CodeP = command.CreateParameter();
			param_CodeP.ParameterName = "p3_Code";
			param_CodeP.DbType = DbType.String;
			if (objCountry.Code != null)
				param_CodeP.Value = objCountry.Code;
			else
				param_CodeP.Value = DBNull.Value;
			DBManager.dbHelper.PrepareParameter(ref param_CodeP);
			command.Parameters.Add(param_CodeP);
		}

		#endregion
	}
}
