/*
 * Runs the mail move with the DoNotRemoveFromDatabase argument. Mail bodies and attachments are
 * written to files while the database records keep their content.
 */
using Fentevo.FentevoLib.Logger;

namespace Fentevo.Tools.DbMaintenanceConsole.MaintanenceServices
{
    internal class CopyMailContentFromDbToFilesService : IDbMaintenanceService
    {
        IMessageLog log = MessageLogFactory.GetMessageLogger(typeof(CopyMailContentFromDbToFilesService));

        public DbMaintenanceCommands GetProcessingCommandType()
        {
            return DbMaintenanceCommands.CopyMailContent;
        }

        public void Execute(string[] args)
        {
            log.LogMessage(Message.Unspecified, "IN");

            MoveMailContentFromDbToFilesService service = new MoveMailContentFromDbToFilesService();
            service.Execute(["DoNotRemoveFromDatabase"]);
        }
    }
}
