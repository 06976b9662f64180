namespace Fentevo.FentevoLib.Definitions
{
    /// <summary>Defined custom commands for service</summary>
    public enum ServiceCustomCommands : int
    {
        /// <summary>Force service reload configuration</summary>
        ReloadConfiguration = 128,

        /// <summary>Enable start without verification superadmin</summary>
        EnableLocalSuperAdminStart = 192
    }

}
