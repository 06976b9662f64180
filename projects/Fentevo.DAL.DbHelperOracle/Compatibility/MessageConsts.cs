using Fentevo.FentevoLib.Logger;

namespace Fentevo.DAL.DbHelper.Compatibility
{
    /// <summary>
    /// The schema check messages of the Oracle helper under their older names: the schema messages
    /// the other helpers log (an error, a length warning, a change), and the check itself as
    /// information, as 004's copy of the helper logs them.
    /// </summary>
    public static class MessageConsts
    {
        public const Message CHECK_TABLE_STRUCTURE = Message.DataInfo;
        public const Message DB_DEFINITION_WARNING = Message.DbSchemaError;
        public const Message DB_DEFINITION_LEN = Message.DbSchemaWarning;
        public const Message DB_DEFINITION_CREATE = Message.DbSchemaChange;

        /// <summary>
        /// The additional information of a schema check message: none, as in 004's copy.
        /// </summary>
        public const string addInfo = "";
    }
}
