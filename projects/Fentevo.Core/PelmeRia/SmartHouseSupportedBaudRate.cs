namespace PelmeRia
{
    /// <summary>
    /// Values start at 1, so a zero or unset field matches no supported rate.
    /// </summary>
    public enum SmartHouseSupportedBaudRate
    {
        /// <summary>
        /// 9600 baud
        /// </summary>
        B9600 = 1,

        /// <summary>
        /// 19200 baud
        /// </summary>
        B19200 = 2,

        /// <summary>
        /// 38400 baud
        /// </summary>
        B38400 = 3,

        /// <summary>
        /// 57600 baud
        /// </summary>
        B57600 = 4,

        /// <summary>
        /// 115200 baud
        /// </summary>
        B115200 = 5,
    }
}
