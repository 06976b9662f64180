namespace VeloceRezije.DynamicEnumerations.Types
{
    /// <summary>
    /// Column type names for PropertyAttribute.ColumnType, as Mapper.MapColumnTypeToSqlType reads them.
    /// </summary>
    public static class DBTypes
    {
        /// <summary>Large text: TEXT, CLOB or NVARCHAR(MAX), depending on the database.</summary>
        public const string StringClob = "StringClob";
    }
}
