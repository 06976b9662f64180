/*
 * Shared base for import command processors. It keeps the command being processed and reads named
 * values from its Parameters string, a comma-separated list of NAME=value pairs.
 * FindUserFromParameters uses that reader to find the target user: it prefers an external id and
 * falls back to a numeric user id.
 */
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Definitions;
using Fentevo.Application.Repositories;
using Fentevo.Domain;
using Fentevo.Domain.TA;
using Fentevo.DomainMapper;

namespace Fentevo.Application.Services.ImportCommands
{
    public abstract class CommandProcessorBase
    {
        protected Command command;

        internal CommandProcessorBase(Command _command)
        {
            command = _command;
        }

        protected User FindUserFromParameters()
        {
            string userExternalId = getCommandParameterValue("USER_EXTERNALID");
            // The external id wins whenever it is present, and USER_ID is read only otherwise. A
            // missing or unparsable USER_ID gives null.
            if (!string.IsNullOrWhiteSpace(userExternalId))
            {
                return UsersRepository.FindByExternalId(userExternalId);
            }
            else
            {
                int userId = 0;
                if (int.TryParse(getCommandParameterValue("USER_ID"), out userId))
                    return Fentevo.DomainMapper.FentevoObjectCollection<User>.GetIfSet(userId);
                else
                    log.LogMessage(Message.GetIdFailed, "Unable to parse USER_ID", "", "FindUserFromParameters", null, 3);

                return null;
            }
        }

        protected string getCommandParameterValue(string parameterName)
        {
            string result = "";

            if (string.IsNullOrWhiteSpace(command.Parameters) || string.IsNullOrWhiteSpace(parameterName))
            {
                log.LogMessage(Message.GetIdFailed, "Null or empty parameter ", "", "getCommandParameterValue", null, 3);
                return "";
            }
            // The search is for the first plain occurrence of the name with '=' appended. Example:
            // for "USER_ID=12, STAT=Sick", looking up USER_ID takes the text after "USER_ID=",
            // stops at the comma and yields "12"; looking up STAT finds no comma and yields
            // "Sick".
            parameterName += "=";
            int parameterIndex = command.Parameters.IndexOf(parameterName);
            if (parameterIndex >= 0)
            {
                int endIndex;
                string parametes = command.Parameters.Substring(parameterIndex + parameterName.Length);
                // The value ends at the next comma or at the end of the string, so a value cannot
                // itself contain a comma.
                endIndex = parametes.IndexOf(',');
                if (endIndex < 0)
                    endIndex = parametes.Length;
                result = parametes.Substring(0, endIndex);
            }
            else
                log.LogMessage(Message.GetVariableFailed, "Can't get parameter: " + parameterName + " from parameters: " + command.Parameters, "", "getCommandParameterValue", null, 10);

            // Spaces around the value are trimmed. A missing parameter, empty Parameters or an
            // empty name all give an empty string, never null.
            result = result.Trim();
            return result;
        }

        private static IMessageLog log = MessageLogFactory.GetMessageLogger(typeof(CommandProcessorBase), "");
    }
}
