using System;
using System.Text;
using System.Data;
using System.Data.Common;
using Fentevo;
using Fentevo.DAL;
using Fentevo.Domain;
using Fentevo.Domain.TA;
using System.Collections.Generic;

namespace Fentevo.DomainMaps
{
	/// <summary>
	/// PresenceAnnounce mapping class (*.cs file)
	/// 
	/// implements basic mapping functionality for PresenceAnnounce types
	/// </summary>
	public class PresenceAnnounceMap
	{
		#region Database SQL declatations
		/// <summary>
		/// These SQL fragments start empty and are shared by every caller through static state.
		/// SetSQLs has to run before any other member is used, or the commands built here will be
		/// incomplete.
		/// </summary>
		protected static string InsertProperties = string.Empty;
		public static string SelectProperties { get; private set; } = string.Empty;
		protected static string UpdateProperties = string.Empty;
		protected static string PrimaryKeyWhereClause = string.Empty;
		protected static string TableName = string.Empty;

		/// <param name="insert">: PresenceAnnounce pramaters for insert: ( (#,x1) (#,x2) (#,x3) ... (#,xn) )</param>
		/// <param name="select">: Select parameters for select: (x1, x2, x3, ... xn)</param>
		/// <param name="update">: Update paramaters for update in a form: ((set) x1=#, x2=#, x3=#, ... , xn=#)</param>
		/// <param name="primaryKeyWhereClause">: PK where clause paramaters WHERE A=# AND B=#</param>
		/// <param name="tableName">: The table name in the database to store PresenceAnnounce types.</param>
		public static void SetSQLs( string insert, string select, string update, string primaryKeyWhereClause, string tableName) {
			InsertProperties = insert;
			SelectProperties = select;
			UpdateProperties = update;
			PrimaryKeyWhereClause = primaryKeyWhereClause;
			TableName = tableName;
		}
		/// <summary>
		/// Returns Select clause with alias names
		/// </summary>
		/// <param name="alias">Table alias name</param>
		public static string SelectPropertiesWithAlias(string alias)
		{
			// Every ", " in SelectProperties is replaced with ", " plus the alias and a dot. For
			// example, with alias "pa" the string "Id, UserId, DateFrom" becomes "pa.Id,
			// pa.UserId, pa.DateFrom". A list that uses a separator other than ", " (such as ","
			// with no space) leaves later columns without the alias.
			string sqlWithAlias = alias + "." + SelectProperties.Replace(", ", ", " + alias + ".");

			return sqlWithAlias;
		}
		#endregion
			
		/// <summary>
		/// Inserts PresenceAnnounce Type to the Database.
		/// </summary>
		/// <returns>Returns inserted objects primary key</returns>
		/// <param name='objPresenceAnnounce'> The PresenceAnnounce you want to save.</param>
		public static int Insert( Fentevo.Domain.TA.PresenceAnnounce objPresenceAnnounce) {
			// InsertProperties is appended straight after the quoted table name with no space, so
			// it has to supply its own leading space and the column/VALUES part.
			string sqlStr = "INSERT INTO " + DBManager.IQC + TableName + DBManager.IQC
				+  InsertProperties ;

			using (FentevoCommand cmd = DBManager.dbHelper.CreateCommand()) {
				cmd.CommandText = sqlStr;
				AddParameters( cmd, objPresenceAnnounce);

				// The key returned by ExecuteInsert is written back onto the passed object, so the
				// caller's instance carries its new Id after this returns.
				objPresenceAnnounce.Id = DBManager.dbHelper.ExecuteInsert( cmd, typeof( PresenceAnnounce));
			}
			return objPresenceAnnounce.Id;	
		}	
		
		/// <summary>
		/// Updates a Database row with the given PresenceAnnounce Type values.
		/// </summary>
		/// <param name='objPresenceAnnounce'>Id must be set to match the row to be updated.</param>
		/// <returns>Returns number of rows affected.</returns>
		public static int Update( Fentevo.Domain.TA.PresenceAnnounce objPresenceAnnounce) {
			// UpdateProperties and PrimaryKeyWhereClause are concatenated with no separator
			// between them, so PrimaryKeyWhereClause has to start with its own space before WHERE.
			// Its placeholder has to be named par_Id.
			string sql = "UPDATE " + DBManager.IQC + TableName + DBManager.IQC
				+ " SET " + UpdateProperties + PrimaryKeyWhereClause;
		
			// par_Id is added before the p1..p18 parameters, even though PrimaryKeyWhereClause
			// comes after the SET list in the SQL. That order only works with a provider that
			// binds by name; positional binding would pair par_Id with the first SET column.
			using (FentevoCommand cmd = DBManager.dbHelper.CreateCommand()) {
				cmd.CommandText = sql;

				DbParameter par_Id = cmd.CreateParameter();
				par_Id.DbType = DbType.Int32;
				par_Id.ParameterName = "par_Id";
				par_Id.Value = objPresenceAnnounce.Id;

				cmd.Parameters.Add( par_Id);
				AddParameters( cmd, objPresenceAnnounce);
		
				return cmd.ExecuteNonQuery();
			}
		}	

		/// <summary>
		/// Selects one PresenceAnnounce from the database.
		/// </summary>
		/// <param name='id'>PresenceAnnounce to select</param>
		public static PresenceAnnounce Select( int id) {
			string sqlStr = "SELECT "
				+ SelectProperties
				+ " FROM " + DBManager.IQC + TableName + DBManager.IQC
				+ PrimaryKeyWhereClause; 

			using (FentevoCommand cmd = DBManager.dbHelper.CreateCommand()) {
				cmd.CommandText = sqlStr;

				DbParameter par_Id = cmd.CreateParameter();
				par_Id.DbType = DbType.Int32;
				par_Id.ParameterName = "par_Id";
				par_Id.Value = id;

				cmd.Parameters.Add( par_Id);

				PresenceAnnounce objPresenceAnnounce = new PresenceAnnounce();
				// SingleRow makes the provider fetch at most one row. If there is no matching row,
				// null is returned instead of an empty PresenceAnnounce.
				using (DbDataReader dbReader = cmd.ExecuteReader(CommandBehavior.SingleRow))
				{
					if (dbReader.HasRows && dbReader.Read()) 
						objPresenceAnnounce = MapFromReader( dbReader);
					else
						return null;
				}
				return objPresenceAnnounce;
			}
		}
		
		/// <summary>
		/// Returns all PresenceAnnounce rows from database.
		/// </summary>
		public static List<PresenceAnnounce> SelectAll() {
			return SelectAll( (string) null, null);
		}
		
		/// <param name='cacheWhereClause'>Where clause to use on custom cached nodes</param>
		/// <param name='dbParams'>Parameters to use in select.</param>
		public static List<PresenceAnnounce> SelectAll(string cacheWhereClause = null, List<DbMapParameter> dbParams = null) {
		
			// cacheWhereClause is appended as is, without PrepareWhereClause, unlike the *Where
			// methods. It has to be a complete clause that includes its own WHERE keyword if one
			// is needed.
			string sqlStr = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC;
					
			if (cacheWhereClause != null)
				sqlStr += " " + cacheWhereClause;

			using (FentevoCommand cmd = DBManager.dbHelper.CreateCommand())
			{
			
				if (dbParams != null && dbParams.Count > 0)
				{
					foreach(var mp in dbParams)
					{
						DbParameter par = cmd.CreateParameter();
						par.ParameterName = mp.Name;
						par.DbType = mp.ParamType;
						par.Value = mp.Value;

						DBManager.dbHelper.PrepareParameter(ref par);

						cmd.Parameters.Add(par);
					}
				}
			
				cmd.CommandText = sqlStr;
				var objResultList = new List<PresenceAnnounce>();
				using (DbDataReader dbReader = cmd.ExecuteReader())
				{
					// HasRows is checked on every pass. The loop stops when Read returns false, so
					// an empty result gives an empty list rather than null.
					while (dbReader.HasRows && dbReader.Read())
					{	
						objResultList.Add( MapFromReader( dbReader));
					}
				}

				return objResultList;
			}
		}

		/// <summary>
		/// Selects all PresenceAnnounce from the database.
		/// </summary>
		/// <param name="sqlWhere">'WHERE' statement on selected rows.</param>
		/// <param name="dbParams">Parameters to use in select.</param>
		public static List<PresenceAnnounce> SelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams) {
			return SlicedSelectAllWhere(sqlWhere, dbParams, 0, 0);
		}

		/// <summary>
		/// Selects PresenceAnnounce objects from the database. Can slice the resultset.
		/// </summary>
		/// <param name="sqlWhere">'WHERE' statement on selected rows.</param>
		/// <param name="dbParams">Parameters to use in select.</param>
		/// <param name="limit">Maximum number of objects to return. If set to 0, it is ignored.</param>
		/// <param name="offset">Slice offset. The returned objects range will be staring from given offset index. Set to 0 to return from beginning.</param>
		public static List<PresenceAnnounce> SlicedSelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams, int limit, int offset) {
			// Callers pass the filter through PrepareWhereClause before it is concatenated. Any
			// values should go through dbParams rather than being placed in sqlWhere.
			sqlWhere = DBManager.dbHelper.PrepareWhereClause( sqlWhere);
			
			string sqlStr = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC
				+ " " + sqlWhere;

			// The paging clauses are added after the WHERE text, so sqlWhere can include ordering
			// but must not include its own limit or offset. A limit of 0 means no limit.
			sqlStr = DBManager.dbHelper.AddOffsetLimitClauses( sqlStr, limit, offset);

			using (FentevoCommand cmd = DBManager.dbHelper.CreateCommand()) {
				cmd.CommandText = sqlStr;

				if (dbParams != null && dbParams.Count > 0)
				{
					foreach (DbMapParameter mp in dbParams)
					{
						DbParameter par = cmd.CreateParameter();
						par.ParameterName = mp.Name;
						par.DbType = mp.ParamType;
						par.Value = mp.Value;

						DBManager.dbHelper.PrepareParameter(ref par);

						cmd.Parameters.Add(par);
					}
				}
				
				var objResultList = new List<PresenceAnnounce>();
				using (DbDataReader dbReader = cmd.ExecuteReader())
				{
					while (dbReader.HasRows && dbReader.Read())
					{	
						objResultList.Add( MapFromReader( dbReader));
					}
				} 
				return objResultList;
			}
		}
		
		/// <summary>
		/// Selects all PresenceAnnounce from the database given a custom 'FROM' statement.
		/// </summary>
		/// <param name="sql">Complete SQL 'FROM' statement.</param>
		/// <param name="dbParams">Parameters to use in select.</param>
		public static List<PresenceAnnounce> SelectAllCustom(string sql, List<DbMapParameter> dbParams) {
			return SlicedSelectAllCustom(sql, dbParams, 0, 0);
		}

		/// <summary>
		/// Selects a specified slice of PresenceAnnounce objects from the database given a custom 'FROM' statement.
		/// </summary>
		/// <param name="sql">Complete SQL 'FROM' statement.</param>
		/// <param name="dbParams">Parameters to use in select.</param>
		/// <param name="limit">Maximum number of objects to return. If set to 0, it is ignored.</param>
		/// <param name="offset">Slice offset. The returned objects range will be staring from given offset index. Set to 0 to return from beginning.</param>
		public static List<PresenceAnnounce> SlicedSelectAllCustom(string sql, List<DbMapParameter> dbParams, int limit, int offset) {
			// The caller supplies the whole SELECT statement. Its column list still has to follow
			// the ordinal layout that MapFromReader expects, for example through SelectProperties
			// or SelectPropertiesWithAlias.
			string sqlStr = sql;
			
			sqlStr = DBManager.dbHelper.PrepareWhereClause( sqlStr);
			sqlStr = DBManager.dbHelper.AddOffsetLimitClauses( sqlStr, limit, offset);

			using (FentevoCommand cmd = DBManager.dbHelper.CreateCommand()) {
				cmd.CommandText = sqlStr;

				if (dbParams != null && dbParams.Count > 0)
				{
					foreach (DbMapParameter mp in dbParams)
					{
						DbParameter par = cmd.CreateParameter();
						par.ParameterName = mp.Name;
						par.DbType = mp.ParamType;
						par.Value = mp.Value;

						DBManager.dbHelper.PrepareParameter(ref par);

						cmd.Parameters.Add(par);
					}
				}
				
				var objResultList = new List<PresenceAnnounce>();
				using (DbDataReader dbReader = cmd.ExecuteReader())
				{
					while (dbReader.HasRows && dbReader.Read())
					{
						objResultList.Add(MapFromReader(dbReader));
					}
				}
				
				return objResultList;
			}
		}
	
		/// <summary>
		/// Selects the only one PresenceAnnounce object from the database agiven list of objects from the database.
		/// </summary>
		/// <param name="sqlWhere">'WHERE' statement on selected rows.</param>
		/// <param name="dbParams">Parameters to use in select.</param>
		public static PresenceAnnounce SelectOneWhere(string sqlWhere, List<DbMapParameter> dbParams) {
			// Asks for a slice of one row at offset 0. If the filter matches several rows, the one
			// returned depends on whatever ordering sqlWhere gives. If nothing matches, the result
			// is null.
			var sliceResult = SlicedSelectAllWhere( sqlWhere, dbParams, 1, 0) ;			
			if (sliceResult != null && sliceResult.Count > 0)
				return sliceResult[0];
			
			return null;
		}


		/// <summary>
		/// Selects number of PresenceAnnounce from the database.
		/// </summary>
		/// <param name="sqlWhere">'WHERE' statement on counted rows.</param>
		/// <param name="dbParams">Parameters to use in select.</param>
		public static int Count( string sqlWhere, List<DbMapParameter> dbParams) {
			sqlWhere = DBManager.dbHelper.PrepareWhereClause( sqlWhere);

			string sql = "SELECT count(*) FROM " +  DBManager.IQC + TableName + DBManager.IQC
				+ " " + sqlWhere;
		
			using (FentevoCommand cmd = DBManager.dbHelper.CreateCommand()) {
				cmd.CommandText = sql;
				
				if (dbParams != null && dbParams.Count > 0)
				{
					foreach (DbMapParameter mp in dbParams)
					{
						DbParameter par = cmd.CreateParameter();
						par.ParameterName = mp.Name;
						par.DbType = mp.ParamType;
						par.Value = mp.Value;

						DBManager.dbHelper.PrepareParameter(ref par);

						cmd.Parameters.Add(par);
					}
				}

				// Convert.ToInt32 handles providers that return count(*) as a 64-bit or decimal
				// value. A count above Int32.MaxValue throws an OverflowException.
				int result = Convert.ToInt32( cmd.ExecuteScalar());
		
				return result;
			}
		}	
		
		/// <summary>
		/// Deletes PresenceAnnounce from the database.
		/// </summary>
		/// <param name='objPresenceAnnounce'>PresenceAnnounce to delete.</param>
		public static int Delete( PresenceAnnounce objPresenceAnnounce) {
			string sqlStrDelete = "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC
				+ PrimaryKeyWhereClause;

			using (FentevoCommand cmd = DBManager.dbHelper.CreateCommand()) {
				cmd.CommandText = sqlStrDelete;
				DbParameter par_Id = cmd.CreateParameter();
				par_Id.DbType = DbType.Int32;
				par_Id.ParameterName = "par_Id";
				// Only the Id is used to match the row. The rest of the object is ignored, and 0
				// is returned when no row has that Id.
				par_Id.Value = objPresenceAnnounce.Id;

				cmd.Parameters.Add( par_Id);

				return cmd.ExecuteNonQuery();
			}
		}

		/// <summary>
		/// Deletes PresenceAnnounce from the database.
		/// </summary>
		/// <param name="sqlWhere">WHERE statement on deleted rows.</param>
		/// <param name="dbParams">List of parameters for the WHERE statement.</param>
		public static int DeleteAllWhere(string sqlWhere, List<DbMapParameter> dbParams) {
			
			
			// An empty sqlWhere gives a DELETE with no condition, which removes every row in the
			// table.
			sqlWhere = DBManager.dbHelper.PrepareWhereClause( sqlWhere);
			string sqlStrDelete = "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC
				+ " " + sqlWhere;

			using (FentevoCommand cmd = DBManager.dbHelper.CreateCommand()) {
				cmd.CommandText = sqlStrDelete;

				if (dbParams != null && dbParams.Count > 0)
				{
					foreach (DbMapParameter mp in dbParams)
					{
						DbParameter par = cmd.CreateParameter();
						par.ParameterName = mp.Name;
						par.DbType = mp.ParamType;
						par.Value = mp.Value;

						DBManager.dbHelper.PrepareParameter(ref par);

						cmd.Parameters.Add(par);
					}
				}

				var rowsAffected = Convert.ToInt32(cmd.ExecuteNonQuery());
				return rowsAffected;
			}
		}

		/// <summary>
		/// Maps a data reader row to a PresenceAnnounce.
		/// </summary>
		/// <param name='dbReader'>Data base reader positioned at row to map.</param>
		public static PresenceAnnounce MapFromReader( DbDataReader dbReader) {
			// Columns are read by ordinal, so SelectProperties has to list them in exactly this
			// order, 0 to 18. If a column is NULL its property is not assigned and keeps the
			// default set by the PresenceAnnounce constructor.
			PresenceAnnounce objPresenceAnnounce = new PresenceAnnounce();
			if (!dbReader.IsDBNull( 0))
				objPresenceAnnounce.Id = dbReader.GetInt32( 0); 
			if (!dbReader.IsDBNull( 1))
				objPresenceAnnounce.UserId = dbReader.GetInt32( 1); 
			if (!dbReader.IsDBNull( 2))
				objPresenceAnnounce.DateFrom = dbReader.GetDateTime( 2); 
			if (!dbReader.IsDBNull( 3))
				objPresenceAnnounce.DateTo = dbReader.GetDateTime( 3); 
			if (!dbReader.IsDBNull( 4))
				objPresenceAnnounce.ProcessedBy = dbReader.GetInt32( 4); 
			if (!dbReader.IsDBNull( 5))
				objPresenceAnnounce.PFirstname = dbReader.GetString( 5); 
			if (!dbReader.IsDBNull( 6))
				objPresenceAnnounce.PLastname = dbReader.GetString( 6); 
			if (!dbReader.IsDBNull( 7))
				objPresenceAnnounce.Status = (AnnounceStatus) dbReader.GetInt32( 7); 
			if (!dbReader.IsDBNull( 8))
				objPresenceAnnounce.DateRequested = dbReader.GetDateTime( 8); 
			if (!dbReader.IsDBNull( 9))
				objPresenceAnnounce.DateProcesed = dbReader.GetDateTime( 9); 
			if (!dbReader.IsDBNull( 10))
				objPresenceAnnounce.StatisticId = dbReader.GetInt32( 10);
			if (!dbReader.IsDBNull( 11))
				objPresenceAnnounce.Notes = dbReader.GetString( 11); 
			if (!dbReader.IsDBNull( 12))
				objPresenceAnnounce.AnnounceComment = dbReader.GetString( 12); 
			if (!dbReader.IsDBNull( 13))
				objPresenceAnnounce.ThirdAddresseeId = dbReader.GetInt32( 13); 
			if (!dbReader.IsDBNull( 14))
				objPresenceAnnounce.RequestedBy = dbReader.GetInt32( 14); 
			if (!dbReader.IsDBNull( 15))
				objPresenceAnnounce.Recipients = dbReader.GetString( 15); 
			if (!dbReader.IsDBNull(16))
				objPresenceAnnounce.IgnoreInTA = Convert.ToBoolean(dbReader.GetValue(16));
			if (!dbReader.IsDBNull(17))
				objPresenceAnnounce.IcsGuid = dbReader.GetString(17);
			if (!dbReader.IsDBNull(18))
				objPresenceAnnounce.IcsSequence = dbReader.GetInt32(18);

			return objPresenceAnnounce;
		}
		
		
		/// <summary>
		/// Adds commad parameters before Insert or Update action on database.
		/// </summary>
		/// <param name="command">The command to add the parameters to.</param>
		/// <param name="objPresenceAnnounce">PresenceAnnounce Type to save on the database.</param>
		public static void AddParameters(FentevoCommand command, PresenceAnnounce objPresenceAnnounce) {
			// Parameters are added in the fixed order p1..p18. With providers that bind parameters
			// by position rather than by name, this order has to match the placeholders in
			// InsertProperties and UpdateProperties, so a column added here must be added in the
			// same position in those strings.
			DbParameter p1_UId = command.CreateParameter();
			p1_UId.ParameterName = "p1_UserId";
			p1_UId.DbType = DbType.Int32;
			p1_UId.Value = objPresenceAnnounce.UserId;

			DBManager.dbHelper.PrepareParameter(ref p1_UId);

			command.Parameters.Add( p1_UId);

			DbParameter p2_Datefrom = command.CreateParameter();
			p2_Datefrom.ParameterName = "p2_DateFrom";
			p2_Datefrom.DbType = DBManager.DbDateType;
			p2_Datefrom.Value = objPresenceAnnounce.DateFrom;

			DBManager.dbHelper.PrepareParameter(ref p2_Datefrom);

			command.Parameters.Add( p2_Datefrom);

			DbParameter p3_Dateto = command.CreateParameter();
			p3_Dateto.ParameterName = "p3_DateTo";
			p3_Dateto.DbType = DBManager.DbDateType;
			p3_Dateto.Value = objPresenceAnnounce.DateTo;

			DBManager.dbHelper.PrepareParameter(ref p3_Dateto);

			command.Parameters.Add( p3_Dateto);

			DbParameter p4_ProcessedBy = command.CreateParameter();
			p4_ProcessedBy.ParameterName = "p4_ProcessedBy";
			p4_ProcessedBy.DbType = DbType.Int32;
			p4_ProcessedBy.Value = objPresenceAnnounce.ProcessedBy;

			DBManager.dbHelper.PrepareParameter(ref p4_ProcessedBy);

			command.Parameters.Add( p4_ProcessedBy);

			DbParameter p5_PFirstname = command.CreateParameter();
			p5_PFirstname.ParameterName = "p5_PFirstname";
			p5_PFirstname.DbType = DbType.String;
			if (objPresenceAnnounce.PFirstname != null)
				p5_PFirstname.Value = objPresenceAnnounce.PFirstname;
			else
				p5_PFirstname.Value = DBNull.Value;

			DBManager.dbHelper.PrepareParameter(ref p5_PFirstname);

			command.Parameters.Add( p5_PFirstname);

			DbParameter p6_PLastname = command.CreateParameter();
			p6_PLastname.ParameterName = "p6_PLastname";
			p6_PLastname.DbType = DbType.String;
			if (objPresenceAnnounce.PLastname != null)
				p6_PLastname.Value = objPresenceAnnounce.PLastname;
			else
				p6_PLastname.Value = DBNull.Value;

			DBManager.dbHelper.PrepareParameter(ref p6_PLastname);

			command.Parameters.Add( p6_PLastname);

			DbParameter p7_Status = command.CreateParameter();
			p7_Status.ParameterName = "p7_Status";
			p7_Status.DbType = DbType.Int32;
			// Status is passed as the enum value while DbType is set to Int32. The provider is
			// relied on to convert it to its underlying integer.
			p7_Status.Value = objPresenceAnnounce.Status;

			DBManager.dbHelper.PrepareParameter(ref p7_Status);

			command.Parameters.Add( p7_Status);

			DbParameter p8_Requested = command.CreateParameter();
			// The parameter names, including the spelling "DateProcesed", have to match the
			// placeholders in the configured SQL strings exactly.
			p8_Requested.ParameterName = "p8_DateRequested";
			p8_Requested.DbType = DBManager.DbDateType;
			p8_Requested.Value = objPresenceAnnounce.DateRequested;

			DBManager.dbHelper.PrepareParameter(ref p8_Requested);

			command.Parameters.Add( p8_Requested);

			DbParameter p9_Processed = command.CreateParameter();
			p9_Processed.ParameterName = "p9_DateProcesed";
			p9_Processed.DbType = DBManager.DbDateType;
			p9_Processed.Value = objPresenceAnnounce.DateProcesed;

			DBManager.dbHelper.PrepareParameter(ref p9_Processed);

			command.Parameters.Add( p9_Processed);

			DbParameter p10_StatisticId = command.CreateParameter();
			p10_StatisticId.ParameterName = "p10_StatisticId";
			p10_StatisticId.DbType = DbType.Int32;
			p10_StatisticId.Value = objPresenceAnnounce.StatisticId;

			DBManager.dbHelper.PrepareParameter(ref p10_StatisticId);

			command.Parameters.Add( p10_StatisticId);

			DbParameter p11_Notes = command.CreateParameter();
			p11_Notes.ParameterName = "p11_Notes";
			p11_Notes.DbType = DbType.String;
			if (objPresenceAnnounce.Notes != null)
				p11_Notes.Value = objPresenceAnnounce.Notes;
			else
				p11_Notes.Value = DBNull.Value;

			DBManager.dbHelper.PrepareParameter(ref p11_Notes);

			command.Parameters.Add( p11_Notes);

			DbParameter p12_AnnounceComment = command.CreateParameter();
			p12_AnnounceComment.ParameterName = "p12_AnnounceComment";
			p12_AnnounceComment.DbType = DbType.String;
			if (objPresenceAnnounce.AnnounceComment != null)
				p12_AnnounceComment.Value = objPresenceAnnounce.AnnounceComment;
			else
				p12_AnnounceComment.Value = DBNull.Value;

			DBManager.dbHelper.PrepareParameter(ref p12_AnnounceComment);

			command.Parameters.Add( p12_AnnounceComment);

			DbParameter p13_ThirdAdd = command.CreateParameter();
			p13_ThirdAdd.ParameterName = "p13_ThirdAddresseeId";
			p13_ThirdAdd.DbType = DbType.Int32;
			p13_ThirdAdd.Value = objPresenceAnnounce.ThirdAddresseeId;

			DBManager.dbHelper.PrepareParameter(ref p13_ThirdAdd);

			command.Parameters.Add( p13_ThirdAdd);

			DbParameter p14_RequestedBy = command.CreateParameter();
			p14_RequestedBy.ParameterName = "p14_RequestedBy";
			p14_RequestedBy.DbType = DbType.Int32;
			p14_RequestedBy.Value = objPresenceAnnounce.RequestedBy;

			DBManager.dbHelper.PrepareParameter(ref p14_RequestedBy);

			command.Parameters.Add( p14_RequestedBy);

			DbParameter p15_Recipients = command.CreateParameter();
			p15_Recipients.ParameterName = "p15_Recipients";
			p15_Recipients.DbType = DbType.String;
			if (objPresenceAnnounce.Recipients != null)
				p15_Recipients.Value = objPresenceAnnounce.Recipients;
			else
				p15_Recipients.Value = DBNull.Value;

			DBManager.dbHelper.PrepareParameter(ref p15_Recipients);

			command.Parameters.Add( p15_Recipients);

			DbParameter p16_IgnoreInTA = command.CreateParameter();
			p16_IgnoreInTA.ParameterName = "p16_IgnoreInTA";
			p16_IgnoreInTA.DbType = DBManager.DbBoolType;
			p16_IgnoreInTA.Value = objPresenceAnnounce.IgnoreInTA;
			DBManager.dbHelper.PrepareParameter(ref p16_IgnoreInTA);
			command.Parameters.Add(p16_IgnoreInTA);

			DbParameter p17_IcsGuid = command.CreateParameter();
			p17_IcsGuid.ParameterName = "p17_IcsGuid";
			p17_IcsGuid.DbType = DbType.String;
			if (objPresenceAnnounce.IcsGuid != null)
				p17_IcsGuid.Value = objPresenceAnnounce.IcsGuid;
			else
				p17_IcsGuid.Value = DBNull.Value;
			DBManager.dbHelper.PrepareParameter(ref p17_IcsGuid);
			command.Parameters.Add(p17_IcsGuid);
			
			DbParameter p18_IcsSequence = command.CreateParameter();
			p18_IcsSequence.ParameterName = "p18_IcsSequence";
			p18_IcsSequence.DbType = DbType.Int32;
			// An IcsSequence with no value is stored as NULL, and the string fields below do the
			// same when null. The non-nullable value fields above are always written with their
			// current values, so zero or default dates are stored as they are.
			if (objPresenceAnnounce.IcsSequence.HasValue)
				p18_IcsSequence.Value = objPresenceAnnounce.IcsSequence;
			else
				p18_IcsSequence.Value = DBNull.Value;
			DBManager.dbHelper.PrepareParameter(ref p18_IcsSequence);
			command.Parameters.Add(p18_IcsSequence);
		}

	}//end: public class PresenceAnnounceMap

}//end: namespace Fentevo.DomainMaps
