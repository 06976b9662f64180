/*
 * Holds the process-wide database state and builds SQL fragments from grid-style column, search
 * and order requests. Init either reads an XML config to get the database type, connection string
 * and command timeout, or takes the type directly. It then picks an IDbHelper (loaded by
 * reflection from a DLL, or created in-process for Xamarin), copies its dialect settings into
 * static fields, builds the type-to-table map from the domain assembly and passes all of this to
 * the helper before checking version and schema. The where and order builders then use the
 * helper's concatenation, the parameter character and caller-supplied column mappings to turn
 * request input into SQL text plus DbMapParameter entries. All state is static and shared by every
 * caller, so Init must finish before the builders or GetTableData are used.
 */
using Fentevo.FentevoLib.Logger;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Xml;
using Fentevo.DomainMapper;
using Fentevo.DomainMapper.ModelData;
using System.Data.Common;
using Fentevo.FentevoLib.Definitions;
using Fentevo.DAL.DbHelper;
using System.Linq;
using System.IO;
using System.Data;

namespace Fentevo.DAL
{
    // Provides lots of database data (connection parameter, connection string, column/table mapping,...)
    public class DBManager
    {
        // Class that communicates with the database. Advanced database classes are based on this class.
        public static IDbHelper dbHelper;

        // Holds information related to database mapping
        private static Dictionary<Type, DbObjectData> tables; // property

        // says which dialect this 
        private static SupportedDatabases configuredDbType;

        // the connection string to the database mined from one of the xml nodes in the config file
        private static string connectionString;

        // Just useful
        private static readonly IMessageLog log = MessageLogFactory.GetMessageLogger(typeof(DBManager));

        // Character used for escaping database parameters
        private static char dbParamChar = '@';

        // Character used to denote the start and end of a quoted identifier
        private static char identifierQuoteCharacter = '"';

        // Default value of timeout for any database operation
        public static int CommandTimeout = 30;

        // Default value for heavy operations
        public static int ExtendedCommandTimeout = 10800;

        // stores table mapping (pairs of C# class type, database table data)
        public static Dictionary<Type, DbObjectData> Tables
        {
            // Null until Init has run Mapper.GetTablesData.
            get { return tables; }
        }

        // dialect
        public static SupportedDatabases ConfiguredDbType
        {
            // Only ReadConfigFile assigns this, so it reflects the config dialect only after the
            // three-argument Init; the four-argument overload does not change it.
            get { return configuredDbType; }
        }

        // SQL's not-equal operator, the same for every supported database
        public const string NotEqualOperator = "<>";

        // Character used for escaping database parameters
        public static char DbParamChar
        {
            // Stays '@' until Init replaces it with the helper's value.
            get { return dbParamChar; }
        }

        // A datatype generic (database independent) datatype for dates
        private static DbType dbDateType = DbType.DateTime;
        /// <summary>
        /// Used by ParseFromDatatablesSearch as the parameter type for date searches; Init replaces
        /// it with the helper's value.
        /// </summary>
        public static DbType DbDateType
        {
            get
            {
                return dbDateType;
            }
        }

        private static DbType dbBoolType = DbType.Boolean;
        public static DbType DbBoolType
        {
            get
            {
                return dbBoolType;
            }
        }

        /// <summary>
        /// Init leaves this unchanged, so it stays Snapshot.
        /// </summary>
        private static IsolationLevel dbIsolationLevel = IsolationLevel.Snapshot;
        public static IsolationLevel DbIsolationLevel
        {
            get
            {
                return dbIsolationLevel;
            }
        }

        private static bool initDone = false;
        /// <summary>
        /// Set true only as the last step of Init, after the version and schema checks; if any
        /// earlier step throws it stays false.
        /// </summary>
        public static bool InitDone
        {
            get
            {
                return initDone;
            }
        }

        /// <summary>
        /// The quote character for identifiers, '"' until Init takes the helper's value.
        /// </summary>
        public static char IQC
        {
            get
            {
                return identifierQuoteCharacter;
            }
        }

        private static byte[] dbEncryptionKey = null;
        public static byte[] DatabaseEncryptionKey { get { return dbEncryptionKey; } }

        private static bool readEncryptedProperties = true;
        /// <summary>
        /// Starts true; Init sets it false when the key passed in is null or empty.
        /// </summary>
        public static bool ReadEncryptedProperties { get { return readEncryptedProperties; } }

        // shortcut
        public static void Init(string configFile, Assembly domainAssembly, byte[] EncryptionKey)
        {
            log.LogMessage(Message.Register_IN, "IN", "", "Init");
            // Reading the config first fills configuredDbType and connectionString, which the
            // four-argument overload then relies on.
            ReadConfigFile(configFile);
            Init(configFile, domainAssembly, EncryptionKey, configuredDbType);
        }

        // major DB init, should be called before any DB operation by the consumer application
        public static void Init(string configFile, Assembly domainAssembly, byte[] EncryptionKey, SupportedDatabases configuredDatabaseType)
        {
            // Xamarin builds its connection string from configFile used as a data source path,
            // while the other four types use whatever connectionString already holds; any other
            // value throws before any state changes.
            switch (configuredDatabaseType)
            {
                case SupportedDatabases.SQLite:
                    dbHelper = LoadDbHelperAssembly("Fentevo.DAL.DbHelperSQLite.dll");
                    break;
                case SupportedDatabases.MySQL:
                    dbHelper = LoadDbHelperAssembly("Fentevo.DAL.DbHelperMySQL.dll");
                    break;
                case SupportedDatabases.MicrosoftSQL:
                    dbHelper = LoadDbHelperAssembly("Fentevo.DAL.DbHelperMSSQL.dll");
                    break;
                case SupportedDatabases.Oracle:
                    dbHelper = LoadDbHelperAssembly("Fentevo.DAL.DbHelperOracle.dll");
                    break;
                case SupportedDatabases.Xamarin:
                    dbHelper = new DbHelperXamarin();
                    connectionString = "Data Source=" + configFile;
                    break;
                default:
                    throw new ArgumentOutOfRangeException("configuredDatabaseType", configuredDatabaseType, "Database type is not supported.");
            }

            // These dialect values must be copied before the mapper runs, because it takes the
            // parameter and quote characters as inputs.
            dbParamChar = dbHelper.GetDbParamChar();
            identifierQuoteCharacter = dbHelper.GetIdentifierQuoteCharacter();
            dbDateType = dbHelper.GetDbDateType();
            dbBoolType = dbHelper.GetDbBoolType();
            dbEncryptionKey = EncryptionKey;

            tables = Mapper.GetTablesData(domainAssembly, configuredDatabaseType, dbParamChar, identifierQuoteCharacter, false);

            // An empty key is treated like no key.
            if (dbEncryptionKey == null || dbEncryptionKey.Length == 0)
            {
                readEncryptedProperties = false;
            }

            log.LogMessage(Message.Register_IN, "Got model data from assembly", "", "Init");
            // Passing the timeouts and table map lets the helper work without reading this class's
            // static fields.
            dbHelper.Initialize(connectionString, CommandTimeout, ExtendedCommandTimeout, tables); // so the access layer provider gets very own data

            // A failed check throws here, so initDone stays false.
            if (!dbHelper.CheckVersion())
                throw new ArgumentException("Database version is not supported.");

            dbHelper.CheckSchema();

            initDone = true;
            log.LogMessage(Message.Register_IN, "OUT", "", "Init");
        }

        /// <summary>
        /// Tables is null before Init, so this must not be called earlier; an unmapped type gives
        /// null rather than an exception.
        /// </summary>
        public static DbObjectData GetTableData(Type type)
        {
            if (tables.ContainsKey(type))
                return tables[type];
            else
            {
                return null;
            }
        }

        public static DbMapParameter MakeDbMapParameter(string name, DbType dbType, object value)
        {
            return new DbMapParameter() { Name = name, ParamType = dbType, Value = value };
        }
        /// <summary>
        /// Returns conditions meant to be appended to an existing WHERE clause: each searched
        /// column and each general search word adds one condition, all joined with AND inside " AND
        /// (...)". Parameter names come from two counters: i gives sp_0, sp_1... across all
        /// columns, and index gives searchQuery_0, searchQuery_1..., so the names never collide.
        /// </summary>
        public static string GetWhereStringFromDatatablesRequest(DataTablesColumn[] columns, DataTablesSearch generalSearch, List<string> generalSearchColumns, 
            Dictionary<string, string> mappings, List<DbMapParameter> dbParameters)
        {
            List<string> searches = new List<string>();
            int i = 0;

            if (columns != null)
            {
                foreach (DataTablesColumn col in columns)
                {
                    if (col.HasSearch)
                    {
                        //Kolone filtera se mogu spojiti na sa
                        List<string> rasciscenaImenakolona = new List<string>();
                        // A column's Data may join several names with '+'; each part must be a key
                        // in mappings, otherwise this throws, so only mapped column text is placed
                        // in the SQL.
                        string[] kolone = col.Data.Split('+');
                        foreach (string kolona in kolone)
                        {
                            if (mappings.ContainsKey(kolona))
                            {
                                rasciscenaImenakolona.Add(mappings[kolona]);
                            }
                            else{
                                throw new Exception("Filtering string does not match allowed table.column (" + kolona + ")");
                            }
                        }
                        // The counter is passed by ref so the next column continues numbering
                        // where this one stopped.
                        string condition = ParseFromDatatablesSearchMultiColumn(col.Search, rasciscenaImenakolona, ref i, dbParameters);
                        searches.Add(condition);
                    }
                }
            }

            // Exact keeps the whole value as one term; otherwise it is split on single spaces,
            // e.g. "john smith" gives two conditions with patterns "%john%" and "%smith%" that
            // must both match the lowered concatenation of generalSearchColumns, and two
            // consecutive spaces give an empty part whose pattern is "%%".
            if (generalSearch != null && !string.IsNullOrWhiteSpace(generalSearch.Value))
            {
                //General search tries to combine search potential from all columns that are set in constructor, along with search witch space separated strings
                var searchQueries = generalSearch.Exact ? new string[1] { generalSearch.Value } : generalSearch.Value.Split(' ');
                var index = 0;
                foreach (var searchQuery in searchQueries)
                {
                    //Index needed for each database-prepared-statement to not mix conditions withing one search query
                    searches.Add(string.Join("\n", " lower(",
                        dbHelper.CreateConcat(generalSearchColumns.ToArray()),
                        ")", 
                        "LIKE " + DbParamChar + "searchQuery_" + index));

                    //Makes condition: (searching without spaces) AND (searching by splited part with spaces)
                    var condition = searchQuery.ToLower();
                    if (!generalSearch.Exact)
                        condition = "%" + condition + "%";

                    // The value is lowered in both modes to match the lower() around the
                    // concatenation; in Exact mode it has no wildcards, so LIKE compares the whole
                    // concatenated text.
                    dbParameters.Add(new DbMapParameter() {
                        Name = "searchQuery_" + index,
                        ParamType = DbType.String,
                        Value = condition
                    });

                    index++;
                }
            }

            // No column and no general search gives an empty string, so the caller's query is
            // unchanged.
            if (searches.Count == 0) return string.Empty; // filter started with " AND"
            return " AND (" + string.Join(" AND ", searches) + ")";
        }

        /// <summary>
        /// Builds the ORDER BY clause and may extend sqlSelect by ref. Each order's Dir must be ASC
        /// or DESC in any case, and Column must index into columns, so columns must not be null
        /// when orderList has entries; every '+'-separated part must be in mappings or this throws.
        /// </summary>
        public static string GetOrderStringFromDatatablesRequest(DataTablesColumn[] columns, DataTablesOrder[] orderList, Dictionary<string, string> mappings, ref string sqlSelect)
        {
            List<string> orders = new List<string>();

            if (orderList != null)
            {
                foreach (DataTablesOrder ord in orderList)
                {
                    //Case insesitive direction check
                    string dir = ord.Dir.ToUpper();
                    if (dir != "ASC" && dir != "DESC")
                    {
                        throw new Exception("Ordering direction is not allowed (" + ord.Dir + ")");
                    }

                    if (ord.Column < 0 || ord.Column >= columns.Length)
                    {
                        throw new Exception("Order index out of bounds (" + ord.Column + " of max " + columns.Length + ")");
                    }
                    
                    //Possible ordering over "fake" datatables columns
                    string[] kolone = columns[ord.Column].Data.Split('+');
                    foreach (string kolona in kolone)
                    {
                        if (mappings.ContainsKey(kolona))
                        {
                            orders.Add(mappings[kolona] + " " + dir);
                            // This is a substring test on the select text: a mapped column is
                            // appended to the select list only when its text does not already
                            // appear there.
                            if (!sqlSelect.Contains(mappings[kolona]))
                            {
                                sqlSelect += ", " + mappings[kolona] + "\n";
                            }
                        }
                        else
                        {
                            throw new Exception("Ordering not allowed on table.column (" + kolona + ")");
                        }
                    }
                }
            }

            // mappings must contain "Id", which is always appended last in ascending order; e.g.
            // one order on t.Name desc gives " ORDER BY t.Name DESC, t.Id ASC", and no orders
            // gives " ORDER BY t.Id ASC".
            var defaultOrderDir = "ASC";

            //Adds string for ordering by filtering out empty orders and giving it alias for specific column name, fixes relations bug
            //Adds default ordering by id asc by defaults so the pagination gives us the same results every time
            return " ORDER BY " + string.Join(", ", orders) + (orders.Count > 0 ? ", " : "") + mappings["Id"] + " " + defaultOrderDir;
        }

        // For search fields with search[regex] property, filtering is done with the combination of multiple fields and search query
        private static string ParseFromDatatablesSearchMultiColumn(DataTablesSearch search, 
            List<string> sourceColumns, ref int parameterIdentifier, List<DbMapParameter> dbParameters)
        {
            // Without a date, the columns are merged into one concatenated expression and get a
            // single condition; with a date, each column gets its own condition and they are
            // joined with OR, e.g. two date columns give "( a > @sp_0 ) OR ( b > @sp_1 )".
            List<string> conditions = new List<string>();

            //Concatinates columns into one virtual column for searches like date that should not be fragmented for various columns
            if (!search.DateTimeValue.HasValue)
            {
                sourceColumns = new List<string>() {
                    dbHelper.CreateConcat(sourceColumns.ToArray())
                };
            }

            foreach (string column in sourceColumns)
            {
                // The shared counter keeps parameter names unique across the columns and across
                // the nested searches.
                conditions.Add(ParseFromDatatablesSearch(search, column, ref parameterIdentifier, dbParameters));
            }

            return string.Join(" OR ", conditions);
        }

        private static string ParseFromDatatablesSearch(DataTablesSearch search, string sourceColumn, ref int parameterIdentifier, List<DbMapParameter> dbParameters)
        {
            // The later flag checks overwrite earlier ones, so the priority is Le, Lt, Ge, Gt,
            // Exact and then LIKE; e.g. Gt and Le both set give "<=".
            string comparison, parameterIdentifierString;

            //Hadle value is not set for null database checks
            if (search.Value == null && !search.DateTimeValue.HasValue)
            {
                // With no value and no date the condition becomes "column IS NULL", no parameter
                // is added and the counter does not advance.
                comparison = "IS";
                parameterIdentifierString = "NULL";
            }
            else
            {
                //Makes prepared statements
                string parameterName = "sp_" + parameterIdentifier++;
                // The name takes the current counter value before it is incremented, so
                // consecutive calls give sp_0, then sp_1.
                var parameter = new DbMapParameter() { Name = parameterName };
                parameterIdentifierString = DbParamChar + parameterName;

                //Handels different comparison types
                comparison = "LIKE";
                if (search.Exact)
                {
                    comparison = "=";
                }

                if (search.Gt)
                {
                    comparison = ">";
                }

                if (search.Ge)
                {
                    comparison = ">=";
                }

                if (search.Lt)
                {
                    comparison = "<";
                }

                if (search.Le)
                {
                    comparison = "<=";
                }

                //Handels different value types
                if (search.DateTimeValue.HasValue)
                {
                    parameter.ParamType = DbDateType;
                    parameter.Value = search.DateTimeValue;
                }
                else
                {
                    // Non-exact text compares the lowered column with LIKE against "%value%" in
                    // lower case; exact text compares the raw value and leaves the column as it
                    // is, so its case sensitivity follows the database.
                    if (!search.Exact)
                    {
                        sourceColumn = "lower(" + sourceColumn + ")";
                    }
                    parameter.ParamType = DbType.String;
                    parameter.Value = search.Exact ? search.Value : "%" + search.Value.ToLower() + "%";
                }

                dbParameters.Add(parameter);
            }

            // Nested searches reuse this sourceColumn text, which already includes any lower()
            // wrapping added above.
            var condition = sourceColumn + " " + comparison + " " + parameterIdentifierString;

            //Adds recursive search item if sent
            if (search.NestedDisjunction != null)
            {
                // e.g. an exact value with a null-valued disjunction gives "( c = @sp_0 OR ( ( c
                // IS NULL ) ) )".
                condition += " OR ( " + ParseFromDatatablesSearch(search.NestedDisjunction, sourceColumn, ref parameterIdentifier, dbParameters) + " )";
            }

            // When both nested parts are set, the text reads A OR (B) AND (C), which SQL evaluates
            // as A OR ((B) AND (C)).
            if (search.NestedConjunction != null)
            {
                condition += " AND ( " + ParseFromDatatablesSearch(search.NestedConjunction, sourceColumn, ref parameterIdentifier, dbParameters) + " )";
            }

            return "( " + condition + " )";
        }

        // Reads configuration file and mines information needed. 
        private static void ReadConfigFile(string configFile)
        {
            log.LogMessage(Message.Register_IN, "IN", "configFile=" + configFile, "ReadConfigFile");
            XmlTextReader xmlReader = new XmlTextReader(configFile);
            // With DTD processing prohibited, a config file containing a DTD fails to load instead
            // of being expanded.
            xmlReader.DtdProcessing = DtdProcessing.Prohibit;
            xmlReader.Read();
            XmlDocument xmlDocument = new XmlDocument();
            xmlDocument.Load(xmlReader);

            // Read last configuration file entries in <add key="dialect"...> elements
            XmlNode xmlNode = xmlDocument.SelectSingleNode("//activerecord//config//add[@key='dialect']");
            // The dialect entry is optional; without it configuredDbType keeps its current value,
            // while an unknown dialect value throws.
            if (xmlNode != null)
            {
                XmlAttributeCollection xmlAttributes = xmlNode.Attributes;
                XmlAttribute xmlAttribute = xmlAttributes.GetNamedItem("value") as XmlAttribute;
                if (xmlAttribute != null)
                {
                    switch (xmlAttribute.Value)
                    {
                        case "NHibernate.Dialect.SQLiteDialect":
                            configuredDbType = SupportedDatabases.SQLite;
                            break;
                        case "NHibernate.Dialect.Oracle10gDialect":
                            configuredDbType = SupportedDatabases.Oracle;
                            break;
                        case "NHibernate.Dialect.MsSql2008Dialect":
                            configuredDbType = SupportedDatabases.MicrosoftSQL;
                            break;
                        case "NHibernate.Dialect.MySQLDialect":
                            configuredDbType = SupportedDatabases.MySQL;
                            break;
                        default:
                            throw new ArgumentOutOfRangeException("dialect", xmlAttribute.Value, "Database dialect is not supported.");
                    }
                }
            }

            // The connection string entry is required: a blank or whitespace-only value throws
            // ArgumentNullException.
            xmlNode = xmlDocument.SelectSingleNode("//activerecord//config//add[@key='connection.connection_string']");
            XmlAttributeCollection xmlCollection = xmlNode.Attributes;
            XmlAttribute xmlConnectionString = xmlCollection.GetNamedItem("value") as XmlAttribute;
            connectionString = xmlConnectionString.Value;
            if (string.IsNullOrWhiteSpace(connectionString))
            {
                throw new ArgumentNullException(
                    "connection.connection_string", "Database connection string is not specified.");
            }

            // The timeout is optional; a missing or non-integer value leaves CommandTimeout
            // unchanged (30 unless set earlier).
            xmlNode = xmlDocument.SelectSingleNode("//activerecord//config//add[@key='command_timeout']");
            if (xmlNode != null)
            {
                XmlAttributeCollection xmlCollectionTimeout = xmlNode.Attributes;
                XmlAttribute xmlTimeoutString = xmlCollectionTimeout.GetNamedItem("value") as XmlAttribute;
                int commandTimeout;
                if (xmlTimeoutString != null && int.TryParse(xmlTimeoutString.Value, out commandTimeout))
                {
                    CommandTimeout = commandTimeout;
                }
            }

            log.LogMessage(Message.Register_IN, "OUT", "", "ReadConfigFile");
        }

        // loads assembly at runtime
        private static IDbHelper LoadDbHelperAssembly(string assemblyFile)
        {
            // A relative file name is resolved against the process's current directory.
            string assemblyPath = Path.GetFullPath(assemblyFile);
            if (!File.Exists((assemblyPath)))
            {
                log.LogMessage(Message.DatabaseIncompatible, "Database access library not found. Missing file: " + assemblyPath, "", "LoadDbHelperAssembly", null, -1);
                throw new FileNotFoundException("Database access library not found. Missing file: " + assemblyPath);
            }
            Assembly DbHelperAssembly = Assembly.LoadFile(assemblyPath);
            // The first class in GetTypes order that implements IDbHelper is created with its
            // parameterless constructor; if none implements it, this throws after the loop.
            foreach (Type type in DbHelperAssembly.GetTypes())
            {
                if (!type.IsClass)
                {
                    continue;
                }
                if ((from a in type.GetInterfaces() where a == typeof(IDbHelper) select a).Any<Type>())
                {
                    return (IDbHelper)Activator.CreateInstance(type, new object[0]);
                }
            }
            throw new Exception("Invalid DLL, Interface not found!");
        }
    }
}
