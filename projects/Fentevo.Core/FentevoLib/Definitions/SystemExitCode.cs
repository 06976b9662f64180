/*
 * MissingCoreLicense is -1 as an exit code but 1 as a message code.
 */
namespace Fentevo.FentevoLib.Definitions
{
    public enum SystemExitCode
    {
        Success = 0,
        MissingCoreLicense = -1,
    }

    public enum SystemMessageCode
    {
        MissingCoreLicense = 1,

    }
}
