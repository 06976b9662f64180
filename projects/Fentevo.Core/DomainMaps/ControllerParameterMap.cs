/*
 * Stores SQL fragments and a table name in static fields, then builds SQL for ControllerParameter
 * rows from them. SetSQLs fills those fields, and every other method reads them, so it has to run
 * first. Each method joins the fragments with the table name, which is wrapped in DBManager.IQC on
 * both sides. It creates a command through DBManager.dbHelper, binds parameters and runs it.
 * Insert and Update bind the row's values through AddParameters, and every select maps rows
 * through MapFromReader, which reads columns by position.
 */
namespace Fentevo.DomainMaps
{
    using System;
    using System.Data;
    using System.Data.Common;
    using System.Collections.Generic;
    using Fentevo.Domain;
    using Fentevo.DAL;

    public class ControllerParameterMap
    {
	    /// <summary>
	    /// Appended right after the quoted table name. Any parameters it references must be among
	    /// those AddParameters binds: p1_Deleted, p2_Keyword, p3_Value and p4_Parent.
	    /// </summary>
	    protected static string InsertProperties = string.Empty;
	    /// <summary>
	    /// A column list separated by ", ". Its order must be Id, Deleted, Keyword, Value, Parent,
	    /// because MapFromReader reads ordinals 0 to 4.
	    /// </summary>
	    public static string SelectProperties { get; private set; } = string.Empty;
	    /// <summary>
	    /// Follows " SET " in Update. It is filled by the same p1_ to p4_ parameters that
	    /// AddParameters binds.
	    /// </summary>
	    protected static string UpdateProperties = string.Empty;
	    /// <summary>
	    /// Appended directly after the quoted table name in Update, Select and Delete. Each of them
	    /// binds par_Id for it to reference.
	    /// </summary>
	    protected static string PrimaryKeyWhereClause = string.Empty;
	    /// <summary>
	    /// Placed between two DBManager.IQC values in every statement built here.
	    /// </summary>
	    protected static string TableName = string.Empty;
        
        /// <summary>
        /// This must be called once before calling any other method.
        /// Sets the SQL fragments and the table name.
        /// </summary>
        public static void SetSQLs(string insert, string select, string update, string primaryKeyWhereClause, string tableName)
        {
            // The fields are static, so a second call replaces the fragments for every later call
            // in the process.
            InsertProperties = insert;
            SelectProperties = select;
            UpdateProperties = update;
            PrimaryKeyWhereClause = primaryKeyWhereClause;
            TableName = tableName;
        }

	public static string SelectPropertiesWithAlias(string alias)
	{
		// Prefixes the first column and every column after a ", " separator. With alias "cp" and
		// SelectProperties "Id, Deleted, Keyword", the result is "cp.Id, cp.Deleted, cp.Keyword".
		// Columns joined by "," with no space keep no prefix, except the first.
		string result = (alias + "." + SelectProperties.Replace(", ", ", " + alias + "."));  
		return result;
	}
	
        /// <summary>
        /// Insert a new object.
        /// </summary>
        /// <param name="objControllerParameter">Domain object to be inserted in the database.</param>
        public static int Insert(ControllerParameter objControllerParameter)
        {
            // Nothing is placed between the closing quote and InsertProperties, so any space or
            // column list must come from the fragment.
            string strInsert = (("INSERT INTO " + DBManager.IQC + TableName) + DBManager.IQC + InsertProperties);
            
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = strInsert;
                
                // Add query parameters
                AddParameters(command, objControllerParameter);
                
                // The Id returned by ExecuteInsert is written back into the passed object. The
                // caller's instance therefore carries the new key, and the same value is returned.
                objControllerParameter.Id = DBManager.dbHelper.ExecuteInsert(command, typeof(ControllerParameter));
            }

            return objControllerParameter.Id;
        }

        /// <summary>
        /// Update an object.
        /// <param name="objControllerParameter">The specific object to be updated.</param>
        /// </summary>
        public static int Update(ControllerParameter objControllerParameter)
        {
            // UpdateProperties and PrimaryKeyWhereClause are concatenated with no separator
            // between them.
            string strUpdate = ((((("UPDATE " + DBManager.IQC + TableName) + DBManager.IQC + " SET ") + UpdateProperties) + PrimaryKeyWhereClause));
            
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = strUpdate;
                
                // The row is matched by the object's current Id, bound as par_Id ahead of the four
                // value parameters.
                DbParameter dbParam = command.CreateParameter();
                dbParam.DbType = DbType.Int32;
                dbParam.ParameterName = "par_Id";
                dbParam.Value = objControllerParameter.Id;
                command.Parameters.Add(dbParam);
                
                // Add query parameters
                AddParameters(command, objControllerParameter);
                
                // Returns the affected row count, which is zero when no row has that Id.
                return command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Select an object by its Id.
        /// </summary>
        /// <param name="id">ControllerParameter Id.</param>
        public static ControllerParameter Select(int id)
        {
            // Reads one row through PrimaryKeyWhereClause, with the id argument bound as par_Id
            // below.
            string strSelect =  ((("SELECT " + SelectProperties) 
                                 + (" FROM " + DBManager.IQC + TableName) 
                                 + DBManager.IQC + PrimaryKeyWhereClause));
            
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = strSelect;
                DbParameter dbParam = command.CreateParameter();
                dbParam.DbType = DbType.Int32;
                dbParam.ParameterName = "par_Id";
                dbParam.Value = id;
                command.Parameters.Add(dbParam);
                
                // The empty object is only a placeholder. A found row replaces it, and a missing
                // row returns null instead.
                ControllerParameter objParam = new ControllerParameter();
                // SingleRow lets the provider stop after the first row, since only one is read.
                using (DbDataReader dbReader = command.ExecuteReader(CommandBehavior.SingleRow))
                {
                    if (dbReader.HasRows == true
                        &&  dbReader.Read() == true)
                    {
                        objParam = MapFromReader(dbReader);
                    }
                    else
                    { // row not found
                        return null;
                    }
                }
                
                return objParam;
            }
        }

        /// <summary>
        /// Select all rows of the Table.
        /// </summary>
        /// <param name="includeDeleted">Is to include Deleted rows? Choose <c>true</c> to include deleted rows.</param>
        public static List<ControllerParameter> SelectAll(bool includeDeleted)
        {
            // Passes null for both the clause and the parameters, so only the Deleted filter can
            // be added.
            return SelectAll(includeDeleted, null, null);
        }
        
        /// <summary>
        /// Select all rows of the Table using a custom 'where'  clause and dbParameters. The Where must contain the 'where' clause.
        /// </summary>
        /// <param name="includeDeleted">Is to include Deleted rows? Choose <c>true</c> to include deleted rows.</param>
        /// <param name="cacheWhereClause">A custom where clause template use to cache data. It may contains parameter placeholders.</param>
        /// <param name="dbParams">A custom list of dbParameters to go with cacheWhereClause.</param>
        public static List<ControllerParameter> SelectAll(bool includeDeleted, string cacheWhereClause = null, List<Fentevo.DAL.DbMapParameter> dbParams = null)
        {
            // A caller's cacheWhereClause must carry its own "where" keyword. When it is
            // non-blank, the Deleted filter below is joined to it with " and".
            string sql = ("SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC);
            if (cacheWhereClause != null)
                sql += " " + cacheWhereClause;
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                if (includeDeleted == false)
                {
                    // With no clause the text becomes "... where Deleted=" plus DbParamChar plus
                    // "deleted". With "where Keyword=@k" it becomes "where Keyword=@k and
                    // Deleted=...". The clause must therefore end in a condition this can extend.
                    // A whitespace-only clause counts as blank and gets " where".
                    sql += ((string.IsNullOrWhiteSpace(cacheWhereClause) ? " where" : " and") + " Deleted=" + DBManager.DbParamChar + "deleted");
                    DbParameter dbParamDeleted = command.CreateParameter();
                    // The parameter is always bound to false, so rows flagged as deleted are left
                    // out.
                    dbParamDeleted.ParameterName = "deleted";
                    dbParamDeleted.DbType = DbType.Boolean;
                    dbParamDeleted.Value = false;
                    DBManager.dbHelper.PrepareParameter(ref dbParamDeleted);
                    command.Parameters.Add(dbParamDeleted);            
                }
                
                // Each caller parameter is copied into a provider parameter. Its name must match a
                // placeholder in cacheWhereClause.
                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (Fentevo.DAL.DbMapParameter par in dbParams)
                    {
                        DbParameter dbParam = command.CreateParameter();
                        dbParam.ParameterName = par.Name;
                        dbParam.DbType = par.ParamType;
                        dbParam.Value = par.Value;
                        DBManager.dbHelper.PrepareParameter(ref dbParam);
                        command.Parameters.Add(dbParam);
                    }
                }
                
                // CommandText is set only now, because sql may still have grown inside the
                // includeDeleted branch.
                command.CommandText = sql;
                
                List<ControllerParameter> list = new List<ControllerParameter>();
                using (DbDataReader dbReader = command.ExecuteReader())
                {
                    // Each row is mapped on its own. A table with no rows returns an empty list,
                    // not null.
                    while (dbReader.HasRows == true
                           && dbReader.Read() == true)
                    {
                        list.Add(MapFromReader(dbReader));
                    }
                }
                return list;
            }
        }
        
        public static List<ControllerParameter> SelectAllWhere(string sqlWhere, List<Fentevo.DAL.DbMapParameter> dbParams)
        {
            // Passes zero for both limit and offset and leaves how AddOffsetLimitClauses treats
            // them to dbHelper.
            return SlicedSelectAllWhere(sqlWhere, dbParams, 0, 0);
        }

        /// <summary>
        /// Shares the parameter-copy and row-mapping steps of SelectAll. The where text comes only
        /// from the caller, so no Deleted filter is added here.
        /// </summary>
        public static List<ControllerParameter> SlicedSelectAllWhere(string sqlWhere, List<Fentevo.DAL.DbMapParameter> dbParams, int limit, int offset)
        {
            // The caller's clause passes through PrepareWhereClause before it is placed after the
            // quoted table name and a space.
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
            
            string strSelect = ((((("SELECT " + SelectProperties) 
                                   + (" FROM " + DBManager.IQC + TableName)
                                   + DBManager.IQC + " ")) + sqlWhere));            
            // The paging clauses are applied to the whole statement, after the where text is in
            // place.
            strSelect = DBManager.dbHelper.AddOffsetLimitClauses(strSelect, limit, offset);

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = strSelect;
                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (Fentevo.DAL.DbMapParameter par in dbParams)
                    {
                        DbParameter dbParam = command.CreateParameter();
                        dbParam.ParameterName = par.Name;
                        dbParam.DbType = par.ParamType;
                        dbParam.Value = par.Value;
                        DBManager.dbHelper.PrepareParameter(ref dbParam);
                        command.Parameters.Add(dbParam);
                    }
                }
                
                // An empty result gives an empty list, so callers test Count, not null.
                List<ControllerParameter> list = new List<ControllerParameter>();
                using (DbDataReader dbReader = command.ExecuteReader())
                {
                    while (dbReader.HasRows == true
                           && dbReader.Read() == true)
                    {
                        list.Add(MapFromReader(dbReader));
                    }
                }
                return list;
            }
        }
        
        /// <summary>
        /// Passes zero for limit and offset, as SelectAllWhere does.
        /// </summary>
        public static List<ControllerParameter> SelectAllCustom(string sql, List<Fentevo.DAL.DbMapParameter> dbParams)
        {
            return SlicedSelectAllCustom(sql, dbParams, 0, 0);
        }

        /// <summary>
        /// The caller writes the whole statement. Its selected columns still have to follow
        /// MapFromReader's order, because every row goes through it.
        /// </summary>
        public static List<ControllerParameter> SlicedSelectAllCustom(string sql, List<Fentevo.DAL.DbMapParameter> dbParams, int limit, int offset)
        {
            string strSelect = sql;
            // PrepareWhereClause is applied to the full statement here, not just to a where
            // fragment.
            strSelect = DBManager.dbHelper.PrepareWhereClause(strSelect);
            strSelect = DBManager.dbHelper.AddOffsetLimitClauses(strSelect, limit, offset);

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = strSelect;
                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (Fentevo.DAL.DbMapParameter par in dbParams)
                    {
                        DbParameter dbParam = command.CreateParameter();
                        dbParam.ParameterName = par.Name;
                        dbParam.DbType = par.ParamType;
                        dbParam.Value = par.Value;
                        DBManager.dbHelper.PrepareParameter(ref dbParam);
                        command.Parameters.Add(dbParam);
                    }
                }

                List<ControllerParameter> list = new List<ControllerParameter>();
                using (DbDataReader dbReader = command.ExecuteReader())
                {
                    while (dbReader.HasRows == true
                           && dbReader.Read() == true)
                    {
                        list.Add(MapFromReader(dbReader));
                    }
                }
                return list;
            }
        }
        
        /// <summary>
        /// Asks for a limit of 1 at offset 0 and returns the first row, or null when the list is
        /// empty.
        /// </summary>
        public static ControllerParameter SelectOneWhere(string sqlWhere, List<Fentevo.DAL.DbMapParameter> dbParams)
        {
            List<ControllerParameter> list = SlicedSelectAllWhere(sqlWhere, dbParams, 1, 0);
            if (list != null && list.Count > 0)
                return list[0];
            else
                return null;
        }
        
        /// <summary>
        /// Uses the same PrepareWhereClause step as SlicedSelectAllWhere, so one clause and
        /// parameter list can serve both for paging totals.
        /// </summary>
        public static int Count(string sqlWhere, List<Fentevo.DAL.DbMapParameter> dbParams)
        {
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
            
            string strSelect = ("SELECT count(*) FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere);
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = strSelect;
                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (Fentevo.DAL.DbMapParameter par in dbParams)
                    {
                        DbParameter dbParam = command.CreateParameter();
                        dbParam.ParameterName = par.Name;
                        dbParam.DbType = par.ParamType;
                        dbParam.Value = par.Value;
                        DBManager.dbHelper.PrepareParameter(ref dbParam);
                        command.Parameters.Add(dbParam);
                    }
                }
                
                // ExecuteScalar returns the single count(*) value as an object, which is converted
                // to Int32.
                Int32 count = Convert.ToInt32(command.ExecuteScalar());
                return count;
            }
        }
        
        /// <summary>
        /// Deletes an object of this map.
        /// </summary>
        /// <param name="objControllerParameter">The specific object to be deleted.</param>
        public static int Delete(ControllerParameter objControllerParameter)
        {
            
            // Deletes by the object's Id, bound as par_Id. The row is removed outright, not
            // flagged through Deleted.
            string strDelete = ((("DELETE FROM " + DBManager.IQC + TableName) + DBManager.IQC + PrimaryKeyWhereClause));
            
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = strDelete;
                DbParameter dbParam = command.CreateParameter();
                dbParam.DbType = DbType.Int32;
                dbParam.ParameterName = "par_Id";
                dbParam.Value = objControllerParameter.Id;
                command.Parameters.Add(dbParam);
                
                // Returns the number of rows removed, which is zero if the Id is not present.
                return command.ExecuteNonQuery();
            }
        }
        
        /// <summary>
        /// Every row matching the prepared clause is removed in one statement, and the count of
        /// removed rows is returned.
        /// </summary>
        public static int DeleteAllWhere(string sqlWhere, List<Fentevo.DAL.DbMapParameter> dbParams)
        {
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
            
            string strDeleteAllWhere = ((("DELETE FROM " + DBManager.IQC + TableName) + DBManager.IQC + " " + sqlWhere));

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = strDeleteAllWhere;
                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (Fentevo.DAL.DbMapParameter par in dbParams)
                    {
                        DbParameter dbParam = command.CreateParameter();
                        dbParam.ParameterName = par.Name;
                        dbParam.DbType = par.ParamType;
                        dbParam.Value = par.Value;
                        DBManager.dbHelper.PrepareParameter(ref dbParam);
                        command.Parameters.Add(dbParam);
                    }
                }

                int count = Convert.ToInt32(command.ExecuteNonQuery());
                return count;
            }
        }
        
        /// <summary>
        /// Reads by ordinal, not by column name, so it depends on the column order in
        /// SelectProperties. A NULL column is skipped, which leaves that property at whatever
        /// ControllerParameter's constructor sets.
        /// </summary>
        public static ControllerParameter MapFromReader(DbDataReader dbReader)
        {
            ControllerParameter objControllerParameter = new ControllerParameter();
            
            if (!dbReader.IsDBNull(0)) // Id
                objControllerParameter.Id = dbReader.GetInt32(0);
            // Convert.ToBoolean on GetValue takes either a boolean column or a numeric one, where
            // any non-zero value maps to true.
            if (!dbReader.IsDBNull(1)) // Deleted
                objControllerParameter.Deleted = Convert.ToBoolean(dbReader.GetValue(1));
            if (!dbReader.IsDBNull(2)) // Keyword
                objControllerParameter.Keyword = dbReader.GetString(2);
            if (!dbReader.IsDBNull(3)) // Value
                objControllerParameter.Value = dbReader.GetString(3);
            if (!dbReader.IsDBNull(4)) // Parent
                objControllerParameter.Parent = dbReader.GetInt32(4);
            
            return objControllerParameter;
        }
        
        /// <summary>
        /// Binds the four value columns for Insert and Update. Update adds par_Id before calling
        /// this, and Insert binds only these four.
        /// </summary>
        public static void AddParameters(FentevoCommand command, ControllerParameter objControllerParameter)
        {
            DbParameter dbParamDeleted = command.CreateParameter();
            dbParamDeleted.ParameterName = "p1_Deleted";
            // Deleted uses DBManager.DbBoolType rather than DbType.Boolean, unlike the Deleted
            // filter in SelectAll.
            dbParamDeleted.DbType = DBManager.DbBoolType;
            dbParamDeleted.Value = objControllerParameter.Deleted;
            DBManager.dbHelper.PrepareParameter(ref dbParamDeleted);
            command.Parameters.Add(dbParamDeleted);            
            
            DbParameter dbParamKeyword = command.CreateParameter();
            dbParamKeyword.ParameterName = "p2_Keyword";
            dbParamKeyword.DbType = DbType.String;
            // A null Keyword is sent as DBNull.Value, so the column is written as NULL.
            if (objControllerParameter.Keyword != null)
                dbParamKeyword.Value = objControllerParameter.Keyword;
            else
                dbParamKeyword.Value = DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref dbParamKeyword);
            command.Parameters.Add(dbParamKeyword);            

            DbParameter dbParamValue = command.CreateParameter();
            dbParamValue.ParameterName = "p3_Value";
            dbParamValue.DbType = DbType.String;
            // A null Value is sent as DBNull.Value, in the same way as Keyword.
            if (objControllerParameter.Value != null)
                dbParamValue.Value = objControllerParameter.Value;
            else
                dbParamValue.Value = DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref dbParamValue);
            command.Parameters.Add(dbParamValue);            

            DbParameter dbParamParent = command.CreateParameter();
            dbParamParent.ParameterName = "p4_Parent";
            dbParamParent.DbType = DbType.Int32;
            // Parent is assigned without a null check and bound as Int32.
            dbParamParent.Value = objControllerParameter.Parent;
            DBManager.dbHelper.PrepareParameter(ref dbParamParent);
            command.Parameters.Add(dbParamParent);            
        }
    }
}
