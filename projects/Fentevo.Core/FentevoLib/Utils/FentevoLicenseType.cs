namespace Fentevo.FentevoLib.Utils
{
    /// <summary>
    /// Типы лицензий
    /// </summary>
    public enum FentevoLicenseType
    {
        /// <summary>
        /// Устаревшая лицензия.
        /// </summary>
        Legacy = 0,

        /// <summary>
        /// Ядро, базовый функционал
        /// </summary>
        Core = 1,

        /// <summary>
        /// Дополнительный модуль
        /// </summary>
        Addon = 2,

        /// <summary>
        /// Клиентское приложение.
        /// </summary>
        App = 3,

        /// <summary>
        /// Опция ядра.
        /// </summary>
        CoreOption = 4,

        /// <summary>
        /// Общая, не типизированная лицензия
        /// </summary>
        General = 5
    }
}
