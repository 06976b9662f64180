/*
 * Error codes the scale reports as the two-digit number at characters 1 and 2 of a reply.
 */
namespace Fentevo.ScaleManager
{
    /// <summary>
    /// Scale error codes
    /// </summary>
    public enum ScaleErrorCodes
    {
        Undefined = -1,
        NoError = 0,
        /// <summary>
        /// Alias of NoError, so both names compare equal.
        /// </summary>
        OK = NoError,
        GeneralError = 11,
        ScaleOverload = 12,
        ScaleInMotion = 13,
        ErrorTaring = 15,
        ErrorZeroSetting = 18,
        ScaleInUnderload = 20,
        TransmissionError = 31,
        InvalidCommand = 32,
        InvalidParameter = 33
    }
}
