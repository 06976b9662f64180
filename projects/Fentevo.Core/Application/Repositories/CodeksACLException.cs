namespace Fentevo.Application.Repositories
{
    /// <summary>
    /// Thrown when the session's user lacks the right for the requested object or action.
    /// </summary>
    public class CodeksACLException : Exception
    {
        public CodeksACLException(string message) : base(message)
        {
        }
    }
}
