namespace Fentevo.ScaleManager
{
    /// <summary>
    /// Scale response results codes
    /// </summary>
    public enum ReadScaleResponseResultCodes
    {
        /// <summary>
        /// Undefined marks a response that was never parsed.
        /// </summary>
        Undefined = -1,
        Success = 0,
        ParseFailed = 1
    }
}
