namespace Fentevo.FentevoLib.Utils
{
    /// <summary>
    /// Типы SQL-баз данных
    /// </summary>
    public enum DataBaseType
    {
        /// <summary>
        /// Ошибка в имени базы данных
        /// </summary>
        Error = -2,
        /// <summary>
        /// Тип базы не определён. Еще не проверено
        /// </summary>
        Undefined = -1,
        /// <summary>
        /// Обычная БД
        /// </summary>
        SQLLight = 1,
        /// <summary>
        /// Привилегированная БД
        /// </summary>
        Advance = 2
    }
}
