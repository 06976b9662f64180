namespace Fentevo.WelvoZa.Definitions
{
    /// <summary>
    /// Added is zero, so a newly created document starts as Added by default.
    /// </summary>
    public enum UserDocumentStatus
    {
        Added = 0,
        Completed = 1,
        Rejected = 2,
        Error = 3,
        Processing = 4
    }
}
