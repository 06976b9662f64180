/*
 * Reads attributed model classes by reflection into a static map of table descriptions and then
 * builds database-specific SQL text from that map. The text covers CREATE TABLE with its indexes
 * and foreign keys, the column and parameter lists for INSERT, UPDATE and SELECT, and a primary
 * key WHERE clause. GetTablesData must run first: it stores the database kind, parameter character
 * and quote character in static fields and fills the static tables dictionary, which the foreign
 * key methods index into directly. Tables are built in two passes: every attributed type is
 * collected, and only then are column and SQL types resolved, because a column whose type is
 * another mapped class takes that table's key type. All state is static, so each GetTablesData
 * call changes the settings used by every later generation call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Data;
using Fentevo.DomainMapper.ModelData;
using Fentevo.FentevoLib.Definitions;

namespace Fentevo.DomainMapper
{
    /// <summary>
    /// Mapper for generation of the SQL sctructure for the data model from C# object model.
    /// </summary>
    public class Mapper
    {
        /// <summary>
        /// Pluralize table names or not.
        /// </summary>
        private static bool pluralizeTableNames = true;

        /// <summary>
        /// Instance properties of any visibility are read and static ones are skipped; reflection
        /// with these flags does not return private properties declared in base classes.
        /// </summary>
        private static readonly BindingFlags DefaultBindingFlags = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;

        /// <summary>
        /// Stores the database type.
        /// </summary>
        private static SupportedDatabases configuredDatabase = default(SupportedDatabases);

        /// <summary>
        /// Database characteristics.
        /// </summary>
        private static bool dbUsesIdentityColumn = true;
        /// <summary>
        /// Prefix put before every parameter name in the generated INSERT, UPDATE and WHERE text;
        /// GetTablesData replaces it.
        /// </summary>
        private static char dbParamChar = '@';
        /// <summary>
        /// Wraps column names flagged as reserved keywords in PrepareColumnName; GetTablesData
        /// replaces it.
        /// </summary>
        private static char identifierQuoteCharacter = '"';

        /// <summary>
        /// Table list.
        /// </summary>
        private static Dictionary<Type, DbObjectData> tables;

        /// <summary>
        /// Gets the configured database kind.
        /// </summary>
        public static SupportedDatabases ConfiguredDatabase { get { return configuredDatabase; } }

        /// <summary>
        /// Sets the specific Identity Support property
        /// </summary>
        /// <param name="usesIdentityColumn">New value</param>
        public static void SetIdentityColumnSupport (bool usesIdentityColumn)
        {
            // The flag affects Oracle CREATE TABLE output, choosing between an identity column and
            // an inline NOT NULL PRIMARY KEY. It also controls, for every database kind, whether
            // MakeSQLInsertProperties includes the primary key column.
            dbUsesIdentityColumn = usesIdentityColumn;
        }
        /// <summary>
        /// Processes the whole assembly looking for database tables.
        /// Database tables are synthetized from the model: C# classes drived from DbTable table with DBTableAttribute table.
        /// </summary>
        /// <param name="assembly">Assembly with the model.</param>
        /// <param name="dbType">Data base type.</param>
        /// <param name="sqlParamChar">Data base parameter character.</param>
        /// <param name="sqlIdentifierQuoteCharacter">Data base identifier quote character.</param>
        /// <param name="onlyMobileTables">True means that only tables marked to be used in the mobile are considered</param>
        /// <returns>Dictionary with the data of the database tables.</returns>
        public static Dictionary<Type, DbObjectData> GetTablesData(Assembly assembly, SupportedDatabases dbType, char sqlParamChar, char sqlIdentifierQuoteCharacter, bool onlyMobileTables)
        {
            // Settings are stored before scanning because SetTableProperties and the type mapping
            // read configuredDatabase while they run.
            configuredDatabase = dbType;
            dbParamChar = sqlParamChar;
            identifierQuoteCharacter = sqlIdentifierQuoteCharacter;

            // A fresh dictionary on every call drops all tables found by a previous call.
            tables = new Dictionary<Type, DbObjectData>();
            // Assembly.GetTypes throws ReflectionTypeLoadException when some type in the assembly
            // cannot be loaded.
            Type[] types = assembly.GetTypes();
            foreach (Type type in types)
            {
                DbObjectData tableData = GetTableModelInfo(type, onlyMobileTables);
                // GetTableModelInfo returns null for types without DBTableAttribute and for
                // non-mobile tables when filtering, so only mapped classes are added.
                if (tableData != null)
                    tables.Add(type, tableData);
            }
            // Columns are resolved only after every table is in the dictionary, because a property
            // whose type is another mapped class is recognized by looking that class up in tables.
            foreach (DbObjectData tableData in tables.Values)
            {
                // A table may already be finished here, because resolving a referencing table
                // calls SetTableProperties on the referenced one through GetTablesPrimaryKeyType.
                if (!tableData.TablePropertiesAlreadySet)
                    SetTableProperties(tableData);
            }
            return tables;
        }

        /// <summary>
        /// Reads the schema from a C# class. The DB table must derive from DbTablle and be decorated with DBTableAttribute.
        /// </summary>
        /// <param name="t">Type.</param>
        /// <param name="onlyMobileTables">True means that only tables marked to be used in the mobile are considered</param>
        /// <returns>Data of the DB table.</returns>
        public static DbObjectData GetTableModelInfo(Type t, bool onlyMobileTables)
        {
            // Returns null when the attribute is absent; Attribute.GetCustomAttribute throws
            // AmbiguousMatchException if more than one matching attribute is found.
            var dbTable = (DBTableAttribute)Attribute.GetCustomAttribute(t, typeof(DBTableAttribute));
            if (dbTable == null)
                return null;
            // With the mobile filter on, a table whose attribute has UsedInMobile false is treated
            // like an unmapped type.
            if ((onlyMobileTables) && (!dbTable.UsedInMobile))
                return null;


            var tableData = new DbObjectData(t);

            // Each returned PropertyInfo has ReflectedType equal to t, including inherited ones;
            // the foreign key methods rely on this to find the owning table.
            var props = t.GetProperties(DefaultBindingFlags);
            //inherited properties first
            foreach (var inhPropInfo in props.Where(x => x.DeclaringType != t))
            {
                // Inherited properties are registered before the class's own. An attribute that is
                // a PrimaryKeyAttribute takes the first branch, so it is never also added as a
                // column, even if it matches PropertyAttribute as well.
                foreach (var att in inhPropInfo.GetCustomAttributes(false))
                {
                    if (att is PrimaryKeyAttribute)
                    {
                        var propAttribute = att as PrimaryKeyAttribute;
                        // Only the attribute type decides the key: the property's own type is
                        // checked later, in SetDefaultPrimaryKeyType.
                        tableData.SetPrimaryKey(new PrimaryKeyData(inhPropInfo, propAttribute));
                    }
                    else if (att is PropertyAttribute)
                    {
                        var propAttribute = att as PropertyAttribute;
                        // Properties are registered under their C# property name, not their column
                        // name.
                        tableData.AddPropertyData(inhPropInfo.Name, new PropertyData(inhPropInfo, propAttribute));
                    }
                }
            }
            //current class properties
            foreach (var propInfo in props.Where(x => x.DeclaringType == t))
            {
                // Same classification as the inherited pass; properties without either attribute
                // are ignored and produce no column.
                foreach (var att in propInfo.GetCustomAttributes(false))
                {
                    if (att is PrimaryKeyAttribute)
                    {
                        var propAttribute = att as PrimaryKeyAttribute;
                        tableData.SetPrimaryKey(new PrimaryKeyData(propInfo, propAttribute));
                    }
                    else if (att is PropertyAttribute)
                    {
                        var propAttribute = att as PropertyAttribute;
                        tableData.AddPropertyData(propInfo.Name, new PropertyData(propInfo, propAttribute));
                    }
                }
            }
            // A class with the table attribute but no attributed properties still yields a table
            // entry, with neither key nor columns.
            return tableData;
        }

        /// <summary>
        /// Gets all data related to a specific table.
        /// </summary>
        /// <param name="table">The table in the data model.</param>
        public static void SetTableProperties(DbObjectData table)
        {
            // The key is resolved before the started flag is set. If two tables reference each
            // other, the second one asks GetTablesPrimaryKeyType for the first one's key type
            // while the first is still in progress, and that type is already set by this point.
            SetPrimaryKeyProperties(table.GetPrimaryKey());

            // Marks the table as in progress so GetTablesPrimaryKeyType does not recurse into it
            // again when tables reference each other.
            table.TablePropertiessetStarted = true;
            //generate properties data
            foreach (PropertyData prop in table.GetProperties().Values)
            {
                // Column resolution also fills Index and ForeignKey, which the next two checks
                // read.
                SetColumnProperties(prop);
                if (!string.IsNullOrWhiteSpace(prop.Index))
                    table.AddIndexData(new IndexData(prop.Index, PrepareColumnName(prop)));
                // ForeignKey comes either from the attribute or from SetDefaultColumnType when the
                // property's type is a mapped table class.
                if (prop.ForeignKey != null)
                    table.AddForeignKeyData(prop);
            }

            // Once set, GetTablesData and GetTablesPrimaryKeyType both skip this table.
            table.TablePropertiesAlreadySet = true;
        }

        /// <summary>
        /// Gets all data related to a specific column of the table, which stores the primary key.
        /// </summary>
        /// <param name="primaryKeyData">Data of the primary key.</param>
        private static void SetPrimaryKeyProperties(PrimaryKeyData primaryKeyData)
        {
            // Tables without a primary key attribute have no key data, and nothing is resolved for
            // them.
            if (primaryKeyData == null)
                return;
            // Length only affects the key column text when its column type is String.
            primaryKeyData.Length = primaryKeyData.PropertyAtt.Length;
            // The attribute's column name wins over the property name when it is not blank.
            if (!string.IsNullOrWhiteSpace(primaryKeyData.PropertyAtt.Column))
                primaryKeyData.Column = primaryKeyData.PropertyAtt.Column;
            else
                primaryKeyData.Column = primaryKeyData.Property.Name;

            // An explicit ColumnType skips the CLR type check; otherwise only the four integer
            // types are accepted.
            if (!string.IsNullOrWhiteSpace(primaryKeyData.PropertyAtt.ColumnType))
                primaryKeyData.ColumnType = primaryKeyData.PropertyAtt.ColumnType;
            else
                SetDefaultPrimaryKeyType(primaryKeyData);

            // Unlike ordinary columns, a key has no explicit SqlType override, so its SQL type
            // always comes from the mapping.
            MapColumnTypeToSqlType(primaryKeyData);
        }

        /// <summary>
        /// Gets all data related to a specific column of the table, which stores a property.
        /// </summary>
        /// <param name="propertyData">Data of the primary key.</param>
        private static void SetColumnProperties(PropertyData propertyData)
        {
            // Attribute values are copied first; the length and precision defaults at the end of
            // the method then adjust the copies.
            propertyData.notNull = propertyData.PropertyAtt.notNull;
            propertyData.Unique = propertyData.PropertyAtt.Unique;
            propertyData.Length = propertyData.PropertyAtt.Length;
            propertyData.Precision = propertyData.PropertyAtt.Precision;
            propertyData.Scale = propertyData.PropertyAtt.Scale;
            if (!string.IsNullOrWhiteSpace(propertyData.PropertyAtt.Column))
                propertyData.Column = propertyData.PropertyAtt.Column;
            else
                propertyData.Column = propertyData.Property.Name;
            // Blank defaults, indexes and checks are normalized to empty strings, which later code
            // treats as absent.
            if (!string.IsNullOrWhiteSpace(propertyData.PropertyAtt.Default))
                propertyData.Default = propertyData.PropertyAtt.Default;
            else
                propertyData.Default = string.Empty;
            if (!string.IsNullOrWhiteSpace(propertyData.PropertyAtt.Index))
                propertyData.Index = propertyData.PropertyAtt.Index;
            else
                propertyData.Index = string.Empty;
            // An attribute foreign key is set here, but SetDefaultColumnType replaces it when the
            // property's type is itself a mapped table.
            if (propertyData.PropertyAtt.ForeignKey != null)
                propertyData.ForeignKey = new ForeignKeyData(propertyData.PropertyAtt.ForeignKey);
            else
                propertyData.ForeignKey = null;
            // An explicit ColumnType bypasses the CLR type rules, so it must be one of the names
            // MapColumnTypeToSqlType handles, or mapping throws.
            if (!string.IsNullOrWhiteSpace(propertyData.PropertyAtt.ColumnType))
                propertyData.ColumnType = propertyData.PropertyAtt.ColumnType;
            else
                SetDefaultColumnType(propertyData);

            // An explicit SqlType skips the mapping, so DbType is not set by this method in that
            // case.
            if (!string.IsNullOrWhiteSpace(propertyData.PropertyAtt.SqlType))
            {
                propertyData.SqlType = propertyData.PropertyAtt.SqlType;
            }
            else
                MapColumnTypeToSqlType(propertyData);
            // An empty Check means no check text.
            if (!string.IsNullOrWhiteSpace(propertyData.PropertyAtt.Check))
                propertyData.Check = propertyData.PropertyAtt.Check;
            else
                propertyData.Check = string.Empty;

            // Set defaults for all standard strings that got no length
            if (propertyData.Length == 0)
            {
                // The SQL type was already chosen with Length 0, which falls in the String branch
                // of up to 1500. For example, a String column without length gets 255 here and
                // GetPropertyCreate then writes NVARCHAR (255) on MsSql.
                switch (propertyData.ColumnType)
                {
                    case "String":
                        propertyData.Length = 255;
                        break;
                    case "StringClob":
                        // Only on MsSql does a long text column get length -1; the other databases
                        // keep 0.
                        if (configuredDatabase == SupportedDatabases.MsSql)
                            propertyData.Length = -1;
                        break;
                }

            }

            // Set defaults
            if (propertyData.Precision == 0 || propertyData.Scale > propertyData.Precision)
            {
                // Only Decimal columns are adjusted. For example, Precision 4 with Scale 6 becomes
                // 19 and 5, written as DECIMAL (19,5) on MsSql.
                switch (propertyData.ColumnType)
                {
                    case "Decimal":
                        propertyData.Precision = 19;
                        propertyData.Scale = 5;
                        break;
                }
            }
        }

        /// <summary>
        /// Sets default values for primary key.
        /// </summary>
        /// <param name="primaryKeyData">Data of the primary key.</param>
        private static void SetDefaultPrimaryKeyType(PrimaryKeyData primaryKeyData)
        {
            // Matching uses the simple type name, so a nullable key such as long? has the name
            // Nullable`1 and is rejected.
            switch (primaryKeyData.Property.PropertyType.Name)
            {
                case "Int32":
                case "Int64":
                case "UInt32":
                case "UInt64":
                    primaryKeyData.ColumnType = primaryKeyData.Property.PropertyType.Name;
                    break;
                default:
                    // Any other key type stops the whole GetTablesData run with this exception.
                    throw new Exception("Unsupported primary key type");
            }
        }

        /// <summary>
        /// Sets default values for column of a table.
        /// </summary>
        /// <param name="propertyData">Data of the property</param>
        private static void SetDefaultColumnType(PropertyData propertyData)
        {
            // Nullable value types are unwrapped, so an int? property maps like an int.
            Type effectiveType = propertyData.Property.PropertyType;
            if (propertyData.Property.PropertyType.IsGenericType && propertyData.Property.PropertyType.GetGenericTypeDefinition() == typeof(Nullable<>))
            {
                effectiveType = propertyData.Property.PropertyType.GetGenericArguments()[0];
            }

            // Types are matched by simple name, and the CLR name is used directly as the column
            // type.
            switch (effectiveType.Name)
            {
                case "Int32":
                case "Int64":
                case "UInt32":
                case "UInt64":
                case "String":
                case "Boolean":
                case "Single":
                case "Double":
                case "Decimal":
                case "DateTime":
                    propertyData.ColumnType = effectiveType.Name;
                    break;
                // A byte array's simple name is Byte[]; it is stored as BinaryBlob.
                case "Byte[]":
                    propertyData.ColumnType = "BinaryBlob";
                    break;
                default:
                    // Enums get the Enum column type, which MapColumnTypeToSqlType treats like
                    // Int32.
                    if (propertyData.Property.PropertyType.IsEnum)
                        propertyData.ColumnType = "Enum";
                    else if (isDBTableProperty(propertyData.Property.PropertyType))
                    {
                        // This call may resolve the referenced table on demand, before its own
                        // turn in GetTablesData.
                        propertyData.ColumnType = GetTablesPrimaryKeyType(propertyData.Property.PropertyType);
                        propertyData.ForeignKey = new ForeignKeyData(propertyData.Property.PropertyType);
                    }
                    else //unsupported type
                        throw new Exception("Unsupported propery type: " + propertyData.Property.Name);

                    break;
            }
        }

        /// <summary>
        /// Maps .net types into database specific type.
        /// </summary>
        /// <param name="property">Property data.</param>
        private static void MapColumnTypeToSqlType(PropertyDataBase property)
        {
            // Each branch sets both the ADO.NET DbType and the SQL type name for the configured
            // database. An unknown database kind or column type throws.
            switch (property.ColumnType)
            {
                // Enums share the Int32 mapping, so they are stored as integers.
                case "Enum":
                case "Int32":
                    property.DbType = DbType.Int32;
                    switch (configuredDatabase)
                    {
                        case SupportedDatabases.Oracle:
                            property.SqlType = "NUMBER(12)";
                            break;
                        case SupportedDatabases.Sqlite:
                        case SupportedDatabases.MsSql:
                        case SupportedDatabases.MySql:
                        case SupportedDatabases.PostgreSql:
                            property.SqlType = "INTEGER";
                            break;
                        default:
                            throw new Exception("Unsupported database type");
                    }
                    break;
                case "Int64":
                    property.DbType = DbType.Int64;
                    switch (configuredDatabase)
                    {
                        case SupportedDatabases.Oracle:
                            property.SqlType = "NUMBER(20)";
                            break;
                        case SupportedDatabases.Sqlite:
                        case SupportedDatabases.MsSql:
                        case SupportedDatabases.MySql:
                        case SupportedDatabases.PostgreSql:
                            property.SqlType = "BIGINT";
                            break;
                        default:
                            throw new Exception("Unsupported database type");
                    }
                    break;
                case "UInt32":
                    property.DbType = DbType.UInt32;
                    switch (configuredDatabase)
                    {
                        case SupportedDatabases.Oracle:
                            property.SqlType = "NUMBER(12)";
                            break;
                        case SupportedDatabases.Sqlite:
                        case SupportedDatabases.MsSql:
                        case SupportedDatabases.MySql:
                        case SupportedDatabases.PostgreSql:
                            property.SqlType = "UNSIGNED INTEGER";
                            break;
                        default:
                            throw new Exception("Unsupported database type");
                    }
                    break;
                case "UInt64":
                    property.DbType = DbType.UInt64;
                    switch (configuredDatabase)
                    {
                        case SupportedDatabases.Oracle:
                            property.SqlType = "NUMBER(20)";
                            break;
                        case SupportedDatabases.Sqlite:
                        case SupportedDatabases.MsSql:
                        case SupportedDatabases.MySql:
                        case SupportedDatabases.PostgreSql:
                            property.SqlType = "UNSIGNED BIGINT";
                            break;
                        default:
                            throw new Exception("Unsupported database type");

                    }
                    break;
                case "String":
                    // Strings up to 1500 characters, including length 0, stay variable-length
                    // text. Longer ones jump to the StringClob branch, while ColumnType stays
                    // String; for example, Length 4000 on MsSql yields NVARCHAR.
                    if (property.Length <= 1500)
                    {
                        property.DbType = DbType.String;
                        switch (configuredDatabase)
                        {
                            case SupportedDatabases.Oracle:
                                property.SqlType = "NVARCHAR2";
                                break;
                            case SupportedDatabases.Sqlite:
                            case SupportedDatabases.MsSql:
                            case SupportedDatabases.PostgreSql:
                                property.SqlType = "NVARCHAR";
                                break;
                            case SupportedDatabases.MySql:
                                property.SqlType = "VARCHAR";
                                break;
                            default:
                                throw new Exception("Unsupported database type");
                        }
                    }
                    else
                    {
                        // Jumps into the StringClob case, which also sets DbType to String.
                        goto case "StringClob";
                    }

                    break;
                // MsSql uses BIT and Oracle a one-digit number, since neither has a BOOLEAN column
                // here.
                case "Boolean":
                    property.DbType = DbType.Boolean;
                    switch (configuredDatabase)
                    {
                        case SupportedDatabases.MsSql:
                            property.SqlType = "BIT";
                            break;
                        case SupportedDatabases.Oracle:
                            property.SqlType = "NUMBER(1,0)";
                            break;
                        case SupportedDatabases.Sqlite:
                        case SupportedDatabases.MySql:
                        case SupportedDatabases.PostgreSql:
                            property.SqlType = "BOOLEAN";
                            break;
                        default:
                            throw new Exception("Unsupported database type");

                    }
                    break;
                case "Single":
                    property.DbType = DbType.Single;
                    switch (configuredDatabase)
                    {
                        case SupportedDatabases.Oracle:
                            property.SqlType = "BINARY_FLOAT";
                            break;
                        case SupportedDatabases.Sqlite:
                        case SupportedDatabases.MsSql:
                        case SupportedDatabases.MySql:
                        case SupportedDatabases.PostgreSql:
                            property.SqlType = "FLOAT";
                            break;
                        default:
                            throw new Exception("Unsupported database type");
                    }
                    break;
                case "Double":
                    property.DbType = DbType.Double;
                    switch (configuredDatabase)
                    {
                        case SupportedDatabases.Oracle:
                            property.SqlType = "BINARY_DOUBLE";
                            break;
                        case SupportedDatabases.Sqlite:
                        case SupportedDatabases.MsSql:
                        case SupportedDatabases.MySql:
                        case SupportedDatabases.PostgreSql:
                            property.SqlType = "DOUBLE PRECISION";
                            break;
                        default:
                            throw new Exception("Unsupported database type");
                    }
                    break;
                case "Decimal":
                    property.DbType = DbType.Decimal;
                    switch (configuredDatabase)
                    {
                        case SupportedDatabases.Oracle:
                            property.SqlType = "NUMBER";
                            break;
                        case SupportedDatabases.Sqlite:
                        case SupportedDatabases.PostgreSql:
                            property.SqlType = "NUMERIC";
                            break;
                        case SupportedDatabases.MsSql:
                        case SupportedDatabases.MySql:
                            property.SqlType = "DECIMAL";
                            break;
                        default:
                            throw new Exception("Unsupported database type");
                    }
                    break;
                // Both names map the same way; DbType is DateTime2 for every database kind.
                case "DateTime":
                case "datetime2":
                    switch (configuredDatabase)
                    {
                        case SupportedDatabases.Oracle:
                            property.SqlType = "TIMESTAMP";
                            break;
                        case SupportedDatabases.Sqlite:
                        case SupportedDatabases.MySql:
                        case SupportedDatabases.PostgreSql:
                            property.SqlType = "DATETIME";
                            break;
                        case SupportedDatabases.MsSql:
                            property.SqlType = "DATETIME2";
                            break;
                        default:
                            throw new Exception("Unsupported database type");
                    }
                    property.DbType = DbType.DateTime2;
                    break;
                // Reached by explicit StringClob columns and by String columns longer than 1500.
                // On MsSql the type is NVARCHAR, to which GetPropertyCreate adds (MAX).
                case "StringClob":
                    switch (configuredDatabase)
                    {
                        case SupportedDatabases.Sqlite:
                        case SupportedDatabases.PostgreSql:
                            property.SqlType = "TEXT";
                            break;
                        case SupportedDatabases.Oracle:
                            property.SqlType = "NCLOB";
                            break;
                        case SupportedDatabases.MySql:
                            property.SqlType = "LONGTEXT";
                            break;
                        case SupportedDatabases.MsSql:
                            property.SqlType = "NVARCHAR";
                            break;
                        default:
                            throw new Exception("Unsupported database type");
                    }
                    property.DbType = DbType.String;
                    break;
                // Length 0 or above 128 picks the large binary type. For example, Length 16 on
                // MySql gives BINARY, and GetPropertyCreate appends (16); Sqlite and PostgreSql
                // always get BLOB.
                case "BinaryBlob":
                    switch (configuredDatabase)
                    {
                        case SupportedDatabases.Sqlite:
                        case SupportedDatabases.PostgreSql:
                            property.SqlType = "BLOB";
                            break;
                        case SupportedDatabases.Oracle:
                            if (property.Length == 0 || property.Length > 128)
                            {
                                property.SqlType = "BLOB";
                            }
                            else
                            {
                                property.SqlType = "RAW";
                            }
                            break;
                        case SupportedDatabases.MySql:
                            if (property.Length == 0 || property.Length > 128)
                            {
                                property.SqlType = "LONGBLOB";
                            }
                            else
                            {
                                property.SqlType = "BINARY";
                            }
                            break;
                        case SupportedDatabases.MsSql:
                            if (property.Length == 0 || property.Length > 128)
                            {
                                property.SqlType = "VARBINARY";
                            }
                            else
                            {
                                property.SqlType = "BINARY";
                            }
                            break;
                        default:
                            throw new Exception("Unsupported database type");
                    }
                    property.DbType = DbType.Binary;
                    break;
                default:
                    // An unrecognized explicit ColumnType ends up here.
                    throw new Exception("Unsupported propery type: " + property.ColumnType);
            }
        }


        /// <summary>
        /// Checks whether a type is  a table/class.
        /// </summary>
        /// <param name="property">Type to check.</param>
        /// <returns>True if a table/class, otherwise false.</returns>
        private static bool isDBTableProperty(Type property)
        {
            // tables is null until GetTablesData has run, so this lookup needs that call first.
            return tables.ContainsKey(property);
        }

        /// <summary>
        /// Gets the type of the primary key of a specific table.
        /// </summary>
        /// <param name="property">The table.</param>
        /// <returns>Primary key type.</returns>
        private static string GetTablesPrimaryKeyType(Type property)
        {
            // A referenced type that is not a mapped table cannot supply a key type.
            if (!tables.ContainsKey(property))
                throw new Exception("Property references " + property.Name + " a class that doesn't have primary key");
            DbObjectData table = tables[property];
            // A table that is in progress is not entered again; its key was already resolved at
            // the start of SetTableProperties, so reading it is enough.
            if (!table.TablePropertiesAlreadySet && !table.TablePropertiessetStarted)
                SetTableProperties(table);
            PrimaryKeyData primarKey = table.GetPrimaryKey();
            // The reference column takes the key's column type, for example Int64, which is later
            // mapped like any other Int64 column.
            return primarKey.ColumnType;
        }

        /// <summary>
        /// Gets full table name: shema.table.
        /// </summary>
        /// <param name="tableData">Table data.</param>
        /// <param name="shema">Database shema.</param>
        /// <returns></returns>
        public static string GetFullTableName(DbObjectData tableData, string shema)
        {
            // Only MsSql (brackets) and Oracle (double quotes) quote the table name. The schema is
            // prefixed unquoted; for example, Orders with schema dbo on MsSql gives dbo.[Orders].
            string fullTableName = tableData.GetTableName();
            if (configuredDatabase == SupportedDatabases.MsSql)
                fullTableName = "[" + tableData.GetTableName() + "]";
            if (configuredDatabase == SupportedDatabases.Oracle)
                fullTableName = "\"" + tableData.GetTableName() + "\"";
            if (!string.IsNullOrWhiteSpace(shema))
                fullTableName = shema + "." + fullTableName;
            return fullTableName;
        }

        /// <summary>
        /// Makes SQL creation statement for a single table.
        /// </summary>
        /// <param name="tableData">Table data.</param>
        /// <param name="shema">Database shema.</param>
        /// <returns>SQL statement.</returns>
        public static List<string> MakeSQLCreateTable(DbObjectData tableData, string shema)
        {
            // The result lists the CREATE TABLE text first, then its CREATE INDEX statements, then
            // ALTER TABLE foreign key statements for databases other than Sqlite and PostgreSql.
            string fullTableName = GetFullTableName(tableData, shema);

            StringBuilder sb = new StringBuilder("CREATE TABLE " + fullTableName + " (").AppendLine();

            string identation = "    ";
            // The key column line gets a comma only when column lines follow; otherwise the
            // separate PRIMARY KEY line adds one if needed.
            if (tableData.hasPrimaryKey)
            {
                sb.Append(identation);
                sb.Append(GetPrimaryKeyCreate(tableData.GetPrimaryKey()));
                if (tableData.hasProperties)
                    sb.AppendLine(",");
            }

            List<string> indexesCreateStatements = new List<string>();
            List<string> fkAlterStatements = new List<string>();

            //table properties
            if (tableData.hasProperties)
            {
                List<PropertyData> properties = tableData.GetProperties().Values.ToList();
                // Every column line ends with a comma; the excess one is removed before the
                // closing parenthesis.
                for (int i = 0; i < properties.Count; i++)
                {
                    PropertyData propertyData = properties[i];
                    sb.Append(identation);
                    sb.Append(GetPropertyCreate(propertyData));
                    sb.AppendLine(",");
                }
            }
            //indexes
            if (tableData.hasIndexes)
            {
                // Index statements are collected separately because they can only run after the
                // table exists.
                foreach (IndexData idx in tableData.Indexes)
                {
                    indexesCreateStatements.Add(MakeSQLCreateIndex(tableData, shema, idx));
                }
            }

            if (tableData.hasPrimaryKey)
            {
                // These databases declare the key in a separate PRIMARY KEY line. MsSql, and
                // Oracle without identity, get PRIMARY KEY inline from GetPrimaryKeyCreate
                // instead.
                if (configuredDatabase == SupportedDatabases.MySql
                    || (configuredDatabase == SupportedDatabases.Oracle && dbUsesIdentityColumn)
                    || configuredDatabase == SupportedDatabases.Sqlite
                    || configuredDatabase == SupportedDatabases.PostgreSql)
                {
                    // Without columns, the key column line has no comma yet, so one is added
                    // before the constraint line.
                    if (!tableData.hasProperties)
                        sb.AppendLine(",");
                    sb.Append(identation);
                    sb.AppendLine("PRIMARY KEY (" + PrepareColumnName(tableData.GetPrimaryKey()) + "),");
                }
            }

            //foreign key constraints
            if (tableData.hasForeignKeys)
            {
                foreach (PropertyData prop in tableData.ForeignKeys)
                {
                    // Sqlite and PostgreSql get the constraint inside the table body. The other
                    // databases get an ALTER TABLE statement that needs the referenced table to
                    // exist.
                    if (configuredDatabase == SupportedDatabases.Sqlite || configuredDatabase == SupportedDatabases.PostgreSql)
                        sb.AppendLine(GetForeignKeyConstraint(prop, shema));
                    else
                        fkAlterStatements.Add(MakeSQLAddForeignKey(prop, shema));
                }
            }
            // Every column, key and inline constraint line ends with a comma, so removing the last
            // comma in the buffer, when only whitespace follows it, drops the trailing separator
            // before the closing parenthesis.
            string createText = sb.ToString();
            int lastIndex = createText.LastIndexOf(',');
            // The trim test keeps commas that are part of a definition. For example, an MsSql
            // table with only a key ends in IDENTITY(1,1) PRIMARY KEY; its last comma is followed
            // by text, so nothing is removed.
            if (lastIndex >= 0 && createText.Substring(lastIndex + 1).Trim().Length == 0)
                sb.Remove(lastIndex, 1);
            // Closes the column list that was opened with the CREATE TABLE line.
            sb.AppendLine(")");

            List<string> result = new List<string>();
            // Callers get the statements in the order they must run.
            result.Add(sb.ToString());
            result.AddRange(indexesCreateStatements);
            result.AddRange(fkAlterStatements);
            return result;
        }


        /// <summary>
        /// Creates SQL statement for the primary key column.
        /// </summary>
        private static string GetPrimaryKeyCreate(PrimaryKeyData primaryKeyData)
        {
            // Tables without a key produce no key column text.
            if (primaryKeyData == null)
                return string.Empty;

            string result = PrepareColumnName(primaryKeyData) + " ";
            result += primaryKeyData.SqlType;
            // Only a String key gets an explicit length; integer keys take none.
            switch (primaryKeyData.ColumnType)
            {
                case "String":
                    result += " (" + primaryKeyData.Length.ToString() + ")";
                    break;
            }

            // Adds the key clause for each database. For example, an Int32 key Id on MsSql gives
            // Id INTEGER IDENTITY(1,1) PRIMARY KEY, while Sqlite and PostgreSql add nothing here.
            switch (configuredDatabase)
            {
                case SupportedDatabases.Sqlite:
                case SupportedDatabases.PostgreSql:
                    break;
                case SupportedDatabases.MySql:
                    result += " AUTO_INCREMENT";
                    break;
                case SupportedDatabases.MsSql:
                    result += " IDENTITY(1,1) PRIMARY KEY";
                    break;
                case SupportedDatabases.Oracle:
                    if (dbUsesIdentityColumn)
                    {
                        // An identity column still needs the separate PRIMARY KEY line, which
                        // MakeSQLCreateTable adds for Oracle in this case.
                        result += " GENERATED BY DEFAULT AS IDENTITY";
                    }
                    else
                    {
                        result += " NOT NULL PRIMARY KEY";
                    }
                    break;
                default:
                    throw new Exception("Unsupported database type");
            }
            return result;
        }


        /// <summary>
        /// Creates SQL statement for a property that becomes a column of the table.
        /// </summary>
        ///<param name="propertyData"/>
        public static string GetPropertyCreate(PropertyData propertyData)
        {
            // Parts are written in a fixed order: name, SQL type, size, DEFAULT, NOT NULL and then
            // UNIQUE.
            string result = PrepareColumnName(propertyData) + " ";
            result += propertyData.SqlType;
            switch (propertyData.ColumnType)
            {
                case "StringClob":
                    // MsSql long text is NVARCHAR from the mapping, so it needs (MAX) to hold
                    // unlimited text.
                    if (configuredDatabase == SupportedDatabases.MsSql)
                        result += " (MAX)";
                    break;
                case "BinaryBlob":
                    // Only small binary columns get an explicit size; large ones get (MAX) on
                    // MsSql and no size elsewhere.
                    if (propertyData.Length == 0 || propertyData.Length > 128)
                    {
                        if (configuredDatabase == SupportedDatabases.MsSql)
                            result += " (MAX)";
                    }
                    else
                    {
                        result += " (" + propertyData.Length.ToString() + ")";
                    }
                    break;
                case "String":
                    // For example, Length 255 gives NVARCHAR (255). Above 1500, the StringClob
                    // branch applies, which on MsSql writes NVARCHAR (MAX) to match the mapping.
                    if (propertyData.Length <= 1500)
                    {
                        result += " (" + propertyData.Length.ToString() + ")";
                    }
                    else
                    {
                        goto case "StringClob";
                    }
                    break;
                case "Decimal":
                    // Sqlite and PostgreSql columns get the bare numeric type; the others carry
                    // precision and scale, by default (19,5).
                    if (configuredDatabase != SupportedDatabases.Sqlite && configuredDatabase != SupportedDatabases.PostgreSql)
                    {
                        result += " (" + propertyData.Precision.ToString() + "," + propertyData.Scale.ToString() + ")";
                    }
                    break;
            }
            if (!string.IsNullOrWhiteSpace(propertyData.Default))
            {
                // The default text is appended verbatim, so it must already be a valid SQL literal
                // or expression for the target database.
                result += " DEFAULT " + propertyData.Default;
            }
            if (propertyData.notNull)
                result += " NOT NULL";
            if (propertyData.Unique)
                result += " UNIQUE";

            return result;
        }


        /// <summary>
        /// Prepares the column name: quotes columns marked as reserved SQL keywords.
        /// Under Oracle the name is upper-cased unless it is a custom name marked as a reserved keyword.
        /// </summary>
        /// <param name="column"></param>
        /// <returns></returns>
        public static string PrepareColumnName(PropertyDataBase column)
        {
            // Column already holds the attribute name or the property name; the attribute name is
            // read again below because key data and column data both pass through here.
            string colName = column.Column;
            bool columnNotUsingDefaultName = !string.IsNullOrEmpty(column.PropertyAtt?.Column);
            // The null-conditional reads treat data without an attribute as using its default name
            // and not being a reserved keyword.
            bool isReservedKeyword = column.PropertyAtt?.ReservedKeyword == true;

            if (columnNotUsingDefaultName)
            {
                colName = column.PropertyAtt?.Column;
            }
            if (isReservedKeyword)
            {
                // Only reserved-keyword columns are quoted, with the character set in
                // GetTablesData.
                colName = identifierQuoteCharacter + colName + identifierQuoteCharacter;
            }
            if (configuredDatabase == SupportedDatabases.Oracle)
            {
                // For example, with a double quote as quote character, reserved property Order
                // without a custom name becomes "ORDER" under Oracle, while a custom reserved name
                // Order stays "Order".
                if (!(columnNotUsingDefaultName && isReservedKeyword))
                {
                    colName = colName.ToUpper();
                }
            }
            return colName;
        }

        /// <summary>
        /// Makes SQL create index statement.
        /// </summary>
        /// <param name="tableData">Table data.</param>
        /// <param name="shema">Database shema.</param>
        /// <param name="idx">Index data.</param>
        /// <returns></returns>
        public static string MakeSQLCreateIndex(DbObjectData tableData, string shema, IndexData idx)
        {
            string fullTableName = GetFullTableName(tableData, shema);
            // The schema prefixes the index name as well as the table name.
            string indexName = idx.Name;
            if (!string.IsNullOrWhiteSpace(shema))
                indexName = shema + "." + indexName;

            string ifStatement = "";
            // Only Sqlite and PostgreSql get IF NOT EXISTS, so on the other databases running this
            // statement again fails if the index exists.
            if (configuredDatabase == SupportedDatabases.Sqlite || configuredDatabase == SupportedDatabases.PostgreSql)
                ifStatement = "IF NOT EXISTS ";
            // Column names are joined with commas and no spaces; the index name itself is not
            // quoted.
            return "CREATE INDEX " + ifStatement + indexName + " ON " + fullTableName + " (" + string.Join(",", idx.ColumnNames) + ")";
        }

        /// <summary>
        /// Makes the statement for adding a foreign key constraint for a single table 
        /// </summary>
        /// <param name="propertyData">Property data.</param>
        /// <param name="shema">Database shema.</param>
        /// <returns></returns>
        public static string MakeSQLAddForeignKey(PropertyData propertyData, string shema)
        {
            // The referenced type must be a key in tables; otherwise the dictionary lookup throws
            // KeyNotFoundException.
            DbObjectData dependentTable = tables[propertyData.ForeignKey.ForeignType];
            string fullForeignTableName = GetFullTableName(dependentTable, shema);
            string foreignColumnName = PrepareColumnName(dependentTable.GetPrimaryKey());

            // ReflectedType is the mapped class the property was read from, so an inherited
            // property belongs to the derived table.
            DbObjectData table = tables[propertyData.Property.ReflectedType];
            string fullTableName = GetFullTableName(table, shema);
            string columnName = PrepareColumnName(propertyData);

            // Each name part is cut to 12 characters. For example, table CustomerAddresses and
            // property BillingCountry give FK_CustomerAddr_BillingCount, which is 28 characters.
            string fkName = "FK_" + table.GetTableName().Substring(0, Math.Min(table.GetTableName().Length, 12)) + "_" + propertyData.Property.Name.Substring(0, Math.Min(propertyData.Property.Name.Length, 12));

            // The referencing column is the prepared column name of the property, and the
            // referenced column is the other table's primary key.
            string foreignKey = "ALTER TABLE " + fullTableName + " ADD CONSTRAINT "
                + fkName + " FOREIGN KEY ("
                + columnName + ") REFERENCES " + fullForeignTableName + "(" + foreignColumnName + ")";
            return foreignKey;
        }


        /// <summary>
        /// Makes the foreign key constraint statement for the property
        /// </summary>
        /// <param name="propertyData">Property data.</param>
        /// <param name="shema">Database shema.</param>
        /// <returns></returns>
        public static string GetForeignKeyConstraint(PropertyData propertyData, string shema)
        {
            // Uses the same lookups and naming as MakeSQLAddForeignKey, but produces a clause
            // placed inside CREATE TABLE.
            DbObjectData dependentTable = tables[propertyData.ForeignKey.ForeignType];
            string fullForeignTableName = GetFullTableName(dependentTable, shema);
            string foreignColumnName = PrepareColumnName(dependentTable.GetPrimaryKey());

            DbObjectData table = tables[propertyData.Property.ReflectedType];
            string fullTableName = GetFullTableName(table, shema);
            string columnName = PrepareColumnName(propertyData);

            string fkName = "FK_" + table.GetTableName().Substring(0, Math.Min(table.GetTableName().Length, 12)) + "_" + propertyData.Property.Name.Substring(0, Math.Min(propertyData.Property.Name.Length, 12));

            // The leading space indents the clause. The trailing comma is removed by
            // MakeSQLCreateTable when this is the last line of the table body.
            string foreignKey = " CONSTRAINT " + fkName + " FOREIGN KEY ("
                + columnName + ") REFERENCES " + fullForeignTableName + "(" + foreignColumnName + "),";


            return foreignKey;
        }

        /// <summary>
        /// Makes SQL insert statement into a single table.
        /// </summary>
        /// <param name="tableData">Table data.</param>
        /// <returns></returns>
        public static string MakeSQLInsertProperties(DbObjectData tableData)
        {
            // Returns only the column and VALUES lists, such as  (A, B) VALUES (@p1_A, @p2_B),
            // without the INSERT keyword or a table name.
            string sqlInsertProperties = " ";
            string colDefinitionList = " (";
            string paramList = " VALUES (";

            // The key column is written only when identity columns are off. Its parameter uses the
            // raw column name with par_, matching MakeSQLPrimaryKeyWhere.
            if (!dbUsesIdentityColumn && tableData.hasPrimaryKey)
            {
                colDefinitionList += PrepareColumnName(tableData.GetPrimaryKey());
                paramList += dbParamChar + "par_" +
                    tableData.GetPrimaryKey().Column;
                if (tableData.hasProperties)
                {
                    colDefinitionList += ", ";
                    paramList += ", ";
                }
            }

            if (tableData.hasProperties)
            {
                List<PropertyData> properties = tableData.GetProperties().Values.ToList();
                for (int i = 0; i < properties.Count; i++)
                {
                    colDefinitionList += PrepareColumnName(properties[i]);
                    // Parameter names join the 1-based position and the raw column name. For
                    // example, the third column CustomerReference gives p3_CustomerReference;
                    // names longer than 30 characters are cut to 30.
                    string param = "p" + (i + 1).ToString() + "_" + properties[i].Column;
                    if (param.Length > 30)
                        param = param.Substring(0, 30);
                    paramList += dbParamChar + param;
                    // Separators go between entries only, so the last column and parameter have no
                    // trailing comma.
                    if (i < properties.Count - 1)
                    {
                        colDefinitionList += ", ";
                        paramList += ", ";
                    }
                }
            }
            sqlInsertProperties += colDefinitionList + ")" + paramList + ")";
            return sqlInsertProperties;
        }

        /// <summary>
        /// Makes SQL update statement for a single table.
        /// </summary>
        /// <param name="tableData">Table data.</param>
        /// <returns></returns>
        public static string MakeSQLUpdateProperties(DbObjectData tableData)
        {
            // Builds only the assignment list, such as A=@p1_A, B=@p2_B, without SET, the key or a
            // WHERE clause.
            string sqlUpdateProperties = "";
            if (tableData.hasProperties)
            {
                List<PropertyData> properties = tableData.GetProperties().Values.ToList();
                for (int i = 0; i < properties.Count; i++)
                {
                    sqlUpdateProperties += PrepareColumnName(properties[i]);
                    // Uses the same naming as MakeSQLInsertProperties, so the same column gets the
                    // same parameter name in both statements.
                    string param = "p" + (i + 1).ToString() + "_" + properties[i].Column;
                    if (param.Length > 30)
                        param = param.Substring(0, 30);
                    sqlUpdateProperties += "=" + dbParamChar + param;
                    if (i < properties.Count - 1)
                        sqlUpdateProperties += ", ";
                }
            }
            return sqlUpdateProperties;
        }

        /// <summary>
        /// Makes SQL property fetch list for a single table.
        /// </summary>
        /// <param name="tableData">Table data.</param>
        /// <returns></returns>
        public static string MakeSQLSelectProperties(DbObjectData tableData)
        {
            // Lists the key first and then the columns in the properties collection order, the
            // same order CREATE TABLE uses.
            string sqlSelectProperties = "";
            if (tableData.hasPrimaryKey)
            {
                sqlSelectProperties += PrepareColumnName(tableData.GetPrimaryKey());
                if (tableData.hasProperties)
                    sqlSelectProperties += ", ";
            }
            if (tableData.hasProperties)
            {
                List<PropertyData> properties = tableData.GetProperties().Values.ToList();
                for (int i = 0; i < properties.Count; i++)
                {
                    sqlSelectProperties += PrepareColumnName(properties[i]);
                    if (i < properties.Count - 1)
                        sqlSelectProperties += ", ";
                }
            }
            return sqlSelectProperties;
        }

        /// <summary>
        /// Makes SQL where with the primary key for a single table.
        /// </summary>
        /// <param name="tableData">Table data.</param>
        /// <returns></returns>
        public static string MakeSQLPrimaryKeyWhere(DbObjectData tableData)
        {
            // Returns an empty string for tables without a key; otherwise the text starts with a
            // space and WHERE.
            string sqlPrimaryKeyWhere = "";
            if (tableData.hasPrimaryKey)
                sqlPrimaryKeyWhere += " WHERE " + PrepareColumnName(tableData.GetPrimaryKey()) + " = " + dbParamChar + "par_" + tableData.GetPrimaryKey().Column;
            return sqlPrimaryKeyWhere;
        }
    }
}
