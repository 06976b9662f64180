namespace Fentevo.WelvoZa.Definitions
{
    /// <summary>
    /// Pending is zero, so a record with no processing yet reads as pending.
    /// </summary>
    public enum UserDocumentProcessingStatus
    {
        Pending = 0,
        System = 1,
        UserIgnored=2,
        Error=3,
        Warning=4,
        UserConfirmed=5
    }
}
