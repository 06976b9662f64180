/*
 * Maps VehicleGroup objects to and from one database table using static SQL fragments that SetSQLs
 * installs; every fragment starts empty, so SetSQLs must run before any other method. Each method
 * builds its command text from the quoted table name plus those fragments, creates a command
 * through DBManager.dbHelper, and binds parameters. Insert and Update share AddParameters for the
 * Deleted and Name columns. The where-based reads, Count and DeleteAllWhere add each caller
 * DbMapParameter the same way. Every read turns rows into objects through MapFromReader, which
 * reads columns by position.
 */
using Fentevo.DAL;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Text;
using Fentevo.Domain;
using Fentevo.DomainMapper;
namespace Fentevo.DomainMaps
{

public class VehicleGroupMap
{

/// <summary>
/// InsertProperties is appended directly after the quoted table name with no separator, so it must
/// carry its own leading space, column list and value placeholders.
/// </summary>
static protected string InsertProperties = string.Empty;
static public string SelectProperties { get; private set; } = string.Empty;
static protected string UpdateProperties = string.Empty;
/// <summary>
/// Appended straight after the table name or UpdateProperties with no space, so it must start with
/// its own spacing and use the par_Id parameter that Update, Select and Delete bind.
/// </summary>
static protected string PrimaryKeyWhereClause = string.Empty;
static protected string TableName = string.Empty;

/// <summary>
/// Replaces all five shared fragments at once, and the new text applies to every later call on this
/// class.
/// </summary>
static public void SetSQLs(string insert, string select, string update, string primaryKeyWhereClause, string tableName)
{
    InsertProperties = insert;
    SelectProperties = select;
    UpdateProperties = update;
    PrimaryKeyWhereClause = primaryKeyWhereClause;
    TableName = tableName;
}

/// <summary>
/// Prefixes the first column and every column after a ", " separator. For example, with "Id,
/// Deleted, Name" and alias "g", it returns "g.Id, g.Deleted, g.Name". A separator written as a
/// bare comma gets no prefix.
/// </summary>
public static string SelectPropertiesWithAlias(string alias)
{ 
    string tmp = alias + "." + SelectProperties.Replace(", ", ", " + alias + ".");
    return tmp;
}

/// <summary>
/// ExecuteInsert supplies the new key, which is written back into the passed object and also
/// returned, so the caller's instance is changed.
/// </summary>
static public int Insert(VehicleGroup objVehicleGroup)
{
    string command = "INSERT INTO " + DBManager.IQC + TableName + DBManager.IQC + InsertProperties;

    using (FentevoCommand c = DBManager.dbHelper.CreateCommand())
	{
		c.CommandText = command;
		AddParameters(c, objVehicleGroup);
		objVehicleGroup.Id = DBManager.dbHelper.ExecuteInsert(c, typeof(VehicleGroup));
	}
    return objVehicleGroup.Id;
}

/// <summary>
/// Binds par_Id first and then the Deleted and Name parameters. It returns the affected row count
/// from ExecuteNonQuery, which is 0 when no row has that Id.
/// </summary>
static public int Update(VehicleGroup objVehicleGroup)
{
    string command = "UPDATE " + DBManager.IQC + TableName + DBManager.IQC + " SET " + UpdateProperties + PrimaryKeyWhereClause;
    using (FentevoCommand c = DBManager.dbHelper.CreateCommand())
	{
		c.CommandText = command;
		DbParameter parId = c.CreateParameter();
		parId.DbType = System.Data.DbType.Int32;
		parId.ParameterName = "par_Id";
		parId.Value = objVehicleGroup.Id;
		c.Parameters.Add(parId);
		AddParameters(c, objVehicleGroup);
		return c.ExecuteNonQuery();
	}
}

static public VehicleGroup Select(int id)
{
    string command = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC + PrimaryKeyWhereClause;

    using (FentevoCommand c = DBManager.dbHelper.CreateCommand())
	{
		c.CommandText = command;
		DbParameter parId = c.CreateParameter();
		parId.DbType = System.Data.DbType.Int32;
		parId.ParameterName = "par_Id";
		parId.Value = id;
		c.Parameters.Add(parId);

        VehicleGroup objVehicleGroup = new VehicleGroup();
        // When no row matches, it returns null rather than an empty VehicleGroup, so callers must
        // check for null.
        using (var dbReader = c.ExecuteReader(System.Data.CommandBehavior.SingleRow))
        {
            // should be only one
            if (dbReader.HasRows && dbReader.Read())
            {
                objVehicleGroup = MapFromReader(dbReader);
            }
            else
            {
                return null;
            }
		}
        return objVehicleGroup;
	}
}

static public List<VehicleGroup> SelectAll(bool includeDeleted)
{
    return SelectAll(includeDeleted, null, null);
}
/// <summary>
/// cacheWhereClause is appended as raw text, and its placeholders are bound from dbParams. When
/// includeDeleted is false, a Deleted filter is added too.
/// </summary>
static public List<VehicleGroup> SelectAll(bool includeDeleted, string cacheWhereClause = null, List<DbMapParameter> dbParams = null)
{
    string command = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC;
    if (cacheWhereClause != null)
    {
        command += " " + cacheWhereClause;
    }

    using (FentevoCommand c = DBManager.dbHelper.CreateCommand())
    {
        if (includeDeleted == false)
        {
            // Oracle requires a colon before the parameter name in the where clause.
            // Note that the DbParamChar is not needed when used as the name in the parameter objects below.
            bool hasWhere = cacheWhereClause != null && cacheWhereClause.IndexOf("where", StringComparison.OrdinalIgnoreCase) >= 0;
            command += (hasWhere ? " and" : " where") + " Deleted=" + DBManager.DbParamChar + "deleted";
           
            DbParameter parDeleted = c.CreateParameter();
            parDeleted.ParameterName = "deleted";
            parDeleted.DbType = System.Data.DbType.Boolean;
            parDeleted.Value = false;
            DBManager.dbHelper.PrepareParameter(ref parDeleted);
            c.Parameters.Add(parDeleted);
        }
        // Add multitenancy/favourites criteria
        if (dbParams != null && dbParams.Count > 0)
        {
            // Each name must match a placeholder already written into cacheWhereClause, because
            // only the values are bound here.
            foreach (DbMapParameter param in dbParams)
            {
                DbParameter dbParam = c.CreateParameter();
                dbParam.ParameterName = param.Name;
                dbParam.DbType = param.ParamType;
                dbParam.Value = param.Value;
                DBManager.dbHelper.PrepareParameter(ref dbParam);
                c.Parameters.Add(dbParam);
            }
        }

        // The text is assigned only after the Deleted filter may have been appended. Assigning it
        // earlier would drop that filter.
        c.CommandText = command;
        List<VehicleGroup> vehicleGroupList = new List<VehicleGroup>();

        using (var dbReader = c.ExecuteReader())
        {
            // An empty result gives an empty list, never null.
            while (dbReader.HasRows && dbReader.Read())
            {
                vehicleGroupList.Add(MapFromReader(dbReader));
            }
        }

        return vehicleGroupList;
    }
}

/// <summary>
/// Selects the object from the database using the parameters supplied in the where clause. 
/// Used when parameter based security is required.
/// </summary>
static public List<VehicleGroup> SelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams)
{
    // Passes limit and offset as zero to AddOffsetLimitClauses.
    return SlicedSelectAllWhere(sqlWhere, dbParams, 0, 0);
}
static public List<VehicleGroup> SlicedSelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams, int limit, int offset)
{
    // The prepared clause is joined after one space, so it should include its own "where" keyword.
    // AddOffsetLimitClauses then works on the whole statement.
    sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
    string command = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;
    
    command = DBManager.dbHelper.AddOffsetLimitClauses(command, limit, offset);

    using (FentevoCommand c = DBManager.dbHelper.CreateCommand())
	{
            c.CommandText = command;
        
        // Parameter names in dbParams must match the placeholders in sqlWhere.
        if (dbParams != null && dbParams.Count > 0)
        {
            foreach (DbMapParameter param in dbParams)
            {
                DbParameter dbParam = c.CreateParameter();
                dbParam.ParameterName = param.Name;
                dbParam.DbType = param.ParamType;
                dbParam.Value = param.Value;
                DBManager.dbHelper.PrepareParameter(ref dbParam);
                c.Parameters.Add(dbParam);
            }
        }

        List<VehicleGroup> vehicleGroupList = new List<VehicleGroup>();
        using (var dbReader = c.ExecuteReader())
        {
            while (dbReader.HasRows && dbReader.Read())
            {
                vehicleGroupList.Add(MapFromReader(dbReader));
            }
		}

		return vehicleGroupList;
	}
}

/// <summary>
/// Allows the user to enter custom SQL. Please note that id, deleted and name should be the first three columns returned, in that order.
/// </summary>
static public List<VehicleGroup> SelectAllCustom(string sql, List<DbMapParameter> dbParams)
{
    return SlicedSelectAllCustom(sql, dbParams, 0, 0);
}
/// <summary>
/// The whole statement, not just a where clause, goes through PrepareWhereClause and then
/// AddOffsetLimitClauses. MapFromReader reads only positions 0 to 2, so any further columns are
/// ignored.
/// </summary>
static public List<VehicleGroup> SlicedSelectAllCustom(string sql, List<DbMapParameter> dbParams, int limit, int offset)
{
    string command = sql;

    command = DBManager.dbHelper.PrepareWhereClause(command);
    command = DBManager.dbHelper.AddOffsetLimitClauses(command, limit, offset);

    using (FentevoCommand c = DBManager.dbHelper.CreateCommand())
	{
        c.CommandText = command;

        if (dbParams != null && dbParams.Count > 0)
        {
            foreach (DbMapParameter param in dbParams)
            {
                DbParameter dbParam = c.CreateParameter();
                dbParam.ParameterName = param.Name;
                dbParam.DbType = param.ParamType;
                dbParam.Value = param.Value;
                DBManager.dbHelper.PrepareParameter(ref dbParam);
                c.Parameters.Add(dbParam);
            }
        }

        List<VehicleGroup> vehicleGroupList = new List<VehicleGroup>();
        
        using (var dbReader = c.ExecuteReader())
        {
            while (dbReader.HasRows && dbReader.Read())
            {
                vehicleGroupList.Add(MapFromReader(dbReader));
            }
            
		}

		return vehicleGroupList;
	}
}

/// <summary>
/// Selects the object from the database using the parameters supplied in the where clause. 
/// Used when parameter based security is required.
/// </summary>
static public VehicleGroup SelectOneWhere(string sqlWhere, List<DbMapParameter> dbParams)
{
    // Asks for a slice with limit 1 and offset 0 and returns its only element, or null when
    // nothing matches.
    List<VehicleGroup> sList = SlicedSelectAllWhere(sqlWhere, dbParams, 1, 0);

    if (sList != null && sList.Count > 0)
        return sList[0];
    else
        return null;
}


/// <summary>
/// Uses the same where preparation and parameter binding as SlicedSelectAllWhere but returns only
/// count(*). Convert.ToInt32 throws OverflowException if the database returns a count above
/// int.MaxValue.
/// </summary>
static public int Count(string sqlWhere, List<DbMapParameter> dbParams)
{
    sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
    string command = "SELECT count(*) FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;

    using (FentevoCommand c = DBManager.dbHelper.CreateCommand())
    {
        c.CommandText = command;
        
        if (dbParams != null && dbParams.Count > 0)
        {
            foreach (DbMapParameter param in dbParams)
            {
                DbParameter dbParam = c.CreateParameter();
                dbParam.ParameterName = param.Name;
                dbParam.DbType = param.ParamType;
                dbParam.Value = param.Value;
                DBManager.dbHelper.PrepareParameter(ref dbParam);
                c.Parameters.Add(dbParam);
            }
        }

        int count = Convert.ToInt32(c.ExecuteScalar());
        return count;
    }
}

/// <summary>
/// Removes the row physically by Id instead of setting the Deleted flag that SelectAll filters on.
/// It returns 0 when no row has that Id.
/// </summary>
static public int Delete(VehicleGroup objVehicleGroup)
{
    string command = "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC + PrimaryKeyWhereClause;

    using (FentevoCommand c = DBManager.dbHelper.CreateCommand())
	{
		c.CommandText = command;
		DbParameter par_Id = c.CreateParameter();
		par_Id.DbType = System.Data.DbType.Int32;
		par_Id.ParameterName = "par_Id";
		par_Id.Value = objVehicleGroup.Id;
		c.Parameters.Add(par_Id);
		return c.ExecuteNonQuery();
	}
}

/// <summary>
/// Deletes every row the prepared clause selects and returns the number of rows affected.
/// </summary>
static public int DeleteAllWhere(string sqlWhere, List<DbMapParameter> dbParams)
{
    sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
    string command = "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;

    using (FentevoCommand c = DBManager.dbHelper.CreateCommand())
    {
        c.CommandText = command;

        if (dbParams != null && dbParams.Count > 0)
        {
            foreach (DbMapParameter param in dbParams)
            {
                DbParameter dbParam = c.CreateParameter();
                dbParam.ParameterName = param.Name;
                dbParam.DbType = param.ParamType;
                dbParam.Value = param.Value;
                DBManager.dbHelper.PrepareParameter(ref dbParam);
                c.Parameters.Add(dbParam);
            }
        }

        int cnt = Convert.ToInt32(c.ExecuteNonQuery());
        return cnt;
    }
}


/// <summary>
/// Reads by ordinal, so column 0 must be the id, column 1 the deleted flag and column 2 the name. A
/// NULL in any of them leaves that property at its default value.
/// </summary>
static public VehicleGroup MapFromReader(DbDataReader dbReader)
{
    VehicleGroup objVehicleGroup = new VehicleGroup();

    if (!dbReader.IsDBNull(0)) objVehicleGroup.Id = dbReader.GetInt32(0);
    // GetValue with Convert.ToBoolean accepts a boolean column or a numeric one. For example, 0
    // maps to false and 1 maps to true.
    if (!dbReader.IsDBNull(1)) objVehicleGroup.Deleted = Convert.ToBoolean(dbReader.GetValue(1));
    if (!dbReader.IsDBNull(2)) objVehicleGroup.Name = dbReader.GetString(2);

	return objVehicleGroup;
}

/// <summary>
/// Adds p1_Deleted and then p2_Name, and these names must match the placeholders in
/// InsertProperties and UpdateProperties.
/// </summary>
static public void AddParameters(FentevoCommand command, VehicleGroup objVehicleGroup)
{
	DbParameter parDeleted = command.CreateParameter();
	parDeleted.ParameterName = "p1_Deleted";
    // Uses DBManager.DbBoolType, while the Deleted filter in SelectAll binds DbType.Boolean.
    parDeleted.DbType = DBManager.DbBoolType;
	parDeleted.Value = objVehicleGroup.Deleted;
    DBManager.dbHelper.PrepareParameter(ref parDeleted);
	command.Parameters.Add(parDeleted);
	
	DbParameter parName = command.CreateParameter();
	parName.ParameterName = "p2_Name";
	parName.DbType = System.Data.DbType.String;
	// A null Name is sent as DBNull.Value, so the column is stored as SQL NULL.
	if (objVehicleGroup.Name != null)
		parName.Value = objVehicleGroup.Name;
	else
		parName.Value = System.DBNull.Value;
    DBManager.dbHelper.PrepareParameter(ref parName);
	command.Parameters.Add(parName);
	
}



} // end class

} // end ns
