/*
 * Stores and loads ScrKeypadButtonAction objects as rows of one database table through static
 * insert, update, select, count and delete methods. SetSQLs must run first: it fills the static
 * SQL fragments, and until then each fragment is an empty string, so every command is incomplete.
 * Each method builds its SQL from those fragments, quoting the table name with DBManager.IQC, and
 * gets a command from DBManager.dbHelper. It then binds the parameters and executes the command.
 * Reads turn each row into an object with MapFromReader, and writes bind column values with
 * AddParameters. All state is static and shared by every caller, so a later SetSQLs call changes
 * the SQL for all subsequent operations.
 */
using System;
using System.Collections.Generic;
using Fentevo.DomainMapper;
using Fentevo.Domain;
using Fentevo.DAL;
using System.Data.Common;


namespace Fentevo.DomainMaps
{

    /// <summary>
    /// Every member is static, so the class is never instantiated for its behaviour and holds no
    /// per-object state.
    /// </summary>
    public class ScrKeypadButtonActionMap

    {

	    #region SQLs

	    /// <summary>
	    /// Appended directly after the closing quote of the table name with no separator added, so
	    /// it must carry its own leading space or parenthesis plus the column list and VALUES part.
	    /// </summary>
	    protected static string InsertProperties = string.Empty;

        /// <summary>
        /// MapFromReader reads by ordinal, so this list must name columns in the order Id, Deleted,
        /// Parent, Position, Location, KeyCode, BtnFunction, MacroId or values land in the wrong
        /// properties.
        /// </summary>
        public static string SelectProperties { get; private set; } = string.Empty;

        /// <summary>
        /// Placed right after " SET " and followed immediately by PrimaryKeyWhereClause, so it
        /// holds only the assignment list.
        /// </summary>
        protected static string UpdateProperties = string.Empty;
	    /// <summary>
	    /// Concatenated with no separator after the quoted table name (Select, Delete) or after
	    /// UpdateProperties, so it needs a leading space; its key placeholder must match the
	    /// parameter named "par_Id" that those methods bind.
	    /// </summary>
	    protected static string PrimaryKeyWhereClause = string.Empty;
	    protected static string TableName = string.Empty;
	    /// <summary>
	    /// Replaces all five fragments at once without checking them; a null select list would make
	    /// SelectPropertiesWithAlias throw when it calls Replace.
	    /// </summary>
	    public static void  SetSQLs( string insert,string select,string update,string primaryKeyWhereClause, string tableName)
	    {
		    InsertProperties = insert;
            SelectProperties = select;
		    UpdateProperties = update;
		    PrimaryKeyWhereClause = primaryKeyWhereClause;
		    TableName = tableName;
	    }

        /// <summary>
        /// Returns select properties prefixed with the alias:
        /// alias.Column1, alias.Column2, ...
        /// </summary>
        /// <param name="alias"></param>
        /// <returns></returns>
	    public static string SelectPropertiesWithAlias(string alias)
	    {
            // Only ", " separators get the alias: with SelectProperties "Id, Deleted, Parent" and
            // alias "b" this yields "b.Id, b.Deleted, b.Parent", while a list joined by bare
            // commas would get "b." only before its first column.
            string selectPropertiesWithAlias = alias + "." + SelectProperties.Replace(", ", ", " + alias + ".");

            return selectPropertiesWithAlias;
	    }

	    #endregion// SQLs

	    #region CRUD

	    #region Insert
	    /// <summary>
	    /// Binds the seven non-key columns, runs the insert through ExecuteInsert and returns the
	    /// key it reports.
	    /// </summary>
	    public static int Insert( ScrKeypadButtonAction objScrKeypadButtonAction )
	    {
		    string insertCommand = "INSERT INTO " + Fentevo.DAL.DBManager.IQC + TableName + Fentevo.DAL.DBManager.IQC +InsertProperties;
		    using (FentevoCommand command = DBManager.dbHelper.CreateCommand() )
		    {
				command.CommandText = insertCommand;
				
                AddParameters(command, objScrKeypadButtonAction);
                // The caller's object is changed: its Id is overwritten with the value
                // ExecuteInsert returns, and that same value is returned.
                objScrKeypadButtonAction.Id = DBManager.dbHelper.ExecuteInsert(command, typeof(ScrKeypadButtonAction));

            }
		    return objScrKeypadButtonAction.Id;
	    }
	    #endregion // Insert
	
	    #region Update
	    /// <summary>
	    /// Returns the affected row count from ExecuteNonQuery, so 0 means no row had this Id; all
	    /// seven non-key columns are overwritten from the object.
	    /// </summary>
	    public static int Update(ScrKeypadButtonAction objScrKeypadButtonAction)
	    {
		    string updateCommand = "UPDATE " + Fentevo.DAL.DBManager.IQC +  TableName + Fentevo.DAL.DBManager.IQC +  " SET " + UpdateProperties +  PrimaryKeyWhereClause;
		    using (FentevoCommand command = DBManager.dbHelper.CreateCommand() )
		    {
		        command.CommandText = updateCommand;
		        // The key parameter is named to match PrimaryKeyWhereClause and, unlike the column
		        // parameters, is not passed through PrepareParameter.
		        DbParameter idParam = command.CreateParameter();
		        idParam.DbType = System.Data.DbType.Int32;
		        idParam.ParameterName = "par_Id";
		        idParam.Value = objScrKeypadButtonAction.Id;
		        command.Parameters.Add(idParam);
		        AddParameters(command, objScrKeypadButtonAction);        
		        return command.ExecuteNonQuery();
		    }
	    }
	    #endregion // Update
	
	    #region Select
	    /// <summary>
	    /// Returns null when no row has the given Id, otherwise a new object built from the first
	    /// row.
	    /// </summary>
	    public static ScrKeypadButtonAction Select( int id )
	    { 
		    string selectCommand = "SELECT " + SelectProperties + " FROM " + Fentevo.DAL.DBManager.IQC +  TableName + Fentevo.DAL.DBManager.IQC + PrimaryKeyWhereClause;
		    using (FentevoCommand command = DBManager.dbHelper.CreateCommand() )
		    {
		        command.CommandText = selectCommand;
		        DbParameter idParam = command.CreateParameter();
		        idParam.DbType = System.Data.DbType.Int32;
		        idParam.ParameterName = "par_Id";
		        idParam.Value = id;
		        command.Parameters.Add(idParam);
		        ScrKeypadButtonAction objScrKeypadButtonAction = new ScrKeypadButtonAction();
		        using (DbDataReader reader = command.ExecuteReader(System.Data.CommandBehavior.SingleRow) )
		        {
		            // Checking HasRows before Read keeps an empty result on the null path instead
		            // of attempting to map a missing row.
		            if (reader.HasRows &&  reader.Read() )
		            {
		                objScrKeypadButtonAction = MapFromReader(reader);
		            }
		            else{               return null;}
		        }
		        return objScrKeypadButtonAction;
		    }
	    }
        #endregion // Select

        #region SelectAll
        /// <summary>
        /// Lets callers pass only the flag; no extra filter and no extra parameters are used.
        /// </summary>
        public static List<ScrKeypadButtonAction> SelectAll(bool includeDeleted)
        {
            return SelectAll(includeDeleted, null, null);
        }
		/// <summary>
		/// Unlike the other query methods, cacheWhereClause is appended verbatim without
		/// PrepareWhereClause, so it must be complete SQL starting with its own "where".
		/// </summary>
		public static List<ScrKeypadButtonAction> SelectAll(bool includeDeleted, string cacheWhereClause = null, List<DbMapParameter> dbParams = null)
		{
		    string selectCommand = "SELECT " + SelectProperties + " FROM " + Fentevo.DAL.DBManager.IQC +  TableName + Fentevo.DAL.DBManager.IQC;
		    if (cacheWhereClause != null)
		    {
		        selectCommand += " " + cacheWhereClause;
		    }
		    using (FentevoCommand command = DBManager.dbHelper.CreateCommand() )
		    {
		        if (includeDeleted == false)
		        {
		            // Chooses the joining word by whether a clause was given: with null it
		            // produces "... FROM T where Deleted=?deleted" (the prefix comes from
		            // DbParamChar), and with "where Parent=5" it produces "... where Parent=5 and
		            // Deleted=?deleted".
		            selectCommand +=  (string.IsNullOrWhiteSpace(cacheWhereClause) ? " where" : " and") + " Deleted=" + Fentevo.DAL.DBManager.DbParamChar + "deleted";
		            DbParameter delParam = command.CreateParameter();
		            // The parameter name omits the DbParamChar prefix that the SQL text uses for
		            // the placeholder.
		            delParam.ParameterName = "deleted";
		            delParam.DbType = System.Data.DbType.Boolean;
		            delParam.Value = false;
		            DBManager.dbHelper.PrepareParameter(ref delParam);
		            command.Parameters.Add(delParam);
		        }
		        // These parameters are only meaningful when cacheWhereClause contains matching
		        // placeholders; they are added after the deleted-flag parameter.
		        if (dbParams != null && dbParams.Count > 0)
		        {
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
		        // CommandText is assigned only here because the deleted filter may still be
		        // appended to selectCommand inside this block.
		        command.CommandText = selectCommand;
                List<ScrKeypadButtonAction> objScrKeypadButtonActionList = new List<ScrKeypadButtonAction>();
		        using (DbDataReader reader = command.ExecuteReader() )
		        {
		            // A result with no rows leaves the loop at once, so an empty list is returned,
		            // never null.
		            while (reader.HasRows && reader.Read() )
		            {
                        objScrKeypadButtonActionList.Add(MapFromReader(reader));
                    }
		        }
		        return objScrKeypadButtonActionList;
		    }
		}
	    #endregion // SelectAll
	
	    #region SelectAllWhere
	    public static List<ScrKeypadButtonAction> SelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams )
	    {
            // Passes 0 for both limit and offset, leaving AddOffsetLimitClauses to decide what
            // that means.
            return SlicedSelectAllWhere(sqlWhere, dbParams, 0, 0);
		}
		#endregion // SelectAllWhere


		#region SlicedSelectAllWhere
		/// <summary>
		/// No Deleted filter is added here, so rows flagged as deleted are returned unless sqlWhere
		/// excludes them; sqlWhere is normalised by PrepareWhereClause and placed after one space.
		/// </summary>
		public static List<ScrKeypadButtonAction> SlicedSelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams, int limit, int offset )
		{
		    sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);	
		    string selectCommand = "SELECT " +  SelectProperties + " FROM " + Fentevo.DAL.DBManager.IQC +  TableName + Fentevo.DAL.DBManager.IQC + " " + sqlWhere;
            // adding pagination clauses if any
            selectCommand = DBManager.dbHelper.AddOffsetLimitClauses(selectCommand, limit, offset);
		    using (FentevoCommand command = DBManager.dbHelper.CreateCommand() )
		    {
		        command.CommandText = selectCommand;
		        if (dbParams != null && dbParams.Count > 0)
		        {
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
                List<ScrKeypadButtonAction> objScrKeypadButtonActionList = new List<ScrKeypadButtonAction>();
		        using (DbDataReader reader = command.ExecuteReader() )
		        {
		            while (reader.HasRows && reader.Read() )
		            {
                        objScrKeypadButtonActionList.Add(MapFromReader(reader));
                    }
                }
		        return objScrKeypadButtonActionList;
		    }
		}
		#endregion // SlicedSelectAllWhere
		
		#region SelectAllCustom
		public static List<ScrKeypadButtonAction> SelectAllCustom(string sql, List<DbMapParameter> dbParams )
		{
		    // Like SelectAllWhere, it passes 0 for both limit and offset.
		    return SlicedSelectAllCustom(sql, dbParams, 0, 0);
		}
        #endregion // SelectAllCustom

        #region SlicedSelectAllCustom
        /// <summary>
        /// The caller supplies the whole statement, whose select list must follow the ordinal order
        /// MapFromReader expects.
        /// </summary>
        public static List<ScrKeypadButtonAction> SlicedSelectAllCustom(string sql, List<DbMapParameter> dbParams, int limit, int offset)
        {
            string selectCommand = sql;
            // The whole statement, not only a where clause, is passed through PrepareWhereClause.
            selectCommand = DBManager.dbHelper.PrepareWhereClause(selectCommand);
            // adding pagination clauses if any
            selectCommand = DBManager.dbHelper.AddOffsetLimitClauses(selectCommand, limit, offset);
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = selectCommand;
                if (dbParams != null && dbParams.Count > 0)
                {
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
                List<ScrKeypadButtonAction> objScrKeypadButtonActionList = new List<ScrKeypadButtonAction>();
                using (DbDataReader reader = command.ExecuteReader())
                {
                    while (reader.HasRows && reader.Read())
                    {
                        objScrKeypadButtonActionList.Add(MapFromReader(reader));
                    }
                }
                return objScrKeypadButtonActionList;
            }
        }
        #endregion // SlicedSelectAllCustom

		#region SelectOneWhere
		/// <summary>
		/// Asks for limit 1 and offset 0 and returns the first row or null; when several rows
		/// match, which one comes back depends on any ordering inside sqlWhere.
		/// </summary>
		public static ScrKeypadButtonAction SelectOneWhere(string sqlWhere, List<DbMapParameter> dbParams )
		{
		    var list = SlicedSelectAllWhere(sqlWhere, dbParams, 1, 0);
			return (list != null && list.Count > 0) ? list[0] : null;					
		}    
		#endregion // SelectOneWhere
		
		#region Count
		/// <summary>
		/// Uses the same where-clause handling as SlicedSelectAllWhere, with no pagination and no
		/// Deleted filter, so flagged rows are counted too.
		/// </summary>
		public static int Count(string sqlWhere, List<DbMapParameter> dbParams )
		{
			sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
			string selectCommand = "SELECT count(*) FROM " + Fentevo.DAL.DBManager.IQC +  TableName + Fentevo.DAL.DBManager.IQC + " " + sqlWhere;
			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
				command.CommandText = selectCommand;
				if (dbParams != null && dbParams.Count > 0)
				{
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
                // Convert.ToInt32 turns whatever numeric type the provider returns for count(*)
                // into an int.
                int ret = Convert.ToInt32(command.ExecuteScalar());
                return ret;
            }
		}    
		#endregion // Count
	
	    #region Delete
	    /// <summary>
	    /// Removes the row physically by Id rather than setting its Deleted flag; returns the
	    /// number of rows removed.
	    /// </summary>
	    public static int Delete( ScrKeypadButtonAction objScrKeypadButtonAction )
	    {
		    string deleteCommand = "DELETE FROM " + Fentevo.DAL.DBManager.IQC +  TableName + Fentevo.DAL.DBManager.IQC + PrimaryKeyWhereClause;
		    using (FentevoCommand command = DBManager.dbHelper.CreateCommand() )
		    {
		        command.CommandText = deleteCommand;
		        DbParameter idParam = command.CreateParameter();
		        idParam.DbType = System.Data.DbType.Int32;
		        idParam.ParameterName = "par_Id";
		        idParam.Value = objScrKeypadButtonAction.Id;
		        command.Parameters.Add(idParam);
		        return command.ExecuteNonQuery();
		    }
	    }
	    #endregion // Delete

	        #region Delete
	    /// <summary>
	    /// Whatever PrepareWhereClause returns is the only filter on the delete, so a clause that
	    /// matches every row removes the whole table's contents.
	    /// </summary>
	    public static int DeleteAllWhere( string sqlWhere, List<DbMapParameter> dbParams )
	    {
		    sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);	
		    string deleteCommand = "DELETE FROM " + Fentevo.DAL.DBManager.IQC +  TableName + Fentevo.DAL.DBManager.IQC + " " + sqlWhere;
		    using (FentevoCommand command = DBManager.dbHelper.CreateCommand() )
		    {
		        command.CommandText = deleteCommand;
		        if (dbParams != null && dbParams.Count > 0)
		        {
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
		        int ret = Convert.ToInt32(command.ExecuteNonQuery());
		        return ret;
		    }
	    }
	    #endregion // Delete	
        #endregion // CRUD

        #region DataMappers
        /// <summary>
        /// Reads columns by position 0 to 7; a NULL column leaves the matching property at the
        /// default of the freshly created object.
        /// </summary>
        public static ScrKeypadButtonAction MapFromReader( DbDataReader dbReader )
	    {
		    ScrKeypadButtonAction objScrKeypadButtonAction = new ScrKeypadButtonAction();
		    if(!dbReader.IsDBNull(0)) objScrKeypadButtonAction.Id = dbReader.GetInt32(0);
		    // Convert.ToBoolean on the raw value accepts both boolean and numeric column types, so
		    // a stored 1 maps to true and 0 to false.
		    if(!dbReader.IsDBNull(1)) objScrKeypadButtonAction.Deleted = Convert.ToBoolean(dbReader.GetValue(1));
		    if(!dbReader.IsDBNull(2)) objScrKeypadButtonAction.Parent = dbReader.GetInt32(2);
		    if(!dbReader.IsDBNull(3)) objScrKeypadButtonAction.Position = dbReader.GetInt32(3);
		    if(!dbReader.IsDBNull(4)) objScrKeypadButtonAction.Location = dbReader.GetInt32(4);
		    if(!dbReader.IsDBNull(5)) objScrKeypadButtonAction.KeyCode = dbReader.GetInt32(5);
		    if(!dbReader.IsDBNull(6)) objScrKeypadButtonAction.BtnFunction = dbReader.GetInt32(6);
		    if(!dbReader.IsDBNull(7)) objScrKeypadButtonAction.MacroId = dbReader.GetInt32(7);
		    return objScrKeypadButtonAction;
	    }

	    /// <summary>
	    /// Binds the seven non-key columns under the names p1_Deleted to p7_MacroId, which must
	    /// match the placeholders in the insert and update fragments; Id is not bound here, so
	    /// Update adds par_Id separately.
	    /// </summary>
	    public static void AddParameters(FentevoCommand command, ScrKeypadButtonAction objScrKeypadButtonAction)
	    {
			DbParameter deletedParam = command.CreateParameter();
			deletedParam.ParameterName = "p1_Deleted" ;
			// Uses DBManager.DbBoolType here, while SelectAll binds its deleted filter with
			// DbType.Boolean.
			deletedParam.DbType = DBManager.DbBoolType  ; 
			deletedParam.Value = objScrKeypadButtonAction.Deleted; 
			// PrepareParameter takes the parameter by ref, so the instance added on the next line
			// is whatever the helper leaves in the variable.
			DBManager.dbHelper.PrepareParameter(ref deletedParam);
			command.Parameters.Add(deletedParam);
			
			DbParameter parentParam = command.CreateParameter();
			parentParam.ParameterName = "p2_Parent" ;
			parentParam.DbType = System.Data.DbType.Int32 ; 
			parentParam.Value = objScrKeypadButtonAction.Parent; 
			DBManager.dbHelper.PrepareParameter(ref parentParam);
			command.Parameters.Add(parentParam);
			
			DbParameter positionParam = command.CreateParameter();
			positionParam.ParameterName = "p3_Position" ;
			positionParam.DbType = System.Data.DbType.Int32 ; 
			positionParam.Value = objScrKeypadButtonAction.Position; 
			DBManager.dbHelper.PrepareParameter(ref positionParam);
			command.Parameters.Add(positionParam);
			
			DbParameter locationParam = command.CreateParameter();
			locationParam.ParameterName = "p4_Location" ;
			locationParam.DbType = System.Data.DbType.Int32 ; 
			locationParam.Value = objScrKeypadButtonAction.Location; 
			DBManager.dbHelper.PrepareParameter(ref locationParam);
			command.Parameters.Add(locationParam);
			
			DbParameter keyCodeParam = command.CreateParameter();
			keyCodeParam.ParameterName = "p5_KeyCode" ;
			keyCodeParam.DbType = System.Data.DbType.Int32 ; 
			keyCodeParam.Value = objScrKeypadButtonAction.KeyCode; 
			DBManager.dbHelper.PrepareParameter(ref keyCodeParam);
			command.Parameters.Add(keyCodeParam);
			
			DbParameter btnFunctionParam = command.CreateParameter();
			btnFunctionParam.ParameterName = "p6_BtnFunction" ;
			btnFunctionParam.DbType = System.Data.DbType.Int32 ; 
			btnFunctionParam.Value = objScrKeypadButtonAction.BtnFunction; 
			DBManager.dbHelper.PrepareParameter(ref btnFunctionParam);
			command.Parameters.Add(btnFunctionParam);
			
			DbParameter macroIdParam = command.CreateParameter();
			macroIdParam.ParameterName = "p7_MacroId" ;
			macroIdParam.DbType = System.Data.DbType.Int32 ; 
			macroIdParam.Value = objScrKeypadButtonAction.MacroId; 
			DBManager.dbHelper.PrepareParameter(ref macroIdParam);
			command.Parameters.Add(macroIdParam);
			

       
	    }
	    #endregion // DataMappers
    }
}
