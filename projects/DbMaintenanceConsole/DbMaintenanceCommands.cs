/*
 * Lists the maintenance commands that services report through GetProcessingCommandType, plus a
 * separate set of named console parameters.
 */
namespace Fentevo.Tools.DbMaintenanceConsole
{
	enum DbMaintenanceCommands
	{
		RemoveTaGroupsFromUsers,
		CopyTaGroupsFromRevision,
		WriteUpdatesExpiryDateToFile,
		CloudUserRegistration,
		FindCodeks,
		MoveMailContent,
		CopyMailContent,
	}

	enum DbMaintenanceParameters
{
	NoConsoleOutput,
	SourceRevisionDate,
	TargetRevisionDate,
	WaitKeyBeforeExit
}
}
