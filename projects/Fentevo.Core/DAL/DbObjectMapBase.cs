using Fentevo.FentevoLib.Logger;
using System.Data.Common;

namespace Fentevo.DAL
{
    public class DbObjectMapBase
    {
        protected static string InsertProperties = "";
        protected static string SelectProperties = "";
        protected static string UpdateProperties = "";
        protected static string PrimaryKeyWhereClause = "";
        protected static string TableName = "";

        /// <summary>
        /// These are static fields shared by every subclass, so each call overwrites the values for
        /// all derived maps.
        /// </summary>
        public static void SetSQLs(string insert, string select, string update, string primaryKeyWhereClause, string tableName)
        {
            InsertProperties = insert;
            SelectProperties = select;
            UpdateProperties = update;
            PrimaryKeyWhereClause = primaryKeyWhereClause;
            TableName = tableName;
        }
    }
}
