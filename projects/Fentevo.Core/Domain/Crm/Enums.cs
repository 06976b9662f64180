/*
 * Enumerations for work tasks and recorded time: who created a task, the kind of a message, a
 * participant's role, a task's status and the source of recorded time. Each one starts with
 * Undefined at 0.
 */
namespace Fentevo.Domain.Crm
{
    public enum WorkTaskCreator
    {
        /// <summary>
        /// Undefined is 0, so it is what an uninitialized value reads as.
        /// </summary>
        Undefined,
        CodeksUser,
        Email,
        External
    }

    public enum WorkTaskMessageType
    {
        Undefined,
        Comment,
        Email,
        External,
        Draft,
        /// <summary>
        /// The members from here down are aliases that share the numbers of Email, Draft and
        /// Comment, so they add no new stored values.
        /// </summary>
        AddEmail = Email,
        NapredekDelovneNaloge = Draft,
        WithContent = Comment,
        WorkTaskMessage = Comment,
    }

    public enum WorkTaskParticipantType
    {
        Undefined,
        Assignee,
        Observer,
        Responsible
    }

    public enum WorkTaskStatus
    {
        Undefined,
        Open,
        Closed,
        Completed = Closed,
        DONE = Closed,
        Opened = Open,
        TODO = Open,
    }

    public enum RecordedTimeSource
    {
        Undefined,
        PhoneCall,
        RemoteConnection
    }
}
