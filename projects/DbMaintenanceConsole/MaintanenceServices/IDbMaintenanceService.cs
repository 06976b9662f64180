namespace Fentevo.Tools.DbMaintenanceConsole.MaintanenceServices
{
	interface IDbMaintenanceService
	{
		/// <summary>
		/// Returns the command this service answers to; each service returns a fixed value.
		/// </summary>
		DbMaintenanceCommands GetProcessingCommandType();

		/// <summary>
		/// Method that executes the service
		/// </summary>
		void Execute(string[] args);
	}
}
